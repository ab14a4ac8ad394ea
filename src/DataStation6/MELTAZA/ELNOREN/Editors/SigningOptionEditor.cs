/*
 * Shows two prompt choices, for signing and for startup, each as a pair of radio buttons. The
 * CanOverrideSigningBehaviour right decides whether the buttons can be edited. Authorised users
 * see values from GetSetting with the buttons enabled. Other users see values read straight from
 * the Application source, with the buttons disabled and a translated tooltip explaining why. On
 * save, only authorised users' choices are compared with the current GetSetting values. Any that
 * differ are written to ApplicationUser and copied into BindableItem_ApplicationState, and the
 * source is saved once only if something changed.
 */
using MELTAZA.ELNOREN.Data;
namespace MELTAZA.ELNOREN.Editors
{
    using System.Windows;

    public partial class SigningOptionEditor : DocumentEditor
    {
        public SigningOptionEditor()
        {
            this.InitializeComponent();
        }
        public override string DisplayName
        {
            get
            {
                return base.GetTranslation(99030, "Signing");
            }
        }
        public override string GroupDisplayName
        {
            get
            {
                return base.GetTranslation(99015, "Standard Data Station Options");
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
                return "SigningOptionEditor";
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

        protected override string TextDBPath {
            get {
                return "DS6.dat";
            }
        }

        protected override bool InitialiseAdditional()
        {
            bool result = base.InitialiseAdditional();
            if(Authoriser.IsAuthorisedTo("CanOverrideSigningBehaviour"))
            {
                // set signing setting				
                bool signingAlwaysPrompt = (bool)GetSetting("SigningAlwaysPrompt", false);
                // The two buttons are set as complements, so exactly one of each pair is checked.
                // Tooltips are cleared so that no administrator message is left on an editable
                // button.
                rbSigningAlwaysPrompt.IsChecked = signingAlwaysPrompt;
                rbSigningNeverPrompt.IsChecked = !signingAlwaysPrompt;
                rbSigningAlwaysPrompt.IsEnabled = true;
                rbSigningNeverPrompt.IsEnabled = true;
                rbSigningAlwaysPrompt.ToolTip = null;
                rbSigningNeverPrompt.ToolTip = null;
                // set startup setting
                bool startUpAlwaysPrompt = (bool)GetSetting("StartupAlwaysPrompt", false);
                rbStartupAlwaysPrompt.IsChecked = startUpAlwaysPrompt;
                rbStartupNeverPrompt.IsChecked = !startUpAlwaysPrompt;
                rbStartupAlwaysPrompt.IsEnabled = true;
                rbStartupNeverPrompt.IsEnabled = true;
                rbStartupAlwaysPrompt.ToolTip = null;
                rbStartupNeverPrompt.ToolTip = null;
            }
            else
            {
                // check if prev version has these options selected
                bool signingAlwaysPrompt = (bool)GetSettingFromSource("SigningAlwaysPrompt", false, SettingSource.Application);
                // Only the Application source is read here, so a value stored under
                // ApplicationUser is not what this branch shows.
                rbSigningAlwaysPrompt.IsChecked = signingAlwaysPrompt;
                rbSigningNeverPrompt.IsChecked = !signingAlwaysPrompt;
                // The buttons are disabled, and the same translated tooltip on both explains that
                // only an administrator can change the setting.
                rbSigningAlwaysPrompt.IsEnabled = false;
                rbSigningNeverPrompt.IsEnabled = false;
                rbSigningAlwaysPrompt.ToolTip = GetTranslation(99023, "This setting can only be changed by an administrator");
                rbSigningNeverPrompt.ToolTip = GetTranslation(99023, "This setting can only be changed by an administrator");
                // check if prev version has these options selected
                bool startupAlwaysPrompt = (bool)GetSettingFromSource("StartupAlwaysPrompt", false, SettingSource.Application);
                // The startup pair follows the same pattern as the signing pair: read from
                // Application, then locked.
                rbStartupAlwaysPrompt.IsChecked = startupAlwaysPrompt;
                rbStartupNeverPrompt.IsChecked = !startupAlwaysPrompt;
                rbStartupAlwaysPrompt.IsEnabled = false;
                rbStartupNeverPrompt.IsEnabled = false;
                rbStartupAlwaysPrompt.ToolTip = GetTranslation(99023, "This setting can only be changed by an administrator");
                rbStartupNeverPrompt.ToolTip = GetTranslation(99023, "This setting can only be changed by an administrator");
            }
            return result;
        }
        public override void HandleSaveComplete()
        {
            base.HandleSaveComplete();
            // This flag decides whether the final save runs. Users without the right never set it,
            // so for them nothing is written or saved.
            bool changed = false;
            // need to check if preferences are changed

            if(Authoriser.IsAuthorisedTo("CanOverrideSigningBehaviour"))
            {
                // check if the data layer value of sign is different
                bool signingAlwaysPrompt = (bool)GetSetting("SigningAlwaysPrompt", false);
                // IsChecked is a bool?, so the comparison is lifted: null differs from both true
                // and false and passes this check, but the HasValue test below then skips the
                // write.
                if (rbSigningAlwaysPrompt.IsChecked != signingAlwaysPrompt)
                {
                    if(rbSigningAlwaysPrompt.IsChecked.HasValue)
                    {
                        SetSetting("SigningAlwaysPrompt", rbSigningAlwaysPrompt.IsChecked.Value, SettingSource.ApplicationUser);
                        // Besides the stored setting, the value is copied into
                        // BindableItem_ApplicationState under the same key.
                        BindableItem_ApplicationState["SigningAlwaysPrompt"].Value = rbSigningAlwaysPrompt.IsChecked.Value;
                        changed = true;
                    }
                }
                // check if the data layer value of startup settings is different
                bool startupAlwaysPrompt = (bool)GetSetting("StartupAlwaysPrompt", false);
                // The startup choice is checked in the same way as signing and sets the same
                // changed flag, so one save covers both settings.
                if (rbStartupAlwaysPrompt.IsChecked != startupAlwaysPrompt)
                {
                    if (rbStartupAlwaysPrompt.IsChecked.HasValue)
                    {
                        SetSetting("StartupAlwaysPrompt", rbStartupAlwaysPrompt.IsChecked.Value, SettingSource.ApplicationUser);
                        BindableItem_ApplicationState["StartupAlwaysPrompt"].Value = rbStartupAlwaysPrompt.IsChecked.Value;
                        changed = true;
                    }
                }
            }
            // save the settings
            if(changed) { SaveSettings(SettingSource.ApplicationUser); }
        }
    }
}
