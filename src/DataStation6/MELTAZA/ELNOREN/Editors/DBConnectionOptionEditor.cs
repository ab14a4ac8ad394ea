/*
 * Lets the user edit how the Data Station reaches its database (direct SQL Server, a SQL Server CE
 * file, or a service address), plus per-plugin connection definitions. On initialisation each
 * value is layered from machine settings, then user settings, then command-line arguments, and the
 * result is copied into the text boxes and dependency properties; the loaded text values become
 * the baseline in _changedText. Site lookups open a temporary InformationManager instance under
 * the key "CheckSites" and discard it afterwards. On save the same three layers are rebuilt and
 * compared with the screen; if anything differs, all user settings are written and a restart is
 * requested. Plugin connection definitions are stored separately, under a per-machine path in the
 * InformationManager tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Reflection;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Plugins;


namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for DBConnectionOptionEditor.xaml
    /// </summary>
    public partial class DBConnectionOptionEditor : DocumentEditor
    {
        /// <summary>
        /// Baseline of each tracked input control and its loaded text, keyed by the control.
        /// InitialiseFromApplicationSettings creates and seeds it, TextBox_Changed updates it, and
        /// HandleSaveComplete asks TextHasChanged whether any entry differs.
        /// </summary>
        private Dictionary<Object, OBTextBoxChanged> _changedText;

        /// <summary>
        /// Backup and restore folders for the CE file. They come only from user settings, can be
        /// replaced by the backup dialog, and are compared with the stored values on save, so
        /// changing only a folder still triggers a write.
        /// </summary>
        private string _backupCeFolder;
        private string _restoreCeFolder;

        #region Constructor
        /// <summary>
        /// InitializeComponent must run before Initialise, because
        /// InitialiseFromApplicationSettings writes straight into the named XAML controls.
        /// </summary>
        public DBConnectionOptionEditor()
            : base()
        {
            InitializeComponent();
        }
        #endregion 

        #region Editor Interface

        /// <summary>
        /// The get internal editor name.
        /// </summary>
        public override string EditorName
        {
            get { return "DBConnectionOptionEditor"; }
        }

        /// <summary>
        /// The get display name.
        /// </summary>
        public override string DisplayName
        {
            // GetTranslation returns the text for the numeric id, or the given English text when
            // no translation exists.
            get { return GetTranslation(99014, "Database"); }
        }

        /// <summary>
        /// The get group heading.
        /// </summary>
        public override string GroupDisplayName
        {
            get { return GetTranslation(99015, "Standard Data Station Options"); }
        }
        
        /// <summary>
        /// The get file name ds6.dat
        /// </summary>
        protected override string TextDBPath
        {
            // File name handed to the base editor; this class never opens it itself.
            get { return "DS6.dat"; }
        }

        /// <summary>
        /// see. base
        /// </summary>
        protected override bool UseStandardTaskPaneContext
        {
            // False keeps the base editor from using its standard task pane context for this page.
            get { return false; }
        }

        /// <summary>
        /// Wrapper over a dependency property so XAML bindings see changes. When true,
        /// HideSiteCompactEditionConnectionControls queries the CE file for its sites before
        /// deciding what to show.
        /// </summary>
        public bool ConnectToSqlCe
        {
            get { return (bool)base.GetValue(ConnectToSqlCeProperty); }
            set
            {
                base.SetValue(ConnectToSqlCeProperty, value);
            }
        }

        /// <summary>
        /// Address of the connection service. It is loaded from settings and the command line,
        /// replaced by the site chosen in BrowseServiceSites, and inserted into the service error
        /// messages.
        /// </summary>
        public string ServiceAddress
        {
            get { return (string)base.GetValue(ServiceAddressProperty); }
            set { base.SetValue(ServiceAddressProperty, value); }
        }

        /// <summary>
        /// When true, AvailableSiteNames builds the direct data layer with the user name and
        /// password boxes instead of the server-and-name-only constructor.
        /// </summary>
        public bool CustomConnectionMethod
        {
            get { return (bool)base.GetValue(CustomConnectionMethodProperty); }
            set { base.SetValue(CustomConnectionMethodProperty, value); }
        }

        /// <summary>
        /// Direct SQL Server mode. It gates the site query in HideSiteDirectConnectionControls and
        /// decides which site box BrowseSites fills.
        /// </summary>
        public bool ConnectDirectlyToDB
        {
            get { return (bool)base.GetValue(ConnectDirectlyToDBProperty); }
            set { base.SetValue(ConnectDirectlyToDBProperty, value); }
        }

        public bool ConnectToService
        {
            get { return (bool)base.GetValue(ConnectToServiceProperty); }
            set { base.SetValue(ConnectToServiceProperty, value); }
        }

        /// <summary>
        /// Set to true when at least one plugin reports a connection setting. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool HasAppSpecificDBConnectionSettings
        {
            get { return (bool)base.GetValue(HasAppSpecificDBConnectionSettingsProperty); }
            set { base.SetValue(HasAppSpecificDBConnectionSettingsProperty, value); }
        }
        /// <summary>
        /// Plugin connection settings keyed by connection ID. The dictionary is rebuilt from
        /// scratch on each InitialiseAdvancedDbConnections call.
        /// </summary>
        protected Dictionary<string, AppDBConnectionSetting> AppDBConnectionSettings { get; set; }

        /// <summary>
        /// Registered without metadata, so the bool properties start as false and ServiceAddress as
        /// null until InitialiseFromApplicationSettings assigns them.
        /// </summary>
        public static readonly DependencyProperty ConnectToSqlCeProperty = DependencyProperty.Register("ConnectToSqlCe", typeof(bool), typeof(DBConnectionOptionEditor));
        public static readonly DependencyProperty ServiceAddressProperty = DependencyProperty.Register("ServiceAddress", typeof(string), typeof(DBConnectionOptionEditor));
        public static readonly DependencyProperty CustomConnectionMethodProperty = DependencyProperty.Register("CustomConnectionMethod", typeof(bool), typeof(DBConnectionOptionEditor));
        public static readonly DependencyProperty ConnectDirectlyToDBProperty = DependencyProperty.Register("ConnectDirectlyToDB", typeof(bool), typeof(DBConnectionOptionEditor));
        public static readonly DependencyProperty ConnectToServiceProperty = DependencyProperty.Register("ConnectToService", typeof(bool), typeof(DBConnectionOptionEditor));
        public static readonly DependencyProperty HasAppSpecificDBConnectionSettingsProperty = DependencyProperty.Register("HasAppSpecificDBConnectionSettings", typeof(bool), typeof(DBConnectionOptionEditor));


        /// <summary>
        /// see. base
        /// </summary>
        public override bool Initialise()
        {
            // The base initialisation runs first. The settings load follows whatever the base
            // returned, and OK only carries the base result.
            bool OK = base.Initialise();

            InitialiseFromApplicationSettings();
            
            return OK;
        }

        protected override bool InitialiseAdditional()
        {
            bool OK = base.InitialiseAdditional();
            // Array Contains uses exact, case-sensitive element equality, so only the two
            // spellings listed hide the site browse button; "-CONNECTION" or "-connection:x" do
            // not.
            string[] arguments = Environment.GetCommandLineArgs();
            if (arguments.Contains("-Connection") || arguments.Contains("-connection"))
            {
                btnBrowseSites.Visibility = Visibility.Collapsed;
            }
            // Runs after the base additional initialisation, so plugins are asked for their
            // connection IDs once the editor is set up.
            InitialiseAdvancedDbConnections();
            // The button caption joins the two translated words, for example "Backup/ Restore...".
            btnBackupAndRestore.Content = GetTranslation(99070, "Backup") + "/ " + GetTranslation(99071, "Restore") + "...";
            return OK;
        }

        /// <summary>
        /// Get the connection setting IDs from any plugins that may need a connection
        /// </summary>
        private void InitialiseAdvancedDbConnections()
        {
            // A fresh dictionary is created on every call, so IDs from a previous run are not
            // kept.
            AppDBConnectionSettings = new Dictionary<string, AppDBConnectionSetting>();
            IDSPluginAction pluginAction = CreatePluginAction("GetDBConnectionSettingIDs");
            // The request is broadcast to the app-info plugins, and their answers are collected in
            // pluginAction.Response.
            OnRequestBroadcastToAppInfoPlugins(new DSPluginActionEventArgs(pluginAction));
            if (pluginAction.Response.Result == ActionResult.Completed)
            {
                // Expected reply layout: ResponseCount, then Response0 to ResponseN-1. Each
                // response carries DBConnectionSettingsCount and indexed
                // DBConnectionSettingID/DBConnectionSettingDisplayName pairs. Counts are unboxed
                // straight to int, so they must be stored as int; a missing count gives 0.
                int responsesCount = (int)pluginAction.Response.GetResponseDataValue("ResponseCount", (object)0);
                for (int i = 0; i < responsesCount; i++)
                {
                    // A slot that is missing or holds something other than a response yields null
                    // and is skipped, as is any response that did not complete.
                    IDSPluginActionResponse response = pluginAction.Response.GetResponseDataValue("Response" + i) as IDSPluginActionResponse;

                    if (response != null && response.Result == ActionResult.Completed)
                    {
                        int connectionSettingListCount = (int)response.GetResponseDataValue("DBConnectionSettingsCount", (object)0);
                        if (connectionSettingListCount > 0)
                        {
                            for (int index = 0; index < connectionSettingListCount; index++)
                            {
                                // A missing ID or display name becomes an empty string, which is
                                // still passed on and stored under that key. For example, two
                                // plugins each reporting "Reports" leave one entry, carrying the
                                // display name of the later one.
                                string connectionSettingID = response.GetResponseDataValue("DBConnectionSettingID" + index, (object)string.Empty) as string;
                                string connectionSettingDisplayName = response.GetResponseDataValue("DBConnectionSettingDisplayName" + index, (object)string.Empty) as string;

                                PopulateConnectionSetting(connectionSettingID, connectionSettingDisplayName);
                            }
                        }
                    }
                }
            }

            if (AppDBConnectionSettings.Count > 0)
            {
                HasAppSpecificDBConnectionSettings = true;
            }
        }

        /// <summary>
        /// The page is marked invalid only when the service address box has a binding validation
        /// error and service mode is ticked. The error box appears only while the editor is active
        /// and hosted in a window, so validation stays silent otherwise.
        /// </summary>
        public override ValidityStatus JobDataValid()
        {
            var result = base.JobDataValid();
            if (Validation.GetHasError(txtOBServiceServer) && chkConnectViaService.IsChecked == true)
            {
                result = ValidityStatus.Invalid;
                if (IsActive)
                {
                    string strMessage = GetTranslation(99061, "Please enter the server name and port number");
                    Window win = Window.GetWindow(this);
                    if (win != null)
                    {
                        MessageBox.Show(win, strMessage, GetTranslation(99623, "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called for each Connection ID returned by the plugins
        /// </summary>
        private void PopulateConnectionSetting(string connectionSettingID, string connectionSettingDisplayName)
        {
            // Stored values are loaded first, then the plugin's display name is applied, which is
            // not saved in the InformationManager item. Assigning through the indexer makes a
            // repeated ID replace the earlier entry instead of throwing.
            AppDBConnectionSetting newConnectionSetting = GetConnectionSettings(connectionSettingID);
            newConnectionSetting.DBConnectionDisplayName = connectionSettingDisplayName;
            AppDBConnectionSettings[connectionSettingID] = newConnectionSetting;
        }

        /// <summary>
        /// Get a connection setting object from the Information manager
        /// </summary>
        private AppDBConnectionSetting GetConnectionSettings(string connectionSettingID)
        {
            // Starts from defaults (empty server, user and encrypted password, with default
            // connection values on). Each field is overwritten only if every level of the
            // per-machine path exists, so a missing level leaves all defaults in place.
            AppDBConnectionSetting connectionSetting = new AppDBConnectionSetting();

            // Defaults
            connectionSetting.DBConnectionID = connectionSettingID;
            connectionSetting.Server = "";
            connectionSetting.User = "";
            connectionSetting.PasswordEnc = "";
            connectionSetting.UseDefaultConnectionSettings = true;

            // Path to this machine's preferences. On machine "PC01" the last segment is
            // "SiteLocalisationSettings:PC01", so settings saved on one machine are not read on
            // another.
            string path = @"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:MachinePreferences\SiteLocalisationSettings:" + Environment.MachineName;
            IInformationItem site = InformationManager.SiteRootItem.GetItemByPath(path, false);
            if (site != null)
            {
                IInformationItem connectionParams = site.GetItem("ApplicationDBConnectionDefinitions", "SiteLocalisationSettings", false);
                if (connectionParams != null)
                {
                    IInformationItem connectionInfoItem = connectionParams.GetItem(connectionSettingID, "ApplicationDBConnectionDefinition", false);
                    if (connectionInfoItem != null)
                    {
                        connectionSetting.Server = connectionInfoItem.GetValueAsString("Server", "");
                        connectionSetting.User = connectionInfoItem.GetValueAsString("User", "");
                        // "PE" is copied as stored; the password stays in its encrypted form
                        // inside AppDBConnectionSetting.
                        connectionSetting.PasswordEnc = connectionInfoItem.GetValueAsString("PE", "");
                        // An item without this value falls back to true, so a connection uses the
                        // default values unless it was explicitly saved otherwise.
                        connectionSetting.UseDefaultConnectionSettings = connectionInfoItem.GetValueAsBool("UseDefaultConnectionValues", true);
                    }
                }
            }
            return connectionSetting;
        }

        /// <summary>
        /// Update the Information manager
        /// </summary>
        private void UpdateInformationmanagerWithConnectionSettings(AppDBConnectionSetting connectionSetting)
        {
            // Find-or-add at each level: the site path is looked up with the flag set to true, and
            // the definitions container and the per-ID item are added when missing. Values are
            // only set on the items here; ShowAppConnectionSettingsDialog requests the save
            // afterwards.
            string path = @"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:MachinePreferences\SiteLocalisationSettings:" + Environment.MachineName;
            IInformationItem site = InformationManager.SiteRootItem.GetItemByPath(path, true);
            if (site != null)
            {
                IInformationItem connectionParams = site.GetItem("ApplicationDBConnectionDefinitions", "SiteLocalisationSettings", false);
                if (connectionParams == null)
                {
                    connectionParams = InformationManager.AddItem(site, "ApplicationDBConnectionDefinitions", "SiteLocalisationSettings");
                }
                if (connectionParams != null)
                {
                    IInformationItem connectionInfoItem = connectionParams.GetItem(connectionSetting.DBConnectionID, "ApplicationDBConnectionDefinition", false);
                    if (connectionInfoItem == null)
                    {
                        connectionInfoItem = InformationManager.AddItem(connectionParams, connectionSetting.DBConnectionID, "ApplicationDBConnectionDefinition");
                    }
                    if (connectionInfoItem != null)
                    {
                        connectionInfoItem.SetValue("Server", connectionSetting.Server);
                        connectionInfoItem.SetValue("User", connectionSetting.User);
                        connectionInfoItem.SetValue("PE", connectionSetting.PasswordEnc);
                        // All four values are written, whether or not they changed, once any one
                        // of them differed.
                        connectionInfoItem.SetValue("UseDefaultConnectionValues", connectionSetting.UseDefaultConnectionSettings);
                    }
                }
            }
        }

        /// <summary>
        /// see. base
        /// </summary>
        protected override bool UseDefaultEditorSpecificBinding
        {
            // False turns off the base editor's default editor-specific binding; this class fills
            // its controls in code instead.
            get { return false; }
        }

        protected string DefaultCEFilename
        {
            get
            {
                // Default CE database path: ds.sdf in a fixed folder under the common application
                // data folder. It is used when neither machine nor user settings name a file.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sample Vendor", "Database", "ds.sdf");
            }
        }

        /// <summary>
        /// Site name treated as the plain single-site case; the comparisons against it ignore case.
        /// </summary>
        protected string DefaultSiteName
        {
            get { return "DefaultSite"; }
        }

        /// <summary>
        /// The CE site label, box and browse button are shown when the site name is not
        /// DefaultSite, or when CE mode is on and the file reports more than one site. For example,
        /// "defaultsite" with one site in the file keeps them collapsed. In CE mode this opens the
        /// file, so a bad path pops up the "Cannot load sites" message.
        /// </summary>
        private void HideSiteCompactEditionConnectionControls(string siteName)
        {
            var visibility = Visibility.Collapsed;
            IList<IOBDBAvailableSite> availableSites = null;
            if (ConnectToSqlCe)
            {
                availableSites = AvailableSiteNames();
            }

            // siteName must not be null here; callers pass TextBox.Text or string.Empty.
            if (!siteName.Equals(DefaultSiteName, StringComparison.OrdinalIgnoreCase))
            {
                visibility = Visibility.Visible;
            }

            if (availableSites != null && availableSites.Count > 1)
            {
                visibility = Visibility.Visible;
            }

            lblSiteCompactEditionConnection.Visibility = visibility;
            txtSqlServerCeSite.Visibility = visibility;
            btnBrowseSqlServerCeSites.Visibility = visibility;
        }

        /// <summary>
        /// Same visibility rule as the CE version, but for direct SQL Server mode. It also shows
        /// the "check connection" button exactly when the site controls are collapsed, so only one
        /// of the two ways to choose a site is offered.
        /// </summary>
        private void HideSiteDirectConnectionControls(string siteName)
        {
            var visibility = Visibility.Collapsed;
            IList<IOBDBAvailableSite> availableSites = null;
            if (ConnectDirectlyToDB)
            {
                availableSites = AvailableSiteNames();
            }

            if (!siteName.Equals(DefaultSiteName, StringComparison.OrdinalIgnoreCase))
            {
                visibility = Visibility.Visible;
            }

            if (availableSites != null && availableSites.Count > 1)
            {
                visibility = Visibility.Visible;
            }

            lblSiteDirectConnection.Visibility = visibility;
            txtSite.Visibility = visibility;
            btnBrowseSites.Visibility = visibility;

            if (visibility == Visibility.Visible)
            {
                BtnCheckDirectConnection.Visibility = Visibility.Collapsed;
            }
            else
            {
                BtnCheckDirectConnection.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Each value passes through three layers, with later layers winning. For example, with no
        /// machine DBServer the default is "(local)\sqlexpress"; a user setting "SRV1" replaces it,
        /// and an argument "-dbServer:SRV2" finally gives SRV2.
        /// </summary>
        private void InitialiseFromApplicationSettings()
        {
            var config = new ApplicationSettings("DSFrameworkManager.config");

            // default values
            bool connectDirectlyToDB = config.GetMachineSettingBoolean("ConnectDirectlyToDB", false);
            bool connectToService = config.GetMachineSettingBoolean("ConnectToOBService", false);
            // CE mode is the only connection flag whose machine default is true.
            bool connectToSqlCe = config.GetMachineSettingBoolean("ConnectToSqlCe", true);
            CustomConnectionMethod = config.GetMachineSettingBoolean("CustomConnectionMethod", false);
            ServiceAddress = config.GetMachineSetting("OBServiceServer", "(local)");

            txtDBServer.Text = config.GetMachineSetting("DBServer", "(local)\\sqlexpress");
            txtDBName.Text = config.GetMachineSetting("DBName", "ds.dat");
            txtSite.Text = config.GetMachineSetting("Site", DefaultSiteName);
            // User name and password stay in their stored, encrypted form through both settings
            // layers and are decrypted only when placed into the boxes below.
            string sqlServerPassword = config.GetMachineSetting("SqlServerPassword", string.Empty);
            string sqlServerUserName = config.GetMachineSetting("SqlServerUserName", string.Empty);
            txtSqlServerCeSite.Text = config.GetMachineSetting("SqlServerCeSite", DefaultSiteName);
            txtSqlServerCeFile.Text = config.GetMachineSetting("SqlServerCeFile", DefaultCEFilename);

            // user overrides
            connectDirectlyToDB = config.GetUserSettingBool("ConnectDirectlyToDB", connectDirectlyToDB);
            connectToService = config.GetUserSettingBool("ConnectToOBService", connectToService);
            connectToSqlCe = config.GetUserSettingBool("ConnectToSqlCe", connectToSqlCe);
            CustomConnectionMethod = config.GetUserSettingBool("CustomConnectionMethod", CustomConnectionMethod);
            ServiceAddress = config.GetUserSetting("OBServiceServer", ServiceAddress);

            txtDBServer.Text = config.GetUserSetting("DBServer", txtDBServer.Text);
            txtDBName.Text = config.GetUserSetting("DBName", txtDBName.Text);
            txtSite.Text = config.GetUserSetting("Site", txtSite.Text);
            sqlServerUserName = config.GetUserSetting("SqlServerUserName", sqlServerUserName);
            sqlServerPassword = config.GetUserSetting("SqlServerPassword", sqlServerPassword);
            txtPassword.Password = OBDesCrypto.DecryptedString(sqlServerPassword);
            txtUsername.Text = OBDesCrypto.DecryptedString(sqlServerUserName);

            txtSqlServerCeSite.Text = config.GetUserSetting("SqlServerCeSite", txtSqlServerCeSite.Text);
            txtSqlServerCeFile.Text = config.GetUserSetting("SqlServerCeFile", txtSqlServerCeFile.Text);

            // Read args
            ConnectDirectlyToDB = CheckCommandLineArgExists("-connectDirectly", connectDirectlyToDB);
            ConnectToService = CheckCommandLineArgExists("-connectToOBService", connectToService);
            ConnectToSqlCe = CheckCommandLineArgExists("-connectToSQLCE", connectToSqlCe);

            ServiceAddress = GetCommandLineArgumentValue("-obServiceServer", ServiceAddress);
            txtDBServer.Text = GetCommandLineArgumentValue("-dbServer", txtDBServer.Text);
            txtDBName.Text = GetCommandLineArgumentValue("-dbName", txtDBName.Text);
            txtSite.Text = GetCommandLineArgumentValue("-site", txtSite.Text);
            // The same "-site" argument seeds both the direct and the CE site boxes.
            txtSqlServerCeSite.Text = GetCommandLineArgumentValue("-site", txtSqlServerCeSite.Text);
            txtSqlServerCeFile.Text = GetCommandLineArgumentValue("-sqlServerCEFile", txtSqlServerCeFile.Text);

            // The dictionary is created once and reused if this method runs again.
            if (_changedText == null)
            {
                _changedText = new Dictionary<Object, OBTextBoxChanged>();
            }

            // The backup and restore folders have no machine default and no command-line override.
            _backupCeFolder = config.GetUserSetting("SqlServerCeBackupFolder");
            _restoreCeFolder = config.GetUserSetting("SqlServerCeRestoreFolder");

            // Baselines are taken after all three layers are applied, so values that came from
            // settings or the command line do not count as user edits.
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtOBServiceServer, ServiceAddress);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtDBServer, txtDBServer.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtDBName, txtDBName.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtSite, txtSite.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtSqlServerCeSite, txtSqlServerCeSite.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtSqlServerCeFile, txtSqlServerCeFile.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtUsername, txtUsername.Text);
            OBTextBoxChanged.TextBoxChangesInit(_changedText, txtPassword, txtPassword.Password);

            // hide/show controls
            HideSiteDirectConnectionControls(txtSite.Text);
            HideSiteCompactEditionConnectionControls(txtSqlServerCeSite.Text);
        }

        /// <summary>
        /// First argument that starts, ignoring case, with the name plus ':' wins. The rest of that
        /// argument is returned with its original case. For example, "-DBSERVER:Srv\Inst" with
        /// "-dbServer" gives "Srv\Inst", taken by cutting parameterName.Length + 1 characters.
        /// </summary>
        private string GetCommandLineArgumentValue(string parameterName, string defaultValue)
        {
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (arg != null && arg.ToLowerInvariant().StartsWith(parameterName.ToLowerInvariant() + ":"))
                {
                    return arg.Substring((parameterName.Length + 1));
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Case-insensitive prefix test without a colon: any argument beginning with the name, such
        /// as "-CONNECTTOSQLCE", sets the result to true. With no match the caller's default is
        /// returned unchanged.
        /// </summary>
        private bool CheckCommandLineArgExists(string parameterName, bool defaultValue)
        {
            bool result = defaultValue;

            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (arg != null && arg.ToLowerInvariant().StartsWith(parameterName.ToLowerInvariant()))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds what the last load would have produced (machine settings, user overrides, then
        /// command line) and compares it with the screen. If anything differs, every connection
        /// value is written to user settings and a restart is requested.
        /// </summary>
        public override void HandleSaveComplete()
        {
            base.HandleSaveComplete();

            var config = new ApplicationSettings("DSFrameworkManager.config");

            // default values
            string oldServiceAddress = config.GetMachineSetting("OBServiceServer", "(local)");
            string oldDBServer = config.GetMachineSetting("DBServer", "(local)\\sqlexpress");
            string oldDBName = config.GetMachineSetting("DBName", "ds.dat");
            string oldSite = config.GetMachineSetting("Site", DefaultSiteName);
            string oldServiceSite = config.GetMachineSetting("ServiceSite", DefaultSiteName);
            string oldSiteCeFile = config.GetMachineSetting("SqlServerCeFile", DefaultCEFilename);
            string oldSqlServerUserName = config.GetMachineSetting("SqlServerUserName", string.Empty);
            string oldSqlServerPassword = config.GetMachineSetting("SqlServerPassword", string.Empty);
            bool oldConnectDirectlyToDB = config.GetMachineSettingBoolean("ConnectDirectlyToDB", false);
            bool oldConnectToService = config.GetMachineSettingBoolean("ConnectToOBService", false);
            bool oldConnectToSqlCe = config.GetMachineSettingBoolean("ConnectToSqlCe", true);
            bool oldCustomConnectionMethod = config.GetMachineSettingBoolean("CustomConnectionMethod", false);

            // The stored folders are read before anything is written so they can be compared with
            // the fields the backup dialog may have changed.
            string oldBackupFolder = config.GetUserSetting("SqlServerCeBackupFolder");
            string oldRestoreFolder = config.GetUserSetting("SqlServerCeRestoreFolder");

            oldServiceAddress = config.GetUserSetting("OBServiceServer", oldServiceAddress);
            oldDBServer = config.GetUserSetting("DBServer", oldDBServer);
            oldDBName = config.GetUserSetting("DBName", oldDBName);
            oldSite = config.GetUserSetting("Site", oldSite);
            oldServiceSite = config.GetUserSetting("ServiceSite", oldServiceSite);
            oldSqlServerUserName = config.GetUserSetting("SqlServerUserName", oldSqlServerUserName);
            oldSqlServerPassword = config.GetUserSetting("SqlServerPassword", oldSqlServerPassword);
            oldConnectDirectlyToDB = config.GetUserSettingBool("ConnectDirectlyToDB", oldConnectDirectlyToDB);
            oldConnectToService = config.GetUserSettingBool("ConnectToOBService", oldConnectToService);
            oldConnectToSqlCe = config.GetUserSettingBool("ConnectToSqlCe", oldConnectToSqlCe);
            oldSiteCeFile = config.GetUserSetting("SqlServerCeFile", oldSiteCeFile);
            oldCustomConnectionMethod = config.GetUserSettingBool("CustomConnectionMethod", oldCustomConnectionMethod);

            // Read args
            bool oldConnectDirectlyValue = CheckCommandLineArgExists("-connectDirectly", oldConnectDirectlyToDB);
            bool oldConnectToService2 = CheckCommandLineArgExists("-connectToOBService", oldConnectToService);
            bool oldConnectToSqlCe2 = CheckCommandLineArgExists("-connectToSQLCE", oldConnectToSqlCe);

            string oldServerAddres = GetCommandLineArgumentValue("-obServiceServer", oldServiceAddress);
            string oldOskarSite = GetCommandLineArgumentValue("-site", oldServiceSite);

            string oldServer = GetCommandLineArgumentValue("-dbServer", oldDBServer);
            string oldName = GetCommandLineArgumentValue("-dbName", oldDBName);
            string oldSiteX = GetCommandLineArgumentValue("-site", oldSite);
            string oldSiteCeFile2 = GetCommandLineArgumentValue("-sqlServerCEFile", oldSiteCeFile);

            // Values without a direct comparison here, such as user name, password and the CE site
            // and file, are caught through the text baselines by TextHasChanged.
            if (txtDBServer.Text != oldServer
                || txtDBName.Text != oldName
                || txtSite.Text != oldSiteX
                || ServiceAddress != oldServerAddres
                || ConnectToService != oldConnectToService2
                || ConnectDirectlyToDB != oldConnectDirectlyValue
                || ConnectToSqlCe != oldConnectToSqlCe2
                || CustomConnectionMethod != oldCustomConnectionMethod
                || OBTextBoxChanged.TextHasChanged(_changedText)
                || oldRestoreFolder != _restoreCeFolder
                || oldBackupFolder != _backupCeFolder)

            {
                // Everything is rewritten, not just the changed values. Credentials are stored
                // only after EncryptedString, and the flags as bool.ToString text
                // ("True"/"False").
                config.SetUserSetting("SqlServerCeBackupFolder", _backupCeFolder);
                config.SetUserSetting("SqlServerCeRestoreFolder", _restoreCeFolder);
                config.SetUserSetting("DBServer", txtDBServer.Text);
                config.SetUserSetting("DBName", txtDBName.Text);
                config.SetUserSetting("Site", txtSite.Text);
                config.SetUserSetting("SqlServerUserName", OBDesCrypto.EncryptedString(txtUsername.Text));
                config.SetUserSetting("SqlServerPassword", OBDesCrypto.EncryptedString(txtPassword.Password));
                config.SetUserSetting("SqlServerCeSite", txtSqlServerCeSite.Text);
                config.SetUserSetting("SqlServerCeFile", txtSqlServerCeFile.Text);
                config.SetUserSetting("ConnectDirectlyToDB", ConnectDirectlyToDB.ToString());
                config.SetUserSetting("ConnectToOBService", ConnectToService.ToString());
                config.SetUserSetting("ConnectToSqlCe", ConnectToSqlCe.ToString());
                config.SetUserSetting("CustomConnectionMethod", CustomConnectionMethod.ToString());
                config.SetUserSetting("OBServiceServer", ServiceAddress);

                // Nothing set above is stored until WriteSettings runs.
                config.WriteSettings();

                // When an application state item is bound, the restart is left to its owner
                // through the RequestAppRestartForConnection flag; otherwise the user is asked
                // directly.
                if (BindableItem_ApplicationState != null)
                {
                    BindableItem_ApplicationState.PropertiesCollection.SetValue("RequestAppRestartForConnection", true);
                }
                else
                {
                    string strMessage = Translations[99531, "Some changes will only take effect when the Data Station is restarted."].Text;
                    string strQuestion = Translations[99532, "Restart now?"].Text;
                    string strTitle = Translations[99532, "Restart Required"].Text;

                    // Only a Yes answer raises the RequestAppRestart action, with
                    // ClearConnectionParams set to true.
                    if (MessageBox.Show(strMessage + Environment.NewLine + Environment.NewLine + strQuestion, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        IDSPluginAction pluginAction = CreatePluginAction("RequestAppRestart");
                        pluginAction.SetActionDataValue("ClearConnectionParams", true);
                        OnActionOccurred(new DSPluginActionEventArgs(pluginAction));
                    }
                }
            }
        }

        #endregion

        #region Form / UI Events

        private void btnBrowseForSqlServers_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is shown while the server browse dialog runs, and the previous
            // cursor is put back afterwards.
            var currentCursor = this.Cursor;
            Cursor = Cursors.Wait;

            txtDBServer.Text = BrowseForSqlServers(txtDBServer.Text);

            this.Cursor = currentCursor;
        }

        /// <summary>
        /// Returns the server chosen in the dialog, or the current text unchanged when the dialog
        /// is cancelled.
        /// </summary>
        private string BrowseForSqlServers(string currentServer)
        {
            string server = currentServer;

            var dialog = new ServerBrowseDialog(currentServer)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                DataContext = this.DataContext
            };

            if (dialog.ShowDialog() == true)
            {
                server = dialog.SelectedServer;
            }

            return server;
        }

        /// <summary>
        /// Sites are loaded first (possibly showing a connection error), and the selector opens
        /// even if the list is empty.
        /// </summary>
        private void btnBrowseSites_Click(object sender, RoutedEventArgs e)
        {
            var currentCursor = Cursor;
            Cursor = Cursors.Wait;

            IList<IOBDBAvailableSite> siteNames = AvailableSiteNames();
            BrowseSites(siteNames, true);

            Cursor = currentCursor;
        }

        /// <summary>
        /// Loads site names into a temporary InformationManager instance under the key
        /// "CheckSites". That instance is given its own "Sites"/"Site" item types and a holder root
        /// item, which the chosen data layer fills. Any exception shows a message box, and the
        /// method returns whatever was collected, usually an empty list.
        /// </summary>
        private IList<IOBDBAvailableSite> AvailableSiteNames()
        {
            IList<IOBDBAvailableSite> sites = new List<IOBDBAvailableSite>();

            try
            {
                // initialise an information manager
                MELTAZA.ELNOREN.Data.InformationManager.SetActiveInstanceKey("CheckSites");
                InformationManager infoMgr = (InformationManager)MELTAZA.ELNOREN.Data.InformationManager.GetInstance();
                infoMgr.InformationTypeProvider.AddInformationItemType(new Guid("301B7445-8CD8-4B3B-B935-1E19FD0FAC56"), "Sites");
                infoMgr.InformationTypeProvider.AddInformationItemType(new Guid("810B1F42-8CA7-447E-A099-D31A2331DBDF"), "Site");
                IInformationItem sitesHolderItem = infoMgr.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
                // The holder is marked as not populated so LoadSites fills it from the database.
                sitesHolderItem.PropertiesPopulated = false;
                sitesHolderItem.SubItemsPopulated = false;
                infoMgr.AddItem(null, sitesHolderItem);
                infoMgr.SiteRootItem = sitesHolderItem;

                // get the available site names from the database
                IDataLayer dataLayer = null;
                // Direct mode is checked before CE mode, so if both boxes are ticked the SQL
                // Server settings are used. With neither ticked no data layer is built and the
                // result is an empty list, without any message.
                if (this.chkConnectDirectlyToDB.IsChecked == true)
                {
                    if (this.CheckCustomConnectionMethod.IsChecked == true)
                    {
                        dataLayer = new DataLayer(txtDBServer.Text, txtDBName.Text, txtUsername.Text, txtPassword.Password);
                    }
                    else
                    {
                        dataLayer = new DataLayer(txtDBServer.Text, txtDBName.Text);
                    }
                }
                else if (this.chkConnectToSqlCE.IsChecked == true)
                {
                    // The CE path is split for the CE data layer; for example "C:\Data\ds.sdf"
                    // becomes directory "C:\Data" and file "ds.sdf".
                    var path = System.IO.Path.GetDirectoryName(txtSqlServerCeFile.Text);
                    var fileName = System.IO.Path.GetFileName(txtSqlServerCeFile.Text);
                    dataLayer = new DataLayerCe(path, fileName);
                }

                if (dataLayer != null)
                {
                    dataLayer.LoadSites(sitesHolderItem);
                    foreach (IInformationItem siteItem in sitesHolderItem)
                    {
                        // Each loaded site item's ID becomes the site name offered to the user.
                        IOBDBAvailableSite site = new OBDBAvailableSite { SiteName = siteItem.ID };
                        sites.Add(site);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetTranslation(99007, "Cannot load sites") + ":" + Environment.NewLine + Environment.NewLine + ex.Message, GetTranslation(99000, "Error connecting to database"),
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs whether loading succeeded or not: the active key is reset and the
                // "CheckSites" instance is removed.
                MELTAZA.ELNOREN.Data.InformationManager.SetActiveInstanceKey(string.Empty);
                MELTAZA.ELNOREN.Data.InformationManager.RemoveInstanceWithKey("CheckSites");
            }

            return sites;
        }

        /// <summary>
        /// Preselects the site whose name matches the direct site box exactly (case-sensitive; the
        /// last match wins). If no site matches, nothing is preselected.
        /// </summary>
        private void BrowseSites(IList<IOBDBAvailableSite> siteNames, bool showSiteNames)
        {
            try
            {
                IOBDBAvailableSite selectedSite = null;

                foreach (IOBDBAvailableSite site in siteNames)
                {
                    if (txtSite.Text == site.SiteName)
                    {
                        selectedSite = site;
                    }
                }

                var win = new SiteSelectorWindow(showSiteNames)
                {
                    Sites = siteNames,
                    SelectedSite = selectedSite,
                    Title = GetTranslation(99005, "Site"),
                    Owner = Window.GetWindow(this)
                };
                win.SetText(GetTranslation(100, "OK", true), GetTranslation(101, "Cancel", true), GetTranslation(99006, "Select Site") + ":");

                // The chosen site goes into the direct site box in direct mode, otherwise into the
                // CE site box in CE mode. Cancelling, or confirming with nothing selected, leaves
                // both unchanged.
                if (win.ShowDialog() == true)
                {
                    if (this.chkConnectDirectlyToDB.IsChecked == true && win.SelectedSite != null)
                    {
                        txtSite.Text = win.SelectedSite.SiteName;
                    }
                    else if (this.chkConnectToSqlCE.IsChecked == true && win.SelectedSite != null)
                    {
                        txtSqlServerCeSite.Text = win.SelectedSite.SiteName;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetTranslation(99007, "Cannot load sites") + ":" + Environment.NewLine + Environment.NewLine + ex.Message, GetTranslation(99000, "Error connecting to database"),
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnBrowseServiceSites_Click(object sender, RoutedEventArgs e)
        {
            var currentCursor = this.Cursor;
            Cursor = Cursors.Wait;

            BrowseServiceSites();

            this.Cursor = currentCursor;
        }

        /// <summary>
        /// Opens a service client on ServiceAddress inside the temporary "CheckSites" instance and
        /// lists the sites the service offers. Picking one replaces ServiceAddress with that site's
        /// server name. A failed Open is explained through BuildErrorMessage, and exceptions show a
        /// generic message.
        /// </summary>
        private void BrowseServiceSites()
        {
            OBDBClient client = null;
            try
            {
                // initialise an information manager
                MELTAZA.ELNOREN.Data.InformationManager.SetActiveInstanceKey("CheckSites");
                var infoMgr = MELTAZA.ELNOREN.Data.InformationManager.GetInstance();

                client = new OBDBClient();
                client.Initialise(infoMgr, null, ServiceAddress);

                if (client.Open())
                {
                    // get the available site names from the service
                    IList<IOBDBAvailableSite> names = client.QueryAvailableSites();

                    // ask the user for the site
                    if (names.Count > 0)
                    {
                        var win = new SiteSelectorWindow(false)
                        {
                            Sites = names,
                            SelectedSite = null,
                            Title = GetTranslation(99005, "Site"),
                            Owner = Window.GetWindow(this)
                        };
                        win.SetText(GetTranslation(100, "OK", true), GetTranslation(101, "Cancel", true), GetTranslation(99006, "Select Site") + ":");

                        if (win.ShowDialog() == true)
                        {
                            // The site's ServerName becomes the new address, not its SiteName.
                            ServiceAddress = win.SelectedSite.ServerName;
                        }
                    }
                    else
                    {
                        MessageBox.Show(GetTranslation(99114, "No sites available. Please check AvailableSites.config on your server."));
                    }
                }
                else // client.Open()
                {
                    MessageBox.Show(BuildErrorMessage(GetTranslation(99007, "Cannot load sites"), client), GetTranslation(99000, "Error connecting to database"),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetTranslation(99007, "Cannot load sites") + ":" + Environment.NewLine + Environment.NewLine + ex.Message, GetTranslation(99000, "Error connecting to database"),
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The temporary instance is removed whether the query succeeded or not.
                MELTAZA.ELNOREN.Data.InformationManager.SetActiveInstanceKey(string.Empty);
                MELTAZA.ELNOREN.Data.InformationManager.RemoveInstanceWithKey("CheckSites");
            }
        }

        /// <summary>
        /// Adds hints that depend on client.ErrorType. Any other type, or a null client, leaves
        /// only the default text and a trailing newline.
        /// </summary>
        private string BuildErrorMessage(string defaultMessage, OBDBClient client)
        {
            string msg = defaultMessage + Environment.NewLine;

            if (client != null)
            {
                switch (client.ErrorType)
                {
                    case "CommunicationException":
                        msg += Environment.NewLine + GetTranslation(99105, "A Communication error occured.") + Environment.NewLine;
                        msg += Environment.NewLine + GetTranslation(99106, "Possible causes:");
                        msg += Environment.NewLine + GetTranslation(99107, "No network connection.");
                        msg += Environment.NewLine + GetTranslation(99108, "The service is not running.");
                        msg += Environment.NewLine + string.Format(GetTranslation(99109, "No service configured for address {0}."), ServiceAddress);
                        msg += Environment.NewLine + GetTranslation(99110, "Ask your administrator to check site.config for the service.");
                        break;
                    case "SecurityNegotiationException":
                        msg += Environment.NewLine + string.Format(GetTranslation(99111, "Unable to build a secure connection to {0}."), ServiceAddress);
                        break;
                    case "Permission":
                        msg += Environment.NewLine + string.Format(GetTranslation(99112, "User {0} does not have permission to access this site."), Environment.UserDomainName + "\\" + Environment.UserName);
                        break;
                }
            }
            return msg;
        }

        private void btnBrowseSqlServerCeFile_Click(object sender, RoutedEventArgs e)
        {
            // The start folder comes from the assembly's company attribute under common
            // application data, for example "<company>\DataBase". It is created if missing so the
            // dialog can open there.
            string company = RalleRexUtils.GetAssemblyAttribute<AssemblyCompanyAttribute>(a => a.Company);
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company + "\\DataBase");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            OpenFileDialog dialog = new OpenFileDialog
            {
                InitialDirectory = path,
                Filter = GetTranslation(99028, "SQL Server CE Files (*.sdf)|*.sdf")
            };
            if (dialog.ShowDialog() == true)
            {
                txtSqlServerCeFile.Text = dialog.FileName;
                // Visibility is rechecked after a new file is picked, which reads the new file's
                // site list when CE mode is on.
                HideSiteCompactEditionConnectionControls(txtSqlServerCeSite.Text);
            }
        }

        private void btnBackupAndRestore_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current CE file and both folders. Its messages are supplied
            // through numbered keys 1 to 7 in its Translation dictionary, so the keys must match
            // what the dialog looks up.
            var win = new OBSqlCeBackupDlg(new ApplicationSettings("DSFrameworkManager.config"))
            {
                SqlCeFile = txtSqlServerCeFile.Text,
                CeBackupFolder = _backupCeFolder,
                CeRestoreFolder = _restoreCeFolder
            };

            win.Translation.Add(1, this.GetTranslation(99044, "Successfully copied the database file."));
            win.Translation.Add(2, this.GetTranslation(99045, "Restore failed."));
            win.Translation.Add(3, this.GetTranslation(99046, "Successfully made a backup of the database file."));
            win.Translation.Add(4, this.GetTranslation(99047, "Backup failed."));
            win.Translation.Add(5, this.GetTranslation(99056, "Do you want to backup your current database?"));
            win.Translation.Add(6, this.GetTranslation(99058, "Backup Database"));
            win.Translation.Add(7, this.GetTranslation(99057, "You have to restart the Data Station to use the restored database."));
            win.DataContext = base.DataContext;
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            if (win.ShowDialog() == true)
            {
                // The folders are kept only in the fields here; they reach the user settings on
                // the next HandleSaveComplete, which sees them as changed.
                _backupCeFolder = win.CeBackupFolder;
                _restoreCeFolder = win.CeRestoreFolder;
                // When a restore file was chosen and application state is bound, the state's owner
                // is asked to close the CE connection and restart with that file.
                if (!string.IsNullOrEmpty(win.SqlCeRestoreFile) && BindableItem_ApplicationState != null)
                {
                    BindableItem_ApplicationState.PropertiesCollection.SetValue("CloseCEConnectionAndRestart", true);
                    BindableItem_ApplicationState.PropertiesCollection.SetValue("SqlCeRestoreFile", win.SqlCeRestoreFile);
                }
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each text change updates the stored entry for that box, which TextHasChanged later
        /// compares with its loaded value.
        /// </summary>
        private void TextBox_Changed(object sender, TextChangedEventArgs e)
        {
            TextBox control = sender as TextBox;
            if (control != null)
            {
                OBTextBoxChanged.TextBoxChanges(_changedText, control, control.Text);
            }
        }

        private void btnAppConnectionSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowAppConnectionSettingsDialog();
        }

        /// <summary>
        /// Shows the plugin connection definitions, ordered by display name, for editing. After OK,
        /// each entry is compared with the version re-read from the InformationManager, and only
        /// differing ones are written. The shared definitions item is then saved once.
        /// </summary>
        private void ShowAppConnectionSettingsDialog()
        {
            var collection = new System.Collections.ObjectModel.ObservableCollection<AppDBConnectionSetting>(AppDBConnectionSettings.Values.OrderBy(x => x.DBConnectionDisplayName));
            var dialog = new AppSpecificDBConnectionsWindow
            {
                ConnectionDefinitions = collection,
                Translations = this.Translations
            };
            bool save = false;
            if (dialog.ShowDialog() == true)
            {
                foreach (var item in collection)
                {
                    // Re-reading gives the stored state, so an entry counts as changed only if it
                    // differs from what was saved, not from what was shown when the dialog opened.
                    var originalItem = GetConnectionSettings(item.DBConnectionID);

                    if (originalItem.UseDefaultConnectionSettings != item.UseDefaultConnectionSettings
                        || originalItem.PasswordEnc != item.PasswordEnc
                        || originalItem.Server != item.Server
                        || originalItem.User != item.User)
                    {
                        UpdateInformationmanagerWithConnectionSettings(item);
                        save = true;
                    }
                }
            }
            if (save)
            {
                // The parent definitions item is saved only if at least one entry changed; its
                // path lookup uses the flag set to false.
                string path = @"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:MachinePreferences\SiteLocalisationSettings:" + Environment.MachineName;
                IInformationItem site = InformationManager.SiteRootItem.GetItemByPath(path, false);
                if (site != null)
                {
                    IInformationItem connectionParamsItem = site.GetItem("ApplicationDBConnectionDefinitions", "SiteLocalisationSettings", false);
                    if (connectionParamsItem != null)
                    {
                        RequestSaveInformationItem(connectionParamsItem, true, true);
                    }
                }
            }
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The wait cursor covers the site query and any dialogs that follow, and the previous
        /// cursor is restored afterwards.
        /// </summary>
        private void BtnCheckDirectConnection_OnClick(object sender, RoutedEventArgs e)
        {
            var currentCursor = this.Cursor;
            Cursor = Cursors.Wait;

            CheckSites();

            this.Cursor = currentCursor;
        }

        /// <summary>
        /// Check if we need to show the Browse for sites button or that the site is already set
        /// </summary>
        private void CheckSites()
        {
            var availableSites = AvailableSiteNames();

            if (availableSites.Count > 1)
            {
                // show browse button
                HideSiteDirectConnectionControls(string.Empty);
                BrowseSites(availableSites, true);
            }
            else if (availableSites.Count == 1 && !availableSites[0].SiteName.Equals(DefaultSiteName, StringComparison.OrdinalIgnoreCase))
            {
                HideSiteDirectConnectionControls(string.Empty);
                BrowseSites(availableSites, true);
            }
            else if (availableSites.Count == 0)
            {
                // could not connect or could not find a site
                var win = Window.GetWindow(this);
                if (win != null)
                {
                    MessageBox.Show(win, GetTranslation(99000, "Error connecting to database"), GetTranslation(99623, "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // Success!!
                if (availableSites.Count == 1 && availableSites[0].SiteName.Equals(DefaultSiteName, StringComparison.OrdinalIgnoreCase))
                {
                    var win = Window.GetWindow(this);
                    if (win != null)
                    {
                        MessageBox.Show(win, GetTranslation(99064, "Successfully connected to the database."), GetTranslation(99063, "Success"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }

        }

        /// <summary>
        /// Ticking CE mode re-evaluates the CE site controls, querying the file's sites.
        /// </summary>
        private void ChkConnectToSqlCE_OnChecked(object sender, RoutedEventArgs e)
        {
            HideSiteCompactEditionConnectionControls(txtSqlServerCeSite.Text);
        }

        /// <summary>
        /// Ticking direct mode re-evaluates the direct site controls and the check button, querying
        /// the server's sites.
        /// </summary>
        private void ChkConnectDirectlyToDB_OnChecked(object sender, RoutedEventArgs e)
        {
            HideSiteDirectConnectionControls(txtSite.Text);
        }

        #endregion

    }
}
