/*
 * Plain stand-in for RtBWCtrlMid.dll, the network device's bandwidth-control library, which
 * cannot be had here. It stands for a machine without that device: no network adapters, a rule
 * table with no rules, no CrossFire support, no traffic and no diagnostic message. What the
 * program sets (bandwidth, CrossFire on or off, priority-to-adapter bindings, adapter change
 * status, diagnostics on or off) is kept, and read back where the library has a getter.
 */
#include "stub_api.h"

#define RULE_TABLE_ROWS 32
#define PRIORITY_COUNT 8
#define UNDEFINED_ADAPTER 0xFF
/* Bit 28 clear, and a low byte other than 0, 4, 8, 12 and 32, the codes that
 * SystemInfo.IsCFSupported counts as supported. */
#define CROSSFIRE_NOT_SUPPORTED 1

static int32_t max_download = 0;
static int32_t max_upload = 0;
static bool crossfire_enabled = false;
static int32_t adapter_change_status = 0;
static bool diag_enabled = false;
static int32_t priority_adapter[PRIORITY_COUNT] = {
    UNDEFINED_ADAPTER, UNDEFINED_ADAPTER, UNDEFINED_ADAPTER, UNDEFINED_ADAPTER,
    UNDEFINED_ADAPTER, UNDEFINED_ADAPTER, UNDEFINED_ADAPTER, UNDEFINED_ADAPTER
};
/* Each row holds the handle of its first rule; 0 ends a row's chain, and every row is empty. */
static uint64_t rule_table[RULE_TABLE_ROWS];

/* Bandwidth */

STUB_API void API_GetAvailableBW(int32_t *nMaxDN, int32_t *nMaxUP)
{
    *nMaxDN = max_download;
    *nMaxUP = max_upload;
}

STUB_API void API_SetBandwidth(int32_t _nMaxDN, int32_t _nMaxUP)
{
    max_download = _nMaxDN;
    max_upload = _nMaxUP;
}

STUB_API void API_GetTrafficUsage(int32_t *ppnUP, int32_t *ppnDN)
{
    *ppnUP = 0;
    *ppnDN = 0;
}

/* Six records, the top five and the rest, in the "path,bytes;..." form, all with zero bytes. */
STUB_API WINBOOL API_CalTop5Down(uint16_t *strMaxProcess, WINBOOL IsDownload)
{
    (void)IsDownload;
    write_utf16(strMaxProcess, ",0;,0;,0;,0;,0;,0");
    return 1;
}

/* CrossFire */

STUB_API int32_t API_IsCrossFireSupported(void)
{
    return CROSSFIRE_NOT_SUPPORTED;
}

STUB_API bool API_IsCrossFireEnabled(void)
{
    return crossfire_enabled;
}

STUB_API void API_EnableCrossFire(WINBOOL _blEnabled)
{
    crossfire_enabled = _blEnabled != 0;
}

STUB_API int32_t API_GetCRPriorityBindAdapter(int32_t nPriorityIdx)
{
    if (nPriorityIdx < 0 || nPriorityIdx >= PRIORITY_COUNT) {
        return UNDEFINED_ADAPTER;
    }
    return priority_adapter[nPriorityIdx];
}

STUB_API void API_SetCRPriorityBindAdapter(int32_t nPriorityIdx, int32_t nAdapterIdx)
{
    if (nPriorityIdx >= 0 && nPriorityIdx < PRIORITY_COUNT) {
        priority_adapter[nPriorityIdx] = nAdapterIdx;
    }
}

/* Adapters: there are none, so every query about one fails. */

STUB_API void API_GetNetAdapterCount(int32_t *_nCount)
{
    *_nCount = 0;
}

/* No adapter is enabled, so no slot is filled and the caller's empty marks stay. */
STUB_API void API_DllMapping2EnableAdapter(int32_t nMaxSize, int32_t *MappingArray)
{
    (void)nMaxSize;
    (void)MappingArray;
}

STUB_API int32_t API_GetAdapterChangeStatus(void)
{
    return adapter_change_status;
}

