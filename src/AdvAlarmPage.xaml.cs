/*
 * Configures and toggles a ping-based alarm drawn by uiEKGUsrCtrl, and opens error-message files
 * named in an index file. The ping server and threshold start from Constants. They are then
 * replaced by the saved settings file when it can be read, and saved back on Apply as one
 * "server,threshold" line. The enabled flag is read and written on the SystemInfo given to the
 * constructor, and the switch image, input fields and control refresh follow that flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using RtUICtrlLib;
using Microsoft.Win32;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for AdvAlarmPage.xaml
    /// </summary>
    public partial class AdvAlarmPage : UserControl
    {
        /// <summary>
        /// Given by the constructor; source of the error-message folder and of the alarm-enabled
        /// flag that the switch button flips.
        /// </summary>
        private SystemInfo systemInfo;

        public AdvAlarmPage(SystemInfo _systemInfo)
        {
            InitializeComponent();

            systemInfo = _systemInfo;

            // Setup paths
            uiEKGUsrCtrl.ErrMsgFolder = systemInfo.ErrMsgFolder;

            // InitComponent runs before LoadFromFile, so the Constants defaults appear first and
            // are replaced by saved values when the file loads.
            InitComponent();

            // Load file
            LoadFromFile();
        }

        private void InitComponent()
        {
            UiPingServer.Text = Constants.PingServer;
            UiThreshold.Text = Constants.unPingThreshold.ToString();

            // Fields, switch image and refresh start in the state the flag gives; bnOpenErrMsg is
            // not touched here, unlike in the toggle handler.
            if(systemInfo.IsEnableAdvAlarm == true)
            {
                UiThreshold.IsEnabled = true;
                UiPingServer.IsEnabled = true;
                bnApply.IsEnabled = true;
                imgAdvAlarmSwitch.Source = new BitmapImage(new Uri("image/SP_CF_switch_on.png", UriKind.Relative));
                uiEKGUsrCtrl.StartEKGRefresh();
            }
            else
            {
                UiThreshold.IsEnabled = false;
                UiPingServer.IsEnabled = false;
                bnApply.IsEnabled = false;
                imgAdvAlarmSwitch.Source = new BitmapImage(new Uri("image/SP_CF_switch_off.png", UriKind.Relative));
                uiEKGUsrCtrl.StopEKGRefresh();
            }
        }

        /// <summary>
        /// Refresh is stopped before the server and threshold change and the PING line is removed,
        /// so the restarted refresh begins with the new settings; the values are then saved.
        /// </summary>
        private void bnApply_Click(object sender, RoutedEventArgs e)
        {
            // TryParse uses the current culture, so "0,5" reads as 0.5 where the comma is the
            // decimal separator.
            double dThreshold;
            // A threshold that is no number is not applied.
            if (!Double.TryParse(UiThreshold.Text, out dThreshold))
            {
                return;
            }

            uiEKGUsrCtrl.StopEKGRefresh();
            uiEKGUsrCtrl.PingServer = UiPingServer.Text;
            uiEKGUsrCtrl.maxValue = dThreshold;
            uiEKGUsrCtrl.RemoveLine("PING");
            uiEKGUsrCtrl.StartEKGRefresh();

            Write2File();
        }

        /// <summary>
        /// Overwrites the settings file with a single line, server then threshold, for example
        /// "host,200".
        /// </summary>
        private void Write2File()
        {
            using (StreamWriter outputFile = File.CreateText(Constants.AdvAlarmFileName))
            {
                // The threshold is kept in the invariant culture, so a decimal comma cannot split it.
                outputFile.WriteLine(uiEKGUsrCtrl.PingServer + ',' + uiEKGUsrCtrl.maxValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                outputFile.Close();
            }
        }

        /// <summary>
        /// Reads the settings file and splits every line on commas, numbering the pieces across all
        /// lines: piece 0 is the server, piece 1 the threshold, and later pieces are ignored. For
        /// "host,200" the server becomes host and the threshold 200. A missing file or unparsable
        /// threshold returns false, and the server may already be applied by then.
        /// </summary>
        private bool LoadFromFile()
        {
            bool ret = false;

            try
            {
                using (StreamReader sr = new StreamReader(Constants.AdvAlarmFileName))
                {
                    ret = true;
                    String strLine;
                    int Index = 0;

                    // Read and display lines from the file until the end of the file is reached.
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        String[] strlist = strLine.Split(',');
                        foreach (String n in strlist)
                        {
                            switch (Index)
                            {
                                // 0: Ping server
                                // 1: maxValue
                                case 0:
                                    UiPingServer.Text = n;
                                    uiEKGUsrCtrl.PingServer = UiPingServer.Text;
                                    break;
                                case 1:
                                    uiEKGUsrCtrl.maxValue = Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture);
                                    // Shown in the current culture's format, which is what
                                    // TryParse in bnApply_Click reads back.
                                    UiThreshold.Text = uiEKGUsrCtrl.maxValue.ToString();
                                    break;
                            }
                            Index++;
                        }
                    }

                    sr.Close();
                }               
            }
            catch (Exception e)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Flips the alarm flag and the UI that depends on it; the error-message button is enabled
        /// only while the alarm is off.
        /// </summary>
        private void bnEnableAdvAlarm_Click(object sender, RoutedEventArgs e)
        {
            if (systemInfo.IsEnableAdvAlarm == false)
            {
                systemInfo.IsEnableAdvAlarm = true;
                UiThreshold.IsEnabled = true;
                UiPingServer.IsEnabled = true;
                bnApply.IsEnabled = true;
                bnOpenErrMsg.IsEnabled = false;
                imgAdvAlarmSwitch.Source = new BitmapImage(new Uri("image/SP_CF_switch_on.png", UriKind.Relative));
                uiEKGUsrCtrl.StartEKGRefresh();
            }
            else
            {
                systemInfo.IsEnableAdvAlarm = false;
                UiThreshold.IsEnabled = false;
                UiPingServer.IsEnabled = false;
                bnApply.IsEnabled = false;
                bnOpenErrMsg.IsEnabled = true;
                imgAdvAlarmSwitch.Source = new BitmapImage(new Uri("image/SP_CF_switch_off.png", UriKind.Relative));
                uiEKGUsrCtrl.StopEKGRefresh();
            }
        }

        /// <summary>
        /// Lets the user pick an index file whose comma-separated pieces give a ping message path
        /// and a speed message path, then opens each non-empty path in Notepad.
        /// </summary>
        private void bnOpenErrMsg_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = Constants.ErrMsgIndexExtension; // Default file extension
            string strInitpath = uiEKGUsrCtrl.ErrMsgFolder;
            dlg.InitialDirectory = strInitpath;
            dlg.Filter = Constants.ErrMsgIndexFilterDesc; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                // Open document 
                string filePath = dlg.FileName;
                String PingMsgPath = "";
                String SpeedMsgPath = "";
               
                // A failure while reading the index or starting Notepad ends in one error box.
                try
                {
                    // Open the text file using a stream reader.
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        String strLine;

                        // Read and display lines from the file until the end of the file is reached.
                        while ((strLine = sr.ReadLine()) != null)
                        {
                            String[] stringSeparators = new string[] { "," };
                            String[] strlist = strLine.Split(stringSeparators, StringSplitOptions.None);

                            // Restarts at 0 on each line, so every line overwrites the paths set
                            // by the lines before it.
                            uint ArrIndex = 0;
                            foreach (String n in strlist)
                            {
                                switch (ArrIndex)
                                {
                                    // 0: Ping message file path
                                    // 1: Speed message file path

                                    // Ping message file path
                                    case 0:
                                        PingMsgPath = n;
                                        break;
                                    // Speed message file path
                                    case 1:
                                        SpeedMsgPath = n;
                                        break;

                                    default:
                                        break;
                                }
                                ArrIndex++;
                            }
                        }
                        // Close the file when we're done.
                        sr.Close();

                    }

                    // Launch application to read
                    if (!String.IsNullOrEmpty(PingMsgPath))
                    {
                        // Quotes are stripped and the path is wrapped in one pair, so a path with
                        // spaces reaches Notepad as a single argument.
                        System.Diagnostics.Process.Start("notepad.exe", "\"" + PingMsgPath.Replace("\"", "") + "\"");
                    }

                    if (!String.IsNullOrEmpty(SpeedMsgPath))
                    {
                        System.Diagnostics.Process.Start("notepad.exe", "\"" + SpeedMsgPath.Replace("\"", "") + "\"");
                    }
                }
                catch (Exception ex)
                {
                    // Could not load the file - probably could not parse it.
                    MessageBox.Show("The file could not be read:" + ex.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


    }
}
