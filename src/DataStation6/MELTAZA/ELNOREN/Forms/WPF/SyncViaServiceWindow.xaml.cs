/*
 * Runs a two-way synchronisation between the local database and a remote service. The local side
 * is reached through the framework manager's information manager; the service side goes through an
 * OBDBClient and a second information manager registered under the ServiceSyncConnection instance
 * key. Synchronise drives everything on the UI thread: it connects and checks permissions, reads
 * the local client Guid, compares the sync metadata under each side's SyncData item to choose no
 * sync, a normal exchange or a full download, then downloads, uploads and records sync state in a
 * fixed order. The static active instance key is shared state: code switches to the service key
 * before touching service items and back to the empty key for local ones, and the finally block
 * resets it to empty. Initialise must be called before Synchronise, because the local information
 * manager it sets is used from the first steps.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Interaction logic for SyncViaServiceWindow.xaml
    /// </summary>
    public partial class SyncViaServiceWindow : Window
    {
        /// <summary>
        /// Instance key under which the service-side information manager is registered; the finally
        /// block in Synchronise removes the instance under the same string value.
        /// </summary>
        private const string SERVICE_SYNC_CONNECTION_KEY = "ServiceSyncConnection";
        /// <summary>
        /// Item type names for the per-change records kept under SyncData and for their
        /// DeletedItems detail child, which stores Guids of deleted items as properties.
        /// </summary>
        private const string IT_SYNC_CHANGE_ITEM = "SyncChangeItem";
        private const string IT_SYNC_CHANGE_DETAIL = "SyncChangeDetail";
        /// <summary>
        /// ID of the site localisation settings item, used both when downloading server settings
        /// and in the path that CheckSyncPermissions reads.
        /// </summary>
        private const string IT_SITE_LOCALISATION_SETTINGS = "SiteSettings";
        /// <summary>
        /// Search key passed to SearchMatchingItems to find local items whose Metadata matches a
        /// given sync change Guid.
        /// </summary>
        private const string SMO_METADATA = "Metadata";

        /// <summary>
        /// Assigned by InitService on each sync and null until the first sync starts, which the
        /// null check in the finally block allows for.
        /// </summary>
        private OBDBClient zendaTecServiceDataLayer;
        private IInformationManager localInformationManager;
        /// <summary>
        /// Created fresh by InitService under the service instance key, with its item types copied
        /// from the local manager.
        /// </summary>
        private IInformationManager serviceInformationManager;

        /// <summary>
        /// Number of 100-unit sections the progress bar is split into. Synchronise sets it to 4 for
        /// a full download, 6 for a normal sync and 1 once finished; a new sync starts with
        /// whatever value the last run left, which is 4 on the first run.
        /// </summary>
        private int numberOfProgressSections = 4;

        /// <summary>
        /// Latest sequence number read from the server's SyncData; after a successful sync it is
        /// written as this client's SyncSeq on both sides.
        /// </summary>
        private int serverSyncSequenceNumber;
        /// <summary>
        /// Read from ApplicationState by InitLocalValues; it names this client's SyncClient record
        /// in both SyncData items.
        /// </summary>
        private Guid localClientDBGuid;

        /// <summary>
        /// Index of the section that UpdateProgress is filling; each finished section counts as 100
        /// units.
        /// </summary>
        private int currentProgresSection;

        /// <summary>
        /// Local manager's large-property default, captured at sync start and put back in the
        /// finally block.
        /// </summary>
        private bool localInformationManagerLargePropertiesValue;

        /// <summary>
        /// Local access-logging flag saved at sync start and restored afterwards;
        /// DownloadServerSettings may replace it with the server's value.
        /// </summary>
        private bool localAccessLogging;
        /// <summary>
        /// Set when the server's logging flag differed from the local one, so that the restored
        /// value is also saved to config.
        /// </summary>
        private bool localAccessLoggingChanged;

        /// <summary>
        /// Supplies the local data layer, information manager, site settings and save operations
        /// used throughout the sync.
        /// </summary>
        public static readonly DependencyProperty FrameworkManagerProperty =
            DependencyProperty.Register("FrameworkManager", typeof(DSFrameworkManager), typeof(SyncViaServiceWindow));
        public DSFrameworkManager FrameworkManager
        {
            get { return (DSFrameworkManager)GetValue(FrameworkManagerProperty); }
            set { SetValue(FrameworkManagerProperty, value); }
        }

        /// <summary>
        /// Address handed to OBDBClient.Initialise; the constructor gives it a default.
        /// </summary>
        public static readonly DependencyProperty ServicePathProperty =
            DependencyProperty.Register("ServicePath", typeof(string), typeof(SyncViaServiceWindow));
        public string ServicePath
        {
            get { return (string)GetValue(ServicePathProperty); }
            set { SetValue(ServicePathProperty, value); }
        }

        /// <summary>
        /// Filled from the service client's SiteName once InitService has connected.
        /// </summary>
        public static readonly DependencyProperty ServiceSiteProperty =
            DependencyProperty.Register("ServiceSite", typeof(string), typeof(SyncViaServiceWindow));
        public string ServiceSite
        {
            get { return (string)GetValue(ServiceSiteProperty); }
            set { SetValue(ServiceSiteProperty, value); }
        }

        /// <summary>
        /// True for the whole of Synchronise; Window_Closing refuses to close the window while it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty IsSyncingProperty =
            DependencyProperty.Register("IsSyncing", typeof(bool), typeof(SyncViaServiceWindow));
        public bool IsSyncing
        {
            get { return (bool)GetValue(IsSyncingProperty); }
            set { SetValue(IsSyncingProperty, value); }
        }

        public static readonly DependencyProperty ShowSyncDetailsProperty =
            DependencyProperty.Register("ShowSyncDetails", typeof(bool), typeof(SyncViaServiceWindow));
        public bool ShowSyncDetails
        {
            get { return (bool)GetValue(ShowSyncDetailsProperty); }
            set { SetValue(ShowSyncDetailsProperty, value); }
        }

        /// <summary>
        /// ShowDoneIcon and ShowErrorIcon are only set through ShowResult, which keeps at most one
        /// of them true.
        /// </summary>
        public static readonly DependencyProperty ShowDoneIconProperty =
            DependencyProperty.Register("ShowDoneIcon", typeof(bool), typeof(SyncViaServiceWindow));
        public bool ShowDoneIcon
        {
            get { return (bool)GetValue(ShowDoneIconProperty); }
            set { SetValue(ShowDoneIconProperty, value); }
        }

        public static readonly DependencyProperty ShowErrorIconProperty =
            DependencyProperty.Register("ShowErrorIcon", typeof(bool), typeof(SyncViaServiceWindow));
        public bool ShowErrorIcon
        {
            get { return (bool)GetValue(ShowErrorIconProperty); }
            set { SetValue(ShowErrorIconProperty, value); }
        }

        public static readonly DependencyProperty ResultTextProperty =
           DependencyProperty.Register("ResultText", typeof(string), typeof(SyncViaServiceWindow));
        public string ResultText
        {
            get { return (string)GetValue(ResultTextProperty); }
            set { SetValue(ResultTextProperty, value); }
        }

        /// <summary>
        /// When null, GetTranslation returns a marked fallback instead of looking up text.
        /// </summary>
        public static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(SyncViaServiceWindow));
        public ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        /// <summary>
        /// Loaded from the SyncLargeAttachmentsViaService site-wide setting, default true, at each
        /// sync start and applied to the service manager's large-property default.
        /// </summary>
        public static readonly DependencyProperty IncludeLargePropertiesProperty =
            DependencyProperty.Register("IncludeLargeProperties", typeof(bool), typeof(SyncViaServiceWindow));
        public bool IncludeLargeProperties
        {
            get { return (bool)GetValue(IncludeLargePropertiesProperty); }
            set { SetValue(IncludeLargePropertiesProperty, value); }
        }

        /// <summary>
        /// Set only after a full download completes successfully.
        /// </summary>
        public bool RestartRequired { get; set; }

        public SyncViaServiceWindow(DSFrameworkManager frameworkManager)
        {
            // Assigned before InitializeComponent, so the property already holds the manager while
            // the XAML content is built.
            FrameworkManager = frameworkManager;

            InitializeComponent();

            // Default service address; callers can overwrite ServicePath before a sync starts.
            ServicePath = "(local):10300";
        }

        public void Initialise()
        {
            // Must run before Synchronise: the manager captured here is dereferenced in the first
            // steps of a sync, and its item types are copied to the service manager.
            localInformationManager = FrameworkManager.InformationManager;
        }


        protected string GetTranslation(int textID, string defaultText)
        {
            return GetTranslation(textID, defaultText, false);
        }

        /// <summary>
        /// Looks up translated text by ID, with a default. Without Translations the result is a
        /// marker such as !99622:Synchronisation in progress. Stripping removes every &amp; and _,
        /// so _Start becomes Start.
        /// </summary>
        protected string GetTranslation(int textID, string defaultText, bool stripAccessCharacters)
        {
            string strText = "";

            if (Translations != null)
            {
                strText = Translations[textID, defaultText].Text;

                if ((stripAccessCharacters) && (strText != null))
                {
                    strText = strText.Replace("&", "");
                    strText = strText.Replace("_", "");
                }
            }
            else
            {
                strText = "!" + textID + ":" + defaultText;
            }

            return strText;
        }


        private void btnStartSync_Click(object sender, RoutedEventArgs e)
        {
            Synchronise();
        }

        /// <summary>
        /// Runs the whole sync on the UI thread; the screen stays current because ShowResult,
        /// Output and UpdateProgress pump the dispatcher. Steps are chained through success, so
        /// once one fails the later steps of the chosen mode are skipped, while the final reporting
        /// still runs. The finally block always restores the local settings changed here and
        /// removes the service instance, and it clears the server lock whenever a service manager
        /// exists.
        /// </summary>
        private void Synchronise()
        {
            try
            {
                localAccessLogging = FrameworkManager.DataLayer.LogAccesses;
                FrameworkManager.DataLayer.LogAccesses = false;        // Disable access logging while we sync so that we don't end up logging a bunch of server stuff about ourselves that we can't really log locally!

                // Captured before it is overridden below, so the finally block can put it back.
                localInformationManagerLargePropertiesValue = this.localInformationManager.AllowLargePropertyPopulationByDefault;

                ShowResult(GetTranslation(99622, "Synchronisation in progress"), ResultIcon.None);
                IsSyncing = true;
                pbSync.Visibility = Visibility.Visible;

                Output("Start Synchronisation");

                // Looks up or creates the local SyncData item and caches it in SyncRootItem.
                EnsureSyncRootItemExists();

                // This early return still passes through the finally block, so the logging flag
                // and large-property default are restored.
                if (SyncRootItem == null)
                {
                    Output("Can't create/access local SyncRootItem", logLevel: 2);
                    Output("Synchronisation Completed");
                    return;
                }

                // Reset for sync process
                SyncOccurred = true;
                // Until the mode is known, progress uses section 0 of the current section count:
                // with 4 sections, step 2 of 4 is 50 of 400 units.
                currentProgresSection = 0;
                UpdateProgress(1, 4);
                // InitService and InitLocalValues both run regardless of each other. Their results
                // are combined with &=, so a failure in either skips DetermineSyncType and leaves
                // the mode None.
                bool success = InitService();
                UpdateProgress(2, 4);
                success &= InitLocalValues();
                UpdateProgress(3, 4);

                IEnumerable<SyncRequirement> requiredSyncChanges = null;

                // Both managers look items up by Guid directly for the rest of the sync; the
                // finally block turns this off again.
                serviceInformationManager.SearchForGuidsDirectly = true;
                localInformationManager.SearchForGuidsDirectly = true;
                zendaTecServiceDataLayer.Log("SYNC", null, "Synchronising between " + ServicePath + " and " + FrameworkManager.DBServer + ":" + FrameworkManager.DBName);

                // The service side follows the site setting for large attachments, while the local
                // side is forced to true until the finally block restores its value.
                this.IncludeLargeProperties = FrameworkManager.LoadSiteWideSetting<bool>("SyncLargeAttachmentsViaService", true);
                Output("SyncLargeAttachmentsViaService: " + this.IncludeLargeProperties.ToString());
                this.serviceInformationManager.AllowLargePropertyPopulationByDefault = this.IncludeLargeProperties;
                this.localInformationManager.AllowLargePropertyPopulationByDefault = true;

                SyncType syncMode = SyncType.None;

                if (success)
                {
                    // May show a confirmation box. Returns None if the user cancels or the two
                    // databases cannot be paired.
                    syncMode = DetermineSyncType();
                }

                UpdateProgress(4, 4);
                currentProgresSection = 1;

                // Full download: after confirmation it takes the server lock, deletes the local
                // site data, fetches the complete item list, downloads it and records sync state,
                // and success sets RestartRequired. A DownloadAll chosen by the out-of-date
                // branches of DetermineSyncType therefore asks the user twice.
                if (syncMode == SyncType.DownloadAll)
                {
                    numberOfProgressSections = 4;

                    if (success)
                    {
                        if (MessageBox.Show(GetTranslation(99640, "To proceed with first-time synchronisation, all local data has to be deleted."), GetTranslation(99641, "Delete local data"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                        {
                            // Check for locks (prevents multiple people trying to sync at once)
                            success = !CheckForLocks();

                            // success is false here when the lock was not obtained, because
                            // CheckForLocks returns true on failure; local data is deleted only
                            // once the lock is held.
                            if (success)
                            {
                                success = DeleteAllLocalData();
                            }
                        }
                        else
                        {
                            // Cancelling the delete prompt ends the full download as a failure,
                            // which then shows Synchronisation failed.
                            success = false;
                        }
                    }

                    if (success)
                    {
                        success = RequestFullDownload(out requiredSyncChanges);
                    }
                    // Section markers advance even when a step was skipped, so the bar position
                    // follows the stage rather than the outcome.
                    currentProgresSection = 2;

                    if (success)
                    {
                        Output("Downloading all server items");
                        success = DownloadServerChanges(requiredSyncChanges);
                    }
                    currentProgresSection = 3;

                    if (success)
                    {
                        success = UpdateSyncChanges(requiredSyncChanges);
                    }

                    if (success)
                    {
                        TidyUpServerSyncChanges();
                    }

                    if (success)
                    {
                        RestartRequired = true;

                        Output("Restart Required");
                    }
                }


                // Normal sync order: take the lock, send the local change list and receive
                // requirements, download server changes, download server settings, upload client
                // changes, record sync state, tidy the server, then upload the offline access log.
                // UpdateSyncChanges is given the same requirement list the server returned.
                if (syncMode == SyncType.Normal)
                {
                    numberOfProgressSections = 6;

                    if (success)
                    {
                        // Check for locks (prevents other people trying to sync while we're doing this)
                        success = !CheckForLocks();
                    }

                    if (success)
                    {
                        success = SendListOfLocalSyncChanges(out requiredSyncChanges);
                    }
                    currentProgresSection = 2;

                    if (success)
                    {
                        Output("Downloading server changes");
                        success = DownloadServerChanges(requiredSyncChanges);
                    }
                    currentProgresSection = 3;

                    if (success)
                    {
                        Output("Downloading server settings");
                        success = DownloadServerSettings();
                    }
                    currentProgresSection = 4;

                    if (success)
                    {
                        success = UploadClientChanges(requiredSyncChanges);
                    }

                    if (success)
                    {
                        success = UpdateSyncChanges(requiredSyncChanges);
                    }

                    if (success)
                    {
                        TidyUpServerSyncChanges();
                    }
                    currentProgresSection = 5;

                    // The access log upload does not affect success; its own failure is only
                    // written to the output.
                    if (success)
                    {
                        UploadAccessLog();
                    }

                }

                // None covers both a refusal by DetermineSyncType and a failed initialisation.
                // Only non-None modes show Synchronisation failed, so in this case the message
                // shown is whatever an earlier step set.
                if (syncMode == SyncType.None)
                {
                    success = false;
                }

                if (!success)
                {
                    Output("Sync failed -- Last Error from Service: " + zendaTecServiceDataLayer.LastError, 2);
                }

                // Collapses the bar to a single section, so 100 of 100 reads as full and 0 of 100
                // as empty.
                currentProgresSection = 0;
                numberOfProgressSections = 1;
                if (success)
                {
                    ShowResult(GetTranslation(99624, "Synchronisation completed successfully"), ResultIcon.Done);
                    UpdateProgress(100, 100);
                }
                else
                {
                    if (syncMode != SyncType.None)
                    {
                        ShowResult(GetTranslation(99623, "Synchronisation failed"), ResultIcon.Error);
                    }
                    UpdateProgress(0, 100);
                }

                Output("Synchronisation Completed");
            }
            finally
            {
                // Restore preferences in local information manager
                this.localInformationManager.AllowLargePropertyPopulationByDefault = localInformationManagerLargePropertiesValue;

                // Reset "service" instance from within the InformationManager
                InformationManager.SetActiveInstanceKey("");
                // The literal equals SERVICE_SYNC_CONNECTION_KEY; the active key is set to the
                // local empty key before the service instance is removed.
                InformationManager.RemoveInstanceWithKey("ServiceSyncConnection");

                // A broken connection replaces any earlier success message with the failure
                // result.
                if ((zendaTecServiceDataLayer != null) && (zendaTecServiceDataLayer.ConnectionBroken))
                {
                    Output("Service connection problem: " + zendaTecServiceDataLayer.LastError, 2);
                    ShowResult(GetTranslation(99623, "Synchronisation failed"), ResultIcon.Error);
                }

                // The lock is released whenever a service manager exists, whichever step ended the
                // run.
                if (serviceInformationManager != null)
                {
                    ClearLocks();

                    serviceInformationManager.SearchForGuidsDirectly = false;
                }

                if (localInformationManager != null)
                {
                    localInformationManager.SearchForGuidsDirectly = false;
                }

                // Puts back the logging flag that was switched off at the start, or the server's
                // flag if DownloadServerSettings adopted it.
                UpdateLocalAccessLoggingSetting();

                IsSyncing = false;
            }
        }

        /// <summary>
        /// Writes the config only when the server's logging flag was adopted; otherwise the data
        /// layer just gets back its pre-sync value.
        /// </summary>
        private void UpdateLocalAccessLoggingSetting()
        {
            FrameworkManager.DataLayer.LogAccesses = localAccessLogging;

            if (localAccessLoggingChanged)
            {
                FrameworkManager.DataLayer.SaveConfig();

                Output("Setting 'access logging' locally to: " + FrameworkManager.DataLayer.LogAccesses);
            }

        }

        /// <summary>
        /// Sends the local offline access log to the service, one Log call per row tagged O, and
        /// only when the service itself logs accesses. Column values are copied only when they hold
        /// the expected type, so DBNull leaves the loggable item's defaults. The local log is
        /// cleared up to the current time only if every row's Log call returned true.
        /// </summary>
        private void UploadAccessLog()
        {
            if (zendaTecServiceDataLayer.LogAccesses)
            {
                DataTable accessLogData = FrameworkManager.DataLayer.GetLogData(0);

                if (accessLogData != null)
                {
                    Output("Uploading access log - " + accessLogData.Rows.Count + " entries.");
                    bool success = true;
                    int item = 0;
                    int max = accessLogData.Rows.Count;

                    foreach (DataRow dr in accessLogData.Rows)
                    {
                        // Progress is row index over row count; row 3 of 12 fills a quarter of the
                        // current section.
                        UpdateProgress(item++, max);

                        SyncLoggableItem loggableItem = new SyncLoggableItem();
                        if (dr["ItemGUID"] is Guid)
                        {
                            loggableItem.Guid = (Guid)dr["ItemGUID"];
                        }

                        if (dr["Added"] is Boolean)
                        {
                            loggableItem.IsAdded = (Boolean)dr["Added"];
                        }

                        if (dr["Modified"] is Boolean)
                        {
                            loggableItem.IsChanged = (Boolean)dr["Modified"];
                        }

                        if (dr["Deleted"] is Boolean)
                        {
                            loggableItem.IsDeleted = (Boolean)dr["Deleted"];
                        }

                        if (dr["LocallyDirty"] is Boolean)
                        {
                            loggableItem.IsLocallyDirty = (Boolean)dr["LocallyDirty"];
                        }

                        if (dr["ItemTypeGUID"] is Guid)
                        {
                            loggableItem.ItemTypeGuid = (Guid)dr["ItemTypeGUID"];
                        }

                        success &= zendaTecServiceDataLayer.Log("O", loggableItem, "Offline Access: " + dr["AccessType"] + " / " + dr["AccessDate"] + " / " + dr["UserName"] + " / " + dr["Reason"]);
                    }

                    if (success)
                    {
                        int numDeleted = FrameworkManager.DataLayer.ClearLogData(DateTime.Now);
                        Output("Clearing local access log - " + numDeleted + " entries deleted.");
                    }
                    else
                    {
                        Output("Uploading access log failed.");
                    }
                }
            }
        }

        /// <summary>
        /// Takes the server's Synchronising lock, retrying up to six times ten seconds apart, so
        /// the UI thread can block for about a minute. Returns true when the lock was NOT obtained,
        /// the opposite of success, after telling the user in a message box.
        /// </summary>
        private bool CheckForLocks()
        {
            bool lockFailed = false;
            int attempts = 0;
            int maxAttempts = 6;

            lockFailed = !serviceInformationManager.CheckAndSetLock("Synchronising");

            while ((lockFailed) && (attempts < maxAttempts))
            {
                Output("Another user is currently synchronising.  Waiting for 10 seconds before trying again... - attempt " + (attempts + 1) + " of " + maxAttempts);
                ShowResult("Another user is currently synchronising.  Trying again... - attempt " + (attempts + 1) + " of " + maxAttempts, ResultIcon.None);
                ShowResult(GetTranslation(99646, "Another user is currently synchronising.  Trying again... - attempt %attempt% of %max%").Replace("%attempt%", (attempts + 1).ToString()).Replace("%max%", maxAttempts.ToString()), ResultIcon.None);

                Thread.Sleep(TimeSpan.FromSeconds(10));

                attempts++;
                lockFailed = !serviceInformationManager.CheckAndSetLock("Synchronising");
            }

            if (lockFailed)
            {
                Output("Could not synchronise, another user is currently synchronising.");

                MessageBox.Show(GetTranslation(99642, "Could not synchronise.  Another user is currently synchronising.  Please try again shortly."), GetTranslation(99623, "Synchronisation error"), MessageBoxButton.OK, MessageBoxImage.Stop);
            }

            return lockFailed;
        }

        /// <summary>
        /// Releases the lock taken by CheckForLocks; Synchronise does not use the result.
        /// </summary>
        private bool ClearLocks()
        {
            return serviceInformationManager.ClearLock("Synchronising");
        }

        /// <summary>
        /// Asks the service to delete sync change items it reports as no longer needed, and logs
        /// the count when it is positive.
        /// </summary>
        private void TidyUpServerSyncChanges()
        {
            int itemsDeleted = zendaTecServiceDataLayer.TidyUpServerSyncChanges();

            if (itemsDeleted > 0)
            {
                Output("Server has tidied up by removing " + itemsDeleted + " sync change items that are out-of-date or no longer needed (because all clients have synchronised up to that level)");
            }
        }

        /// <summary>
        /// Reads this client's Guid from the local ApplicationState item. An empty Guid fails the
        /// sync. A missing ApplicationState item leaves the field as it was, Guid.Empty on first
        /// use, and still returns true.
        /// </summary>
        private bool InitLocalValues()
        {
            bool success = true;
            IInformationItem appStateItem = localInformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);

            if (appStateItem != null)
            {
                localClientDBGuid = appStateItem.GetValueAsGuid("ClientDatabaseGuid", Guid.Empty);
                Output("Local Client DB GUID: " + localClientDBGuid);

                if (localClientDBGuid == Guid.Empty)
                {
                    Output("Local DB does not have a GUID -- can't synchronise without one.", logLevel: 2);
                    ShowResult(GetTranslation(99643, "Local database not configured for synchronisation"), ResultIcon.Error);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Deletes the local site root from its parent and saves that parent; when the site root
        /// has no parent it deletes nothing and returns false. InitService leaves the service key
        /// active, so the local empty key is set first.
        /// </summary>
        private bool DeleteAllLocalData()
        {
            bool success = false;

            InformationManager.SetActiveInstanceKey("");

            Output("Deleting all local data");

            IInformationItem rootItem = localInformationManager.SiteRootItem.Parent;

            if (rootItem != null)
            {
                rootItem.DeleteItem(localInformationManager.SiteRootItem.Guid, false);

                FrameworkManager.SaveData(rootItem, true);

                Output("Deleted all local data");

                success = true;
            }

            return success;
        }

        /// <summary>
        /// Compares pairing data in the two SyncData items. The server's LocalGuid is read as
        /// localGuid and the local ServiceGuid as serviceGuid; UpdateSyncChanges copies the first
        /// into the second, so after a successful sync they match. When they match, this client's
        /// SyncSeq on each side decides: local 12 against server 12 or 10 gives Normal, and local 8
        /// against server 12 gives DownloadAll. If both records are missing, the comparison is 0
        /// against 0, which gives Normal.
        /// </summary>
        private SyncType DetermineSyncType()
        {
            SyncType syncMode = SyncType.None;

            int localClientSequenceNumber = 0;
            int serverClientSequenceNumber = 0;

            if (serviceInformationManager.SiteRootItem == null)
            {
                Output("Service site root item is null");
                ShowResult(GetTranslation(99647, "Error getting server site information"), ResultIcon.Error);
                return SyncType.None;
            }

            if (localInformationManager.SiteRootItem == null)
            {
                Output("Local site root item is null");
                ShowResult(GetTranslation(99648, "Error getting local site information"), ResultIcon.Error);
                return SyncType.None;
            }

            IInformationItem serviceSyncMetadata = serviceInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);
            // The local SyncData item was looked up or added by EnsureSyncRootItemExists at the
            // start of Synchronise.
            IInformationItem localSyncMetadata = localInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);

            if (serviceSyncMetadata == null)
            {
                Output("SyncMode: None (server syncing not initialised)");
                return SyncType.None;
            }

            Guid localGuid = serviceSyncMetadata.GetValueAsGuid("LocalGuid", Guid.Empty);
            Guid serviceGuid = localSyncMetadata.GetValueAsGuid("ServiceGuid", Guid.Empty);
            this.serverSyncSequenceNumber = serviceSyncMetadata.GetValueAsInt("SequenceNumber", 0);
            Output("Latest server sequence number: " + serverSyncSequenceNumber);

            IInformationItem serverClientData = serviceSyncMetadata.GetItem(localClientDBGuid.ToString(), "SyncClient", false);
            IInformationItem localClientData = localSyncMetadata.GetItem(localClientDBGuid.ToString(), "SyncClient", false);

            if (localClientData != null)
            {
                localClientSequenceNumber = localClientData.GetValueAsInt("SyncSeq", 0);
            }
            if (serverClientData != null)
            {
                serverClientSequenceNumber = serverClientData.GetValueAsInt("SyncSeq", 0);
            }

            // Neither side is paired, so there is nothing to do and the mode stays None.
            if ((serviceGuid == Guid.Empty) && (localGuid == Guid.Empty))
            {
                Output("SyncMode: None (server syncing not initialised)");
            }
            else if (localGuid == serviceGuid)
            {
                // The two sides are paired, but the server lacks this client's SyncClient record
                // while the local side has one; the user must confirm a full download.
                if ((localClientData != null) && (serverClientData == null))
                {
                    syncMode = SyncType.DownloadAll;
                    Output("SyncMode: DownloadAll (server and client have already synchronised at least once, but client is too far out of date to synchronise - Local client seq. number:" + localClientSequenceNumber);

                    if (MessageBox.Show(GetTranslation(99644, "It looks like your local database is out-of-date.  A full download from the server is required"), GetTranslation(99645, "Full Download Required"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                    {
                        syncMode = SyncType.None;
                        ShowResult("Cancelled.", ResultIcon.Error);
                    }
                }
                else if (localClientSequenceNumber >= serverClientSequenceNumber)
                {
                    syncMode = SyncType.Normal;
                    Output("SyncMode: Normal (server and client have already synchronised at least once.) - Server's seq. number for client: " + serverClientSequenceNumber + " - Local client seq. number:" + localClientSequenceNumber);
                }
                else
                {
                    syncMode = SyncType.DownloadAll;
                    Output("SyncMode: DownloadAll (server and client have already synchronised at least once, but client has lower seq. number than server - suggests that client has been restored from a backup so we should do a full download.) - Server's seq. number for client: " + serverClientSequenceNumber + " - Local client seq. number:" + localClientSequenceNumber);

                    if (MessageBox.Show(GetTranslation(99644, "It looks like your local database is out-of-date.  A full download from the server is required"), GetTranslation(99645, "Full Download Required"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                    {
                        syncMode = SyncType.None;
                        ShowResult(GetTranslation(99649, "Cancelled."), ResultIcon.Error);
                    }
                }
            }
            else if ((localGuid != Guid.Empty) && (serviceGuid == Guid.Empty))
            {
                // The server is paired but this database has never stored a ServiceGuid: a
                // first-time full download, with the delete confirmation asked later in
                // Synchronise.
                syncMode = SyncType.DownloadAll;
                Output("SyncMode: DownloadAll (server and client have never synchronised, but client can synchronise because it's never sync'd with another)");
            }
            else if (serviceGuid != localGuid)
            {
                // Reached when the Guids differ, including the case of a local ServiceGuid set
                // while the server's LocalGuid is empty.
                syncMode = SyncType.None;
                Output("SyncMode: None (client has already synchronised with a different server database)");

                ShowResult(GetTranslation(99650, "Cannot synchronise: this database has already been synchronised with a different server database."), ResultIcon.Error);
            }
            return syncMode;
        }

        /// <summary>
        /// Records the completed exchange. For each requirement with a sync change Guid, it makes
        /// sure the server's SyncData holds a SyncChangeItem with that Guid and notes deleted items
        /// under it, then saves. It pairs the databases by copying the server's LocalGuid into the
        /// local ServiceGuid and writes the server's current SequenceNumber as this client's
        /// SyncSeq on both sides. It saves again, then removes the local SyncChangeItems that have
        /// now been reported.
        /// </summary>
        private bool UpdateSyncChanges(IEnumerable<SyncRequirement> requiredSyncChanges)
        {
            bool success = true;

            Output("Updating Synchronisation Data on server");
            EnsureSyncRootItemExists();

            IInformationItem serviceSyncMetadata = serviceInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);
            IInformationItem localSyncMetadata = localInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);

            int itemCount = 0;
            // Count plus five leaves room for the four progress steps after the loop.
            int maxItems = requiredSyncChanges.Count() + 5;

            foreach (SyncRequirement requiredSyncChange in requiredSyncChanges)
            {
                UpdateProgress(itemCount++, maxItems);

                if (requiredSyncChange.SyncChangeGuid != Guid.Empty)
                {
                    // The service key must be active while the service manager fetches or creates
                    // the change item.
                    InformationManager.SetActiveInstanceKey(SERVICE_SYNC_CONNECTION_KEY);

                    IInformationItem localSyncChangeItem = serviceInformationManager.GetItem(requiredSyncChange.SyncChangeGuid, true, searchForGUIDsDirectly: true);

                    if (localSyncChangeItem == null)
                    {
                        Output("\tAdding SyncGUID " + requiredSyncChange.SyncChangeGuid + " on server.");

                        IInformationItem item = serviceInformationManager.CreateNewItem(requiredSyncChange.SyncChangeGuid, requiredSyncChange.SyncChangeGuid.ToString(), IT_SYNC_CHANGE_ITEM);

                        serviceInformationManager.AddItem(serviceSyncMetadata, item);

                        localSyncChangeItem = item;

                    }

                    UpdateDeletedItemSyncDetailOnServer(requiredSyncChange, localSyncChangeItem);
                }
            }

            // The first save pushes the new change items and deleted-item details before the
            // sequence number is read back.
            this.zendaTecServiceDataLayer.SaveData(serviceSyncMetadata, serviceInformationManager.RootItem.Guid, false);
            Output("\tSaved first batch of changes on server");
            UpdateProgress(itemCount++, maxItems);

            // This pairing is what DetermineSyncType compares next time: the server's LocalGuid
            // becomes the local ServiceGuid.
            localSyncMetadata.SetValue("ServiceGuid", serviceSyncMetadata.GetValueAsGuid("LocalGuid", Guid.Empty));

            // Marked unpopulated before SequenceNumber is read again below.
            serviceSyncMetadata.PropertiesPopulated = false;

            this.serverSyncSequenceNumber = serviceSyncMetadata.GetValueAsInt("SequenceNumber", 0);
            Output("Updating latest sync sequence number for client '" + localClientDBGuid + "' - " + serverSyncSequenceNumber);

            IInformationItem serverClientSequenceInfo = serviceSyncMetadata.GetItem(localClientDBGuid.ToString(), "SyncClient", false);
            IInformationItem localClientSequenceInfo = localSyncMetadata.GetItem(localClientDBGuid.ToString(), "SyncClient", false);
            // SyncClient records are named by the client Guid and created on whichever side lacks
            // one; both then hold the same SyncSeq.
            if (serverClientSequenceInfo == null)
            {
                serverClientSequenceInfo = serviceInformationManager.AddItem(serviceSyncMetadata, localClientDBGuid.ToString(), "SyncClient");
            }
            serverClientSequenceInfo.SetValue("SyncSeq", this.serverSyncSequenceNumber);

            if (localClientSequenceInfo == null)
            {
                localClientSequenceInfo = localInformationManager.AddItem(localSyncMetadata, localClientDBGuid.ToString(), "SyncClient");
            }
            localClientSequenceInfo.SetValue("SyncSeq", this.serverSyncSequenceNumber);

            Output("Saving synchronisation metadata changes");
            this.zendaTecServiceDataLayer.SaveData(serviceSyncMetadata, serviceInformationManager.RootItem.Guid, false);
            Output("\tSaved all data on server");
            UpdateProgress(itemCount++, maxItems);

            Output("Clearing Synchronisation Data on client");

            // Local change records are removed only after the server save, so an exception earlier
            // leaves them in place for the next sync.
            foreach (IInformationItem item in localSyncMetadata.FindMatchingItems(null, IT_SYNC_CHANGE_ITEM, false))
            {
                localSyncMetadata.DeleteItem(item.Guid, false);
            }
            FrameworkManager.SaveData(localSyncMetadata, true);
            Output("\tSaved on client");
            UpdateProgress(itemCount++, maxItems);

            // A downloaded site root can carry a different ID; NewSiteName records it, and for SQL
            // CE the SqlServerCeSite user setting in DSFrameworkManager.config is rewritten.
            if (localInformationManager.SiteRootItem.ID != FrameworkManager.SiteName)
            {
                NewSiteName = localInformationManager.SiteRootItem.ID;

                if (FrameworkManager.ConnectToSQLCE)
                {
                    ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");

                    settings.SetUserSetting("SqlServerCeSite", localInformationManager.SiteRootItem.ID);
                    settings.WriteSettings();
                }

                Output("Site name changed from '" + FrameworkManager.SiteName + "' to '" + localInformationManager.SiteRootItem.ID + "'");
            }
            UpdateProgress(itemCount++, maxItems);

            return success;
        }

        /// <summary>
        /// Adds the requirement's ItemGuid to the change item's DeletedItems detail, creating that
        /// detail if absent. Properties there are named by integers, and a Guid already present is
        /// not added again. Names 0, 1 and 4 give a new name of 5, and an empty detail gives 0. A
        /// name that does not parse counts as 0, because TryParse sets its output to 0 on failure.
        /// </summary>
        private void UpdateDeletedItemSyncDetailOnServer(SyncRequirement requiredSyncChange, IInformationItem serviceSyncChangeItem)
        {
            if (requiredSyncChange.ItemIsDeleted)
            {
                IInformationItem deletedItems = serviceSyncChangeItem.GetItem("DeletedItems", IT_SYNC_CHANGE_DETAIL, false);

                if (deletedItems == null)
                {
                    deletedItems = serviceInformationManager.AddItem(serviceSyncChangeItem, "DeletedItems", IT_SYNC_CHANGE_DETAIL);
                }

                bool existsPreviously = false;
                int highestPropertyNameInt = -1;

                foreach (IItemProperty property in deletedItems.Properties.Values)
                {
                    if ((property.Value is Guid) && ((Guid)property.Value == requiredSyncChange.ItemGuid))
                    {
                        existsPreviously = true;
                    }

                    int propertyNameInt = -1;
                    int.TryParse(property.Name, out propertyNameInt);
                    if (propertyNameInt > highestPropertyNameInt)
                        highestPropertyNameInt = propertyNameInt;
                }

                if (!existsPreviously)
                {
                    int newPropertyNameInt = highestPropertyNameInt + 1;

                    deletedItems.SetValue(newPropertyNameInt.ToString(), requiredSyncChange.ItemGuid);

                    Output("\t\tRecording related deleted item: " + requiredSyncChange.ItemGuid);
                }
            }
        }

        protected string NewSiteName { get; set; }

        /// <summary>
        /// Adopts the server's access-logging flag, applied in the finally block of Synchronise. It
        /// also downloads every top-level site localisation settings item except the three
        /// preference containers, each marked ServerHasLatestVersion so that DownloadServerChanges
        /// treats it as a download.
        /// </summary>
        private bool DownloadServerSettings()
        {
            bool success = true;

            if (((FrameworkManager.DataLayer.LogAccesses != this.zendaTecServiceDataLayer.LogAccesses)))
            {
                localAccessLogging = this.zendaTecServiceDataLayer.LogAccesses;
                localAccessLoggingChanged = true;
            }

            IInformationItem sitelocalisationSettingsItem;

            sitelocalisationSettingsItem = serviceInformationManager.SiteRootItem.GetItem(IT_SITE_LOCALISATION_SETTINGS, "SiteLocalisationSettings", false);

            List<SyncRequirement> downloadSyncRequirements = new List<SyncRequirement>();

            if (sitelocalisationSettingsItem != null)
            {
                // Cycle through each top-level settings item but not the preferences items

                sitelocalisationSettingsItem.EnsurePropertiesArePopulated();

                foreach (IInformationItem item in sitelocalisationSettingsItem)
                {
                    string id = item.ID;

                    if (!((id == "UserPreferences") || (id == "MachinePreferences") || (id == "MachineUserPreferences")))
                    {
                        SyncRequirement syncRequirement = new SyncRequirement();

                        syncRequirement.ItemGuid = item.Guid;
                        syncRequirement.ServerHasLatestVersion = true;

                        downloadSyncRequirements.Add(syncRequirement);
                    }
                }

            }

            if (downloadSyncRequirements.Count > 0)
            {
                success = DownloadServerChanges(downloadSyncRequirements);
            }

            return success;
        }

        /// <summary>
        /// Downloads each requirement marked ServerHasLatestVersion. Items whose local parent does
        /// not exist yet are collected and retried recursively, so a child listed before its parent
        /// still lands once the parent is in. Retrying stops when a pass makes no progress: 3
        /// pending out of 3 tried are logged and skipped rather than treated as failure. Progress
        /// reporting is suppressed during retries.
        /// </summary>
        private bool DownloadServerChanges(IEnumerable<SyncRequirement> requiredSyncChanges, bool suppressProgress = false)
        {
            bool success = false;

            // Where is lazy, so each Count() and the foreach re-run the filter over
            // requiredSyncChanges.
            IEnumerable<SyncRequirement> downloadSyncChanges = requiredSyncChanges.Where(x => x.ServerHasLatestVersion);

            IList<SyncRequirement> pendingSyncDownloads = new List<SyncRequirement>();

            int progress = 0;
            int max = downloadSyncChanges.Count();
            DateTime startTime = DateTime.Now;

            foreach (SyncRequirement syncRequirement in downloadSyncChanges)
            {
                if (!suppressProgress)
                {
                    // Every tenth item, estimates the time left by scaling elapsed time to the
                    // whole: 20 of 100 done in 60 s projects 300 s in total, so 240 s remain.
                    if ((progress > 0) && ((progress % 10) == 0))
                    {
                        TimeSpan elapsed = DateTime.Now - startTime;
                        TimeSpan remaining = new TimeSpan((long)((elapsed.Ticks) * (max / (double)progress))) - elapsed;
                        // Estimates over a day switch to a format that includes a days field.
                        if (remaining.TotalDays > 1)
                        {
                            Output("\t Downloaded " + progress + " of " + max + " - Estimated downloads time remaining: " + remaining.TotalDays + " DAYS! (so far:" + elapsed.ToString("g") + ")");
                            ShowResult(GetTranslation(99622, "Synchronisation in progress") + " - Downloading - Estimated time remaining for downloads: " + remaining.ToString("d\\.hh\\:mm\\:ss"), ResultIcon.None);
                        }
                        else
                        {
                            Output("\t Downloaded " + progress + " of " + max + " - Estimated downloads time remaining: " + remaining.ToString("hh\\:mm\\:ss") + " (so far:" + elapsed.ToString("d\\.hh\\:mm\\:ss") + ")");
                            ShowResult(GetTranslation(99622, "Synchronisation in progress") + " - Downloading - Estimated time remaining for downloads: " + remaining.ToString("hh\\:mm\\:ss"), ResultIcon.None);
                        }
                    }

                    UpdateProgress(progress++, max);
                }

                DownloadServerChange(syncRequirement, pendingSyncDownloads);
            }
            if (pendingSyncDownloads.Count > 0)
            {
                if (pendingSyncDownloads.Count != downloadSyncChanges.Count())
                {
                    Output("Trying to add " + pendingSyncDownloads.Count + " from pending list.");

                    success = DownloadServerChanges(pendingSyncDownloads, suppressProgress: true);
                }
                else
                {
                    Output(pendingSyncDownloads.Count + " items in pending list cannot be added.  Local parent items can't be found.");
                    success = true;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Applies one server item to the local database. A deletion removes the local item through
        /// its parent and saves the parent. Otherwise the server item and its non-synchronisable
        /// sub-items are fully populated and cloned under the service key. The clone is then either
        /// added under the local item that has the server parent's Guid, or copied into the
        /// existing local item. Results are saved, then dropped from both managers' memory.
        /// </summary>
        private void DownloadServerChange(SyncRequirement syncRequirement, IList<SyncRequirement> pendingSyncDownloads)
        {
            IInformationItem serviceItem = serviceInformationManager.GetItem(syncRequirement.ItemGuid, false, searchForGUIDsDirectly: true);
            IInformationItem localItem = localInformationManager.GetItem(syncRequirement.ItemGuid, false, searchForGUIDsDirectly: true);

            if (syncRequirement.ItemIsDeleted)
            {
                Output("\t -- deleting -> " + localItem);
                if (localItem != null)
                {
                    IInformationItem localParent = localItem.Parent;

                    if (localParent != null)
                    {
                        localParent.DeleteItem(localItem.Guid, false);

                        FrameworkManager.SaveData(localParent, true);
                    }
                }
            }
            else
            {
                Output("\t" + serviceItem + " -- replacing -> " + localItem);

                if (serviceItem != null)
                {
                    InformationManager.SetActiveInstanceKey(SERVICE_SYNC_CONNECTION_KEY);

                    serviceItem.EnsurePropertiesArePopulated();
                    this.EnsurePropertiesPopulatedForSubItems(serviceItem, this.serviceInformationManager);

                    IInformationItem downloadedItem = (IInformationItem)serviceItem.Clone(true, false, false);

                    // With the clone taken, switch back to the local key before touching local
                    // items.
                    InformationManager.SetActiveInstanceKey("");

                    if (localItem == null) //null local item
                    {
                        if (serviceItem.Parent != null)
                        {
                            IInformationItem localParentItem = this.localInformationManager.GetItem(serviceItem.Parent.Guid);

                            if (localParentItem != null)
                            {
                                localInformationManager.AddItem(localParentItem, downloadedItem);

                                // The site root is saved as itself and replaces the manager's
                                // SiteRootItem instead of being dropped from memory, because later
                                // steps read SiteRootItem.
                                if (serviceItem == serviceInformationManager.SiteRootItem)
                                {
                                    FrameworkManager.SaveData(downloadedItem, true);

                                    // Set new instance of SiteRootItem in InformationManager
                                    localInformationManager.SiteRootItem = downloadedItem;
                                }
                                else
                                {
                                    FrameworkManager.SaveData(localParentItem, true);

                                    RemoveItemFromMemory("", localInformationManager, downloadedItem);
                                    RemoveItemFromMemory(SERVICE_SYNC_CONNECTION_KEY, serviceInformationManager, serviceItem);
                                }
                            }
                            else
                            {
                                // There is no local parent yet, so DownloadServerChanges retries
                                // this item after the rest of the pass.
                                pendingSyncDownloads.Add(syncRequirement);
                                Output("\t\tCan't add item - no local parent available.  Adding to pending list - " + downloadedItem);
                            }
                        }
                    }
                    else // non-null local item
                    {
                        if (localItem.Parent != null)
                        {
                            CopyToItem(downloadedItem, localItem, serviceInformationManager, localInformationManager);

                            FrameworkManager.SaveData(localItem, true);

                            RemoveItemFromMemory("", localInformationManager, localItem);
                            RemoveItemFromMemory(SERVICE_SYNC_CONNECTION_KEY, serviceInformationManager, serviceItem);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches an item from its in-memory parent under the given instance key and marks the
        /// parent's children as unpopulated, so they reload on next access. The caller's active key
        /// is restored afterwards.
        /// </summary>
        /// <summary>
        /// Brings an item up to its copy from the other side: the property values, then each
        /// sub-item, copied into where the target holds it and added where it does not.
        /// </summary>
        private void CopyToItem(IInformationItem source, IInformationItem target, IInformationManager sourceManager, IInformationManager targetManager)
        {
            // Source property values overwrite or add to the target's, and properties only the
            // target has are kept. Sub-items are matched by Guid at each level, and unmatched ones
            // are added to the target through the target's manager. ToList snapshots the source's
            // sub-items before any AddItem runs.
            foreach (IItemProperty property in source.Properties.Values)
                target.SetValue(property.Name, property.Value);
            foreach (IInformationItem subItem in source.SubItems.Values.ToList())
            {
                IInformationItem targetSubItem = target.GetItem(subItem.Guid, false);
                if (targetSubItem != null)
                    CopyToItem(subItem, targetSubItem, sourceManager, targetManager);
                else
                    targetManager.AddItem(target, subItem);
            }
        }

        /// <summary>
        /// Runs under the given instance key and puts the caller's key back afterwards. Items
        /// flagged NeverExpire stay in memory. RemoveItem only detaches the in-memory object, and
        /// the callers save before calling it. The parent's SubItemsPopulated flag is cleared, so
        /// its children count as not yet loaded.
        /// </summary>
        private void RemoveItemFromMemory(string informationManagerInstanceKey, IInformationManager informationManager, IInformationItem itemToRemove)
        {
            string savedKey = InformationManager.GetActiveInstanceKey();
            InformationManager.SetActiveInstanceKey(informationManagerInstanceKey);

            if ((itemToRemove != null) && (!itemToRemove.NeverExpire))
            {
                IInformationItem localParent = itemToRemove.Parent;

                if (localParent != null)
                {
                    localParent.RemoveItem(itemToRemove);
                    localParent.SubItemsPopulated = false;

                }
            }

            InformationManager.SetActiveInstanceKey(savedKey);
        }

        /// <summary>
        /// Mirror of the download path for requirements marked ClientHasLatestVersion. A deletion
        /// removes the server item and saves its parent. Otherwise the local item is populated and
        /// cloned under the local key, then added under the server item with the local parent's
        /// Guid or copied into the existing server item, and saved through the service client.
        /// Missing server parents are retried the same way as downloads.
        /// </summary>
        private bool UploadClientChanges(IEnumerable<SyncRequirement> requiredSyncChanges, bool suppressProgress = false)
        {
            bool success = true;

            Output("Uploading client changes");

            IEnumerable<SyncRequirement> uploadSyncChanges = requiredSyncChanges.Where(x => x.ClientHasLatestVersion);

            IList<SyncRequirement> pendingSyncUploads = new List<SyncRequirement>();

            int progress = 0;
            int max = uploadSyncChanges.Count();
            DateTime startTime = DateTime.Now;

            foreach (SyncRequirement syncRequirement in uploadSyncChanges)
            {
                // Looked up before the key switch below; both managers search by Guid directly
                // during a sync.
                IInformationItem serviceItem = serviceInformationManager.GetItem(syncRequirement.ItemGuid);
                IInformationItem localItem = localInformationManager.GetItem(syncRequirement.ItemGuid);

                if (!suppressProgress)
                {
                    if ((progress > 0) && ((progress % 10) == 0))
                    {
                        TimeSpan elapsed = DateTime.Now - startTime;
                        TimeSpan remaining = new TimeSpan((long)((elapsed.Ticks) * (max / (double)progress))) - elapsed;
                        string strSyncText = GetTranslation(99622, "Synchronisation in progress");
                        if (remaining.TotalDays > 1)
                        {

                            Output("\t Uploaded " + progress + " of " + max + " - Estimated uploads time remaining: " + remaining.TotalDays + " DAYS! (so far:" + elapsed.ToString("g") + ")");
                            ShowResult(strSyncText + " - Uploading - Estimated time remaining for uploads: " + remaining.ToString("d\\.hh\\:mm\\:ss"), ResultIcon.None);
                        }
                        else
                        {
                            Output("\t Uploaded " + progress + " of " + max + " - Estimated uploads time remaining: " + remaining.ToString("hh\\:mm\\:ss") + " (so far:" + elapsed.ToString("d\\.hh\\:mm\\:ss") + ")");
                            ShowResult(strSyncText + " - Uploading - Estimated time remaining for uploads: " + remaining.ToString("hh\\:mm\\:ss"), ResultIcon.None);
                        }
                    }

                    UpdateProgress(progress++, max);
                }

                if (syncRequirement.ItemIsDeleted)
                {
                    Output("\t -- deleting -> " + serviceItem);
                    if (serviceItem != null)
                    {
                        IInformationItem serviceParent = serviceItem.Parent;

                        if (serviceParent != null)
                        {
                            serviceParent.DeleteItem(serviceItem.Guid, false);

                            this.zendaTecServiceDataLayer.SaveData(serviceParent, serviceInformationManager.RootItem.Guid, false);
                        }
                    }
                }
                else
                {
                    Output("\t" + localItem + " -- replacing -> " + serviceItem);

                    if (localItem != null)
                    {
                        // The local key is active while the local item is populated and cloned,
                        // and the service key for everything done on the server side.
                        InformationManager.SetActiveInstanceKey("");


                        localItem.EnsurePropertiesArePopulated();
                        this.EnsurePropertiesPopulatedForSubItems(localItem, this.localInformationManager);

                        IInformationItem uploadedItem = (IInformationItem)localItem.Clone(true, false, false);

                        InformationManager.SetActiveInstanceKey(SERVICE_SYNC_CONNECTION_KEY);

                        if (serviceItem == null) // null server item
                        {
                            if (localItem.Parent != null)
                            {
                                IInformationItem serviceParentItem = serviceInformationManager.GetItem(localItem.Parent.Guid);

                                if (serviceParentItem != null)
                                {
                                    serviceInformationManager.AddItem(serviceParentItem, uploadedItem);

                                    this.zendaTecServiceDataLayer.SaveData(serviceParentItem, serviceInformationManager.RootItem.Guid, false);
                                }
                                else
                                {
                                    pendingSyncUploads.Add(syncRequirement);
                                    Output("\t\tCan't add item - no service parent available.  Adding to pending list - " + uploadedItem);
                                }
                            }
                        }
                        else // wasn't a null service item
                        {
                            if (serviceItem.Parent != null)
                            {
                                CopyToItem(uploadedItem, serviceItem, localInformationManager, serviceInformationManager);

                                this.zendaTecServiceDataLayer.SaveData(serviceItem, serviceInformationManager.RootItem.Guid, false);
                            }
                        }
                    }
                }
            }

            if (pendingSyncUploads.Count > 0)
            {
                if (pendingSyncUploads.Count != uploadSyncChanges.Count())
                {
                    Output("Trying to add " + pendingSyncUploads.Count + " from pending list.");

                    success = UploadClientChanges(pendingSyncUploads, suppressProgress: true);
                }
                else
                {
                    Output(pendingSyncUploads.Count + " items in pending list cannot be added.  Server parent items can't be found.");
                    success = true;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Asks the service for every item as a requirement list. A null answer fails the step, and
        /// the out list is assigned in both cases.
        /// </summary>
        private bool RequestFullDownload(out IEnumerable<SyncRequirement> requiredSyncChanges)
        {
            bool success = false;

            Output("Requesting full download from server.");

            IEnumerable<SyncRequirement> syncRequirement = this.zendaTecServiceDataLayer.RequestFullSyncDownload();

            if (syncRequirement != null)
            {
                OutputItemsToSyncSummary(syncRequirement);

                success = true;
            }
            else
            {
                Output("Error: Did not receive list of items to synchronise.");
                success = false;
            }

            requiredSyncChanges = syncRequirement;

            return success;
        }

        /// <summary>
        /// Sends the locally recorded changes together with this client's last SyncSeq, which is 0
        /// without a SyncClient record, and receives the requirement list that decides what is
        /// downloaded and uploaded.
        /// </summary>
        private bool SendListOfLocalSyncChanges(out IEnumerable<SyncRequirement> requiredSyncChanges)
        {
            bool success = false;

            int localClientSequenceNumber = 0;
            IInformationItem localSyncMetadata = localInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);
            IInformationItem localClientData = localSyncMetadata.GetItem(localClientDBGuid.ToString(), "SyncClient", false);
            if (localClientData != null)
            {
                localClientSequenceNumber = localClientData.GetValueAsInt("SyncSeq", 0);
            }

            IList<SyncChange> localSyncChanges = CreateListOfLocalSyncChanges();

            Output("Sending " + localSyncChanges.Count + " change GUIDs to server");


            IEnumerable<SyncRequirement> syncRequirement = this.zendaTecServiceDataLayer.RequestItemGuidsToSync(localSyncChanges, localClientSequenceNumber);

            if (syncRequirement != null)
            {
                OutputItemsToSyncSummary(syncRequirement);

                success = true;
            }
            else
            {
                Output("Error: Did not receive list of items to synchronise.");
                success = false;
            }

            requiredSyncChanges = syncRequirement;

            return success;
        }

        /// <summary>
        /// Logs the totals and the Guids in each direction; a requirement with both flags set
        /// appears in both lists.
        /// </summary>
        private void OutputItemsToSyncSummary(IEnumerable<SyncRequirement> itemsToSync)
        {
            Output("Received list of " + itemsToSync.Count() + " items to synchronise");

            IEnumerable<SyncRequirement> downloadSyncChanges = itemsToSync.Where(x => x.ServerHasLatestVersion);
            IEnumerable<SyncRequirement> uploadSyncChanges = itemsToSync.Where(x => x.ClientHasLatestVersion);

            Output(downloadSyncChanges.Count() + " items to download from server to client");
            Output(uploadSyncChanges.Count() + " items to upload from client to server");

            Output("Uploads:");
            foreach (SyncRequirement uploadItem in uploadSyncChanges)
            {
                Output("\t" + uploadItem.ItemGuid);
            }
            Output("Downloads:");
            foreach (SyncRequirement downloadItem in downloadSyncChanges)
            {
                Output("\t" + downloadItem.ItemGuid);
            }
        }

        /// <summary>
        /// Builds one SyncChange per SyncChangeItem under the local SyncData. RelatedItems holds
        /// the parents of items whose Metadata matches the change Guid, and DeletedItems holds the
        /// Guids stored in the DeletedItems detail; each stays unset when there is nothing to add.
        /// Related items without a parent are skipped but still logged.
        /// </summary>
        private IList<SyncChange> CreateListOfLocalSyncChanges()
        {
            List<SyncChange> localSyncChanges = new List<SyncChange>();

            SyncRootItem.EnsurePropertiesArePopulated();

            foreach (IInformationItem item in SyncRootItem.FindMatchingItems(null, IT_SYNC_CHANGE_ITEM, false))
            {
                Output("\t\tLocal Sync GUID: " + item.Guid);
                SyncChange localSyncChange = new SyncChange();
                localSyncChange.SyncGuid = item.Guid;

                Dictionary<Guid, IInformationItem> relatedItems = FrameworkManager.SearchMatchingItems(SMO_METADATA, item.Guid, 0);
                if (relatedItems.Count > 0)
                {
                    List<Guid> relatedParentGuids = new List<Guid>();
                    foreach (IInformationItem relatedItem in relatedItems.Values)
                    {
                        IInformationItem parentItem = relatedItem.Parent;
                        if (parentItem != null)
                        {
                            relatedParentGuids.Add(parentItem.Guid);
                        }
                        Output("\t\t\t - " + parentItem);
                    }

                    localSyncChange.RelatedItems = relatedParentGuids.ToArray();
                }

                IInformationItem deletedItems = item.GetItem("DeletedItems", IT_SYNC_CHANGE_DETAIL, false);
                if ((deletedItems != null) && (deletedItems.Properties.Count() > 0))
                {
                    List<Guid> deletedGuids = new List<Guid>();
                    foreach (IItemProperty property in deletedItems.Properties.Values)
                    {
                        if (property.Value is Guid)
                        {
                            deletedGuids.Add((Guid)property.Value);
                        }
                    }

                    localSyncChange.DeletedItems = deletedGuids.ToArray();
                }


                localSyncChanges.Add(localSyncChange);
            }

            return localSyncChanges;
        }

        /// <summary>
        /// Does anything only while SyncRootItem is unset, so the item found or added on the first
        /// sync is reused for the lifetime of the window. An added item is created in memory only;
        /// nothing here saves it.
        /// </summary>
        private void EnsureSyncRootItemExists()
        {
            if ((SyncRootItem == null) && (localInformationManager.SiteRootItem != null))
            {
                SyncRootItem = localInformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);

                if (SyncRootItem == null)
                {
                    SyncRootItem = localInformationManager.AddItem(localInformationManager.SiteRootItem, "SyncData", "SyncData");
                }
            }
        }

        /// <summary>
        /// Walks the given items, since an item enumerates its children. It requests population for
        /// each unpopulated one and recurses into its children and signable sets. Items whose type
        /// is marked IsSynchronisable are skipped together with their subtree.
        /// </summary>
        private void EnsurePropertiesPopulatedForSubItems(IEnumerable<IInformationItem> items, IInformationManager informationManager)
        {
            foreach (IInformationItem item in items)
            {
                if (!item.ItemType.GetValueAsBool("IsSynchronisable", false))
                {
                    if (!item.PropertiesPopulated)
                    {
                        informationManager.RequestPopulationForItem(item);
                    }

                    EnsurePropertiesPopulatedForSubItems(item, informationManager);

                    if (item.SignableSets != null)
                    {
                        foreach (ISignableSet sourceSignableSet in item.SignableSets)
                        {
                            EnsurePropertiesPopulatedForSubItems(sourceSignableSet, informationManager);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the target's property set match the source. Changed values are written and flagged
        /// IsChanged, missing properties are added as writable clones flagged IsAdded, and extra
        /// ones are deleted. Byte arrays are compared element by element through CompareByteArr.
        /// </summary>
        private void CopyItemProperties(IInformationItem sourceItem, IInformationItem targetItem)
        {
            // Sets properties in the target item so that they match the source
            // Adds/removes as well

            HashSet<string> sourcePropertyNames = new HashSet<string>();

            foreach (IItemProperty sourceProperty in sourceItem.Properties.Values)
            {
                sourcePropertyNames.Add(sourceProperty.Name);

                if (targetItem.ValueExists(sourceProperty.Name))
                {
                    IItemProperty targetProperty = targetItem.Properties[sourceProperty.Name];

                    // Compare and update if different

                    bool valueHasChanged = false;
                    if ((sourceProperty.Value is Byte[]) && (targetProperty.Value is Byte[]))
                    {
                        valueHasChanged = !CompareByteArr((Byte[])sourceProperty.Value, (Byte[])targetProperty.Value);
                    }
                    else
                    {
                        valueHasChanged = (sourceProperty.Value != targetProperty.Value);
                    }

                    if (valueHasChanged)
                    {
                        targetProperty.Value = sourceProperty.Value;
                        targetProperty.IsChanged = true;
                    }
                }
                else
                {
                    IItemProperty newProperty = (IItemProperty)sourceProperty.Clone();

                    newProperty.IsReadOnly = false;
                    newProperty.IsAdded = true;

                    targetItem.Properties.Add(newProperty.Name, newProperty);
                }
            }

            // Collect the names first so that the properties collection isn't modified while iterating through it

            HashSet<string> propertiesInTargetNotInSource = new HashSet<string>();

            foreach (IItemProperty targetProperty in targetItem.Properties.Values)
            {
                if (!sourcePropertyNames.Contains(targetProperty.Name))
                {
                    propertiesInTargetNotInSource.Add(targetProperty.Name);
                }
            }

            foreach (string targetPropertyName in propertiesInTargetNotInSource)
            {
                targetItem.DeleteProperty(targetPropertyName);
            }
        }

        /// <summary>
        /// True when both arrays have the same length and equal bytes at every index; {1,2} against
        /// {1,3} is false at index 1.
        /// </summary>
        public bool CompareByteArr(byte[] a1, byte[] a2)
        {
            if (a1.Length != a2.Length)
                return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the service's site. It builds a Sites item with a fixed Guid, marks it
        /// unpopulated and loads one level of children from the service. It then picks the child by
        /// Guid if siteStr parses as one, otherwise by ID with type Site. Only an item whose type
        /// is Site becomes the service SiteRootItem, and an empty siteStr returns false without
        /// touching the manager.
        /// </summary>
        private bool InitialiseServiceSite(string siteStr)
        {
            bool success = false;

            if (!string.IsNullOrEmpty(siteStr))
            {
                IInformationItem siteItem = null;
                // Create a Sites item based on the guid we were given at compile time, set it
                // as unpopulated, and then load its children.  (But only its immediate children).
                IInformationItem sitesItem =
                    serviceInformationManager.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
                sitesItem.PropertiesPopulated = false;
                sitesItem.SubItemsPopulated = false;
                serviceInformationManager.AddItem(null, sitesItem);


                Guid siteGuid = Guid.Empty;

                Guid.TryParse(siteStr, out siteGuid);

                this.zendaTecServiceDataLayer.LoadDataOfItem(sitesItem, 1);

                if (siteGuid != Guid.Empty)
                {
                    siteItem = sitesItem.GetItem(siteGuid, false);
                }
                else
                {
                    siteItem = sitesItem.GetItem(siteStr, "Site", false);
                }

                if (siteItem != null && siteItem.ItemType.Name == "Site")
                {
                    success = true;
                    serviceInformationManager.SiteRootItem = siteItem;
                }
            }

            return success;
        }

        /// <summary>
        /// Cached local SyncData item, set by EnsureSyncRootItemExists.
        /// </summary>
        protected IInformationItem SyncRootItem { get; set; }

        /// <summary>
        /// Set once a sync gets past the SyncRootItem check, whatever its outcome.
        /// </summary>
        public bool SyncOccurred { get; set; }

        /// <summary>
        /// Creates a new service manager under the service key and leaves that key active. It
        /// copies the local item types into the manager, connects the OBDBClient and resolves the
        /// site. The InitialiseServiceSite result is not checked here; a missing site leaves
        /// SiteRootItem null, and CheckSyncPermissions then returns false.
        /// </summary>
        private bool InitService()
        {
            bool success = false;

            Output("Init service: " + ServicePath);

            OBDBClient zendaTecServiceDataLayer = new OBDBClient();
            zendaTecServiceDataLayer.NotificationInterval = 0;

            // Create a 'service information manager' (OBDBClient one).
            // It is stored in the InformationManager under a certain key,
            // so that this instance can be retrieved when processing later
            // (rather than using the default standard one).

            InformationManager.SetActiveInstanceKey(SERVICE_SYNC_CONNECTION_KEY);
            serviceInformationManager = InformationManager.GetNewInstance();

            // Needs the local manager set by Initialise; the service manager gets the same item
            // types as the local one.
            InitialiseServiceInformationManagerTypes();

            zendaTecServiceDataLayer.Initialise(serviceInformationManager, null, ServicePath);

            this.zendaTecServiceDataLayer = zendaTecServiceDataLayer;

            this.ServiceSite = zendaTecServiceDataLayer.SiteName;

            InitialiseServiceSite(zendaTecServiceDataLayer.SiteName);




            if (!zendaTecServiceDataLayer.ConnectionBroken)
            {
                Output("Service initialised");
                success = CheckSyncPermissions();
            }
            else
            {
                Output("Service initialisation failed - " + zendaTecServiceDataLayer.LastError);
            }

            return success;
        }

        /// <summary>
        /// Requires both the service client's CanSync and a ServiceSyncEnabled flag set in the
        /// site's General preferences under SiteLocalisationSettings. A missing settings path
        /// returns false without showing a message.
        /// </summary>
        private bool CheckSyncPermissions()
        {
            bool permissionsAreOk = false;

            if (this.zendaTecServiceDataLayer.CanSync())
            {
                IInformationItem settingsItem = (serviceInformationManager.SiteRootItem == null) ? null : serviceInformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:" + IT_SITE_LOCALISATION_SETTINGS + "\\SiteLocalisationSettings:Preferences\\SiteLocalisationSettings:General", false);

                if (settingsItem != null)
                {
                    if (settingsItem.GetValueAsBool("ServiceSyncEnabled", false))
                    {
                        permissionsAreOk = true;
                    }
                    else
                    {
                        Output("Synchronisation not enabled on the server", logLevel: 1);
                        ShowResult(GetTranslation(99651, "Synchronisation not enabled on the server"), ResultIcon.Error);
                    }
                }
            }
            else
            {
                Output("User does not have permission to synchronise this database.", logLevel: 1);
                ShowResult(GetTranslation(99652, "You do not have permission to synchronise to this database"), ResultIcon.Error);
            }

            return permissionsAreOk;
        }

        private void InitialiseServiceInformationManagerTypes()
        {
            foreach (IInformationItemType infType in (localInformationManager.InformationTypeProvider.AllInformationItemTypes))
            {
                serviceInformationManager.InformationTypeProvider.AddInformationItemType(infType);
            }
        }

        /// <summary>
        /// None runs no sync, Normal exchanges changes both ways, and DownloadAll replaces local
        /// data with the server's.
        /// </summary>
        private enum SyncType
        {
            None,
            Normal,
            DownloadAll
        }
        private enum ResultIcon
        {
            None,
            Done,
            Error
        }

        /// <summary>
        /// Sets the status text and at most one icon. It then pumps the dispatcher at Background
        /// priority with an empty delegate, so the window repaints while the sync keeps the UI
        /// thread busy.
        /// </summary>
        private void ShowResult(string str, ResultIcon resultIcon)
        {
            ResultText = str;
            ShowDoneIcon = (resultIcon == ResultIcon.Done);
            ShowErrorIcon = (resultIcon == ResultIcon.Error);

            txtResult.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }


        /// <summary>
        /// Every message goes to the log under Service Sync at the given level. The on-screen
        /// transcript is appended to only while it is visible, and the same dispatcher pump keeps
        /// it updating.
        /// </summary>
        private void Output(string str, int logLevel = 0)
        {
            OBLogger.WriteOBLog("Service Sync", str, logLevel);

            if (this.txtOutput.IsVisible)
            {
                txtOutput.AppendText(DateTime.Now.ToLongTimeString() + "\t" + str + Environment.NewLine);
                txtOutput.ScrollToEnd();

                txtOutput.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
            }
        }

        /// <summary>
        /// Maps a step within the current section onto the bar: the maximum is sections times 100,
        /// and the value is section times 100 plus the fraction times 100. With 6 sections in
        /// section 2, 5 of 10 gives 250 of 600.
        /// </summary>
        private void UpdateProgress(double value, double max)
        {
            pbSync.Maximum = numberOfProgressSections * 100;

            double actualValue = (currentProgresSection * 100) + ((value / max) * 100);
            pbSync.Value = actualValue;
            pbSync.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }


        /// <summary>
        /// Closing is cancelled while IsSyncing is true, so the window stays open until the finally
        /// block of Synchronise clears it.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = IsSyncing;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
