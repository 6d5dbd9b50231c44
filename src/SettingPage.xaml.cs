/*
 * Implements a WPF settings control laid out as an accordion: four header buttons each open one
 * panel, and opening one closes the others. UIDisplayChanged is the only place that sets curPage.
 * It puts a newly built child control into the chosen grid, empties the other grids, swaps the
 * fold and unfold images, and turns the native diagnostic log on only for the log view. Two
 * one-second DispatcherTimers run alongside it. One pulls diagnostic messages from the native
 * library into lvDiag, and the other polls systemInfo to show or hide the priority button. State
 * shared with the child panels lives in the SystemInfo and ListNetworkProcess objects given to the
 * constructor.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Dragon
{
    /// <summary>
    /// SettingPage.xaml 的互動邏輯
    /// </summary>
    public partial class SettingPage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shared settings object from the constructor. It is handed to every child panel and is
        /// also read by the support-polling timer, so changes made by a panel are seen here.
        /// </summary>
        private SystemInfo systemInfo;
        /// <summary>
        /// Passed on only to UsrDefPage and reset by bnReset_Click.
        /// </summary>
        private ListNetworkProcess listNetworkProcess;

        /// <summary>
        /// Native entry points imported from an unmanaged DLL with the cdecl calling convention.
        /// The return attributes set how each result is marshalled: I4 is a four-byte integer and
        /// I1 a one-byte boolean.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_IsCrossFireSupported();

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern void API_EnableCrossFire(bool _blEnabled);

        /// <summary>
        /// The StringBuilder is marshalled as a pointer to a UTF-16 buffer, so the caller must
        /// allocate enough capacity before the call; the log timer uses 255 characters.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetDiagMsg([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strBuilder);

        /// <summary>
        /// Takes a rollback flag and a priority byte, and returns a one-byte boolean.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SwitchPriority2CF(bool isModifyRollBack, byte nPriority);

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetDiagMsgCount();

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern void API_EnableDiagMsg(bool _blEnabled);

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsCrossFireEnabled();

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetWIFISpeed(uint _unWifiSpeed);

        /// <summary>
        /// Records which panel is open. ALLCOLLAPSED means none is open. Any value without its own
        /// case, such as UNDEFINED, falls to UIDisplayChanged's default branch, which behaves like
        /// ALLCOLLAPSED.
        /// </summary>
        private enum UISettingPage
        {
            ALLCOLLAPSED,
            CFSETTINGPAGE,
            SILENTMODEPAGE,
            ADVSETTING,
            LOGVIEWPAGE,
            UNDEFINED
        };

        /// <summary>
        /// Tick handler for timerLog, called once a second while the log view is running. It reads
        /// one message from the native side and appends it to lvDiag. DispatcherTimer raises Tick
        /// on the dispatcher's own thread, so Dispatcher.Invoke here runs the delegate
        /// synchronously on that thread.
        /// </summary>
        private void timerDiagMsg_Elapsed(object sender, EventArgs e)
        {
            int u32Size = API_GetDiagMsgCount();
            // 0xFF gives room for 255 characters, which the native call fills in place.
            StringBuilder strBuilder = new StringBuilder(0xFF);
            API_GetDiagMsg(strBuilder);

            this.Dispatcher.Invoke(
                    new Action(
                        delegate()
                        {
                            // String.Compare returns 0 only on an exact match, so a message
                            // reading EMPTY is treated as no message and nothing is added.
                            if (String.Compare(strBuilder.ToString(), "EMPTY") != 0)
                            {
                                // The item added is the StringBuilder itself. A new one is built
                                // each tick, so each list item keeps its own text.
                                lvDiag.Items.Add(strBuilder);

                                // Scrolls to the last item so the view follows the newest message.
                                lvDiag.ScrollIntoView(lvDiag.Items[lvDiag.Items.Count - 1]);
                            }

                        }
                    ), null);
        }

        /// <summary>
        /// Tick handler for timerCFSupported, run every second from startup. When support is
        /// reported, the priority button is shown. When it is not, the priority panel is collapsed
        /// first if it is the open page, so it does not stay visible under a hidden button.
        /// </summary>
        private void timerCFSupported_Elapsed(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(
                        new Action(
                            delegate()
                            {
                                if (systemInfo.IsCFSupported())
                                {
                                    bnCFPrioritySetting.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    if (curPage == UISettingPage.CFSETTINGPAGE)
                                    {
                                        UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
                                    }
                                    bnCFPrioritySetting.Visibility = Visibility.Collapsed;
                                }
                            }
                        ), null);
        }

        /// <summary>
        /// Both timers are created by field initializers, so they exist before the constructor
        /// calls InitSettingPage.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timerLog = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer timerCFSupported = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Wires the tick handlers and sets one-second intervals. The log timer starts only if
        /// systemInfo says the diagnostic view was enabled, while the support poll always starts.
        /// This must run after systemInfo is assigned, because it reads IsEnableDiagView.
        /// </summary>
        private void InitSettingPage()
        {
            timerLog.Tick += new EventHandler(timerDiagMsg_Elapsed);
            // new TimeSpan(0, 0, 1) is hours, minutes, seconds, which gives one second.
            timerLog.Interval = new TimeSpan(0, 0, 1);
            if (systemInfo.IsEnableDiagView)
            {
                EnableLogTimer(true);
            }

            timerCFSupported.Tick += new EventHandler(timerCFSupported_Elapsed);
            timerCFSupported.Interval = new TimeSpan(0, 0, 1);
            timerCFSupported.Start();
        }

        /// <summary>
        /// Has no initializer, so it starts as ALLCOLLAPSED, the first member with value 0, until
        /// the first call to UIDisplayChanged.
        /// </summary>
        UISettingPage curPage;

        /// <summary>
        /// InitializeComponent must come first so that the named XAML elements exist. The two
        /// shared objects are then stored before InitSettingPage reads systemInfo.
        /// </summary>
        public SettingPage(SystemInfo _systemInfo, ListNetworkProcess _listNetworkProcess)
        {
            InitializeComponent();

            systemInfo = _systemInfo;
            listNetworkProcess = _listNetworkProcess;

            InitSettingPage();
        }

        /// <summary>
        /// Starts or stops only the message-polling timer; it does not change the native diagnostic
        /// setting or systemInfo.
        /// </summary>
        public void EnableLogTimer(bool isEnable)
        {
            if (isEnable)
            {
                timerLog.Start();
            }
            else
            {
                timerLog.Stop();
            }
        }

        /// <summary>
        /// Calls the native switch, then mirrors the result in systemInfo. IsAutoPriority is kept
        /// as the inverse, so enabling sets it to false and disabling sets it to true.
        /// </summary>
        private void EnableCrossFire(bool isEnable)
        {
            API_EnableCrossFire(isEnable);
            systemInfo.IsAutoPriority = !isEnable;
            systemInfo.IsEnableCrossFire = isEnable;
        }

        private void bnWifiSpeedConfirm_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Toggle pattern shared by every header button. Clicking the header of the open panel
        /// collapses everything; clicking any other header opens that panel in its place.
        /// </summary>
        private void bnLogMsg_Click(object sender, RoutedEventArgs e)
        {
            if (curPage == UISettingPage.LOGVIEWPAGE)
            {
                UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
            }
            else
            {
                UIDisplayChanged(UISettingPage.LOGVIEWPAGE);
            }
        }

        /// <summary>
        /// Goes to the same SILENTMODEPAGE state as bnUsrDefinedSetting_Click.
        /// </summary>
        private void bnSilentSetting_Click(object sender, RoutedEventArgs e)
        {
            if (curPage == UISettingPage.SILENTMODEPAGE)
            {
                UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
            }
            else
            {
                UIDisplayChanged(UISettingPage.SILENTMODEPAGE);
            }
        }

        /// <summary>
        /// Opens the priority panel only when GetCFSupported returns 0. Any other value shows the
        /// resource message and leaves curPage and the layout unchanged.
        /// </summary>
        private void bnCFPrioritySetting_Click(object sender, RoutedEventArgs e)
        {
            if (curPage == UISettingPage.CFSETTINGPAGE)
            {
                UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
            }
            else
            {
                if (systemInfo.GetCFSupported() == 0)
                {
                    UIDisplayChanged(UISettingPage.CFSETTINGPAGE);
                }
                else
                {
                    MessageBox.Show(Dragon.Properties.Resources.mb_RrowStorm_ErrMsg);
                }
            }
        }

        /// <summary>
        /// Switches native diagnostic messages, records the choice in systemInfo, and starts or
        /// stops the polling timer. The list is cleared in both directions. When enabling, it is
        /// cleared before the timer starts, so the first tick appends to an empty list.
        /// </summary>
        private void EnableLogView(bool _isEnable)
        {
            if (_isEnable)
            {
                API_EnableDiagMsg(true);
                systemInfo.IsEnableDiagView = true;
                lvDiag.Items.Clear();
                EnableLogTimer(true);
            }
            else
            {
                API_EnableDiagMsg(false);
                lvDiag.Items.Clear();
                systemInfo.IsEnableDiagView = false;
                EnableLogTimer(false);
            }
        }

        /// <summary>
        /// Stores the new page first, so the timers and click handlers compare against it. Each
        /// branch then sets all four containers, all four header images and all four header
        /// markers. The open panel's child control is built new each time it opens and is removed
        /// when another page is chosen. Every branch ends by calling EnableLogView, so leaving the
        /// log view turns native messages off and empties lvDiag.
        /// </summary>
        private void UIDisplayChanged(UISettingPage _curPage)
        {
            curPage = _curPage;

            switch (_curPage)
            {
                case UISettingPage.ALLCOLLAPSED:

                    grPriSetting.Visibility = Visibility.Collapsed;
                    // Clear is called only when the grid actually holds children.
                    if (grPriSetting.Children.Count > 0)
                    {
                        grPriSetting.Children.Clear();
                    }

                    grUsrDefinedSetting.Visibility = Visibility.Collapsed;
                    if (grUsrDefinedSetting.Children.Count > 0)
                    {
                        grUsrDefinedSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Collapsed;
                    if (grAdvSetting.Children.Count > 0)
                    {
                        grAdvSetting.Children.Clear();
                    }

                    lvDiag.Visibility = Visibility.Collapsed;

                    // Relative URIs are resolved against the application's base location.
                    // btn_unfold marks a closed header and btn_fold marks the open one.
                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));

                    // Hidden keeps each marker's layout space, unlike Collapsed, so the headers do
                    // not shift when a marker appears.
                    imgBtnCFPrioritySetting.Visibility = Visibility.Hidden;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Hidden;
                    imgBtnAdvSetting.Visibility = Visibility.Hidden;
                    imgBtnLogMsg.Visibility = Visibility.Hidden;

                    UIPositionChanged(UISettingPage.ALLCOLLAPSED);
                    // Collapsing all panels also stops native diagnostic output and the log timer.
                    EnableLogView(false);
                    break;

                case UISettingPage.CFSETTINGPAGE:
                    grPriSetting.Visibility = Visibility.Visible;

                    // grPriSetting is not cleared here. Every other branch of this switch empties
                    // it, and the click handler reaches this case only when this page is not
                    // already current, so the grid ends up holding one child.
                    CFPriSetting pPriSeting = new CFPriSetting(systemInfo);
                    grPriSetting.Children.Add(pPriSeting);

                    grUsrDefinedSetting.Visibility = Visibility.Collapsed;
                    if (grUsrDefinedSetting.Children.Count > 0)
                    {
                        grUsrDefinedSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Collapsed;
                    if (grAdvSetting.Children.Count > 0)
                    {
                        grAdvSetting.Children.Clear();
                    }

                    lvDiag.Visibility = Visibility.Collapsed;

                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_fold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));

                    imgBtnCFPrioritySetting.Visibility = Visibility.Visible;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Hidden;
                    imgBtnAdvSetting.Visibility = Visibility.Hidden;
                    imgBtnLogMsg.Visibility = Visibility.Hidden;
                    
                    UIPositionChanged(UISettingPage.CFSETTINGPAGE);
                    EnableLogView(false);
                    break;

                case UISettingPage.SILENTMODEPAGE:

                    grPriSetting.Visibility = Visibility.Collapsed;
                    if (grPriSetting.Children.Count > 0)
                    {
                        grPriSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Collapsed;
                    if (grAdvSetting.Children.Count > 0)
                    {
                        grAdvSetting.Children.Clear();
                    }

                    grUsrDefinedSetting.Visibility = Visibility.Visible;

                    // This is the only panel that also receives listNetworkProcess.
                    UsrDefPage pUsrDefPage = new UsrDefPage(systemInfo, listNetworkProcess);
                    grUsrDefinedSetting.Children.Add(pUsrDefPage);

                    lvDiag.Visibility = Visibility.Collapsed;

                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_fold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));

                    imgBtnCFPrioritySetting.Visibility = Visibility.Hidden;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Visible;
                    imgBtnAdvSetting.Visibility = Visibility.Hidden;
                    imgBtnLogMsg.Visibility = Visibility.Hidden;

                    UIPositionChanged(UISettingPage.SILENTMODEPAGE);
                    EnableLogView(false);
                    break;

                case UISettingPage.ADVSETTING:
                    grPriSetting.Visibility = Visibility.Collapsed;
                    if (grPriSetting.Children.Count > 0)
                    {
                        grPriSetting.Children.Clear();
                    }

                    grUsrDefinedSetting.Visibility = Visibility.Collapsed;
                    if (grUsrDefinedSetting.Children.Count > 0)
                    {
                        grUsrDefinedSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Visible;
                    // The advanced panel receives only systemInfo.
                    SP_AdvSetting pAdvSetting = new SP_AdvSetting(systemInfo);
                    grAdvSetting.Children.Add(pAdvSetting);
                    
                    lvDiag.Visibility = Visibility.Collapsed;

                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_fold.png", UriKind.Relative));

                    imgBtnCFPrioritySetting.Visibility = Visibility.Hidden;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Hidden;
                    imgBtnAdvSetting.Visibility = Visibility.Visible;
                    imgBtnLogMsg.Visibility = Visibility.Hidden;

                    UIPositionChanged(UISettingPage.ADVSETTING);
                    EnableLogView(false);
                    break;

                case UISettingPage.LOGVIEWPAGE:

                    grPriSetting.Visibility = Visibility.Collapsed;
                    if (grPriSetting.Children.Count > 0)
                    {
                        grPriSetting.Children.Clear();
                    }

                    grUsrDefinedSetting.Visibility = Visibility.Collapsed;
                    if (grUsrDefinedSetting.Children.Count > 0)
                    {
                        grUsrDefinedSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Collapsed;
                    if (grAdvSetting.Children.Count > 0)
                    {
                        grAdvSetting.Children.Clear();
                    }

                    lvDiag.Visibility = Visibility.Visible;

                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_fold.png", UriKind.Relative));

                    imgBtnCFPrioritySetting.Visibility = Visibility.Hidden;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Hidden;
                    imgBtnAdvSetting.Visibility = Visibility.Hidden;
                    imgBtnLogMsg.Visibility = Visibility.Visible;

                    UIPositionChanged(UISettingPage.LOGVIEWPAGE);
                    // The only branch that enables the log view, so log polling runs only while
                    // this panel is open or when it was enabled at startup.
                    EnableLogView(true);
                    break;

                // Handles any value without its own case, such as UNDEFINED. It matches
                // ALLCOLLAPSED, including passing ALLCOLLAPSED to UIPositionChanged.
                default:

                    grPriSetting.Visibility = Visibility.Collapsed;
                    if (grPriSetting.Children.Count > 0)
                    {
                        grPriSetting.Children.Clear();
                    }

                    grUsrDefinedSetting.Visibility = Visibility.Collapsed;
                    if (grUsrDefinedSetting.Children.Count > 0)
                    {
                        grUsrDefinedSetting.Children.Clear();
                    }

                    grAdvSetting.Visibility = Visibility.Collapsed;
                    if (grAdvSetting.Children.Count > 0)
                    {
                        grAdvSetting.Children.Clear();
                    }

                    lvDiag.Visibility = Visibility.Collapsed;

                    imgCFDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgUsrDefinedDropDown.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgAdvSetting.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));
                    imgLogMsg.Source = new BitmapImage(new Uri("image/btn_unfold.png", UriKind.Relative));

                    imgBtnCFPrioritySetting.Visibility = Visibility.Hidden;
                    imgBtnUsrDefinedSetting.Visibility = Visibility.Hidden;
                    imgBtnAdvSetting.Visibility = Visibility.Hidden;
                    imgBtnLogMsg.Visibility = Visibility.Hidden;

                    UIPositionChanged(UISettingPage.ALLCOLLAPSED);
                    EnableLogView(false);
                    break;
            }
        }

        /// <summary>
        /// Sets margins for the chosen page. Only SILENTMODEPAGE differs from all zeros. Every
        /// other case resets the same four elements to zero, which undoes that shift when another
        /// page is chosen. grAdvSetting's margin is not set here.
        /// </summary>
        private void UIPositionChanged(UISettingPage _curPage)
        {
            switch (_curPage)
            {
                case UISettingPage.ALLCOLLAPSED:
                    bnCFPrioritySetting.Margin = new Thickness(0, 0, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;

                case UISettingPage.CFSETTINGPAGE:
                    bnCFPrioritySetting.Margin = new Thickness(0, 0, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;

                case UISettingPage.SILENTMODEPAGE:
                    // Thickness takes left, top, right, bottom. A top of -65 moves
                    // bnCFPrioritySetting up by 65 device-independent units while the silent-mode
                    // panel is open.
                    bnCFPrioritySetting.Margin = new Thickness(0, -65, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;

                case UISettingPage.ADVSETTING:
                    bnCFPrioritySetting.Margin = new Thickness(0, 0, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;

                case UISettingPage.LOGVIEWPAGE:
                    bnCFPrioritySetting.Margin = new Thickness(0, 0, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;

                default:
                    bnCFPrioritySetting.Margin = new Thickness(0, 0, 0, 0);
                    grPriSetting.Margin = new Thickness(0, 0, 0, 0);
                    grUsrDefinedSetting.Margin = new Thickness(0, 0, 0, 0);
                    lvDiag.Margin = new Thickness(0, 0, 0, 0);
                    break;
            }
        }

        private void bnUsrDefinedSetting_Click(object sender, RoutedEventArgs e)
        {
            if (curPage == UISettingPage.SILENTMODEPAGE)
            {
                UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
            }
            else
            {
                UIDisplayChanged(UISettingPage.SILENTMODEPAGE);
            }
        }

        /// <summary>
        /// Only a Yes answer resets anything. The process list is reset first, then systemInfo. The
        /// current page and its open panel are left as they are.
        /// </summary>
        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Are you sure want to reset all setting to default?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
            {
                listNetworkProcess.Reset2Default();
                systemInfo.Reset2Default();
            }
        }

        /// <summary>
        /// Toggles the advanced panel using the same open-or-collapse rule as the other headers.
        /// </summary>
        private void bnAdvSetting_Click(object sender, RoutedEventArgs e)
        {
            if (curPage == UISettingPage.ADVSETTING)
            {
                UIDisplayChanged(UISettingPage.ALLCOLLAPSED);
            }
            else
            {
                UIDisplayChanged(UISettingPage.ADVSETTING);
            }
        }
    }
}
