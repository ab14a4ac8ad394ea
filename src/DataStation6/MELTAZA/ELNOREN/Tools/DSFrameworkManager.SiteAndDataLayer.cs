/*
 * Sets up the data side of the framework manager. It builds a data layer from the connection
 * flags, checks that it can connect, selects the current site and its appointment root, and wires
 * both plugin managers to this manager's handlers. The command line supplies the
 * change-notification interval, which every kind of data layer receives in milliseconds.
 * Connection failures pass through SetConnectionMessage into ConnectionError, which the log and
 * status bar then show, and service connection changes are replayed on the Dispatcher. Plugin
 * requests for a fallback language, print sections, a printer, default DB connection settings and
 * item searches are answered by filling in the action's response. A restore file waiting in the
 * temp folder is swapped in over the SQL CE database file by RestoreCeDatabase.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Jalroren;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Utilities;
using System.Windows.Input;
using System.Collections;
using System.Runtime.InteropServices;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.DSSearch;
using System.IO;
using System.ComponentModel.Composition.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        #region Initialisation
        /// <summary>
        /// Initialise the input site.
        /// </summary>
        /// <param name="siteStr">The Guid or name of the site to initialise.</param>
        private bool InitialiseSite(string siteStr)
        {
            // Stays false unless an item of type Site is found. An empty siteStr is logged as a
            // failure, while a site that cannot be found returns false without a log entry.
            bool hasInitialised = false;

            OBLogger.WriteOBLog("Datalayer Initialisation", "Initialising Site " + siteStr, 0);

            if (!string.IsNullOrEmpty(siteStr))
            {
                IInformationItem siteToLoad;

                Guid siteGuid = Guid.Empty;
                // TryParse leaves siteGuid as Guid.Empty when siteStr is not a Guid, which sends
                // the lookup to the by-name branch below; for example "Main" is looked up as a
                // name of type Site.
                Guid.TryParse(siteStr, out siteGuid);

                // Loads the sites root one level deep so that its child sites are present before
                // GetItem searches them.
                DataLayer.LoadDataOfItem(SitesRootItem, 1);

                if (siteGuid != Guid.Empty)
                {
                    siteToLoad = SitesRootItem.GetItem(siteGuid, false);
                }
                else
                {
                    siteToLoad = SitesRootItem.GetItem(siteStr, "Site", false);
                }

                // The type check rejects a Guid that resolves to an item that is not a site.
                if (siteToLoad != null && siteToLoad.ItemType.Name == "Site")
                {
                    hasInitialised = true;

                    // CurrentSiteItem and InformationManager.SiteRootItem are set before the two
                    // calls below; AddAppointmentRootToCurrentSite does nothing while
                    // CurrentSiteItem is null.
                    CurrentSiteItem = siteToLoad;
                    InformationManager.SiteRootItem = CurrentSiteItem;

                    InitialiseAdditionalRootItems();

                    AddAppointmentRootToCurrentSite();
                }
            }
            else
            {
                OBLogger.WriteOBLog("Datalayer Initialisation", "Initialising Site failed. No site specified", 2);
            }

            return hasInitialised;
        }

        /// <summary>
        /// Makes sure an appointment root exists. It looks first for a fixed Guid under
        /// InformationManager.RootItem, then by path under the current site, and creates one under
        /// the current site only when both lookups return null.
        /// </summary>
        private void AddAppointmentRootToCurrentSite()
        {
            if (CurrentSiteItem != null)
            {
                IInformationItem appointmentRoot = InformationManager.RootItem.GetItem(new Guid("3C5EA7C3-CB47-4540-9191-76D6F81A4ABE"), false);

                if (appointmentRoot == null)
                {
                    appointmentRoot = CurrentSiteItem.GetItemByPath("AppRootItemType:AppointmentRootItem", false);

                    if (appointmentRoot == null)
                    {
                        appointmentRoot = InformationManager.CreateNewItem(Guid.NewGuid(), "AppointmentRootItem", "AppRootItemType");
                        // The new item is marked as having neither properties nor sub items
                        // populated before it is added to the site and saved.
                        appointmentRoot.PropertiesPopulated = false;
                        appointmentRoot.SubItemsPopulated = false;
                        InformationManager.AddItem(CurrentSiteItem, appointmentRoot);

                        SaveData(appointmentRoot, false, true, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Initialise the default site.
        /// </summary>
        private bool InitialiseDefaultSite()
        {
            OBLogger.WriteOBLog("Datalayer Initialisation", "Initialising Default Site", 0);

            // The sites root is loaded so DefaultSite can be read; InitialiseSite loads it again
            // before its own lookup.
            DataLayer.LoadDataOfItem(SitesRootItem, 1);
            // A missing DefaultSite value gives an empty string, which InitialiseSite logs as a
            // failure and answers with false.
            string defaultSiteStr = SitesRootItem.GetValueAsString("DefaultSite", "");

            return InitialiseSite(defaultSiteStr);
        }

        /// <summary>
        /// Builds the data layer in one of four ways: the OBDBService client when UseOBDBService is
        /// set, otherwise SQL CE, SQL Server authentication with configured credentials, or a
        /// DataLayer built from server and name only. Each one gets the interval from
        /// GetDataLayerNotificationInterval.
        /// </summary>
        private MELTAZA.ELNOREN.Jalroren.IDataLayer DataLayerLoader(string dbServer, string dbName, string obServiceServer)
        {
            string[] cmds = Environment.GetCommandLineArgs();

            IDataLayer dataLayer;

            if (UseOBDBService)
            {
                OBLogger.WriteOBLog("DataLayer", "Connecting using OBDBService", 0);

                OBDBClient serviceClient = new OBDBClient();

                // Set the 'standard' notification interval set in the configuration files/command line.
                serviceClient.NotificationInterval = GetDataLayerNotificationInterval();

                // The interval is set before Initialise. The client is handed the
                // InformationManager, a ServiceChangeNotification built around the client itself,
                // and the service server address.
                serviceClient.Initialise(InformationManager, new ServiceChangeNotification(serviceClient), obServiceServer);
                

                // Connection-state changes from the client reach UpdateConnectionStatus through
                // client_ConnectionBrokenChanged.
                serviceClient.ConnectionBrokenChanged += new EventHandler<EventArgs>(client_ConnectionBrokenChanged);

                OBLogger.WriteOBLog("DataLayer", "Initialised OBDBService: " + serviceClient.GetServiceAddress(), 0);

                dataLayer = serviceClient;
            }
            else
            {
                if (ConnectToSQLCE)
                {
                    OBLogger.WriteOBLog("DataLayer", "Connecting using DataLayerCe", 0);
                    dataLayer = new DataLayerCe(dbServer, dbName);
                    // Only the SQL CE layer runs DataBaseMaintenance, straight after it is
                    // constructed.
                    dataLayer.DataBaseMaintenance();
                }
                else if (CustomConnectionMethod)
                {
                    // sqlServerUserName and sqlServerPassword wil be set in the configuration files
                    OBLogger.WriteOBLog("DataLayer", "Connecting using standard DataLayer with SQL Server authentication", 0);
                    dataLayer = new DataLayer(dbServer, dbName, sqlServerUserName, sqlServerPassword);
                }
                else
                {
                    OBLogger.WriteOBLog("DataLayer", "Connecting using standard DataLayer", 0);
                    dataLayer = new DataLayer(dbServer, dbName);
                }

                // The three database layers get the interval after construction, whereas the
                // service client got it before Initialise.
                dataLayer.NotificationInterval = GetDataLayerNotificationInterval();
            }

            // An interval of zero or less is logged as disabled; for example
            // -notificationInterval:0 gives 0 ms.
            if (dataLayer.NotificationInterval > 0)
            {
                OBLogger.WriteOBLog("Change Notification", "Interval set to " + dataLayer.NotificationInterval + "ms", 0);
            }
            else
            {
                OBLogger.WriteOBLog("Change Notification", "Disabled", 0);
            }

            return dataLayer;
        }

        /// <summary>
        /// Records in the ApplicationState item whether the active DataLayer is SQL CE and, only in
        /// that case, its server and name; for any other layer both are cleared to empty strings.
        /// The item is created at the root when the path lookup finds nothing.
        /// </summary>
        private void WriteConnectionSettingsToStateItem(string dBServer, string dBName)
        {
            IInformationItem stateItem = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
            if (stateItem == null) { stateItem = InformationManager.AddItem(null, "ApplicationState", "ApplicationState"); }
            if (stateItem != null)
            {
                // The test is made on the DataLayer property, not on the parameters, so the passed
                // values are stored only when the active layer is DataLayerCe.
                if (DataLayer is MELTAZA.ELNOREN.Jalroren.DataLayerCe)
                {
                    stateItem.SetValue("ConnectToSqlCe", true);
                    stateItem.SetValue("DbName", dBName);
                    stateItem.SetValue("DbServer", dBServer);
                }
                else
                {
                    stateItem.SetValue("ConnectToSqlCe", false);
                    stateItem.SetValue("DbName", string.Empty);
                    stateItem.SetValue("DbServer", string.Empty);
                }
            }
        }

        #region SQL CE Restore
        /// <summary>
        /// Swaps a waiting restore file into place over the configured SQL CE database file. The
        /// file name comes from the machine setting, overridden by the user setting, with
        /// DefaultCEFilename as the fallback.
        /// </summary>
        private void RestoreCeDatabase()
        {
            ApplicationSettings appSettings = new ApplicationSettings("DSFrameworkManager.config");

            string originalFilename = appSettings.GetMachineSetting("SqlServerCeFile", DefaultCEFilename);
            originalFilename = appSettings.GetUserSetting("SqlServerCeFile", originalFilename);

            // if the temp database exists
            string temporaryFilename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "3A72A91F-32E9-4E9C-9CF7-CE194DCCA6D1");
            string temporaryFilename2 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "20D2F907-B97A-45E7-B110-8C14754AA3BC");

            // Nothing is swapped unless a restore file is waiting in the temp folder and a
            // database file name is configured.
            if (!string.IsNullOrEmpty(originalFilename) && File.Exists(temporaryFilename))
            {
                // copy existing database out to temporary file
                CopyFile(originalFilename, temporaryFilename2); // this copy happens in case we're unable to copy the restored filename
                // The original is deleted before the copy because CopyFile uses File.Copy without
                // overwrite, which throws when the target already exists.
                DeleteFile(originalFilename);

                // copy restore database file to correct file
                CopyFile(temporaryFilename, originalFilename);

                // If the restore copy failed, the backup taken above is copied back so that the
                // database file is not left missing.
                if (!File.Exists(originalFilename) && File.Exists(temporaryFilename2))
                {
                    CopyFile(temporaryFilename2, originalFilename);
                }
            }

            // delete temporary files
            DeleteFile(temporaryFilename);
            // Together with the line above, this runs on every call, whether or not a restore
            // happened, so a leftover backup cannot block the next File.Copy into
            // temporaryFilename2.
            DeleteFile(temporaryFilename2);
        }

        /// <summary>
        /// Copies from source filename to target filename
        /// </summary>
        /// <param name="source">The source filename</param>
        /// <param name="target">The target filename</param>
        /// <returns>true if successful</returns>
        static private bool CopyFile(string source, string target)
        {
            // Returns false when either name is empty, when the source does not exist, or when
            // File.Copy throws (for example because the target already exists). The exception
            // message is written to the console.
            bool result = false;

            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target))
            {
                try
                {
                    if (File.Exists(source))
                    {
                        File.Copy(source, target);
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the input filename
        /// </summary>
        /// <param name="filename">The input filename</param>
        /// <returns>true if successful (including filename doesn't exist)</returns>
        static private bool DeleteFile(string filename)
        {
            // Only an empty or null filename gives false; a missing file and a failed delete both
            // still count as success.
            bool result = false;

            if (!string.IsNullOrEmpty(filename))
            {
                try
                {
                    result = true; // if it doesn't exist, it has already been deleted

                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                catch (Exception) // ignore - result is stil true
                {
                    result = true;
                }
            }

            return result;
        }

        #endregion SQL CE Restore

        /// <summary>
        /// Called when the connection status of the client to the service has changed.
        /// </summary>
        public void client_ConnectionBrokenChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues UpdateConnectionStatus on the Dispatcher of this DependencyObject
            // and returns at once, so the properties and status bar are changed on its own thread
            // rather than on the thread that raised the event.
            Dispatcher.BeginInvoke(new Action(UpdateConnectionStatus));
        }

        /// <summary>
        /// Copies the client's ConnectionBroken flag and LastError into this manager and writes a
        /// matching status bar message. It does nothing unless the service is in use and DataLayer
        /// is an OBDBClient.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            // a server running status update
            if (UseOBDBService && DataLayer is OBDBClient)
            {
                ConnectionBroken = ((OBDBClient)DataLayer).ConnectionBroken;
                SetConnectionMessage(((OBDBClient)DataLayer).LastError);

                if (ConnectionBroken == true)
                {
                    // ConnectionError is shown first, which also records it in the status bar
                    // history, and is then replaced by the translated hint. UpdateStatusBar skips
                    // a message that equals the current text.
                    UpdateStatusBar(ConnectionError);
                    UpdateStatusBar(Translations[99115, "No connection to server. Click on red error notification to see most recent error."].Text);
                }
                else
                {
                    UpdateStatusBar(Translations[99116, "Connection to server re-established."].Text);
                }
            }
        }

        /// <summary>
        /// Handle the notification that this document has been changed.
        /// </summary>
        private void ChangeNotifier_Notify(object sender, MELTAZA.ELNOREN.Data.ChangeNotificationEventArgs e)
        {
            //Check the level of notifications to log
            if (OBLogger.LogSeverityLevel <= 0)
            {
                // The severity check means e.ToString() is only built when level 0 messages are
                // being logged.
                OBLogger.WriteOBLog("Change Notification", e.ToString(), 0);
            }
        }

        /// <summary>
        /// Reads the change-notification interval from the command line in seconds and returns it
        /// in milliseconds, defaulting to 120000 ms. For example -notificationInterval:30 gives
        /// 30000.
        /// </summary>
        private double GetDataLayerNotificationInterval()
        {
            //Default notification interval to 2 minutes
            double notificationInterval = 120000;

            //Any passed CommandLineArgs
            string[] cmds = Environment.GetCommandLineArgs();

            //Test what is set
            foreach (var arg in cmds)
            {
                // Only these three spellings of the prefix are matched. Each is 22 characters
                // long, which is where the number starts in the Substring below.
                if (arg.StartsWith("-notificationInterval:") || arg.StartsWith("-NotificationInterval:") || arg.StartsWith("-notificationinterval:"))
                {
                    double passedInterval;

                    //If this method does not have a valid number quit and keep default interval
                    if (arg.Length <= 22 || !double.TryParse(arg.Substring(22, arg.Length - 22), out passedInterval))
                    {
                        // The first matching argument ends the search even when its value is
                        // missing or not a number, so a later valid argument is never read and the
                        // default stays.
                        break;
                    }

                    notificationInterval = passedInterval * 1000;

                    break;
                }
            }

            return notificationInterval;
        }
        
        /// <summary>
        /// Builds the list of item types left out of the first load; it holds one type, looked up
        /// by the name Note.
        /// </summary>
        private IInformationItemType[] GetItemTypesToExcludeFromInitialLoad()
        {
            List<IInformationItemType> itemTypesExcluded = new List<IInformationItemType>();
                
            // Exclude Notes as they have attachments and can take a very long time to load

            itemTypesExcluded.Add(InformationManager.InformationTypeProvider.GetInformationItemType("Note"));

            return itemTypesExcluded.ToArray();
        }

        private IInformationItemType[] GetItemTypesToIncludeInInitialLoad()
        {
            return null;
        }

        /// <summary>
        /// Opens and at once closes the DataLayer to check that a connection can be made. On
        /// failure ConnectionError is filled in and false is returned.
        /// </summary>
        private bool TestDataLayerConnection()
        {
            bool isValid = true;

            try
            {
                bool isOpen = DataLayer.Open();
                DataLayer.Close();

                if (isOpen == false)
                {
                    string dataLayerErrorMessage = DataLayer.LastError;
                    // SetConnectionMessage runs before the log call so that the log entry below
                    // carries the newly built ConnectionError rather than an older one.
                    SetConnectionMessage(dataLayerErrorMessage);

                    isValid = false;

                    OBLogger.WriteOBLog("Error connecting to database", ConnectionError, 2);
                }
            }
            catch (Exception ex)
            {
                // An exception is treated like a failed open, and its message is used as the error
                // detail.
                string message = ex.Message;
                OBLogger.WriteOBLog("Error connecting to database", message, 2);
                SetConnectionMessage(message);
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Builds ConnectionError from a translated prefix, the target and the detail. For example,
        /// with DBServer srv, DBName db and detail timeout, the database form is the prefix, then
        /// srv:db, a blank line, then timeout.
        /// </summary>
        private void SetConnectionMessage(string errorMessage)
        {
            if (UseOBDBService)
            {
                ConnectionError = Translations[99800, "Cannot connect to service"].Text + " " + OBServiceServer + Environment.NewLine + Environment.NewLine + errorMessage;
            }
            else
            {
                ConnectionError = Translations[99801, "Cannot connect to database"].Text + " " + DBServer + ":" + DBName + Environment.NewLine + Environment.NewLine + errorMessage;
            }
        }

        /// <summary>
        /// Sets up both plugin managers with the same translated button texts, InformationManager
        /// and Authoriser, and attaches handlers with +=, so a second call would attach every
        /// handler twice. Only the main document editor manager gets a container panel and an
        /// ActivePluginChanged handler. Only the application information manager has automatic menu
        /// setup turned off and a LaunchPlugin handler.
        /// </summary>
        private void InitialisePluginManagers()
        {
           
            // Document editor plugins
            MainDocumentEditorPluginManager.TextOK = Translations[100, "_OK"].TextWithoutAccessors;
            MainDocumentEditorPluginManager.TextCancel = Translations[101, "_Cancel"].TextWithoutAccessors;
            MainDocumentEditorPluginManager.TextContinue = Translations[102, "Continue"].TextWithoutAccessors;
            MainDocumentEditorPluginManager.TextValidationWindowTitle = Translations[3000, "Validation Error"].Text;
            MainDocumentEditorPluginManager.PluginContainer = DocumentEditorPlaceholderPanel; 
            MainDocumentEditorPluginManager.InformationManager = InformationManager;
            MainDocumentEditorPluginManager.Authoriser = Authoriser;
            MainDocumentEditorPluginManager.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(pluginManager_ActionOccurred);
            MainDocumentEditorPluginManager.ActivePluginChanged += new EventHandler<PluginEventArgs>(mainDocumentEditorPluginManager_ActivePluginChanged);
            AddStandardPluginManagerEventHandlers(MainDocumentEditorPluginManager);
           

            // Application information plugins
            ApplicationInformationPluginManager.AutomaticallyInitialisePluginMenus = false;
            ApplicationInformationPluginManager.TextOK = Translations[100, "_OK"].TextWithoutAccessors;
            ApplicationInformationPluginManager.TextCancel = Translations[101, "_Cancel"].TextWithoutAccessors;
            ApplicationInformationPluginManager.TextContinue = Translations[102, "Continue"].TextWithoutAccessors;
            ApplicationInformationPluginManager.TextValidationWindowTitle = Translations[3000, "Validation Error"].Text;
            ApplicationInformationPluginManager.InformationManager = InformationManager;
            ApplicationInformationPluginManager.Authoriser = Authoriser;
            ApplicationInformationPluginManager.LaunchPlugin += new EventHandler<PluginEventArgs>(applicationInformationPluginManager_LaunchPlugin);
            ApplicationInformationPluginManager.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(pluginManager_ActionOccurred);
            AddStandardPluginManagerEventHandlers(ApplicationInformationPluginManager);
        }
        

        /// <summary>
        /// Handle this event so that we can keep track of what editor we've got selected.
        /// </summary>
        private void mainDocumentEditorPluginManager_ActivePluginChanged(object sender, PluginEventArgs e)
        {
            // Every property is reset to these defaults when there is no active plugin or when the
            // GetStatus action does not return DataOK.
            bool suppressStatusBar = false;
            bool dataLockedByAnotherClient = false;
            string dataLockedMessage = null;

            IDSPlugin activePlugin = e.Plugin;

            if (activePlugin != null)
            {
                // Asks the newly active plugin for its status, with flags requesting that status
                // bar suppression and data locking be reported.
                IDSPluginAction action = activePlugin.CreateAction("GetStatus");
                action.SetActionDataValue("CheckStatusBarSuppressed", true);
                action.SetActionDataValue("CheckDataLocked", true);
                IDSPluginActionResponse response = activePlugin.PerformAction(action);

                if (response.Result == ActionResult.DataOK)
                {
                    suppressStatusBar = (bool)response.GetResponseDataValue("SuppressStatusBar", false);
                    dataLockedByAnotherClient = (bool)response.GetResponseDataValue("DataLockedByAnotherClient", false);

                    // The translated default is only used when the plugin's response has no
                    // CustomLockUserMessage.
                    string defaultLockMessage = Translations[99631, "Some data is being modified by another user." + Environment.NewLine + "You may not be able to change this data until that user has closed the document." + Environment.NewLine + "Close and reopen the document to check this status."].Text;
                    dataLockedMessage = (string)response.GetResponseDataValue("CustomLockUserMessage", defaultLockMessage);
                }
            }

            // All three properties are always written, so a plugin change clears a lock message
            // left by the previous plugin.
            SuppressStatusBar = suppressStatusBar;
            DataLockedByAnotherClient = dataLockedByAnotherClient;
            DataLockUserMessage = dataLockedMessage;

            // The status bar is refreshed before ActivePluginChanged is raised, so listeners see
            // the updated properties.
            RefreshStatusBarVisibility();

            OnActivePluginChanged(e);
        }

        /// <summary>
        /// Raise the ActivePluginChanged event
        /// </summary>
        private void OnActivePluginChanged(PluginEventArgs eventArgs)
        {
            // Copying the delegate to a local first stops a handler removed on another thread,
            // between the null check and the call, from causing a null reference.
            EventHandler<PluginEventArgs> handler = this.ActivePluginChanged;

            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Answers a plugin's request for a fallback language for one app. A language stored in the
        /// user setting FallbackLanguage_ plus the app name is used if no supported list was given
        /// or the list contains it. Otherwise the user is asked and the answer is stored. For
        /// example, a stored fr with a supported list of en and de leads to the prompt.
        /// </summary>
        private void DoHandleRequestFallbackLanguage(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string appName = action.GetActionDataValue("AppName") as string;
            IList<string> supportedLanguages = action.GetActionDataValue("SupportedLanguages") as IList<string>;

            // if app name is specified
            if (!string.IsNullOrEmpty(appName))
            {
                // check user settings
                string fallbackLanguage = LoadUserSetting("FallbackLanguage_" + appName, null) as string;

                bool fallbackLanguageSet = false;
                if (!string.IsNullOrEmpty(fallbackLanguage))
                {
                    if (supportedLanguages == null || supportedLanguages.Contains(fallbackLanguage))
                    {
                        OBLogger.WriteOBLog("Fallback Language", "Fallback language " + fallbackLanguage + " retrieved from user settings for app: " + appName, 0);
                        fallbackLanguageSet = true;
                    }
                }

                if (!fallbackLanguageSet)
                {
                    // prompt for selection
                    fallbackLanguage = PromptForLanguageSelection(supportedLanguages);

                    if (fallbackLanguage != null)
                    {
                        SetUserSetting("FallbackLanguage_" + appName, fallbackLanguage);
                        OBLogger.WriteOBLog("Fallback Language", "Fallback language " + fallbackLanguage + " specified by user for app: " + appName, 0);
                        fallbackLanguageSet = true;
                    }
                }

                // When no language is found, for example because the app name is empty or the
                // prompt is cancelled, the response is left untouched.
                if (fallbackLanguageSet)
                {
                    response.SetResponseDataValue("Language", fallbackLanguage);
                    response.Result = ActionResult.DataOK;
                }
            }
        }

        /// <summary>
        /// Returns null unless the dialog closes with a true result.
        /// </summary>
        private string PromptForLanguageSelection(IList<string> supportedLanguages)
        {
            string selectedLanguage = null;

            LanguageSelectionWindow selectionWindow = new LanguageSelectionWindow(supportedLanguages);
            string labelText = Translations[99518, "Not all editors for this job type support your current language"].TextWithFullStop + " " + Translations[99519, "Please select a language to use for this type of job"].TextWithFullStop;
            selectionWindow.SetLabelText(Translations[23014, "Language"].Text, Translations[23014, "Language"].TextWithColon, Translations[103, "OK"].Text, labelText);

            Cursor currentCursor = Mouse.OverrideCursor;
            // The override cursor is cleared so that the normal cursor shows over the modal
            // dialog, and the saved one is put back afterwards.
            Mouse.OverrideCursor = null;
            if (selectionWindow.ShowDialog() == true)
            {
                selectedLanguage = selectionWindow.SelectedLanguage;
            }
            Mouse.OverrideCursor = currentCursor;

            return selectedLanguage;
        }
        
        /// <summary>
        /// Forwards the action to the main document editor manager as if a plugin had raised it,
        /// after setting GetActiveDocumentEditor to false.
        /// </summary>
        private void HandleRequestActivePlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            action.SetActionDataValue("GetActiveDocumentEditor", false);
            MainDocumentEditorPluginManager.SimulatePluginRaisingAction(action);
        }

        /// <summary>
        /// Forwards the action unchanged to the main document editor manager as if a plugin had
        /// raised it.
        /// </summary>
        private void HandleRequestActivatePlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            MainDocumentEditorPluginManager.SimulatePluginRaisingAction(action);
        }
       
        /// <summary>
        /// Shows the print section selector for the sections in the action and reports IsCancelled
        /// as the inverse of OK. A missing Sections value, or one of another type, gives
        /// InvalidAction.
        /// </summary>
        private void DoHandleRequestShowPrintSectionSelector(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IList<IOBPrintableSection> printableSections = action.GetActionDataValue("Sections", null) as IList<IOBPrintableSection>;

            // Display the selection
            if (printableSections != null)
            {
                // A running wait dialog is closed before the modal selector and reopened
                // afterwards with a Loading Data message; when none was running, none is opened.
                bool doCloseAndOpenWaitDlg = ZalnoLio.WaitDialogThread.WaitDlgThread != null;

                if(doCloseAndOpenWaitDlg)
                {
                    CloseWaitDialog();
                }

                bool okPressed = ShowPrintSectionSelectorDialog(printableSections);
                action.Response.SetResponseDataValue("IsCancelled", !okPressed);
                action.Response.Result = ActionResult.DataOK;

                OBLogger.WriteOBLog("Print Selection", printableSections.Count + " printable sections provided for print selection dialog.", 0);

                if (doCloseAndOpenWaitDlg)
                {
                    OpenWaitDialog(Translations[8011, "Loading Data"].Text);
                }
            }
            else
            {
                action.Response.Result = ActionResult.InvalidAction;
                action.Response.ResponseDetail = "No printable sections provided for print selection dialog.";
                OBLogger.WriteOBLog("Print Selection", "No printable sections provided for print selection dialog.", 0);
            }
        }

        /// <summary>
        /// Looks up default database connection settings in three layers. First comes the site's
        /// machine preference item for this machine name and the requested ConnectionSettingsID,
        /// overridden by machine settings in B1LegacyDBSettings.config. If that finds nothing, the
        /// config file is used alone. The response stays DataNotAvailable unless one layer
        /// succeeds.
        /// </summary>
        private void DoHandleRequestDefaultDBConnectionSettings(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.DataNotAvailable;

            ApplicationSettings b1LegacyDBAppSettings = null;

            string connectionSettingsId = action.GetActionDataValue("ConnectionSettingsID", string.Empty) as string;

            // If we have an Id, then try for default DB connection settings based on that last
            IInformationItem machinePrefItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:MachinePreferences\\SiteLocalisationSettings:" + Environment.MachineName, false);
            // Each step of this path returns null when absent, and any null drops through to the
            // config-file fallback below.
            if(machinePrefItem != null)
            {
                IInformationItem applicationDBsItem = machinePrefItem.GetItem("ApplicationDBConnectionDefinitions", "SiteLocalisationSettings", false);
                if (applicationDBsItem != null)
                {
                    IInformationItem connectionSettingsItem = applicationDBsItem.GetItem(connectionSettingsId, "ApplicationDBConnectionDefinition", false);
                    if (connectionSettingsItem != null)
                    {
                        string server = connectionSettingsItem.GetValueAsString("Server", "");
                        string user = connectionSettingsItem.GetValueAsString("User", "");
                        string pe = connectionSettingsItem.GetValueAsString("PE", "");
                        bool useDefaultConnectionValues = connectionSettingsItem.GetValueAsBool("UseDefaultConnectionValues", true);

                        // The config file is read here and kept in b1LegacyDBAppSettings so that
                        // the fallback below can reuse it.
                        b1LegacyDBAppSettings = new ApplicationSettings("B1LegacyDBSettings.config");
                        b1LegacyDBAppSettings.ReadSettings();

                        string excludedIDs = b1LegacyDBAppSettings.GetMachineSetting("ExcludedIDs", "");

                        // ExcludedIDs is matched case-insensitively as a substring, so an ID found
                        // anywhere inside that setting gets no overrides; for example ExcludedIDs
                        // abc123 excludes the ID ABC.
                        if (!string.IsNullOrEmpty(connectionSettingsId) && !excludedIDs.ToLowerInvariant().Contains(connectionSettingsId.ToLowerInvariant()))
                        {
                            // check machine settings for overwrite - only check it ID isn't excluded
                            server = b1LegacyDBAppSettings.GetMachineSetting("Server", server);
                            user = b1LegacyDBAppSettings.GetMachineSetting("User", user);
                            pe = b1LegacyDBAppSettings.GetMachineSetting("PE", pe);

                            useDefaultConnectionValues = b1LegacyDBAppSettings.GetMachineSettingBoolean("UseDefaultConnectionValues", useDefaultConnectionValues);
                        }

                        response.SetResponseDataValue("Server", server);
                        response.SetResponseDataValue("User", user);
                        response.SetResponseDataValue("PE", pe);
                        response.SetResponseDataValue("UseDefaultConnectionValues", useDefaultConnectionValues);

                        response.Result = ActionResult.DataOK;
                    }
                }
            }

            // no appsettings for individual machine - try last of all in their B1LegacyDBSettings.config
            if (response.Result != ActionResult.DataOK)
            {
                // The config file is only read here when the machine preference path did not reach
                // it.
                if (b1LegacyDBAppSettings == null)
                {
                    b1LegacyDBAppSettings = new ApplicationSettings("B1LegacyDBSettings.config");
                    b1LegacyDBAppSettings.ReadSettings();
                }

                string excludedIDs = b1LegacyDBAppSettings.GetMachineSetting("ExcludedIDs", "");

                // Here the ID only has to be non-null, and the same substring exclusion applies.
                if (connectionSettingsId != null && !excludedIDs.ToLowerInvariant().Contains(connectionSettingsId.ToLowerInvariant()))
                {
                    string server = b1LegacyDBAppSettings.GetMachineSetting("Server", "");
                    string user = b1LegacyDBAppSettings.GetMachineSetting("User", "");
                    string pe = b1LegacyDBAppSettings.GetMachineSetting("PE", "");
                    bool useDefaultConnectionValues = b1LegacyDBAppSettings.GetMachineSettingBoolean("UseDefaultConnectionValues", true);

                    // The fallback counts as found only when something differs from the defaults:
                    // a server, user or PE is set, or UseDefaultConnectionValues is false.
                    if (!string.IsNullOrEmpty(server) || !string.IsNullOrEmpty(user) || !string.IsNullOrEmpty(pe) || !useDefaultConnectionValues)
                    {
                        response.SetResponseDataValue("Server", server);
                        response.SetResponseDataValue("User", user);
                        response.SetResponseDataValue("PE", pe);
                        response.SetResponseDataValue("UseDefaultConnectionValues", useDefaultConnectionValues);

                        response.Result = ActionResult.DataOK;
                    }
                }
            }

        }

        /// <summary>
        /// Returns true only when the dialog result is true; false or null gives false.
        /// </summary>
        private bool ShowPrintSectionSelectorDialog(IList<IOBPrintableSection> sections)
        {
            // We want the selector to appear the centre of the window
            PrintSectionSelectionWindow dlg = new PrintSectionSelectionWindow(sections);
            dlg.SetText(Translations[7000, "Print"].Text, Translations[7110, "Please specify which information you would like to print"].Text, Translations[100, "_OK"].TextWithoutAccessors, Translations[101, "_Cancel"].TextWithoutAccessors);

            // set a Owner only if MainWindow isn't null
            // we could be showing the form when the MainWindow hasn't been created yet if a job has been passed in the startup commandline for example
            if (MainWindow != null)
            {
                dlg.Owner = MainWindow;
            }

            // Same cursor handling as the language prompt: the cursor is cleared for the dialog
            // and restored afterwards.
            Cursor currentCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            bool? dialogResult = dlg.ShowDialog();
            Mouse.OverrideCursor = currentCursor;
            if (dialogResult == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets the user choose the printer, and its settings, for the next report. The choice stays
        /// in PrintQueue/PrintTicket, which every report then takes; false when cancelled.
        /// </summary>
        private bool ShowPrinterSelectionDialog()
        {
            PrinterSelectionWindow dlg = new PrinterSelectionWindow();
            dlg.AvailablePrinters = PrintSettingsHelper.GetAvailablePrinterNames();
            // The dialog opens on the printer already chosen or, when there is none, on the
            // default queue.
            System.Printing.PrintQueue current = PrintQueue ?? PrintSettingsHelper.GetDefaultPrintQueue();
            if (current != null)
            {
                dlg.SelectedPrinter = current.FullName;
            }
            dlg.SetText(Translations[7000, "Print"].Text, "Please select a printer", "Printer settings", Translations[100, "_OK"].TextWithoutAccessors, Translations[101, "_Cancel"].TextWithoutAccessors);
            // The printer settings button edits the ticket for whichever printer is selected at
            // that moment. The stored ticket is reused only when that printer is the same as
            // PrintQueue; otherwise the queue's user ticket is the starting point. PrintQueue and
            // PrintTicket are written at once, so they keep the change even if the dialog is later
            // cancelled.
            dlg.RequestChangePrinterSettings += (sender, e) =>
            {
                System.Printing.PrintQueue queue = PrintSettingsHelper.GetPrintQueue(dlg.SelectedPrinter);
                if (queue != null)
                {
                    System.Printing.PrintTicket ticket = (PrintQueue != null && PrintQueue.FullName == queue.FullName) ? PrintTicket : null;
                    PrintTicket = PrintSettingsHelper.OpenPrinterPropertiesDialog(queue, ticket ?? queue.UserPrintTicket, dlg);
                    PrintQueue = queue;
                }
            };
            if (MainWindow != null)
            {
                dlg.Owner = MainWindow;
            }

            if (dlg.ShowDialog() != true)
            {
                return false;
            }

            System.Printing.PrintQueue selected = PrintSettingsHelper.GetPrintQueue(dlg.SelectedPrinter);
            // A newly chosen printer takes its user ticket, or its default ticket when that is
            // null, while the same printer keeps its ticket. For example, editing settings for
            // printer B while A was current sets PrintQueue to B, so pressing OK with B selected
            // keeps the edited ticket.
            if (selected != null && (PrintQueue == null || PrintQueue.FullName != selected.FullName))
            {
                PrintQueue = selected;
                PrintTicket = selected.UserPrintTicket ?? selected.DefaultPrintTicket;
            }
            return true;
        }


        /// <summary>
        /// Runs a search for a plugin from ItemType, SearchText and PopulationDepth (depth defaults
        /// to 0) and returns matches in MatchingItems. The result is DataOK even with no match;
        /// only ResponseDetail and the presence of MatchingItems differ.
        /// </summary>
        private void DoHandleRequestSearchMatchingItems(IDSPluginAction action)
        {
            string itemType = action.GetActionDataValue("ItemType") as string;
            string searchText = action.GetActionDataValue("SearchText") as string;
            int populationDepth = (int)action.GetActionDataValue("PopulationDepth", 0);

            Dictionary<Guid, IInformationItem> searchResults = SearchMatchingItems(itemType, searchText, populationDepth);

            if (searchResults != null && searchResults.Count > 0)
            {
                action.Response.SetResponseDataValue("MatchingItems", searchResults);
                action.Response.ResponseDetail = searchResults.Count + " items found of type '" + itemType + "' to match '" + searchText + "'";
            }
            else
            {
                action.Response.ResponseDetail = "No items found of type '" + itemType + "' to match '" + searchText + "'";
            }

            action.Response.Result = ActionResult.DataOK;
        }

        /// <summary>
        /// Find all items of the input itemType that match or start with the input searchText.
        /// </summary>
        /// <param name="itemType">Return only items of this type.</param>
        /// <param name="searchText">Return only items that match/start with this text.</param>
        /// <param name="populationDepth">Population depth of items in the search results - 1 is just the basic item, 2 is with sub items, 3 is with sub items of sub items.</param>
        /// <returns>Returns a dictionary of items found of that item type that match, or start with, the input text.</returns>
        public Dictionary<Guid, IInformationItem> SearchMatchingItems(string itemType, string searchText, int populationDepth)
        {
            // Both overloads search through the current DataLayer, so results come from whichever
            // layer is active at the time of the call.
            return SearchTools.MatchingItems(DataLayer, itemType, searchText, populationDepth, false);
        }

        /// <summary>
        /// Find all items of the input itemType that match to the input GUID. Results in 0 or 1 item being in the Dictionary.
        /// </summary>
        /// <param name="itemType">Return only items of this type.</param>
        /// <param name="searchGuid">Return only items whose Guid matches this GUID.</param>
        /// <param name="populationDepth">Population depth of items in the search results - 1 is just the basic item, 2 is with sub items, 3 is with sub items of sub items.</param>
        /// <returns>Returns a dictionary of items found of that item type that match the input GUID.</returns>
        public Dictionary<Guid, IInformationItem> SearchMatchingItems(string itemType, Guid searchGuid, int populationDepth)
        {
            return SearchTools.MatchingItems(DataLayer, itemType, searchGuid, populationDepth, false);
        }

        /// <summary>
        /// Attaches the same ten request handlers to the given manager. It is public and uses +=,
        /// so each call on the same manager adds another copy of every handler.
        /// </summary>
        public void AddStandardPluginManagerEventHandlers(DSPluginManager whichPluginManager)
        {
            whichPluginManager.RequestCreateNote += new EventHandler<DSPluginActionEventArgs>(documentEditorPluginManager_RequestCreateNote);
            whichPluginManager.RequestShowUserMessage += new EventHandler<RequestShowUserMessageEventArgs>(documentEditorPluginManager_RequestShowUserMessage);
            whichPluginManager.RequestClosePlugins += new EventHandler<RequestClosePluginsEventArgs>(documentEditorPluginManager_RequestClosePlugins);
            whichPluginManager.RequestSavePlugins += new EventHandler<RequestSavePluginsEventArgs>(documentEditorPluginManager_RequestSavePlugins);
            whichPluginManager.RequestSaveItems += new EventHandler<RequestSaveItemsEventArgs>(pluginManager_RequestSaveItems);
            whichPluginManager.RequestCloseApplication += new EventHandler<RequestCloseApplicationEventArgs>(documentEditorPluginManager_RequestCloseApplication);
            whichPluginManager.ShowNotesList += new EventHandler<DSPluginActionEventArgs>(pluginManager_ShowNotesList);
            whichPluginManager.RequestShowAdminDetails += new EventHandler<DSPluginActionEventArgs>(pluginManager_RequestShowAdminDetails);
            whichPluginManager.ShowDeviceSelector += new EventHandler<DSPluginActionEventArgs>(pluginManager_ShowDeviceSelector);
            whichPluginManager.RequestBroadcast += new EventHandler<RequestBroadcastEventArgs>(pluginManager_RequestBroadcast);
        }

        /// <summary>
        /// The home plugin is given the application information manager before the main manager
        /// adds it and marks it as HomePlugin.
        /// </summary>
        private void InitialiseHomePlugin()
        {
            // Tell the plugin about the application information plugin manager
            IDSPluginAction action = HomeDocumentEditorPlugin.CreateAction("SetApplicationInformationPluginManager");
            action.SetActionDataValue("ApplicationInformationPluginManager", ApplicationInformationPluginManager);
            HomeDocumentEditorPlugin.PerformAction(action);

            // Tell the plugin manager
            MainDocumentEditorPluginManager.AddPlugin(HomeDocumentEditorPlugin);
            MainDocumentEditorPluginManager.HomePlugin = HomeDocumentEditorPlugin;
        }

        private void InitialiseDeviceSelectionPlugin()
        {
            // The device selection plugin is only added when it exists and is set to show
            // continuously.
            if (ShowDeviceSelectionContinuously && DeviceSelectionPlugin != null)
            {
                MainDocumentEditorPluginManager.AddPlugin(DeviceSelectionPlugin);
            }
        }

        /// <summary>
        /// Collects assembly catalogs from every subfolder of the configured plugin paths and
        /// development plugin paths, keeping only files that match the name patterns for the
        /// current AppInfoPluginCategory. Catalogs from normal folders come first in the list and
        /// development folders after, each built with its own flag.
        /// </summary>
        private IList<AssemblyCatalog> CreateAppInfoAssemblyCatalogs()
        {
            List<DirectoryInfo> allFolders = new List<DirectoryInfo>();
            foreach (var appInfoPath in AppInfoPluginsPath)
            {
                allFolders.AddRange(DSTools.GetAllSubDirectories(appInfoPath, false));
            }

            List<DirectoryInfo> allDevPluginFolders = new List<DirectoryInfo>();
            foreach (var appInfoPath in AppInfoPluginsDevPaths)
            {
                allDevPluginFolders.AddRange(DSTools.GetAllSubDirectories(appInfoPath, false));
            }

            List<string> filenames = new List<string>();

            // The SiteLocalisationInformation category scans for localisation plugin names plus
            // two named assemblies; any other category scans for application information plugin
            // names.
            if (AppInfoPluginCategory == "SiteLocalisationInformation")
            {
                filenames.Add("*?LocalisationInformationPlugin.dll");
                filenames.Add("*LocalisationPlugins.dll");
                filenames.Add("*LocalisationPlugin.dll");
                filenames.Add("LocalisationInformationPlugin?*.dll");
                filenames.Add("LIP*.dll");
                filenames.Add("*LIP.dll");

                // Add the location of any Dev Tool Plugin assemblies into the scan
                filenames.Add("CpdDataImporter.dll");
                filenames.Add("JalrorenReport.dll");
            }
            else
            {
                filenames.Add("*?ApplicationInformationPlugin.dll");
                filenames.Add("*AIP.dll");
                filenames.Add("AIP*.dll");
                filenames.Add("ApplicationInformationPlugin?*.dll");
            }

            List<AssemblyCatalog> returnVal = DSTools.CreateAssemblyCatalogs(allFolders, false, filenames);  // plugins folder
            returnVal.AddRange(DSTools.CreateAssemblyCatalogs(allDevPluginFolders, true, filenames)); // development plugins folders

            return returnVal;
        }

        /// <summary>
        /// Show a message in the application’s status bar
        /// </summary>
        /// <param name="message"></param>
        public void UpdateStatusBar(string message)
        {
            // Nothing happens when the message equals the current text, so a repeated message is
            // neither logged nor added to the history.
            if (StatusBarText != message)
            {
                // The message is logged at level -1, and only when the logger is set to that level
                // or lower.
                if (OBLogger.LogSeverityLevel <= -1)
                {
                    OBLogger.WriteOBLog("Status Message Updated", "Message: '" + message + "'", -1);
                }

                UpdateStatusBarHistory(message);
                StatusBarText = message;

                RefreshStatusBarVisibility();
            }
        }

        #endregion Initialisation
    }
}
