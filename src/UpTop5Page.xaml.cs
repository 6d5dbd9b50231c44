/*
 * Builds a pie chart of a ranked process list at construction. GetTop5UpData asks the native
 * library for the list with IsDownload false and parses the text into a seven-slot array.
 * DrawPieUI then turns slots 0 to 5 into pie segments and name-and-percentage labels. The two
 * methods share only that array, so drawing must come after parsing; nothing refreshes the page
 * afterwards, so new figures need a new instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text;
using RtUICtrlLib;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections.ObjectModel;


namespace Dragon
{
    using System.Windows.Controls;

    /// <summary>
    /// UpTop5.xaml 的互動邏輯
    /// </summary>
    public partial class UpTop5Page : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Fills the caller's buffer, sized by the StringBuilder capacity, with wide-character
        /// text; the bool result is not read here.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool API_CalTop5Down([MarshalAs(UnmanagedType.LPWStr)] StringBuilder strMaxProcess, bool IsDownload);

        private struct UpTop5Process
        {
            public string strProcessName;
            public long nSize;
        }

        /// <summary>
        /// Seven slots although only six are drawn; slot 6 can be filled by parsing but never
        /// appears.
        /// </summary>
        UpTop5Process[] maxProcess = new UpTop5Process[7];


        /// <summary>
        /// Records are split on ';' and fields on ','. Field 0 is a path cut down to its last '\'
        /// segment. Field 1 is a size parsed with Convert.ToInt64, and only then does the slot
        /// index move on. Example: "C:\x\a.exe,300;b.exe,100" fills slot 0 with a.exe/300 and slot
        /// 1 with b.exe/100. Fields after the second are ignored, and a record with no size, such
        /// as text after a final ';', sets a name that the next record overwrites.
        /// </summary>
        void GetTop5UpData()
        {
            StringBuilder strMaxProcess = new StringBuilder(1024);
            int index = 0;

            // Entries the native text leaves out keep an empty name.
            for (int n = 0; n < maxProcess.Length; n++)
            {
                maxProcess[n].strProcessName = "";
            }

            API_CalTop5Down(strMaxProcess, false);

            foreach(string processInfo in strMaxProcess.ToString().Split(';'))
            {
                string[] process = processInfo.Split(',');
                int nItemIndex = 0;
                foreach(string processItem in process)
                {
                    switch (nItemIndex)
                    {
                        case 0:
                            string[] tempName = processItem.Split('\\');
                            maxProcess[index].strProcessName = tempName[tempName.Length-1];
                            break;
                        case 1:
                            // A zero size in the first record becomes 1. If every size is zero,
                            // the total is then 1, so the first label reads 100% and the rest 0%.
                            if (index == 0 && Convert.ToInt64(processItem) == 0)
                            {
                                maxProcess[index].nSize = 1;
                            }
                            else
                            {
                                maxProcess[index].nSize = Convert.ToInt64(processItem);
                            }
                            index++;
                            break;
                        default:
                            break;
                    }
                    nItemIndex++;
                }
            }
        
        }

        /// <summary>
        /// Segment colours are fixed by rank. The total is a double, so each label is a real
        /// fraction of the six drawn sizes, which P0 formats as a whole percentage in the current
        /// culture: sizes 300, 100, 0, 0, 0, 0 give 75% and 25%.
        /// </summary>
        void DrawPieUI()
        {
            ObservableCollection<PieSegment> pieSegments = new ObservableCollection<PieSegment>();

            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 65, 217, 134),
                Value = maxProcess[0].nSize,
                Name = maxProcess[0].strProcessName
            });
            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 54, 179, 179),
                Value = maxProcess[1].nSize,
                Name = maxProcess[1].strProcessName
            });
            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 51, 142, 161),
                Value = maxProcess[2].nSize,
                Name = maxProcess[2].strProcessName
            });
            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 42, 116, 153),
                Value = maxProcess[3].nSize,
                Name = maxProcess[3].strProcessName
            });
            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 40, 99, 158),
                Value = maxProcess[4].nSize,
                Name = maxProcess[4].strProcessName
            });
            pieSegments.Add(new PieSegment()
            {
                Color = System.Windows.Media.Color.FromArgb(255, 79, 76, 168),
                Value = maxProcess[5].nSize,
                Name = maxProcess[5].strProcessName
            });

            pieUp.Data = pieSegments;

            double TotalCalc = maxProcess[0].nSize + maxProcess[1].nSize + maxProcess[2].nSize + maxProcess[3].nSize + maxProcess[4].nSize + maxProcess[5].nSize;
            txtUpFirst.Text = maxProcess[0].strProcessName;
            // An entry that never got a name has an empty name.
            if (maxProcess[0].strProcessName.Length > 12)
            {
                // Names longer than 12 characters switch to font size 12; the same rule applies to
                // each label below.
                txtUpFirst.FontSize = 12;
            }
            txtUpFirstRate.Text = (maxProcess[0].nSize/TotalCalc).ToString("P0");
            txtUpSec.Text = maxProcess[1].strProcessName;
            if (maxProcess[1].strProcessName.Length > 12)
            {
                txtUpSec.FontSize = 12;
            }
            txtUpSecRate.Text = (maxProcess[1].nSize/TotalCalc).ToString("P0");
            txtUpThird.Text = maxProcess[2].strProcessName;
            if (maxProcess[2].strProcessName.Length > 12)
            {
                txtUpThird.FontSize = 12;
            }
            txtUpThirdRate.Text = (maxProcess[2].nSize/TotalCalc).ToString("P0");
            txtUpFourth.Text = maxProcess[3].strProcessName;
            if (maxProcess[3].strProcessName.Length > 12)
            {
                txtUpFourth.FontSize = 12;
            }
            txtUpFourthRate.Text = (maxProcess[3].nSize/TotalCalc).ToString("P0");
            txtUpFifth.Text = maxProcess[4].strProcessName;
            if (maxProcess[4].strProcessName.Length > 12)
            {
                txtUpFifth.FontSize = 12;
            }
            txtUpFifthRate.Text = (maxProcess[4].nSize/TotalCalc).ToString("P0");
            // The last label, txtUpOthers, shows slot 5's own process name, not a combined
            // remainder.
            txtUpOthers.Text = maxProcess[5].strProcessName;
            if (maxProcess[5].strProcessName.Length > 12)
            {
                txtUpOthers.FontSize = 12;
            }
            txtUpOthersRate.Text = (maxProcess[5].nSize/TotalCalc).ToString("P0");

            // Hides the shadow element once the chart data is in place.
            PieChartShadow.Opacity = 0;
        }

        public UpTop5Page()
        {
            InitializeComponent();

            // Data must be loaded before drawing; both steps run synchronously on the UI thread
            // during construction.
            GetTop5UpData();
            DrawPieUI();
        }
    }
}
