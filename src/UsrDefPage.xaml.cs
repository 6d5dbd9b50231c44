/*
 * Builds a page of check boxes, three per row, for programs found in the registry's uninstall
 * entries and for programs the user has picked by file dialog, which are saved one per line in
 * UsrClick.dat. Collect walks three registry locations through ProcessRegistries, which derives
 * each entry's executable with GetFilePath and an icon with GetIconToBytes. ListInstalledProgram
 * then turns registry entries and file entries into boxes, pre-checking those whose file name is
 * already in the user-defined list of ListAllProcess. Toggling a box adds or removes the program
 * in that list and reports the change to ListNetworkProcess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Windows.Interop;
using System.Windows.Controls;

namespace Dragon
{
    /// <summary>
    /// UsrDefPage.xaml 的互動邏輯
    /// </summary>
    public partial class UsrDefPage : UserControl
    {
        SystemInfo systemInfo = null;
        /// <summary>
        /// Holds the user-defined process list that IsUsrDefProcess and every box's click handler
        /// read and change.
        /// </summary>
        ListAllProcess listAllProcess = null;
        /// <summary>
        /// Told about each toggle, by file name and new checked state.
        /// </summary>
        ListNetworkProcess listNetworkProcess = null;

        public UsrDefPage(SystemInfo _systemInfo, ListNetworkProcess _listNetworkProcess)
        {
            InitializeComponent();
            systemInfo = _systemInfo;
            listNetworkProcess = _listNetworkProcess;
            // Must be set before ListInstalledProgram runs, because IsUsrDefProcess reads it while
            // the boxes are built and every click handler uses it later.
            listAllProcess = systemInfo.GetListAllProcess();

            List<InstalledProgram> installedPrograms = new List<InstalledProgram>();
            // Collect returns a list of its own, so the empty list made above is replaced.
            installedPrograms = Collect();
            ListInstalledProgram(installedPrograms);
        }

        /// <summary>
        /// Places a box in the next free content column of a row: column 0, then 2, then 4, leaving
        /// the 1-pixel columns 1 and 3 as gaps. With three children already present nothing is
        /// added, so callers start a new row before calling.
        /// </summary>
        private void PutIntoListviewGrid(ref Grid grid , ref RtUICtrlLib.ImageCheckBox imageCheckBox)
        {
            if (grid.Children.Count == 0 )
            {
                Grid.SetColumn(imageCheckBox, 0);
                grid.Children.Add(imageCheckBox);
            }
            else if (grid.Children.Count == 1 )
            {
                Grid.SetColumn(imageCheckBox, 2);
                grid.Children.Add(imageCheckBox);
            }
            else if (grid.Children.Count == 2)
            {
                Grid.SetColumn(imageCheckBox, 4);
                grid.Children.Add(imageCheckBox);
            }
        }

        /// <summary>
        /// Compares the bare file name against each ProcessName with case-sensitive String.Compare,
        /// so app.exe and App.exe differ. Stops at the first match and returns false on an empty
        /// list.
        /// </summary>
        private bool IsUsrDefProcess(string FileName)
        {
            bool isExist = false;

            List<UsrDefList> usrDefLists = listAllProcess.GetUsrDefList();
            foreach(UsrDefList usrDefList in usrDefLists)
            {
                if(String.Compare(FileName , usrDefList.ProcessName , false ) == 0 )
                { 
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        /// <summary>
        /// Rows fill three at a time; a full row is added to lvListProgram only when a fourth box
        /// needs room, and the last partial row is added at the end. Registry entries and
        /// UsrClick.dat entries share the same running row, so 4 registry programs and 3 file
        /// entries give rows of 3, 3 and 1 boxes.
        /// </summary>
        private void ListInstalledProgram(List<InstalledProgram> installedPrograms)
        {
            Grid grid = new Grid();
            InitAddProgramPool(ref grid);

            foreach (InstalledProgram p in installedPrograms)
            {
                RtUICtrlLib.ImageCheckBox imageCheckBox = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(imageCheckBox);
                imageCheckBox.CheckBoxText = p.DisplayName;
                imageCheckBox.ImageIconSource = GetIcon(p.FilePath);
                imageCheckBox.ImageIconPath = p.FilePath;
                // Pre-checks the box when the program's file name is already in the user-defined
                // list; the match uses the name only, not the folder.
                if (IsUsrDefProcess(System.IO.Path.GetFileName(p.FilePath)) == true ) imageCheckBox.IsChecked = true;

                // The check runs before the box is placed, so a row with three boxes is stored and
                // replaced by a fresh one that then takes this box.
                if (grid.Children.Count == 3)
                {
                    lvListProgram.Items.Add(grid);
                    grid = new Grid();
                    InitAddProgramPool(ref grid);
                }

                PutIntoListviewGrid(ref grid, ref imageCheckBox);
            }

            List<UsrClickData> usrClickDataList = new List<UsrClickData>();
            // If UsrClick.dat cannot be read the list stays empty, and only registry programs are
            // shown.
            ParsingUsrClickFile(usrClickDataList);

            foreach (UsrClickData usrClickData in usrClickDataList)
            {
                RtUICtrlLib.ImageCheckBox imageCheckBox = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(imageCheckBox);
                imageCheckBox.CheckBoxText = usrClickData.FileName ;
                imageCheckBox.ImageIconSource = GetIcon(usrClickData.FileLocation);
                imageCheckBox.ImageIconPath = usrClickData.FileLocation;
                if (IsUsrDefProcess(System.IO.Path.GetFileName(usrClickData.FileLocation)) == true) imageCheckBox.IsChecked = true;

                if (grid.Children.Count == 3)
                {
                    lvListProgram.Items.Add(grid);
                    grid = new Grid();
                    InitAddProgramPool(ref grid);
                }

                PutIntoListviewGrid(ref grid, ref imageCheckBox);
            }
            // A trailing row is empty only when neither source produced an entry, and it is then
            // not added.
            if (grid.Children.Count != 0 ) lvListProgram.Items.Add(grid);
        }

        /// <summary>
        /// Styles a box and wires its click handler; every box on this page goes through here,
        /// including those added later from the file dialog.
        /// </summary>
        private void InitImageCheckBox( RtUICtrlLib.ImageCheckBox _imageCheckBox )
        {
            BrushConverter bc = new BrushConverter();
            _imageCheckBox.TextUnFocusColor = (System.Windows.Media.Brush)bc.ConvertFrom("#FFAAAAAA");
            _imageCheckBox.Width = 202;
            _imageCheckBox.Height = 50;
            _imageCheckBox.RecBackground = System.Windows.Media.Brushes.Black;
            _imageCheckBox.RecOpacity = 0.3;
            // The unchecked images use a relative URI and the checked ones a pack URI, but all
            // four name the same image file.
            _imageCheckBox.ImageUnCheckUnFocusSource = (ImageSource)new BitmapImage(new Uri("image/SP_UsrDefined_add_selected.png", UriKind.Relative));
            _imageCheckBox.ImageCheckUnFocusSource = (ImageSource)new BitmapImage(new Uri("pack://application:,,,/SelroNor;component/image/SP_UsrDefined_add_selected.png"));
            _imageCheckBox.ImageUnCheckFocusSource = (ImageSource)new BitmapImage(new Uri("image/SP_UsrDefined_add_selected.png", UriKind.Relative));
            _imageCheckBox.ImageCheckFocusSource = (ImageSource)new BitmapImage(new Uri("pack://application:,,,/SelroNor;component/image/SP_UsrDefined_add_selected.png"));

            // The handler captures this box, so each box acts on its own path. The user-defined
            // entry is added or removed by file name and location, while the network list gets
            // only the file name and the new checked state.
            _imageCheckBox.Click += delegate (object source , RoutedEventArgs e) {
                                            string fileLoc = _imageCheckBox.ImageIconPath;
                                            string fileName = System.IO.Path.GetFileName(fileLoc);
                                            
                                            if (_imageCheckBox.IsChecked == true)
                                            {
                                                listAllProcess.AddInstProgram2UsrDefList(fileName, fileLoc);
                                                listNetworkProcess.isUsrDefProcessExistNetworkList(fileName, true);
                                            }
                                            else
                                            {
                                                listAllProcess.DelInstProgramInUsrDefList(fileName, fileLoc);
                                                listNetworkProcess.isUsrDefProcessExistNetworkList(fileName, false);
                            }
            };

        }
        /// <summary>
        /// Six columns on a 635-pixel row: 0 and 5 size to content, 1 and 3 are 1-pixel separators,
        /// 2 and 4 are 205 pixels wide. PutIntoListviewGrid relies on this layout when it places
        /// boxes into columns 0, 2 and 4.
        /// </summary>
        private void InitAddProgramPool( ref Grid _grid)
        {
            _grid.Width = 635;
            _grid.Height = 52;

            for (int i = 0; i < 6; i++)
            {
                ColumnDefinition gridCol = new System.Windows.Controls.ColumnDefinition();
                if (i == 1 || i == 3)
                {
                    gridCol.Width = new System.Windows.GridLength(1, GridUnitType.Pixel);
                }
                else if (i == 2 || i == 4 )
                {
                    gridCol.Width = new System.Windows.GridLength(205, GridUnitType.Pixel);
                }
                else
                {
                    gridCol.Width = new System.Windows.GridLength(1, GridUnitType.Auto);
                }
                _grid.ColumnDefinitions.Add(gridCol);
            }
        }

        /// <summary>
        /// Returns the file's associated icon, or null if the file does not exist.
        /// </summary>
        public static ImageSource GetIcon(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }
            // The Icon is disposed when the block ends, after the bitmap source has been created
            // from its handle.
            using (System.Drawing.Icon i = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
            {
                return Imaging.CreateBitmapSourceFromHIcon(
                    i.Handle,
                    new Int32Rect(0, 0, i.Width, i.Height),
                    BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// ProcessRegistries sets only DisplayName, FilePath and icon; the other fields keep their
        /// defaults.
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
        /// Reads the current user's uninstall key, then the same path under the local machine, then
        /// the Wow6432Node key, all into one list. Each read has its own try, so a failure in one
        /// location still lets the others run, and a missing key is skipped by ProcessRegistries.
        /// Duplicates are dropped by DisplayName with the first one kept, so a current-user entry
        /// wins over a machine entry of the same name.
        /// </summary>
        public static List<InstalledProgram> Collect()
        {
            try
            {
                var installedPrograms = new List<InstalledProgram>();

                const string userUninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                const string machineUninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

                try
                {
                    // HKEY_CURRENT_USER - user installed
                    using (RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey(userUninstallKey))
                    {
                        ProcessRegistries(currentUserKey, installedPrograms);
                    }
                }
                catch
                {

                }

                try
                {
                    // HKEY_LOCAL_MACHINE
                    using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(userUninstallKey))
                    {
                        ProcessRegistries(localMachineKey, installedPrograms);
                    }

                }
                catch (Exception ex)
                {
                    // Only this location writes its error to the console; the other two discard
                    // theirs.
                    Console.WriteLine(ex);
                }

                try
                {
                    // HKEY_LOCAL_MACHINE - Wow6432Node
                    using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(machineUninstallKey))
                    {
                        ProcessRegistries(localMachineKey, installedPrograms);
                    }
                }
                catch
                {

                }

                return installedPrograms;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For each subkey, reads DisplayName and derives FilePath and icon, then keeps the program
        /// only if both name and path are non-empty and no earlier entry has the same name. Because
        /// the list is shared across calls, entries added before an exception stay in it. Any
        /// exception ends the loop and is rethrown carrying a prefix and the original message only.
        /// </summary>
        static void ProcessRegistries(RegistryKey registryKey, List<InstalledProgram> installedPrograms)
        {
            try
            {
                if (registryKey != null)
                {
                    // Loop each SubKey
                    foreach (var subkeyName in registryKey.GetSubKeyNames())
                    {
                        InstalledProgram program = new InstalledProgram();

                        using (RegistryKey subkey = registryKey.OpenSubKey(subkeyName))
                        {
                            // A missing DisplayName gives an empty name, which later drops the
                            // entry.
                            program.DisplayName = subkey.GetValue("DisplayName") != null ? subkey.GetValue("DisplayName").ToString() : string.Empty;
                            program.FilePath = GetFilePath(subkey, program.DisplayName);
                            program.icon = GetIconToBytes(subkey, program.DisplayName);
                        }
                        if (program.DisplayName != string.Empty && program.FilePath != string.Empty)
                        {
                            if (!ProgramExists(installedPrograms, program)) installedPrograms.Add(program);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ProcessRegistries: " + ex.Message);
            }
        }

        /// <summary>
        /// Duplicates are judged by exact, case-sensitive DisplayName alone, so two programs with
        /// the same display name keep only the first one seen.
        /// </summary>
        private static bool ProgramExists(IEnumerable<InstalledProgram> programs, InstalledProgram program)
        {
            return programs.Any(p => p.DisplayName == program.DisplayName);
        }

        /// <summary>
        /// Derives an executable path from DisplayIcon, or from InstallLocation when DisplayIcon is
        /// missing or empty, and returns an empty string when nothing usable exists on disk.
        /// Uninstaller paths and msiexec.exe are rejected, so ProcessRegistries drops those
        /// entries.
        /// </summary>
        private static string GetFilePath(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null ? subkey.GetValue("DisplayIcon").ToString() : string.Empty;

            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                // Removes every double quote, one per pass, so "C:\App\app.exe",0 becomes
                // C:\App\app.exe,0.
                for (; DisplayIcon.IndexOf('"') != -1; DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('"'), 1)) ;

                if (DisplayIcon.Contains(","))
                {
                    // Only the part before the first comma is tested as a path; if that file is
                    // missing, control falls through and the whole string, index included, is
                    // tested instead.
                    string[] cStr = DisplayIcon.Split(',');
                    if (System.IO.File.Exists(cStr[0]) == true)
                    {
                        StringBuilder appLocation = new StringBuilder(cStr[0]);
                        // Takes the 9 characters that end 4 before the end. For C:\X\Uninstall.exe
                        // the last 13 characters are "Uninstall.exe", so this yields "Uninstall"
                        // and the entry is skipped as an uninstaller. A shorter path is kept.
                        if (appLocation.Length >= 13 && String.Compare(appLocation.ToString().Substring(appLocation.ToString().Length - 13, 9), "Uninstall", true) == 0) return string.Empty;

                        return appLocation.ToString();
                    }
                }

                if (System.IO.File.Exists(DisplayIcon) == true)
                {
                    // Besides the uninstaller test, rejects a path whose last 11 characters are
                    // msiexec.exe in any case, such as C:\Windows\System32\msiexec.exe.
                    if ((DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0) ||
                        (DisplayIcon.Length >= 11 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 11, 11), "msiexec.exe", true) == 0)
                       )
                    {
                        return string.Empty;
                    }

                    // GetExtension keeps the original case and the comparison is exact, so a path
                    // ending in .EXE or .ICO matches neither branch and yields an empty string.
                    if (System.IO.Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return DisplayIcon;
                    }
                    else if (System.IO.Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        // An icon file maps to the executable of the same name beside it:
                        // C:\App\app.ico becomes C:\App\app.exe, which is returned only if it
                        // exists.
                        string strFileName = DisplayIcon.Remove(DisplayIcon.Length - 4, 4) + ".exe";
                        return System.IO.File.Exists(strFileName) == true ? strFileName : string.Empty;
                    }
                }
            }
            else {
                // Without DisplayIcon, the path is guessed as InstallLocation plus the display
                // name and .exe: InstallLocation C:\Tools with DisplayName Foo gives
                // C:\Tools\Foo.exe.
                string InstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : string.Empty;

                if (InstallLocation.Length == 0 ) { return string.Empty; }

                // Adds a trailing backslash so the file name is joined as its own path segment.
                if (String.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), @"\", false) != 0)
                {
                    InstallLocation = InstallLocation + @"\";
                }

                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    DisplayName = DisplayName + ".exe";
                    if (System.IO.File.Exists((InstallLocation + DisplayName)) == true)
                    {
                        return InstallLocation + DisplayName;
                    }
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Follows the same DisplayIcon and InstallLocation steps as GetFilePath but returns PNG
        /// bytes of the icon, or null where GetFilePath returns an empty string. It does not reject
        /// msiexec.exe, and it has one extra fallback below.
        /// </summary>
        private static byte[] GetIconToBytes(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null ? subkey.GetValue("DisplayIcon").ToString() : string.Empty;
            string InstallLocation = string.Empty;

            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                for (; DisplayIcon.IndexOf('"') != -1; DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('"'), 1)) ;

                if (DisplayIcon.Contains(","))
                {
                    String[] cStr = DisplayIcon.Split(',');
                    if (System.IO.File.Exists(cStr[0]) == true)
                    {
                        StringBuilder appLocation = new StringBuilder(cStr[0]);
                        if (appLocation.Length >= 13 && String.Compare(appLocation.ToString().Substring(appLocation.ToString().Length - 13, 9), "Uninstall", true) == 0) return null;
                        // An executable yields its associated icon, while an .ico file below is
                        // loaded directly as an Icon.
                        return ImageToByte(Icon.ExtractAssociatedIcon((appLocation.ToString())).ToBitmap());

                    }
                }

                if (System.IO.File.Exists(DisplayIcon) == true)
                {
                    if (DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0 ) return null;
                    
                    if (System.IO.Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return ImageToByte(Icon.ExtractAssociatedIcon((DisplayIcon)).ToBitmap());
                    }
                    else if (System.IO.Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        Icon bt = new Icon(DisplayIcon);
                        return ImageToByte(bt.ToBitmap());
                    }
                }
                
                // Reached when DisplayIcon names no existing file or has another extension. It
                // tries InstallLocation and DisplayIcon joined with no separator added, so it
                // resolves only if InstallLocation already ends in a backslash and DisplayIcon is
                // a relative name.
                InstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : string.Empty;
                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    if (System.IO.File.Exists((InstallLocation + DisplayIcon)) == true)
                    {
                        if (System.IO.Path.GetExtension(InstallLocation + DisplayIcon) == ".exe")
                        {
                            return ImageToByte(Icon.ExtractAssociatedIcon((InstallLocation + DisplayIcon)).ToBitmap());
                        }
                        else if (System.IO.Path.GetExtension(InstallLocation + DisplayIcon) == ".ico")
                        {
                            Icon bt = new Icon(InstallLocation + DisplayIcon);
                            return ImageToByte(bt.ToBitmap());
                        }
                    }
                }
            }
            else
            {
                InstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : string.Empty;

                // An empty InstallLocation is handled here, before Substring would be asked for
                // its last character.
                if ( InstallLocation.Length == 0 ) { return null; }

                if (String.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), @"\", false) != 0 )
                {
                    InstallLocation = InstallLocation + @"\" ;
                }

                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    DisplayName = DisplayName + ".exe";
                    if (System.IO.File.Exists((InstallLocation + DisplayName)) == true)
                    {
                        return ImageToByte(Icon.ExtractAssociatedIcon((InstallLocation + DisplayName)).ToBitmap());
                    }
                    return null;
                }              
            }
            return null;
        }
        /// <summary>
        /// Disposes the passed image through its using block, so callers must not use it
        /// afterwards, and returns its PNG encoding. ToArray still works on a closed MemoryStream,
        /// so closing before copying loses no data.
        /// </summary>
        private static byte[] ImageToByte(System.Drawing.Image img)
        {
            byte[] ba = new byte[0];
            using (img)
            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Close();
                ba = ms.ToArray();
            }
            return ba;
        }

        private void bnBack_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ta_Completed(object sender, EventArgs e)
        {
            string txt = this.Parent.ToString();
            // Hides this page when the event source completes.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lets the user pick one .exe, shows it as a new box and appends it to UsrClick.dat so
        /// later page builds list it again. The user-defined list is not consulted here, so the box
        /// starts unchecked even if the program is already in that list.
        /// </summary>
        private void bnAddProgram_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".exe";
            dlg.Filter = "EXE Files (*.exe)|*.exe";
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true )
            {
                string strProcessName = System.IO.Path.GetFileName(dlg.FileName);
                string strProcessLocation = dlg.FileName;

                UsrAddProgram usrAddProgram = new UsrAddProgram(strProcessName, strProcessLocation);

                // The new box goes into the last row, or into a fresh row when that one is full or
                // the list has no row yet.
                Grid grid = lvListProgram.Items.Count > 0 ? (Grid)lvListProgram.Items[lvListProgram.Items.Count-1] : null;

                RtUICtrlLib.ImageCheckBox imageCheckBox = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(imageCheckBox);
                imageCheckBox.CheckBoxText = strProcessName;
                imageCheckBox.ImageIconSource = GetIcon(strProcessLocation);
                imageCheckBox.ImageIconPath = strProcessLocation;

                if (grid == null || grid.Children.Count == 3 )
                {
                    grid = new Grid();
                    InitAddProgramPool(ref grid);
                }

                PutIntoListviewGrid(ref grid, ref imageCheckBox);

                // Only a row that was just created has exactly one child here; an existing last
                // row is already in lvListProgram and must not be added twice.
                if (grid.Children.Count == 1 ) lvListProgram.Items.Add(grid);

                // A relative file name resolves against the process's current directory, the same
                // place ParsingUsrClickFile reads from.
                Store2UsrClickFile(strProcessName , strProcessLocation , "UsrClick.dat");
            } 
        }

        /// <summary>
        /// Appends one name,location line, creating the file if it does not exist. The parser
        /// splits at the first comma, so a comma inside the name would move part of it into the
        /// location.
        /// </summary>
        private void Store2UsrClickFile(string strProcessName , string strProcessLocation , string strFileName)
        {

            using (StreamWriter w = File.AppendText(strFileName))
            {
                w.WriteLine(strProcessName + "," + strProcessLocation);
                w.Close();
            }
        }

        /// <summary>
        /// One UsrClick.dat line: the text before the first comma and the rest of the line.
        /// </summary>
        public struct UsrClickData
        {
            public string FileName;
            public string FileLocation;
        }

        /// <summary>
        /// Each line is split at its first comma into the name and the location, so a location
        /// may hold commas. A missing file is caught and logged, and the list stays empty.
        /// </summary>
        private void ParsingUsrClickFile(List<UsrClickData> _usrClickDataList)
        {
           
            try
            {
                using (StreamReader r = new StreamReader("UsrClick.dat"))
                {
                    string line;
                    // Declared outside the loop, so a line with no comma keeps the FileLocation of
                    // the previous line, and each line adds a copy of the struct as it stands
                    // then.
                    UsrClickData usrClickData = new UsrClickData();
                    while ((line = r.ReadLine()) != null)
                    {
                        String[] cStr = line.Split(new char[] { ',' }, 2);
                        int i ;
                        i = 0;
                        foreach( string s in cStr)
                        {
                            if (i == 0) usrClickData.FileName = s;
                            if (i == 1) usrClickData.FileLocation = s;
                            i++;
                        }
                        
                        _usrClickDataList.Add(usrClickData);
                    }
                    r.Close();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

    }
}
