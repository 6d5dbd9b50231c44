/*
 * Shows the current download and upload bandwidth limits in editable boxes, each with a unit
 * label, and writes edited values back. The constructor reads both limits from SystemInfo and
 * formats them with NormalizeSpeed. bnApply_Click reverses that scaling using the unit label,
 * passes the totals to SystemInfo.SetBandwidth, copies the shown text to the SysInfoPage and
 * unloads the page through the PageTransition. timer_Elapsed refreshes the boxes from the native
 * library and re-enables the buttons once its count passes 60.
 */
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
        /// <summary>
        /// Fills both references with the native library's available download and upload figures;
        /// timer_Elapsed passes the nMaxDN and nMaxUP fields, so they are overwritten in place.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref int nMaxDN, ref int nMaxUP);

        /// <summary>
        /// Last known limits in the base unit, set in the constructor and replaced on each
        /// timer_Elapsed refresh.
        /// </summary>
        private int nMaxDN;
        private int nMaxUP;
        private PageTransition PrevPageTransitionCtrl;
        private SystemInfo systemInfo;
        private SysInfoPage sysInfoPage;
        /// <summary>
        /// Counts refreshes in timer_Elapsed; once it exceeds 60 the buttons are re-enabled and no
        /// further refresh runs.
        /// </summary>
        private int nTimerCheck = 0;

        public BwCtrlPage(PageTransition _PrePageTransitionCtrl, SystemInfo _systemInfo, SysInfoPage _SysInfoPage)
        {
            InitializeComponent();

            sysInfoPage = _SysInfoPage;
            PrevPageTransitionCtrl = _PrePageTransitionCtrl;
            systemInfo = _systemInfo;

            // systemInfo must be assigned first, since both limits come from it.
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

        /// <summary>
        /// Divides by 1024 at most twice and picks the unit from how many divisions ran. For
        /// 1572864, 1572864/1024 = 1536 is still above 1024, so it divides again to 1.5 and returns
        /// "1.50" with "MBps". A value of exactly 1024 is not above the bound, so it stays "1024"
        /// with "Bps".
        /// </summary>
        private void NormalizeSpeed(double nSpeed, out string strSpeed, out string strUnit)
        {
            strSpeed = "00.00";
            strUnit = "KBs";

            int factor = 0;
            // MBps is the largest unit that bnApply_Click reads back, so larger speeds stay in MBps.
            while (nSpeed > 1024 && factor < 2)
            {
                nSpeed = nSpeed / 1024;
                factor++;
            }

            // factor is always 0, 1 or 2 after the loop, so one case always replaces the initial
            // strings.
            switch (factor)
            {
                case 0:
                    // With no division the value keeps its default formatting, so no fixed
                    // decimals are added.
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
        /// <summary>
        /// Each call raises nTimerCheck and refreshes both boxes; the first call after the count
        /// passes 60 re-enables the buttons and stops the timer instead.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {            
            if (nTimerCheck > 60)
            {
                // Controls belong to the UI thread, so all work on them goes through the
                // Dispatcher.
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

        /// <summary>
        /// Passing true disables Back, Apply and Cancel; passing false enables them.
        /// </summary>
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
            double dDNBW;
            double dUPBW;

            // An empty box or one that is no number leaves the page open with nothing applied.
            if (!Double.TryParse(txtDNBW.Text, out dDNBW) || !Double.TryParse(txtUPBW.Text, out dUPBW))
            {
                return;
            }

            // Each unit label must match one of NormalizeSpeed's three strings exactly. An
            // unmatched label leaves the value at 0, and that 0 is still passed to SetBandwidth.
            // For example, 1.5 MBps gives 1.5*1024*1024 = 1572864, and Convert.ToInt32 rounds any
            // fraction to the nearest integer.
            if(String.Compare(txDNUnit.Text, "MBps") == 0)
            {
                // MBps -> kbps -> bps; a speed past Int32.MaxValue bps is set as Int32.MaxValue
                nSetDNBW = Convert.ToInt32(Math.Min((dDNBW * 1024) * 1024, Int32.MaxValue));
            }
            else if (String.Compare(txDNUnit.Text, "KBps") == 0)
            {
                // kBps -> bps
                nSetDNBW = Convert.ToInt32(Math.Min(dDNBW * 1024, Int32.MaxValue));
            }
            else if (String.Compare(txDNUnit.Text, "Bps") == 0)
            {
                // Nothing
                nSetDNBW = Convert.ToInt32(Math.Min(dDNBW, Int32.MaxValue));
            }
            
            // UP
            if (String.Compare(txUPUnit.Text, "MBps") == 0)
            {
                // MBps -> kbps -> bps
                nSetUPBW = Convert.ToInt32(Math.Min((dUPBW * 1024) * 1024, Int32.MaxValue));
            }
            else if (String.Compare(txUPUnit.Text, "KBps") == 0)
            {
                // kBps -> bps
                nSetUPBW = Convert.ToInt32(Math.Min(dUPBW * 1024, Int32.MaxValue));
            }
            else if (String.Compare(txUPUnit.Text, "Bps") == 0)
            {
                // Nothing
                nSetUPBW = Convert.ToInt32(Math.Min(dUPBW, Int32.MaxValue));
            }





            // The SysInfoPage receives the text as typed plus its unit, not a reformatted value.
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

            // Typed text is let through only if it parses as an integer or is a single dot;
            // anything else is marked handled so it never reaches the box. Several dots can still
            // be typed, and bnApply_Click then fails TryParse and returns without applying.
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
