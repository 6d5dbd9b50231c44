/*
 * Shows the network process list and lets the user switch between traffic modes and re-sort the
 * list, working through a shared ListNetworkProcess and SystemInfo passed into the constructor.
 * Each mode button runs the same fixed sequence: update which buttons look selected, save group
 * process info under the outgoing mode, store the new mode in systemInfo, notify
 * listNetworkProcess, sort by priority, then rebind lvListNetworkProcess. The order matters
 * because SaveGroupProcessInfo reads systemInfo.UsrSelModeType before it is overwritten, so it
 * always receives the previous mode. Sort buttons only reorder and rebind; they never change the
 * mode.
 */
using RtUICtrlLib;
using System.Windows;
using System.Windows.Controls;

namespace Dragon
{
    /// <summary>
    /// MainPage.xaml 的互動邏輯
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Both fields are assigned once in the constructor and used by every handler; a null
        /// systemInfo argument makes the constructor throw at its first read of UsrSelModeType.
        /// </summary>
        SystemInfo systemInfo = null;
        ListNetworkProcess listNetworkProcess = null;

        public MainPage(ListNetworkProcess _listNetworkProcess, SystemInfo _systemInfo)
        {
            // Must run first, because UserModeSelected below sets properties on the buttons that
            // InitializeComponent creates from the XAML.
            this.InitializeComponent();

            listNetworkProcess = _listNetworkProcess;
            systemInfo = _systemInfo;

            // Only syncs the buttons with the stored mode; unlike the click handlers, nothing is
            // saved here, and the initial list is sorted by group rather than by priority.
            UserModeSelected(systemInfo.UsrSelModeType);
            listNetworkProcess.UserSelectModeChanged();
            listNetworkProcess.SortByGroup();

            // UIListProcessList is read again after sorting so the view shows whatever collection
            // the property returns now; every handler below repeats this after it sorts.
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        #region Button Event ---------------------------------------------------

        private void bnAutoMode_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the mode that is already selected does nothing, so the current mode is not
            // saved and reloaded. For example, if Game is active, clicking Game leaves everything
            // unchanged.
            if (false == bnAutoMode.IsSelected)
            {
                UserModeSelected(ModeType.USR_SEL_AUTO);
                // Runs before the assignment on the next line, so the info is saved under the old
                // mode: if Game was active, clicking Auto saves under USR_SEL_GAME, then switches
                // to USR_SEL_AUTO.
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_AUTO;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();

                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        /// <summary>
        /// Same sequence as the auto handler, switching to USR_SEL_GAME.
        /// </summary>
        private void bnGameMode_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnGameMode.IsSelected)
            {
                UserModeSelected(ModeType.USR_SEL_GAME);
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_GAME;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();

                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        /// <summary>
        /// Same sequence as the auto handler, switching to USR_SEL_STREAM.
        /// </summary>
        private void bnStreamMode_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnStreamMode.IsSelected)
            {
                UserModeSelected(ModeType.USR_SEL_STREAM);
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_STREAM;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();

                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        /// <summary>
        /// Same sequence as the auto handler, switching to USR_SEL_BROWSER.
        /// </summary>
        private void bnBrowserMode_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnBrowserMode.IsSelected)
            {
                UserModeSelected(ModeType.USR_SEL_BROWSER);
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_BROWSER;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();

                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        private void bnUsrDefineMode_Click(object sender, RoutedEventArgs e)
        {
            // This check comes before the IsSelected guard, so the warning appears and no state
            // changes whenever systemInfo reports an empty user-defined list, even if the button
            // already shows as selected.
            if (true == systemInfo.IsUsrDefListEmpty())
            {
                MessageBox.Show(Dragon.Properties.Resources.strUsrDefWarning, Dragon.Properties.Resources.strMsgBoxWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                if (false == bnUsrDefineMode.IsSelected)
                {
                    UserModeSelected(ModeType.USR_SEL_DEFINED);
                    listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                    systemInfo.UsrSelModeType = ModeType.USR_SEL_DEFINED;
                    listNetworkProcess.UserSelectModeChanged();
                    listNetworkProcess.SortByPriority();

                    lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
                }
               
            }
        }

        /// <summary>
        /// Sorting leaves the mode and systemInfo untouched; only the order of the bound list
        /// changes.
        /// </summary>
        private void bnSortGroup_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByGroup();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortAppName_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByName();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortPriority_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByPriority();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortBlock_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByBlock();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortLimit_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion -------------------------------------------------------------

        /// <summary>
        /// Updates only the buttons' enabled and selected states; it does not touch systemInfo or
        /// the process list, so callers must do those steps themselves.
        /// </summary>
        private void UserModeSelected(ModeType _modeType)
        {
            // Set from IsAutoPriority on every call, whatever mode is passed, so a mode of
            // USR_SEL_AUTO still marks this button selected even while it is disabled.
            bnAutoMode.IsEnabled = systemInfo.IsAutoPriority;

            switch (_modeType)
            {
                case ModeType.USR_SEL_AUTO:
                {
                    bnAutoMode.IsSelected = true;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                case ModeType.USR_SEL_GAME:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = true;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                case ModeType.USR_SEL_STREAM:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = true;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                case ModeType.USR_SEL_BROWSER:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = true;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                // USR_SEL_SILENT has no button of its own and is shown through the user-defined
                // button.
                case ModeType.USR_SEL_SILENT:
                case ModeType.USR_SEL_DEFINED:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = true;
                }
                break;
                // Clears every button, so no mode appears selected.
                case ModeType.UNKNOW_TYPE:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                // USR_SEL_ADVANCED also clears every button, the same as UNKNOW_TYPE.
                case ModeType.USR_SEL_ADVANCED:
                {
                    bnAutoMode.IsSelected = false;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
                // Any ModeType value not listed above falls back to showing the auto button as
                // selected.
                default:
                {
                    bnAutoMode.IsSelected = true;
                    bnGameMode.IsSelected = false;
                    bnStreamMode.IsSelected = false;
                    bnBrowserMode.IsSelected = false;
                    bnUsrDefineMode.IsSelected = false;
                }
                break;
            }
        }
    }
}
