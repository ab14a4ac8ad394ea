namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Named severities for OBLogger.WriteOBLog(heading, text, severity), as the shell (022) and the
    /// DS5 importer (055) name them; the values are OBLoggerSeverity's.
    /// </summary>
    public static class LogLevel
    {
        public const int Information = OBLoggerSeverity.Info;
        public const int Warning = OBLoggerSeverity.Warning;
        public const int Error = OBLoggerSeverity.Error;

        public const int OB_LOG_TRACE = OBLoggerSeverity.VeryIntensive;
        public const int OB_LOG_DEBUG = OBLoggerSeverity.Debug;
        public const int OB_LOG_DETAIL = OBLoggerSeverity.InfoDebugLevel1;
        public const int OB_LOG_INFO = OBLoggerSeverity.Info;
        public const int OB_LOG_ERROR = OBLoggerSeverity.Error;
    }
}
