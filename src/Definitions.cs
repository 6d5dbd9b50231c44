using System.Collections.Generic;

namespace Dragon
{
    /// <summary>
    /// Process categories (the *_TYPE values) and the modes the user selects (USR_SEL_*). Each
    /// USRxxx_TYPE directly follows its xxx_TYPE, because ListNetworkProcess matches a category by
    /// comparing with currentMode + 1. The values are written as numbers to UsrSel.DAT and
    /// UsrBasicInfo.bin, so they must not be renumbered.
    /// </summary>
    public enum ModeType
    {
        GAME_TYPE = 0,
        USRGAME_TYPE,
        BROWSER_TYPE,
        USRBROWSER_TYPE,
        STREAM_TYPE,
        USRSTREAM_TYPE,
        USERDEF_TYPE,
        UNKNOW_TYPE,
        ERR_TYPE,
        USR_SEL_AUTO,
        USR_SEL_GAME,
        USR_SEL_STREAM,
        USR_SEL_BROWSER,
        USR_SEL_DEFINED,
        USR_SEL_SILENT,
        USR_SEL_ADVANCED,
        USR_SEL_ROWSTORM
    }

    /// <summary>
    /// A row's priority as the native library numbers it: 0 is the lowest, 1 to 5 the others.
    /// </summary>
    public enum Priority
    {
        LOWEST = 0
    }

    public enum Sorting
    {
        None,
        Group,
        Block,
        Priority,
        Name
    }

    /// <summary>
    /// A priority the user set by hand for a process in one mode.
    /// </summary>
    public struct ProcessInfo
    {
        public ModeType modeType;
        public Priority priority;
        public string ProcessName;
        public ulong psrRule;
    }

    /// <summary>
    /// A user-defined program: its file name and where it is.
    /// </summary>
    public struct UsrDefList
    {
        public string ProcessName;
        public string Location;
    }

    public interface IFilter<T>
    {
        IList<T> Filter(IList<T> c);
    }

    public static class CAPIData
    {
        /// <summary>
        /// Adapter types as the native library reports them.
        /// </summary>
        public enum ENUMADAPTERTYPE
        {
            WIFIADAPTER = 1
        }
    }
}
