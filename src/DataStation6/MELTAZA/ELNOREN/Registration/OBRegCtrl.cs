/*
 * Registration panel that loads a product's stored registration details, binds them to the form
 * and checks a licence key and product code through an OBRegistrationManager. The host sets the
 * application and version properties, attaches RequestTranslation, then calls Initialize.
 * Initialize translates the labels, builds the manager from those properties and loads the details
 * into regDetails, which becomes the DataContext. Later edits to regDetails are copied into the
 * manager's registration wrapper by regDetails_PropertyChanged, and the button handlers save the
 * product code before any clipboard, email, preview or print action. Status texts are appended to
 * a shared message buffer, and each change is announced through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.Galmevia.Registration;
using System.ComponentModel;
using MELTAZA.Registration;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Registration
{
    /// <summary>
    /// Interaction logic for OBRegCtrl.xaml
    /// </summary>
    public partial class OBRegCtrl : INotifyPropertyChanged, IOBRegCtrl
    {
        /// <summary>
        /// Created by ShowRegistrationDetails and used as the DataContext, so every method that
        /// reads it needs Initialize to have run first.
        /// </summary>
        private RegistrationDetails regDetails;
        /// <summary>
        /// Built in Initialize from the control's public properties. Their values are assigned once
        /// there, so reassigning ApplicationCode or the others afterwards is not passed on.
        /// </summary>
        private OBRegistrationManager registrationManager;
        /// <summary>
        /// Accumulates every status line. It is created in OBRegCtrl_OnInitialized, so Messages
        /// cannot be read or set before that handler has run.
        /// </summary>
        private StringBuilder sbMessages;

        public OBRegCtrl()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised through OnRequestTranslation for each label and message text. Handlers must be
        /// attached before Initialize, because Initialize translates the labels immediately.
        /// </summary>
        public event EventHandler<TranslationEventArgs> RequestTranslation;

        /// <summary>
        /// The registration code for the application we are using
        /// </summary>
        public string ApplicationCode { get; set; }

        public string ApplicationName { get; set; }
        /// <summary>
        /// Registration information for the company
        /// </summary>
        public Dictionary<string, string> CompanyDetails { get; set; }

        public string Editions { get; set; }

        /// <summary>
        /// A value above zero makes ShowRegistrationDetails use ProductCode and load the licence
        /// key stored for this edition. Zero or less lets the manager determine the edition
        /// instead.
        /// </summary>
        public int Edition { get; set; }

        /// <summary>
        /// Has this application been registered?
        /// </summary>
        public bool IsRegisteredApplication { get; private set; }

        /// <summary>
        /// The program gives us messages when something happens
        /// </summary>
        public string Messages
        {
            get { return sbMessages.ToString(); }
            // Assignment appends rather than replaces: each value becomes a new line, so assigning
            // string.Empty adds a blank line and earlier text stays. Every assignment raises
            // PropertyChanged for Messages, which the hosting dialog uses to refresh its message
            // box.
            set
            {
                sbMessages.AppendLine(value);
                OnPropertyChanged("Messages");
            }
        }

        /// <summary>
        /// The ident code for the current edition
        /// </summary>
        public int CurrentEdition { get; set; }
        private string productCode;

        /// <summary>
        /// The product code we get back from the registration manager
        /// </summary>
        public string ProductCode
        {
            get { return this.productCode; }
            // ShowRegistrationDetails copies this value into regDetails only when Edition is above
            // zero. Edits made in the form do not flow back into this property.
            set { this.productCode = value; OnPropertyChanged("ProductCode"); }
        }
        /// <summary>
        /// The version number for product codes
        /// </summary>
        public string ProductCodeVersion { get; set; }

        /// <summary>
        /// The program version number
        /// </summary>
        public string ProgramVersion { get; set; }

        public string RegisteredApplication { get; set; }

        #region Public Functions
        /// <summary>
        /// Firstly, you need to set the application and version details
        /// </summary>
        public void Initialize()
        {
            // Labels are translated first, which needs RequestTranslation already attached. The
            // manager must exist before ShowRegistrationDetails, which loads everything through
            // it.
            Translate();
            registrationManager = new OBRegistrationManager
                                      {
                                          ProductCodeVersion = ProductCodeVersion,
                                          ProgramVersion = ProgramVersion,
                                          ApplicationCode = ApplicationCode,
                                          ApplicationName = ApplicationName,
                                          Editions = Editions,
                                          CompanyDetails = CompanyDetails,
                                      };

            ShowRegistrationDetails();
        }

        /// <summary>
        /// validate whether the current licence key and product code is valid
        /// </summary>
        /// <returns></returns>
        public bool ValidateRegistration()
        {
            // Adds a blank separator line before this check's messages, because the Messages
            // setter never clears earlier text.
            Messages = string.Empty;
            // A badly formed code stops here with the format message, without calling the manager.
            if (!ValidateProductCodeFormat(regDetails.ProductCode))
            {
                return false;
            }

            // Needs Initialize to have run, because both regDetails and registrationManager are
            // set there. The manager's own messages are then appended to this control's buffer.
            var result = registrationManager.ValidateRegistration(regDetails.LicenceKey, regDetails.ProductCode);
            Messages = registrationManager.Messages;
            return result;
        }

        /// <summary>
        /// validate a registration stored in the OBRegistrationDetails object
        /// </summary>
        /// <param name="regDet"></param>
        /// <returns></returns>
        public bool ValidateRegistration(RegistrationDetails regDet)
        {
            // Unlike the overload above, this skips the format check and does not copy the
            // manager's messages into Messages.
            return registrationManager.ValidateRegistration(regDet.LicenceKey, regDet.ProductCode);
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Validates the format of the product code
        /// </summary>
        /// <param name="productcode"></param>
        /// <returns></returns>
        private bool ValidateProductCodeFormat(string productcode)
        {
            // Accepts only a 17-character code whose first hyphen is at index 8. For example,
            // ABCDEFGH-12345678 passes, while ABCDEFG-123456789 (hyphen at 7) and ABCDEFGH-1234567
            // (16 characters) both fail. The code must not be null, since it is used directly.
            var result = productcode.ToCharArray().Length == 17;
            if (!productcode.Contains('-'))
            {
                result = false;
            }

            // IndexOf finds only the first hyphen, so a code with its first hyphen at 8 passes
            // this test even if it has more hyphens later.
            if (productcode.IndexOf('-') != 8)
            {
                result = false;
            }

            if (!result)
            {
                // The same text is appended whichever rule failed.
                Messages = "Product Code is in Invalid Format";
            }

            return result;
        }

        private void AvailableCountries()
        {
            
            // ComboCountries_SelectionChanged expects the items supplied here to be RegionInfo
            // objects.
            var regions = OBRegistrationTools.AvailableCountries();
            ComboCountries.ItemsSource = regions;
        }

        #endregion

        private void ButtonCopyClipboard_Click(object sender, RoutedEventArgs e)
        {

            // Starts with the failure text and replaces it only when both the product code save
            // and the clipboard send report success. An exception's message replaces either text.
            var sText = "Data was not sent to the clipboard." + Environment.NewLine + "Please check your product code and user details.";
            try
            {
                // The product code is saved before every output action, and a failed save skips
                // the action.
                if (registrationManager.SaveProductCode(regDetails.ProductCode))
                {
                    if (registrationManager.DoSendRegistration2Clipboard(regDetails))
                    {
                        sText = "Data was sent to the clipboard.";
                    }
                }
            }
            catch (Exception exception)
            {
                sText = exception.Message;
            }

            // Whatever the outcome, one status text is appended.
            Messages = sText;

        }

        private void ButtonEmailReg_Click(object sender, RoutedEventArgs e)
        {
            // Same save-then-send pattern as the clipboard handler, here for email.
            var sText = "Data was not sent via email." + Environment.NewLine + "Please check your product code and user details.";
            try
            {
                if (registrationManager.SaveProductCode(regDetails.ProductCode))
                {
                    if (registrationManager.DoSendRegistrationByEmail(regDetails))
                    {
                        sText = "Sending registration data via email.";
                    }
                }
            }
            catch (Exception exception)
            {
                sText = exception.Message;
            }

            Messages = sText;
        }

        /// <summary>
        /// Start a new registration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonNewRegistration_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the form for editing. Once IsRegisteredApplication is false, the dialog's
            // Apply button validates again instead of reporting an existing registration.
            IsRegisteredApplication = false;
            SetFieldsToReadOnly(false);
        }

        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern with the preview action: the failure text stays unless both the save
            // and the preview report success.
            var sText = "No preview available." + Environment.NewLine + "Please check your product code and user details.";
            try
            {
                if (registrationManager.SaveProductCode(regDetails.ProductCode))
                {
                    if (registrationManager.DoPreviewRegistration(regDetails))
                    {
                        sText = "Registration preview.";
                    }
                }
            }
            catch (Exception exception)
            {
                sText = exception.Message;
            }

            Messages = sText;
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            // Save first, then print; the failure text stays unless both steps report success.
            var sText = "Unbale to send registration details to the printer." + Environment.NewLine + "Please check your product code and user details.";
            try
            {
                if (registrationManager.SaveProductCode(regDetails.ProductCode))
                {
                    if (registrationManager.DoSendRegistration2Printer(regDetails))
                    {
                        sText = "Sent registration details to the printer.";
                    }
                }
            }
            catch (Exception exception)
            {
                sText = exception.Message;
            }

            Messages = sText;
        }

        private void ComboCountries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, or an item that is not a RegionInfo, leaves regDetails.Country
            // unchanged. Otherwise the two-letter region name is stored.
            var item = ComboCountries.SelectedItem as RegionInfo;
            if (item != null)
            {
                regDetails.Country = item.TwoLetterISORegionName;
            }
        }

        /// <summary>
        /// Shows the result of a licence check in the messages
        /// </summary>
        /// <param name="licenceResult"></param>
        private void HandleLicenseCheckResult(eLicenseCheckResult licenceResult)
        {
            // Starts as not registered, so every outcome except eOK leaves the flag false,
            // including a missing wrapper.
            IsRegisteredApplication = false;
            string text;

            IWOBR6RUNT wobrwrapper = registrationManager.RegistrationWrapper;
            // Without a wrapper no message is produced at all. Result values not listed in the
            // switch also add no text.
            if (wobrwrapper != null)
            {
                switch (licenceResult)
                {
                    case eLicenseCheckResult.eLicenseExpired:
                        {
                            text =
                                OnRequestTranslation(20032,
                                                    "Your licence for %ProductName% has expired on %Date%!");
                            // Placeholders are filled after translation, so a translated text must
                            // keep %ProductName% and %Date% for them to be replaced.
                            text = text.Replace("%ProductName%", wobrwrapper.ApplicationName);
                            text = text.Replace("%Date%", wobrwrapper.ExpiryDate.ToShortDateString());
                            Messages = text;
                            break;
                        }

                    case eLicenseCheckResult.eWrongVersion:
                        {
                            text = OnRequestTranslation(20033,
                                                        "This product version (%versionNumber%) has not yet been registered. ");
                            // Removes the placeholder together with its parentheses. The default
                            // text thus becomes "This product version  has not yet been
                            // registered. " with two spaces where the placeholder was.
                            text = text.Replace("(%versionNumber%)", string.Empty);
                            Messages = text;
                            break;
                        }

                    case eLicenseCheckResult.eOK:
                        {
                            // Locks the main inputs so the details of a registered application
                            // cannot be edited until a new registration is started.
                            SetFieldsToReadOnly(true);
                            text = OnRequestTranslation(20031, "{0} is registered.");
                            // With ApplicationName X the default becomes "X is registered."; a
                            // translated text must keep {0}.
                            Messages = String.Format(text, wobrwrapper.ApplicationName);
                            // When the wrapper reports expiry data, a second line is appended
                            // after the registered line, because Messages adds rather than
                            // replaces.
                            if (wobrwrapper.ExpiryData)
                            {
                                text =
                                    OnRequestTranslation(20034,
                                                        "Your licence for %ProgramName% will expire on %Date%.");
                                text = text.Replace("%ProgramName%", wobrwrapper.ApplicationName);
                                text = text.Replace("%Date%", wobrwrapper.ExpiryDate.ToShortDateString());
                                Messages = text;
                            }

                            // The only path in this method that marks the application as
                            // registered.
                            IsRegisteredApplication = true;

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// handler for registration exceptions
        /// </summary>
        /// <param name="ex"></param>
        private void HandleObRegistrationException(OBRegistrationException ex)
        {
            // Two specific codes get their own texts. Every other code falls back to the
            // not-registered text with the version placeholder removed.
            if (ex.Code == -2146434544)
            {
                // Points the user to the registration folder under the machine's common
                // application data folder.
                var sAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EvvoDor\Registration");
                var sText = "Could not select the current edition. Please check whether the current editon is specified in one of the registration files (*.obr). See in " + sAppDataFolder + ".";

                Messages = sText;
            }
            else if (ex.Code == -2147483599)
            {
                Messages = "The user code relevant data could not be verified.";
            }
            else
            {
                var sText = OnRequestTranslation(20033, "This product version (%versionNumber%) has not yet been registered. ");
                sText = sText.Replace("(%versionNumber%)", string.Empty);
                Messages = sText;
            }
            

        }

        private void OBRegCtrl_OnInitialized(object sender, EventArgs e)
        {
            // Creating the buffer here means Messages works only once this handler has run.
            // Filling the countries here gives ShowRegistrationDetails a list to select the stored
            // country from.
            sbMessages = new StringBuilder();
            AvailableCountries();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Ask for a translation of UI Texts
        /// </summary>
        /// <param name="textId">ID for the text</param>
        /// <param name="defaultText">Default text, if the translation is not available</param>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            // With no subscriber the default text comes back unchanged. Otherwise the result is
            // whatever Text holds after every handler has run, so with several subscribers the
            // last assignment wins.
            string result = defaultText;
            if (this.RequestTranslation != null)
            {
                TranslationEventArgs eventArgs = new TranslationEventArgs(textId, defaultText);
                this.RequestTranslation(this, eventArgs);
                result = eventArgs.Text;
            }
            
            return result;
        }

        /// <summary>
        /// Prevent the user from changing text once the registration has been carried out.
        /// </summary>
        /// <param name="readOnly"></param>
        private void SetFieldsToReadOnly(bool readOnly)
        {
            // Only these seven inputs are toggled. The country combo is disabled rather than made
            // read-only, so it takes the inverted flag.
            this.TextCompanyName.IsReadOnly = readOnly;
            this.TextAddress.IsReadOnly = readOnly;
            this.TextPostCode.IsReadOnly = readOnly;
            this.TextCity.IsReadOnly = readOnly;
            this.ComboCountries.IsEnabled = !readOnly;
            this.TextProductCode.IsReadOnly = readOnly;
            this.TextLicenceKey.IsReadOnly = readOnly;
        }

        private void ShowRegistrationDetails()
        {
            // Loads the saved details first. The product code and licence key are then overwritten
            // according to Edition.
            regDetails = registrationManager.LoadRegistrationDetails();

            // Example: Edition 2 uses the ProductCode passed in and the licence key stored for
            // edition 2. Edition 0 lets the manager choose the edition, records it in
            // CurrentEdition and loads both values for it.
            if (Edition > 0)
            {
                regDetails.ProductCode = productCode;
                regDetails.LicenceKey = registrationManager.LoadLicenceKey(Edition);
            }
            else
            {
                this.CurrentEdition = registrationManager.DefineProductId();

                regDetails.ProductCode = registrationManager.LoadProductCode(this.CurrentEdition);
                regDetails.LicenceKey = registrationManager.LoadLicenceKey(this.CurrentEdition);

            }
            registrationManager.LoadRegistrationDetailsFromHomeCompanyDetails(regDetails);
            if (!string.IsNullOrEmpty(regDetails.Country))
            {
                // Nothing is selected here when no country is stored.
                ComboCountries.SelectedValue = regDetails.Country.ToUpper();
            }

            // Attached after all the loading assignments above, so only later changes are
            // forwarded to the wrapper.
            regDetails.PropertyChanged += regDetails_PropertyChanged;

            // Makes regDetails the binding source for the form.
            DataContext = regDetails;

        }

        private void Translate()
        {
            // Each label keeps its default English text when no translation handler is attached.
            // The numbers are the text ids passed to that handler.
            LblCustomerNumber.Content = OnRequestTranslation(20023, "Customer number");
            LblCompanyName.Content = OnRequestTranslation(20002, "Company name");
            LblContactPerson.Content = OnRequestTranslation(20003, "Contact person");
            LblAddress.Content = OnRequestTranslation(20004, "Address");
            LblPostcode.Content = OnRequestTranslation(20009, "Postcode");
            LblCity.Content = OnRequestTranslation(20007, "City");
            LblCountry.Content = OnRequestTranslation(20010, "Country");
            LblCounty.Content = OnRequestTranslation(20008, "County");
            LblPhone.Content = OnRequestTranslation(20024, "Phone");
            LblFax.Content = OnRequestTranslation(23022, "Fax");
            LblEmail.Content = OnRequestTranslation(23024, "Email");
            LblProductCode.Content = OnRequestTranslation(20025, "Product code");
            LblLicenceKey.Content = OnRequestTranslation(20026, "Licence key");
            ButtonEmailReg.Content = OnRequestTranslation(20027, "Registration via Email");
            ButtonCopyClipboard.Content = OnRequestTranslation(20028, "Copy to clipboard");
            ButtonPreview.Content = OnRequestTranslation(2024, "Preview");
            ButtonPrint.Content = OnRequestTranslation(20029, "Print registration");
            ButtonNewRegistration.Content = OnRequestTranslation(20030, "New registration");
        }

        /// <summary>
        /// Keeps the registration wrapper in step with the edited details.
        /// 
        /// Remember to check that the property we changed has already been assigned, otherwise we'll get irritating errors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void regDetails_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each guard skips silently, so a change raised while the manager or wrapper is
            // missing is not forwarded.
            if (registrationManager != null)
            {
                if (registrationManager.RegistrationWrapper != null)
                {
                    if (regDetails != null)
                    {
                        IWOBR6RUNT wrapper = registrationManager.RegistrationWrapper;

                        // Maps each regDetails property to its wrapper field; for example, editing
                        // City sets udCity and StreetName sets udAddress. Any other property name
                        // is ignored.
                        if (e.PropertyName.StrEq("ContactPerson"))
                        {
                            wrapper.udAttention = regDetails.ContactPerson;
                        }
                        else if (e.PropertyName.StrEq("CompanyName"))
                        {
                            wrapper.udCompanyName = regDetails.CompanyName;
                        }
                        else if (e.PropertyName.StrEq("StreetName"))
                        {
                            wrapper.udAddress = regDetails.StreetName;
                        }
                        else if (e.PropertyName.StrEq("PostCode"))
                        {
                            wrapper.udZIP = regDetails.PostCode;
                        }
                        else if (e.PropertyName.StrEq("City"))
                        {
                            wrapper.udCity = regDetails.City;
                        }
                        else if (e.PropertyName.StrEq("Country"))
                        {
                            wrapper.udCountryCode = regDetails.Country;
                        }
                        else if (e.PropertyName.StrEq("CustomerNumber"))
                        {
                            wrapper.udCustomerNo = regDetails.CustomerNumber;
                        }
                        else if (e.PropertyName.StrEq("County"))
                        {
                            wrapper.udStateCounty = regDetails.County;
                        }
                        else if (e.PropertyName.StrEq("Phone"))
                        {
                            wrapper.udTelephone = regDetails.Phone;
                        }
                        else if (e.PropertyName.StrEq("Fax"))
                        {
                            wrapper.udFax = regDetails.Fax;
                        }
                        else if (e.PropertyName.StrEq("Email"))
                        {
                            wrapper.udEMail = regDetails.Email;
                        }

                    }
                }
            }
        }

        public void RegisterApplicationSelectionChanged(RegisterableProduct product)
        {
            
        }
    }
}
