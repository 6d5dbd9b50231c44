/*
 * Hosts a tab strip of five selectable buttons beside a page-transition control that shows one
 * sub-page at a time. The constructor sets the transition style, marks the about tab as selected
 * and shows a new AboutPage. Each tab click handler ignores a click on the tab that is already
 * selected. Otherwise it moves the selection through UserSelectTAB, then builds and shows the
 * matching page. Only the advanced alarm page is built once and reused. The SystemInfo given to
 * the constructor is passed on to the system info, wifi station and alarm pages.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for InfoPage.xaml
    /// </summary>
    public partial class InfoPage : UserControl
    {
        /// <summary>
        /// Named tabs are numbered from 1. ERR_TYPE (0xff, 255) matches no tab, so UserSelectTAB
        /// treats it like any unknown value.
        /// </summary>
        private enum UITAB
        {
            SYSTEMINFO = 1,
            MONITORING,
            ABOUT,
            WIFISTATION,
            ADVALARM,
            ERR_TYPE = 0xff
        }
        private const Int32 KELOBYTE = 1024;
        private const Int32 MEGABYTE = 1048576;
        private const Int32 BYTE2BIT = 8;

        [DllImport("user32.dll")]
        static public extern void mouse_event(UInt32 dwFlags, Int32 dx, Int32 dy, UInt32 dwData, Int32 dwExtraInfo);
        /// <summary>
        /// Native cdecl export that returns two Int32 results through the ref parameters instead of
        /// a return value.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetTrafficUsage", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetTrafficUsage(ref Int32 ppnUP, ref Int32 ppnDN);

        /// <summary>
        /// The back button unloads its page from this control, not from this page's own
        /// pageTransitionCtrl.
        /// </summary>
        private RtUICtrlLib.PageTransition _PrevPageTransitionCtrl;
        /// <summary>
        /// Shared with the system info, wifi station and alarm pages each time one of them is
        /// created.
        /// </summary>
        private SystemInfo systemInfo;
        /// <summary>
        /// Stays null until the alarm tab is first opened, then keeps the same page for the life of
        /// this control.
        /// </summary>
        private AdvAlarmPage advAlarmPage;

        /// <summary>
        /// Leaves exactly one of the five buttons selected. Any value outside the five named tabs,
        /// such as ERR_TYPE, falls to the default branch and selects the system info tab. The click
        /// handlers read these IsSelected flags as their guard, so the selection must match the
        /// page being shown.
        /// </summary>
        private void UserSelectTAB(UITAB _uiTab)
        {
            switch (_uiTab) {
                case UITAB.SYSTEMINFO:
                    bnSysInfo.IsSelected = true;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
                    break;
                case UITAB.MONITORING:
                    bnSysInfo.IsSelected = false;
                    bnTraffic.IsSelected = true;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
                    break;
                case UITAB.ABOUT:
                    bnSysInfo.IsSelected = false;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = true;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
                    break;
                case UITAB.WIFISTATION:
                    bnSysInfo.IsSelected = false;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = true;
                    bnAdvAlarm.IsSelected = false;
                    break;
                case UITAB.ADVALARM:
                    bnSysInfo.IsSelected = false;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = true;
                    break;
                default:
                    bnSysInfo.IsSelected = true;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
                    break;
            }
        }

        public InfoPage(SystemInfo _systemInfo)
        {
            InitializeComponent();
            this.systemInfo = _systemInfo;
            // Enum.Parse matches the name ignoring case and throws if PageTransitionType has no
            // member of that name.
            this.pageTransitionCtrl.TransitionType = (RtUICtrlLib.PageTransitionType)Enum.Parse(typeof(RtUICtrlLib.PageTransitionType), "SlideAndFade", true);

            // The about tab is marked selected to match the page shown next. Otherwise a first
            // click on About would rebuild and replay the page already on screen.
            this.UserSelectTAB(UITAB.ABOUT);
            AboutPage aboutPage = new AboutPage();
            pageTransitionCtrl.ShowPage(aboutPage);
        }

        private void bnBack_Click(object sender, RoutedEventArgs e) {
            _PrevPageTransitionCtrl.UnloadPage();
        }

        private void bnSysInfo_Click(object sender, RoutedEventArgs e) {
            // A repeat click on the current tab does nothing, so the page is not rebuilt and the
            // transition does not replay.
            if (!bnSysInfo.IsSelected) {
                this.UserSelectTAB(UITAB.SYSTEMINFO);
                SysInfoPage _sysInfoPage = new SysInfoPage(systemInfo);
                pageTransitionCtrl.ShowPage(_sysInfoPage);
            }
        }

        private void bnTraffic_Click(object sender, RoutedEventArgs e) {
            if (!bnTraffic.IsSelected) {
                this.UserSelectTAB(UITAB.MONITORING);
                // Unlike the other pages, this one gets no SystemInfo, and a fresh instance is
                // made on every visit.
                TrafficUsagePage _trafficPage = new TrafficUsagePage();
                pageTransitionCtrl.ShowPage(_trafficPage);
            }
        }

        private void bnAbout_Click(object sender, RoutedEventArgs e) {
            if (!bnAbout.IsSelected) {
                this.UserSelectTAB(UITAB.ABOUT);
                AboutPage aboutPage = new AboutPage();
                pageTransitionCtrl.ShowPage(aboutPage);
            }
        }

        /// <summary>
        /// Converts degrees to radians by scaling with π/180. For example, 180 gives π and 90 gives
        /// π/2.
        /// </summary>
        private double DegreeToRadian(double angle) {
            return Math.PI * angle / 180.0;
        }

        private void bnWifiStation_Click(object sender, RoutedEventArgs e) {
            if (!bnWifiStation.IsSelected) {
                this.UserSelectTAB(UITAB.WIFISTATION);
                WifiStationPage wifiStationPage = new WifiStationPage(systemInfo);
                pageTransitionCtrl.ShowPage(wifiStationPage);
            }
        }

        private void bnAdvAlarm_Click(object sender, RoutedEventArgs e) {
            if (!bnAdvAlarm.IsSelected) {
                this.UserSelectTAB(UITAB.ADVALARM);
                // Built lazily once, so its state survives switching tabs. Every other tab gets a
                // new page on each visit.
                if (this.advAlarmPage == null) {
                    advAlarmPage = new AdvAlarmPage(systemInfo);
                }
                pageTransitionCtrl.ShowPage(advAlarmPage);
            }
        }

    }
}
