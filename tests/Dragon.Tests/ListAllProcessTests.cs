/*
 * Checks how ListAllProcess sorts process names into ModeType groups and how it saves and reloads
 * the user's lists. The constructor copies the three shipped .dat files into a fresh temporary
 * folder and makes that folder the working directory, so every ListAllProcess built in a test
 * reads and writes there. Dispose then restores the old directory and deletes the folder. Each
 * persistence test writes with one instance and reads back with a new one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Dragon;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// ListAllProcess reads and writes its files in the working directory, so each test runs in a
    /// new folder holding the lists that ship with the program.
    /// </summary>
    public class ListAllProcessTests : IDisposable
    {
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random folder name gives each test instance its own folder, so files saved by one test
        /// are not seen by the next.
        /// </summary>
        private readonly string workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ListAllProcessTests()
        {
            Directory.CreateDirectory(workDirectory);
            foreach (string name in new[] { "Dragon.dat", "Internet.dat", "Entertainment.dat" })
            {
                // The lists come from the test output folder, and File.Copy throws if one is
                // missing there, which fails the test before its body runs.
                File.Copy(Path.Combine(AppContext.BaseDirectory, name), Path.Combine(workDirectory, name));
            }
            Directory.SetCurrentDirectory(workDirectory);
            // Shown is static and outlives each test instance, so it is emptied here to make the
            // count asserts see only this test's boxes.
            MessageBox.Shown.Clear();
        }

        public void Dispose()
        {
            // Moving the process out of the folder first lets the recursive delete remove it
            // together with every file the test saved.
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(workDirectory, true);
        }

        [Fact]
        public void TheShippedListsClassifyProcessesWithoutAnErrorBox()
        {
            ListAllProcess listAllProcess = new ListAllProcess();

            Assert.Empty(MessageBox.Shown);
            Assert.Equal(ModeType.GAME_TYPE, listAllProcess.CheckModeType("cs2.exe"));
            // Upper-case input still matches, so the lookup ignores case.
            Assert.Equal(ModeType.BROWSER_TYPE, listAllProcess.CheckModeType("CHROME.EXE"));
            // The name ListNetworkProcess gives the foreground Edge window.
            Assert.Equal(ModeType.BROWSER_TYPE, listAllProcess.CheckModeType("MicrosoftEdgeCP.exe"));
            Assert.Equal(ModeType.STREAM_TYPE, listAllProcess.CheckModeType("vlc.exe"));
            Assert.Equal(ModeType.UNKNOW_TYPE, listAllProcess.CheckModeType("notepad.exe"));
        }

        [Fact]
        public void AMissingShippedListShowsAnErrorBox()
        {
            // Removing one of the three lists before construction gives exactly one box, and the
            // names that list held then fall through to UNKNOW_TYPE.
            File.Delete("Internet.dat");

            ListAllProcess listAllProcess = new ListAllProcess();

            Assert.Single(MessageBox.Shown);
            Assert.Equal(ModeType.UNKNOW_TYPE, listAllProcess.CheckModeType("chrome.exe"));
        }

        [Fact]
        public void UserDefinedProgramsAreReadBackOnePerLine()
        {
            ListAllProcess listAllProcess = new ListAllProcess();
            listAllProcess.AddInstProgram2UsrDefList("tool.exe", @"C:\Tools\tool.exe");
            listAllProcess.AddInstProgram2UsrDefList("chrome.exe", @"C:\Chrome\chrome.exe");
            listAllProcess.Save2UsrDefDataBase();

            ListAllProcess reloaded = new ListAllProcess();

            // The order of the AddInstProgram2UsrDefList calls survives the save and reload.
            Assert.Equal(new[] { "tool.exe", "chrome.exe" }, reloaded.GetUsrDefList().Select(p => p.ProcessName));
            // chrome.exe is also in Internet.dat, yet a plain check returns the user-defined group
            // first.
            Assert.Equal(ModeType.USERDEF_TYPE, reloaded.CheckModeType("chrome.exe"));
            // A recheck skips the user-defined list.
            Assert.Equal(ModeType.BROWSER_TYPE, reloaded.CheckModeType("chrome.exe", true));
        }

        [Fact]
        public void AGroupTheUserChoseIsKeptUntilItIsTakenAway()
        {
            ListAllProcess listAllProcess = new ListAllProcess();
            listAllProcess.Add2UsrGameList(new ProcessItem("tool.exe", ModeType.USRSTREAM_TYPE));
            // A process in a shipped list keeps that list's group.
            listAllProcess.Add2UsrGameList(new ProcessItem("cs2.exe", ModeType.GAME_TYPE));
            listAllProcess.Save2UsrGameFile();

            ListAllProcess reloaded = new ListAllProcess();
            Assert.Equal(ModeType.USRSTREAM_TYPE, reloaded.CheckModeType("tool.exe"));

            // UNKNOW_TYPE takes the choice away, and the upper-case name still matches tool.exe.
            reloaded.Add2UsrGameList(new ProcessItem("TOOL.EXE", ModeType.UNKNOW_TYPE));
            reloaded.Save2UsrGameFile();

            // With no choice left, saving leaves no UsrSel.DAT, and a fresh instance falls back to
            // the shipped lists.
            Assert.False(File.Exists("UsrSel.DAT"));
            Assert.Equal(ModeType.UNKNOW_TYPE, new ListAllProcess().CheckModeType("tool.exe"));
        }
    }
}
