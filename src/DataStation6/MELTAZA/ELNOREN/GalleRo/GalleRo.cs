/*
 * Two WPF dialogs for signing on. MdLogonDialog reads settings such as the protected plugin ID,
 * default user and dialog title from an IDSPluginAction. It fills a user-name combo box from a
 * MedicalDeviceLoginManager and checks the typed name and password through that manager. On
 * success it writes the security level, program key, user and training password into an
 * IDSPluginActionResponse. MdPersonalPasswordDialog asks for a new password twice and exposes it
 * through PersonalPassword only after it passes its checks. Both build their captions from a
 * TranslationsBindableWrapper when it is assigned, so a value shown in a caption, such as
 * ApplicationName or UserName, has to be set before Translations.
 */
namespace MELTAZA.ELNOREN.GalleRo {
    using System;
    using MELTAZA.ELNOREN.Data;
    using MELTAZA.ELNOREN.Plugins;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// MdLogonDialog
    /// </summary>
    public partial class MdLogonDialog : System.Windows.Window {
        
        /// <summary>
        /// Source of the action data values read at start-up, on log-on and for the custom title;
        /// null when the parameterless constructor is used.
        /// </summary>
        private readonly MELTAZA.ELNOREN.Plugins.IDSPluginAction action;
        
        private readonly MELTAZA.ELNOREN.Data.IInformationManager informationManager;
        
        /// <summary>
        /// Receives the log-on results, and only when the password check returns Valid.
        /// </summary>
        private readonly MELTAZA.ELNOREN.Plugins.IDSPluginActionResponse response;
        
        /// <summary>
        /// Created in OnInitialized from the information manager and protected plugin ID. It
        /// supplies the user list and, after a successful check, the values copied into the
        /// response.
        /// </summary>
        private MedicalDeviceLoginManager medicalDeviceLoginManager;
        
        private MELTAZA.ELNOREN.Data.TranslationsBindableWrapper translations;
        
