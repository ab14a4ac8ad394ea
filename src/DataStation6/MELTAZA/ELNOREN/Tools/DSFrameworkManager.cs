/*
 * Coordinates a WPF desktop application: it exposes application-wide state as dependency
 * properties for binding, and it runs the start-up sequence. The constructor settles the language
 * and creates the translation wrapper. Initialise must then be called once; it finds the install
 * root from the executing assembly's folder, hooks assembly resolution, creates the root Sites
 * item, configures the shared information manager from command-line switches and connects the data
 * layer. Only when ConnectionOK is true after that does it go on to authorisation, the feedback
 * permission and plugin loading. The information manager is a process-wide singleton reached
 * through a property, not stored in a field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Jalroren;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        /// <summary>
        /// Created only by InitialiseAssemblyResolution, and left null when the
        /// -suppressAssemblyResolve switch is passed.
        /// </summary>
        private AssemblyManager assemblyManager;

        #region Properties
        private int pluginCount;
        private bool loggingInitialised;
        private string language;

        private string sqlServerUserName;
        private string sqlServerPassword;

        private string currentMDApplication;
        private string currentMDTP;

        private bool? idSelectionWindowResult;
        private bool cancelSaving;
        private List<PluginSave> pluginSaveList;
        #endregion
        private ApplicationSettings b1LegacyDBAppSettings = null;

        private List<string> statusBarMessageHistoryItems = new List<string>();
        private int disableMainWindowDepth;

        /// <summary>
        /// Created eagerly, but its plugin is only loaded on the first read of
        /// DeviceSelectionPlugin.
        /// </summary>
        private DeviceSelectionPluginLoader deviceSelectionPluginLoader = new DeviceSelectionPluginLoader();

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. WPF bindings and styles write the
        /// registered dependency property directly and bypass these setters, so extra logic placed
        /// in a setter (as in HasPendingOrders) runs only when code assigns through the CLR
        /// property.
        /// </summary>
        public string StatusBarText
        {
            get { return (string)GetValue(StatusBarTextProperty); }
            set { SetValue(StatusBarTextProperty, value); }
        }

        public double StatusBarProgressCurrent
        {
            get { return (double)GetValue(StatusBarProgressCurrentProperty); }
            set { SetValue(StatusBarProgressCurrentProperty, value); }
        }

        public double StatusBarProgressMax
        {
            get { return (double)GetValue(StatusBarProgressMaxProperty); }
            set { SetValue(StatusBarProgressMaxProperty, value); }
        }

        public bool ShowProgress
        {
            get { return (bool)GetValue(ShowProgressProperty); }
            set { SetValue(ShowProgressProperty, value); }
        }

        public bool ShowStatusBar
        {
            get { return (bool)GetValue(ShowStatusBarProperty); }
            set { SetValue(ShowStatusBarProperty, value); }
        }

        public bool AutoHideStatusBar
        {
            get { return (bool)GetValue(AutoHideStatusBarProperty); }
            set { SetValue(AutoHideStatusBarProperty, value); }
        }

        public bool SuppressStatusBar
        {
            get { return (bool)GetValue(SuppressStatusBarProperty); }
            set { SetValue(SuppressStatusBarProperty, value); }
        }

        public string StatusBarMessageHistory
        {
            get { return (string)GetValue(StatusBarMessageHistoryProperty); }
            set { SetValue(StatusBarMessageHistoryProperty, value); }
        }

        public bool DataLockedByAnotherClient
        {
            get { return (bool)GetValue(DataLockedByAnotherClientProperty); }
            set { SetValue(DataLockedByAnotherClientProperty, value); }
        }

        public string DataLockUserMessage
        {
            get { return (string)GetValue(DataLockUserMessageProperty); }
            set { SetValue(DataLockUserMessageProperty, value); }
        }

        public bool ConnectionOK
        {
            get { return (bool)GetValue(ConnectionOKProperty); }
            set { SetValue(ConnectionOKProperty, value); }
        }

        public bool ConnectionBroken
        {
            get { return (bool)GetValue(ConnectionBrokenProperty); }
            set { SetValue(ConnectionBrokenProperty, value); }
        }

        public string ConnectionError
        {
            get { return (string)GetValue(ConnectionErrorProperty); }
            set { SetValue(ConnectionErrorProperty, value); }
        }

        /// <summary>
        /// The private setter lets other classes read the current server and name but not change
        /// them. Initialise passes both values to WriteConnectionSettingsToStateItem at its end.
        /// </summary>
        public string DBServer
        {
            get { return (string)GetValue(DBServerProperty); }
            private set { SetValue(DBServerProperty, value); }
        }

        public string DBName
        {
            get { return (string)GetValue(DBNameProperty); }
            private set { SetValue(DBNameProperty, value); }
        }

        public string SiteName
        {
            get { return (string)GetValue(SiteNameProperty); }
            set { SetValue(SiteNameProperty, value); }
        }

        public bool UseOBDBService
        {
            get { return (bool)GetValue(UseOBDBServiceProperty); }
            set { SetValue(UseOBDBServiceProperty, value); }
        }

        public bool AllowFeedback
        {
            get { return (bool)GetValue(AllowFeedbackProperty); }
            set { SetValue(AllowFeedbackProperty, value); }
        }

        public bool ConnectToSQLCE
        {
            get { return (bool)GetValue(ConnectToSQLCEProperty); }
            set { SetValue(ConnectToSQLCEProperty, value); }
        }

        public bool CustomConnectionMethod
        {
            get { return (bool)GetValue(CustomConnectionMethodProperty); }
            set { SetValue(CustomConnectionMethodProperty, value); }
        }

        public string OBServiceServer
        {
            get { return (string)GetValue(OBServiceServerProperty); }
            set { SetValue(OBServiceServerProperty, value); }
        }

        public ObservableCollection<string> ApplicationDescriptions
        {
            get { return (ObservableCollection<string>)GetValue(ApplicationDescriptionsProperty); }
            set { SetValue(ApplicationDescriptionsProperty, value); }
        }

        public TranslationsBindableWrapper Translations
        {
            get { return (TranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        public IOBAuth Authoriser
        {
            get { return (IOBAuth)GetValue(AuthoriserProperty); }
            set { SetValue(AuthoriserProperty, value); }
        }

        public IInformationItem CurrentSiteItem
        {
            get { return (IInformationItem)GetValue(CurrentSiteItemProperty); }
            set { SetValue(CurrentSiteItemProperty, value); }
        }

        public bool AllowLogout
        {
            get { return (bool)GetValue(AllowLogoutProperty); }
            set { SetValue(AllowLogoutProperty, value); }
        }

        public bool ShowADUser
        {
            get { return (bool)GetValue(ShowADUserProperty); }
            set { SetValue(ShowADUserProperty, value); }
        }

        public string CurrentMDUser
        {
            get { return (string)GetValue(CurrentMDUserProperty); }
            set { SetValue(CurrentMDUserProperty, value); }
        }

        public bool MDUserLoggedOn
        {
            get { return (bool)GetValue(MDUserLoggedOnProperty); }
            set { SetValue(MDUserLoggedOnProperty, value); }
        }

        public bool HasWarningMessages
        {
            get { return (bool)GetValue(HasWarningMessagesProperty); }
            set { SetValue(HasWarningMessagesProperty, value); }
        }

        /// <summary>
        /// The setter coerces the count to 0 unless the ordering service config file exists. For
        /// example, assigning 3 without that file stores 0, so bound indicators show no pending
        /// orders.
        /// </summary>
        public int HasPendingOrders
        {
            get { return (int)GetValue(HasPendingOrdersProperty); }
            set
            {
                if (OrderingServiceClient.OrderingServiceConfig.OrderingServiceConfigFileExist())
                {
                    SetValue(HasPendingOrdersProperty, value);
                }
                else
                {
                    SetValue(HasPendingOrdersProperty, 0);
                }
            }
        }

        public ObservableCollection<WarningMessage> WarningMessages
        {
            get { return (ObservableCollection<WarningMessage>)GetValue(WarningMessagesProperty); }
            set { SetValue(WarningMessagesProperty, value); }
        }

        public bool SyncViaServiceEnabled { get; set; }
        public bool NeedToCreateDefaultDB { get; set; }
        public bool UseSqlCeByDefault { get; set; }
        public Stopwatch FrameworkStopwatch { get; set; }
        /// <summary>
        /// Invoked by the Language setter after each real language change so the plugin list can be
        /// repopulated; when it is null, nothing is refreshed.
        /// </summary>
        public PopulatePluginsViewableListDelegate PopulatePluginsViewableListMethod { get; set; }
        public DocumentEditorPluginManager MainDocumentEditorPluginManager { get; set; }
        public ApplicationInformationPluginManager ApplicationInformationPluginManager { get; set; }

        /// <summary>
        /// Loads lazily: the first read calls Initialise on the loader, and later reads return the
        /// plugin the loader already holds.
        /// </summary>
        public IDSPlugin DeviceSelectionPlugin
        {
            get
            {
                if (!deviceSelectionPluginLoader.IsInitialised)
                {
                    deviceSelectionPluginLoader.Initialise();
                }
                return deviceSelectionPluginLoader.DeviceSelectionPlugin;
            }
        }

        public bool ShowDeviceSelectionContinuously { get; set; }
        public IDSPlugin HomeDocumentEditorPlugin { get; set; }
        public IList<string> AppInfoPluginsPath { get; set; }
        public IList<string> AppInfoPluginsDevPaths { get; set; }
        public string AppInfoPluginCategory { get; set; }
        public Menu MainMenu { get; set; }
        public Panel TaskPanePlaceholderPanel { get; set; }
        public Panel DocumentEditorPlaceholderPanel { get; set; }
        public IDataLayer DataLayer { get; set; }
        public Window MainWindow { get; set; }

        /// <summary>
        /// Returns the process-wide singleton on every read, so all callers and event subscriptions
        /// in this class share one information manager.
        /// </summary>
        public IInformationManager InformationManager
        {
            get { return global::MELTAZA.ELNOREN.Data.InformationManager.GetInstance(); }
        }

        public bool BatchUserConfirmationInProgress { get; set; }
        public bool AllowFirstTimeInitialisation { get; set; }
        public bool AllowDefaultDS6Users { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        public PrintTicket PrintTicket { get; set; }
        public PrintQueue PrintQueue { get; set; }
        public bool SuppressSaving { get; set; }
        public bool IsClosed { get; set; }

        public event EventHandler<RequestCloseApplicationEventArgs> RequestCloseApplication;
        public event EventHandler<EventArgs> ReportPrepareForCloseApplication;
        public event EventHandler<EventArgs> ReportEmergencyCloseApplication;
        public event EventHandler<PluginRelatedEventArgs> PluginClosed;
        public event EventHandler<PluginRelatedEventArgs> PluginSaved;
        public event EventHandler<EventArgs> RequestShowDBConnectionChangeDialog;
        public event EventHandler<ShowOptionsDialogEventArgs> RequestShowOptionsDialog;
        public event EventHandler<PluginEventArgs> ActivePluginChanged;
        public event EventHandler<DSPluginActionEventArgs> FrameWorkManagerAction;

        #region Constructors

        /// <summary>
        /// The stopwatch starts here, so its elapsed time counts from construction of the manager
        /// and not from Initialise.
        /// </summary>
        public DSFrameworkManager()
        {
            FrameworkStopwatch = Stopwatch.StartNew();
            ApplicationDescriptions = new ObservableCollection<string>();
            AllowLogout = true;
            UseSqlCeByDefault = true;
            // Runs before any plugin manager or plugin list delegate is assigned, so the Language
            // setter can only create the Translations wrapper at this point.
            InitialiseCurrentLanguage();

            NeedToCreateDefaultDB = true;
        }

        #endregion

        #region Main Methods

        public void Initialise(Window owner)
        {
            // The logger comes first so that every later step can write log entries.
            InitialiseLogger();
            InitialiseAllowFeedbackFromCommandLine();
            // Must run before InitialiseAssemblyResolution, which builds the assembly manager's
            // root DirectoryInfo from OBRootPath.
            InitialiseOBRootPath();
            InitialiseAssemblyResolution();

            OBLogger.WriteOBLog("DSFrameworkManager Initialisation", "Initialisation Started");
            ShowAppVersionInStatusBar();

            // Runs before the information manager is configured and before the data layer step, so
            // the Sites root already exists when they run.
            InitialiseRootItems();

            InitialiseInformationManager();
            InitialiseMEF();

            InitialiseTaskPaneManager();
            InitialiseDataLayer();

            // Read after the data layer step, with false passed as the default value.
            InitialiseSyncHandling();

            // Only the steps inside this branch depend on a working connection. On failure, the
            // authoriser, the market feedback check and all plugin loading are skipped, but the
            // connection settings are still written and IsInitialised still becomes true.
            if (ConnectionOK)
            {
                InitialiseAuthoriser();
                InitialiseAllowFeedbackFromMarket();

                // Publishes the final flag under the key "AllowFeedback", after both the
                // command-line check and the market check, so code without a reference to this
                // manager can read it. This only happens on the connected path.
                Application.Current.Properties["AllowFeedback"] = this.AllowFeedback;

                InitialiseInformationItemTypeSimpleDisplayNamePatterns();
                InitialisePluginManagers();
                AddApplicationInformationPlugins();
            }
            else
            {
                OBLogger.WriteOBLog("DSFrameworkManager Initialisation", "Skipping authoriser and plugin manager initialisation due to database connection error", 1);
            }

            OBLogger.WriteOBLog("DSFrameworkManager Initialisation", "Initialisation Finished");

            // Runs on both paths with whatever DBServer and DBName hold at this point.
            WriteConnectionSettingsToStateItem(DBServer, DBName);

            // Set even when the connection failed, so it means the sequence ran to the end, not
            // that the database is usable.
            IsInitialised = true;
        }

        /// <summary>
        /// Can only turn feedback on, never off. When the -enableFeedback switch is absent,
        /// AllowFeedback keeps whatever value it already had.
        /// </summary>
        private void InitialiseAllowFeedbackFromCommandLine()
        {
            if (RalleRexUtils.CommandLineContains("-enableFeedback", Environment.GetCommandLineArgs()))
            {
                this.AllowFeedback = true;
                OBLogger.WriteOBLog("Allow Feedback", "Allow feedback enabled by command line -enableFeedback" + this.AllowFeedback);
            }
            else
            {
                OBLogger.WriteOBLog("Allow Feedback", "Allow feedback not enabled by command line -- -enableFeedback argument not found" + this.AllowFeedback);

                return;
            }
        }


        /// <summary>
        /// Only consulted when the command line has not already enabled feedback. Feedback is
        /// enabled when the first address of the home company has the country ID "DE", compared
        /// after ToUpperInvariant.
        /// </summary>
        private void InitialiseAllowFeedbackFromMarket()
        {

            if (!this.AllowFeedback)
            {
                String market = "";
                // When the user setting is absent, Guid.Empty is looked up. A null item leaves
                // market as the empty string, which never matches.
                Guid homeCompaniesGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
                IInformationItem homeCompaniesItem = InformationManager.GetItem(homeCompaniesGuid);
                if (homeCompaniesItem != null)
                {
                    IList<IInformationItem> addresses = homeCompaniesItem.FindMatchingItems(null, "Address");

                    if (addresses != null && addresses.Count > 0)
                    {
                        // Only the first Address sub-item counts. For example, a CountryID of "de"
                        // becomes "DE" and enables feedback, while a second address in that
                        // country is ignored.
                        market = addresses[0].GetValueAsString("CountryID", "");
                    }
                }

                if (market != null && market.ToUpperInvariant() == "DE")
                {
                    this.AllowFeedback = true;
                    OBLogger.WriteOBLog("Allow Feedback", "Allow feedback enabled by market: " + market);
                }
            }
        }

        private void InitialiseSyncHandling()
        {
            this.SyncViaServiceEnabled = this.LoadSiteWideSetting<bool>("ServiceSyncEnabled", false);
        }

        public bool IsInitialised { get; set; }

        /// <summary>
        /// The site-wide ShowADUser setting acts as a master switch: when it is false the user sees
        /// no AD user. When it is true, a per-user setting is read, with a separate key for each
        /// mode: classic mode defaults to false and standard mode defaults to true.
        /// </summary>
        private void InitialisDisplaySettings()
        {
            bool showADUser = this.LoadSiteWideSetting<bool>("ShowADUser", true);
            if (showADUser && false == IsClassicMode)
            {
                this.ShowADUser = (bool)LoadUserSetting("ShowADUserInStandard", true);
            }
            else if (showADUser && true == IsClassicMode)
            {
                this.ShowADUser = (bool)LoadUserSetting("ShowADUserInClassic", false);
            }
            else
            {
                this.ShowADUser = false;
            }
        }

        /// <summary>
        /// Hooks a custom AssemblyResolve handler whose search starts at OBRootPath. With the
        /// -suppressAssemblyResolve switch, nothing is created or subscribed.
        /// </summary>
        private void InitialiseAssemblyResolution()
        {
            //Check for the "suppressAssemblyResolve" argument, to see if we need to start the custom assembly resolver
            if (RalleRexUtils.CommandLineContains("-suppressAssemblyResolve", Environment.GetCommandLineArgs()))
            {
                OBLogger.WriteOBLog("Assembly Resolve", "Suppress Custom Assembly Resolve Handling");

                return;
            }
            
            assemblyManager = new AssemblyManager(this);
            assemblyManager.OBRootDir = new DirectoryInfo(this.OBRootPath);

            IList<string> explicitDirectories = null;

            // In the deployed layout, resolution is limited to the listed folders under the root.
            // In the development layout, null is passed and no such list is set.
            if (!CheckRunningInDevStructure())
            {
                explicitDirectories = new List<string>();
                explicitDirectories.Add(@"Applications");
                explicitDirectories.Add(@"Apps");
                explicitDirectories.Add(@"Common");
                explicitDirectories.Add(@"DataStation");
                explicitDirectories.Add(@"DataStation6");
                explicitDirectories.Add(@"Editors");
                explicitDirectories.Add(@"LegacyApps");
            }

            assemblyManager.ExplicitDirectoriesToIncludeFromRoot = explicitDirectories;

            // The manager is initialised before the handler is subscribed, so any resolve request
            // already sees its configured root and directories.
            assemblyManager.Initialise();

            OBLogger.WriteOBLog("Assembly Resolve", "Custom Assembly Resolve Handling Active");

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(this.assemblyManager.CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Derives the install root by walking up from the folder holding the executing assembly.
        /// The number of levels depends on whether DevEnv.txt marks a development layout. If the
        /// assembly location yields no folder, OBRootPath is left untouched.
        /// </summary>
        private void InitialiseOBRootPath()
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(path))
            {
                DirectoryInfo assemblyRoot = new DirectoryInfo(path);

                // Deployed layout: the root is two levels up, so an assembly in R\A\B gives R.
                if (!CheckRunningInDevStructure())
                {
                    assemblyRoot = assemblyRoot.Parent;
                    if (assemblyRoot != null) assemblyRoot = assemblyRoot.Parent;
                }
                else
                {
                    // Development layout: three levels up, plus two more for the site localisation
                    // category, plus one more if the folder reached is named DS6Branch. For
                    // example, R\DS6Branch\X\Y\Z walks up three levels to R\DS6Branch, and the
                    // name check then gives R.
                    assemblyRoot = assemblyRoot.Parent;
                    if (assemblyRoot != null) assemblyRoot = assemblyRoot.Parent;
                    if (assemblyRoot != null) assemblyRoot = assemblyRoot.Parent;

                    // AppInfoPluginCategory is only read here, so it must be set before Initialise
                    // for the two extra levels to apply.
                    if (AppInfoPluginCategory == "SiteLocalisationInformation")
                    {
                        if (assemblyRoot != null) assemblyRoot = assemblyRoot.Parent;
                        if (assemblyRoot != null) assemblyRoot = assemblyRoot.Parent;
                    }

                    if (assemblyRoot != null && assemblyRoot.Name == @"DS6Branch") assemblyRoot = assemblyRoot.Parent;
                }

                if (assemblyRoot != null)
                {
                    this.OBRootPath = assemblyRoot.FullName;
                    OBLogger.WriteOBLog("OBRootPath Set", OBRootPath);
                }
                else
                {
                    // Reached when the walk passes the drive root and Parent returns null; an
                    // error-level entry is logged and the root becomes empty.
                    OBRootPath = string.Empty;
                    OBLogger.WriteOBLog("OBRootPath Error", "No OBRootPath can be found", 2);
                }
            }
        }
        /// <summary>
        /// A development layout is recognised only by a DevEnv.txt file beside the executing
        /// assembly. An exception while checking is written to the console and the result stays
        /// false.
        /// </summary>
        private bool CheckRunningInDevStructure()
        {
            bool devStructure = false;
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(path))
            {
                DirectoryInfo assemblyRoot = new DirectoryInfo(path);
                try
                {
                    devStructure = File.Exists(Path.Combine(assemblyRoot.FullName, "DevEnv.txt"));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return devStructure;
        }

        private void ShowAppVersionInStatusBar()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                AssemblyName assemblyName = assembly.GetName();
                UpdateStatusBar(" --- " + assemblyName.Name + " (" + assemblyName.Version + ") --- ");
            }
        }

        /// <summary>
        /// Resolves the language in three steps: the saved user setting in
        /// DSFrameworkManager.config, then a match against the operating-system culture, then
        /// "English". Both null and empty results fall through to the next step.
        /// </summary>
        public void InitialiseCurrentLanguage()
        {
            ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
            string lang = settings.GetUserSetting("Language", (string)null);

            if (string.IsNullOrEmpty(lang))
            {
                lang = GetDefaultLanguage();
            }

            if (string.IsNullOrEmpty(lang))
            {
                lang = "English";
            }

            this.Language = lang;
        }

        /// <summary>
        /// Returns the first available language in DS6.dat that the current culture's native name
        /// starts with, ignoring case. For example, a native name of "English (United Kingdom)"
        /// matches "English". It returns an empty string when nothing matches or the assembly
        /// folder cannot be found.
        /// </summary>
        public string GetDefaultLanguage()
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(path))
            {
                Translations trans = new Translations(Path.Combine(path, "DS6.dat"), null);
                string[] languages = trans.GetAvailableLanguages();

                string currentCultureNativeName = System.Globalization.CultureInfo.CurrentCulture.NativeName;

                foreach (string language in languages)
                {
                    if (currentCultureNativeName.StartsWith(language, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return language;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This mehtod holds the standardized approach to communicating a language change
        /// to all interested parties. It would previously have been suffcit to assign
        /// to SetValue(LanguageProperty, ) but now that we use a wrapper around the Translation
        /// object we need to explicitly do this ourselves.
        /// </summary>
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                // Assigning the current value again does nothing, so no translation reload or
                // plugin list refresh happens.
                if (this.language != value)
                {
                    this.language = value;

                    // The field is updated before this check, so a wrapper created on first
                    // assignment is built with the new language.
                    if (null == Translations)
                    {
                        InitialiseTranslationHandling();
                    }
                    else
                    {
                        Translations.ChangeLanguage(value);
                    }

                    // The plugin managers are told after Translations, so they switch while the
                    // shared wrapper already holds the new language. Either manager may still be
                    // null during start-up.
                    if (null != MainDocumentEditorPluginManager)
                    {
                        MainDocumentEditorPluginManager.ChangeLanguage(language);
                    }

                    if (null != ApplicationInformationPluginManager)
                    {
                        ApplicationInformationPluginManager.ChangeLanguage(language);
                    }

                    if (null != PopulatePluginsViewableListMethod)
                    {
                        PopulatePluginsViewableListMethod.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same DS6.dat file name that GetDefaultLanguage reads to find the available
        /// languages.
        /// </summary>
        private void InitialiseTranslationHandling()
        {
            this.Translations = new TranslationsBindableWrapper("DS6.dat", Language);
        }

        private void InitialiseInformationManager()
        {
            InformationManager.SearchForGuidsDirectly = true;

            // The population handler is subscribed only when the log severity level is below zero
            // at start-up, so a normal run does not pay for these debug entries.
            if (OBLogger.LogSeverityLevel < 0)
            {
                InformationManager.RequestPopulation += new EventHandler<RequestPopulationEventArgs>(InformationManager_RequestPopulation);
            }

            InitialiseBacklogRefreshInterval();
            InitialiseAutoCleanup();
        }

        private void InitialiseBacklogRefreshInterval()
        {
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.StartsWith("-backlogRefreshInterval:") || arg.StartsWith("-backlogrefreshinterval:") || arg.StartsWith("-BacklogRefreshInterval:"))
                {
                    if (arg.Length > 24)
                    {
                        double value = Convert.ToDouble(arg.Substring(24, arg.Length - 24), System.Globalization.CultureInfo.InvariantCulture);
                        if (value <= 0)
                        {
                            // Zero or a negative value stores TimeSpan.MinValue instead of a
                            // duration.
                            InformationManager.BacklogRefreshInterval = TimeSpan.MinValue;
                        }
                        else
                        {
                            InformationManager.BacklogRefreshInterval = TimeSpan.FromMinutes(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the -cleanupinterval: and -expiryinterval: switches (17 and 16 characters of
        /// prefix) as minutes and decides whether auto cleanup is on. The cleanup event is
        /// subscribed even when auto cleanup ends up off.
        /// </summary>
        private void InitialiseAutoCleanup()
        {
            InformationManager.AutoCleanupOccurred += new EventHandler<AutoCleanupEventArgs>(InformationManager_AutoCleanupOccurred);

            bool autoCleanup = false;

            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.StartsWith("-cleanupinterval:") || arg.StartsWith("-cleanupInterval:") || arg.StartsWith("-CleanupInterval:"))
                {
                    if (arg.Length > 17)
                    {
                        double value = Convert.ToDouble(arg.Substring(17, arg.Length - 17), System.Globalization.CultureInfo.InvariantCulture);
                        InformationManager.CleanupInterval = TimeSpan.FromMinutes(value);
                        autoCleanup = true;

                        // A non-zero cleanup interval turns cleanup on, and zero turns it off,
                        // though the zero interval is still stored.
                        if (value == 0)
                        {
                            autoCleanup = false;
                        }
                    }
                }

                if (arg.StartsWith("-expiryinterval:") || arg.StartsWith("-expiryInterval:") || arg.StartsWith("-ExpiryInterval:"))
                {
                    if (arg.Length > 16)
                    {
                        double value = Convert.ToDouble(arg.Substring(16, arg.Length - 16), System.Globalization.CultureInfo.InvariantCulture);
                        InformationManager.ExpiryInterval = TimeSpan.FromMinutes(value);

                        // A zero expiry interval turns cleanup off, but arguments are handled in
                        // order. So "-expiryinterval:0 -cleanupinterval:5" ends with cleanup on,
                        // while the reverse order ends with it off.
                        if (value == 0)
                        {
                            autoCleanup = false;
                        }
                    }
                }
            }

            // When neither switch is present, auto cleanup is off and the manager's intervals keep
            // their existing values.
            InformationManager.AutoCleanup = autoCleanup;

            if (autoCleanup)
            {
                OBLogger.WriteOBLog("AutoCleanup Activated", "Cleanup Interval: " + InformationManager.CleanupInterval.TotalMinutes + "mins, Expiry Interval: " + InformationManager.ExpiryInterval.TotalMinutes + "mins");
            }
            else
            {
                OBLogger.WriteOBLog("AutoCleanup Deactivated", "");
            }
        }

        protected virtual void InformationManager_AutoCleanupOccurred(object sender, AutoCleanupEventArgs e)
        {
            OBLogger.WriteOBLog("Auto Cleanup", e.ItemsRemoved + " items removed in " + e.CleanupDurationMS + "ms");
        }

        /// <summary>
        /// Checks the level again because it may have changed after subscription. A null TargetItem
        /// is logged as a direct request by GUID, and any other as an automatic one.
        /// </summary>
        private void InformationManager_RequestPopulation(object sender, RequestPopulationEventArgs e)
        {
            if (OBLogger.LogSeverityLevel < 0)
            {
                if (e.TargetItem == null)
                {
                    OBLogger.WriteOBLog("Dynamic Population Request", "   Direct: " + e.TargetItemGuid + ".  Depth: " + e.PopulationDepth + " PopulateProperties: " + e.PopulateProperties + " PopulateSubItems: " + e.PopulateSubitems, -1);
                }
                else
                {
                    OBLogger.WriteOBLog("Dynamic Population Request", "Automatic: " + e.TargetItemGuid + " - " + e.TargetItem + ".  Depth: " + e.PopulationDepth + " PopulateProperties: " + e.PopulateProperties + " PopulateSubItems: " + e.PopulateSubitems, -1);
                }
            }
        }

        /// <summary>
        /// Creates a framework of Information Types and Subordinate Relationships.
        /// </summary>
        public void InitialiseInformationItemTypes()
        {
            // Each type is registered under a fixed GUID, so changing a GUID gives the type a
            // different identity than before.
            IInformationManager mgr = this.InformationManager;

            mgr.InformationTypeProvider.AddInformationItemType(new Guid("84F8FBD7-BB87-44ED-BF3F-31E938684864"), "Company");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("FA4B4F5A-3691-4966-B88C-8E591CC145A7"), "Group");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("D932A918-3618-4F47-BB8B-3B7C828EA17E"), "Patient");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("9F9BEBEA-097C-45F0-9E59-C199D95A52E6"), "Device");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("FF434E1F-31C3-402C-9E28-9E47A9F61680"), "Job");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("90BDC49E-6F8D-46A1-A875-FFEAA52FBF01"), "Address");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("81820C25-339F-4988-8241-953D472F3542"), "ApplicationState");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("04BAA305-BC71-44D1-A6D8-564BB6D02363"), "NoteContent");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("EE3D9813-FC22-4B36-8CBC-936940A33CB0"), "Note");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("D8083F8F-6002-4800-9865-72655AA42AAF"), "Companies");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("C81BF6BA-E7A5-4D64-8F91-DFE0E7B98948"), "GroupedPatient");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("02E4A154-29E3-4369-ACE1-3779C5629973"), "Metadata");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("5BC77AA0-8EA5-4C0C-9DB2-99293EF851D1"), "Order");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("5A84C443-F4AC-40D6-BF3F-37756DCB3A6E"), "OrderLine");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("C23049F3-5727-471F-9532-8A2F90FAF98A"), "Groups");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("DB31EE74-B9FA-46F4-ADF2-8E43973FEF28"), "SiteLocalisationSettings");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("301B7445-8CD8-4B3B-B935-1E19FD0FAC56"), "Sites");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("810B1F42-8CA7-447E-A099-D31A2331DBDF"), "Site");

            mgr.InformationTypeProvider.AddInformationItemType(new Guid("246a8258-9377-4341-ad86-eaa09e5f538b"), "OrderEmail");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("03A8FE4D-96EA-493C-9715-C2192883218C"), "ApplicationDBConnectionDefinition");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("fd362791-f596-4b37-ba55-38eeae7714e9"), "AdditionalCharts");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("A129EEA5-5909-4DF0-A4EA-E4167786AA70"), "SyncData");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("BBDC0E48-F301-40BB-A796-DE1A3A4CF40C"), "SyncChangeItem");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("C9041649-4858-4429-925B-6FC40D42B739"), "SyncClient");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("7394BBF9-5FA1-4296-A216-0CBD90B32B0E"), "SyncChangeDetail");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("008BB853-F00E-41FA-8270-CEC983DBA7D6"), "Users");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("1E1935F8-16AF-4E34-BB07-1AF3B7CC65D8"), "Roles");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("11062DC0-8876-4ED9-A7A3-F2194A465824"), "User");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("CC1F4778-088B-4D40-9117-F87604275F35"), "Role");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("C8BEC84D-8307-471D-82E7-A581EDC89DC2"), "Permissions");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("2454FC99-3D83-48AC-8162-6D3D37AAE5F6"), "AppRootItemType");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("309E7D68-FF64-4179-99E0-82C823ADE250"), "AppointmentType");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("8A6003D4-2E9B-4C26-9518-C9CC387E715D"), "ExportMetaData");
            mgr.InformationTypeProvider.AddInformationItemType(new Guid("A4842D0A-18B0-456C-BCDA-D09D9D954016"), "TasklistType");

            // Runs after every type above is registered.
            InitialiseItemTypeProperties();
        }

        /// <summary>
        /// Creates the top-level Sites item under a fixed GUID, with both populated flags false,
        /// and adds it with a null parent so it sits at the root. The item is kept in SitesRootItem
        /// for the rest of the class.
        /// </summary>
        public void InitialiseRootItems()
        {
            IInformationManager mgr = this.InformationManager;
            this.SitesRootItem = mgr.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
            this.SitesRootItem.PropertiesPopulated = false;
            this.SitesRootItem.SubItemsPopulated = false;
            mgr.AddItem(null, this.SitesRootItem);
        }

        #endregion     
    }
}
