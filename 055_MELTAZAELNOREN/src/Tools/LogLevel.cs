namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// The log levels of the DS5 import on the OBLogger severity scale (see OBLoggerSeverity).
    /// </summary>
    public static class LogLevel
    {
        public const int OB_LOG_TRACE = OBLoggerSeverity.VeryIntensive;
        public const int OB_LOG_DEBUG = OBLoggerSeverity.Debug;
        public const int OB_LOG_DETAIL = OBLoggerSeverity.InfoDebugLevel1;
        public const int OB_LOG_INFO = OBLoggerSeverity.Info;
        public const int OB_LOG_ERROR = OBLoggerSeverity.Error;
    }
}
