/*
 * Wraps three native hotspot functions from RtHNCtrl.dll behind a small state machine. The
 * constructor initializes a native handle and has the library fill the SSID and key buffers.
 * EnableWifiStation moves INITIAL to ENABLE and DisableWifiStation moves ENABLE back to INITIAL,
 * each calling native code only from its required state. A native result of 0 counts as success;
 * any other result sets FAILED, and no method leaves FAILED.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Dragon
{
    public class WifiStation
    {
        [DllImport("RtHNCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 InitMHInstance(ref UInt32 wifiMHCtrl, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strWifiSSID, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strWifiKey);

        [DllImport("RtHNCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 EnableMobileHotspot(ref UInt32 wifiMHCtrl);

        [DllImport("RtHNCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 DisableMobileHotspot(ref UInt32 wifiMHCtrl);

        public enum WifiStationStatus {
            INITIAL = 1,
            ENABLE = 2,
            FAILED = 0xE0,
            UNDEFINE = 0xFF
        };
         
        private UInt32 wifiMHCtrl = 0;
        /// <summary>
        /// A StringBuilder marshalled as LPWStr is passed as a writable buffer, so its capacity of
        /// 260 is the room the native call gets for the SSID; the key buffer below works the same
        /// way.
        /// </summary>
        StringBuilder strWifiSSID = new StringBuilder(260);
        StringBuilder strWifiKEY = new StringBuilder(260);
        WifiStationStatus wifiStationStatus = WifiStationStatus.UNDEFINE ;

        public WifiStation ()
        {
            if (InitMHInstance(ref wifiMHCtrl,strWifiSSID, strWifiKEY) == (UInt32)0) {
                wifiStationStatus = WifiStationStatus.INITIAL;
            } else {
                wifiStationStatus = WifiStationStatus.FAILED;
            }
        }

        public String GetWifiStationSSID ()
        {
            return strWifiSSID.ToString ();
        }

        public String GetWifiStationKEY ()
        {
            return strWifiKEY.ToString () ;
        }

        public UInt32 GetWifiStationHandle ()
        {
            return wifiMHCtrl;
        }
        /// <summary>
        /// Returns false without a native call unless the state is INITIAL, so enabling twice does
        /// nothing the second time.
        /// </summary>
        public Boolean EnableWifiStation ()
        {
            Boolean returnStatus = false;
            if (wifiStationStatus == WifiStationStatus.INITIAL)
            {
                if (EnableMobileHotspot(ref wifiMHCtrl) == (UInt32)0)
                {
                    returnStatus = true;
                    wifiStationStatus = WifiStationStatus.ENABLE;
                }
                else
                {
                    wifiStationStatus = WifiStationStatus.FAILED;
                }
            }
            return returnStatus;
        }
        /// <summary>
        /// Returns false without a native call unless the state is ENABLE.
        /// </summary>
        public Boolean DisableWifiStation ()
        {
            Boolean returnStatus = false;
            if (wifiStationStatus == WifiStationStatus.ENABLE)
            {
                if (DisableMobileHotspot(ref wifiMHCtrl) == (UInt32)0)
                {
                    returnStatus = true;
                    wifiStationStatus = WifiStationStatus.INITIAL;
                }
                else
                {
                    wifiStationStatus = WifiStationStatus.FAILED;
                }
            }
            return returnStatus;
        }
    }
}
