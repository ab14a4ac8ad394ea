using MELTAZA.ELNOREN.Tools;

namespace OrderingServiceClient {
    /// <summary>
    /// The log severities the ordering service client writes, on the scale of OBLogger.
    /// </summary>
    public enum OBLogLevel {
        OBLog_Warning = OBLoggerSeverity.Warning,
        OBLog_Error = OBLoggerSeverity.Error
    }
}
