/*
 * Builds one program tile for the picker page. The constructor keeps the display name, the full
 * path and the bare file name. AddProgram2Stackpanel then fills the control's grid with a
 * selection image, the program's icon and a name label. The page marks a tile as chosen by setting
 * IsSelected and imgChkBox's visibility together.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dragon
{
    /// <summary>
    /// UsrAddProgram.xaml 的互動邏輯
    /// </summary>
    public partial class UsrAddProgram : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        public string _DisplayName;
        /// <summary>
        /// Bare file name from the path, e.g. C:\Apps\tool.exe gives tool.exe; the page compares it
        /// with process names.
        /// </summary>
        public string _FileName;
        public string _FileLocation;
        public bool IsSelected = false;

        /// <summary>
        /// Each tile owns one image. The page shows or hides it to mark selection, so its
        /// visibility must stay in step with IsSelected.
        /// </summary>
        public Image imgChkBox = new Image();

        public UsrAddProgram(string strDisplayName, string strFilePath)
        {
            _DisplayName = strDisplayName;
            _FileLocation = strFilePath;
            _FileName = Path.GetFileName(strFilePath);
            InitializeComponent();
        }

        public StackPanel InitAddProgram(string strDisplayName, string strFileLocation)
        {
            StackPanel stkpnl = new StackPanel();
            return stkpnl;
        }

        /// <summary>
        /// Layers three elements in one cell of grUsrAddProgram: the 200 by 55 selection image at
        /// the back, the 40 by 40 icon at the left, and a transparent grid holding a 140-wide white
        /// label indented 50 to clear the icon. Each tile calls it once, since imgChkBox already
        /// sits in the grid after the first call.
        /// </summary>
        public Grid AddProgram2Stackpanel(string strDisplayName, string strFilePath)
        {
            Image imgIcon = new Image();
            imgIcon.Width = 40;
            imgIcon.Height = 40;
            imgIcon.Margin = new System.Windows.Thickness(8, 0, 0, 0);
            imgIcon.HorizontalAlignment = HorizontalAlignment.Left;
            imgIcon.Source = GetIcon(strFilePath);

            imgChkBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"image/add-check_selected.png", UriKind.Relative));
            imgChkBox.Width = 200;
            imgChkBox.Height = 55;
            imgChkBox.VerticalAlignment = VerticalAlignment.Bottom;
            imgChkBox.HorizontalAlignment = HorizontalAlignment.Left;


            TextBlock txt = new TextBlock();
            txt.TextWrapping = TextWrapping.Wrap;
            txt.Text = strDisplayName;
            txt.Width = 140;
            txt.Margin = new Thickness(50, 5, 0, 0);
            txt.Background = Brushes.Transparent;
            txt.Foreground = new SolidColorBrush(Colors.White);


            Grid _grd = new Grid();
            _grd.Width = 200;
            _grd.Height = 55;
            _grd.Background = Brushes.Transparent;

            _grd.Children.Add(txt);
            grUsrAddProgram.Children.Add(imgChkBox);
            grUsrAddProgram.Children.Add(imgIcon);
            grUsrAddProgram.Children.Add(_grd);

            return grUsrAddProgram;
        }

        public static ImageSource GetIcon(string fileName)
        {
            // A program that is no longer on disk gets no icon.
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (System.Drawing.Icon toBeExtracted = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
            {
                // Converts the icon's handle at the icon's own size while the icon is still alive,
                // before the using block disposes it.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(toBeExtracted.Handle, new System.Windows.Int32Rect(0, 0, toBeExtracted.Width, toBeExtracted.Height), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }        
    }
}
