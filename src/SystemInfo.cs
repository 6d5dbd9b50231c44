/*
 * Gathers hardware and OS details once through WMI, loads saved bandwidth limits from a file, and
 * connects to two native libraries for bandwidth, adapter mapping and CrossFire state. A 100 ms
 * timer then keeps the download/upload figures and the adapter mapping in step with the native
 * side. Most getters return cached values, but IsEnableCrossFire asks the native library on every
 * read, and its setter also changes IsAutoPriority and UsrSelModeType. Process-list work is handed
 * to one ListAllProcess instance. DragonClose saves that data, stops the timer and shuts down the
 * native runtime, so it belongs last.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.IO;
using System.Timers;


namespace Dragon
{
    public class SystemInfo
    {
        /// <summary>
        /// Length of AdapterBindingTable, the size passed to API_DllMapping2EnableAdapter, and the
        /// upper bound searched by ReverseDLLAdapter2UI.
        /// </summary>
        private const int MAXADAPTER = 4;
        /// <summary>
        /// Marks a binding-table slot with no adapter, and is also what ReverseDLLAdapter2UI
        /// returns when nothing matches; 0xFF is 255.
        /// </summary>
        private const int UNDEFINED = 0xFF;

        //設定靜態時之顯示資訊
        private string strCPUINFO = "";
        /// <summary>
        /// Holds total installed memory in bytes as decimal text, as produced by QueryMemoryInfo.
        /// </summary>
        private string strMEMINFO = "";
        private StringBuilder strWifiSSID  = new StringBuilder(260);
        private StringBuilder strWifiKEY   = new StringBuilder(260);
        /// <summary>
        /// Ten slots, of which QueryVGAInfo fills at most the first nine; slots it does not fill
        /// stay null.
        /// </summary>
        private string[] strVGAINFOArray = new string[10];
        private string strOSINFO = "";
        //設定浮動時之顯示資訊
        private int nVGACount = 0;
        /// <summary>
        /// nMAXUP and nMAXDN are first loaded from lSpeed.DAT, can be replaced by SetBandwidth, and
        /// are overwritten on every timer tick by API_GetAvailableBW.
        /// </summary>
        private int nMAXUP = 0;
        private int nMAXDN = 0;

        private bool isAutoPriority = true;
        private bool isEnableDiagView = false;
        private bool isEnableCrossFire = false;
        /// <summary>
        /// Raw API_IsCrossFireSupported value, read once at construction without the masking that
        /// GetCFSupported applies.
        /// </summary>
        private int nCFstatus = 0;
        /// <summary>
        /// Adapter count from the native side. It is read at construction and again when the timer
        /// sees change status 2, and it limits the search in ReverseDLLAdapter2UI.
        /// </summary>
        private int _nAdapterCount = 0;
        
        private System.Timers.Timer SystemInfoTimer = new System.Timers.Timer();
        private WifiStation wifiStationCtrl = null;
        private int[] AdapterBindingTable = new int[MAXADAPTER];
        private ListAllProcess listAllProcess = new ListAllProcess();
        private string errMsgFolder = "";
        /// <summary>
        /// Starts at USR_SEL_AUTO; the UsrSelModeType setter and the CrossFire setter decide how it
        /// moves from there.
        /// </summary>
        private ModeType usrSelModeType = ModeType.USR_SEL_AUTO;
        private bool isEnableAdvAlarm = false;
        private bool isEnableWebRecognized = false;
        private bool isEnableRxHighPriority = false;

        // DLL Function List
        // Port related
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref int nMaxDN, ref int nMaxUP);
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetBandwidth(int _nMaxDN, int _nMaxUP);
        
        // GPU related
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return : MarshalAs(UnmanagedType.I4)]
        public static extern Int32 API_IsCrossFireSupported();
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return : MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsCrossFireEnabled();
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_EnableCrossFire(bool _blEnabled);

        // Adapter related
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetNetAdapterCount(ref int _nCount);
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DllMapping2EnableAdapter(int nMaxSize, int[] MappingArray);
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return : MarshalAs(UnmanagedType.I4)]
        public static extern Int32 API_GetAdapterChangeStatus();
        [DllImport(@"RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetAdapterChangeStatus(int AdapterChangeStatus);


        [DllImport(@"RtBWCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 UnInitRuntimeEnvironment();

        [DllImport(@"RtBWCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DllenWebRecognized(bool _blEnabled);

        [DllImport(@"RtBWCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DllenRxHighPriority(bool _blEnabled);

        
        /// <summary>
        /// Order matters here. Static info and saved limits load first. The binding table is filled
        /// with UNDEFINED and sent to the native side before anything reads it. CrossFire state is
        /// pushed back through its setter. The timer starts last, so its first tick finds every
        /// field set.
        /// </summary>
        public SystemInfo()
        {
            // The path is relative to the process working directory at construction time, not to
            // the executable's folder.
            ErrMsgFolder = System.IO.Directory.GetCurrentDirectory() + "\\ErrMsg";

            GetSysInfo();
            InitEnvTraffic();

            API_GetNetAdapterCount(ref _nAdapterCount);
            //先清除 Mapping Table 並套用
            for (int index = 0; index < MAXADAPTER; index++)
            {
                AdapterBindingTable[index] = UNDEFINED;
            }

            API_DllMapping2EnableAdapter(MAXADAPTER, AdapterBindingTable);

            nCFstatus = API_IsCrossFireSupported();
            // Assigning through the property, not the field, calls API_EnableCrossFire with the
            // state just read and also brings IsAutoPriority and UsrSelModeType into line with it.
            if (API_IsCrossFireEnabled() == true)
            {
                IsEnableCrossFire = true;
            }
            else
            {
                IsEnableCrossFire = false;
            }
            
            SystemInfoTimer.Elapsed += new ElapsedEventHandler(SystemInfoTimerElapsed);            
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so
            // SystemInfoTimerElapsed runs off the UI thread every 100 ms and writes fields that
            // the getters read.
            SystemInfoTimer.Interval = 100;
            SystemInfoTimer.Start();
        }

        public WifiStation WifiStationCtrl
        {
            get { return wifiStationCtrl; }
            set { wifiStationCtrl = value; }
        }

        public ListAllProcess GetListAllProcess()
        {
            return listAllProcess;
        }

        public ModeType CheckModeType(string _processName, Boolean _isRecheck = false)
        {
            return listAllProcess.CheckModeType(_processName, _isRecheck);
        }

        public void Add2UsrGameList(ProcessItem processItem)
        {
            listAllProcess.Add2UsrGameList(processItem);
        }

        public bool IsUsrDefListEmpty()
        {
            bool isEmpty = false;

            if (listAllProcess.GetUsrDefListCount() == 0)
            {
                isEmpty = true;
            }

            return isEmpty;
        }

        public void Reset2Default()
        {
            listAllProcess.Reset2Default();
        }

        public string ErrMsgFolder
        {
            get { return errMsgFolder; }
            set { errMsgFolder = value; }
        }

        public ModeType UsrSelModeType
        {
            get { return usrSelModeType; }
            // USR_SEL_ROWSTORM is never stored. From USR_SEL_AUTO it becomes UNKNOW_TYPE, and from
            // any other value the assignment is ignored; every other value is stored as given.
            // Together with the CrossFire setter, this parks an automatic choice as UNKNOW_TYPE
            // while CrossFire is on and restores USR_SEL_AUTO when it is turned off, while a
            // manual mode is left alone in both directions.
            set 
            {
                if (value == ModeType.USR_SEL_ROWSTORM)
                {
                    if (usrSelModeType == ModeType.USR_SEL_AUTO)
                    {
                        usrSelModeType = ModeType.UNKNOW_TYPE;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    usrSelModeType = value;
                }
            }
        }

        /// <summary>
        /// Reads Name from the first Win32_Processor instance only, so a machine with several
        /// processors reports only the first; returns "Unknown" when WMI gives no instance.
        /// </summary>
        private static string QueryProcessorName()
        {
            ManagementClass oMClass = new ManagementClass("Win32_Processor");

            foreach (ManagementObject oMObject in oMClass.GetInstances())
            {
                return oMObject.Properties["Name"].Value.ToString();
            }

            return "Unknown";
        }


        /// <summary>
        /// Sums Capacity over every Win32_PhysicalMemory module and returns the total as text; with
        /// no modules the result is "0".
        /// </summary>
        private static string QueryMemoryInfo()
        {
            long _nTotalMemInBytes = 0;

            ManagementClass oMClass = new ManagementClass("Win32_PhysicalMemory");
            foreach (ManagementObject oMObject in oMClass.GetInstances())
            {
                // Capacity is in bytes, so the sum is a byte count; two 8 GB modules give
                // 17179869184.
                _nTotalMemInBytes += Convert.ToInt64(oMObject.Properties["Capacity"].Value.ToString());
            }

            if (_nTotalMemInBytes != 0)
            {
                return _nTotalMemInBytes.ToString();
            }

            return "0";
        }


        /// <summary>
        /// Reads TotalVisibleMemorySize, which WMI reports in kilobytes, from the first
        /// Win32_OperatingSystem instance; returns "0" when there is none.
        /// </summary>
        private static string QueryOSMemoryInfo()
        {
            ManagementClass oMClass = new ManagementClass("Win32_OperatingSystem");
            foreach (ManagementObject oMObject in oMClass.GetInstances())
            {
                return oMObject.Properties["TotalVisibleMemorySize"].Value.ToString();
            }

            return "0";
        }

        /// <summary>
        /// Counts every Win32_VideoController instance, so the count can be larger than the nine
        /// names QueryVGAInfo keeps.
        /// </summary>
        private static int QueryVGACount()
        {
            //建立 ManagementClass 物件，以取得 Win32_VideoController 類別
            ManagementClass mcVideoController = new ManagementClass("Win32_VideoController");
            return mcVideoController.GetInstances().Count;
        }

        private static void QueryVGAInfo(string[] strVGAInfoArray)
        {
            ManagementClass oMClass = new ManagementClass("Win32_VideoController");
            ManagementObjectCollection oMClassCol = oMClass.GetInstances();
            int nIndex = 0;

            foreach (ManagementObject oMObject in oMClassCol)
            {
                // Stops after nine names (indices 0 to 8), so the tenth array slot is never
                // written; the caller's array must hold at least nine entries.
                if (nIndex >= 9) 
                {
                    break;
                }
                strVGAInfoArray[nIndex] = oMObject.Properties["Name"].Value.ToString();
                nIndex++;
            }
        }

        private static string QueryOSInfo()
        {
            ManagementClass oMClass = new ManagementClass("Win32_OperatingSystem");
            foreach (ManagementObject oMObject in oMClass.GetInstances())
            {
                return oMObject.Properties["Caption"].Value.ToString();
            }

            return "Unknown";
        }

        /// <summary>
        /// Runs once, from the constructor. Each query goes to WMI, and the getters later return
        /// these cached results without asking again.
        /// </summary>
        private void GetSysInfo()
        {
            //取得 OS 版本資訊
            strOSINFO = QueryOSInfo();
            //取得 CPU 版本資訊
            strCPUINFO = QueryProcessorName();
            //取得記憶體資訊
            strMEMINFO = QueryMemoryInfo();
            //取得 VGA 數量
            nVGACount = QueryVGACount();
            QueryVGAInfo(strVGAINFOArray);               
        }

        /// <summary>
        /// lSpeed.DAT is read from the working directory as semicolon-separated text: "100;20"
        /// gives download 100 and upload 20.
        /// </summary>
        private void InitEnvTraffic()
        {
            try
            {
                using (StreamReader stream = new StreamReader("lSpeed.DAT"))
                {
                    string nTMaxDN = "";
                    string nTMaxUP = "";
                    string[] stringSplit = stream.ReadToEnd().Split(';');
                    int nIndex = 0;
                    foreach (var splitString in stringSplit) 
                    {
                        // Only the first two fields are read, download then upload; anything after
                        // the second is ignored.
                        if (nIndex == 0)
                        {
                            nTMaxDN = splitString;
                        }
                        else
                        {
                            nTMaxUP = splitString;
                            break;
                        }
                        nIndex++;
                    }
                    // A file with a single field leaves nTMaxUP empty, and Convert.ToInt32 throws
                    // on empty text, so the catch sets both limits to zero. A missing file or
                    // non-numeric text ends the same way.
                    nMAXDN = Convert.ToInt32(nTMaxDN);
                    nMAXUP = Convert.ToInt32(nTMaxUP);
                }
            }
            catch (Exception)
            {
                nMAXDN = 0;
                nMAXUP = 0;
            }
        }

        /// <summary>
        /// Each tick replaces both bandwidth fields with the values the native side reports, then
        /// checks whether the adapter set has changed.
        /// </summary>
        private void SystemInfoTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            API_GetAvailableBW(ref nMAXDN, ref nMAXUP);

            int AdapterStatus = API_GetAdapterChangeStatus();
            // A status of 2 triggers a fresh read of the adapter count and a resend of the binding
            // table; any other value leaves both as they are.
            if (AdapterStatus == 2)
            {                
                API_GetNetAdapterCount(ref _nAdapterCount);
                API_DllMapping2EnableAdapter(MAXADAPTER, AdapterBindingTable);
                // Setting the status back to 0 stops the next tick from repeating the refresh.
                API_SetAdapterChangeStatus(0);
                for (int index = 0; index < _nAdapterCount; index++)
                {

                }
            }
        }

        delegate void SimpleDelegate();

        /// <summary>
        /// Returns the slot index whose table entry equals nAdapter. Example: with table
        /// {3,1,UNDEFINED,UNDEFINED}, _nAdapterCount 2 and nAdapter 1, the result is 1; nAdapter 5
        /// returns UNDEFINED (255).
        /// </summary>
        public int ReverseDLLAdapter2UI(int nAdapter)
        {
            int nRet = UNDEFINED;
            // Only the first _nAdapterCount slots, and no more than MAXADAPTER, are searched, and a
            // later match overwrites an earlier one, so with duplicates the highest index is returned.
            for (int index = 0; index < _nAdapterCount && index < MAXADAPTER; index++)
            {
                if (AdapterBindingTable[index] == nAdapter)
                {
                    nRet = index;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Queries the native side again on each call. If bit 0x10000000 is set the result is 0;
        /// otherwise only the low byte is kept. Example: 0x10000004 gives 0, and 0x00000108 gives
        /// 8.
        /// </summary>
        public int GetCFSupported()
        {
            int status = API_IsCrossFireSupported();
            if (Convert.ToBoolean(status & 0x10000000) == true)
            {
                status = 0;
            }
            else
            {
                status &= 0xFF;
            }

            return status;
        }

        /// <summary>
        /// Returns true for the masked values 0, 4, 8, 12 and 32. Because GetCFSupported turns a
        /// set 0x10000000 bit into 0, that case also counts as supported. Example: 0x0000010C masks
        /// to 12 and gives true, while 0x00000002 gives false.
        /// </summary>
        public bool IsCFSupported()
        {
            bool isCFSupported = false;

            switch (GetCFSupported())
            {
                case 0:
                    isCFSupported = true;
                    break;
                case 4:
                    isCFSupported = true;
                    break;
                case 8:
                    isCFSupported = true;
                    break;
                case 12:
                    isCFSupported = true;
                    break;
                case 32:
                    isCFSupported = true;
                    break;
                default:
                    break;
            }

            return isCFSupported;
        }

        /// <summary>
        /// Caches the limits and passes them to the native side; the next timer tick replaces the
        /// cached fields with whatever API_GetAvailableBW reports.
        /// </summary>
        public void SetBandwidth(int _nMaxDN, int _nMaxUP)
        {
            nMAXDN = _nMaxDN;
            nMAXUP = _nMaxUP;
            API_SetBandwidth(nMAXDN, nMAXUP);
        }

        public string GetOSInfo()
        {
            return strOSINFO;
        }

        public string GetCPUInfo()
        {
            return strCPUINFO;
        }

        public string GetMEMInfo()
        {
            return strMEMINFO;
        }

        public int GetVGACount()
        {
            return nVGACount;
        }

        /// <summary>
        /// Indices 0 to 8 may hold a name and unfilled ones give null; an index outside 0 to 9
        /// throws IndexOutOfRangeException.
        /// </summary>
        public string GetVGAInfo(int nIndex)
        {
            return strVGAINFOArray[nIndex];
        }

        public int GetDNBandwidth()
        {
            return nMAXDN;
        }

        public int GetUPBandwidth()
        {
            return nMAXUP;
        }

        public void DragonClose()
        {
            // User data is saved and the timer stopped before the native runtime is shut down.
            listAllProcess.Save2UsrDefDataBase();
            listAllProcess.Save2UsrGameFile();
            SystemInfoTimer.Stop();
            UnInitRuntimeEnvironment();
        }

        public bool IsAutoPriority
        {
            get { return isAutoPriority; }
            set { isAutoPriority = value; }
        }

        public bool IsEnableDiagView
        {
            get { return isEnableDiagView; }
            set { isEnableDiagView = value; }
        }

        public bool IsEnableAdvAlarm
        {
            get { return isEnableAdvAlarm; }
            set { isEnableAdvAlarm = value; }
        }

        public bool IsEnableWebRecognized
        {
            get { return isEnableWebRecognized; }
            // Every assignment calls the native function, even when the value has not changed; the
            // getter returns only the cached field.
            set 
            { 
                isEnableWebRecognized = value;
                DllenWebRecognized(isEnableWebRecognized);
            }
        }

        public bool IsEnableRxHighPriority
        {
            get { return isEnableRxHighPriority; }
            set
            {
                isEnableRxHighPriority = value;
                DllenRxHighPriority(isEnableRxHighPriority);
            }
        }

        public bool IsEnableCrossFire
        {
            // Asks the native library on every read and overwrites the cached field, so the value
            // can change without the setter being used.
            get 
            { 
                isEnableCrossFire = API_IsCrossFireEnabled();
                return isEnableCrossFire; 
            }
            set 
            { 
                // Enabling CrossFire turns automatic priority off, and disabling turns it back on.
                isEnableCrossFire = value;

                API_EnableCrossFire(isEnableCrossFire);

                IsAutoPriority = !isEnableCrossFire;

                if (isEnableCrossFire)
                {
                    UsrSelModeType = ModeType.USR_SEL_ROWSTORM;
                }
                else
                {
                    // Only the UNKNOW_TYPE left behind by enabling is turned back into
                    // USR_SEL_AUTO; a mode chosen in the meantime stays as it is.
                    if (UsrSelModeType == ModeType.UNKNOW_TYPE)
                    {
                        UsrSelModeType = ModeType.USR_SEL_AUTO;
                    }
                }
            }
        }
    }
}