STUB_API void API_SetAdapterChangeStatus(int32_t AdapterChangeStatus)
{
    adapter_change_status = AdapterChangeStatus;
}

STUB_API bool API_GetSpeciAdapType(int32_t AdpIndex, int32_t *adapterType)
{
    (void)AdpIndex;
    (void)adapterType;
    return false;
}

STUB_API bool API_GetSpeciAdapIsLink(int32_t AdpIndex, WINBOOL *isLink)
{
    (void)AdpIndex;
    (void)isLink;
    return false;
}

STUB_API bool API_GetSpeciAdapInfo(int32_t AdpIndex, int32_t *adapterType, uint16_t *strIPAddr,
                                   uint16_t *strMACAddr, int64_t *strSpeed, uint16_t *strLinkState,
                                   uint16_t *strDescription)
{
    (void)AdpIndex;
    (void)adapterType;
    (void)strIPAddr;
    (void)strMACAddr;
    (void)strSpeed;
    (void)strLinkState;
    (void)strDescription;
    return false;
}

/* Rule table: a row handle is the address of its slot, and no rule handle exists. */

STUB_API uint64_t API_GetRuleTableMemAddr(void)
{
    return (uint64_t)(uintptr_t)rule_table;
}

STUB_API uint64_t API_GetTableRow(uint64_t pqRuleTable, uint32_t nRow)
{
    if (pqRuleTable != (uint64_t)(uintptr_t)rule_table || nRow >= RULE_TABLE_ROWS) {
        return 0;
    }
    return (uint64_t)(uintptr_t)&rule_table[nRow];
}

STUB_API uint64_t API_GetFirstRule(uint64_t pqRuleRow)
{
    if (pqRuleRow == 0) {
        return 0;
    }
    return *(uint64_t *)(uintptr_t)pqRuleRow;
}

STUB_API uint64_t API_GetNextRule(uint64_t psrRule)
{
    (void)psrRule;
    return 0;
}

STUB_API bool API_IsPsrRuleConnExist(uint64_t psrRule)
{
    (void)psrRule;
    return false;
}

STUB_API bool API_IsShown(uint64_t psrRule)
{
    (void)psrRule;
    return false;
}

STUB_API void API_SetRulePosition2End(uint64_t psrRule)
{
    (void)psrRule;
}

STUB_API bool API_GetProcessNameByRule(uint64_t psrRule, uint16_t *ProcessName, uint16_t *ProcessPath)
{
    (void)psrRule;
    (void)ProcessName;
    (void)ProcessPath;
    return false;
}

STUB_API void API_DrawListMem(uint64_t psrRule, uint64_t *nDownload, uint64_t *nUpload, uint64_t *nPriority,
                              uint64_t *nBlock, uint64_t *nSendLimit, uint64_t *nRecvLimit)
{
    (void)psrRule;
    *nDownload = 0;
    *nUpload = 0;
    *nPriority = 0;
    *nBlock = 0;
    *nSendLimit = 0;
    *nRecvLimit = 0;
}

STUB_API bool API_SetRuleBlocked(uint64_t _psrRule, WINBOOL blBlock)
{
    (void)_psrRule;
    (void)blBlock;
    return false;
}

STUB_API bool API_SetRulePriority(uint64_t pRuleMem, int32_t nPriority)
{
    (void)pRuleMem;
    (void)nPriority;
    return false;
}

STUB_API bool API_SetRuleSendLimit(uint64_t psrRule, uint64_t nLimit)
{
    (void)psrRule;
    (void)nLimit;
    return false;
}

STUB_API bool API_SetRuleRecvLimit(uint64_t psrRule, uint64_t nLimit)
{
    (void)psrRule;
    (void)nLimit;
    return false;
}

/* Diagnostics */

STUB_API void API_EnableDiagMsg(WINBOOL _blEnabled)
{
    diag_enabled = _blEnabled != 0;
}

STUB_API int32_t API_GetDiagMsgCount(void)
{
    return 0;
}

/* "EMPTY" is the text for no message. */
STUB_API void API_GetDiagMsg(uint16_t *strBuilder)
{
    write_utf16(strBuilder, "EMPTY");
}
