/*
 * Sorts process names into mode types using name lists read at construction from data files in the
 * working directory. There are three built-in category lists, a list of user-defined programs with
 * locations, and a list of per-process modes the user picked. CheckModeType compares a name
 * case-insensitively against every list and settles the result by a fixed priority.
 * Add2UsrGameList and Reset2Default edit the picked-mode list, and Save2UsrGameFile writes it to
 * UsrSel.DAT. The add and delete methods edit the user-defined list, which Save2UsrDefDataBase
 * writes to UsrDef.dat. Edits stay in memory until the matching save method is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Dragon
{
    public class ListAllProcess
    {
        /// <summary>
        /// Filled from the second comma-separated field of each Dragon.dat line.
        /// </summary>
        private List<string> GameProcessList = new List<string>();
        private List<string> BrowserProcessList = new List<string>();
        private List<string> StreamProcessList = new List<string>();
        /// <summary>
        /// Names are kept unique, ignoring case, when added through AddUsrDefProcessList. Entries
        /// loaded from UsrDef.dat are added as they are read, without that check.
        /// </summary>
        private List<UsrDefList> UsrDefProcessList = new List<UsrDefList>();
        /// <summary>
        /// Per-process modes the user picked, compared by name ignoring case.
        /// </summary>
        private List<UsrSelGroup> UsrSelGroupList = new List<UsrSelGroup>();
        private List<string> ExceptProcessList = new List<string>();
        private object thisLock = new object();
        private ModeType _nMode = ModeType.GAME_TYPE;

        /// <summary>
        /// The built-in lists load first. A missing built-in file shows an error box, but
        /// construction goes on with that list empty. The two user files fail silently, since the
        /// save methods delete them whenever their lists are empty.
        /// </summary>
        public ListAllProcess()
        {
            this.InitGameList();
            this.InitBrowserList();
            this.InitStreamList();
            this.InitUsrGameProcess();
            this.InitUsrDefProcess();
        }

        ~ListAllProcess()
        {
            GC.Collect();
        }

        public int GetUsrDefListCount()
        {
            return UsrDefProcessList.Count;
        }

        /// <summary>
        /// Built-in types are rejected at once, so only user-picked modes reach the list. For an
        /// existing name (ignoring case), one of the three user types replaces the entry and
        /// UNKNOW_TYPE removes it. Any other type, such as USERDEF_TYPE, leaves the entry
        /// unchanged. A new name is added only for the three user types, so passing UNKNOW_TYPE for
        /// an unlisted name changes nothing.
        /// </summary>
        public void Add2UsrGameList(ProcessItem processItem)
        {
            if ((processItem.modeType == ModeType.GAME_TYPE) ||
                (processItem.modeType == ModeType.BROWSER_TYPE) ||
                (processItem.modeType == ModeType.STREAM_TYPE)) {
                return;
            }

            Boolean _isExist = false;

            // UsrSelGroup is a struct, so this value is copied into the list rather than shared.
            UsrSelGroup tmpUsrSel = new UsrSelGroup();
            tmpUsrSel.ProcessName = processItem.GetProcessName();
            tmpUsrSel.modeType    = processItem.modeType;

            for (int i = 0; i < UsrSelGroupList.Count; i++) {
                if (String.Compare(tmpUsrSel.ProcessName, UsrSelGroupList[i].ProcessName, true) == 0) {
                    _isExist = true;
                    switch (tmpUsrSel.modeType) {
                        case ModeType.USRGAME_TYPE:
                        case ModeType.USRSTREAM_TYPE:
                        case ModeType.USRBROWSER_TYPE:
                            // A struct element cannot be edited in place through the list indexer,
                            // so the whole entry is replaced.
                            UsrSelGroupList[i] = tmpUsrSel;
                            break;
                        case ModeType.UNKNOW_TYPE:
                            UsrSelGroupList.RemoveAt(i);
                            break;
                        default:
                            break;
                    }
                }
            }
            if (_isExist == false) {
                switch (tmpUsrSel.modeType) {
                    case ModeType.USRGAME_TYPE:
                    case ModeType.USRSTREAM_TYPE:
                    case ModeType.USRBROWSER_TYPE:
                        UsrSelGroupList.Add(tmpUsrSel);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clears memory only. UsrSel.DAT is removed later by Save2UsrGameFile, which deletes the
        /// file when the list is empty.
        /// </summary>
        public void Reset2Default()
        {
            if (UsrSelGroupList.Count != 0)
                UsrSelGroupList.Clear();
        }

        /// <summary>
        /// Returns the first match, ignoring case, and writes its mode to modeType. When no name
        /// matches, modeType keeps the value passed in.
        /// </summary>
        private Boolean isExistUsrSelGroupList(string ProcessName, ref ModeType modeType)
        {
            Boolean _isExist = false;

            foreach (UsrSelGroup m in UsrSelGroupList) {
                if (String.Compare(ProcessName, m.ProcessName, true) == 0) {
                    _isExist = true;
                    modeType = m.modeType;
                    break;
                }
            }
            return _isExist;
        }

        /// <summary>
        /// Checks every list, then decides in priority order: user-defined, game, browser, stream,
        /// user-picked mode, else UNKNOW_TYPE. For example, a name in both Dragon.dat and
        /// UsrSel.DAT yields GAME_TYPE, and the picked mode is ignored. Each branch assigns a
        /// value, so ERR_TYPE is never returned.
        /// </summary>
        public ModeType CheckModeType(string _processName, Boolean _isRecheck = false)
        {
            ModeType _nRtnType = ModeType.ERR_TYPE;
            ModeType _nRtnUserType = ModeType.ERR_TYPE;

            Boolean _isGameExist = GameProcessList.Exists(delegate (string x)
            {
                if (String.Compare(x, _processName, true) == 0)
                    return true;
                else
                    return false;
            }
            );

            Boolean _isBrowserExist = BrowserProcessList.Exists(delegate (string x)
            {
                if (String.Compare(x, _processName, true) == 0)
                    return true;
                else
                    return false;
            }
            );

            Boolean _isStreamExist = StreamProcessList.Exists(delegate (string x)
            {
                if (String.Compare(x, _processName, true) == 0)
                    return true;
                else
                    return false;
            }
            );

            Boolean _isDefExist = UsrDefProcessList.Exists(delegate (UsrDefList x)
            {
                if (String.Compare(x.ProcessName, _processName, true) == 0)
                    return true;
                else
                    return false;
            }
            );

            Boolean _isUsrSelfExist = isExistUsrSelGroupList(_processName, ref _nRtnUserType);

            // A recheck ignores the user-defined list, so the category beneath it is reported
            // instead of USERDEF_TYPE.
            if (_isRecheck == true)
                _isDefExist = false; 

            if (_isDefExist == true) {
                _nRtnType = ModeType.USERDEF_TYPE;
            } else if (_isGameExist == true) {
                _nRtnType = ModeType.GAME_TYPE;
            } else if (_isBrowserExist == true) {
                _nRtnType = ModeType.BROWSER_TYPE;
            } else if (_isStreamExist == true) {
                _nRtnType = ModeType.STREAM_TYPE;
            } else if (_isUsrSelfExist == true) {
                _nRtnType = _nRtnUserType;
            } else {
                _nRtnType = ModeType.UNKNOW_TYPE;
            }

            return _nRtnType;
        }

        /// <summary>
        /// Silently ignores a name already present, comparing without case.
        /// </summary>
        private void AddUsrDefProcessList(UsrDefList _tmpUsrDef)
        {
            Boolean _isExist = UsrDefProcessList.Exists(delegate (UsrDefList x)
            {
                if (String.Compare(x.ProcessName, _tmpUsrDef.ProcessName, true) == 0)
                    return true;
                else
                    return false;
            }
            );
            if (_isExist == false)
                UsrDefProcessList.Add(_tmpUsrDef);
        }

        /// <summary>
        /// Does nothing if either argument is null or empty. The location is stored but plays no
        /// part in the duplicate check.
        /// </summary>
        public void AddInstProgram2UsrDefList(string _FileName, string _FileLocation)
        {
            if (String.IsNullOrEmpty(_FileName) || String.IsNullOrEmpty(_FileLocation))
                return;

            UsrDefList _tmpUsrDef = new UsrDefList();
            _tmpUsrDef.ProcessName = _FileName;
            _tmpUsrDef.Location = _FileLocation;

            AddUsrDefProcessList(_tmpUsrDef);
        }

        /// <summary>
        /// Removal matches the name exactly, with case, unlike the case-insensitive add. The
        /// location only has to be non-empty and is not compared.
        /// </summary>
        public void DelInstProgramInUsrDefList(string _FileName, string _FileLocation)
        {
            if (String.IsNullOrEmpty(_FileName) || String.IsNullOrEmpty(_FileLocation))
                return;

            try {
                // SingleOrDefault throws when more than one entry has this name, which loading
                // UsrDef.dat can produce. The catch then removes the matching entries one at a
                // time until none are left.
                UsrDefList _tmpUsrDef = UsrDefProcessList.SingleOrDefault(r => r.ProcessName == _FileName);
                UsrDefProcessList.Remove(_tmpUsrDef);
            } catch (System.Exception) {
                while (UsrDefProcessList.Exists(itemToRemove => itemToRemove.ProcessName == _FileName)) {
	                UsrDefProcessList.Remove(UsrDefProcessList.Find(itemToRemove => itemToRemove.ProcessName == _FileName));
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, so changes a caller makes show up here and in the next
        /// save.
        /// </summary>
        public List<UsrDefList> GetUsrDefList()
        {
            return UsrDefProcessList;
        }

        /// <summary>
        /// An empty list deletes the file instead of writing an empty one. The method returns false
        /// if the delete throws an IOException or the write throws anything. Each mode is written
        /// as its numeric enum value, which InitUsrGameProcess casts back.
        /// </summary>
        public Boolean Save2UsrGameFile()
        {
            Boolean _isRtnOK = true;

            if (UsrSelGroupList.Count == 0) {
                if (File.Exists("UsrSel.DAT")) {
                    try {
                        File.Delete("UsrSel.DAT");
                    } catch (IOException exp) {
                        Console.WriteLine(exp.Message);
                        _isRtnOK = false;
                    }
                }
            } else {
                try {
                    using (StreamWriter sw = File.CreateText("UsrSel.DAT")) {
                        foreach (UsrSelGroup m in UsrSelGroupList) {
                            sw.WriteLine(m.ProcessName + "," + System.Convert.ToInt16(m.modeType));
                        }
                        sw.Close();
                    }
                } catch (System.Exception) {
                    _isRtnOK = false;
                }
            }
            return _isRtnOK;
        }

        /// <summary>
        /// Uses the same delete-when-empty rule as Save2UsrGameFile, but a delete failure is only
        /// logged and write exceptions are not caught here.
        /// </summary>
        public void Save2UsrDefDataBase()
        {
            if (UsrDefProcessList.Count == 0) {
                if (File.Exists("UsrDef.dat")) {
                    try {
                        File.Delete("UsrDef.dat");
                    } catch (IOException exp) {
                        Console.WriteLine(exp.Message);
                    }
                }
            } else {
                using (StreamWriter sw = System.IO.File.CreateText("UsrDef.dat")) {
                    foreach (UsrDefList m in UsrDefProcessList) {
                        sw.WriteLine(m.ProcessName + "," + m.Location);
                    }
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Only field index 1 of each line is kept. A line such as "Title,game.exe" adds
        /// "game.exe", and a line without a comma adds nothing. On any exception an error box is
        /// shown and false is returned, and entries already read stay in the list.
        /// </summary>
        private bool InitGameList()
        {
            try {
                using (StreamReader sr = new StreamReader("Dragon.dat")) {
                    String line;
                    while ((line = sr.ReadLine()) != null) {
                        string[] words = line.Split(',');
                        int _i = 0;
                        foreach (string word in words) {
                            if (_i == 1) {
                                GameProcessList.Add(word);
                            }
                            _i++;
                        }
                    }
                    sr.Close();
                    return true;
                }
            } catch (Exception e) {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Each whole line becomes one entry, without splitting on commas.
        /// </summary>
        private bool InitExceptList()
        {
            try {
                using (StreamReader sr = new StreamReader("except.dat")) {
                    String line;
                    while ((line = sr.ReadLine()) != null) {
                        ExceptProcessList.Add(line);
                    }
                    sr.Close();
                    return true;
                }
            } catch (Exception e) {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool InitBrowserList()
        {
            try {
                // Reads Internet.dat by the same second-field rule as Dragon.dat.
                using (StreamReader sr = new StreamReader("Internet.dat")) {
                    String line;
                    while ((line = sr.ReadLine()) != null) {
                        string[] words = line.Split(',');
                        int _i = 0;
                        foreach (string word in words) {
                            if (_i == 1) {
                                BrowserProcessList.Add(word);
                            }
                            _i++;
                        }
                    }
                    sr.Close();
                    return true;
                }
            } catch (Exception e) {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool InitStreamList()
        {
            try {
                // Reads Entertainment.dat by the same second-field rule as Dragon.dat.
                using (StreamReader sr = new StreamReader("Entertainment.dat")) {
                    String line;
                    while ((line = sr.ReadLine()) != null) {
                        string[] words = line.Split(',');
                        int _i = 0;
                        foreach (string word in words) {
                            if (_i == 1) {
                                StreamProcessList.Add(word);
                            }
                            _i++;
                        }
                    }
                    sr.Close();
                    return true;
                }
            } catch (Exception e) {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Field 0 is the process name and field 1 the numeric mode, and further fields are
        /// ignored. A non-numeric mode makes Convert throw. The method then returns false with no
        /// message, keeping the lines already added.
        /// </summary>
        private Boolean InitUsrGameProcess() {
            try {
                using (StreamReader sr = new StreamReader("UsrSel.DAT")) {
                    String line;
                    int _i;
                    while ((line = sr.ReadLine()) != null) {
                        string[] words = line.Split(',');
                        _i = 0;

                        UsrSelGroup tmpUsrSel;
                        // A struct local must be fully assigned before it is added. These defaults
                        // also cover a line with only a name, which is added as UNKNOW_TYPE.
                        tmpUsrSel.modeType    = ModeType.UNKNOW_TYPE;
                        tmpUsrSel.ProcessName = "";

                        foreach (string word in words) {
                            switch (_i) {
	                            case 0:
                                    tmpUsrSel.ProcessName = word;
                                    break;
	                            case 1:
                                    tmpUsrSel.modeType    = (ModeType)Convert.ToInt16(word);
		                            break;
                            }
                            _i++;
                        }
                        UsrSelGroupList.Add(tmpUsrSel);
                    }
                    sr.Close();
                    return true;
                }
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Field 0 is the name and field 1 the location. A location that contains a comma is cut at
        /// it, because later fields are dropped. Lines are added without the duplicate check used
        /// by AddUsrDefProcessList.
        /// </summary>
        private bool InitUsrDefProcess()
        {
            try {
                using (StreamReader sr = new StreamReader("UsrDef.dat")) {
                    String line;
                    UsrDefList _tmpDef = new UsrDefList();
                    
                    while ((line = sr.ReadLine()) != null) {
                        string[] words = line.Split(',');
                        int _i = 0;
                        foreach (string word in words) {
                            if (_i == 0) {
                                _tmpDef.ProcessName = word;
                            }
                            if (_i == 1) {
                                _tmpDef.Location = word;
                            }
                            _i++;
                        }
                        UsrDefProcessList.Add(_tmpDef);
                    }
                    sr.Close();
                    return true;
                }
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Value type, so copies are made when it is read from or stored into UsrSelGroupList.
        /// </summary>
        public struct UsrSelGroup
        {
            public string    ProcessName;
            public ModeType  modeType;
        }
    }
}
