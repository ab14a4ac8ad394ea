using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Clipboard = System.Windows.Clipboard;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Contains a GUI window for displaying Application errors
    /// </summary>
    public partial class ExceptionWindow : Window
    {
        #region Dependency properties

        /// <summary>
        /// Registered with no metadata, so these properties default to null; the XAML binds to them
        /// by ElementName, so setting them from code updates the visible texts and the details box.
        /// </summary>
        public static readonly DependencyProperty ExceptionProperty = DependencyProperty.Register("Exception", typeof(Exception), typeof(ExceptionWindow));
        public static readonly DependencyProperty TechnicalDetailsProperty = DependencyProperty.Register("TechnicalDetails", typeof(string), typeof(ExceptionWindow));
        public static readonly DependencyProperty FriendlyProblemDescriptionProperty = DependencyProperty.Register("FriendlyProblemDescription", typeof(string), typeof(ExceptionWindow));
        public static readonly DependencyProperty FriendlySolutionDescriptionProperty = DependencyProperty.Register("FriendlySolutionDescription", typeof(string), typeof(ExceptionWindow));

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the exception that caused this dialog to be displayed.
        /// </summary>
        /// <value>The exception that caused the error.</value>
        public Exception Exception
        {
            get { return (Exception)GetValue(ExceptionProperty); }
            set { SetValue(ExceptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the technical details.
        /// </summary>
        /// <value>The technical details.</value>
        public string TechnicalDetails
        {
            get { return (string)GetValue(TechnicalDetailsProperty); }
            set { SetValue(TechnicalDetailsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the friendly problem description.
        /// </summary>
        /// <value>The friendly problem description.</value>
        public string FriendlyProblemDescription
        {
            get { return (string)GetValue(FriendlyProblemDescriptionProperty); }
            set { SetValue(FriendlyProblemDescriptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the friendly solution description.
        /// </summary>
        /// <value>The friendly solution description.</value>
        public string FriendlySolutionDescription
        {
            get { return (string)GetValue(FriendlySolutionDescriptionProperty); }
            set { SetValue(FriendlySolutionDescriptionProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the user closed the Application once the dialog has been shown.
        /// </summary>
        /// <value><c>true</c> if application should be closed; otherwise, <c>false</c>.</value>
        public bool CloseApplication { get; private set; }

        /// <summary>
        /// The error GUID.
        /// </summary>
        Guid errorGUID;

        #endregion
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="ExceptionWindow"/> class.
        /// </summary>
        public ExceptionWindow()
        {
            // The XAML bindings resolve against this window by name, so the dependency properties
            // can be set after construction; Initialise must still run afterwards to fill the
            // derived texts.
            InitializeComponent();
        }

        #endregion
        #region Implementation

        /// <summary>
        /// Initialises the user control - this needs to be called after the Exception and other properties are set.
        /// </summary>
        public void Initialise()
        {
            // Store Error GUID
            errorGUID = Guid.NewGuid();

            // Update user displayable strings
            UpdateFriendlyDescriptions();

            // Generate the Technical details
            UpdateTechnicalDetails();
        }

        /// <summary>
        /// Updates the friendly error descriptions
        /// </summary>
        private void UpdateFriendlyDescriptions()
        {
            // When an exception is present its own message becomes the headline and no solution
            // text is given; only a null exception falls back to the generic sentence.
            if (this.Exception != null)
            {
                this.FriendlyProblemDescription = this.Exception.Message;
                this.FriendlySolutionDescription = string.Empty;

                return;
            }

            this.FriendlyProblemDescription = "There has been a problem running the MelmeNix Application.";
            this.FriendlySolutionDescription = string.Empty;
        }

        /// <summary>
        /// Updates the technical error information.
        /// </summary>
        public void UpdateTechnicalDetails()
        {
            // GetEntryAssembly can return null, for example when called from unmanaged code, which
            // is why the assembly line below is guarded.
            Assembly myAsssembly = Assembly.GetEntryAssembly();
            // This local shadows the TechnicalDetails property; it holds only the timestamp header
            // and is combined into the full text further down.
            string TechnicalDetails = "Error Occurred: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            // System information
            string sysDetails = string.Empty;
            sysDetails += "Application: " + Environment.CommandLine + Environment.NewLine;
            if (myAsssembly != null)
            {
                sysDetails += "               " + myAsssembly.FullName + Environment.NewLine;
            }
            sysDetails += "AppDomain: " + AppDomain.CurrentDomain + Environment.NewLine;
            sysDetails += "User: " + Environment.UserDomainName + "\\" + Environment.UserName + Environment.NewLine;
            sysDetails += "Machine: " + Environment.MachineName + Environment.NewLine;
            sysDetails += "64 bit process: " + Environment.Is64BitProcess + " - 64 bit OS: " + Environment.Is64BitOperatingSystem + Environment.NewLine;
            sysDetails += "OS: " + Environment.OSVersion + Environment.NewLine;
            // Environment.TickCount wraps after about 24.9 days and then turns negative, so this
            // uptime figure is only meaningful for shorter uptimes.
            sysDetails += "Uptime: " + TimeSpan.FromMilliseconds(Environment.TickCount) + Environment.NewLine;
            sysDetails += "CLR Version: " + Environment.Version + Environment.NewLine;
            Thread ct = Thread.CurrentThread;
            string threadDetails = "";
            threadDetails += "Culture: " + ct.CurrentCulture + " -    UICulture: " + ct.CurrentUICulture + Environment.NewLine;
            string memDetails = "";
            var p = Process.GetCurrentProcess();
            memDetails += "Mem: " + p.WorkingSet64 + " Peak: " + p.PeakWorkingSet64 + Environment.NewLine;
            memDetails += "Virt. Mem: " + p.VirtualMemorySize64 + " Peak: " + p.PeakVirtualMemorySize64 + Environment.NewLine;

            // Exception details
            string exceptionDetails = GetExceptionDetails(this.Exception);

            // Details of the error and the user
            string userString = " --- Error Occurrence GUID: " + errorGUID;

            // Build the technical description error
            string technicalDetails = TechnicalDetails + Environment.NewLine + Environment.NewLine + sysDetails + threadDetails + memDetails + Environment.NewLine + exceptionDetails + Environment.NewLine;
            // The occurrence GUID closes the report so a copied report can be matched to the short
            // OBLogger entry, which carries only the GUID.
            technicalDetails += Environment.NewLine + userString;
            // Assigning the dependency property updates the bound read-only text box; the copy and
            // log actions read this same value.
            this.TechnicalDetails = technicalDetails;
        }

        /// <summary>
        /// Gets the exception details.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private string GetExceptionDetails(Exception exception)
        {
            string details = "";
            if (exception != null)
            {
                // Exception message
                details = exception.ToString();

                // Additional Info - special cases
                string addExceptionInfo = this.GetAdditionalExceptionDetails(exception);
                if (!string.IsNullOrEmpty(addExceptionInfo))
                {
                    // The additional block is always non-empty for any exception, since every
                    // branch of GetAdditionalExceptionDetails starts with a heading.
                    details = details + Environment.NewLine + "---- Additional Exception Info -----" + Environment.NewLine + addExceptionInfo + Environment.NewLine;
                }

                // Display Inner exception
                if (exception.InnerException != null)
                {
                    // Recursion walks the whole InnerException chain; each level's text gets one
                    // more tab, so a chain of three is indented 0, 1 and 2 tabs.
                    string innerException = GetExceptionDetails(exception.InnerException);
                    if (!string.IsNullOrEmpty(innerException))
                    {
                        // Prefixing a tab after every line break indents the nested block as a
                        // whole, including its own nested inner blocks.
                        innerException = innerException.Replace(Environment.NewLine, Environment.NewLine + "\t");
                        details = details + Environment.NewLine + "\t---- Inner Exception Info -----" + Environment.NewLine + innerException + Environment.NewLine;
                    }
                }

            }
            return details;
        }

        /// <summary>
        /// Gets the additional exception details.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private string GetAdditionalExceptionDetails(Exception exception)
        {
            string details;
            if (exception is ReflectionTypeLoadException)
            {
                var ex = exception as ReflectionTypeLoadException;
                // Count() comes from LINQ over the array; the loop below numbers loader exceptions
                // from 1, and null entries in the array print as empty text after the index.
                details = "Loader Exceptions: " + ex.LoaderExceptions.Count() + Environment.NewLine;
                var index = 1;
                foreach (Exception exp in ex.LoaderExceptions)
                {
                    details = details + index + ": " + exp + Environment.NewLine;
                    index++;
                }
            }
            else if (exception is Win32Exception)
            {
                var ex = exception as Win32Exception;
                details = "Win32 Additional Exception Info: " + Environment.NewLine;
                details = details + "  Native Error: " + ex.NativeErrorCode + Environment.NewLine;
                details = details + "  HRESULT: " + ex.ErrorCode + Environment.NewLine;
                details = details + "  Data: " + Environment.NewLine;
                foreach (DictionaryEntry de in ex.Data)
                {
                    details = details + "      " + de.Key + ": " + de.Value + Environment.NewLine;
                }
            }
            else
            {
                details = "Additional Data:" + Environment.NewLine;
                // Reading Data is wrapped because enumerating a custom exception's dictionary or
                // formatting its values can throw, and a failure here must not stop the error
                // window.
                try
                {
                    foreach (DictionaryEntry de in exception.Data)
                    {
                        details = details + "      " + de.Key + ": " + de.Value + Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    details = details + "        ERROR RETRIEVING ADDITIONAL DATA: " + ex.Message;
                }
            }
            return details;
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the btnCloseApplication control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCloseApplication_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close because OnClosed writes it into the log as the action
            // taken.
            this.CloseApplication = true;
            Close();
        }

        /// <summary>
        /// Writes the error log.
        /// </summary>
        private void WriteErrorLog()
        {

            // Logging runs from OnClosed, so any failure is swallowed to keep a broken log path
            // from raising a second error while the window shuts.
            try
            {
                // Store TechnicalDetails in log file
                var strTechnicalDetails = "===== Error =====" + Environment.NewLine +
                                          TechnicalDetails + Environment.NewLine;
                if (this.CloseApplication)
                {
                    strTechnicalDetails += "--> Action Taken: Close";
                }
                else
                {
                    strTechnicalDetails += "--> Action Taken: Continue";
                }

                strTechnicalDetails = strTechnicalDetails + Environment.NewLine + "=================" + Environment.NewLine + Environment.NewLine;

                // CommonAppDataPath is shared by all users of the machine, which is why a newly
                // created file gets all-user write rights below.
                string fileName = System.IO.Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, "OBError.log");
                // Existence is sampled before appending because AppendAllText creates the file,
                // after which it could no longer be told apart from an old one.
                bool isNewFile = !File.Exists(fileName);

                File.AppendAllText(fileName, strTechnicalDetails);

                if (isNewFile)
                {
                    // set permissions on new file so all users can write to it
                    OBFileUtilities.SetAllUserAccessRights(fileName);
                }

                // Log to the OBLogger - if the full error is being written to the error log
                if (this.Exception != null)
                {
                    // don't want full stack trace written to the OBLogger
                    OBLogger.WriteOBLog("Exception Occurred", "Exception occurred and written to OBError.log: " + errorGUID.ToString(), 2);
                }
            }
            catch (Exception)
            {
                // Failures while writing the log are ignored.
            }

        }

        /// <summary>
        /// Handles the Click event of the btnContinue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            this.CloseApplication = false;
            Close(); 
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Window.Closed" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            // Every close path, including the title-bar close button, reaches this log write; a
            // window closed without a button keeps CloseApplication false and logs as Continue.
            WriteErrorLog();

            base.OnClosed(e); 
        }

        /// <summary>
        /// Handles the Checked event of the chkMoreDetail control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkMoreDetail_Checked(object sender, RoutedEventArgs e)
        {
            // Allow window to grow
            this.SizeToContent = System.Windows.SizeToContent.Manual;
            // Switching SizeToContent to Manual first is needed; otherwise the window keeps sizing
            // to content and the fixed height would not let the details box fill the star row.
            this.Height = 500;
        }

        /// <summary>
        /// Handles the Click event of the btnCopyToClipboard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // The clipboard text uses the same frame as the log entry but without the action taken
            // line.
            Clipboard.SetText("===== Error =====" + Environment.NewLine +
                              TechnicalDetails + Environment.NewLine +
                              Environment.NewLine + "=================");
        }
        #endregion

    }
}
