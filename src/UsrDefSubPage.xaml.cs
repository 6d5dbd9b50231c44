/*
 * Shows a given list of user-defined processes as labels, each holding the program's icon and
 * name, stacked seven to a column. ListUsrDefApplication builds the columns as StackPanels and
 * adds them to grUsrDefProgram in list order, and each label gets its icon from the process
 * location through GetIcon.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Interop;

namespace Dragon
{
    /// <summary>
    /// UsrDefSubPage.xaml 的互動邏輯
    /// </summary>
    public partial class UsrDefSubPage : UserControl
    {
        List<UsrDefList> usrDefProcessList;

        public UsrDefSubPage( List<UsrDefList> _usrDefProcessList )
        {
            InitializeComponent();
            usrDefProcessList = _usrDefProcessList;
            ListUsrDefApplication(usrDefProcessList);
        }

        private void ListUsrDefApplication(List<UsrDefList> usrDefProcessList)
        {
            StackPanel stackPanel = new StackPanel();
            InitUsrDefPoolStkpnl(ref stackPanel);

            int i;
            i = 0;
            foreach ( UsrDefList usrDefList in usrDefProcessList)
            {
                // A new column starts before every seventh entry after the first, so 15 entries
                // give columns of 7, 7 and 1.
                if ((i % 7) == 0 && i != 0 )
                {
                    grUsrDefProgram.Children.Add(stackPanel);
                    stackPanel = new StackPanel();
                    InitUsrDefPoolStkpnl(ref stackPanel);
                    stackPanel.Children.Add(AddProcess2Label(usrDefList.ProcessName, usrDefList.Location));
                }
                else
                {
                    stackPanel.Children.Add(AddProcess2Label(usrDefList.ProcessName, usrDefList.Location));
                }
                i++;
            }
            // The last column is always added, so an empty list still leaves one empty panel.
            grUsrDefProgram.Children.Add(stackPanel);
        }

        private void InitUsrDefPoolStkpnl( ref StackPanel stkpnl )
        {
            // A 480-pixel column fits seven 55-pixel labels with their 5-pixel top margins: 7 × 60
            // = 420.
            stkpnl.Height = 480;
            stkpnl.Width = 270;
            stkpnl.Margin = new Thickness(5, -9, 0, 0);
            stkpnl.Background = System.Windows.Media.Brushes.Transparent;
            stkpnl.Orientation = Orientation.Vertical;
            stkpnl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            stkpnl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        }
        /// <summary>
        /// Builds a black 270-pixel label whose content is a horizontal panel of a 50 by 40 icon
        /// and a wrapping 200-pixel name.
        /// </summary>
        private Label AddProcess2Label(string strProcessName , string strProcessLocation)
        {

            Label lbUsrDef = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Background = System.Windows.Media.Brushes.Black,
                Foreground = System.Windows.Media.Brushes.White,
                Height = 55,
                Width = 270,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };

            StackPanel sp = new StackPanel();
            sp.Background = System.Windows.Media.Brushes.Black;
            sp.Orientation = Orientation.Horizontal;
            sp.Width = 270;
            sp.VerticalAlignment = VerticalAlignment.Center;

            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            img.Width = 50;
            img.Height = 40;
            img.Source = GetIcon(strProcessLocation);
            TextBlock tb = new TextBlock();
            tb.Width = 200;
            tb.Text = strProcessName;
            tb.FontSize = 16;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.VerticalAlignment = VerticalAlignment.Center;

            sp.Children.Add(img);
            sp.Children.Add(tb);

            lbUsrDef.Content = sp;

            return lbUsrDef;
        }

        private ImageSource GetIcon(string fileName)
        {
            // A program that is no longer on disk is listed without an icon.
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }
            using (Icon i = Icon.ExtractAssociatedIcon(fileName))
            {
                return Imaging.CreateBitmapSourceFromHIcon(
                    i.Handle,
                    new Int32Rect(0, 0, i.Width, i.Height),
                    BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private void bnTmp_Click(object sender, RoutedEventArgs e)
        {
            // Clearing Content removes everything this page shows, leaving it blank.
            this.Content = null ;
        }
    }
}
