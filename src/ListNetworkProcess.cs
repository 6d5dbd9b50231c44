/*
 * Keeps a WPF-bound list of processes that have live network connections, filled by polling a
 * native rule table. The list also decides each process's priority from the user-selected mode and
 * the foreground process. The constructor reads the bandwidth caps, loads saved per-mode
 * priorities from UsrBasicInfo.bin, builds the list once, and starts a 500 ms dispatcher timer.
 * Each tick refreshes the caps, notes a new foreground process, adds rules not yet listed, copies
 * the native counters into each item, and drops items whose connections ended. The five per-mode
 * ProcessInfo lists are shared by OpenFile, SaveGroupProcessInfo, Save2File and
 * ChangePriorityByUsrSelMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Forms;

namespace Dragon
{
    public class ListNetworkProcess
    {
        /// <summary>
        /// The SortBy methods assign a new collection here instead of reordering in place. Anything
        /// still holding the previous instance does not see the new order or later changes.
        /// </summary>
        public ObservableCollection<ProcessItem> UIListProcessList { get; set; }
        private List<ulong> NetworkProcessList = new List<ulong>();
        private System.Windows.Threading.DispatcherTimer TimerRefreshUI = new DispatcherTimer();
        private System.Windows.Threading.DispatcherTimer TimerGetActiveWindow = new DispatcherTimer();
        /// <summary>
        /// Name of the last foreground executable seen by GetActiveWindow. Priority code gives 1 to
        /// the item whose name matches it case-insensitively.
        /// </summary>
        private string CurrentProcess = "";
        /// <summary>
        /// Mode of the foreground process as classified by systemInfo.CheckModeType. It is only
        /// acted on while isModeChange is set.
        /// </summary>
        private ModeType currentMode = ModeType.GAME_TYPE;
        private const int MAXADAPTER = 4;
        /// <summary>
        /// Adapter index passed to RefreshGroupUI when CrossFire is off.
        /// </summary>
        private const int UNDEFINED = 255;//255 is Undefined

        private Sorting currentSort = Sorting.None;

        //param for driver
        private uint nBWMaxDN;
        /// <summary>
        /// Both caps are filled by API_GetAvailableBW in the constructor and on every tick. They
        /// are handed to new ProcessItems and to CheckMaxBW.
        /// </summary>
        private uint nBWMaxUP;

        private SystemInfo systemInfo;

        //将进程相关信息保存到不同Mode对应的List中
        private List<ProcessInfo> AutoProcessInfoList = new List<ProcessInfo>();
        /// <summary>
        /// One list per user-selectable mode. Each is filled from the file by OpenFile, replaced by
        /// SaveGroupProcessInfo, written by Save2File, and matched by exact-case name in
        /// ChangePriorityByUsrSelMode.
        /// </summary>
        private List<ProcessInfo> GameProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> StreamProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> BrowserProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> UsrDefProcessInfoList = new List<ProcessInfo>();  

        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Set by GetActiveWindow when the foreground process changes. RefreshEachItemData clears
        /// it at the end of its pass, so a mode switch drives the priorities for one refresh only.
        /// </summary>
        private bool isModeChange;

        /// <summary>
        /// Replaces the stored list for one user-selected mode with a snapshot of the items whose
        /// priority the user set. Modes other than the five USR_SEL values are ignored. Only memory
        /// changes here; Save2File must run to persist it.
        /// </summary>
        public void SaveGroupProcessInfo(ModeType _modeType)
        {
            List<ProcessInfo> groupList;

            switch (_modeType)
            {
                case ModeType.USR_SEL_AUTO:
                    groupList = AutoProcessInfoList;
                    break;
                case ModeType.USR_SEL_GAME:
                    groupList = GameProcessInfoList;
                    break;
                case ModeType.USR_SEL_STREAM:
                    groupList = StreamProcessInfoList;
                    break;
                case ModeType.USR_SEL_BROWSER:
                    groupList = BrowserProcessInfoList;
                    break;
                case ModeType.USR_SEL_DEFINED:
                    groupList = UsrDefProcessInfoList;
                    break;
                default:
                    groupList = null;
                    break;
            }
            if(groupList == null)
            {
                return;
            }

            if(groupList.Count!=0)
            {
                //clear data in the list
                groupList.Clear();
            }

            // Only flagged items are recorded, so unflagged processes fall back to the mode's
            // default on the next ChangePriorityByUsrSelMode.
            foreach (ProcessItem item in UIListProcessList)
            {
                if(item.GetUserSetPriority())
                {
                    // ProcessInfo is assigned field by field without new, so it is a struct and
                    // all four fields must be set before Add.
                    ProcessInfo pInfo;
                    pInfo.modeType = _modeType;
                    pInfo.priority = (Priority)item.GetPriority();
                    pInfo.ProcessName = item.GetProcessName();
                    pInfo.psrRule = item.GetPsrRule();
                    groupList.Add(pInfo);
                }
            }
        }

        /// <summary>
        /// Appends the entries of UsrBasicInfo.bin to the five mode lists, one comma-separated line
        /// per entry. The lists are not cleared first, so a second call duplicates entries. Returns
        /// true only when the whole file was read.
        /// </summary>
        public bool OpenFile()
        {
            bool isOpenSuccess = false;

            try
            {
                //读出上次保存的用户自定义程序列表,在保存的列表中且由netpass检测到的进程进行用户自定义优先级设置
                using (StreamReader r = new StreamReader("UsrBasicInfo.bin"))
                {
                    string curLine;
                    while ((curLine = r.ReadLine()) != null)
                    {
                        // Defaults used for any field a line lacks. A line with only a mode and a
                        // name gets LOWEST priority.
                        ProcessInfo pInfo;
                        pInfo.modeType = ModeType.UNKNOW_TYPE;
                        pInfo.ProcessName = "";
                        pInfo.priority = Priority.LOWEST;
                        pInfo.psrRule = 0;

                        // 通过参数 Separator 分隔符 对字符串进行分割操作           
                        string[] strArray = curLine.Split(',');
                        // Fields are taken by position: 0 is the mode number, 1 the process name,
                        // 2 the priority number. Fields after the third are ignored.
                        int index = 0;
                        int modeTypeInt = 0;
                        int priorityInt = 0;

                        foreach (string str in strArray)
                        {
                            if (index == 0)
                            {
                                // A non-numeric mode leaves UNKNOW_TYPE, so that line is dropped
                                // below and the lines after it are still read.
                                if (Int32.TryParse(str, out modeTypeInt))
                                {
                                    pInfo.modeType = (ModeType)modeTypeInt;
                                }
                            }
                            else if (index == 1)
                            {
                                pInfo.ProcessName = str;
                            }
                            else if(index == 2)
                            {
                                // A non-numeric priority keeps the default.
                                if (Int32.TryParse(str, out priorityInt))
                                {
                                    pInfo.priority = (Priority)priorityInt;
                                }
                            }
                            index++;
                        }

                        // Lines whose mode is not one of the five USR_SEL values are read and then
                        // discarded.
                        switch(pInfo.modeType)
                        {
                            case ModeType.USR_SEL_AUTO:
                                AutoProcessInfoList.Add(pInfo);
                                break;
                            case ModeType.USR_SEL_GAME:
                                GameProcessInfoList.Add(pInfo);
                                break;
                            case ModeType.USR_SEL_STREAM:
                                StreamProcessInfoList.Add(pInfo);
                                break;
                            case ModeType.USR_SEL_BROWSER:
                                BrowserProcessInfoList.Add(pInfo);
                                break;
                            case ModeType.USR_SEL_DEFINED:
                                UsrDefProcessInfoList.Add(pInfo);
                                break;
                        }
                    }

                    r.Close();
                    isOpenSuccess = true;
                }
            }
            catch (System.Exception)
            {
                // An empty UsrBasicInfo.bin is created, so the next start finds one to read.
                using (StreamWriter w = System.IO.File.CreateText("UsrBasicInfo.bin"))
                {
                    w.Close();
                }
                // False covers both a missing file and a read error partway through. Lines read
                // before the error stay in the lists. If creating the file also throws, that
                // exception leaves OpenFile.
                isOpenSuccess = false;
            }

            return isOpenSuccess;
        }

        /// <summary>
        /// Overwrites UsrBasicInfo.bin with every entry of the five lists, in the order Auto, Game,
        /// Stream, Browser, then user-defined. Each entry uses the "mode,name,priority" line that
        /// OpenFile parses. psrRule is not written, since it only identifies a rule in the running
        /// session.
        /// </summary>
        public bool Save2File()
        {
            bool isSaveSuccess = false;
            string FileName = "UsrBasicInfo.bin";
            try
            {
                using (StreamWriter w = System.IO.File.CreateText(FileName))
                {
                    String line;
                    foreach(ProcessInfo item in AutoProcessInfoList)
                    {
                        // Mode and priority are written as integers so OpenFile's TryParse calls
                        // can read them back.
                        line = string.Format("{0},{1},{2}", (int)item.modeType, item.ProcessName, (int)item.priority);
                        w.WriteLine(line);
                    }

                    foreach (ProcessInfo item in GameProcessInfoList)
                    {
                        line = string.Format("{0},{1},{2}", (int)item.modeType, item.ProcessName, (int)item.priority);
                        w.WriteLine(line);
                    }

                    foreach (ProcessInfo item in StreamProcessInfoList)
                    {
                        line = string.Format("{0},{1},{2}", (int)item.modeType, item.ProcessName, (int)item.priority);
                        w.WriteLine(line);
                    }

                    foreach (ProcessInfo item in BrowserProcessInfoList)
                    {
                        line = string.Format("{0},{1},{2}", (int)item.modeType, item.ProcessName, (int)item.priority);
                        w.WriteLine(line);
                    }

                    foreach (ProcessInfo item in UsrDefProcessInfoList)
                    {
                        line = string.Format("{0},{1},{2}", (int)item.modeType, item.ProcessName, (int)item.priority);
                        w.WriteLine(line);
                    }


                    w.Close();
                    isSaveSuccess = true;
                }
            }
            catch (Exception e)
            {
                // CreateText has already truncated the file by now, so a failure while writing can
                // leave it partly written. The caller only sees false.
                System.Console.WriteLine(e.ToString());
                isSaveSuccess = false;
            }
            return isSaveSuccess;
        }

        /// <summary>
        /// Finds the first listed process whose name matches case-insensitively and passes the flag
        /// to its SetUsrDefModeType. Returns whether any listed process matched; later duplicates
        /// are untouched.
        /// </summary>
        public bool isUsrDefProcessExistNetworkList(string _FileName, bool _isSetorRemove)
        {
            bool r = false;

            foreach (ProcessItem item in UIListProcessList)
            {
                if (string.Compare(_FileName, item.GetProcessName(), true) == 0)
                {
                    item.SetUsrDefModeType(_isSetorRemove);
                    r = true;
                    break;
                }
            }

            return r;
        }

        public void ClearSorting()
        {
            // Only the sort marker is reset; the current order of the list stays as it is.
            currentSort = Sorting.None;
        }

        public void SortByGroup()
        {
            // OrderBy is stable, so items with equal mode keep their previous relative order.
            // Ordering follows the numeric values of ModeType.
            UIListProcessList = new ObservableCollection<ProcessItem>(UIListProcessList.OrderBy(i => i.GetProcessItemMode()));
            currentSort = Sorting.Group;
        }

        public void SortByBlock()
        {
            // Negating the bool's 0/1 puts locked items first. A locked item sorts at -1 and an
            // unlocked one at 0.
            UIListProcessList = new ObservableCollection<ProcessItem>(UIListProcessList.OrderBy(i => -1 * Convert.ToInt16(i.IsBWLock)));
            currentSort = Sorting.Block;
        }

        public void SortByPriority()
        {
            UIListProcessList = new ObservableCollection<ProcessItem>(UIListProcessList.OrderBy(i => i.GetSortPriority()));
            currentSort = Sorting.Priority;
        }

        public void SortByName()
        {
            // Uses the default string comparer, which is culture-sensitive, unlike the
            // case-insensitive name matches used elsewhere.
            UIListProcessList = new ObservableCollection<ProcessItem>(UIListProcessList.OrderBy(i => i.GetProcessName()));
            currentSort = Sorting.Name;
        }

        /// <summary>
        /// Reapplies the rules for systemInfo.UsrSelModeType to every listed item. It is meant for
        /// after that mode has been changed.
        /// </summary>
        public void UserSelectModeChanged()
        {
            foreach (ProcessItem item in UIListProcessList)
            {
                ChangePriorityByUsrSelMode(item);
            }
        }

        /// <summary>
        /// The timers stop first so no tick can add or remove items during the hand-off. Each
        /// remaining item then goes to Add2UsrGameList, as RemoveCurItemData does for ended
        /// processes.
        /// </summary>
        public void Close()
        {
            TimerGetActiveWindow.Stop();
            TimerRefreshUI.Stop();

            foreach (ProcessItem item in UIListProcessList)
            {
                systemInfo.Add2UsrGameList(item);
            }
        }

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// The return value is the window's thread id; the process id comes back through the out
        /// parameter.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out uint ProcessId);

        //RTBWCTRLMID_API ULONGLONG API_GetRuleTableMemAddr();
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetRuleTableMemAddr();
        //RTBWCTRLMID_API ULONGLONG API_GetTableRow(ULONGLONG pqRuleTable, ULONG nRow);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetTableRow(ulong pqRuleTable, uint nRow);
        //RTBWCTRLMID_API ULONGLONG API_GetFirstRule(ULONGLONG pqRuleRow);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetFirstRule(ulong pqRuleRow);
        //RTBWCTRLMID_API ULONGLONG API_GetNextRule(ULONGLONG psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetNextRule(ulong psrRule);
        //RTBWCTRLMID_API BOOL API_GetProcessNameByRule(ULONGLONG psrRule, LPWSTR ProcessName, LPWSTR ProcessPath);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetProcessNameByRule(ulong psrRule,
            [MarshalAs(UnmanagedType.LPWStr)]StringBuilder ProcessName,
            [MarshalAs(UnmanagedType.LPWStr)]StringBuilder ProcessPath);//In C++/CLI, use wchar_t* on LPWStr.
        //RTBWCTRLMID_API void API_DrawListMem(ULONGLONG psrRule, ULONGLONG* nDownload, ULONGLONG* nUpload, ULONGLONG* nPriority, ULONGLONG* nBlock, ULONGLONG* nSendLimit, ULONGLONG* nRecvLimit);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DrawListMem(ulong psrRule,
            ref ulong nDownload, ref ulong nUpload, ref ulong nPriority,
            ref ulong nBlock, ref ulong nSendLimit, ref ulong nRecvLimit);
        //RTBWCTRLMID_API BOOL API_IsPsrRuleConnExist(ULONGLONG psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsPsrRuleConnExist(ulong psrRule);
        //RTBWCTRLMID_API BOOL API_IsShown(ULONGLONG psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsShown(ulong psrRule);
        //RTBWCTRLMID_API void API_SetRulePosition2End(ULONGLONG psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetRulePosition2End(ulong psrRule);
        //RTBWCTRLMID_API void API_GetAvailableBW(ULONG *nBWMaxDN, ULONG *nBWMaxUP);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref uint nBWMaxDN, ref uint nBWMaxUP);
        //RTBWCTRLMID_API INT API_GetCRPriorityBindAdapter(INT nPriorityIdx);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);
        //RTBWCTRLMID_API_SpeciAdapType(INT idxInDll, INT *SpeciAdapType)
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapType(int AdpIndex, ref int adapterType);

        /// <summary>
        /// The order matters. The caps must be read before GetAllNetworkProcess because new items
        /// take them. OpenFile must run before it because CreateProcessItem applies saved
        /// priorities from the lists. systemInfo must be set before either.
        /// </summary>
        public ListNetworkProcess(SystemInfo _systemInfo, NotifyIcon _notifyIcon)
        {
            UIListProcessList = new ObservableCollection<ProcessItem>();
            systemInfo = _systemInfo;
            notifyIcon = _notifyIcon;

            API_GetAvailableBW(ref nBWMaxDN, ref nBWMaxUP);

            //读取用户设置的组优先级
            OpenFile();

            // Fills the list once so it is not empty until the first timer tick.
            GetAllNetworkProcess();

            StartUIRefresh();
        }

        /// <summary>
        /// One-second foreground poll that acts only while auto priority is on. Every call adds
        /// another Tick handler, so it should be started once.
        /// </summary>
        private void StartGetActiveWindow()
        {
            TimerGetActiveWindow.Interval = TimeSpan.FromSeconds(1);
            TimerGetActiveWindow.Tick += new EventHandler(TimerGetActiveWindowTick);
            TimerGetActiveWindow.Start();
        }
        

        private void TimerGetActiveWindowTick(object sender, EventArgs e)
        {
            if (systemInfo.IsAutoPriority == true)
            {
                GetActiveWindow();
            }
        }

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher thread, so the tick handler can change the
        /// bound collection without locking. Every call adds another handler, so start it once.
        /// </summary>
        private void StartUIRefresh()
        {
            TimerRefreshUI.Interval = TimeSpan.FromMilliseconds(500);
            TimerRefreshUI.Tick += new EventHandler(TimerRefreshUITick);
            TimerRefreshUI.Start();
        }

        

        /// <summary>
        /// The steps run in order. GetActiveWindow runs before RefreshEachItemData so a foreground
        /// change is applied in the same tick. Removal comes last, after the counters were read for
        /// every item.
        /// </summary>
        private void TimerRefreshUITick(object sender, EventArgs e)
        {
            API_GetAvailableBW(ref nBWMaxDN, ref nBWMaxUP);

            if(systemInfo.IsAutoPriority == true)
            {
                GetActiveWindow();
            }

            GetAllNetworkProcess();

            RefreshEachItemData();

            RemoveCurItemData();
        }

        /// <summary>
        /// Walks the native rule table row by row. Each row is a chain of rule handles ending at 0.
        /// Rules that have a connection and are shown become list items; the rest go to
        /// API_SetRulePosition2End. The two buffers are reused for every rule.
        /// </summary>
        private void GetAllNetworkProcess()
        {
            ulong pqRuleTable = API_GetRuleTableMemAddr();
            StringBuilder ProcessName = new StringBuilder(Constants.MAX_PATH);
            StringBuilder ProcessPath = new StringBuilder(Constants.MAX_PATH);

            // All 32 rows are scanned on every call.
            for (uint i = 0; i < 32; i++)
            {
                for (ulong j = API_GetFirstRule(API_GetTableRow(pqRuleTable, i)); j != 0; j = API_GetNextRule(j))
                {
                    if (API_IsPsrRuleConnExist(j) && API_IsShown(j))
                    {
                        API_GetProcessNameByRule(j, ProcessName, ProcessPath);

                        // CreateProcessItem skips rules already in the list, so repeated scans
                        // only add rules that are new since the last tick.
                        CreateProcessItem(j, ProcessName.ToString(), ProcessPath.ToString());

                    }
                    else
                    {
                        API_SetRulePosition2End(j);
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether any listed item holds this rule handle. The loop does not stop at a
        /// match because it also passes the current caps to every item's CheckMaxBW. Each check
        /// therefore touches the whole list.
        /// </summary>
        private bool IsRuleExist(ulong _psrRule)
        {
            bool isRuleExist = false;

            foreach (ProcessItem processItem in UIListProcessList)
            {
                processItem.CheckMaxBW(nBWMaxDN, nBWMaxUP);
                if (_psrRule == processItem.GetPsrRule())
                {
                    isRuleExist = true;
                }
            }

            return isRuleExist;
        }

        public void RollBackGroupSetting()
        {
        }

        /// <summary>
        /// Tells whether an auto-detected item mode belongs to the user-selected mode. The plain
        /// and USR variants of game, browser and stream count alike, and USERDEF_TYPE matches
        /// USR_SEL_DEFINED. Example: USRBROWSER_TYPE with USR_SEL_BROWSER gives true; any other
        /// mode gives false.
        /// </summary>
        private bool isEqual2UsrSelectMode(ModeType modeType)
        {
            bool isEqual2UsrSelectMode = false;

            //UsrSelectMode
            switch (modeType)
            {
                //same
                case ModeType.GAME_TYPE:
                case ModeType.USRGAME_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_GAME)
                    {
                        isEqual2UsrSelectMode = true;
                    }
                    break;
                case ModeType.BROWSER_TYPE:
                case ModeType.USRBROWSER_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_BROWSER)
                    {
                        isEqual2UsrSelectMode = true;
                    }
                    break;
                case ModeType.STREAM_TYPE:
                case ModeType.USRSTREAM_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_STREAM)
                    {
                        isEqual2UsrSelectMode = true;
                    }
                    break;
                case ModeType.USERDEF_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_DEFINED)
                    {
                        isEqual2UsrSelectMode = true;
                    }
                    break;
            }

            return isEqual2UsrSelectMode;
        }

        /// <summary>
        /// Adds an item for a rule not yet listed and returns whether it did. The name is
        /// classified first. A USERDEF_TYPE result gets a second lookup with true, kept as the
        /// item's user-defined mode.
        /// </summary>
        private bool CreateProcessItem(ulong _psrRule, string ProcessName, string ProcessPath)
        {
            bool isAdded = false;
            if (!IsRuleExist(_psrRule))
            {
                //First get AutoMode
                ModeType autoModeType;
                ModeType usrDefModeType;
                autoModeType = systemInfo.CheckModeType(ProcessName, false);

                // if ModeType ==  UserDefine
                usrDefModeType = autoModeType;
                if(autoModeType == ModeType.USERDEF_TYPE)
                {
                    usrDefModeType = systemInfo.CheckModeType(ProcessName, true);
                }

                //Second Init UIInfo
                ProcessItem processItem = new ProcessItem(_psrRule, ProcessName, ProcessPath, nBWMaxDN, nBWMaxUP, autoModeType, usrDefModeType);

                //Third Refresh UIInfo
                if (isEqual2UsrSelectMode(autoModeType))
                {
                    processItem.SetCurPriorityForce(1, true);
                    processItem.EnablePriorityButton(false);
                    // Items of the selected mode go to the top with priority 1 and a disabled
                    // priority button, whatever the current sort. Other items get the normal mode
                    // rules and are appended.
                    UIListProcessList.Insert(0, processItem);
                }
                else
                {
                    ChangePriorityByUsrSelMode(processItem);
                    UIListProcessList.Add(processItem);
                }

                isAdded = true;
            }
            return isAdded;
        }

        /// <summary>
        /// Does anything only while the user mode is USR_SEL_AUTO, and then re-enables the priority
        /// button. It runs for every item on each refresh. A known foreground mode from this tick
        /// gives the foreground process 1, others of its category 2, and the rest 0.
        /// </summary>
        private void ChangePriorityByAutoMode(ProcessItem _processItem)
        {
            if (systemInfo.UsrSelModeType == ModeType.USR_SEL_AUTO)
            {
                _processItem.EnablePriorityButton(true);

                if (isModeChange && currentMode != ModeType.UNKNOW_TYPE && currentMode != ModeType.ERR_TYPE)
                {
                    switch (currentMode)
                    {
                        case ModeType.GAME_TYPE:
                        case ModeType.USRGAME_TYPE:
                            // Game and user-game count as one category here. Example: with
                            // game.exe in front as GAME_TYPE, game.exe gets 1, a USRGAME_TYPE item
                            // gets 2, and a browser gets 0.
                            if(_processItem.GetProcessItemMode() == ModeType.GAME_TYPE ||
                                _processItem.GetProcessItemMode() == ModeType.USRGAME_TYPE)
                            {
                                if (string.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                {
                                    _processItem.SetCurPriority(1);
                                }
                                else
                                {
                                    _processItem.SetCurPriority(2);
                                }
                            }
                            else
                            {
                                _processItem.SetCurPriority(0);
                            }
                            break;
                        case ModeType.STREAM_TYPE:
                        case ModeType.USRSTREAM_TYPE:
                            if (_processItem.GetProcessItemMode() == ModeType.STREAM_TYPE ||
                                _processItem.GetProcessItemMode() == ModeType.USRSTREAM_TYPE)
                            {
                                if (string.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                {
                                    _processItem.SetCurPriority(1);
                                }
                                else
                                {
                                    _processItem.SetCurPriority(2);
                                }
                            }
                            else
                            {
                                _processItem.SetCurPriority(0);
                            }
                            break;
                        case ModeType.BROWSER_TYPE:
                        case ModeType.USRBROWSER_TYPE:
                            if (_processItem.GetProcessItemMode() == ModeType.BROWSER_TYPE ||
                                _processItem.GetProcessItemMode() == ModeType.USRBROWSER_TYPE)
                            {
                                if (string.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                {
                                    _processItem.SetCurPriority(1);
                                }
                                else
                                {
                                    _processItem.SetCurPriority(2);
                                }
                            }
                            else
                            {
                                _processItem.SetCurPriority(0);
                            }
                            break;
                        default:
                            // Modes without a named pair only group with items of the exact same
                            // mode.
                            if (_processItem.GetProcessItemMode() == currentMode)
                            {
                                if (string.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                {
                                    _processItem.SetCurPriority(1);
                                }
                                else
                                {
                                    _processItem.SetCurPriority(2);
                                }
                            }
                            else
                            {
                                _processItem.SetCurPriority(0);
                            }
                            break;
                    }
                }
                else
                {
                    // Without a fresh foreground change, only unclassified items are reset to 0;
                    // others keep their current priority.
                    if (_processItem.GetProcessItemMode() == ModeType.UNKNOW_TYPE)
                    {
                        _processItem.SetCurPriority(0);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the user-selected mode from systemInfo to one item. In game, browser, stream and
        /// defined modes, items of that category are forced to 1 with the button disabled. Other
        /// items take their saved priority from that mode's list, or 0, and keep the button
        /// enabled.
        /// </summary>
        private void ChangePriorityByUsrSelMode(ProcessItem _processItem)
        {
            switch (systemInfo.UsrSelModeType)
            {
                case ModeType.USR_SEL_AUTO:
                    _processItem.EnablePriorityButton(true);
                    bool isModel = false;
                    foreach (ProcessInfo item in AutoProcessInfoList)
                    {
                        // The match is case-sensitive, so a saved name must match the process
                        // name's case. The loop does not break, so with duplicate entries the last
                        // one wins.
                        if (string.Compare(_processItem.GetProcessName(), item.ProcessName,false) == 0)
                        {
                            _processItem.SetCurPriorityForce((int)item.priority, false);
                            _processItem.SetUserSetPriority(true);
                            isModel = true;
                        }
                    }
                    if (!isModel)
                    {
                        if (isModeChange && currentMode != ModeType.UNKNOW_TYPE && currentMode != ModeType.ERR_TYPE)
                        {
                            // The item matches when its mode equals currentMode or is the ModeType
                            // value one above it. This grouping depends on ModeType's numeric
                            // order, unlike ChangePriorityByAutoMode, which names the pairs.
                            if ((_processItem.GetProcessItemMode() == currentMode) ||
                                ((int)_processItem.GetProcessItemMode() == ((int)currentMode + 1)))
                            {
                                if (string.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                {
                                    _processItem.SetCurPriority(1);
                                }
                                else
                                {
                                    _processItem.SetCurPriority(2);
                                }
                            }
                            else
                            {
                                _processItem.SetCurPriority(0);
                            }
                        }
                        else
                        {
                            if (_processItem.GetProcessItemMode() == ModeType.UNKNOW_TYPE)
                            {
                                _processItem.SetCurPriority(0);
                            }
                        }

                        // Clearing the flag keeps SaveGroupProcessInfo from storing this item for
                        // auto mode.
                        _processItem.SetUserSetPriority(false);
                    }
                    break;
                case ModeType.USR_SEL_GAME:
                    if ((_processItem.GetProcessItemMode() == ModeType.GAME_TYPE) ||
                        (_processItem.GetProcessItemMode() == ModeType.USRGAME_TYPE))
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);
                    }
                    else
                    {
                        bool isContained = false;
                        foreach (ProcessInfo item in GameProcessInfoList)
                        {
                            if (string.Compare(_processItem.GetProcessName(), item.ProcessName,false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)item.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isContained = true;
                            }
                        }

                        if(!isContained)
                        {
                            _processItem.SetCurPriorityForce(0,false);
                            _processItem.SetUserSetPriority(false);
                        }

                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_BROWSER:
                    if ((_processItem.GetProcessItemMode() == ModeType.BROWSER_TYPE) ||
                        (_processItem.GetProcessItemMode() == ModeType.USRBROWSER_TYPE))
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);
                    }
                    else
                    {
                        bool isContained = false;
                        foreach (ProcessInfo item in BrowserProcessInfoList)
                        {
                            if (string.Compare(_processItem.GetProcessName(), item.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)item.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isContained = true;
                            }
                        }

                        if (!isContained)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }

                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_STREAM:
                    if ((_processItem.GetProcessItemMode() == ModeType.STREAM_TYPE) ||
                        (_processItem.GetProcessItemMode() == ModeType.USRSTREAM_TYPE))
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);
                    }
                    else
                    {
                        bool isContained = false;
                        foreach (ProcessInfo item in StreamProcessInfoList)
                        {
                            if (string.Compare(_processItem.GetProcessName(), item.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)item.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isContained = true;
                            }
                        }

                        if (!isContained)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }

                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_SILENT:
                    // In this mode user-defined items get priority 1 with the bandwidth lock
                    // released; all others are locked and set to 0. The priority button state is
                    // not changed here.
                    if (_processItem.GetProcessItemMode() == ModeType.USERDEF_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        if (_processItem.IsBWLock == true)
                        {
                            _processItem.IsBWLock = false;
                        }
                    }
                    else
                    {
                        if (_processItem.IsBWLock == false)
                        {
                            _processItem.IsBWLock = true;
                        }
                        _processItem.SetCurPriorityForce(0, false);
                    }
                    break;
                case ModeType.USR_SEL_DEFINED:
                    if (_processItem.GetProcessItemMode() == ModeType.USERDEF_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);
                    }
                    else
                    {
                        bool isContained = false;
                        foreach (ProcessInfo item in UsrDefProcessInfoList)
                        {
                            if (string.Compare(_processItem.GetProcessName(), item.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)item.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isContained = true;
                            }
                        }

                        if (!isContained)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }

                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                // Both modes leave the item as it is. RefreshEachItemData switches to advanced
                // after a manual edit, so the user's values survive.
                case ModeType.USR_SEL_ADVANCED:
                case ModeType.USR_SEL_ROWSTORM:
                    break;
                    
                default:
                    return;
            }
        }

        int GetCFUIAdapterIdx(int _nDLLAdapterIdx)
        {
            // Converts the DLL's adapter numbering to the UI's numbering through systemInfo.
            return systemInfo.ReverseDLLAdapter2UI(_nDLLAdapterIdx);
        }

        /// <summary>
        /// Resets each listed item only; the saved per-mode lists and the file are untouched.
        /// </summary>
        public void Reset2Default()
        {
            foreach (ProcessItem item in UIListProcessList)
            {
                item.Reset2Default();
            }
        }

        /// <summary>
        /// Runs once per tick over every item. A manual edit first switches the whole app to
        /// advanced mode, and auto-mode priorities are applied next. The item's six native counters
        /// are then copied in, and finally its group and adapter display is set.
        /// </summary>
        private void RefreshEachItemData()
        {
            foreach (ProcessItem item in UIListProcessList)
            {
                if(item.IsUserChanged == true)
                {
                    // Because advanced is set before ChangePriorityByAutoMode, that call does
                    // nothing for this item or the remaining ones in this pass, since it only acts
                    // in auto mode.
                    systemInfo.UsrSelModeType = ModeType.USR_SEL_ADVANCED;
                    item.IsUserChanged = false;
                }

                ChangePriorityByAutoMode(item);

                // The counters start at zero because ref arguments must be definitely assigned
                // before the call.
                ulong nInPriority = 0, nInBWLock = 0, nLimitSend = 0, nLimitRecv = 0, nInDownload = 0, nInUpload = 0;
                API_DrawListMem(item.GetPsrRule(),ref nInDownload, ref nInUpload, ref nInPriority, ref nInBWLock, ref nLimitSend, ref nLimitRecv);

                item.RefreshUIPriority(nInPriority);
                item.RefreshUIBWLock(nInBWLock);
                item.RefreshUIBW(nInDownload, nInUpload);
                item.RefreshUIBWLimit(nLimitSend, nLimitRecv);

                /*CrossFire*/
                if (systemInfo.IsEnableCrossFire == true)
                {
                    // The adapter is looked up by the item's priority index in DLL numbering and
                    // converted to UI numbering for display.
                    int nCFAdapterIndex_DLL = API_GetCRPriorityBindAdapter(item.GetPriority());
                    int nCFAdapterIndex_UI = GetCFUIAdapterIdx(nCFAdapterIndex_DLL);

                    int adapterType = 0;
                    // The third argument is true only for a Wi-Fi adapter. A failed type query is
                    // shown as not Wi-Fi.
                    if(API_GetSpeciAdapType(nCFAdapterIndex_DLL, ref adapterType) == true)
                    {
                        if (adapterType == (int)CAPIData.ENUMADAPTERTYPE.WIFIADAPTER)
                        {
                            //mark as TapAdap
                            item.RefreshGroupUI(false, nCFAdapterIndex_UI, true);
                        }
                        else
                        {
                            item.RefreshGroupUI(false, nCFAdapterIndex_UI, false);
                        }
                    }
                    else
                    {
                        item.RefreshGroupUI(false, nCFAdapterIndex_UI, false);
                    }
                }
                else
                {
                    // With CrossFire off, the item gets true and the UNDEFINED index instead of an
                    // adapter.
                    item.RefreshGroupUI(true, UNDEFINED, false);
                }
                
                
            }

            // Cleared only after the loop, so every item in this pass sees the same foreground
            // change.
            isModeChange = false;
        }

        /// <summary>
        /// Items whose rule has no connection left are handed to Add2UsrGameList and then removed.
        /// </summary>
        private void RemoveCurItemData()
        {
            //remove process
            for (int i = 0; i < UIListProcessList.Count; i++)
            {
                ProcessItem processItem = UIListProcessList[i];
                if (API_IsPsrRuleConnExist(processItem.GetPsrRule()) == false)
                {
                    systemInfo.Add2UsrGameList(processItem);
                    UIListProcessList.RemoveAt(i);
                    // The next row has moved into index i.
                    i--;
                }
            }
        }

        /// <summary>
        /// Finds the foreground window's process and records its executable name. When the name
        /// differs from the last one, it stores the name's mode in currentMode and sets
        /// isModeChange for the next refresh. A zero process id leaves everything unchanged.
        /// </summary>
        private void GetActiveWindow()
        {
            uint nCurWindowProcId = 0;
            GetWindowThreadProcessId(GetForegroundWindow(), out nCurWindowProcId);

            if(nCurWindowProcId == 0)
            {
                //do nothing
                return;
            }

            Process process;
            string ActiveProcessName;
            try
            {
                process = Process.GetProcessById((int)nCurWindowProcId);
                // Process.ProcessName has no extension, so ".exe" is added before comparing with
                // item names.
                ActiveProcessName = process.ProcessName + ".exe";
            }
            catch (Exception)
            {
                // The process exited between the two calls; the next tick asks again.
                return;
            }

            AppDomain app = AppDomain.CurrentDomain;
            
            // When this application's own window is in front, its name is recorded but no mode
            // change is raised. The previous mode stays in effect, and returning to the earlier
            // process later counts as a change.
            if (string.Compare(ActiveProcessName, app.FriendlyName, true) == 0)
            {
                CurrentProcess = ActiveProcessName;
                process.Dispose();
                return;
            }
            else if (string.Compare(ActiveProcessName, "ApplicationFrameHost.exe") == 0)
            {
                string path = process.MainModule.FileName;
                
                if (process.MainWindowTitle.Contains("Microsoft Edge"))
                {
                    ActiveProcessName = "MicrosoftEdgeCP.exe";
                }

            }
            process.Dispose();


            // Only a change of foreground name (ignoring case) triggers a new mode lookup.
            // isModeChange then stays set until RefreshEachItemData clears it.
            if (string.Compare(ActiveProcessName, CurrentProcess,true) != 0)
            {
                //check isModeChange
                CurrentProcess = ActiveProcessName;
                currentMode = systemInfo.CheckModeType(ActiveProcessName, false);
                isModeChange = true;
            }
        }//end of get_active_Window
    }
}
