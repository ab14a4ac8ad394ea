namespace MELTAZA.ELNOREN.Tools
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows.Forms;

    public static partial class OBLogger
    {
        private static int logSeverityLevel = 1;
        private static string overridingLogPath = null;

        /// <summary>
        /// Occurs when a message has been logged.
        /// </summary>
        public static event EventHandler<LoggedEventArgs> Logged;

        /// <summary>
        /// Gets or sets the log severity level.
        /// </summary>
        public static int LogSeverityLevel
        {
            get { return logSeverityLevel; }
            set { logSeverityLevel = value; }
        }

        /// <summary>
        /// Gets or sets the log path.
        /// </summary>
        public static string OBLogPath
        {
            get
            {
                // A null or empty override falls back to OBLog.log in the application's common
                // data folder, so setting an empty string restores the default.
                return (string.IsNullOrEmpty(overridingLogPath) ? Path.Combine(Application.CommonAppDataPath, "OBLog.log") : overridingLogPath);
            }
            set
            {
                overridingLogPath = value;
            }
        }

        /// <summary>
        /// Writes logs.
        /// </summary>
        /// <param name="heading">The heading of the log. You are advised to use the heading to group other closely related log items. e. g. all methods of a given class.</param>
        /// <param name="logItem">The log item.</param>
        /// <param name="severity">The severity of the log item (used for filtering when log is being generated).</param>
        public static void WriteOBLog(string heading, string logItem, int severity)
        {
            // Any failure, such as an unwritable path or an exception thrown by a Logged handler,
            // is swallowed so that logging never interrupts the caller; in that case the entry is
            // lost without notice.
            try
            {
                // Entries are written only when their severity is at least the current level; with
                // the default level of 1, severity 0 and negative values are dropped.
                if (severity >= logSeverityLevel)
                {
                    DateTime now = DateTime.Now;
                    string path = OBLogPath;
                    string itemWithAppDomainFriendlyName = logItem;
                    // Outside the default AppDomain the domain name is added to the message, and
                    // the event's Message carries that same suffix.
                    if (!AppDomain.CurrentDomain.IsDefaultAppDomain())
                    {
                        itemWithAppDomainFriendlyName += " - \t{AppDomain:" + AppDomain.CurrentDomain.FriendlyName + "}";
                    }

                    // Fields are joined by " -\t" in this order: severity, user, short date, long
                    // time, heading, message, for example "3 -\tuser -\t<date> <time> -\tHeading
                    // -\tText".
                    string fullMessage = severity + " -\t" + Environment.UserName + " -\t" + now.ToShortDateString() + " " + now.ToLongTimeString() + " -\t" + heading + " -\t" + itemWithAppDomainFriendlyName;
                    bool fileDoesNotExist = false;
                    if (!File.Exists(path))
                    {
                        fileDoesNotExist = true;
                    }

                    // The existence check runs before the append because AppendAllText creates the
                    // file, so afterwards there would be no way to tell a new file from an old
                    // one; access rights are therefore only set on the call that creates the file.
                    File.AppendAllText(path, fullMessage + Environment.NewLine);
                    if (fileDoesNotExist)
                    {
                        SetAllUserAccessRights(path);
                    }

                    OnLogged(new LoggedEventArgs(fullMessage, heading, itemWithAppDomainFriendlyName, severity, now));
                }
            }
            catch (Exception)
            {
            }
        }

        private static void SetAllUserAccessRights(string path)
        {
            try
            {
                Type typeFromHandle = typeof(NTAccount);
                // The Users group is looked up by its well-known SID and translated to an account
                // name, so the rule names the right group whatever the display language of
                // Windows.
                SecurityIdentifier identifier = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                NTAccount account = (NTAccount)identifier.Translate(typeFromHandle);
                if (new FileInfo(path).Exists)
                {
                    FileSecurity accessControl = File.GetAccessControl(path);
                    accessControl.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Modify, AccessControlType.Allow));
                    File.SetAccessControl(path, accessControl);
                }
                else if (new DirectoryInfo(path).Exists)
                {
                    DirectorySecurity security2 = Directory.GetAccessControl(path);
                    security2.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Modify, AccessControlType.Allow));
                    Directory.SetAccessControl(path, security2);
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                // A missing permission is only reported to the console; the entry has already been
                // written by then.
                Console.WriteLine("You do not have the authorisation to modify the following file: " + path + Environment.NewLine + exception);
            }
            catch (Exception)
            {
            }
        }

        private static void OnLogged(LoggedEventArgs eventArgs)
        {
            // The delegate is copied to a local first so that an unsubscribe on another thread
            // between the null check and the call cannot leave a null to invoke.
            EventHandler<LoggedEventArgs> logged = Logged;
            if (logged != null)
            {
                // The sender is null because the logger is static.
                logged(null, eventArgs);
            }
        }
    }


    public class LoggedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the full message (with heading, date and time and so on).
        /// </summary>
        public string FullMessage { get; set; }

        /// <summary>
        /// Gets or sets the heading. 
        /// </summary>
        /// <remarks>
        /// Heading is recommended to group log items.
        /// </remarks>
        public string Heading { get; set; }

        /// <summary>
        /// Gets or sets the message (any associated AppDomain information is appended).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        public int Severity { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        public DateTime Timestamp { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="LoggedEventArgs" /> class.
        /// </summary>
        /// <param name="fullMessage">The full message (with heading, date and time and so on).</param>
        public LoggedEventArgs(string fullMessage)
        {
            this.FullMessage = fullMessage;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggedEventArgs" /> class.
        /// </summary>
        /// <param name="fullMessage">The full message (with heading, date and time and so on).</param>
        /// <param name="heading">The heading.</param>
        /// <param name="message">The message (any associated AppDomain information is appended).</param>
        /// <param name="severity">The severity.</param>
        /// <param name="timestamp">The timestamp.</param>
        public LoggedEventArgs(string fullMessage, string heading, string message, int severity, DateTime timestamp)
        {
            this.FullMessage = fullMessage;
            this.Message = message;
            this.Severity = severity;
            this.Timestamp = timestamp;
            this.Heading = heading;
        }
    }
}
