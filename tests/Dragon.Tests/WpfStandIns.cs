// Test-only replacements for the two WPF types that ListAllProcess names, so that it compiles
// and runs here without WPF. MessageBox records the texts it is asked to show.
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        Error
    }

    public enum MessageBoxResult
    {
        None
    }

    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Shown.Add(text);
            return MessageBoxResult.None;
        }
    }
}

namespace Dragon
{
    /// <summary>
    /// The two members of a process row that ListAllProcess reads.
    /// </summary>
    public class ProcessItem
    {
        private readonly string processName;

        public ProcessItem(string _processName, ModeType _modeType)
        {
            processName = _processName;
            modeType = _modeType;
        }

        public ModeType modeType { get; set; }

        public string GetProcessName()
        {
            return processName;
        }
    }
}
