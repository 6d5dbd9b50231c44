/*
 * Shows the program and database versions read from info.dat, lets the user pick a UI language,
 * and updates the database files on request. Both versions come from the first two lines of
 * info.dat and are cached in fields. The update button fetches the remote version line over FTP
 * with TLS. Only when that line differs from the cached one does it download a zip, extract it
 * into the temp folder, and replace the three .dat files in the working directory with the
 * extracted files. It then cleans up and rewrites the version in info.dat. Each helper reports
 * failure through its bool result, except UnZip when the zip is absent.
 */
using RtUICtrlLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : UserControl
    {
        /// <summary>
        /// Database version from the second line of info.dat; null until read, and overwritten
        /// after a successful update so later comparisons use the new value.
        /// </summary>
        private string DBVersion;
        /// <summary>
        /// Program version from the first line of info.dat, shown in txtVersion.
        /// </summary>
        private string DragonVersion;

        public AboutPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it writes into txtVersion and txtDBVersion.
            GetDragonVersion();

            // Picks the language entry whose native name matches the saved default culture,
            // compared case-insensitively; with no match the box text stays unchanged.
            for (int i = 0; i < CulturesHelper.SupportedCultures.Count; i++)
            {
                if (string.Compare(Dragon.Properties.Settings.Default.DefaultCulture.NativeName, 
                        CulturesHelper.SupportedCultures[i].NativeName, true) == 0)
                {
                    cbBoxLanguage.Text = CulturesHelper.SupportedCultures[i].DisplayLanName;
                    break;
                }
            }

        }

        private bool GetDragonVersion()
        {
            bool fRet = false;

            if (string.IsNullOrEmpty(DragonVersion) || string.IsNullOrEmpty(DBVersion))
            {
                try
                {
                    using (StreamReader sr = new StreamReader("info.dat"))
                    {
                        fRet = true;
                        String strLine;
                        int Index = 0;

                        // Read and display lines from the file until the end of the file is reached.
                        while ((strLine = sr.ReadLine()) != null)
                        {
                            switch(Index)
                            {
                                // SelroNor.exe
                                case 0:
                                    DragonVersion = strLine;
                                    txtVersion.Text = DragonVersion;
                                    break;

                                // DragonDB version
                                case 1:                                
                                    DBVersion = strLine;
                                    txtDBVersion.Text = DBVersion;
                                    break;
                            }

                            Index++;
                        }

                        sr.Close();
                    }
                }
                catch (Exception e)
                {
                    // A missing or unreadable file is reported only through the false result; a
                    // field read before the failure keeps its value.
                    fRet = false;
                }
            }
            else
            {
                fRet = true;
            }
            
            return fRet;
        }

        /// <summary>
        /// Downloads DBVersion.dat from the configured update server and returns its first line
        /// through _DBversion; the other lines are read and discarded. On failure the error goes to
        /// the console, the out value is empty and the result is false. An empty remote file gives
        /// true with an empty version.
        /// </summary>
        private bool CheckDBversion(out string _DBversion)
        {
            bool fRet = false;
            string ftpVersion = "";

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + Dragon.Properties.Settings.Default.DBUpdateServer + "/DragonDB/DBVersion.dat");
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential("FTP_USER", "FTP_PASSWORD");
                // The log-in and the files go over TLS, checked against the server's certificate.
                request.EnableSsl = true;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    String strLine;
                    int Index = 0;

                    // Read and display lines from the file until the end of the file is reached.
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        switch (Index)
                        {
                            case 0:
                                ftpVersion = strLine;
                                break;
                            case 1:
                            default:
                                break;
                        }
                        Index++;
                    }
                    sr.Close();
                    response.Close();
                }
                // Reached only after the whole file has been read; any exception skips it.
                fRet = true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                fRet = false;
            }

            _DBversion = ftpVersion;
            return fRet;
        }

        /// <summary>
        /// Streams DragonDB.zip from the same server into Constants.DBdownloadedFile, creating or
        /// truncating that file, and returns false after logging to the console if anything throws.
        /// </summary>
        private bool DownloadDatabase()
        {
            bool ret = false;

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + Dragon.Properties.Settings.Default.DBUpdateServer + "/DragonDB/DragonDB.zip");
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential("FTP_USER", "FTP_PASSWORD");
                request.EnableSsl = true;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                using (FileStream fs = new FileStream(Constants.DBdownloadedFile, FileMode.Create))
                {
                    byte[] buffer = new byte[2048];
                    // Read may return fewer bytes than the buffer holds, so only ReadCount bytes
                    // are written each pass; a count of 0 marks the end of the stream.
                    int ReadCount = responseStream.Read(buffer, 0, buffer.Length);
                    while (ReadCount > 0)
                    {
                        fs.Write(buffer, 0, ReadCount);
                        ReadCount = responseStream.Read(buffer, 0, buffer.Length);
                    }

                    fs.Close();
                    responseStream.Close();
                    response.Close();
                }

                ret = true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Extracts zipFile into folderPath, creating the folder first if needed. A missing zip
        /// throws FileNotFoundException to the caller instead of returning false. An IOException,
        /// such as a file already present at a target path, or a damaged archive is shown to the
        /// user and returns false; other exceptions propagate.
        /// </summary>
        private bool UnZip(string zipFile, string folderPath)
        {
            bool ret = false;

            if (!File.Exists(zipFile))
            {
                throw new FileNotFoundException();
            }

            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }

            try
            {
                ZipFile.ExtractToDirectory(zipFile, folderPath);

                ret = true;
            }
            catch (System.IO.IOException e)
            {
                System.Console.WriteLine(e.Message);
                MessageBox.Show("File was exist, please update database again.");
                // The folder left from an earlier extraction is removed, so the next try can extract.
                string zipFileRemoveEx = zipFile.Remove(zipFile.Length - 4);
                if (System.IO.Directory.Exists(zipFileRemoveEx))
                {
                    System.IO.Directory.Delete(zipFileRemoveEx, true);
                }
                ret = false;
            }
            catch (InvalidDataException e)
            {
                // A damaged archive: nothing is replaced.
                System.Console.WriteLine(e.Message);
                MessageBox.Show(Dragon.Properties.Resources.strLocDownloadDBfail);
                ret = false;
            }


            return ret;
        }

        /// <summary>
        /// Switches the UI culture when the user picks another language. Nothing changes while
        /// Resources.Culture is null or already equals the selected item, so reselecting the
        /// current language does not call ChangeCulture again.
        /// </summary>
        private void cbBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CultureInfoEx culture = cbBoxLanguage.SelectedItem as CultureInfoEx;

            // check if we were invoked due to a change of the UI
            // (CurrenUICulture set to selected UI in CulturesHelper.cs
            if ((Dragon.Properties.Resources.Culture != null) && !Dragon.Properties.Resources.Culture.Equals(culture))
            {
                CulturesHelper.ChangeCulture(culture);
            }
        }

        /// <summary>
        /// Runs the whole update: fetch the remote version, download, extract to the temp folder,
        /// check for the extracted folder, delete the old .dat files, copy the new files in, remove
        /// the temporary zip and folder, then record the new version. Only an equal string counts
        /// as up to date, using a culture-sensitive, case-sensitive comparison; any other remote
        /// value, higher or lower, triggers the download.
        /// </summary>
        private void bnChkUpdate_Click(object sender, RoutedEventArgs e)
        {
            string strDBversion = "";

            if (CheckDBversion(out strDBversion) == true)
            {
                if (string.Compare(strDBversion, DBVersion) == 0)
                {
                    MessageBox.Show(Dragon.Properties.Resources.strLocUP2Date);
                }
                else
                {
                    // The zip is extracted into the system temp folder, and the later steps expect
                    // the DragonDB folder at Constants.DBdownloadedPath.
                    if (DownloadDatabase() == true)
                    {
                        // UnZip file
                        if (UnZip(Constants.DBdownloadedFile, System.IO.Path.GetTempPath()) == false)
                        {
                            // UnZip has already shown its message, so this returns silently and
                            // the downloaded zip stays on disk.
                            return;
                        }

                        // An archive without the DragonDB folder replaces nothing.
                        if (!System.IO.Directory.Exists(Constants.DBdownloadedPath))
                        {
                            MessageBox.Show(Dragon.Properties.Resources.strLocDownloadDBfail);
                            return;
                        }

                        // The three old data files are deleted before copying; if a deletion
                        // throws an IOException the update stops there, and info.dat and the
                        // cached version stay unchanged.
                        if (File.Exists("Dragon.dat"))
                        {
                            try
                            {
                                File.Delete("Dragon.dat");
                            }
                            catch (System.IO.IOException deletefileEx1)
                            {
                                System.Console.WriteLine(deletefileEx1.Message);
                                return;
                            }
                        }

                        if (File.Exists("Entertainment.dat"))
                        {
                            try
                            {
                                File.Delete("Entertainment.dat");
                            }
                            catch (System.IO.IOException deletefileEx2)
                            {
                                System.Console.WriteLine(deletefileEx2.Message);
                                return;
                            }
                        }

                        if (File.Exists("Internet.dat"))
                        {
                            try
                            {
                                File.Delete("Internet.dat");
                            }
                            catch (System.IO.IOException deletefileEx3)
                            {
                                System.Console.WriteLine(deletefileEx3.Message);
                                return;
                            }
                        }

                        if (System.IO.Directory.Exists(Constants.DBdownloadedPath))
                        {
                            //Copy file into folder
                            foreach (string newPath in System.IO.Directory.GetFiles(Constants.DBdownloadedPath))
                            {
                                String fileName = System.IO.Path.GetFileName(newPath);
                                // Each file lands in the working directory under its own name,
                                // overwriting any file already there; subfolders of the extracted
                                // folder are not copied.
                                String dest = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), fileName);

                                System.IO.File.Copy(newPath, dest, true);
                            }

                        }
                        else
                        {
                            System.Console.WriteLine("Source path does not exist!");
                        }
                            
                        // delete folder
                        if (System.IO.Directory.Exists(Constants.DBdownloadedPath))
                        {
                            try
                            {
                                // Cleanup failures are only logged, since the new files are
                                // already in place.
                                System.IO.Directory.Delete(Constants.DBdownloadedPath, true);
                            }
                            catch (System.IO.IOException deletefileEx4)
                            {
                                System.Console.WriteLine(deletefileEx4.Message);
                            }
                        }

                        //delete file
                        if (File.Exists(Constants.DBdownloadedFile))
                        {
                            try
                            {
                                File.Delete(Constants.DBdownloadedFile);
                            }
                            catch (System.IO.IOException deletefileEx5)
                            {
                                System.Console.WriteLine(deletefileEx5.Message);
                            }
                        }

                        // Replace changes every occurrence of the old version text; for example,
                        // lines "2.1.0" and "15" with remote version "16" become "2.1.0" and "16".
                        string text = System.IO.File.ReadAllText("info.dat");
                        // With no database version line yet, the new one is added as the second line.
                        text = string.IsNullOrEmpty(DBVersion) ? text.TrimEnd() + Environment.NewLine + strDBversion : text.Replace(DBVersion, strDBversion);
                        System.IO.File.WriteAllText("info.dat", text);

                        // Updating the cache means a second click compares against the new version
                        // and reports up to date.
                        DBVersion = strDBversion;
                        MessageBox.Show(Dragon.Properties.Resources.strLocDownloadDBsuccess);

                        txtDBVersion.Text = DBVersion;
                    }
                    else
                    {
                        MessageBox.Show(Dragon.Properties.Resources.strLocDownloadDBfail);
                    }
                }
            }
            else
            {
                // Reached when the remote version could not be fetched; no local file is touched.
                MessageBox.Show(Dragon.Properties.Resources.strLocChkFTPfail);
            }
        }
    }
}
