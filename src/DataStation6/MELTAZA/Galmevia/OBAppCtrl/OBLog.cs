using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace MELTAZA.Galmevia.OBAppCtrl
{
    /// <summary>The areas the legacy editors log; each is switched on or off in the log settings.</summary>
    public enum eLogLevel
    {
        eLog_N_A = 0,
        /// <summary>
        /// In LogLevelIsSwitchedOn, eLL_ALL turns every area on.
        /// </summary>
        eLL_ALL,
        eLL_DEBUG,
        Debug,
        DebugSettings,
        DebugSignalDB,
        DebugUItracking,
        DebugWRC,
        DebugWRCdetails,
        ERROR,
        FULL,
        SERVICE,
        TMEM,
        LL_WIZARD,
        LogWebApp,
        CustomizingChanges,
        eLogCmdStack,
        eLogCmds,
        eLogDebuggMsgWithoutSemanticsCmdsAndStacks,
        eLogDumping,
        eLogEditorsBasicAndMisc,
        eLogOutsideLibDataConversion,
        eLogProgrMngrBasics,
        eLogProgrMngrExtended,
        eLogShutdown,
        eLogTMEM,
        eWizardStates,
        prog_mngr,
        prog_mngr_think
    }

    public interface IOBLog
    {
        bool AnyLogLevelSwitchedON { get; }
        bool LogLevelIsSwitchedOn(eLogLevel eLevel);
        bool LogLevelDeviceSettings { get; }
        void Log(string strMsg);
        void Log(string strMsg, bool bNewLine);
        void LogDeviceSettings(string strMsg);
        void LogDeviceSettings(string strMsg, bool bNewLine);
    }

    /// <summary>
    /// Which log areas are switched on. They are read from OBLogLevels.txt beside the program (one
    /// eLogLevel name a line; eLL_ALL switches every area on); without that file nothing is logged.
    /// </summary>
    public class OBLogLevels
    {
        public const string LEVELS_FILE = "OBLogLevels.txt";
        private readonly HashSet<eLogLevel> _levels = new HashSet<eLogLevel>();

        public OBLogLevels()
        {
            LogData_Load();
        }

        public static string LevelsFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LEVELS_FILE); }
        }

        /// <summary>(Re)reads the switched-on areas.</summary>
        public void LogData_Load()
        {
            // Reloading drops any switches made by LogLevelSwitch.
            _levels.Clear();
            // Without the file the set is empty, so AnyLogLevelSwitchedON is false and Log writes
            // nothing.
            if (!File.Exists(LevelsFilePath)) return;
            foreach (string strLine in File.ReadAllLines(LevelsFilePath))
            {
                string s = strLine.Trim();
                // Blank lines and lines starting with '#' are skipped, and unknown names are
                // ignored. Enum.Parse also takes numbers, e.g. "3" gives Debug.
                if (s.Length == 0 || s.StartsWith("#")) continue;
                try
                {
                    _levels.Add((eLogLevel)Enum.Parse(typeof(eLogLevel), s, true));
                }
                catch (ArgumentException)
                {
                }
            }
        }

        public void LogLevelSwitch(eLogLevel eLevel, bool bOn)
        {
            if (bOn) _levels.Add(eLevel);
            else _levels.Remove(eLevel);
        }

        public bool LogLevelIsSwitchedOn(eLogLevel eLevel)
        {
            return _levels.Contains(eLevel) || _levels.Contains(eLogLevel.eLL_ALL);
        }

        public bool AnyLogLevelSwitchedON
        {
            // Any entry counts, even eLog_N_A.
            get { return _levels.Count > 0; }
        }
    }

    /// <summary>
    /// The legacy editors' log: a text file (started anew by
    /// LogCreate), beside the OBLogger file as OBEditorLog.log; command and dump lines only while their areas are on.
    /// </summary>
    public class OBLog : OBLogLevels, IOBLog
    {
        private readonly object _oLock = new object();
        private string _strPath;

        public OBLog()
        {
            string strDir = Path.GetDirectoryName(MELTAZA.ELNOREN.Tools.OBLogger.OBLogPath);
            // An empty OBLogger folder falls back to the temp folder.
            if (string.IsNullOrEmpty(strDir)) strDir = Path.GetTempPath();
            _strPath = Path.Combine(strDir, "OBEditorLog.log");
        }

        public string LogFilePath
        {
            get { return _strPath; }
            // Setting the path creates nothing; LogCreate or the first append makes the file,
            // though an append does not create the folder.
            set { _strPath = value; }
        }

        public bool LogAlsoToOutputWindow { get; set; }

        public bool LogCmdEnabled
        {
            get { return LogLevelIsSwitchedOn(eLogLevel.eLogCmds); }
        }

        public bool LogDumpEnabled
        {
            get { return LogLevelIsSwitchedOn(eLogLevel.eLogDumping); }
        }

        public bool LogLevelDeviceSettings
        {
            get { return LogLevelIsSwitchedOn(eLogLevel.DebugSettings); }
        }

        /// <summary>Starts a new log file.</summary>
        public void LogCreate()
        {
            lock (_oLock)
            {
                try
                {
                    // The folder is created first. Failures are swallowed, as are later write
                    // failures.
                    Directory.CreateDirectory(Path.GetDirectoryName(_strPath));
                    File.WriteAllText(_strPath, "");
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public void Log(string strMsg)
        {
            Log(strMsg, true);
        }

        /// <summary>Writes when any area is on; bNewLine false lets the next entry go on the same line.</summary>
        public void Log(string strMsg, bool bNewLine)
        {
            // Plain Log depends only on some area being on; LogCmd, LogDump and LogDeviceSettings
            // add their own area check.
            if (!AnyLogLevelSwitchedON) return;
            Write(strMsg + (bNewLine ? Environment.NewLine : ""));
        }

        public void LogWithTime(string strMsg)
        {
            // The timestamp uses a 24-hour clock with milliseconds.
            Log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strMsg);
        }

        public void LogWithTime(string strMsg, eLogLevel eLevel)
        {
            if (LogLevelIsSwitchedOn(eLevel)) LogWithTime(strMsg);
        }

        public void LogCmd(string strMsg)
        {
            LogCmd(strMsg, true);
        }

        public void LogCmd(string strMsg, bool bNewLine)
        {
            if (LogCmdEnabled) Log(strMsg, bNewLine);
        }

        public void LogDump(string strMsg)
        {
            LogDump(strMsg, true);
        }

        public void LogDump(string strMsg, bool bNewLine)
        {
            if (LogDumpEnabled) Log(strMsg, bNewLine);
        }

        public void LogDeviceSettings(string strMsg)
        {
            LogDeviceSettings(strMsg, true);
        }

        public void LogDeviceSettings(string strMsg, bool bNewLine)
        {
            if (LogLevelDeviceSettings) Log(strMsg, bNewLine);
        }

        private void Write(string strText)
        {
            // One lock serialises LogCreate and writes within this instance, and the file is
            // opened and closed for each write.
            lock (_oLock)
            {
                try
                {
                    File.AppendAllText(_strPath, strText);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            // The text goes to Trace outside the lock, even when the file write failed.
            if (LogAlsoToOutputWindow) Trace.Write(strText);
        }
    }
}
