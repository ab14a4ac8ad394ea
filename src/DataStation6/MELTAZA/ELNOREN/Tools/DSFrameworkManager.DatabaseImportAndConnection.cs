/*
 * Connects the application to its database and imports legacy databases into it. At start-up,
 * DetermineConnectionValues settles the server, database, site and connection mode from machine
 * settings, then user settings, then command-line arguments. InitialiseDataLayer then builds the
 * data layer, tests the connection, and may auto-create a default SQL CE file and retry. If that
 * works, it initialises the site and loads a first batch of items. DatabaseImport lets the user
 * pick a legacy database in a dialog, then hands any imported items to FinishImport. FinishImport
 * post-processes them and reconciles the default company with the imported home company.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Data;
using System.Windows.Controls;
using System.Windows.Input;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Plugins;
using System.Windows.Forms;


namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        /// <summary>
        /// Needs either of two permissions; without them it only logs. With browseForLegacyDatabase
        /// true, the dialog opens even when no databases are found. Otherwise it opens only when
        /// FindDatabases returns at least one file.
        /// </summary>
        private void DatabaseImport(bool browseForLegacyDatabase)
        {
            if (Authoriser.IsAuthorisedTo("AllowDS5Import") || Authoriser.IsAuthorisedTo("DefaultDS6"))
            {
                // If there is no application-state item, nothing is opened or imported, and
                // nothing is logged.
                IInformationItem appState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
                if (appState != null)
                {
                    bool oldSuppressValue = Data.InformationManager.SuppressItemChangedEvents;
                    // The finally block restores the previous suppression flag and calls
                    // DataLayer.Close. This happens even when Open returned false or the dialog
                    // threw.
                    try
                    {
                        Data.InformationManager.SuppressItemChangedEvents = true; //we don't want to create JobForms and WorkItems for each patient
                        if (DataLayer.Open())
                        {
                            IList<IInformationItem> importedItems = null;
                            bool? result = false;
                            Guid currentClientGuid = appState.GetValueAsGuid("ClientDatabaseGuid", Guid.Empty);
                            if (browseForLegacyDatabase)
                            {
                                ObservableCollection<DataBaseFile> files = DS6LegacyImportManager.FindDatabases(currentClientGuid);
                                result = ShowLegacyDbImportDialog(files, currentClientGuid, true, out importedItems);
                            }
                            else
                            {
                                ObservableCollection<DataBaseFile> files = DS6LegacyImportManager.FindDatabases(currentClientGuid);
                                if (files.Count > 0)
                                {
                                    result = ShowLegacyDbImportDialog(files, currentClientGuid, false, out importedItems);
                                }
                            }
                            // The dialog result is nullable, so both true and null lead to
                            // FinishImport. Only an explicit false, or the dialog never being
                            // shown, skips it.
                            if (result != false)
                            {
                                FinishImport(importedItems);
                            }
                        }
                    }
                    finally
                    {
                        Data.InformationManager.SuppressItemChangedEvents = oldSuppressValue;
                        DataLayer.Close();
                    }

                }
            }
            else
            {
                OBLogger.WriteOBLog("BrowseForLegacyDatabase Failed", "User does not have permission to import a DS5 database", 1);
            }
        }

        /// <summary>
        /// Post-processing runs only when items were imported. The company clean-up, home-company
        /// selection and list refreshes run after every accepted dialog, even an empty one.
        /// </summary>
        private void FinishImport(IList<IInformationItem> importedItems)
        {
            //need to postprocess if there were some imported items
            if (importedItems != null && importedItems.Count > 0)
            {
                if (PostProcessImportedData(importedItems, DSFileType.DS5DB))
                {
                    OBLogger.WriteOBLog("Post Processing", "Imported item post processing completed successfully", 0);
                }
                else
                {
                    OBLogger.WriteOBLog("Post Processing", "Imported item post processing failed", 0);
                }
            }

            CleanUpCompaniesAfterImport();
            SelectHomeCompanyWhenEmpty();
            HomeDocumentEditorPlugin.PerformAction("RepopulateCompanies");
            RefreshHomeTabLists();
        }

        /// <summary>
        /// If the stored home company GUID no longer resolves to an item, it asks
        /// SelectHomeCompany(false) to choose one. This includes Guid.Empty, when nothing was
        /// stored.
        /// </summary>
        private void SelectHomeCompanyWhenEmpty()
        {
            Guid homeCompanyGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
            IInformationItem homeCompany = InformationManager.GetItem(homeCompanyGuid);
            if (homeCompany == null)
            {
                SelectHomeCompany(false);
            }
        }

        /// <summary>
        /// Acts only when there is more than one company. The one company flagged IsDefaultCompany
        /// must have no Patient items. The legacy home company GUID must also resolve to an
        /// existing item. Then the default company is replaced by the legacy one.
        /// </summary>
        private void CleanUpCompaniesAfterImport()
        {
            //If a new company has been added then the information from the '<New>' or 'Default' Company must be populated into the now one
            IList<IInformationItem> companies = CompaniesRootItem.FindMatchingItems(null, "Company");
            if (companies.Count > 1)
            {
                Guid legacyHomeCompanyGuid = LegacyHomeCompanyGuid();
                IInformationItem defaultCompanyItem = DefaultCompanyItem(companies);

                if (defaultCompanyItem != null && defaultCompanyItem.FindMatchingItems(null, "Patient").Count == 0
                    && legacyHomeCompanyGuid != Guid.Empty && InformationManager.GetItem(legacyHomeCompanyGuid) != null)
                {
                    // The steps run in order. Copy details, store the new home GUID, refresh and
                    // select it in the home editor, then delete the default company and save. The
                    // selection therefore moves to the legacy company before the default one is
                    // removed.
                    UpdateLegacyCompanyDetails(legacyHomeCompanyGuid, defaultCompanyItem);
                    SetUserSetting("HomeCompanyGUID", legacyHomeCompanyGuid);
                    HomeDocumentEditorPlugin.PerformAction("RefreshHomeCompanySelection");
                    IDSPluginAction action = HomeDocumentEditorPlugin.CreateAction("SelectItem");
                    action.SetActionDataValue("ItemGuid", legacyHomeCompanyGuid);
                    HomeDocumentEditorPlugin.PerformAction(action);
                    CompaniesRootItem.DeleteItem(defaultCompanyItem.Guid, true);
                    SaveData(CompaniesRootItem, true);

                    // The lookup was checked before this block, so newHomeCompany.ID is read
                    // without a null check.
                    IInformationItem newHomeCompany = InformationManager.GetItem(legacyHomeCompanyGuid);
                    // defaultCompanyItem still holds the reference taken before the delete, so its
                    // ID can be logged after removal.
                    OBLogger.WriteOBLog("Deleted default company", defaultCompanyItem.ID, 0);
                    OBLogger.WriteOBLog("Set new home company", newHomeCompany.ID, 0);
                }
            }
        }

        /// <summary>
        /// Both companies must have at least one Address item named CompanyAddress; only the first
        /// of each is used. The shown code collects the target address's property keys and writes
        /// them to the console.
        /// </summary>
        private void UpdateLegacyCompanyDetails(Guid legacyHomeCompanyGuid, IInformationItem defaultCompanyItem)
        {
            if (legacyHomeCompanyGuid != Guid.Empty && defaultCompanyItem != null)
            {
                IInformationItem legacyComp = InformationManager.GetItem(legacyHomeCompanyGuid);
                IList<IInformationItem> sourceComps = legacyComp.FindMatchingItems("CompanyAddress", "Address");
                IList<IInformationItem> targetComps = defaultCompanyItem.FindMatchingItems("CompanyAddress", "Address");
                if (targetComps.Count > 0 && sourceComps.Count > 0)
                {
                    IInformationItem sourceAddr = sourceComps[0];  //should be only one legacy company, the 'original' default company
                    IInformationItem targetAddr = targetComps[0];  //should be only one imported company

                    StringBuilder sb = new StringBuilder();
                    foreach (var kvp in targetAddr.Properties)
                    {
                        sb.AppendLine(kvp.Key);
						sourceAddr.Properties.ContainsKey(kvp.Key);

                    }

                    Console.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the company only when exactly one has IsDefaultCompany set. Zero or two or more
        /// flagged companies give null, and that makes CleanUpCompaniesAfterImport do nothing.
        /// </summary>
        private IInformationItem DefaultCompanyItem(IEnumerable<IInformationItem> companies)
        {
            IInformationItem defaultComp = null;
            // may find the default legacy company - so check 'IsDefaultCompany' property, and pick the 'other' company
            List<IInformationItem> defaultCompanies = companies.ToList().FindAll(x => x.GetValueAsBool("IsDefaultCompany", false));
            if (defaultCompanies.Count == 1)
            {
                defaultComp = defaultCompanies[0];
            }
            return defaultComp;
        }

        /// <summary>
        /// Starts from the GUID reported by LegacyHomeCompany. If no company has that GUID, it
        /// falls back to the first company flagged IsImported. If none is flagged either, the
        /// original GUID is returned unchanged, which may be Guid.Empty.
        /// </summary>
        private Guid LegacyHomeCompanyGuid()
        {
            List<IInformationItem> result = null;
            Guid legacyHomeCompanyGuid = LegacyHomeCompany.HomeCompanyGuid();
            List<IInformationItem> companies = CompaniesRootItem.FindMatchingItems(null, "Company").ToList();

            if (legacyHomeCompanyGuid != Guid.Empty)
            {
                result = companies.FindAll(x => x.Guid == legacyHomeCompanyGuid);
            }
            if (result == null || result.Count == 0)
            {
                result = companies.FindAll(x => x.GetValueAsBool("IsImported", false));
                if (result.Count > 0)
                {
                    legacyHomeCompanyGuid = result[0].Guid;
                }
            }
            return legacyHomeCompanyGuid;
        }

        /// <summary>
        /// Unlike FinishImport, this post-processes every Job in the tree, not just the ones from
        /// one import. It does nothing at all when no jobs exist.
        /// </summary>
        private void ExplicitlyPostProcessAllJobs()
        {
            IList<IInformationItem> importedItems = CollectAllJobItems();
            if (importedItems.Count > 0)
            {
                if (PostProcessImportedData(importedItems, DSFileType.DS5DB))
                {
                    OBLogger.WriteOBLog("Post Processing", "Imported item post processing completed successfully", 0);
                }
                else
                {
                    OBLogger.WriteOBLog("Post Processing", "Imported item post processing failed", 0);
                }
                HomeDocumentEditorPlugin.PerformAction("RepopulateCompanies");
                RefreshHomeTabLists();
                SelectHomeCompany(true);
            }
        }

        /// <summary>
        /// Walks exactly four levels: Company, Patient, Device, Job. It matches each level by type
        /// name, so a Job under any other parent type or depth is not collected.
        /// </summary>
        private IList<IInformationItem> CollectAllJobItems()
        {
            IList<IInformationItem> importedItems = new List<IInformationItem>();
            foreach (IInformationItem compItem in CompaniesRootItem)
            {
                if (compItem.ItemType.Name == "Company")
                {
                    foreach (IInformationItem patItem in compItem)
                    {
                        if (patItem.ItemType.Name == "Patient")
                        {
                            foreach (IInformationItem devItem in patItem)
                            {
                                if (devItem.ItemType.Name == "Device")
                                {
                                    foreach (IInformationItem jobItem in devItem)
                                    {
                                        if (jobItem.ItemType.Name == "Job")
                                        {
                                            importedItems.Add(jobItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return importedItems;
        }

        /// <summary>
        /// Shows the legacy database import dialog.  Importing items into the 'current' company's patients group.
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="clientGuid"></param>
        /// <param name="allowServer"></param>
        private bool? ShowLegacyDbImportDialog(ObservableCollection<DataBaseFile> fileList, Guid clientGuid, bool allowServer, out IList<IInformationItem> importedItems)
        {
            // Merge mode is turned on only by an exact, case-sensitive match of this argument in
            // the process command line.
            bool mergeMode = RalleRexUtils.CommandLineContains("-mergeLegacyDatabases", Environment.GetCommandLineArgs());

            DS6LegacyDbDialog dialog = new DS6LegacyDbDialog(clientGuid, mergeMode);

            string[] args = Environment.GetCommandLineArgs();
            // When the force flag is given in one of the three listed casings while the service is
            // in use, the dialog is told it is not using the service. In every other case it
            // mirrors UseOBDBService.
            if (UseOBDBService && (args.Contains("-forceImportViaService") || args.Contains("-forceimportviaservice") || args.Contains("-ForceImportViaService")))
            {
                OBLogger.WriteOBLog("Force Import Via Service", "-forceImportViaService flag used to allow import via service", 1);
                dialog.UsingObdbService = false;
            }
            else
            {
                dialog.UsingObdbService = UseOBDBService;
            }
            dialog.HomeCompanyGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
            dialog.AllowServer = allowServer;
            dialog.CurrentSite = CurrentSiteItem;
            // The companies root is looked up from the current site here rather than using the
            // CompaniesRootItem property, so CurrentSiteItem must already be set.
            dialog.CompaniesRootItem = CurrentSiteItem.GetItem("Companies", "Companies", false);
            dialog.SaveAllDataCallBack += SaveData;
            dialog.Translations = Translations;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = true;
            dialog.Databases = fileList;
            dialog.Owner = MainWindow;
            bool doNotShowAgain = (bool)LoadMachineUserSetting("SuppressDBImport", false);
            dialog.DoNotShowThisDialogAgain = doNotShowAgain;

            // Clears any busy cursor so the user sees a normal pointer while the modal dialog is
            // open, then puts back whatever cursor was active before.
            System.Windows.Input.Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            bool? result = dialog.ShowDialog();
            Mouse.OverrideCursor = oldCursor;

            // Machine settings are written and saved only when the user changed the do-not-show
            // checkbox, which avoids a save on every import.
            if (dialog.DoNotShowThisDialogAgain != doNotShowAgain)
            {
                SetMachineUserSetting("SuppressDBImport", dialog.DoNotShowThisDialogAgain);
                SaveMachineUserSettings();
            }

            // The imported items are passed out whatever the dialog result, so the caller decides
            // from the result whether to use them.
            importedItems = dialog.ImportedItems;

            return result;
        }

        #region connection related logic

        /// <summary>
        /// Order matters. Connection values must be settled before the loader gets server and name.
        /// Site initialisation and data loading happen only after a successful connection test. The
        /// status bar visibility is refreshed on both success and failure.
        /// </summary>
        private void InitialiseDataLayer()
        {
            DetermineConnectionValues();
            RestoreCeDatabase();
            if (UseOBDBService)
            {
                InformationManager.AllowLargePropertyPopulationByDefault = false;
                OBLogger.WriteOBLog("Datalayer Initialisation", "OBService: " + OBServiceServer, 0);
                // Text 99011 is a template; %server% and %name% are replaced. In service mode the
                // name shown is always "OBDBService".
                UpdateStatusBar(Translations[99011, "Connecting: %server%:%name%"].Text.Replace("%server%", OBServiceServer).Replace("%name%", "OBDBService") + " - " + SiteName);
            }
            else
            {
                InformationManager.AllowLargePropertyPopulationByDefault = false;
                OBLogger.WriteOBLog("Datalayer Initialisation", "Server: " + DBServer + "   Name: " + DBName, 0);
                UpdateStatusBar(Translations[99011, "Connecting: %server%:%name%"].Text.Replace("%server%", DBServer).Replace("%name%", DBName) + " - " + SiteName);
            }

            DataLayer = DataLayerLoader(DBServer, DBName, OBServiceServer);

            ConnectionOK = TestDataLayerConnection();

            // Auto-creation is tried only after a failed first test, when NeedToCreateDefaultDB is
            // set. After a successful create, the data layer is rebuilt and tested once more.
            if (!ConnectionOK && NeedToCreateDefaultDB && AutoCreateDefaultDB())
            {
                DataLayer = DataLayerLoader(DBServer, DBName, OBServiceServer);
                ConnectionOK = TestDataLayerConnection();
            }

            if (ConnectionOK)
            {
                DataLayer.InitialiseConfig();
                if (DataLayer.LogAccesses)
                {
                    OBLogger.WriteOBLog("Access Logging", "Access Logging is enabled", 0);
                }
                DataLayer.DataBaseMaintenance();

                bool siteInitialised;
                // A blank site name picks the default site, but only for direct connections. In
                // service mode the data layer's own site name replaces SiteName, provided it
                // implements IOBDBClient.
                if (string.IsNullOrEmpty(SiteName) && !UseOBDBService)
                {
                    siteInitialised = InitialiseDefaultSite();
                }
                else
                {
                    if (UseOBDBService && DataLayer is IOBDBClient)
                    {
                        SiteName = ((IOBDBClient)DataLayer).SiteName;
                    }
                    siteInitialised = InitialiseSite(SiteName);
                }

                if (siteInitialised)
                {
                    LoadInitialData(DBName, DBServer);
                }
                else
                {
                    // A failed site initialisation marks the connection as not OK even though the
                    // database connected, and sets a translated error for the user.
                    ConnectionOK = false;
                    if (string.IsNullOrEmpty(SiteName))
                    {
                        ConnectionError = Translations[99020, "No site is specified"].TextWithFullStop;
                    }
                    else
                    {
                        ConnectionError = Translations[99021, "Invalid site is specified.  No matching site found in the database: %site%"].Text.Replace("%site%", SiteName);
                    }
                    OBLogger.WriteOBLog("Datalayer Initialisation", "Failed to initialise site: " + SiteName + " (db: " + DBServer + ":" + DBName + ")", 2);
                }

                // Change notifications are subscribed only at the most verbose log level, 0 or
                // below.
                if (OBLogger.LogSeverityLevel <= 0)
                {
                    if (InformationManager.ChangeNotifier != null)
                    {
                        InformationManager.ChangeNotifier.Notify += ChangeNotifier_Notify;
                    }
                }

                InformationManager.InformationItemConflictingChangeExternally += InformationManager_InformationItemConflictingChangeExternally;
            }

            RefreshStatusBarVisibility();
        }

        /// <summary>
        /// The checks run in priority order and the first match wins. Turning auto-hide off always
        /// shows the bar, and suppression hides it over every later reason. Example: progress max
        /// 10 with current 10 does not count as progress, so the bar is shown only if a later check
        /// holds.
        /// </summary>
        public void RefreshStatusBarVisibility()
        {
            if (!AutoHideStatusBar)
            {
                ShowStatusBar = true;
                return;
            }
            if (SuppressStatusBar)
            {
                ShowStatusBar = false;
                return;
            }
            if (!string.IsNullOrEmpty(StatusBarText))
            {
                ShowStatusBar = true;
                return;
            }
            if ((StatusBarProgressMax > 0) && (StatusBarProgressCurrent < StatusBarProgressMax))
            {
                ShowStatusBar = true;
                return;
            }
            if ((!ConnectionOK) || ConnectionBroken)
            {
                ShowStatusBar = true;
                return;
            }
            if (DataLockedByAnotherClient)
            {
                ShowStatusBar = true;
                return;
            }
            ShowStatusBar = false;
        }

        /// <summary>
        /// Creates a database only for SQL CE, and only when the configured path equals the default
        /// file path (case-insensitive), the site is the default site, and the file does not exist
        /// yet. Any other missing file gives false and no create.
        /// </summary>
        private bool AutoCreateDefaultDB()
        {
            bool result = false;
            if (ConnectToSQLCE)
            {
                string file = Path.Combine(DBServer, DBName);
                if (file.ToLowerInvariant() == DefaultCEFilename.ToLowerInvariant() && SiteName == DefaultSiteName
                    && !File.Exists(file))
                {
                    UpdateStatusBar(Translations[99009, "Creating"].TextWithColon + " " + file);
                    if (!Directory.Exists(DBServer))
                    {
                        Directory.CreateDirectory(DBServer);
                    }
                    // The return value comes from CreateDB. Logging, the status update and
                    // all-user access rights depend instead on whether the file now exists.
                    result = DataLayer.CreateDB();
                    if (File.Exists(file))
                    {
                        OBLogger.WriteOBLog("Auto-created DB", "SQL CE Database created: " + file, 1);
                        UpdateStatusBar(Translations[22002, "Created"].TextWithColon + " " + file);
						OBFileUtilities.SetAllUserAccessRights(file);
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Auto-create DB Failed", "SQL CE Database not created: " + file, 1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each value is resolved with increasing priority: machine setting, then user setting,
        /// then command-line argument. Only the last step writes the DBName, DBServer,
        /// OBServiceServer and SiteName properties.
        /// </summary>
        private void DetermineConnectionValues()
        {
            //get in-program default database source from configuration files...
            ApplicationSettings appSettings = new ApplicationSettings(@"DSFrameworkManager.config");

            string tempDBName = appSettings.GetMachineSetting("DBName", "");
            string tempDBServer = appSettings.GetMachineSetting("DBServer", "");
            string tempOBServiceServer = appSettings.GetMachineSetting("OBServiceServer", "");
            UseOBDBService = appSettings.GetMachineSettingBoolean("ConnectToOBService", false);
            UseOBDBService = appSettings.GetUserSettingBool("ConnectToOBService", UseOBDBService);
            this.sqlServerUserName = appSettings.GetMachineSetting("SqlServerUserName", string.Empty);
            this.sqlServerPassword = appSettings.GetMachineSetting("SqlServerPassword", string.Empty);
            string tempSiteName = appSettings.GetMachineSetting("SqlServerCeSite", DefaultSiteName);
            string sqlServerCEFileName = appSettings.GetMachineSetting("SqlServerCeFile", DefaultCEFilename);
            this.ConnectToSQLCE = appSettings.GetMachineSettingBoolean("ConnectToSqlCe", UseSqlCeByDefault);
            this.CustomConnectionMethod = appSettings.GetMachineSettingBoolean("CustomConnectionMethod", false);


            tempSiteName = appSettings.GetUserSetting("SqlServerCeSite", tempSiteName);
            sqlServerCEFileName = appSettings.GetUserSetting("SqlServerCeFile", sqlServerCEFileName);
            this.ConnectToSQLCE = appSettings.GetUserSettingBool("ConnectToSqlCe", this.ConnectToSQLCE);
            this.sqlServerUserName = appSettings.GetUserSetting("SqlServerUserName", this.sqlServerUserName);
            this.sqlServerPassword = appSettings.GetUserSetting("SqlServerPassword", this.sqlServerPassword);
            this.CustomConnectionMethod = appSettings.GetUserSettingBool("CustomConnectionMethod", this.CustomConnectionMethod);

            // The credentials are stored in encrypted form in both setting levels and are
            // decrypted only after the user-level override has been applied.
            this.sqlServerPassword = OBDesCrypto.DecryptedString(this.sqlServerPassword);
            this.sqlServerUserName = OBDesCrypto.DecryptedString(this.sqlServerUserName);

            tempDBName = appSettings.GetUserSetting("DBName", tempDBName);
            tempDBServer = appSettings.GetUserSetting("DBServer", tempDBServer);
            tempOBServiceServer = appSettings.GetUserSetting("OBServiceServer", tempOBServiceServer);

            //Allow the source specification to be overridden by arguments
            string[] args = Environment.GetCommandLineArgs();
            // These flags are matched exactly in the three listed casings. If both are present,
            // -connectDirectly wins because it is checked second.
            if (args.Contains("-connectToOBService") || args.Contains("-ConnectToOBService") || args.Contains("-connecttoobservice"))
            {
                UseOBDBService = true;
            }
            if (args.Contains("-connectDirectly") || args.Contains("-ConnectDirectly") || args.Contains("-connectdirectly"))
            {
                UseOBDBService = false;
            }
            string tempSiteValue;
            if (UseOBDBService)
            {
                tempSiteValue = appSettings.GetUserSetting("ServiceSite", "");
            }
            else
            {
                tempSiteValue = appSettings.GetUserSetting("Site", "");
            }

            if (args.Contains("-connectToSQLCE") || args.Contains("-ConnectToSQLCE") || args.Contains("-connecttosqlce"))
            {
                ConnectToSQLCE = true;
            }

            tempDBServer = GetCommandLineArgumentValue("-dbServer", tempDBServer);
            tempDBName = GetCommandLineArgumentValue("-dbName", tempDBName);
            tempOBServiceServer = GetCommandLineArgumentValue("-obServiceServer", tempOBServiceServer);

            sqlServerCEFileName = GetCommandLineArgumentValue("-sqlServerCEFile", sqlServerCEFileName);
            // For SQL CE, server and database come from splitting the file path. Example:
            // "C:\Data\ds.sdf" gives server "C:\Data" and name "ds.sdf", overriding -dbServer and
            // -dbName.
            if (ConnectToSQLCE)
            {
                tempDBServer = Path.GetDirectoryName(sqlServerCEFileName);
                tempDBName = Path.GetFileName(sqlServerCEFileName);
            }

            if (UseOBDBService)
            {
                tempSiteValue = appSettings.GetUserSetting("ServiceSite", tempSiteValue);
            }
            else
            {
                tempSiteValue = appSettings.GetUserSetting("Site", tempSiteValue);
                // For a direct SQL CE connection, the CE site setting replaces the general Site
                // value. A -site argument still overrides both.
                if (ConnectToSQLCE)
                {
                    tempSiteValue = tempSiteName;
                }
            }
            tempSiteValue = GetCommandLineArgumentValue("-site", tempSiteValue);

            DBName = tempDBName;
            DBServer = tempDBServer;
            OBServiceServer = tempOBServiceServer;
            SiteName = tempSiteValue;
        }

        /// <summary>
        /// The default SQL CE file lives under the all-users application data folder.
        /// AutoCreateDefaultDB compares against this exact path.
        /// </summary>
        protected string DefaultCEFilename
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Sample Vendor\Database\ds.sdf"); }
        }

        protected string DefaultSiteName
        {
            get { return "DefaultSite"; }
        }

        /// <summary>
        /// Matching is a case-insensitive prefix test on name plus colon, and the first matching
        /// argument wins. Example: for "-dbName", the argument "-DBNAME:Clinic" matches and
        /// Substring(8) returns "Clinic".
        /// </summary>
        private string GetCommandLineArgumentValue(string parameterName, string defaultValue)
        {
            foreach (string s in Environment.GetCommandLineArgs())
            {
                if (s != null && s.ToLowerInvariant().StartsWith(parameterName.ToLowerInvariant() + ":"))
                {
                    return s.Substring(parameterName.Length + 1);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Removes only the first argument whose name matches case-insensitively. A null value just
        /// removes it. A value containing a space is added wrapped in quotes. Example: "-site" with
        /// "Main Site" adds "\"-site:Main Site\"".
        /// </summary>
        private void AddOrReplaceCommandLineArgumentValue(string parameterName, string value, IList<string> args)
        {
            string newParam = parameterName + ":" + value;
            int i = 0;
            int foundIndex = -1;

            foreach (string s in args)
            {
                if (s != null && s.ToLowerInvariant().StartsWith(parameterName.ToLowerInvariant() + ":"))
                {
                    foundIndex = i;
                    break;
                }
                i += 1;
            }
            if (foundIndex > -1)
            {
                args.RemoveAt(foundIndex);
            }
            if (value != null)
            {
                if (newParam.Contains(" "))
                {
                    args.Add("\"" + newParam + "\"");
                    return;
                }
                args.Add(newParam);
            }
        }


        /// <summary>
        /// Returns null in direct mode. In service mode it casts DataLayer to IOBDBClient, so the
        /// layer must implement that interface.
        /// </summary>
        public IList<IOBDBSessionInfo> GetActiveSessionsInfo()
        {
            IList<IOBDBSessionInfo> result = null;
            if (UseOBDBService)
            {
                result = ((IOBDBClient)DataLayer).GetActiveSessionsInfo();
            }
            return result;
        }

        public string GetServiceInfo()
        {
            string result = string.Empty;
            if (UseOBDBService)
            {
                result = ((IOBDBClient)DataLayer).GetServiceInfo();
            }
            return result;
        }

        /// <summary>
        /// Uploads the main log, then OBError.log from the same folder. The result is true if
        /// either upload reports success, and false in direct mode.
        /// </summary>
        public bool UploadLogFiles()
        {
            bool result = false;
            if (UseOBDBService)
            {
                OBLogger.WriteOBLog("Uploading log file", OBLogger.OBLogPath);
                result = ((IOBDBClient)DataLayer).UploadLogFile(OBLogger.OBLogPath);

                string filePath = System.IO.Path.GetDirectoryName(OBLogger.OBLogPath);
                if (!String.IsNullOrEmpty(filePath))
                {
                    filePath = System.IO.Path.Combine(filePath, "OBError.log");
                    OBLogger.WriteOBLog("Uploading error log file", filePath);
                    result |= ((IOBDBClient)DataLayer).UploadLogFile(filePath);
                }
            }
            return result;
        }

        private void InformationManager_InformationItemConflictingChangeExternally(object sender, InformationItemConflictingChangeEventArgs e)
        {
        }

        /// <summary>
        /// Loads the initial data.
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="dbServer"></param>
        private void LoadInitialData(string dbName, string dbServer)
        {
            string[] args = Environment.GetCommandLineArgs();
            // With dynamic loading suppressed, the whole tree under the root item is loaded in one
            // call and every item is pinned with NeverExpire.
            if (args.Contains("-SuppressDynamicLoading") || args.Contains("-suppressDynamicLoading") || args.Contains("-suppressdynamicloading"))
            {
                string suppressedString = Translations[99013, "Dynamic loading of data suppressed."].Text;
                string connectionString;
                if (UseOBDBService)
                {
                    connectionString = Translations[99012, "Connected: %server%:%name%"].Text.Replace("%server%", OBServiceServer).Replace("%name%", "OBDBService") + " (" + DataLayer.GetDBConnectionInfo() + ") - " + CurrentSiteItem.ID;
                }
                else
                {
                    connectionString = Translations[99012, "Connected: %server%:%name%"].Text.Replace("%server%", dbServer).Replace("%name%", dbName) + " - " + CurrentSiteItem.ID;
                }
                UpdateStatusBar(suppressedString + "  " + connectionString);

                OBLogger.WriteOBLog("Datalayer Initialisation", "Dynamic loading suppressed.", 1);
                Stopwatch sw = Stopwatch.StartNew();
                DataLayer.Log("R", InformationManager.RootItem, "Init Conn");

                DataLayer.LoadData(InformationManager.RootItem);
                foreach (IInformationItem item in InformationManager.RootItem.GetAllSubItems())
                {
                    item.NeverExpire = true;
                }
                sw.Stop();
                OBLogger.WriteOBLog("Datalayer Initialisation", "Data loaded. (" + sw.ElapsedMilliseconds + "ms)", 0);
            }
            else
            {
                if (UseOBDBService)
                {
                    UpdateStatusBar(Translations[99012, "Connected: %server%:%name%"].Text.Replace("%server%", OBServiceServer).Replace("%name%", "OBDBService") + " (" + DataLayer.GetDBConnectionInfo() + ") - " + CurrentSiteItem.ID);
                }
                else
                {
                    UpdateStatusBar(Translations[99012, "Connected: %server%:%name%"].Text.Replace("%server%", dbServer).Replace("%name%", dbName) + " - " + CurrentSiteItem.ID);
                }
                // Site localisation settings are loaded three levels deep before the main batch,
                // so they are available whatever depth is chosen below.
                if (SiteSettingsRootItem != null)
                {
                    DataLayer.LoadDataOfItem(SiteSettingsRootItem, 3);
                    OBLogger.WriteOBLog("Datalayer Initialisation", "Site localisation settings section dynamically loaded", 0);
                }

                IInformationItem rootItem;
                if (CompaniesRootItem != null)
                {
                    rootItem = CompaniesRootItem;
                }
                else
                {
                    rootItem = InformationManager.RootItem;
                }

                LogInitConnection(rootItem);
                OBLogger.WriteOBLog("Datalayer Initialisation", "Dynamic loading initialised.  Root item: " + rootItem, 0);
                IInformationItemType[] itemTypesToExclude = GetItemTypesToExcludeFromInitialLoad();
                IInformationItemType[] itemTypesToInclude = GetItemTypesToIncludeInInitialLoad();

                int defaultInitialDepthToLoad = 1;
                // Background loading can be suppressed by the property or by a case-insensitive
                // substring of the command line. The depth then rises from 1 to 4 unless
                // -loadOnDemandOnly is present. The property is set so later code sees the
                // suppression.
                if (this.SuppressBackgroundLoading || StringUtilities.Contains(Environment.CommandLine, "-suppressBackgroundLoading", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!StringUtilities.Contains(Environment.CommandLine, "-loadOnDemandOnly", StringComparison.InvariantCultureIgnoreCase))
                    {
                        defaultInitialDepthToLoad = 4; //Search Tree loads to depth 4
                    }
                    this.SuppressBackgroundLoading = true;
                }
                int initialDepthToLoad = GetInitialDepthToLoad(defaultInitialDepthToLoad);
                OBLogger.WriteOBLog("Datalayer Initialisation", "Dynamic loading to depth: " + initialDepthToLoad, 0);
                Stopwatch sw = Stopwatch.StartNew();
                DataLayer.LoadDataOfItem(rootItem, initialDepthToLoad, itemTypesToExclude, itemTypesToInclude);

                // Groups are loaded to the same depth and with the same type filters as the main
                // root.
                if (GroupsRootItem != null)
                {
                    //Load Groups root Item
                    DataLayer.LoadDataOfItem(GroupsRootItem, initialDepthToLoad, itemTypesToExclude, itemTypesToInclude);
                }
                // Every item loaded so far is marked NeverExpire, so this first batch stays in
                // memory.
                foreach (IInformationItem item in InformationManager.RootItem.GetAllSubItems())
                {
                    item.NeverExpire = true;
                }
                sw.Stop();
                OBLogger.WriteOBLog("Datalayer Initialisation", "First batch of data dynamically loaded. (" + sw.ElapsedMilliseconds + "ms)", 0);
            }
        }

        public bool SuppressBackgroundLoading { get; set; }


        /// <summary>
        /// Tags the log entry with the entry assembly's full name. If reading it throws, the plain
        /// "Init Conn" summary is used instead.
        /// </summary>
        private void LogInitConnection(IInformationItem rootItem)
        {
            string argsSummary = "Init Conn";
            try
            {
                argsSummary = "Init Conn - " + Assembly.GetEntryAssembly().FullName;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            DataLayer.Log("R", rootItem, argsSummary);
        }

        /// <summary>
        /// Matches three exact casings of the prefix. The last matching argument wins because the
        /// loop does not stop. The 18 skipped characters are the length of "-initialLoadDepth:". A
        /// non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        private int GetInitialDepthToLoad(int defaultDepth)
        {
            int result = defaultDepth;
            foreach (string s in Environment.GetCommandLineArgs())
            {
                if (s.StartsWith("-initialLoadDepth:") || s.StartsWith("-InitialLoadDepth:") || s.StartsWith("-initialloaddepth:"))
                {
                    result = Convert.ToInt32(s.Substring(18));
                }
            }
            return result;
        }



        #endregion



    }
}
