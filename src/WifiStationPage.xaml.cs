using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace Dragon
{
    /// <summary>
    /// WifiStationPage.xaml 的互動邏輯
    /// </summary>
    public partial class WifiStationPage : UserControl
    {
        /* Wifi Station 相關 Menber - START */
        private static bool isEnable; // one hotspot per program, shared by every page instance
        /* Wifi Station 相關 Menber - END */

        private SystemInfo systemInfo = null;
        private WifiStation wifiStationCtrl = null;
        public WifiStationPage(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;

            // One WifiStation is shared through SystemInfo, so the native init runs only once
            // across page instances.
            if (systemInfo.WifiStationCtrl == null)
            {
                wifiStationCtrl = new WifiStation();
                systemInfo.WifiStationCtrl = wifiStationCtrl;
            }
            else
            {
                wifiStationCtrl = systemInfo.WifiStationCtrl;
            }

            UIwifiSSID.Text = wifiStationCtrl.GetWifiStationSSID();
            UIwifiKey.Text = wifiStationCtrl.GetWifiStationKEY();
        }

        private void bnEnableWFStation_Click(object sender, RoutedEventArgs e)
        {
            // The hotspot is switched through WifiStation; the flag and the switch image change only
            // when it reports success.
            if (isEnable == false)
            {
                if (wifiStationCtrl.EnableWifiStation())
                {
                    isEnable = true;
                    imgWFStationSwitch.Source = (ImageSource)new BitmapImage(new Uri("image/SP_CF_switch_on.png", UriKind.Relative));
                }
            }
            else
            {
                if (wifiStationCtrl.DisableWifiStation())
                {
                    isEnable = false;
                    imgWFStationSwitch.Source = (ImageSource)new BitmapImage(new Uri("image/SP_CF_switch_off.png", UriKind.Relative));
                }
            }
        }
    }
}
