namespace MELTAZA.ELNOREN.Forms.WPF
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Windows;
    using System.Windows.Controls;
    using MELTAZA.ELNOREN.Applications;
    using MELTAZA.ELNOREN.Data;
    using MELTAZA.ELNOREN.Editors;
    using MELTAZA.ELNOREN.Plugins;
    using MELTAZA.ELNOREN.Tools;
    using MELTAZA.ELNOREN.Utilities;

    /// <summary>
    /// The content of the DataStation window: creates the DSFrameworkManager, runs its start-up
    /// behind the splash screen, hosts the menu, the task pane and the document editors (the home
    /// editor first) and, when started with -service:address, the DSService endpoint.
    /// </summary>
    public class DataStationNavigation : UserControl
    {
        private readonly Menu mainMenu = new Menu();
        private readonly StackPanel taskPanePanel = new StackPanel { Width = 220 };
        private readonly Grid documentEditorPanel = new Grid();
        private ServiceHost serviceHost;
        private SearchWindow searchWindow;
        private bool started;

        public DataStationNavigation()
        {
            DockPanel layout = new DockPanel();
            DockPanel.SetDock(mainMenu, Dock.Top);
            DockPanel.SetDock(taskPanePanel, Dock.Left);
            layout.Children.Add(mainMenu);
            layout.Children.Add(taskPanePanel);
            layout.Children.Add(documentEditorPanel);
            Content = layout;

            FrameworkManager = new DSFrameworkManager();
            Loaded += DataStationNavigation_Loaded;
        }

        public DSFrameworkManager FrameworkManager { get; private set; }

        /// <summary>
        /// Set once the window has closed or the session ended, so the save check runs only once.
        /// </summary>
        public bool IsClosed { get; set; }

        public bool HideWhenClosedByUser
        {
            get { return FrameworkManager.HideWhenClosedByUser; }
        }

        private static string[] CommandLine
        {
            get { return Environment.GetCommandLineArgs(); }
        }

        #region Start-up

        private void DataStationNavigation_Loaded(object sender, RoutedEventArgs e)
        {
            if (started || IsClosed)
                return;
            started = true;

            Window owner = Window.GetWindow(this);
            DSSplashScreen splash = new DSSplashScreen { FrameworkManager = FrameworkManager };
            splash.Show();
            try
            {
                // the appearance the general options page stores takes effect at the next start
                bool classic = RalleRexUtils.CommandLineContains("-classic", CommandLine) || (string)FrameworkManager.LoadUserSetting("Appearance", "standard") == "classic";
                string serviceAddress = GetServiceAddress();
                FrameworkManager.MainWindow = owner;
                FrameworkManager.MainMenu = mainMenu;
                FrameworkManager.TaskPanePlaceholderPanel = taskPanePanel;
                FrameworkManager.DocumentEditorPlaceholderPanel = documentEditorPanel;
                FrameworkManager.IsClassicMode = classic;
                FrameworkManager.AllowFirstTimeInitialisation = true;
                FrameworkManager.AllowDefaultDS6Users = true;
                FrameworkManager.AppInfoPluginCategory = "ApplicationInformation";
                FrameworkManager.AppInfoPluginsPath = new List<string> { Path.Combine(DSTools.GetOBRootPath(false, false), "Applications") };
                FrameworkManager.AppInfoPluginsDevPaths = File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevEnv.txt"))
                    ? new List<string> { Path.Combine(DSTools.GetOBRootPath(true, true), "Applications") }
                    : new List<string>();
                if (serviceAddress != null)
                    FrameworkManager.HomeDocumentEditorPlugin = new B1HomeDocumentEditorPlugin();
                else if (classic)
                    FrameworkManager.HomeDocumentEditorPlugin = new ClassicHomeDocumentEditorPlugin();
                else
                    FrameworkManager.HomeDocumentEditorPlugin = new HomeDocumentEditorPlugin();

                FrameworkManager.RequestShowOptionsDialog += FrameworkManager_RequestShowOptionsDialog;
                FrameworkManager.InitialiseInformationItemTypes();
                FrameworkManager.CreatePluginManagers();
                FrameworkManager.Initialise(owner);
                WriteRegisteredEdition();
                if (!FrameworkManager.ConfirmUserAtStartup())
                {
                    CloseDataStation();
                    return;
                }
                FrameworkManager.CompleteInitialisation();
                FrameworkManager.RequestCloseApplication += FrameworkManager_RequestCloseApplication;
                FrameworkManager.FrameWorkManagerAction += FrameworkManager_FrameWorkManagerAction;
                AddSyncMenuItem();
                if (FrameworkManager.ConnectionOK)
                {
                    AddSearchAndOptionsMenuItems();
                    AddHierarchyAndOrdersMenuItems();
                }
                AddAboutMenuItem();

                if (serviceAddress != null)
                    StartService(serviceAddress);
            }
            finally
            {
                splash.Close();
            }
        }

        /// <summary>
        /// The edition checks read RegisteredEdition from the ApplicationState item: the product ID
        /// (20, 21, 22) of the edition the licence grants, 0 when it grants none.
        /// </summary>
        private void WriteRegisteredEdition()
        {
            IInformationItem applicationState = FrameworkManager.InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
            SoftwareEdition edition = SynoRa.ValidSoftwareEdition;
            if (applicationState != null)
                applicationState.SetValue("RegisteredEdition", edition == SoftwareEdition.Invalid ? 0 : (int)MELTAZA.Galmevia.Registration.DSProductID.standardID + (int)edition - 1);
        }

        /// <summary>
        /// Where the site syncs through the database service, the menu offers the sync dialog.
        /// </summary>
        private void AddSyncMenuItem()
        {
            if (!FrameworkManager.SyncViaServiceEnabled)
                return;
            MenuItem syncItem = new MenuItem { Header = "Synchronise" };
            syncItem.Click += (s, e) => ShowSyncViaServiceWindow();
            mainMenu.Items.Add(syncItem);
        }

        /// <summary>
        /// Help, About opens the About window.
        /// </summary>
        private void AddAboutMenuItem()
        {
            MenuItem aboutItem = new MenuItem { Header = "About" };
            aboutItem.Click += (s, e) => FrameworkManager.ShowAboutWindow();
            MenuItem helpItem = new MenuItem { Header = "Help" };
            helpItem.Items.Add(aboutItem);
            mainMenu.Items.Add(helpItem);
        }

        /// <summary>
        /// Runs the two-way sync with the database service; a sync that changed the local database
        /// structure restarts the program.
        /// </summary>
        public void ShowSyncViaServiceWindow()
        {
            SyncViaServiceWindow window = new SyncViaServiceWindow(FrameworkManager) { Owner = Window.GetWindow(this) };
            window.Initialise();
            window.ShowDialog();
            if (window.SyncOccurred)
                FrameworkManager.RefreshHomeTabLists();
            if (window.RestartRequired && CheckSaveAndClose())
                Restart();
        }

        /// <summary>
        /// Starts the program anew; the new start (-restartAfter:this process's id) waits until this
        /// instance has ended (a -OneInstanceOnly start would hand its command line to a running one);
        /// with clearConnectionParams the connection switches of the command line stay out, so the
        /// saved connection takes effect.
        /// </summary>
        private void Restart(bool clearConnectionParams = false)
        {
            string[] connectionSwitches = { "-connectDirectly", "-connectToOBService", "-connectToSQLCE", "-obServiceServer:", "-dbServer:", "-dbName:", "-site:", "-sqlServerCEFile:" };
            string[] args = CommandLine.Skip(1).Where(a => !a.StartsWith("-restartAfter:") && (!clearConnectionParams || !connectionSwitches.Any(c => a.StartsWith(c, StringComparison.OrdinalIgnoreCase))))
                .Concat(new[] { "-restartAfter:" + System.Diagnostics.Process.GetCurrentProcess().Id }).ToArray();
            Application.Current.Exit += (s, e) => System.Diagnostics.Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location, string.Join(" ", args.Select(a => "\"" + a + "\"")));
            CloseDataStation();
        }

        /// <summary>
        /// A page asks for the restart at once (RequestAppRestart: the connection page where no
        /// application state holds the restart flags).
        /// </summary>
        private void FrameworkManager_FrameWorkManagerAction(object sender, DSPluginActionEventArgs e)
        {
            if (e.Action.ActionType == "RequestAppRestart" && CheckSaveAndClose())
                Restart((bool)e.Action.GetActionDataValue("ClearConnectionParams", false));
        }

        /// <summary>
        /// The options dialog the framework manager asks for (home editor, -HC start) or the menu opens.
        /// </summary>
        private void FrameworkManager_RequestShowOptionsDialog(object sender, ShowOptionsDialogEventArgs e)
        {
            MELTAZA.ELNOREN.Forms.OptionsWindow window = new MELTAZA.ELNOREN.Forms.OptionsWindow(FrameworkManager) { Owner = Window.GetWindow(this) };
            window.Initialise(e.OptionEditorID);
            e.Success = window.ShowDialog() == true;

            // the pages mark what takes effect only after a restart (appearance, connection, restored database)
            IInformationItem state = FrameworkManager.InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
            string[] restartFlags = { "RequestAppRestart", "RequestAppRestartForConnection", "CloseCEConnectionAndRestart" };
            if (!e.Success || state == null || !restartFlags.Any(flag => state.GetValueAsBool(flag, false)))
                return;
            // a restored database is put in place by the next start (DSFrameworkManager.RestoreCeDatabase)
            string restoreFile = state.GetValueAsString("SqlCeRestoreFile", string.Empty);
            if (state.GetValueAsBool("CloseCEConnectionAndRestart", false) && File.Exists(restoreFile))
                File.Copy(restoreFile, Path.Combine(Path.GetTempPath(), "3A72A91F-32E9-4E9C-9CF7-CE194DCCA6D1"), true);
            foreach (string flag in restartFlags)
                state.SetValue(flag, false);
            ITranslationsBindableWrapper translations = FrameworkManager.Translations;
            string message = translations[99531, "Some changes will only take effect when the Data Station is restarted."].Text + Environment.NewLine + Environment.NewLine + translations[99532, "Restart now?"].Text;
            if (MessageBox.Show(message, translations[99532, "Restart Required"].Text, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes && CheckSaveAndClose())
                Restart();
        }

        private void AddSearchAndOptionsMenuItems()
        {
            MenuItem searchItem = new MenuItem { Header = FrameworkManager.Translations[1303, "Search"].Text };
            searchItem.Click += (s, e) => ShowSearchWindow();
            mainMenu.Items.Add(searchItem);
            MenuItem optionsItem = new MenuItem { Header = "Options" };
            optionsItem.Click += (s, e) => FrameworkManager_RequestShowOptionsDialog(this, new ShowOptionsDialogEventArgs());
            mainMenu.Items.Add(optionsItem);
        }

        /// <summary>
        /// Full Hierarchy opens the tree of all companies, Send Orders the orders that still wait.
        /// </summary>
        private void AddHierarchyAndOrdersMenuItems()
        {
            MenuItem hierarchyItem = new MenuItem { Header = "Full Hierarchy" };
            hierarchyItem.Click += (s, e) => FrameworkManager.ShowFullHierarchyWindow();
            mainMenu.Items.Add(hierarchyItem);
            MenuItem ordersItem = new MenuItem { Header = "Send Orders" };
            ordersItem.Click += (s, e) => FrameworkManager.ShowOrderSendingWindow("normal");
            mainMenu.Items.Add(ordersItem);
        }

        /// <summary>
        /// The search window with the search plugin; the plugin's RequestClose hides it and it is shown
        /// again, a window the user closed is made anew. A found item is selected in the home editor,
        /// a note opens the notes list.
        /// </summary>
        public void ShowSearchWindow()
        {
            if (searchWindow == null)
            {
                searchWindow = new SearchWindow { FrameworkManager = FrameworkManager, LanguageOB = FrameworkManager.Language, DataLayer = FrameworkManager.DataLayer, Owner = Window.GetWindow(this) };
                searchWindow.RequestSelectItemInNavigation += (s, e) => e.Success = FrameworkManager.ItemInNavigation(e.ItemGuid, true, true);
                searchWindow.ShowNotesList += FrameworkManager.pluginManager_ShowNotesList;
                searchWindow.Closed += (s, e) => searchWindow = null;
                searchWindow.Initialise();
            }
            searchWindow.Show();
            searchWindow.Activate();
        }

        private static string GetServiceAddress()
        {
            string arg = CommandLine.FirstOrDefault(a => a.StartsWith("-service:", StringComparison.OrdinalIgnoreCase));
            return arg == null ? null : arg.Substring("-service:".Length);
        }

        /// <summary>
        /// Hosts DSService (duplex, one session per client) at the address given after -service:.
        /// </summary>
        private void StartService(string address)
        {
            DSService.StaticFrameworkManager = FrameworkManager;
            Uri uri = new Uri(address);
            Binding binding;
            if (uri.Scheme == Uri.UriSchemeNetPipe)
                binding = new NetNamedPipeBinding();
            else
                binding = new NetTcpBinding();
            serviceHost = new ServiceHost(typeof(DSService), uri);
            serviceHost.AddServiceEndpoint(typeof(IDSService), binding, "");
            serviceHost.Open();
            OBLogger.WriteOBLog("DSService", "Service listening on " + address, 0);
        }

        #endregion

        #region Licence

        public string GetRegisteredApplicationName()
        {
            string name = SynoRa.GetLicenceInfo(SynoRa.LicenceInfoType.ApplicationName);
            return string.IsNullOrEmpty(name) ? "Data Station 6" : name;
        }

        /// <summary>
        /// A licence that carries an expiry date which has passed ends the program.
        /// </summary>
        public void CloseDsWhenProductionVersionHasExpired()
        {
            if (SynoRa.HasExpiryDate() && SynoRa.ExpiryDate() < DateTime.Today)
            {
                MessageBox.Show("The licence of " + GetRegisteredApplicationName() + " expired on " + SynoRa.ExpiryDate().ToShortDateString() + ".",
                    GetRegisteredApplicationName(), MessageBoxButton.OK, MessageBoxImage.Stop);
                CloseDataStation();
            }
        }

        #endregion

        #region Closing

        /// <summary>
        /// Ends the program at once (second instance, expired licence): no save check.
        /// </summary>
        public void CloseDataStation()
        {
            IsClosed = true;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Asks every open editor to save and close; false keeps the window open.
        /// </summary>
        public bool CheckSaveAndClose()
        {
            if (FrameworkManager.MainDocumentEditorPluginManager == null)
                return true;
            IList<IDSPlugin> plugins = FrameworkManager.MainDocumentEditorPluginManager.Plugins.ToList();
            bool result = FrameworkManager.CheckSaveAndClosePlugins(FrameworkManager.MainDocumentEditorPluginManager, plugins, "Application");
            if (result && serviceHost != null && !HideWhenClosedByUser)
            {
                serviceHost.Close();
                serviceHost = null;
            }
            return result;
        }

        /// <summary>
        /// With orders still waiting to be sent the order-sending window lets the user send them,
        /// send them later (the program closes) or cancel the closing. True cancels the close.
        /// </summary>
        public bool CheckPendingOrdersWhenClosing()
        {
            return FrameworkManager.HasPendingOrders > 0 && FrameworkManager.ShowOrderSendingWindow("shutdown");
        }

        /// <summary>
        /// Called before Environment.Exit after a fatal error: no save, only the notice.
        /// </summary>
        public void ReportEmergencyShutdown()
        {
            OBLogger.WriteOBLog("Close", "Emergency shutdown after an unhandled exception", 2);
            IsClosed = true;
            if (serviceHost != null)
                serviceHost.Abort();
        }

        private void FrameworkManager_RequestCloseApplication(object sender, RequestCloseApplicationEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
                window.Close();
        }

        #endregion

        /// <summary>
        /// The command line of a second start, one argument a line (DataStation's pipe server):
        /// the running window comes to the front.
        /// </summary>
        public void HandleCommandLine(string commandLine)
        {
            OBLogger.WriteOBLog("Command Line", "From a second start: " + commandLine.Replace(Environment.NewLine, " "), 0);
            FrameworkManager.BringMainWindowToFront();
        }
    }
}
