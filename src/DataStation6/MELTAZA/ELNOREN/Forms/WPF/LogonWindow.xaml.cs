/*
 * Modal logon dialog that checks a user name and password against a domain, or against a named
 * machine when the domain server can't be reached. The OK handler fills in the machine name for an
 * empty domain, then VerifyUser validates the credentials, shows an error message and logs any
 * failure; only a successful check sets DialogResult to true. The caller can replace all label and
 * error texts beforehand through SetLabelText and SetErrorMessageText, and after the window closes
 * reads CloseApplicationRequested and ChangeDBRequested to tell those two exits apart from a
 * cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELTAZA.ELNOREN.Data;
using OBLogger = MELTAZA.ELNOREN.Tools.OBLogger;

namespace MELTAZA.ELNOREN.Forms.WPF
{    
    public partial class LogonWindow : Window
    {
        /// <summary>
        /// Registered with no metadata, so the bool properties start false and the strings start
        /// null until the caller or a binding sets them.
        /// </summary>
        public static readonly DependencyProperty DomainNameProperty = DependencyProperty.Register("DomainName", typeof(string), typeof(LogonWindow));
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(LogonWindow));
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(LogonWindow));
        public static readonly DependencyProperty AllowDBChangeProperty = DependencyProperty.Register("AllowDBChange", typeof(bool), typeof(LogonWindow));
        public static readonly DependencyProperty AllowUserChangeProperty = DependencyProperty.Register("AllowUserChange", typeof(bool), typeof(LogonWindow));

        public string DomainName { get { return (string)GetValue(DomainNameProperty); } set { SetValue(DomainNameProperty, value); } }        
        public bool IsLocked { get { return (bool)GetValue(IsLockedProperty); } set { SetValue(IsLockedProperty, value); } }
        public string UserName { get { return (string)GetValue(UserNameProperty); } set { SetValue(UserNameProperty, value); } }
        public bool AllowDBChange { get { return (bool)GetValue(AllowDBChangeProperty); } set { SetValue(AllowDBChangeProperty, value); } }
        public bool AllowUserChange { get { return (bool)GetValue(AllowUserChangeProperty); } set { SetValue(AllowUserChangeProperty, value); } }
        public System.Security.SecureString Password { get { return txtPwd.SecurePassword; } }
        public bool CloseApplicationRequested { get; set; }
        public bool ChangeDBRequested { get; set; }
        public IInformationManager InformationManager { get; set; }

        private string errStrLogOnTitle = "Error Logging On";
        private string errStrAccountLockedOut = "Account is currently locked out.  Cannot log on: %connection%";
        private string errStrInvalidDomainOrMachine = "Invalid domain / machine name.  Cannot connect to: %connection%";
        private string errStrInvalidUserOrPassword = "Invalid user name or password.  Cannot log on: %connection%";
        private string errStrLogoutCompletely = "Logging out completely will cause the currently logged-in user's data changes to be lost.  Continue?";
        
        public LogonWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty string falls back to the local machine name; a null DomainName is
            // passed on to VerifyUser unchanged.
            if (this.DomainName != null && this.DomainName == "")
            {
                // reset to machine name
                this.DomainName = System.Environment.MachineName;
            }

            // On failure VerifyUser has already shown the message, so the window stays open for
            // another try.
            if (this.VerifyUser(this.DomainName, this.UserName, this.Password))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        public void SetLabelText(string titleStr, string domainLabelStr, string userNameLabelStr, string passwordLabelStr, string okStr, string cancelStr, string descriptionStr, string logoutCompletelyStr, string changeDBStr)
        {
            this.Title = titleStr;
            lblUserDomain.Content = domainLabelStr;
            lblUserName.Content = userNameLabelStr;
            lblPassword.Content = passwordLabelStr;
            btnOK.Content = okStr;
            btnCancel.Content = cancelStr;
            txtDescription.Text = descriptionStr;
            btnCloseApplication.Content = logoutCompletelyStr;
            btnChangeDB.Content = changeDBStr;
        }

        public void SetErrorMessageText(string errorTitleStr, string lockedOutStr, string invalidDomainStr, string invalidUserOrPassword, string confirmLogoutCompletely)
        {
            this.errStrAccountLockedOut = lockedOutStr;
            this.errStrInvalidDomainOrMachine = invalidDomainStr;
            this.errStrInvalidUserOrPassword = invalidUserOrPassword;
            this.errStrLogOnTitle = errorTitleStr;
            this.errStrLogoutCompletely = confirmLogoutCompletely;
        }

        /// <summary>
        /// Returns true only when ValidateCredentials accepts the credentials. A domain context is
        /// tried first; only a PrincipalServerDownException while creating it leaves isDomain false
        /// and moves on to a machine context of the same name. Failures are sorted into locked out,
        /// machine not found, other error, or by default invalid user or password, and that choice
        /// picks both the message box text and the logged reason.
        /// </summary>
        private bool VerifyUser(string domainOrMachineName, string userName, System.Security.SecureString password)
        {
            bool valid = false;
            bool isLockedOut = false;
            bool isMachineNotFound = false;
            bool isOtherError = false;
            string otherError = "";
            bool isDomain = false;

            // Every exception is caught below, so this cursor is always restored before any
            // message box is shown.
            Cursor wRestore = this.Cursor;
            this.Cursor = Cursors.Wait;
            try
            {
                // Check for domain first
                try
                {
                    using (System.DirectoryServices.AccountManagement.PrincipalContext context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain, domainOrMachineName))
                    {
                        // Set as soon as the domain context exists, so a server-down exception
                        // thrown by ValidateCredentials after this point skips the machine
                        // fallback and ends with valid still false.
                        isDomain = true;
                        // Validate the credentials
                        IntPtr pssPassword = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password);
                        // The password exists as a plain BSTR only between these calls;
                        // ZeroFreeBSTR in the finally clears and frees it even if validation
                        // throws.
                        try
                        {
                            valid = context.ValidateCredentials(userName, System.Runtime.InteropServices.Marshal.PtrToStringBSTR(pssPassword));
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(pssPassword);
                        }
                    }
                }
                catch (System.DirectoryServices.AccountManagement.PrincipalServerDownException)
                {
                    // Give it a chance at Machine login
                }

                // Reached only when the domain context could not be created because the server was
                // down; exceptions from this machine check go to the outer catches.
                if (!isDomain)
                {
                    using (System.DirectoryServices.AccountManagement.PrincipalContext context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine, domainOrMachineName))
                    {
                        // Validate the credentials
                        IntPtr pssPassword = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password);
                        try
                        {
                            valid = context.ValidateCredentials(userName, System.Runtime.InteropServices.Marshal.PtrToStringBSTR(pssPassword));
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(pssPassword);
                        }
                    }
                }

            }
            catch (System.DirectoryServices.AccountManagement.PrincipalOperationException ex)
            {
                // Only these two codes set a flag; any other PrincipalOperationException leaves
                // every flag clear and is reported as an invalid user name or password.
                if (ex.ErrorCode == -2147022987)
                {
                    // MSADFD : This user can't logon because the account is currently locked out. Contact your system administrator to have the account unlocked.
                    isLockedOut = true;
                }
                else if (ex.ErrorCode == -2147024843)
                {
                    // MSADFD : The specified network name is no longer available.
                    isMachineNotFound = true;
                }
            }
            catch (Exception ex)
            {
                // The full exception text is kept for the log only; the user sees just the title
                // text with domain and user.
                isOtherError = true;
                otherError = ex.ToString();
            }
            
            this.Cursor = wRestore;

            if (valid == false)
            {
                if (isLockedOut)
                {
                    MessageBox.Show(this.errStrAccountLockedOut.Replace("%connection%", this.DomainName + @"\" + this.UserName), this.errStrLogOnTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (isMachineNotFound)
                {
                    MessageBox.Show(this.errStrInvalidDomainOrMachine.Replace("%connection%", this.DomainName), this.errStrLogOnTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (isOtherError)
                {
                    // This case uses the title string as the message body, so SetErrorMessageText
                    // has no separate text for it.
                    MessageBox.Show(errStrLogOnTitle + ": " + this.DomainName + @"\" + this.UserName, this.errStrLogOnTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(this.errStrInvalidUserOrPassword.Replace("%connection%", this.DomainName + @"\" + this.UserName), this.errStrLogOnTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                string reason;
                if (isLockedOut)
                {
                    reason = "Account locked.";
                }
                else if (isMachineNotFound)
                {
                    reason = "Invalid domain / machine name";
                }
                else if (isOtherError)
                {
                    reason = "Other Error: " + otherError;
                }
                else
                {
                    reason = "Invalid user or password.";
                }
                string logMessage = "User login failed: " + this.DomainName + @"\" + this.UserName + ".  " + reason;

                // Ordinary user login failures are only logged at the lowest log levels
                if(isOtherError)
                {
                    // Unexpected errors always go to the log as Error, whatever LogSeverityLevel
                    // is.
                    OBLogger.WriteOBLog("Logon error", logMessage, OBLogger.OBLogType.Error);
                }
                else if (OBLogger.LogSeverityLevel < 1)
                {
                    OBLogger.WriteOBLog("Logon error", logMessage, OBLogger.OBLogType.Information);
                }

                // The same message is also recorded as an AccessError entry when an
                // InformationManager was supplied; without one this step is skipped.
                if (this.InformationManager != null)
                {
                    this.InformationManager.Log("AccessError", null, logMessage);
                }
            }

            return valid;
        }

        private void btnCloseApplication_Click(object sender, RoutedEventArgs e)
        {
            // Logging out completely may cause the data currently logged in to be lost, confirm this functionality first.
            if (MessageBox.Show(this, errStrLogoutCompletely, this.btnCloseApplication.Content as string, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.OK)
            {
                // DialogResult stays unset on this exit and on the change-database exit below, so
                // callers check these flags rather than the dialog result to learn why the window
                // closed.
                this.CloseApplicationRequested = true;
                this.Close();
            }
        }

        private void btnChangeDB_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeDBRequested = true;
            this.Close();
        }
    }
}
