namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Represents a <see cref="DSPluginActionLog"/> Factory
    /// </summary>
    public static class DSPluginActionLogFactory
    {
        #region Fields

        /// <summary>
        /// Allows individual logging for all <see cref="DSPluginActionLog"/> instances
        /// </summary>
        private static bool individualLogging;

        /// <summary>
        /// The shared <see cref="DSPluginActionLog"/>
        /// </summary>
        private static IDSPluginActionLog sharedActionLog;

        /// <summary>
        /// Enables <see cref="DSPluginActionLog"/> file logging
        /// </summary>
        private static bool loggingEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this logging is for only individual files. Default: false
        /// </summary>
        /// <value><c>true</c> if this instance has individual logging; otherwise, <c>false</c>.</value>
        public static bool IndividualLogging { get => individualLogging; set => individualLogging = value; }

        /// <summary>
        /// Gets or sets a value indicating whether log files a generated. Default: false
        /// </summary>
        /// <value><c>true</c> if logging is enabled; otherwise, <c>false</c>.</value>
        public static bool LoggingEnabled
        {
            get => loggingEnabled;
            set
            {
                // The new value is stored for logs created later and pushed to the shared log if
                // it already exists. Individual logs handed out earlier keep the value they had.
                loggingEnabled = value;
                if (sharedActionLog != null)
                {
                    sharedActionLog.LoggingEnabled = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets an instance of a <see cref="IDSPluginActionLog"/> that implements logging to file 
        /// </summary>
        /// <returns>The individual or the shared action log.</returns>
        public static IDSPluginActionLog GetDSPluginActionLogInstance()
        {
            // IndividualLogging is read on each call, so switching it only affects later calls;
            // the shared log stays alive once it has been made.
            if (IndividualLogging)
            {
                // Every call in individual mode returns a new log, taking the current enabled
                // setting.
                IDSPluginActionLog actionLog = new DSPluginActionLog();
                actionLog.LoggingEnabled = loggingEnabled;
                return actionLog;
            }
            else
            {
                // The shared log is created lazily on first request. This is not thread-safe: two
                // first calls at the same time can each create one.
                if (sharedActionLog == null)
                {
                    sharedActionLog = new DSPluginActionLog();
                    sharedActionLog.LoggingEnabled = loggingEnabled;
                }
                return sharedActionLog;
            }
        }
    }
}
