/*
 * The main window sets up process-wide exception reporting and then keeps one running instance per
 * user session. The first instance for a user starts a pipe server named after that user's SID
 * with the dashes removed; later instances send their command line through that pipe and close.
 * Each non-empty message the server receives goes to dsNavigation.HandleCommandLine. On closing,
 * OnClosing checks pending orders and unsaved work and may hide the window or cancel the close,
 * and OnClosed then closes the remaining windows. Window placement is restored in
 * OnSourceInitialized and saved in OnClosing under the same user setting.
 */
namespace MELTAZA.ELNOREN.Forms.WPF
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using RalleRex;
    using MELTAZA.ELNOREN.Forms.Controls.WPF;
    using OrderingServiceClient;
    using Tools;
    
    /// <summary>
    /// Interaction logic for DataStation.xaml
    /// </summary>
    public partial class DataStation : Window
    {
        
        #region Constructor
        public DataStation()
        {
            // These handlers are registered before InitializeComponent, so exceptions raised while
            // the XAML content is being built also reach the exception window.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            // CatchException sends exceptions on Windows Forms threads to
            // Application_ThreadException, where the user can keep working, instead of letting
            // them end the process.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
            // WPF formats bound values as en-US unless Language is set, so this makes dates and
            // numbers follow the user's current culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag); 

            InitializeComponent();

            // SingleInstance can end this instance through dsNavigation.CloseDataStation before
            // the title or the session handler are set up.
            SingleInstance();
            
            this.Title = dsNavigation.GetRegisteredApplicationName();

            Application.Current.SessionEnding += new SessionEndingCancelEventHandler(Application_SessionEnding);
            dsNavigation.CloseDsWhenProductionVersionHasExpired();
        }
        
        #endregion
       
        #region Event Handlers

        /// <summary>
        /// Starts the Pipeserver if there is no other application instance.
        /// Otherwise the commandline is send to the other application instance, if there is one in the same user session.
        /// </summary>
        private void SingleInstance()
        {
            string[] arguments = Environment.GetCommandLineArgs();

            // A restart (DataStationNavigation.Restart) begins once the instance that started it has ended.
            foreach (string arg in arguments.Where(a => a.StartsWith("-restartAfter:")))
                foreach (Process process in Process.GetProcesses().Where(p => p.Id.ToString() == arg.Substring("-restartAfter:".Length)))
                    process.WaitForExit();

            // When this returns false, no pipe server is started and nothing is forwarded, so this
            // instance runs on its own.
            if (OBProcess.SingleInstance(arguments))
            {
                string sid = OBProcess.CurrentUserSID();
                Process currentProcess = Process.GetCurrentProcess();

                // ProcessCount counts processes with this name under this user's SID. A count of 1
                // means only this process runs, a count above 1 means another instance already
                // serves the pipe, and 0 does nothing.
                if (OBProcess.ProcessCount(currentProcess.ProcessName, sid) == 1)
                {
                    this.StartPipeServer(sid);
                }
                else if (OBProcess.ProcessCount(currentProcess.ProcessName, sid) > 1)
                {
                    // The arguments are sent before the instance closes, because CloseDataStation
                    // ends this instance.
                    this.SendCommandLineArguments(arguments, sid);
                    this.dsNavigation.CloseDataStation();
                }
            }
        }

        /// <summary>
        /// Sends the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="sid">The current user sid.</param>
        private void SendCommandLineArguments(string[] args, string sid)
        {
            // The check guards against null or empty input. In practice element 0 is the
            // executable path, so every forwarded message starts with it.
            if( args != null && args.Length != 0)
            {
                StringBuilder commandLineArgs = new StringBuilder();
                
                foreach(string arg in args)
                {
                    // Each argument goes on its own line, so {"ds.exe", "-x"} is sent as
                    // "ds.exe\r\n-x\r\n".
                    commandLineArgs.AppendLine(arg);
                }

                // The dashes are stripped the same way in StartPipeServer, so client and server
                // build the same name. For example, "S-1-5-21" becomes "S1521".
                string userSid = sid.Replace("-", "");
                Process currentProcess = Process.GetCurrentProcess();

                // The pipe name, process name and stripped SID together address the server of this
                // same program for this same user.
                OBPipeClient client = new OBPipeClient("WelrozoPipeServer", currentProcess.ProcessName, userSid);
                client.SendMessage(commandLineArgs.ToString());
                client.Dispose();
            }
        }   

        /// <summary>
        /// Starts the pipe server if there is no other application instance.
        /// </summary>
        /// <param name="sid">The current user sid.</param>
        private void StartPipeServer(string sid)
        {
            Process currentProcess = Process.GetCurrentProcess();

            // The count is checked again here, and the server only starts while this process is
            // still the only one for the user.
            if (OBProcess.ProcessCount(currentProcess.ProcessName, sid) == 1)
            {
                string userSid = sid.Replace("-", "");

                // pipeServer is static, so it belongs to the process rather than to one window.
                pipeServer = new OBPipeServer();
                // The handler is attached before StartServer, so it is in place when the first
                // message can arrive.
                pipeServer.NewMessage += new EventHandler<PipeEventArgs>(this.PIPESERVER_NewMessage);

                // If the server fails to start, only a warning is logged. This instance keeps
                // running but cannot receive command lines from later instances.
                try
                {
                    pipeServer.StartServer(userSid);
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Start Pipe Server", e.Message, LogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Handles the NewMessage event of the PIPESERVER control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PipeEventArgs"/> instance containing the event data.</param>
        private void PIPESERVER_NewMessage(object sender, PipeEventArgs e)
        {
            // Null or empty messages are ignored.
            if (!string.IsNullOrEmpty(e.Message))
            {
                this.dsNavigation.HandleCommandLine(e.Message);
            }
        }

        /// <summary>
        /// Shows the exception window for exceptions not handled on a Windows Forms thread.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Threading.ThreadExceptionEventArgs"/> instance containing the event data.</param>
        void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            OBLogger.WriteOBLog("Showing Exception", "Caught by: Application_ThreadException", LogLevel.Information);
            this.ShowExceptionWIndow(e.Exception);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            OBLogger.WriteOBLog("Showing Exception", "Caught by: CurrentDomain_UnhandledException", LogLevel.Information);
            // ExceptionObject may not be an Exception. In that case "as" yields null and the
            // window is shown with a null exception.
            this.ShowExceptionWIndow(e.ExceptionObject as Exception);
        }
        
        /// <summary>
        /// Shows the exception window.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void ShowExceptionWIndow(Exception exception)
        {
            // Feedback stays off if dsNavigation or its FrameworkManager is missing, or if the
            // check below throws.
            bool feedbackAllowed = false;
            ExceptionWindow exceptionWindow = new ExceptionWindow { Exception = exception };
            
            try
            {
                if(dsNavigation != null && dsNavigation.FrameworkManager != null)
                {
                    // The refresh runs first so that AllowFeedback reflects the current
                    // availability of the feedback service.
                    this.dsNavigation.FrameworkManager.RefreshAllowFeedback();
                    feedbackAllowed = this.dsNavigation.FrameworkManager.AllowFeedback;
                }
            }
            catch(Exception e)
            {
                OBLogger.WriteOBLog("Feedback service error", "Error occurred checking availability of feedback button: " + e.Message, LogLevel.Warning);
            }

            exceptionWindow.AllowFeedback = feedbackAllowed;
            exceptionWindow.Initialise();
            // ShowDialog blocks until the user closes the window. Only then is the exception
            // stored and CloseApplication read.
            exceptionWindow.ShowDialog();
            // Each shown exception overwrites the previous "LastException" entry.
            Application.Current.Properties["LastException"] = exception;

            if (exceptionWindow.CloseApplication)
            {
                if (dsNavigation != null)
                {
                    // The shutdown is reported first because Environment.Exit ends the process
                    // with exit code 1 and skips the window's OnClosing logic.
                    this.dsNavigation.ReportEmergencyShutdown();
                }
                
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Handles the SessionEnding event of the current application.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SessionEndingCancelEventArgs"/> instance containing the event data.</param>
        void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            OBLogger.WriteOBLog("Close", "Session ending (logout/shutdown)", LogLevel.Information);
            // If another handler has already cancelled the session end, nothing is checked or
            // saved.
            if (!e.Cancel)
            {
                if (dsNavigation != null)
                {
                    // A failed save cancels the logoff or shutdown. A successful one sets
                    // IsClosed, which stops OnClosing from asking again.
                    if (this.dsNavigation.CheckSaveAndClose())
                    {
                        this.dsNavigation.IsClosed = true;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        
        /// <summary>
        /// Marks the navigation as closed and closes all remaining windows when the application is closed.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (dsNavigation != null)
            {
                this.dsNavigation.IsClosed = true;
            }

            SimpleSplashManager.CloseSplashScreen();

            // Each window is closed separately, and a failure is logged without stopping the loop.
            foreach (Window window in Application.Current.Windows)
            {
                try { window.Close(); }
                catch (Exception x)
                {
                    OBLogger.WriteOBLog("Exception closing window", "Window: " + window + " Error: " + x.ToString(), LogLevel.Error);
                }
            }
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (dsNavigation != null)
            {
                // Pending orders are only checked when the ordering service config file exists,
                // and a true result cancels the close.
                if (OrderingServiceConfig.OrderingServiceConfigFileExist())
                {
                    e.Cancel = this.dsNavigation.CheckPendingOrdersWhenClosing();
                }
            }
            
            // This part is skipped when the close is already cancelled, when there is no
            // navigation, or when the session-ending handler has already closed it.
            if (!e.Cancel && dsNavigation != null && !this.dsNavigation.IsClosed)
            {
                bool saveSuccessful = this.dsNavigation.CheckSaveAndClose();
                
                // In the hide case the process keeps running with the window hidden, and the
                // placement is not saved.
                if (saveSuccessful && this.dsNavigation.HideWhenClosedByUser)
                {
                    OBLogger.WriteOBLog("Close", "Hiding window instead of closing application", LogLevel.Information);
                    this.Hide();
                    e.Cancel = true;
                }
                else
                {
                    ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
                    settings.SetUserSetting("DSWindowPlacement", OBWindowPosition.WindowExtension.GetPlacement(this));
                    settings.WriteSettings();
                }

                if (saveSuccessful)
                {
                    // The update checker process is ended after every successful save, including
                    // when the window is only hidden.
                    UpdateCheckerManager.Starter.CloseProcess("EvvoDorUpdateChecker");
                }
                
                // need this to prevent possible disk access conflicts
                GC.Collect();

                if (!saveSuccessful)
                {
                    // A failed save keeps the window open.
                    e.Cancel = true;
                }

            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            bool startUpdateChecker = true;
            // Manual placement stops the XAML startup location from overriding the placement
            // restored below.
            WindowStartupLocation = WindowStartupLocation.Manual;

            ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
            // The same file and key are written in OnClosing, so the last saved placement is
            // restored here.
            string windowPlacement = settings.GetUserSetting("DSWindowPlacement");
            OBWindowPosition.WindowExtension.SetPlacement(this, windowPlacement);

            foreach (string arg in Environment.GetCommandLineArgs())
            {
                // The comparison ignores case, so "-Service:abc" or "-DISABLEUPDATECHECKER" also
                // disables the checker. The first match ends the loop.
                if (arg.ToLowerInvariant() == "-disableupdatechecker" ||
                    arg.ToLowerInvariant().StartsWith("-service:"))
                {
                    OBLogger.WriteOBLog("Update Checker Disabled", "Argument: " + arg, LogLevel.Information);
                    startUpdateChecker = false;
                    break;
                }
            }

            if (startUpdateChecker)
            {
                UpdateCheckerManager.Starter starter = new UpdateCheckerManager.Starter();
                starter.StartProcess();
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The field is static and is only assigned in StartPipeServer.
        /// </summary>
        private static OBPipeServer pipeServer;


        #endregion
    }
}
