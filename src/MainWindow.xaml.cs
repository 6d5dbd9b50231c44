using System;
using System.Windows;

namespace Dragon
{
    /// <summary>
    /// Creates the program's shared parts and its three top pages, and saves the user's choices
    /// when it closes.
    /// </summary>
    public partial class MainWindow : Window
    {
        private SystemInfo systemInfo;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private ListNetworkProcess listNetworkProcess;

        public MainWindow()
        {
            InitializeComponent();

            systemInfo = new SystemInfo();

            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Text = Title;
            notifyIcon.Visible = true;

            // Made here, on the UI thread, because its DispatcherTimers tick on the thread that
            // creates them.
            listNetworkProcess = new ListNetworkProcess(systemInfo, notifyIcon);

            tabMain.Content = new MainPage(listNetworkProcess, systemInfo);
            tabSetting.Content = new SettingPage(systemInfo, listNetworkProcess);
            tabInfo.Content = new InfoPage(systemInfo);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // MainPage saves the priorities only of the mode it leaves, so the current mode's are
            // saved here before UsrBasicInfo.bin is written.
            listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
            listNetworkProcess.Save2File();
            // Close hands each row to SystemInfo, and DragonClose then writes UsrDef.dat and
            // UsrSel.DAT and shuts the native runtime down.
            listNetworkProcess.Close();
            systemInfo.DragonClose();
            notifyIcon.Dispose();
        }
    }
}
