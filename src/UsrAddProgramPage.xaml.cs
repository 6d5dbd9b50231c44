/*
 * Shows every installed program found in the registry's uninstall keys as a tile, followed by the
 * programs the user added earlier and stored in UsrClick.dat. Tiles fill columns of 7, and 4
 * columns make one 820-wide page of a horizontal strip. The prev and next buttons slide the strip
 * by one page, and CurPage and AllPage track the position. Clicking a tile toggles its selection,
 * and a tile starts selected when its file name matches a process name from ListAllProcess. The
 * add button lets the user pick an exe, which becomes a new tile and is appended to UsrClick.dat
 * so the next page built lists it again.
 */
using Microsoft.Win32;
using RtUICtrlLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Dragon
{
    /// <summary>
    /// UsrAddProgramPage.xaml 的互動邏輯
    /// </summary>
    public partial class UsrAddProgramPage : UserControl
    {     

        /// <summary>
        /// One uninstall entry. ProcessRegistries fills DisplayName, FilePath and icon.
        /// </summary>
        public struct InstalledProgram
        {
            public string DisplayName;
            public string FilePath;
            public string Publisher;
            public string InstallDate;
            public string Version;
            public string UninstallString;
            public string Size;
            public bool Installed;
            public byte[] icon;
        }

        /// <summary>
        /// Supplies the user-defined list whose process names decide which tiles start selected.
        /// </summary>
        private ListAllProcess listAllProcess;
        /// <summary>
        /// Every tile created, in the order it was placed.
        /// </summary>
        List<UsrAddProgram> usrAddProgramList = new List<UsrAddProgram>();
        /// <summary>
        /// Page shown, counted from 1; the page buttons change it only when their slide animation
        /// ends.
        /// </summary>
        int CurPage = 1;
        /// <summary>
        /// Number of pages the tiles fill. It is set after both tile loops and grows when the add
        /// button starts a new page.
        /// </summary>
        int AllPage = 1;

        /// <summary>
        /// One line of UsrClick.dat: the name before the first comma and the location after it.
        /// </summary>
        public struct UsrClickData
        {           
            public string _FileName;
            public string _FileLocation;
        }

        public UsrAddProgramPage(ListAllProcess _listAllProcess)
        {
            // Runs first so the named XAML elements exist before the tiles are placed into them.
            InitializeComponent();
            listAllProcess = _listAllProcess;
            List<InstalledProgram> _installedProgram = new List<InstalledProgram>();
            _installedProgram = Collect();        //掃描電腦安裝軟體
            ListInstalledProgram(_installedProgram);    //將清單讀出
        }

        /// <summary>
        /// Places installed programs, then the programs read from UsrClick.dat, into 200 by 420
        /// columns of 7 tiles inside stkpnlAddProgram. A column is attached to the strip only when
        /// it is full and the next tile needs room, or at the very end. It also hooks the click
        /// handler that toggles selection.
        /// </summary>
        private void ListInstalledProgram(List<InstalledProgram> installedPrograms)
        {
            int Pagecount = 0;
            StackPanel stkpnlAddProgramPool = new StackPanel();
            InitAddProgramPool(ref stkpnlAddProgramPool);
            // A single handler on the strip serves all tiles. It walks from the clicked element up
            // the logical Parent chain until it reaches a UsrAddProgram, or runs out at null when
            // the click missed every tile.
            stkpnlAddProgram.PreviewMouseLeftButtonDown += ((Object Source, MouseButtonEventArgs ex) =>
            {
                FrameworkElement hitTest = ex.OriginalSource as FrameworkElement;
                // Built only so its runtime type can be compared while walking up.
                UsrAddProgram tmpUsrClickOBj = new UsrAddProgram("tmp", "tmp"); //tmp object only for 'as' check next

                while (hitTest != null && hitTest.GetType() != tmpUsrClickOBj.GetType()) //UsrAddProgram不等於hittiest
                {
                    hitTest = hitTest.Parent as FrameworkElement;
                }

                //點到UsrAddProgram
                if (hitTest != null)
                {
                    UsrAddProgram usrClickObj = hitTest as UsrAddProgram;

                    // Flips the tile's state and shows the check image only while the tile is
                    // selected.
                    if (usrClickObj.IsSelected)
                    {
                        usrClickObj.IsSelected = false;
                        usrClickObj.imgChkBox.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        usrClickObj.IsSelected = true;
                        usrClickObj.imgChkBox.Visibility = Visibility.Visible;
                    }
                }
            });

            // A page holds 4 columns of 7 tiles (28) and is 820 wide, and the strip grows by one
            // page for each 28 past the first page. For example, 60 programs give 59 / 28 = 2, so
            // the strip is 820 + 2 * 820 = 2460 wide, and exactly 28 give one page.
            Pagecount = (installedPrograms.Count - 1) / 28;
            // The grid is kept 10 wider than the strip.
            stkpnlAddProgram.Width = 820 + (Pagecount * 820);
            grListProgram.Width = 830 + (Pagecount * 820);


            foreach (InstalledProgram installedProgram in installedPrograms)
            {
                // Each tile starts unselected and becomes selected only on a match below.
                UsrAddProgram UsrAP = new UsrAddProgram(installedProgram.DisplayName, installedProgram.FilePath);
                UsrAP.IsSelected = false;
                UsrAP.imgChkBox.Visibility = Visibility.Hidden;

                foreach (UsrDefList eachItem in listAllProcess.GetUsrDefList())
                {
                    // Compares the file name with each process name case-sensitively, and the
                    // first match ends the search.
                    if (String.Compare(UsrAP._FileName, eachItem.ProcessName, false) == 0)
                    {
                        UsrAP.IsSelected = true;
                        UsrAP.imgChkBox.Visibility = Visibility.Visible;
                        break;
                    }
                }

                // A column that already holds 7 tiles is attached, and a fresh column with a left
                // margin of 5 is started. For example, tiles 1 to 7 fill the first column and tile
                // 8 opens the second; the first column gets no margin.
                if (stkpnlAddProgramPool.Children.Count % 7 == 0 && stkpnlAddProgramPool.Children.Count != 0)
                {
                    stkpnlAddProgram.Children.Add(stkpnlAddProgramPool);
                    stkpnlAddProgramPool = new StackPanel();
                    stkpnlAddProgramPool.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddProgramPool);

                    UsrAP.AddProgram2Stackpanel(installedProgram.DisplayName, installedProgram.FilePath);
                    stkpnlAddProgramPool.Children.Add(UsrAP);
                }
                else
                {
                    UsrAP.AddProgram2Stackpanel(installedProgram.DisplayName, installedProgram.FilePath);
                    stkpnlAddProgramPool.Children.Add(UsrAP);
                }
                usrAddProgramList.Add(UsrAP);
            }

            List<UsrClickData> _usrClickDataList = new List<UsrClickData>();
            // A missing or unreadable file leaves the list empty, so only installed programs are
            // shown.
            ParsingUsrClickFile(_usrClickDataList);        //從檔案讀出關鍵軟體

            // Widths and page count are recomputed to include the user-added programs, which
            // follow the installed ones in the same columns. AllPage is the number of pages that
            // the tiles fill. For example, 30 + 10 = 40 tiles give 39 / 28 = 1 and AllPage 2,
            // which shows the next button.
            Pagecount = (installedPrograms.Count + _usrClickDataList.Count - 1) / 28;
            stkpnlAddProgram.Width = 820 + (Pagecount * 820);
            grListProgram.Width = 830 + (Pagecount * 820);
            // One more than the number of extra 820-wide pages, so 1 to 28 tiles give a single
            // page.
            AllPage = Pagecount + 1;
            if (AllPage > 1)
            {
                bnNextPage.IsEnabled = true;
                bnNextPage.Visibility = Visibility.Visible;
            }
            // Continues filling the same column as the installed programs, so user-added tiles
            // follow on without starting a new column.
            foreach (UsrClickData usrClickData in _usrClickDataList)
            {
                UsrAddProgram UsrAP = new UsrAddProgram(usrClickData._FileName, usrClickData._FileLocation);
                UsrAP.IsSelected = false;
                UsrAP.imgChkBox.Visibility = Visibility.Hidden;

                foreach (UsrDefList eachItem in listAllProcess.GetUsrDefList())
                {
                    if (String.Compare(UsrAP._FileName, eachItem.ProcessName, false) == 0)
                    {
                        UsrAP.IsSelected = true;
                        UsrAP.imgChkBox.Visibility = Visibility.Visible;
                        break;
                    }
                }

                if (stkpnlAddProgramPool.Children.Count % 7 == 0 && stkpnlAddProgramPool.Children.Count != 0)
                {
                    stkpnlAddProgram.Children.Add(stkpnlAddProgramPool);
                    stkpnlAddProgramPool = new StackPanel();
                    stkpnlAddProgramPool.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddProgramPool);

                    UsrAP.AddProgram2Stackpanel(usrClickData._FileName, usrClickData._FileLocation);
                    stkpnlAddProgramPool.Children.Add(UsrAP);
                }
                else
                {
                    UsrAP.AddProgram2Stackpanel(usrClickData._FileName, usrClickData._FileLocation);
                    stkpnlAddProgramPool.Children.Add(UsrAP);
                }
                usrAddProgramList.Add(UsrAP);
            }
            // Attaches the last column, which is not yet attached. With no programs at all, it is
            // an empty column.
            stkpnlAddProgram.Children.Add(stkpnlAddProgramPool);
        }

        /// <summary>
        /// Reads UsrClick.dat from the current directory and appends one entry per line to the
        /// given list. Any exception, such as a missing file, is written to the console, and the
        /// entries read before it stay in the list.
        /// </summary>
        private void ParsingUsrClickFile(List<UsrClickData> _usrClickDataList)
        {
            try
            {
                using (StreamReader sreader = new StreamReader(@"UsrClick.dat"))
                {
                    string line;
                    // A struct, so each Add stores its own copy, and reusing this variable does
                    // not change entries already added.
                    UsrClickData _usrClickData = new UsrClickData();
                    
                    while ((line = sreader.ReadLine()) != null)
                    {
                        
                        // Each line describes one program: the text before the first comma is the
                        // file name and the rest of the line, commas included, is the location.
                        string[] UserData = line.Split(new char[] { ',' }, 2);
                        // Split with a count of 2 gives at most two parts: index 0 is the name and
                        // index 1 the location.
                        Int32 Index = 0;
                        foreach (string eachLine in UserData)
                        {                            
                            if (Index == 0)
                            {
                                _usrClickData._FileName = eachLine;                                
                            }
                            else if (Index == 1)
                            {
                                _usrClickData._FileLocation = eachLine;
                            }                            
                            Index++;
                        }                        
                        _usrClickDataList.Add(_usrClickData);
                    }
                    sreader.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Sets up a column of 7 tiles: 7 × 55 = 385 fits within the 420 height.
        /// </summary>
        private void InitAddProgramPool(ref StackPanel stackPanel)
        {            
            stackPanel.Width = 200;
            stackPanel.Height = 420;
            stackPanel.Orientation = Orientation.Vertical;                 
        }

        /// <summary>
        /// Scans three uninstall keys in turn: the current user's, the machine's, and the machine's
        /// Wow6432Node view for 32-bit programs. Because duplicates are dropped by display name,
        /// the first key to list a name wins, so current-user entries take priority. Each key has
        /// its own try, so a failure in one still lets the others run. A key that is absent opens
        /// as null and is skipped.
        /// </summary>
        public static List<InstalledProgram> Collect()
        {
            try
            {
                List<InstalledProgram> installedPrograms = new List<InstalledProgram>();
                string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                string wow64UninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(uninstallKey))
                    {
                        ProcessRegistries(key, installedPrograms);
                    }
                }
                catch
                {
                }
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
                    {
                        ProcessRegistries(key, installedPrograms);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(wow64UninstallKey))
                    {
                        ProcessRegistries(key, installedPrograms);
                    }
                }
                catch
                {
                }
                return installedPrograms;
            }
            catch (Exception)
            {
                // Reached only if something outside the per-key blocks throws; callers then get
                // null instead of a list.
                return null;
            }
        }

        /// <summary>
        /// Adds one entry for each subkey that has a display name and a resolvable exe path, unless
        /// an entry with that name is already present. Any error is rethrown as a plain Exception
        /// with a prefix, which ends the scan of this key; Collect catches it for that key.
        /// </summary>
        private static void ProcessRegistries(RegistryKey registryKey, List<InstalledProgram> installedPrograms)
        {
            try
            {
                if (registryKey != null)
                {
                    var subkeyNames = registryKey.GetSubKeyNames();        //root key底下所有key

                    foreach (var subKeyName in subkeyNames)                  //迴圈root底下每個key
                    {
                        InstalledProgram program = new InstalledProgram();
                        using (RegistryKey subkey = registryKey.OpenSubKey(subKeyName))
                        {
                            program.DisplayName = (subkey.GetValue("DisplayName") == null) ? string.Empty : subkey.GetValue("DisplayName").ToString();            //get each service's DisplayName                            
                            program.FilePath = GetFilePath(subkey, program.DisplayName);
                            // Computed even for entries that the check below drops.
                            program.icon = GetIconToBytes(subkey, program.DisplayName);
                        }
                        if (program.DisplayName != string.Empty && program.FilePath != string.Empty)
                        {
                            if (ProgramExists(installedPrograms, program) == false)
                            {
                                installedPrograms.Add(program);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ProcessRegistries: " + ex.Message);
            }
        }

        private static bool ProgramExists(IEnumerable<InstalledProgram> programs, InstalledProgram program)
        {
            // Exact, case-sensitive name comparison over the entries gathered so far.
            return programs.Any(p => p.DisplayName == program.DisplayName);
        }
        /// <summary>
        /// Resolves the program's exe path from the DisplayIcon value, or, when there is none, from
        /// InstallLocation plus the display name. Returns an empty string when nothing usable
        /// exists, which makes ProcessRegistries skip the entry.
        /// </summary>
        private static string GetFilePath(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = (subkey.GetValue("DisplayIcon") == null) ? string.Empty : subkey.GetValue("DisplayIcon").ToString();               //get each service's DisplayIcon (有存放圖示路徑的都在這)
            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                // Removes every double quote, e.g. "C:\App\app.exe",0 becomes C:\App\app.exe,0.
                while (DisplayIcon.IndexOf('\"') != -1)
                {
                    DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('\"'), 1);
                }
                if (DisplayIcon.Contains(","))
                {
                    // Keeps the part before the comma, i.e. the file without its icon index. If
                    // that file does not exist, the whole string is tested below.
                    string[] tmp = DisplayIcon.Split(',');
                    if (File.Exists(tmp[0]))
                    {
                        StringBuilder pathBuild = new StringBuilder(tmp[0]);
                        // Takes the 9 characters just before the last 4, so a path ending in
                        // "\Uninstall.exe" (13 characters) yields "Uninstall". The comparison
                        // ignores case, and an uninstaller gives no path, so its entry is not
                        // listed. A shorter path cannot end so and is kept.
                        if (pathBuild.Length >= 13 && String.Compare(pathBuild.ToString().Substring(pathBuild.ToString().Length - 13, 9), "Uninstall", true) == 0)
                        {
                            return string.Empty;
                        }
                        return pathBuild.ToString();
                    }
                }
                if (File.Exists(DisplayIcon))
                {
                    // Rejects the same uninstaller names as above, plus any path whose last 11
                    // characters are "msiexec.exe". A path too short for either is kept.
                    if ((DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0) || (DisplayIcon.Length >= 11 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 11, 11), "msiexec.exe", true) == 0))
                    {
                        return string.Empty;
                    }

                    // The comparison is exact, so only a lowercase ".exe" passes; any other
                    // extension ends with an empty string.
                    if (Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return DisplayIcon;
                    }
                    else if (Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        // Swaps the icon file for an exe beside it, e.g. C:\App\app.ico becomes
                        // C:\App\app.exe, used only if that file exists.
                        string temp = DisplayIcon.Remove(DisplayIcon.Length - 4, 4) + ".exe";
                        if (File.Exists(temp))
                        {
                            return temp;
                        }
                        return string.Empty;
                    }
                }
            }
            else
            {
                string InstallLocation = subkey.GetValue("InstallLocation") == null ? string.Empty : subkey.GetValue("InstallLocation").ToString();            //get each service's installlocation
                if (InstallLocation.Length == 0)
                    return string.Empty;
                // Ensures a trailing backslash, e.g. C:\App becomes C:\App\.
                if (String.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), "\\") != 0)
                {
                    InstallLocation += "\\";
                }

                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    // The exe is assumed to be named after the program, e.g. display name Foo
                    // gives C:\App\Foo.exe.
                    DisplayName += ".exe";
                    if (File.Exists(InstallLocation + DisplayName))
                    {
                        return InstallLocation + DisplayName;
                    }
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Encodes the image as PNG bytes and disposes both the image and the stream.
        /// </summary>
        private static byte[] ImageToByte(System.Drawing.Image img)
        {
            byte[] byteArray = new byte[0];
            using (img)
            using (MemoryStream memoryStream = new MemoryStream())
            {
                img.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                memoryStream.Close();

                // MemoryStream.ToArray still returns the contents after Close.
                byteArray = memoryStream.ToArray();
            }
            return byteArray;
        }

        /// <summary>
        /// Follows the same lookup order as GetFilePath but returns the icon as PNG bytes, or null.
        /// It differs in three ways: msiexec.exe is not rejected, an .ico file is loaded directly,
        /// and there is one more try with DisplayIcon relative to InstallLocation.
        /// </summary>
        private static byte[] GetIconToBytes(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = (subkey.GetValue("DisplayIcon") == null) ? string.Empty : subkey.GetValue("DisplayIcon").ToString();            //get each service's DisplayIcon (有存放圖示路徑的都在這)
            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                while (DisplayIcon.IndexOf('\"') != -1)
                {
                    DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('\"'), 1);
                }
                if (DisplayIcon.Contains(","))
                {
                    string[] tmp = DisplayIcon.Split(',');
                    if (File.Exists(tmp[0]))
                    {
                        StringBuilder pathBuild = new StringBuilder(tmp[0]);
                        if (pathBuild.Length >= 13 && String.Compare(pathBuild.ToString().Substring(pathBuild.ToString().Length - 13, 9), "Uninstall", true) == 0)
                        {
                            return null;
                        }
                        return ImageToByte(System.Drawing.Icon.ExtractAssociatedIcon(pathBuild.ToString()).ToBitmap());
                    }
                }
                if (File.Exists(DisplayIcon))
                {
                    if (DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0)
                    {
                        return null;
                    }

                    if (Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return ImageToByte(System.Drawing.Icon.ExtractAssociatedIcon(DisplayIcon).ToBitmap());
                    }
                    else if (Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        System.Drawing.Icon tmp_icon = new System.Drawing.Icon(DisplayIcon);
                        return ImageToByte(tmp_icon.ToBitmap());
                    }
                }

                string InstallLocation = subkey.GetValue("InstallLocation") == null ? string.Empty : subkey.GetValue("InstallLocation").ToString();
                // Joins InstallLocation and DisplayIcon as they are; unlike the branch below, no
                // backslash is added here.
                if (!string.IsNullOrEmpty(InstallLocation) && File.Exists(InstallLocation + DisplayIcon))
                {
                    if (Path.GetExtension(InstallLocation + DisplayIcon) == ".exe")
                    {
                        return ImageToByte(System.Drawing.Icon.ExtractAssociatedIcon(InstallLocation + DisplayIcon).ToBitmap());
                    }
                    else if (Path.GetExtension(InstallLocation + DisplayIcon) == ".ico")
                    {
                        System.Drawing.Icon tmp_icon = new System.Drawing.Icon(InstallLocation + DisplayIcon);
                        return ImageToByte(tmp_icon.ToBitmap());
                    }
                }
            }
            else
            {
                string InstallLocation = subkey.GetValue("InstallLocation") == null ? string.Empty : subkey.GetValue("InstallLocation").ToString();            //get each service's InstallLocation
                if (InstallLocation.Length == 0)
                    return null;
                // Adds a trailing backslash as GetFilePath does, so the exe name joins correctly.
                if (String.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), "\\") != 0)
                {
                    InstallLocation += "\\";
                }
                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    DisplayName += ".exe";
                    if (File.Exists(InstallLocation + DisplayName))
                    {
                        return ImageToByte(System.Drawing.Icon.ExtractAssociatedIcon(InstallLocation + DisplayName).ToBitmap());
                    }
                    return null;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Asks for an exe and adds it as an unselected tile in the first column with room, or in a
        /// new column. It then records the file in UsrClick.dat. Nothing checks for duplicates, so
        /// picking a file already shown adds a second tile and a second line.
        /// </summary>
        private void bnAddProgramPath_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog OFGUI = new Microsoft.Win32.OpenFileDialog();
            OFGUI.DefaultExt = ".exe";
            OFGUI.Filter = "EXE Files (*.exe)|*.exe";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = OFGUI.ShowDialog();

            // Get the selected file name 
            if (result == true)
            {
                string strFileName = Path.GetFileName(OFGUI.FileName);
                string strFileLocation = OFGUI.FileName;

                UsrAddProgram UsrAP = new UsrAddProgram(strFileName, strFileLocation);
                bool IsAdded = false;
                // Columns fill in order, so the first one with fewer than 7 tiles is normally the
                // last.
                foreach (StackPanel SP in stkpnlAddProgram.Children)
                {
                    if (SP.Children.Count < 7)
                    {
                        UsrAP.AddProgram2Stackpanel(strFileName, strFileLocation);
                        UsrAP.imgChkBox.Visibility = Visibility.Hidden;
                        UsrAP.IsSelected = false;
                        SP.Children.Add(UsrAP);
                        IsAdded = true;
                        break;
                    }
                }
                if (IsAdded == false)
                {
                    StackPanel stkpnlAddProgramPool = new StackPanel();
                    stkpnlAddProgramPool.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddProgramPool);

                    UsrAP.AddProgram2Stackpanel(strFileName, strFileLocation);
                    stkpnlAddProgramPool.Children.Add(UsrAP);
                    stkpnlAddProgram.Children.Add(stkpnlAddProgramPool);

                    // A fifth column on the last page starts a new page.
                    if (stkpnlAddProgram.Children.Count > AllPage * 4)
                    {
                        stkpnlAddProgram.Width += 820;
                        grListProgram.Width += 820;
                        AllPage++;
                        bnNextPage.IsEnabled = true;
                        bnNextPage.Visibility = Visibility.Visible;
                    }
                }
                usrAddProgramList.Add(UsrAP);

                // Appended so ParsingUsrClickFile lists it when the page is built again.
                Store2UsrClickFile(strFileName, strFileLocation, @"UsrClick.dat");
            }
        }

        private void Store2UsrClickFile(string strProcessName, string strProcessLocation, string strFileName)
        {
            // AppendText creates the file when it is missing.
            using (StreamWriter file = System.IO.File.AppendText(strFileName))
            {
                // Writes one line in the "name,location" form that ParsingUsrClickFile splits at
                // the first comma.
                file.WriteLine(strProcessName + "," + strProcessLocation);
                file.Close();
            }
        }

        /// <summary>
        /// Slides the strip 820 to the right over half a second. The button stays disabled during
        /// the slide so clicks cannot stack. When the slide ends, the handler lowers CurPage, hides
        /// the button on page 1 and re-enables next.
        /// </summary>
        private void bnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            bnPrevPage.IsEnabled = false;
            ThicknessAnimation PicMar = new ThicknessAnimation();
            PicMar.From = stkpnlAddProgram.Margin;
            Thickness tmpMargin = stkpnlAddProgram.Margin;
            tmpMargin.Left = tmpMargin.Left + 820;            
            // Only the left margin is kept; the other sides are set to 0.
            PicMar.To = new Thickness(tmpMargin.Left, 0, 0, 0);
            PicMar.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            PicMar.Completed += new EventHandler(delegate (object s, EventArgs ea)
            {
                CurPage--;
                if (CurPage > 1)
                {
                    bnPrevPage.IsEnabled = true;                    
                }
                else
                {
                    bnPrevPage.Visibility = Visibility.Hidden;                 
                }
                bnNextPage.IsEnabled = true;
                bnNextPage.Visibility = Visibility.Visible;                
            });
            stkpnlAddProgram.BeginAnimation(FrameworkElement.MarginProperty, PicMar);
        }

        /// <summary>
        /// Mirror of bnPrevPage_Click: slides the strip 820 to the left, raises CurPage when the
        /// slide ends, hides the button on the last page and re-enables prev.
        /// </summary>
        private void bnNextPage_Click(object sender, RoutedEventArgs e)
        {
            bnNextPage.IsEnabled = false;
            ThicknessAnimation PicMar = new ThicknessAnimation();
            PicMar.From = stkpnlAddProgram.Margin;
            Thickness tmpMargin = stkpnlAddProgram.Margin;
            tmpMargin.Left = tmpMargin.Left - 820;            
            PicMar.To = new Thickness(tmpMargin.Left, 0, 0, 0);
            PicMar.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            PicMar.Completed += new EventHandler(delegate (object s, EventArgs ea)
            {
                CurPage++;
                if (CurPage < AllPage)
                {
                    bnNextPage.IsEnabled = true;                    
                }
                else
                {
                    bnNextPage.Visibility = Visibility.Hidden;                    
                }
                bnPrevPage.IsEnabled = true;
                bnPrevPage.Visibility = Visibility.Visible;                
            });
            stkpnlAddProgram.BeginAnimation(FrameworkElement.MarginProperty, PicMar);
        }
    }
}
