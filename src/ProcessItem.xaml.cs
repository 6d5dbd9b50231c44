/*
 * Shows one network rule, identified by the native handle psrRule, as a WPF row with an icon,
 * name, download and upload limit sliders, a priority button, a group badge and a block toggle,
 * and pushes the user's changes to the native library through the P/Invoke imports. The owner
 * builds each row with the rule handle and bandwidth maxima, then calls the Refresh methods to
 * mirror native values (traffic, limits, priority, block state, adapter) into the UI. Mouse
 * handlers write limits, priority and block state back to the native side. Flags set on slider
 * mouse-down suppress limit refreshes until mouse-up has written the new value, and
 * isUserSetPriority makes automatic priority updates yield to a priority the user picked.
 */
namespace Dragon
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Runtime.InteropServices;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Windows.Interop;
    using RtUICtrlLib;
        /// <summary>
    /// ProcessItem.xaml 的互動邏輯
    /// </summary>
    public partial class ProcessItem : UserControl
    {
        #region import from C++ DLL
        /// <summary>
        /// All imports use the Cdecl convention and take the rule handle as a 64-bit unsigned
        /// value; bool results are marshalled as one byte (I1) instead of the four-byte default.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleBlocked(ulong _psrRule, bool blBlock);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRulePriority(ulong pRuleMem, int nPriority);
        /// <summary>
        /// Both StringBuilder arguments are marshalled as LPWStr output buffers, so a caller must
        /// give them enough capacity before the call.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetProcessNameByRule(ulong psrRule, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessPath);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsRuleExist(ulong _psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return:MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleSendLimit(ulong psrRule, ulong nLimit);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleRecvLimit(ulong psrRule, ulong nLimit);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);
        [DllImport("RtBWCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        [return : MarshalAs(UnmanagedType.I1)]
        public static extern bool IsRtDefDNSRule(ulong _psrRule);
        /// <summary>
        /// Writes the rule's icon address into strICONAddr as a wide string; the constructor sizes
        /// that buffer to Constants.MAX_PATH and splits the result on '/'.
        /// </summary>
        [DllImport("RtBWCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        [return:MarshalAs(UnmanagedType.I4)]
        public static extern int RuleICONAddr(ulong _psrRule, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strICONAddr);
        #endregion

        /// <summary>
        /// The setter only stores the value; the group colour and image change only when
        /// ReInitUIAppearance, SetUsrDefModeType, ResetGroup2Default or bnGroup_Click runs.
        /// </summary>
        public ModeType modeType
        {
            set { _modeType = value; }
            get { return _modeType; }
        }

        #region private variable
        /// <summary>
        /// _modeType is the group shown now; oriModetype holds the type that
        /// SetUsrDefModeType(false) restores.
        /// </summary>
        private ModeType _modeType = ModeType.ERR_TYPE;
        private ModeType oriModetype = ModeType.ERR_TYPE;
        /// <summary>
        /// Handle passed to every native call on this row; it is assigned in the constructor after
        /// ReInitUIAppearance, which makes no native calls.
        /// </summary>
        ulong psrRule;
        string ProcessName;
        string processPath;
        /// <summary>
        /// Last priority picked through btnPriority_Click, read and written by GetSetPriority and
        /// SetSetPriority.
        /// </summary>
        int nSetPriority;
        /// <summary>
        /// Priority level 0 to 5; level 0 is drawn with the Priority-6 image and sorts as 6 in
        /// GetSortPriority.
        /// </summary>
        int nCurPriority = 1;
        /// <summary>
        /// While true, SetCurPriority ignores automatic changes and RefreshUIPriority uses the lock
        /// images.
        /// </summary>
        bool isUserSetPriority = false;
        bool isUserChanged = false;

        /// <summary>
        /// Set on slider mouse-down and cleared on mouse-up; while either is true, RefreshUIBWLimit
        /// and CheckMaxBW leave the sliders alone so a drag is not overwritten.
        /// </summary>
        bool isUsrControlPsDownload = false;
        bool isUsrControlPsUpload = false;

        /// <summary>
        /// Maxima are in bytes while the sliders work in KB (bytes / 1024); both maxima are also
        /// divisors in the slider handlers and CheckMaxBW.
        /// </summary>
        ulong nBWMaxDN = 1;
        ulong nBWMaxUP = 1;
        /// <summary>
        /// Last limits in bytes sent to the native side from the sliders or CheckMaxBW.
        /// </summary>
        ulong nSendLimit = 1;
        ulong nRecvLimit = 1;
        private bool _isLock = false;

        private bool isDNSRule = false;
        public bool IsDNSRule { get { return isDNSRule; } }
        #endregion

        #region function
        /// <summary>
        /// Stores the maxima and mode first, then paints sliders and group, then loads the icon
        /// from one of two sources depending on whether the native side reports a DNS rule.
        /// </summary>
        public ProcessItem(ulong _psrRule, string _ProcessName, string _ProcessPath, ulong _nBWMaxDN, ulong _nBWMaxUP, ModeType _modeType, ModeType _oriModeType)
        {
            // Must run first so the named controls used below exist.
            InitializeComponent();
            nBWMaxDN = _nBWMaxDN;
            nBWMaxUP = _nBWMaxUP;
            modeType = _modeType;
            oriModetype = _oriModeType;
            // Reads nBWMaxDN, nBWMaxUP and _modeType, so those are assigned before this call.
            ReInitUIAppearance();

            psrRule = _psrRule;
            ProcessName = _ProcessName;
            processPath = _ProcessPath;
            // DNS rules get their icon by download from the address the native side reports; any
            // other rule uses the icon associated with its executable path.
            if (IsRtDefDNSRule(psrRule))
            {
                isDNSRule = true;
                StringBuilder pstrICONaddr = new StringBuilder(Constants.MAX_PATH);
                RuleICONAddr(psrRule, pstrICONaddr);
                // Keeps only the last '/'-separated segment as the local file name; for example
                // "a/b/icon.png" yields "icon.png".
                string[] files = pstrICONaddr.ToString().Split('/');
                // The current directory, Constants.IconFolder and the file name are joined by
                // plain concatenation, with no separator added here.
                string strTestPath = (System.IO.Directory.GetCurrentDirectory() + Constants.IconFolder + files[files.Length - 1]);
                // Appends five random characters at least once and keeps appending while a file
                // with that name exists, so the download goes to a new file; for example
                // "icon.png" may become "icon.pngA3k9Q".
                do
                {
                    strTestPath += GetRandomString(5);
                }
                while (System.IO.File.Exists(strTestPath));
                try
                {
                    // Directory.CreateDirectory does nothing when the folder already exists.
                    System.IO.Directory.CreateDirectory(System.IO.Directory.GetCurrentDirectory() + Constants.IconFolder);
                    // DownloadFile is synchronous, so the constructor waits for the whole transfer
                    // before continuing.
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        client.DownloadFile(pstrICONaddr.ToString(), strTestPath);
                    }
                    // The Uri constructor needs an absolute path here; strTestPath is built from
                    // the current directory.
                    imgProcess.Source = new BitmapImage(new Uri(strTestPath));
                }
                catch (Exception e)
                {
                    // Any failure in creating the folder, downloading or loading the image ends
                    // here, and the row falls back to the packaged default icon.
                    Console.WriteLine(e.ToString());
                    imgProcess.Source = new BitmapImage(new Uri("image/application_icon_default.png", UriKind.Relative));
                }
            }

            else
            {
                // GetIcon returns null when the path does not name an existing file, which selects
                // the default icon below.
                imgProcess.Source = GetIcon(processPath);
                if (imgProcess.Source == null)
                {
                    imgProcess.Source = new BitmapImage(new Uri("image/application_icon_default.png", UriKind.Relative));
                }
            }
            txtProcess.Text = ProcessName;
        }
        /// <summary>
        /// Only stored and exposed here; nothing in this class reads it.
        /// </summary>
        public bool IsUserChanged
        {
            get { return isUserChanged; }
            set { isUserChanged = value; }
        }
        /// <summary>
        /// GetRandomString
        /// </summary>
        public static string GetRandomString(int length)
        {
            // Each character picks one of three kinds with equal chance: a decimal digit, a
            // character code from 65 to 90, or a character code from 97 to 121 (the upper bound of
            // Random.Next is exclusive).
            Random random = new Random();
            string strChars = "";
            for (int i = 0; i < length; i++)
            {
                switch (random.Next(0, 3))
                {
                    case 0:
                        // Appending an int to a string adds its decimal text, so this contributes
                        // one digit from "0" to "9".
                        strChars += random.Next(0, 10);
                        break;
                    case 1:
                        strChars += Convert.ToChar(random.Next(65, 91));
                        break;
                    case 2:
                        strChars += Convert.ToChar(random.Next(97, 122));
                        break;
                }
            }
            return strChars;
        }
        public void Reset2Default()
        {
            // Drops the user's priority lock so automatic priority updates through SetCurPriority
            // are accepted again.
            isUserSetPriority = false;
            //判斷是遊戲模式、瀏覽器模式、串流模式會多一個遊戲類型、設定為未知以重做顏色
            if ( _modeType == ModeType.USRBROWSER_TYPE ||
                 _modeType == ModeType.USRGAME_TYPE ||
                 _modeType == ModeType.USRSTREAM_TYPE )
            {
                // Only forced groups revert to the unknown group; automatic groups keep their
                // look.
                ResetGroup2Default();
            }


            // A limit of 0 is the value the slider handlers and CheckMaxBW send for no limit, so
            // the slider is moved to the maximum to match.
            API_SetRuleSendLimit(psrRule, 0);
            // Converts bytes to KB with integer division; for example a maximum of 10485760 bytes
            // shows as 10240.
            psUpload.RestrictValue = nBWMaxUP / 1024;

            API_SetRuleRecvLimit(psrRule, 0);
            psDownload.RestrictValue = nBWMaxDN / 1024;

            // Native priority goes back to 1, the same as the initial nCurPriority; nCurPriority
            // and the priority image are left as they are here.
            API_SetRulePriority(psrRule, 1);

            // The IsBWLock setter also tells the native side the rule is unblocked and repaints
            // the row.
            IsBWLock = false;
        }
        /// <summary>
        /// 讓主UI取得這個process的rule pointer的函式 Let MainWindow get the rule pointer
        /// </summary>
        /// <returns>process item中的1個process rule pointer</returns>
        public ulong GetPsrRule()
        {
            return psrRule;
        }
        /// <summary>
        /// 讓mainwindow取得現在這個process priority的函式
        /// </summary>
        /// <returns>目前的process priority</returns>
        public int GetSortPriority()
        {
            // Level 0 sorts as 6 so it comes after levels 1 to 5, matching the Priority-6 image
            // used for it.
            if (nCurPriority == 0)
                return 6;
            else
                return nCurPriority;
        }
        /// <summary>
        /// 取得現在單獨process的priority
        /// </summary>
        /// <returns>此process含的priority</returns>
        public int GetPriority()
        {
            return nCurPriority;
        }
        public void SetCurPriority(int _nCurPriority)
        {
            // Automatic update: skipped while the user has locked a priority, and the native call
            // is made only when the level changes.
            if (!isUserSetPriority && nCurPriority != _nCurPriority)
            {
                nCurPriority = _nCurPriority;
                API_SetRulePriority(psrRule, nCurPriority); //讓dll可以flush
            }
        }
        public void SetUserSetPriority(bool isSet)
        {
            isUserSetPriority = isSet;
        }
        public bool GetUserSetPriority()
        {
            return isUserSetPriority;
        }
        /// <summary>
        /// 設定process的priority，切勿用在user click按鈕事件
        /// </summary>
        /// <param name="_nCurPriority">傳遞進來的priority</param>
        /// <param name="isInitSet">是否是初始設定: true: 一定寫入dll</param>
        public void SetCurPriorityForce(int _nCurPriority, bool isInitSet = false)
        {
            // Clears the user lock, so later SetCurPriority calls are accepted; isInitSet writes
            // to the native side even when the level is unchanged.
            isUserSetPriority = false;
            if (isInitSet || nCurPriority != _nCurPriority)
            {
                nCurPriority = _nCurPriority;
                API_SetRulePriority(psrRule, nCurPriority); //讓dll可以flush
            }
        }
        /// <summary>
        /// 提供給mainwindow可以讓process item release button priority的函式
        /// </summary>
        /// <param name="_isEnable">指定是否要讓按鈕release</param>
        public void EnablePriorityButton(bool _isEnable)
        {
            btnPriority.IsEnabled = _isEnable;
        }
        /// <summary>
        /// 設定是否是User defined模式的function
        /// </summary>
        /// <param name="_isSetorRemove">確認是否是要設定 v.s 取消</param>
        public void SetUsrDefModeType(bool _isSetorRemove)
        {
            // true saves the current type and switches to USERDEF_TYPE; false restores the saved
            // type and repaints its look. Calling with true twice in a row saves USERDEF_TYPE
            // itself, so a later false keeps the user-defined look.
            BrushConverter converter = new BrushConverter();
            if (_isSetorRemove)
            {
                //把原始類型存起來，已達成true false切換
                oriModetype = _modeType;
                _modeType = ModeType.USERDEF_TYPE;
                recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
            }
            else
            {
                //從原始類型作設定
                _modeType = oriModetype;
                // A restored type not listed here, such as ERR_TYPE, leaves the colour and image
                // as they were.
                switch (_modeType)
                {
                    case ModeType.GAME_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game.png", UriKind.Relative));
                        break;
                    case ModeType.BROWSER_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_web.png", UriKind.Relative));
                        break;
                    case ModeType.STREAM_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_stream.png", UriKind.Relative));
                        break;
                    case ModeType.USERDEF_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
                        break;
                    case ModeType.USRGAME_TYPE:
                        // The group button is made visible for forced and unknown types but never
                        // collapsed in this method.
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-selected.png", UriKind.Relative));
                        break;
                    case ModeType.UNKNOW_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_none.png", UriKind.Relative));
                        break;
                    case ModeType.USRSTREAM_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_stream_selected.png", UriKind.Relative));
                        break;
                    case ModeType.USRBROWSER_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_web_selected.png", UriKind.Relative));
                        break;
                }
            }
        }
        public int GetSetPriority()
        {
            return nSetPriority;
        }
        public void SetSetPriority(int _nSetPriority)
        {
            nSetPriority = _nSetPriority;
        }
        /// <summary>
        /// Changing the path does not reload the icon; GetIcon is only called from the constructor.
        /// </summary>
        public string ProcessPath
        {
            get { return processPath; }
            set { processPath = value; }
        }
        public string GetProcessName() { return ProcessName; }
        public void RefreshUIBWLock(ulong _nBlock)
        {
            // Any nonzero value counts as blocked.
            bool isBlocked = Convert.ToBoolean(_nBlock);
            // Compared first because every IsBWLock assignment calls the native API and repaints
            // the row.
            if (IsBWLock != isBlocked)
            {
                IsBWLock = isBlocked;
            }
        }
        public ModeType GetProcessItemMode()
        {
            return _modeType;
        }

        public void RefreshUIPriority(ulong _nDllPriority)
        {
            // Mirrors a native priority into nCurPriority and the image; the lock images mark a
            // priority the user set. Values outside 0 to 5 change nothing.
            if (isUserSetPriority)
            {
                switch (_nDllPriority)
                {
                    case 5:
                        nCurPriority = 5;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_lock.png", UriKind.Relative));
                        break;
                    case 4:
                        nCurPriority = 4;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_lock.png", UriKind.Relative));
                        break;
                    case 3:
                        nCurPriority = 3;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_lock.png", UriKind.Relative));
                        break;
                    case 2:
                        nCurPriority = 2;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_lock.png", UriKind.Relative));
                        break;
                    case 1:
                        nCurPriority = 1;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_lock.png", UriKind.Relative));
                        break;
                    case 0:
                        nCurPriority = 0;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                        break;
                }
            }
            else
            {
                switch (_nDllPriority)
                {
                    case 5:
                        nCurPriority = 5;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_none.png", UriKind.Relative));
                        break;
                    case 4:
                        nCurPriority = 4;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_none.png", UriKind.Relative));
                        break;
                    case 3:
                        nCurPriority = 3;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_none.png", UriKind.Relative));
                        break;
                    case 2:
                        nCurPriority = 2;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_none.png", UriKind.Relative));
                        break;
                    case 1:
                        nCurPriority = 1;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_none.png", UriKind.Relative));
                        break;
                    case 0:
                        nCurPriority = 0;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_none.png", UriKind.Relative));
                        break;
                }

            }
        }
        public void RefreshUIBW(ulong _nDownload, ulong _nUpload)
        {
            // Bytes become whole KB by integer division; for example 1536 bytes shows as "1
            // KBytes".
            psDownload.ProgressText = string.Format("{0} KBytes", _nDownload / 1024);
            psUpload.ProgressText = string.Format("{0} KBytes", _nUpload / 1024);

            psDownload.CurrentValue = _nDownload / 1024;
            psUpload.CurrentValue = _nUpload / 1024;
        }
        public void RefreshUIBWLimit(ulong _nSendLimit, ulong _nRecvLimit)
        {
            // A zero limit is skipped, so the slider keeps its position when the native side
            // reports no limit; the division is in floating point, so 1536 gives 1.5.
            if (!(isUsrControlPsDownload || isUsrControlPsUpload))
            {
                if (!(_nRecvLimit == 0))
                {
                    psDownload.RestrictValue = System.Convert.ToDouble(_nRecvLimit) / 1024.0f;
                }
                if (!(_nSendLimit == 0))
                {
                    psUpload.RestrictValue = System.Convert.ToDouble(_nSendLimit) / 1024.0f;
                }
            }//量條正在手動修改，這邊忽略不做Update
        }
        public void RefreshGroupUI(bool _isCFGroup, int _nUIAdapterIdx, bool _isWifi = false)
        {
            // A true _isCFGroup shows the group grid; otherwise the adapter status grid is shown
            // with an adapter image.
            if (_isCFGroup == true)
            {
                grGroup.Visibility = Visibility.Visible;
                grCFStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The Wi-Fi flag takes precedence over the adapter index.
                if(_isWifi == true)
                {
                    imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                }
                else
                {
                    // Indexes 0 to 3 select nic images 1 to 4; any other index falls back to the
                    // first.
                    switch (_nUIAdapterIdx)
                    {
                        case 0:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_1.png", UriKind.Relative));
                            break;
                        case 1:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_2.png", UriKind.Relative));
                            break;
                        case 2:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_3.png", UriKind.Relative));
                            break;
                        case 3:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_4.png", UriKind.Relative));
                            break;
                        default:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_1.png", UriKind.Relative));
                            break;
                    }
                }
                grGroup.Visibility = Visibility.Collapsed;
                grCFStatus.Visibility = Visibility.Visible;
            }
        }
        public void CheckMaxBW(ulong _nBWMaxDN, ulong _nBWMaxUP)
        {

            // When a maximum changes, keeps each limit at the same fraction of the new maximum and
            // sends it to the native side. Example: old download maximum 10240000 bytes with the
            // slider at 5000 KB gives rate 5000*1024/10240000 = 0.5; a new maximum of 20480000
            // gives MaxValue 20000, slider 10000 and a receive limit of 10240000 bytes.
            if (!(isUsrControlPsDownload || isUsrControlPsUpload))
            {
                double psd_Rate = 0;
                double psu_Rate = 0;
                // If neither maximum changed, nothing is recalculated or sent.
                if (nBWMaxDN != _nBWMaxDN || nBWMaxUP != _nBWMaxUP)
                {
                    // The rates use the old maxima, so they must be computed before nBWMaxDN and
                    // nBWMaxUP are overwritten below.
                    psd_Rate = psDownload.RestrictValue * 1024 / (nBWMaxDN);
                    psu_Rate = psUpload.RestrictValue * 1024 / (nBWMaxUP);
                    psd_Rate = NormalizeLimitRate(psd_Rate);
                    psu_Rate = NormalizeLimitRate(psu_Rate);

                    nBWMaxDN = _nBWMaxDN;
                    nBWMaxUP = _nBWMaxUP;

                    psDownload.MaxValue = nBWMaxDN / 1024;
                    psDownload.RestrictValue = psDownload.MaxValue * psd_Rate;
                    // Convert.ToUInt64 rounds the double to the nearest integer before it is
                    // scaled back to bytes.
                    nRecvLimit = Convert.ToUInt64(psDownload.RestrictValue) * 1024;
                    // After NormalizeLimitRate any rate above 0.95 is 1.0, so this branch sends 0
                    // (no limit) in exactly those cases.
                    if (psd_Rate > 0.95) // > 95% set no limit
                    {
                        API_SetRuleRecvLimit(psrRule, 0);
                    }
                    else
                    {
                        API_SetRuleRecvLimit(psrRule, nRecvLimit);
                    }

                    psUpload.MaxValue = nBWMaxUP / 1024;
                    psUpload.RestrictValue = psUpload.MaxValue * psu_Rate;
                    nSendLimit = Convert.ToUInt64(psUpload.RestrictValue) * 1024;
                    if (psu_Rate > 0.95) // > 95% set no limit
                    {
                        API_SetRuleSendLimit(psrRule, 0);
                    }
                    else
                    {
                        API_SetRuleSendLimit(psrRule, nSendLimit);
                    }
                }
            }
            //量條正在手動修改，這邊忽略不做Update
        }
        private double NormalizeLimitRate(double _fLimit)
        {
            // Clamps a limit fraction: above 0.95 becomes 1.0 and below 0.1 becomes 0.1; for
            // example 0.97 gives 1.0, 0.05 gives 0.1 and 0.5 stays 0.5.
            if (_fLimit > 0.95) // > 95% set no limit
            {
                _fLimit = 1.0;
            }
            else if (_fLimit < 0.1) // < 10% set min limit
            {
                _fLimit = 0.1;
            }
            return _fLimit;
        }
        #endregion
        /// <summary>
        /// 恢復到指GAME/Strem/Browser/User 那一項的模式
        /// </summary>
        private void ResetGroup2Default()
        {
            // Turns a forced game, stream or browser group back into the unknown group; any other
            // mode is left unchanged.
            BrushConverter converter = new BrushConverter();
            switch (_modeType)
            {
                case ModeType.USRGAME_TYPE: //取消強制遊戲模式
                case ModeType.USRSTREAM_TYPE://取消強制影音模式
                case ModeType.USRBROWSER_TYPE://取消強制瀏覽器模式
                    recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_none.png", UriKind.Relative));
                    _modeType = ModeType.UNKNOW_TYPE;
                    break;
                default:
                    break;
            }
        }
        private void bnGroup_Click(object sender, RoutedEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            // Each click moves to the next forced group: unknown, game, stream, browser, then back
            // to unknown. Automatic groups ignore the click. Only the look and _modeType change;
            // no native call is made here.
            switch (_modeType)
            {
                //設定強制遊戲
                case ModeType.UNKNOW_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-selected.png", UriKind.Relative));
                    _modeType = ModeType.USRGAME_TYPE;
                    break;
                //設定強制影音
                case ModeType.USRGAME_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_stream_selected.png", UriKind.Relative));
                    _modeType = ModeType.USRSTREAM_TYPE;
                    break;
                //設定強制瀏覽器
                case ModeType.USRSTREAM_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_web_selected.png", UriKind.Relative));
                    _modeType = ModeType.USRBROWSER_TYPE;
                    break;
                //取消強制瀏覽器
                case ModeType.USRBROWSER_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_none.png", UriKind.Relative));
                    _modeType = ModeType.UNKNOW_TYPE;
                    break;
                default:
                    break;
            }
        }
        private System.Windows.Media.ImageSource GetIcon(string fileName)
        {
            // A missing file, or a null or empty path, returns null so the caller can pick the
            // default icon.
            if (System.IO.File.Exists(fileName))
            {
                using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
                {
                    // Builds a WPF image from the icon handle covering the icon's full width and
                    // height; the Icon is disposed when the using block ends.
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                        icon.Handle,
                        new System.Windows.Int32Rect(0, 0, icon.Width, icon.Height),
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
            }
            return null;
        }
        private void ReInitUIAppearance()
        {
            // Slider maxima are set from bytes to KB and the limit starts at the maximum, which
            // shows no limit.
            psUpload.MaxValue = nBWMaxUP / 1024;
            psUpload.RestrictValue = psUpload.MaxValue;

            psDownload.MaxValue = nBWMaxDN / 1024;
            psDownload.RestrictValue = psDownload.MaxValue;

            BrushConverter converter = new BrushConverter();
            // Any type not listed here, such as ERR_TYPE, leaves the group colour and image
            // unchanged.
            switch (_modeType)
            {
                case ModeType.GAME_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_game.png", UriKind.Relative));
                    break;
                case ModeType.BROWSER_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_web.png", UriKind.Relative));
                    break;
                case ModeType.STREAM_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_stream.png", UriKind.Relative));
                    break;
                case ModeType.USERDEF_TYPE:
                    recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
                    break;
                case ModeType.USRGAME_TYPE:
                    bnGroup.Visibility = Visibility.Visible;
                    recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-selected.png", UriKind.Relative));
                    break;
                case ModeType.USRSTREAM_TYPE:
                    bnGroup.Visibility = Visibility.Visible;
                    recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_stream_selected.png", UriKind.Relative));
                    break;
                case ModeType.USRBROWSER_TYPE:
                    bnGroup.Visibility = Visibility.Visible;
                    recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_web_selected.png", UriKind.Relative));
                    break;
                case ModeType.UNKNOW_TYPE:
                    bnGroup.Visibility = Visibility.Visible;
                    recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                    imgGroup.Source = new BitmapImage(new Uri("image/group_none.png", UriKind.Relative));
                    break;
            }
        }

        private void psDownload_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // On release, a limit above 95% of the maximum is sent as 0 (no limit); otherwise the
            // KB value is raised to at least 1 and sent in bytes. Example: 512.7 KB gives
            // (ulong)(512.7 * 1024) = 525004 bytes, with the fraction truncated.
            if (psDownload.RestrictValue * 1024 / nBWMaxDN > 0.95)
            {
                //set no limit
                API_SetRuleRecvLimit(psrRule, 0);
            }
            else
            {
                // The int cast truncates, so a slider value of 0.6 counts as 0 and is raised to 1
                // KB.
                if ((int)psDownload.RestrictValue < 1)
                {
                    psDownload.RestrictValue = 1;
                }
                nRecvLimit = (ulong)(psDownload.RestrictValue * 1024);
                API_SetRuleRecvLimit(psrRule, nRecvLimit);
            }
            // Cleared only after the new limit is sent, so limit refreshes cannot move the slider
            // while it is being released.
            isUsrControlPsDownload = false;
        }

        private void psDownload_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Blocks RefreshUIBWLimit and CheckMaxBW from moving the sliders while the user drags.
            isUsrControlPsDownload = true;
        }

        private void psUpload_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same rule as the download slider: above 95% of the maximum sends 0, otherwise at
            // least 1 KB converted to bytes.
            if (psUpload.RestrictValue * 1024 / nBWMaxUP > 0.95)
            {
                //set no limit
                API_SetRuleSendLimit(psrRule, 0);
            }
            else
            {
                if ((int)psUpload.RestrictValue < 1)
                {
                    psUpload.RestrictValue = 1;
                }
                nSendLimit = (ulong)(psUpload.RestrictValue * 1024);

                API_SetRuleSendLimit(psrRule, nSendLimit);
            }
            // Cleared only after the upload limit is sent.
            isUsrControlPsUpload = false;
        }
        private void psUpload_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isUsrControlPsUpload = true;
        }

        private void btnPriority_Click(object sender, RoutedEventArgs e)
        {
            // Locks the priority against automatic updates, then moves one step through the cycle
            // 1, 2, 3, 4, 5, 0 and back to 1, updating the native side, the lock image,
            // nCurPriority and nSetPriority together.
            isUserSetPriority = true;
            switch (nCurPriority)
            {
                case 1:
                    API_SetRulePriority(psrRule, 2);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_lock.png", UriKind.Relative));
                    nCurPriority = 2;
                    nSetPriority = 2;
                    break;
                case 2:
                    API_SetRulePriority(psrRule, 3);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_lock.png", UriKind.Relative));
                    nCurPriority = 3;
                    nSetPriority = 3;
                    break;
                case 3:
                    API_SetRulePriority(psrRule, 4);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_lock.png", UriKind.Relative));
                    nCurPriority = 4;
                    nSetPriority = 4;
                    break;
                case 4:
                    API_SetRulePriority(psrRule, 5);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_lock.png", UriKind.Relative));
                    nCurPriority = 5;
                    nSetPriority = 5;
                    break;
                case 5:
                    API_SetRulePriority(psrRule, 0);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                    nCurPriority = 0;
                    nSetPriority = 0;
                    break;
                case 0:
                    API_SetRulePriority(psrRule, 1);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_lock.png", UriKind.Relative));
                    nCurPriority = 1;
                    nSetPriority = 1;
                    break;
                default:
                    // Any level outside 0 to 5 goes to 0, the level shown with the Priority-6
                    // image.
                    API_SetRulePriority(psrRule, 0);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                    nCurPriority = 0;
                    nSetPriority = 0;
                    break;
            }
        }

        private void btnPriority_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-click only releases the lock; the level and image stay until the next
            // SetCurPriority or RefreshUIPriority call.
            isUserSetPriority = false;
        }
        public Boolean IsBWLock
        {
            get
            {
                return _isLock;
            }
            set
            {
                // Every assignment calls API_SetRuleBlocked and repaints the row, even when the
                // value does not change.
                _isLock = value;
                if (_isLock == false)
                {
                    grProcessItem.Opacity = 1;
                    BrushConverter converter = new BrushConverter();
                    recProcessItem.Fill = (Brush)converter.ConvertFrom("#434742");
                    recProcessItem.Opacity = 0.6;

                    API_SetRuleBlocked(psrRule, false);
                    imgBlock.Source = new BitmapImage(new Uri("image/unblock.png", UriKind.Relative));
                }
                else
                {
                    // Blocked rows are dimmed by lowering the grid opacity and darkening the
                    // overlay rectangle.
                    grProcessItem.Opacity = 0.2;
                    recProcessItem.Fill = Brushes.Black;
                    recProcessItem.Opacity = 0.3;
                    API_SetRuleBlocked(psrRule, true);
                    imgBlock.Source = new BitmapImage(new Uri("image/block.png", UriKind.Relative));
                }
            }
        }
        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the block state; the IsBWLock setter sends it to the native side.
            if (IsBWLock)
            {
                IsBWLock = false;
            }
            else
            {
                IsBWLock = true;
            }
        }

        private void btnLock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the block icon at full opacity on hover; MouseLeave returns it to 0.7.
            imgBlock.Opacity = 1;
        }

        private void btnLock_MouseLeave(object sender, MouseEventArgs e)
        {
            imgBlock.Opacity = 0.7;
        }
    }
}
