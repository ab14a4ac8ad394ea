/*
 * Defines the integer severity scale of the log, plus several alias classes whose constants all
 * map onto it, so callers using other names pass the same values. Two OBLogger overloads turn a
 * call with no severity, or with a trace event type, into a call to the three-argument WriteOBLog
 * with a value from this scale.
 */
namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// The severity scale of the log: an entry is written when its severity is at least
    /// OBLogger.LogSeverityLevel (default 1, Info). Levels below Info also switch on the legacy
    /// SDTS log.
    /// </summary>
    public static class OBLoggerSeverity
    {
        /// <summary>
        /// Values rise with importance, so an entry at Debug (-1) is written only when the
        /// threshold is -1 or lower.
        /// </summary>
        public const int VeryIntensive = -2;
        public const int Debug = -1;
        public const int InfoDebugLevel1 = 0;
        public const int Info = 1;
        public const int Warning = 2;
        public const int Error = 3;
        /// <summary>
        /// All is 100, far above Error (3).
        /// </summary>
        public const int All = 100;
    }

    public static class OBLogSeverityType
    {
        public const int Info = OBLoggerSeverity.Info;
        public const int Error = OBLoggerSeverity.Error;
    }

    public static partial class OBLogger
    {
        /// <summary>
        /// Writes a log entry of detailed diagnostic severity (InfoDebugLevel1).
        /// </summary>
        public static void WriteOBLog(string heading, string logItem)
        {
            // Without a severity the entry gets InfoDebugLevel1 (0), which is below the default
            // threshold of 1, so it is written only when the threshold is lowered to 0 or less.
            WriteOBLog(heading, logItem, OBLoggerSeverity.InfoDebugLevel1);
        }

        /// <summary>
        /// Writes a log entry whose severity is given as a trace event type.
        /// </summary>
        public static void WriteOBLog(string heading, string logItem, System.Diagnostics.TraceEventType eventType)
        {
            int severity;
            // Critical and Error both map to Error (3), and Verbose maps to Debug (-1).
            // Information and every other event type, such as Start or Stop, fall to Info (1).
            switch (eventType)
            {
                case System.Diagnostics.TraceEventType.Critical:
                case System.Diagnostics.TraceEventType.Error:
                    severity = OBLoggerSeverity.Error;
                    break;
                case System.Diagnostics.TraceEventType.Warning:
                    severity = OBLoggerSeverity.Warning;
                    break;
                case System.Diagnostics.TraceEventType.Verbose:
                    severity = OBLoggerSeverity.Debug;
                    break;
                default:
                    severity = OBLoggerSeverity.Info;
                    break;
            }
            WriteOBLog(heading, logItem, severity);
        }

        /// <summary>
        /// These nested classes only rename scale values. For example, LogSeverityLevels.Fatal and
        /// Severe are both 3, the same as Error, so they cannot be told apart once logged.
        /// </summary>
        public static class OBLogType
        {
            public const int Debug = OBLoggerSeverity.Debug;
            public const int Information = OBLoggerSeverity.Info;
            public const int Error = OBLoggerSeverity.Error;
        }

        public static class LogSeverity
        {
            public const int Info = OBLoggerSeverity.Info;
            public const int Warning = OBLoggerSeverity.Warning;
        }

        public static class LogSeverityLevels
        {
            public const int Debug = OBLoggerSeverity.Debug;
            public const int Information = OBLoggerSeverity.Info;
            public const int Informational = OBLoggerSeverity.Info;
            public const int Error = OBLoggerSeverity.Error;
            public const int Severe = OBLoggerSeverity.Error;
            public const int Fatal = OBLoggerSeverity.Error;
        }

        public static class DiagnosticLevels
        {
            public const int Info = OBLoggerSeverity.Info;
            public const int All = OBLoggerSeverity.All;
        }

        public static class SeverityLevel
        {
            public const int eVeryIntensive = OBLoggerSeverity.VeryIntensive;
        }

        public static class Severity
        {
            public const int Warning = OBLoggerSeverity.Warning;
            public const int Error = OBLoggerSeverity.Error;
        }

        public static class OBLoggingLevel
        {
            public const int Error = OBLoggerSeverity.Error;
        }

        public static class LogMode
        {
            public const int Error = OBLoggerSeverity.Error;
        }

        public static class LogTypeFlag
        {
            /// <summary>
            /// LOG_TO_FILE is just Info (1), a severity value rather than a separate flag.
            /// </summary>
            public const int LOG_TO_FILE = OBLoggerSeverity.Info;
        }
    }
}
