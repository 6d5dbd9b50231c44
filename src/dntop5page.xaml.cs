/*
 * Loads the top download entries from a native call and shows them as a pie chart of six slices,
 * each with a name label and a percentage label. The constructor runs GetTop5DnData and then
 * DrawPieUI. Both use the maxProcess array: the first fills it from the native text, and the
 * second reads slots 0 to 5 from it.
 */
using RtUICtrlLib;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Text;

namespace Dragon
{
    /// <summary>
    /// DnTop5Page.xaml 的互動邏輯
    /// </summary>
    public partial class DnTop5Page : UserControl
    {
        /// <summary>
        /// Native entry that writes its result into the caller's buffer. The parser below reads
        /// that text as "path,size" pairs separated by semicolons.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool API_CalTop5Down([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strMaxProcess, bool IsDownload);

        /// <summary>
        /// One parsed entry: the file name taken from the end of the path, and its size value.
        /// </summary>
        private struct DnTop5Process
        {
            public string strProcessName;
            public Int64 nSize;
        }

        /// <summary>
        /// Seven slots, filled in the order the entries appear in the native text; the chart reads
        /// the first six.
        /// </summary>
        DnTop5Process[] maxProcess = new DnTop5Process[7];
        
        void GetTop5DnData()
        {
            // 1024-character buffer handed to the native call to write into.
            StringBuilder strMaxProcess = new StringBuilder(1024);
            int i = 0;

            // Slots the native text leaves out keep an empty name.
            for (int n = 0; n < maxProcess.Length; n++)
            {
                maxProcess[n].strProcessName = "";
            }

            API_CalTop5Down(strMaxProcess, true);

            // For example, "C:\a\x.exe,500;C:\b\y.exe,300" splits into two entries.
            string[] strArrData = strMaxProcess.ToString().Split(';');
            foreach(var strProcess in strArrData)
            {
                // j counts fields within one entry, while i counts completed entries across the
                // whole text.
                int j = 0;
                string[] strArrProcess = strProcess.Split(',');
                foreach(var str in strArrProcess)
                {
                    switch(j)
                    {
                        case 0:
                            string[] strPath = str.Split('\\');
                            // Keeps only the text after the last backslash, so "C:\a\x.exe" gives
                            // "x.exe"; text without a backslash is kept whole.
                            maxProcess[i].strProcessName = strPath[strPath.Length - 1];
                            break;
                        case 1:
                            // A first size of zero becomes 1 so the sum in DrawPieUI cannot be
                            // zero from that slot alone. When every size is 0, the first label
                            // shows 100% and the others 0% instead of NaN.
                            if(i == 0 && Convert.ToInt64(str) == 0)
                                maxProcess[i].nSize = 1;
                            else
                                maxProcess[i].nSize = Convert.ToInt64(str);
                            // The index advances only after a size field. An entry with no comma
                            // sets a name but leaves its slot open, so the next entry overwrites
                            // it.
                            i++;
                            break;

                        default:
                            break;
                    }

                    j++;
                }
            }
        }

        void DrawPieUI()
        {
            ObservableCollection<PieSegment> collection = new ObservableCollection<PieSegment>();

            // Each slice takes a fixed color by position, so the first entry in the native text
            // always gets the first color.
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 65, 217, 134), Value = maxProcess[0].nSize, Name = maxProcess[0].strProcessName });
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 54, 179, 179), Value = maxProcess[1].nSize, Name = maxProcess[1].strProcessName });
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 51, 142, 161), Value = maxProcess[2].nSize, Name = maxProcess[2].strProcessName });
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 42, 116, 153), Value = maxProcess[3].nSize, Name = maxProcess[3].strProcessName });
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 40, 99, 158), Value = maxProcess[4].nSize, Name = maxProcess[4].strProcessName });
            collection.Add(new PieSegment() { Color = System.Windows.Media.Color.FromArgb(255, 79, 76, 168), Value = maxProcess[5].nSize, Name = maxProcess[5].strProcessName });

            pieDown.Data = collection;

            //show data on text block
            double dSum = maxProcess[0].nSize + maxProcess[1].nSize + maxProcess[2].nSize + maxProcess[3].nSize + maxProcess[4].nSize + maxProcess[5].nSize;

            txtDownFirst.Text = maxProcess[0].strProcessName;
            // Names longer than 12 characters get a smaller font; shorter names keep whatever size
            // the XAML set.
            if (maxProcess[0].strProcessName.Length > 12)
                txtDownFirst.FontSize = 12;
            // "P0" multiplies by 100 and rounds to a whole number, so 300 out of 800 shows as 38
            // percent in the current culture's format.
            txtDownFirstRate.Text = ((double)maxProcess[0].nSize / dSum).ToString("P0");
            txtDownSec.Text = maxProcess[1].strProcessName;
            if (maxProcess[1].strProcessName.Length > 12)
                txtDownSec.FontSize = 12;
            txtDownSecRate.Text = ((double)maxProcess[1].nSize / dSum).ToString("P0");
            txtDownThird.Text = maxProcess[2].strProcessName;
            if (maxProcess[2].strProcessName.Length > 12)
                txtDownThird.FontSize = 12;
            txtDownThirdRate.Text = ((double)maxProcess[2].nSize / dSum).ToString("P0");
            txtDownFourth.Text = maxProcess[3].strProcessName;
            if (maxProcess[3].strProcessName.Length > 12)
                txtDownFourth.FontSize = 12;
            txtDownFourthRate.Text = ((double)maxProcess[3].nSize / dSum).ToString("P0");
            txtDownFifth.Text = maxProcess[4].strProcessName;
            if (maxProcess[4].strProcessName.Length > 12)
                txtDownFifth.FontSize = 12;
            txtDownFifthRate.Text = ((double)maxProcess[4].nSize / dSum).ToString("P0");
            txtDownOthers.Text = maxProcess[5].strProcessName;
            if (maxProcess[5].strProcessName.Length > 12)
                txtDownOthers.FontSize = 12;
            txtDownOthersRate.Text = ((double)maxProcess[5].nSize / dSum).ToString("P0");

            // Hides the shadow element once the chart has its data.
            PieChartShadow.Opacity = 0;
        }

        public DnTop5Page()
        {
            // Must run first so the named controls that DrawPieUI writes to exist.
            InitializeComponent();

            // Data is loaded before drawing because DrawPieUI only reads maxProcess.
            GetTop5DnData();
            DrawPieUI();
        }
    }
}
