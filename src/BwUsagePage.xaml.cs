/*
 * Plots live download and upload traffic on a two-line chart. It polls the native library every
 * 300 ms and raises the chart's ceiling when traffic outgrows it.
 */
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RtUICtrlLib;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for BwUsagePage.xaml
    /// </summary>
    public partial class BwUsagePage : UserControl
    {
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetTrafficUsage(ref int ppnUP, ref int ppnDN);
        /// <summary>
        /// Traffic figures that API_GetTrafficUsage fills in place on each tick.
        /// </summary>
        int ppnDN;
        int ppnUP;

        public BwUsagePage()
        {            
            InitializeComponent();
            System.Timers.Timer timerBwUsage = new System.Timers.Timer();
            timerBwUsage.Elapsed += new ElapsedEventHandler(timerBwUsage_Elapsed);
            timerBwUsage.Interval = 300;

            LineChart.addNewLine("DOWNLOAD", 1, Brushes.Green, 20);
            LineChart.addNewLine("UPLOAD", 1, Brushes.LightYellow, 20);

            // Starting ceiling; the handler changes it only when a reading exceeds 800000.
            LineChart.maxValue = 800000;
            timerBwUsage.Start();
        }

        private void timerBwUsage_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed off the UI thread, so the read and the chart update run
            // through the Dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                API_GetTrafficUsage(ref ppnUP, ref ppnDN);
                // The larger reading above 800000 sets the ceiling with 100000 of headroom. UP
                // 900000 and DN 950000 fail the first test, so the ceiling becomes 1050000. When
                // neither reading exceeds 800000, the ceiling stays as it was.
                if (ppnUP > 800000 && ppnUP >= ppnDN)
                {
                    LineChart.maxValue = ppnUP + 100000;
                }
                else if (ppnDN > 800000)
                {
                    LineChart.maxValue = ppnDN + 100000;
                }
                LineChart.addNewValue("DOWNLOAD", ppnDN);
                LineChart.addNewValue("UPLOAD", ppnUP);
            });
         }
    }
}
