/*
 * Plain stand-in for RtHNCtrl.dll, the network device's hotspot library, which cannot be had
 * here. It keeps whether the hotspot is on for the last instance made; the hotspot name and key
 * it hands back are empty, as it has no Wi-Fi adapter to name one. Every call returns 0 on
 * success.
 */
#include "stub_api.h"

#define HOTSPOT_OK 0
#define HOTSPOT_FAILED 1

static uint32_t current_instance = 0;
static bool hotspot_on = false;

STUB_API uint32_t InitMHInstance(uint32_t *wifiMHCtrl, uint16_t *strWifiSSID, uint16_t *strWifiKey)
{
    current_instance++;
    hotspot_on = false;
    *wifiMHCtrl = current_instance;
    write_utf16(strWifiSSID, "");
    write_utf16(strWifiKey, "");
    return HOTSPOT_OK;
}

/* Fails for an unknown instance or a hotspot that is already on. */
STUB_API uint32_t EnableMobileHotspot(uint32_t *wifiMHCtrl)
{
    if (*wifiMHCtrl != current_instance || hotspot_on) {
        return HOTSPOT_FAILED;
    }
    hotspot_on = true;
    return HOTSPOT_OK;
}

/* Fails for an unknown instance or a hotspot that is off. */
STUB_API uint32_t DisableMobileHotspot(uint32_t *wifiMHCtrl)
{
    if (*wifiMHCtrl != current_instance || !hotspot_on) {
        return HOTSPOT_FAILED;
    }
    hotspot_on = false;
    return HOTSPOT_OK;
}
