using System;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// OBLogItem class - represents a single log entry in the OB Logger system.
    /// </summary>
    public class OBLogItem
    {
        /// <summary>
        /// Gets/sets the severity level of this log entry.
        /// </summary>
        public int Severity { get; set; }
        /// <summary>
        /// Gets/sets the timestamp of this log entry.
        /// </summary>
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Gets/sets the log message for this log entry.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Gets/sets the log header for this log entry.
        /// </summary>
        public string Header { get; set; }
    }
}
