/*
 * Provides a WPF options page for general settings: language, standard or classic appearance, job
 * and patient list filters, reminders, the Windows user display, the home company and a
 * hide-jobs-before date. InitialiseAdditional reads each value from the settings layers, the
 * application state item and the per-user DSFrameworkManager.config file into the controls and
 * dependency properties, and fills the language and company lists. HandleSaveComplete compares
 * each control with its stored value, writes only the differences, and raises request flags on the
 * application state for restarts or refreshes. Language and appearance go straight to the config
 * file, while the other settings are saved through SaveSettings only when at least one of them
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for DSGeneralOptionEditor.xaml
    /// </summary>
    public partial class DSGeneralOptionEditor : DocumentEditor
    {
        /// <summary>
        /// Items source for the language box, filled once by PopulateAvailableLanguages; it is
        /// registered without metadata, so it stays null until that runs.
        /// </summary>
        public static readonly DependencyProperty AvailableLanguagesProperty = DependencyProperty.Register("AvailableLanguages",
        typeof(ObservableCollection<string>), typeof(DSGeneralOptionEditor));

        public ObservableCollection<string> AvailableLanguages
        {
            get { return (ObservableCollection<string>)GetValue(AvailableLanguagesProperty); }
            set { SetValue(AvailableLanguagesProperty, value); }
        }

        /// <summary>
        /// Companies offered as home company, filled by PopulateCandidateHomeCompanies and sorted
        /// by SimpleDisplayString; it is left null when the site root or its Companies folder is
        /// missing.
        /// </summary>
        public static readonly DependencyProperty CompanyItemsProperty = DependencyProperty.Register("CompanyItems",
        typeof(ObservableCollection<IInformationItem>), typeof(DSGeneralOptionEditor));

        public ObservableCollection<IInformationItem> CompanyItems
        {
            get { return (ObservableCollection<IInformationItem>)GetValue(CompanyItemsProperty); }
            set { SetValue(CompanyItemsProperty, value); }
        }

        /// <summary>
        /// Selected home company; null means none, and HandleSaveComplete saves null as Guid.Empty
        /// in HomeCompanyGUID.
        /// </summary>
        public static readonly DependencyProperty HomeCompanyItemProperty = DependencyProperty.Register("HomeCompanyItem",
        typeof(IInformationItem), typeof(DSGeneralOptionEditor));

        public IInformationItem HomeCompanyItem
        {
            get { return (IInformationItem)GetValue(HomeCompanyItemProperty); }
            set { SetValue(HomeCompanyItemProperty, value); }
        }

        #region Properties

        /// <summary>
        /// App specific language settings can exist for a user
        /// </summary>
        public static readonly DependencyProperty AppSpecificLanguagesExistProperty = DependencyProperty.Register("AppSpecificLanguagesExist", typeof(bool), typeof(DSGeneralOptionEditor));
        /// <summary>
        /// Set by CheckForAppSpecificLanguages during initialisation and cleared by
        /// RemoveAppSpecificLanguagesForUser after the reset button deletes the entries.
        /// </summary>
        public bool AppSpecificLanguagesExist
        {
            get { return (bool)GetValue(AppSpecificLanguagesExistProperty); }
            set { SetValue(AppSpecificLanguagesExistProperty, value); }
        }

        /// <summary>
        /// Standard mode is allowed
        /// </summary>
        public static readonly DependencyProperty StandardModeAllowedProperty = DependencyProperty.Register("StandardModeAllowed", typeof(bool), typeof(DSGeneralOptionEditor));
        /// <summary>
        /// Read from the application state item with a default of true when the key is absent; if
        /// there is no application state item it is never set and keeps the dependency property
        /// default of false.
        /// </summary>
        public bool StandardModeAllowed
        {
            get { return (bool)GetValue(StandardModeAllowedProperty); }
            set { SetValue(StandardModeAllowedProperty, value); }
        }

        /// <summary>
        /// Classic mode is allowed
        /// </summary>
        public static readonly DependencyProperty ClassicModeAllowedProperty = DependencyProperty.Register("ClassicModeAllowed", typeof(bool), typeof(DSGeneralOptionEditor));
        public bool ClassicModeAllowed
        {
            get { return (bool)GetValue(ClassicModeAllowedProperty); }
            set { SetValue(ClassicModeAllowedProperty, value); }
        }
        
        #endregion

        #region Private/Protected bits

        /// <summary>
        /// Set when the user removes application-specific languages, so HandleSaveComplete saves
        /// even when no control value changed.
        /// </summary>
        protected bool AppSpecificLanguagesReset { get; set; }
        #endregion


        public DSGeneralOptionEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Display Name
        /// </summary>
        public override string DisplayName
        {
            get { return GetTranslation(99016, "General"); }
        }

        public override string GroupDisplayName
        {
            get
            {
                return GetTranslation(99015, "Standard Data Station Options");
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
            get
            {
                return "DSGeneralOptionEditor";
            }
        }

        protected override bool UseDefaultEditorSpecificBinding
        {
            get
            {
                return false;
            }
        }

        protected override string TextDBPath
        {
            get
            {
                return "DS6.dat";
            }
        }

        /// <summary>
        /// Only the language comes from the config file, with LanguageOB as the fallback; the
        /// appearance buttons follow the ClassicMode flag of the running application state, so a
        /// saved but not yet applied Appearance change is not shown here.
        /// </summary>
        private void InitialiseFromApplicationSettings()
        {
            ApplicationSettings appSettings = new ApplicationSettings("DSFrameworkManager.config");
            this.cmbLanguage.Text = appSettings.GetUserSetting("Language", this.LanguageOB);

            string appearanceValue;
            if (this.BindableItem_ApplicationState != null && this.BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicMode", false)) appearanceValue = "classic"; else appearanceValue = "standard";
            if (appearanceValue == "classic")
            {
                this.rbAppearanceStandard.IsChecked = false;
                this.rbAppearanceClassic.IsChecked = true;
            }
            else
            {
                this.rbAppearanceClassic.IsChecked = false;
                this.rbAppearanceStandard.IsChecked = true;
            }

        }

        protected override bool InitialiseAdditional()
        {
            // The base initialisation runs first and its result is returned unchanged at the end,
            // whatever the steps below find.
            bool baseResult = base.InitialiseAdditional();

            if (this.BindableItem_ApplicationState != null)
            {
                // Both appearance permissions default to true, so an application state item
                // without these keys allows both modes.
                this.StandardModeAllowed = this.BindableItem_ApplicationState.InformationItem.GetValueAsBool("StandardModeAllowed", true);
                this.ClassicModeAllowed = this.BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicModeAllowed", true);
            }

            // When the user settings forbid an override, the box is disabled, shows the
            // user-settings value and gets an explanatory tooltip; HandleSaveComplete then skips
            // HideJobsLevel entirely, so the disabled value is never written back.
            if ((bool)GetSettingFromSource("AllowOverride_HideJobsLevel", true, SettingSource.UserSettings))
            {
                this.chkHideJobsLevel.IsChecked = (bool)GetSetting("HideJobsLevel", false);
                this.chkHideJobsLevel.IsEnabled = true;
                this.chkHideJobsLevel.ToolTip = null;
            }
            else
            {
                this.chkHideJobsLevel.IsChecked = (bool)GetSettingFromSource("HideJobsLevel", false, SettingSource.UserSettings);
                this.chkHideJobsLevel.IsEnabled = false;
                this.chkHideJobsLevel.ToolTip = GetTranslation(99023, "This setting can only be changed by an administrator");
            }

            this.chkRememberLastSelection.IsChecked = (bool)GetSetting("RememberLastSelection", false);
            // Classic mode shows the new device tab by default; HandleSaveComplete recomputes the
            // same default from the old appearance so its change test compares against the value
            // loaded here.
            bool isClassicMode = BindableItem_ApplicationState != null && BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicMode", false);
            bool defaultShowNewDevice = false;
            if (isClassicMode)
            {
                defaultShowNewDevice = true;
            }
            this.chkShowNewDeviceTab.IsChecked = (bool)GetSetting("ShowNewDeviceTab", defaultShowNewDevice);
            this.chkStartOnNewDeviceTab.IsChecked = (bool)GetSetting("StartOnNewDeviceTab", false);
            this.chkHideDeceasedPatients.IsChecked = (bool)GetSetting("HideDeceasedPatients", false);

            // The import box is shown only to users with one of these two rights; it displays the
            // inverse of SuppressDBImport, so ticked means the check is not suppressed.
            if (this.Authoriser.IsAuthorisedTo("AllowDS5Import") || this.Authoriser.IsAuthorisedTo("DefaultDS6"))
            {
                this.chkCheckForImportDBsOnStartup.IsChecked = !(bool)GetSetting("SuppressDBImport", false);
            }
            else
            {
                this.chkCheckForImportDBsOnStartup.Visibility = Visibility.Collapsed;
            }

            InitialiseReminder();

            // A false ShowADUser in user settings hides the box, and HandleSaveComplete then saves
            // nothing for it because it only reads visible boxes.
            if (!(bool)GetSettingFromSource("ShowADUser", true, SettingSource.UserSettings))
            {
                this.chkShowWindowsUser.Visibility = Visibility.Collapsed;
            }

            // Classic and standard mode keep separate keys with different defaults: false in
            // classic, true in standard.
            if (this.IsClassicMode)
            {
                this.chkShowWindowsUser.IsChecked = (bool)GetSetting("ShowADUserInClassic", false);
            }
            else
            {
                this.chkShowWindowsUser.IsChecked = (bool)GetSetting("ShowADUserInStandard", true);
            }

            // Populate the dropdowns and boxes
            this.PopulateAvailableLanguages();
            // Candidates are filled before the selected company is looked up, and both steps are
            // skipped unless ShowHomeCompanySelection is true.
            this.PopulateCandidateHomeCompanies();
            this.PopulateSelectedHomeCompany();
            // This must run before PopulateHideJobsBeforeDate, which may clear the box again when
            // no real date is stored.
            this.ChkEnableHideJobs.IsChecked = (bool)GetSettingFromSource("HideJobsBeforeEnabled", false, SettingSource.LocationSettings);
            this.PopulateHideJobsBeforeDate();


            // Initialise app settings
            this.InitialiseFromApplicationSettings();

            CheckForAppSpecificLanguages();

            InitialiseHighlights();


            // The picker offers dates up to yesterday; HandleSaveComplete also clamps any later
            // value to today.
            this.DpHideJobs.DisplayDateEnd = DateTime.Today.Subtract(TimeSpan.FromDays(1));

            return baseResult;
        }

        /// <summary>
        /// Without the Allow-ShowAllReminderTasks right, a stored EnableReminder of true is turned
        /// off in the application state and location settings. Example: stored EnableReminder true
        /// and EnableReminderOwnTasks false for an unauthorised user gives EnableReminder false and
        /// EnableReminderOwnTasks true, so the user keeps a reminder limited to their own tasks.
        /// </summary>
        private void InitialiseReminder()
        {
            var remEnable = (bool)GetSetting("EnableReminder", false);
            var remOwn = (bool)GetSetting("EnableReminderOwnTasks", false);

            if (Authoriser.IsAuthorisedTo("Allow-ShowAllReminderTasks"))
            {
                chkEnableReminder.IsChecked = remEnable;
                // The all-tasks box is enabled only here; for other users it keeps its state from
                // the markup.
                chkEnableReminder.IsEnabled = true;

            }
            chkEnableReminderOwnTasks.IsChecked = remOwn;
            // The non-short-circuit & evaluates both operands, but the result equals && since both
            // are plain bools.
            if (!Authoriser.IsAuthorisedTo("Allow-ShowAllReminderTasks") & remEnable)
            {
                chkEnableReminder.IsChecked = false;
                if (BindableItem_ApplicationState != null)
                    BindableItem_ApplicationState.InformationItem.SetValue("EnableReminder", false);
                SetSetting("EnableReminder", false, SettingSource.LocationSettings);
                if (!remOwn)
                {
                    SetSetting("EnableReminderOwnTasks", true, SettingSource.LocationSettings);
                    if (BindableItem_ApplicationState != null)
                        BindableItem_ApplicationState.InformationItem.SetValue("EnableReminderOwnTasks", true);

                    chkEnableReminderOwnTasks.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Any property whose name starts with FallbackLanguage_ and is not flagged deleted counts;
        /// a missing Settings_UserGeneral counts as none found.
        /// </summary>
        private void CheckForAppSpecificLanguages()
        {
            bool valuesFound = false;
            if (Settings_UserGeneral != null)
            {
                if (Settings_UserGeneral.InformationItem.Properties.Values.FirstOrDefault(x => x.Name.StartsWith("FallbackLanguage_") && !x.IsDeleted) != null)
                {
                    valuesFound = true;
                }
            }

            this.AppSpecificLanguagesExist = valuesFound;
        }

        /// <summary>
        /// Each pass re-queries and deletes one match, so the collection is never enumerated while
        /// it is changed. The loop ends only when no undeleted match remains, so it relies on
        /// DeleteProperty either removing the property or flagging it deleted. The confirmation is
        /// shown even when Settings_UserGeneral is null.
        /// </summary>
        private void RemoveAppSpecificLanguagesForUser()
        {
            if (Settings_UserGeneral != null)
            {
                IItemProperty foundAppSpecifcLanguage;
                do
                {
                    foundAppSpecifcLanguage = Settings_UserGeneral.InformationItem.Properties.Values.FirstOrDefault(x => x.Name.StartsWith("FallbackLanguage_") && !x.IsDeleted);
                    if (foundAppSpecifcLanguage != null)
                    {
                        Settings_UserGeneral.InformationItem.DeleteProperty(foundAppSpecifcLanguage.Name);
                    }
                }
                while (foundAppSpecifcLanguage != null);
            }
            MessageBox.Show(GetTranslation(99517, "Application-specific language settings removed"), GetTranslation(99513, "Application-specific languages"), MessageBoxButton.OK, MessageBoxImage.Information);
            this.AppSpecificLanguagesExist = false;
            // Removal only changes Settings_UserGeneral in memory; this flag makes
            // HandleSaveComplete call SaveSettings so the change is written.
            this.AppSpecificLanguagesReset = true;
            
        }

        /// <summary>
        /// Highlight flags in the state information item widen a border to 4 to mark the hide-jobs
        /// date or home company section; without the item or the flags the markup values stay.
        /// </summary>
        private void InitialiseHighlights()
        {
            var stateInfoItem = GetStateInformationItem();
            if (stateInfoItem != null)
            {
                if (stateInfoItem.GetValueAsBool("OptionsHighlightHideBeforeDate", false))
                {
                    this.bdHideJobsBefore.BorderThickness = new Thickness(4);
                }

                if (stateInfoItem.GetValueAsBool("OptionsHighlightHomeCompany", false))
                {
                    this.bdHomeCompany.BorderThickness = new Thickness(4);
                    this.lblHomeCompany.FontWeight = FontWeights.Bold;
                }
            }
        }

        private void PopulateHideJobsBeforeDate()
        {
            // The year 1800 date stands for no date set, both when loading and when saving.
            var minDateTime = new DateTime(1800, 1, 1);
            var currentSetting = (DateTime)GetSettingFromSource("HideJobsBefore", minDateTime, SettingSource.LocationSettings);

            // Only a stored date after that marker fills the picker; otherwise the enable box is
            // cleared even if HideJobsBeforeEnabled was true.
            if (currentSetting > minDateTime)
            {
                this.DpHideJobs.SelectedDate = currentSetting;
            }
            else
            {
                this.ChkEnableHideJobs.IsChecked = false;
            }
        }

        private void PopulateSelectedHomeCompany()
        {
            if (ShowHomeCompanySelection)
            {
                var homeCompanySetting = (Guid)GetSetting("HomeCompanyGUID", Guid.Empty);

                // Guid.Empty means no home company; otherwise the item is looked up by GUID, and
                // the property holds whatever GetItem returns for it.
                if (homeCompanySetting != Guid.Empty)
                {
                    // there is a setting - so find out what it is
                    HomeCompanyItem = this.InformationManager.GetItem(homeCompanySetting);
                }
                else
                {
                    HomeCompanyItem = null;
                }
            }
        }

        private void PopulateCandidateHomeCompanies()
        {
            if (ShowHomeCompanySelection)
            {
                var siteRootItem = this.InformationManager.SiteRootItem;
                if (siteRootItem != null)
                {
                    // Only items of type Company inside the site root's Companies folder are
                    // offered; if the root or folder is missing, CompanyItems is left unchanged.
                    var companiesFolder = siteRootItem.GetItem("Companies", "Companies", false);
                    if (companiesFolder != null)
                    {
                        var matchingCompanies = companiesFolder.FindMatchingItems(null, "Company", false);
                        this.CompanyItems = new ObservableCollection<IInformationItem>(matchingCompanies.OrderBy(x => x.SimpleDisplayString));
                    }
                }
            }
        }

        protected bool ShowHomeCompanySelection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Populates the sorted list of available languages.
        /// </summary>
        private void PopulateAvailableLanguages()
        {
            // A null result from the translations leaves AvailableLanguages unchanged; otherwise
            // the names are sorted with the default string ordering.
            var languages = this.Translations.GetAvailableLanguages();
            if (languages != null)
            {
                var availableLanguages = new List<string>(languages);
                if (availableLanguages != null)
                {
                    this.AvailableLanguages = new ObservableCollection<string>(availableLanguages.OrderBy(x => x));
                }
            }
        }

        /// <summary>
        /// Saves the settings on the editor.
        /// </summary>
        public override void HandleSaveComplete()
        {
            // The base save runs first; everything after it only writes values that differ from
            // their current settings.
            base.HandleSaveComplete();

            // The language is compared with the config file value, not the settings layers; a
            // change is written to the file at once and RequestChangeLanguage is asked to switch,
            // independent of valuesChanged.
            ApplicationSettings appSettings = new ApplicationSettings("DSFrameworkManager.config");
            var oldLanguage = appSettings.GetUserSetting("Language", this.LanguageOB);
            if (this.cmbLanguage.Text != oldLanguage)
            {
                appSettings.SetUserSetting("Language", this.cmbLanguage.Text);
                appSettings.WriteSettings();

                this.RequestChangeLanguage(this.cmbLanguage.Text);
            }

            string oldAppearance;
            // The old appearance comes from the running ClassicMode flag, while a change is stored
            // in the config file under Appearance and only marks RequestAppRestart; this line
            // reads BindableItem_ApplicationState without the null check used during
            // initialisation.
            if (this.BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicMode", false)) oldAppearance = "classic"; else oldAppearance = "standard";

            string appearance;
            if (this.rbAppearanceClassic.IsChecked == true)
            {
                appearance = "classic";
            }
            else
            {
                appearance = "standard";
            }
            if (oldAppearance != appearance)
            {
                appSettings.SetUserSetting("Appearance", appearance);
                appSettings.WriteSettings();
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RequestAppRestart", true);
            }
            
        // Collects whether any settings-layer value changed; only then are the location and
        // by-user location settings saved at the end.
        bool valuesChanged = false;
            if ((bool)GetSettingFromSource("AllowOverride_HideJobsLevel", true, SettingSource.UserSettings))
            {
                bool currentSetting = (bool)GetSetting("HideJobsLevel", false);
                // IsChecked is a bool?; == true reads null as false for the comparison, and the
                // null check below stops a null from being stored.
                if ((this.chkHideJobsLevel.IsChecked == true) != currentSetting)
                {
                    if (this.chkHideJobsLevel.IsChecked != null)
                    {
                        SetSetting("HideJobsLevel", (bool)this.chkHideJobsLevel.IsChecked, SettingSource.LocationSettings);
                        // HideJobsLevel is also pushed into the application state so running views
                        // see it without a reload.
                        this.BindableItem_ApplicationState["HideJobsLevel"].Value = (bool)this.chkHideJobsLevel.IsChecked;
                        valuesChanged = true;
                    }
                }
            }

            // RememberLastSelection and SuppressDBImport go to the by-user location settings,
            // while most other values go to location settings.
            bool currentSettingRemember = (bool)GetSetting("RememberLastSelection", false);
            if (this.chkRememberLastSelection.IsChecked != currentSettingRemember)
            {
                SetSetting("RememberLastSelection", this.chkRememberLastSelection.IsChecked, SettingSource.ByUserLocationSettings);
                valuesChanged = true;
            }

            bool currentSettingHide = (bool)GetSetting("HideDeceasedPatients", false);
            // Changing the deceased-patient filter asks for the group and company lists to be
            // rebuilt through flags on the application state item.
            if (this.chkHideDeceasedPatients.IsChecked != currentSettingHide)
            {
                SetSetting("HideDeceasedPatients", this.chkHideDeceasedPatients.IsChecked, SettingSource.LocationSettings);
                valuesChanged = true;
                BindableItem_ApplicationState.InformationItem.SetValue("RepopulateGroupsRequest", true);
                BindableItem_ApplicationState.InformationItem.SetValue("RepopulateCompaniesRequest", true);
            }

            if (this.Authoriser.IsAuthorisedTo("AllowDS5Import") || this.Authoriser.IsAuthorisedTo("DefaultDS6"))
            {
                // Stored inverted: a ticked box saves SuppressDBImport as false.
                bool currentSetting = !(bool)GetSetting("SuppressDBImport", false);
                if (this.chkCheckForImportDBsOnStartup.IsChecked != currentSetting)
                {
                    SetSetting("SuppressDBImport", !this.chkCheckForImportDBsOnStartup.IsChecked, SettingSource.ByUserLocationSettings);
                    valuesChanged = true;
                }
            }

            // Uses the appearance in effect before this save, matching the default
            // InitialiseAdditional used when it loaded the box.
            bool isClassicMode = (oldAppearance == "classic");
            bool defaultShowNewDevice = false;
            if (isClassicMode)
            {
                defaultShowNewDevice = true;
            }
            bool currentSettingShowNewDevice = (bool)GetSetting("ShowNewDeviceTab", defaultShowNewDevice);
            if (this.chkShowNewDeviceTab.IsChecked != currentSettingShowNewDevice)
            {
                SetSetting("ShowNewDeviceTab", this.chkShowNewDeviceTab.IsChecked, SettingSource.LocationSettings);
                // Both device tab options mark RequestAppRestart when they change.
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RequestAppRestart", true);
                valuesChanged = true;
            }

            bool currentSettingStartOnNewDevice = (bool)GetSetting("StartOnNewDeviceTab", false);
            if (this.chkStartOnNewDeviceTab.IsChecked != currentSettingStartOnNewDevice)
            {
                SetSetting("StartOnNewDeviceTab", this.chkStartOnNewDeviceTab.IsChecked, SettingSource.LocationSettings);
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RequestAppRestart", true);
                valuesChanged = true;
            }

            // SetReminder writes both reminder values every time and returns true if the incoming
            // flag was true or either box differs from its stored value.
            valuesChanged = SetReminder(valuesChanged);

            bool oldSettingAD;
            if (this.IsClassicMode)
            {
                oldSettingAD = (bool)GetSetting("ShowADUserInClassic", false);
            }
            else
            {
                oldSettingAD = (bool)GetSetting("ShowADUserInStandard", true);
            }

            // A hidden box was never filled from settings, so only a visible box is compared and
            // saved, under the key for the current mode.
            if (this.chkShowWindowsUser.Visibility == Visibility.Visible)
            {
                if (this.chkShowWindowsUser.IsChecked != oldSettingAD)
                {
                    if (this.IsClassicMode)
                    {
                        SetSetting("ShowADUserInClassic", this.chkShowWindowsUser.IsChecked, SettingSource.LocationSettings);
                    }
                    else
                    {
                        SetSetting("ShowADUserInStandard", this.chkShowWindowsUser.IsChecked, SettingSource.LocationSettings);
                    }
                    valuesChanged = true;
                }
            }
            // save Home Company
            var existingHomeCompanyGuid = (Guid)GetSetting("HomeCompanyGUID", Guid.Empty);
            // Three cases: a new company saves its GUID; clearing the selection while a GUID is
            // stored saves Guid.Empty; the same company or both empty writes nothing. Either write
            // raises RefreshHomeCompanyRequest.
            if (this.HomeCompanyItem != null && this.HomeCompanyItem.Guid != existingHomeCompanyGuid)
            {
                SetSetting("HomeCompanyGUID", this.HomeCompanyItem.Guid, SettingSource.LocationSettings);
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RefreshHomeCompanyRequest", true);
                valuesChanged = true;
            }
            else if (this.HomeCompanyItem == null && existingHomeCompanyGuid != Guid.Empty)
            {
                SetSetting("HomeCompanyGUID", Guid.Empty, SettingSource.LocationSettings);
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RefreshHomeCompanyRequest", true);
                valuesChanged = true;
            }

            // save Hide Jobs Before date
            var minDateTime = new DateTime(1800, 1, 1);
            // Example: stored value is the 1800 marker and the picker is blank, so neither side of
            // the test below holds and nothing is written; a picker date of next week is first
            // clamped to today and then saved because it differs from the marker.
            var currentHideJobsBeforeSetting = (DateTime)GetSetting("HideJobsBefore", minDateTime);
            var newVal = this.DpHideJobs.SelectedDate;

            // If the user leaves the datepicker blank - then obviously we set as empty.
            if (newVal > DateTime.Today)
                newVal = DateTime.Today;
            // && binds tighter than ||, so this reads as a non-null date that differs from the
            // stored one, or a cleared picker while a real date is stored; a cleared picker is
            // saved as the 1800 marker.
            if (newVal != null && newVal != currentHideJobsBeforeSetting || newVal == null && currentHideJobsBeforeSetting != minDateTime)
            {
                if (newVal != null)
                    SetSetting("HideJobsBefore", newVal, SettingSource.LocationSettings);
                else
                    SetSetting("HideJobsBefore", minDateTime, SettingSource.LocationSettings);
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RefreshDevicesListRequest", true);
                valuesChanged = true;
            }

            var hideJobsSetting = (bool)GetSetting("HideJobsBeforeEnabled", false);
            // The enable box is saved apart from the date, so a stored date is kept while
            // filtering is switched off; either change raises RefreshDevicesListRequest.
            if (hideJobsSetting != (ChkEnableHideJobs.IsChecked == true))
            {
                SetSetting("HideJobsBeforeEnabled", ChkEnableHideJobs.IsChecked == true, SettingSource.LocationSettings);
                this.BindableItem_ApplicationState.PropertiesCollection.SetValue("RefreshDevicesListRequest", true);
                valuesChanged = true;
            }

            // A language reset changes no control, so it must force the save on its own.
            if (this.AppSpecificLanguagesReset)
            {
                valuesChanged = true;
            }

            if (valuesChanged)
            {
                // write the changes
                this.SaveSettings(SettingSource.LocationSettings);
                // Both layers are saved together, since changes above are split between location
                // and by-user location settings.
                this.SaveSettings(SettingSource.ByUserLocationSettings);
            }
        }

        /// <summary>
        /// Both values are written to the application state item and location settings on every
        /// save, even when unchanged; a null IsChecked is stored as false. The return value is the
        /// incoming flag, or true when either box differs from the value read before writing.
        /// </summary>
        private bool SetReminder(bool valuesChanged)
        {
            var stat = valuesChanged;
            bool remindCheck = (bool)GetSetting("EnableReminder", false);
            bool remOwn = (bool)GetSetting("EnableReminderOwnTasks", false);
            if (chkEnableReminder.IsChecked == true)
            {
                BindableItem_ApplicationState.InformationItem.SetValue("EnableReminder", true);
                SetSetting("EnableReminder", chkEnableReminder.IsChecked, SettingSource.LocationSettings);
            }
            else
            {
                BindableItem_ApplicationState.InformationItem.SetValue("EnableReminder", false);
                SetSetting("EnableReminder", false, SettingSource.LocationSettings);
            }

            if (chkEnableReminderOwnTasks.IsChecked == true)
            {
                BindableItem_ApplicationState.InformationItem.SetValue("EnableReminderOwnTasks", true);
                SetSetting("EnableReminderOwnTasks", chkEnableReminderOwnTasks.IsChecked, SettingSource.LocationSettings);
            }
            else
            {
                BindableItem_ApplicationState.InformationItem.SetValue("EnableReminderOwnTasks", false);
                SetSetting("EnableReminderOwnTasks", false, SettingSource.LocationSettings);
            }
            if (chkEnableReminder.IsChecked != remindCheck || chkEnableReminderOwnTasks.IsChecked != remOwn)
            {
                stat = true;
            }

            return stat;
        }

        /// <summary>
        /// Deletes the user's FallbackLanguage_ entries at once; they are saved in
        /// HandleSaveComplete through AppSpecificLanguagesReset.
        /// </summary>
        private void btnResetAppSpecificLanguages_Click(object sender, RoutedEventArgs e)
        {
            RemoveAppSpecificLanguagesForUser();
        }

        /// <summary>
        /// Clears every other CheckBox in ReminderCheckBoxContainer apart from the sender, so after
        /// this handler at most one box in the container stays ticked; children that are not check
        /// boxes are left alone.
        /// </summary>
        private void ChkEnableReminder_OnChecked(object sender, RoutedEventArgs e)
        {
            foreach (var child in ReminderCheckBoxContainer.Children)
            {
                if (child is CheckBox && child != sender)
                {
                    (child as CheckBox).IsChecked = false;
                }
            }
        }
    }
}