        public MdLogonDialog() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The fields are assigned before InitializeComponent because loading the XAML completes
        /// initialization and calls OnInitialized, which reads action and informationManager.
        /// </summary>
        public MdLogonDialog(MELTAZA.ELNOREN.Data.IInformationManager informationManager, MELTAZA.ELNOREN.Plugins.IDSPluginAction action, MELTAZA.ELNOREN.Plugins.IDSPluginActionResponse response) {
            this.informationManager = informationManager;
            this.action = action;
            this.response = response;
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Shown in the window title and in the invalid-log-on message. The name passed to
        /// CheckPassword is read from the action data instead.
        /// </summary>
        public string ApplicationName { get; set; }

        public MELTAZA.ELNOREN.Data.TranslationsBindableWrapper Translations {
            get {
                return this.translations;
            }
            // Setting this relabels the controls at once, so ApplicationName should already hold
            // its value or the title is built without it.
            set {
                this.translations = value;
                this.Translate();
            }
        }
        
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

            // The parameterless constructor leaves action null. In that case no user list is
            // loaded and medicalDeviceLoginManager is never created.
            if (this.action != null) {
                var protectedPluginId = this.action.GetActionDataValue("ProtectedPluginID") as string;
                this.medicalDeviceLoginManager = new MedicalDeviceLoginManager(this.informationManager, protectedPluginId);

                // The combo box lists the manager's deduplicated user items. The log-on check uses
                // the typed text, not the selected item.
                var listViewable = this.medicalDeviceLoginManager.UserItemsNoDuplicates;

                this.CboUsername.ItemsSource = listViewable;

                var defaultUser = this.action.GetActionDataValue("DefaultUser") as string;

                if (!string.IsNullOrEmpty(defaultUser)) {
                    // Matching is by exact UserName. If no item matches, FirstOrDefault gives null
                    // and nothing is selected, so Window_Loaded focuses the combo box instead of
                    // the password.
                    this.CboUsername.SelectedItem = listViewable.FirstOrDefault(x => x.UserName == defaultUser);
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonLogOn_Click(object sender, RoutedEventArgs e) {
            // DialogResult stays null for every outcome except Valid, so the dialog remains open
            // after an error message and the user can try again.
            this.DialogResult = null;

            var protectedPluginId = this.action.GetActionDataValue("ProtectedPluginID") as string;
            var applicationName = this.action.GetActionDataValue("ApplicationName") as string;

            // MedicalDeviceLoginManager gets the current translations before CheckPassword runs.
            this.medicalDeviceLoginManager.Translations = this.Translations;

            // The name's characters are checked before any password check. A failing name shows an
            // error and clears the password without consulting the manager.
            if (MedicalDeviceLoginManager.Characters0_255Check(this.CboUsername.Text)) {
                var passwordCheckResult = this.medicalDeviceLoginManager.CheckPassword(applicationName, protectedPluginId,
                        this.CboUsername.Text, this.TextPassword.Password);

                if (passwordCheckResult == PasswordCheckResult.Valid) {
                    // These four values are written before DialogResult becomes true, so the
                    // caller sees them once the dialog returns.
                    this.response.SetResponseDataValue("SecurityLevel", this.medicalDeviceLoginManager.SecurityLevel);
                    this.response.SetResponseDataValue("ProgKey", this.medicalDeviceLoginManager.ProgKey);
                    this.response.SetResponseDataValue("LoggedOnUser", this.CboUsername.Text);
                    this.response.SetResponseDataValue("TrainingPassword", this.medicalDeviceLoginManager.TrainingPassword);


                    // Setting DialogResult to true closes a window shown with ShowDialog.
                    this.DialogResult = true;
                }
                else if (passwordCheckResult == PasswordCheckResult.Invalid) {
                    this.InalidUserOrPasswordMessage();
                    // The password is cleared for an invalid result but left as typed for
                    // DuplicateUser. Results other than these three change nothing.
                    this.TextPassword.Password = string.Empty;
                }
                else if (passwordCheckResult == PasswordCheckResult.DuplicateUser) {
                    this.DuplicateUserMessage();
                }
            }
            else {
                this.InvalidCharactersUsedMessage();
                this.TextPassword.Password = string.Empty;
            }
        }

        private void InvalidCharactersUsedMessage() {
            MessageBox.Show(
                this.Translations[4116, "User name cannot accept characters which are not Unicode 0-255"].Text,
                this.Translations[4100, "Error Logging On"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void DuplicateUserMessage() {
            var title = this.Translations[88001, "Information"].Text;
            MessageBox.Show(
                this.Translations[4117,
                    "Several Unlock-PINs identified." + Environment.NewLine + "Please click OK and enter your latest Unlock-PIN."
                ].Text, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The %connection% placeholder is replaced with the ApplicationName property, not with the
        /// action data value.
        /// </summary>
        private void InalidUserOrPasswordMessage() {
            MessageBox.Show(
                this.Translations[4103, "Invalid user name or password.  Cannot log on: %connection%"].Text.Replace(
                        "%connection%", this.ApplicationName), this.Translations[4100, "Error Logging On"].Text,
                    MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Each text has its default given inline. The custom-title check runs even when there are
        /// no translations, so a non-empty DialogTitle from the action always replaces the built
        /// title.
        /// </summary>
        private void Translate() {
            if (this.Translations != null) {
                this.lblPassword.Content = this.Translations[4105, "Unlock Pin or Password"].TextWithColon;
                this.lblUserName.Content = this.Translations[99004, "Username"].TextWithColon;
                this.ButtonCancel.Content = this.Translations[104, "Cancel"].Text;
                this.ButtonLogOn.Content = this.Translations[4000, "Log-on"].Text;
                this.LabelPasswordHint.Text = this.Translations[4009, "Note: Unlock-PINs/Passwords are case-sensitiv"].TextWithFullStop;
                this.CheckBoxShowPassword.Content = this.Translations[4118, "Show Password"].Text;

                // For example, with ApplicationName set to "X" the title becomes the Log-on text
                // with a colon, then a space and "X".
                if (!string.IsNullOrEmpty(this.ApplicationName)) {
                    this.Title = this.Translations[4000, "Log-on"].TextWithColon + " " + this.ApplicationName;
                }
                else {
                    this.Title = this.Translations[4000, "Log-on"].Text;
                }

                // The eye icon starts in the show-password state, so its tooltip offers to show
                // the password.
                this.ImageShowPassword.ToolTip = this.ShowPassword();
            }

            var customTitle = this.action != null ? this.action.GetActionDataValue("DialogTitle") as string : null;

            if (!string.IsNullOrEmpty(customTitle)) {
                this.Title = customTitle;
            }
        }

        /// <summary>
        /// Puts the caret where input is expected: in the password when a default user was
        /// preselected, otherwise in the user name.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (this.CboUsername.SelectedItem != null) {
                if (this.TextPassword.Focusable) {
                    this.TextPassword.Focus();
                }
            }
            else if (this.CboUsername.Focusable) {
                this.CboUsername.Focus();
            }
        }

        /// <summary>
        /// The PasswordBox and the plain TextBox hold the same password. Whichever one becomes
        /// visible first receives the other's text.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e) {
            this.TextBoxPassword.Text = this.TextPassword.Password;
            this.TextPassword.Visibility = Visibility.Hidden;
            this.TextBoxPassword.Visibility = Visibility.Visible;
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e) {
            this.TextPassword.Password = this.TextBoxPassword.Text;
            this.TextPassword.Visibility = Visibility.Visible;
            this.TextBoxPassword.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// While the plain box is visible, its edits are copied into the PasswordBox, so the log-on
        /// check, which reads TextPassword.Password, sees them.
        /// </summary>
        private void TextBoxPassword_OnTextChanged(object sender, TextChangedEventArgs e) {
            if (this.TextBoxPassword.Visibility == Visibility.Visible) {
                this.TextPassword.Password = this.TextBoxPassword.Text;
            }
        }

        /// <summary>
        /// Once the text is longer than 24 characters, only the Back, Delete, Left and Right keys
        /// get through, so typing stops at 25 characters.
        /// </summary>
        private void CboUsername_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (this.CboUsername.Text.Length > 24 && (
                   e.Key != System.Windows.Input.Key.Back
                && e.Key != System.Windows.Input.Key.Delete
                && e.Key != System.Windows.Input.Key.Right
                && e.Key != System.Windows.Input.Key.Left
            )) {
                e.Handled = true;
            }
        }

        private void CboUsername_TextChanged(object sender, TextChangedEventArgs e) {
            // Catches text that arrives without key presses, such as a paste. A 30-character paste
            // is cut to its first 25 characters.
            if (this.CboUsername.Text.Length > 25) {
                this.CboUsername.Text = this.CboUsername.Text.Substring(0, 25);
            }
        }

        /// <summary>
        /// The hidden control shows the current state. If the PasswordBox is hidden, the password
        /// is on display, so this click hides it again and swaps the icon and tooltip to offer the
        /// opposite action.
        /// </summary>
        private void ImageShowPassword_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (this.TextPassword.Visibility == Visibility.Hidden) {
                this.TextPassword.Password = this.TextBoxPassword.Text;
                this.TextPassword.Visibility = Visibility.Visible;
                this.TextBoxPassword.Visibility = Visibility.Hidden;
                this.ImageShowPassword.Source = this.LoadVisibleImage();
                this.ImageShowPassword.ToolTip = this.ShowPassword();
            }
            else {
                this.TextBoxPassword.Text = this.TextPassword.Password;
                this.TextPassword.Visibility = Visibility.Hidden;
                this.TextBoxPassword.Visibility = Visibility.Visible;
                this.ImageShowPassword.Source = this.LoadInvisibleImage();
                this.ImageShowPassword.ToolTip = this.HidePassword();
            }
        }

        /// <summary>
        /// Builds a new tooltip from Translations on each call. It reads Translations directly, so
        /// it relies on that property having been set.
        /// </summary>
        private ToolTip ShowPassword() {
            return new ToolTip {
                Content = this.Translations[4118, "Show Password"].Text
            };
        }

        private ToolTip HidePassword() {
            return new ToolTip {
                Content = this.Translations[4119, "Hide Password"].Text
            };
        }

        private BitmapImage LoadInvisibleImage() {
            // A relative pack URI into the resources of the main assembly.
            return new BitmapImage(new Uri("/DataStation6;component/Images/invisible-16.ico", UriKind.Relative));
        }

        /// <summary>
        /// Uses the same relative pack URI form as LoadInvisibleImage, pointing to the visible
        /// icon.
        /// </summary>
        private BitmapImage LoadVisibleImage() {
            return new BitmapImage(new Uri("/DataStation6;component/Images/visible-16.ico", UriKind.Relative));
        }
    }

    public partial class MdPersonalPasswordDialog : System.Windows.Window {
        
        private MELTAZA.ELNOREN.Data.TranslationsBindableWrapper translations;
        
        public MdPersonalPasswordDialog() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Set only when the two entries pass PasswordValid, so it stays null after Cancel.
        /// </summary>
        public string PersonalPassword { get; private set; }

        /// <summary>
        /// Put in place of %username% in the title when Translations is assigned, so set it first.
        /// </summary>
        public string UserName { get; set; }

        public MELTAZA.ELNOREN.Data.TranslationsBindableWrapper Translations {
            get {
                return this.translations;
            }
            set {
                this.translations = value;
                this.Translate();
            }
        }
        
        private void Translate() {
            if (this.Translations != null) {
                this.lblPassword.Content = this.Translations[4003, "Password"].Text;
                this.lblPasswordRepeat.Content = this.Translations[4106, "Repeat Password"].Text;
                this.TextInfo.Text =
                    this.Translations[4111, "This application requires a password. Please enter a password of your choice."].Text;
                this.ButtonCancel.Content = this.Translations[104, "Cancel"].Text;
                this.ButtonOK.Content = this.Translations[103, "OK"].Text;
                            
                this.Title = this.Translations[4112, "Entering password for %username%"].Text
                                .Replace("%username%", this.UserName);
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e) {
            this.AcceptPassword();
        }

        private void AcceptPassword()
        {
            this.DialogResult = null;

            // On failure PasswordValid has already shown its message, and the dialog stays open
            // for another try.
            if (this.PasswordValid() == true)
            {
                this.PersonalPassword = this.FirstPassword.Password;
                this.DialogResult = true;
                this.Close();
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Checks in a fixed order and shows one message for the first failure: empty first entry,
        /// empty second entry, different lengths, fewer than 6 characters, then an ordinal
        /// comparison. Returns true only if every check passes.
        /// </summary>
        private bool PasswordValid() {
            var result = false;
            var firstPassword = this.FirstPassword.Password;
            var secondpassword = this.SecondPassword.Password;

            if (!string.IsNullOrEmpty(firstPassword)) {
                if (!string.IsNullOrEmpty(secondpassword)) {
                    // Different lengths are reported as a mismatch before the minimum length is
                    // checked. "abc" and "abcd" give the mismatch message, while "abc" and "abc"
                    // give the minimum-length message.
                    if (firstPassword.Length == secondpassword.Length) {
                        if (firstPassword.Length >= 6) {
                            // The ordinal comparison is case-sensitive: "abcdef" and "abcdeF" pass
                            // the length checks but fail here.
                            if (string.Compare(firstPassword, secondpassword, StringComparison.Ordinal) == 0) {
                                result = true;
                            }
                            else {
                                MessageBox.Show(this.Translations[4114,
                                    "The new passwords do not match. Please retype the new password"]
                                    .Text);
                            }
                        }
                        else {
                            MessageBox.Show(
                                this.Translations[4115, "The minimum length of  the password is %pwdminlength% characters."].Text.Replace(
                                        "%pwdminlength%", "6"));
                        }
                    }
                    else {
                        MessageBox.Show(this.Translations[4114,
                            "The new passwords do not match. Please retype the new password"].Text);
                    }
                }
                else {
                    MessageBox.Show(this.Translations[4114,
                        "The new passwords do not match. Please retype the new password"].Text);
                }
            }
            else {
                MessageBox.Show(this.Translations[4109, "Please enter a password!"].Text);
            }

            return result;
        }

        private void MdPersonalPasswordDialog_OnLoaded(object sender, RoutedEventArgs e) {
            this.FirstPassword.Focus();
        }

        /// <summary>
        /// Enter in the first box moves focus to the second instead of submitting.
        /// </summary>
        private void FirstPassword_OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if(e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Return) { this.SecondPassword.Focus(); e.Handled = true; }
        }

        /// <summary>
        /// Enter in the second box runs the same acceptance as the OK button.
        /// </summary>
        private void SecondPassword_OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Return) { this.AcceptPassword(); e.Handled = true; }
        }
    }
}
