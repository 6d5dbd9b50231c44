using System;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RtUICtrlLib;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for BwCtrlPage.xaml
    /// </summary>
    public partial class BwCtrlPage : UserControl
    {
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref int nMaxDN, ref int nMaxUP);

        private int nMaxDN;
        private int nMaxUP;
        private PageTransition PrevPageTransitionCtrl;
        private SystemInfo systemInfo;
        private SysInfoPage sysInfoPage;
        private int nTimerCheck = 0;

        public BwCtrlPage(PageTransition _PrePageTransitionCtrl, SystemInfo _systemInfo, SysInfoPage _SysInfoPage)
        {
            InitializeComponent();

            sysInfoPage = _SysInfoPage;
            PrevPageTransitionCtrl = _PrePageTransitionCtrl;
            systemInfo = _systemInfo;

            nMaxDN = systemInfo.GetDNBandwidth();
            nMaxUP = systemInfo.GetUPBandwidth();

            // Normalize speed
            string strSpeed;
            string strUnit;

            NormalizeSpeed(nMaxDN, out strSpeed, out strUnit);
            txtDNBW.Text = strSpeed;
            txDNUnit.Text = strUnit;
            NormalizeSpeed(nMaxUP, out strSpeed, out strUnit);
            txtUPBW.Text = strSpeed;
            txUPUnit.Text = strUnit;         
        }

        private void NormalizeSpeed(double nSpeed, out string strSpeed, out string strUnit)
        {
            strSpeed = "00.00";
            strUnit = "KBs";

            int factor = 0;
            while (nSpeed > 1024)
            {
                nSpeed = nSpeed / 1024;
                factor++;
            }

            switch (factor)
            {
                case 0:
                    strSpeed = nSpeed.ToString();
                    strUnit = "Bps";
                    break;
                case 1:
                    strSpeed = nSpeed.ToString("#0.00");
                    strUnit = "KBps";
                    break;
                case 2:
                    strSpeed = nSpeed.ToString("#0.00");
                    strUnit = "MBps";
                    break;
            }
        }

        private Timer timer = new Timer();
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {            
            if (nTimerCheck > 60)
            {
                this.Dispatcher.Invoke(() =>
                {
                    FreezeUI(false);
                });
                // Stop Timer
                timer.Stop();
                return;
            }

            nTimerCheck++;

            this.Dispatcher.Invoke(() =>
            {
                string strSpeed;
                string strUnit;

                API_GetAvailableBW(ref nMaxDN, ref nMaxUP);
                // Normalize DN first
                NormalizeSpeed(nMaxDN, out strSpeed, out strUnit);
                txtDNBW.Text = strSpeed;
                txDNUnit.Text = strUnit;
                // Normalize UP
                NormalizeSpeed(nMaxUP, out strSpeed, out strUnit);
                txtUPBW.Text = strSpeed;
                txUPUnit.Text = strUnit;


            });
        }

        private void FreezeUI(bool isFreeze)
        {      
            bnBack.IsEnabled = !isFreeze;
            bnApply.IsEnabled = !isFreeze;
            bnCancel.IsEnabled = !isFreeze;
        }

        private void bnBack_Click(object sender, RoutedEventArgs e)
        {
            PrevPageTransitionCtrl.UnloadPage();
        }

        private void bnApply_Click(object sender, RoutedEventArgs e)
        {
            int nSetDNBW = 0;
            int nSetUPBW = 0;

            if(String.Compare(txDNUnit.Text, "MBps") == 0)
            {
                // MBps -> kbps -> bps
                nSetDNBW = Convert.ToInt32((Convert.ToDouble(txtDNBW.Text) * 1024) * 1024);
            }
            else if (String.Compare(txDNUnit.Text, "KBps") == 0)
            {
                // kBps -> bps
                nSetDNBW = Convert.ToInt32((Convert.ToDouble(txtDNBW.Text) * 1024));
            }
            else if (String.Compare(txDNUnit.Text, "Bps") == 0)
            {
                // Nothing
                nSetDNBW = Convert.ToInt32((Convert.ToDouble(txtDNBW.Text) ));
            }
            
            // UP
            if (String.Compare(txUPUnit.Text, "MBps") == 0)
            {
                // MBps -> kbps -> bps
                nSetUPBW = Convert.ToInt32((Convert.ToDouble(txtUPBW.Text) * 1024) * 1024);
            }
            else if (String.Compare(txUPUnit.Text, "KBps") == 0)
            {
                // kBps -> bps
                nSetUPBW = Convert.ToInt32((Convert.ToDouble(txtUPBW.Text) * 1024));
            }
            else if (String.Compare(txUPUnit.Text, "Bps") == 0)
            {
                // Nothing
                nSetUPBW = Convert.ToInt32((Convert.ToDouble(txtUPBW.Text)));
            }





            systemInfo.SetBandwidth(nSetDNBW, nSetUPBW);

            sysInfoPage.txtDN.Text = txtDNBW.Text + " " + txDNUnit.Text;
            sysInfoPage.txtUP.Text = txtUPBW.Text + " " + txUPUnit.Text;

            PrevPageTransitionCtrl.UnloadPage();
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            PrevPageTransitionCtrl.UnloadPage();
        }

        private void CheckIsNumeric(TextCompositionEventArgs e)
        {
            int outtest;

            if (!Int32.TryParse(e.Text, out outtest) && !(e.Text == "."))
            {
                e.Handled = true;
            }
        }

        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckIsNumeric(e);
        }
    }

}
