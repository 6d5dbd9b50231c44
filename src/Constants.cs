/*
 * Collects fixed values used elsewhere in the program. They cover ping test settings, names and
 * extensions for error message and index files, and the file names of the application database
 * files. They also hold FTP locations for a database version file and a zipped database, and the
 * temp-folder paths where that download is placed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;



using System.Management;


using System.Security;
using System.Security.Cryptography;

using System.IO.Compression;


namespace Dragon
{
    internal static class Constants
    {
        public const ushort MAX_PATH = 260;
        public const Int32 S_OK = 0;
        public const string PingData = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
        public const string PingServer = "www.google.com";
        public const ushort unPingThreshold = 30;
        public const string ErrMsgIndexExtension = ".Dindex";
        /// <summary>
        /// Written as a description, a bar, then the pattern, which is the form a file dialog
        /// Filter property expects.
        /// </summary>
        public const string ErrMsgIndexFilterDesc = "Dragon Message Files (*.Dindex)|*.Dindex";
        public const string ErrMsgWarnningFile = "_warnning";
        public const string ErrMsgNormalFile = "_normal";
        public const string ErrMsgExtension = ".msg";

        public const string InitLogErrFolder = @"C:\Program Files (x86)\Realtek\Dragon\ErrMsg";
        public const string ErrMsg_NoPingLost = "There is no drop packet and exceed threshold round trip in this testing.";
        public const string ErrMsg_DropAllPacket = "All packet was drop in this testing";
        
        public const string AdvAlarmFileName = "AdvAlarm.bin";
        public const string IconFolder = @"\noci\";
        

        #region -- Application DB file & Folder name --
        public const string GameDat = "Dragon.dat";
        public const string BrowserDat = "Internet.dat";
        public const string StreamDat = "Entertainment.dat";
        public const string ExceptFileName = "except.dat";
        public const string UserDefineFileName = "UsrDef.dat";
        public const string UserSelectFileName = "UsrSel.DAT";
        public const string InfoDat = "info.dat";
        #endregion


        #region -- FTP ---
        public const string FtpUser = "ftpuser";
        public const string FtpPW = "<FTP_PASSWORD>";
        public const string FtpDBVersion = @"ftp://ftp.dbupdate.example/DragonDB/DBVersion.dat";

        public const string FtpDBPath = @"ftp://ftp.dbupdate.example/DragonDB/DragonDB.zip";
        /// <summary>
        /// Computed once, when the class is first used. The name is joined to Path.GetTempPath() by
        /// plain string concatenation, which works because that method returns the folder with a
        /// trailing separator. Given only one argument, Path.Combine returns that joined string
        /// unchanged.
        /// </summary>
        public static readonly string DBdownloadedPath = Path.Combine(Path.GetTempPath() + "DragonDB");
        public static readonly string DBdownloadedFile = Path.Combine(Path.GetTempPath() + "DragonDB.zip").ToString();
        #endregion

        


    }


}
