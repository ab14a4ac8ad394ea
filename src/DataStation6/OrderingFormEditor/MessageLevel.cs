using MELTAZA.ELNOREN.Tools;

namespace OrderingFormEditor
{
    /// <summary>
    /// The log severities order sending writes, on the scale of OBLogger.
    /// </summary>
    public static class MessageLevel
    {
        public const int WARNING = OBLoggerSeverity.Warning;
        public const int ERROR = OBLoggerSeverity.Error;
    }
}
