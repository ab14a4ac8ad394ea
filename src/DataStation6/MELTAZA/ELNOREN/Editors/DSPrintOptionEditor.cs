/*
 * Edits three custom print settings (a use flag, a text and a logo path), all stored under the
 * ApplicationUser source. Each property setter acts only on a real change, passing the new value
 * to SetSetting and raising PropertyChanged. InitialiseAdditional loads the user values through
 * these setters. The Application-level CustomUse value and two authorisation rights then decide
 * whether the custom print panel stays editable. The logo button fills CustomLogoPath from a file
 * dialog, and HandleSaveComplete writes all three values again before a single save of the
 * ApplicationUser source.
 */
using MELTAZA.ELNOREN.Data;
namespace MELTAZA.ELNOREN.Editors
{
    using Microsoft.Win32;
    using System.IO;
    using System.Resources;
    using System.Windows;

    public partial class DSPrintOptionEditor : DocumentEditor
    {
        public DSPrintOptionEditor()
        {
            this.InitializeComponent();
        }
        public override string DisplayName
        {
            get
            {
                return base.GetTranslation(7000, "Print");
            }
        }
        public override string GroupDisplayName
        {
            get
            {
                return base.GetTranslation(99524, "Custom Print Options");
            }
        }

        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                return false;
            }
        }

        public override string EditorName
        {
            get {
                return "DSPrintOptionEditor";
            }
        }

        protected override string TextDBPath {
            get {
                return "DS6.dat";
            }
        }

        /// <summary>
        /// Do not use the standard Identity On Document Editor table.
        /// </summary>
        protected override bool UseDefaultEditorSpecificBinding
        {
            get {
                return false;
            }
        }

        #region Meta Data

        //******************************************************************

        string customText;
        /// <summary>
        /// Backs a bound control; a changed value goes to the ApplicationUser source right away,
        /// but disk saving waits for HandleSaveComplete.
        /// </summary>
        public string CustomText
        {
            get
            {
                return customText;
            }
            set
            {
                // String != compares by value, and null and empty are different, so going from
                // null to "" counts as a change and calls SetSetting.
                if (this.customText != value)
                {
                    this.customText = value;
                    SetSetting("CustomText", this.customText, SettingSource.ApplicationUser);
                    OnPropertyChanged("CustomText");
                }
            }
        }

        //******************************************************************

        string customLogoPath;
        public string CustomLogoPath
        {
            get
            {
                return customLogoPath;
            }
            set
            {
                if (this.customLogoPath != value)
                {
                    this.customLogoPath = value;
                    SetSetting("CustomLogoPath", this.customLogoPath, SettingSource.ApplicationUser);
                    OnPropertyChanged("CustomLogoPath");
                }
            }
        }

        //******************************************************************

        bool customUse;
        /// <summary>
        /// Same change-guarded pattern as the string properties; the field starts false, so
        /// assigning false does nothing.
        /// </summary>
        public bool CustomUse
        {
            get
            {
                return customUse;
            }
            set
            {
                if (this.customUse != value)
                {
                    this.customUse = value;
                    SetSetting("CustomUse", this.customUse, SettingSource.ApplicationUser);
                    OnPropertyChanged("CustomUse");
                }
            }
        }

        //*******************************************************************

        #endregion Meta Data

        protected override bool InitialiseAdditional() {
            bool result = base.InitialiseAdditional();

            // The Application-level CustomUse value is used below as a lock on the custom print
            // panel.
            bool prevCAN_CHANGE_CUSTOM_SETTINGS = (bool)GetSettingFromSource("CustomUse", false, SettingSource.Application);
            string prevCustomText = (string)GetSettingFromSource("CustomText", string.Empty, SettingSource.Application);
            string prevCustomLogoPath = (string)GetSettingFromSource("CustomLogoPath", string.Empty, SettingSource.Application);

            // Loading goes through the setters, so a loaded value that differs from the field's
            // initial value is also passed to SetSetting; for example a stored CustomText of ""
            // differs from the initial null and is written back.
            CustomUse = (bool)GetSettingFromSource("CustomUse", false, SettingSource.ApplicationUser);
            CustomText = (string)GetSettingFromSource("CustomText", "", SettingSource.ApplicationUser);
            CustomLogoPath = (string)GetSettingFromSource("CustomLogoPath", "", SettingSource.ApplicationUser);


            // Custom prints have to be set only by a super user
            bool allow_change_custom_prints = this.Authoriser.IsAuthorisedTo("AllowChangeCustomPrintSettings") || Authoriser.IsAuthorisedTo("DefaultDS6");
            
            // The panel is disabled if the Application-level CustomUse is true, or if the user has
            // neither right. For example, with that flag false and only DefaultDS6 granted, the
            // panel stays enabled.
            if(prevCAN_CHANGE_CUSTOM_SETTINGS ||  !allow_change_custom_prints)
            {
                spCustomPrint.IsEnabled = false;
                // tell the user that the custom printing can only be changed by the admin
                txtCustomPringMsg.Text = "Custom print cannot be defined. Please ask your administrator";
                txtCustomPringMsg.Visibility = Visibility.Visible;
            }            
            return result;            
        }



        /// <summary>
        /// Help locate a file on the hard drive.
        /// </summary>
        private void btnCustomLogo_Click(object sender, RoutedEventArgs e)
        {
            // The first filter entry limits the list to common image extensions; the second allows
            // any file.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files|*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.png;*.ico|All files|*.*";
            bool? result = openFileDialog.ShowDialog(Window.GetWindow(this));
            // ShowDialog returns null or false when the dialog is cancelled, and only an explicit
            // true updates the path.
            if (result.HasValue && result.Value == true)
            {
                // The chosen file name is made an absolute path, and the setter then stores it via
                // SetSetting.
                CustomLogoPath = Path.GetFullPath(openFileDialog.FileName);
            }
        }




        public override void HandleSaveComplete()
        {
            base.HandleSaveComplete();
            // All three values are written whether or not they changed, followed by one save of
            // the ApplicationUser source.
            SetSetting("CustomUse", CustomUse, SettingSource.ApplicationUser);
            SetSetting("CustomText", CustomText, SettingSource.ApplicationUser);
            SetSetting("CustomLogoPath", this.CustomLogoPath, SettingSource.ApplicationUser);                
            SaveSettings(SettingSource.ApplicationUser);            
        }
    }
}
