/*
 * Plain stand-in for RtBWCtrl.dll, the network device's runtime library, which cannot be had
 * here. It has no rules, so no rule is the default DNS rule; the web recognition and Rx high
 * priority switches are kept.
 */
#include "stub_api.h"

static bool web_recognized = false;
static bool rx_high_priority = false;

STUB_API uint64_t UnInitRuntimeEnvironment(void)
{
    return 0;
}

STUB_API void DllenWebRecognized(WINBOOL _blEnabled)
{
    web_recognized = _blEnabled != 0;
}

STUB_API void DllenRxHighPriority(WINBOOL _blEnabled)
{
    rx_high_priority = _blEnabled != 0;
}

STUB_API bool IsRtDefDNSRule(uint64_t _psrRule)
{
    (void)_psrRule;
    return false;
}

/* No rule has an icon, so the address is empty. */
STUB_API int32_t RuleICONAddr(uint64_t _psrRule, uint16_t *strICONAddr)
{
    (void)_psrRule;
    write_utf16(strICONAddr, "");
    return 0;
}
