/*
 * Runs a per-session WCF service through which a client drives one shared framework manager. The
 * client calls NewSession first, which captures the callback channel and starts a fresh
 * DSServiceSession. It then identifies the job, device, patient and company with SetValue and
 * triggers import or export with Run. It can also create records, open or close content, and read
 * back flattened dictionaries built by GetValuesForReturn. The framework manager is static and
 * shared by every instance, while each instance subscribes its own handlers to the manager's
 * plugin and shutdown events. Those handlers push ContentSaved, ContentClosed and ServiceShutdown
 * notifications back over the captured callback, after checking that the client still answers.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Data.Dialog;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using System.Globalization;
using System.Windows.Input;
using System.IO;
using System.Data;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// PerSession means WCF creates one DSService per client session, and each constructor call
    /// registers item types and event handlers again on the same static manager.
    /// IncludeExceptionDetailInFaults sends exception details to the client in faults. The maximum
    /// MaxItemsInObjectGraph lets large nested DSReturnData dictionaries serialise.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
        IncludeExceptionDetailInFaults = true, MaxItemsInObjectGraph = Int32.MaxValue)]
    public class DSService : IDSService
    {
        #region Private Members

        /// <summary>
        /// Client callback proxy captured by InitCallback. It stays null until NewSession runs on
        /// this instance. With a null callback, CheckClientAvailable's ClientAlive call throws
        /// inside its try block and returns false, so the notification handlers stay silent.
        /// </summary>
        private IDSServiceCallback callback;
        /// <summary>
        /// Backing field for HideWhenClosedByUser. The property setter also pushes the value to the
        /// shared framework manager.
        /// </summary>
        private bool hideWhenClosedByUser;

        #endregion

        #region Properties

        /// <summary>
        /// Compared with "PC" by MapCompanyToPatient using an exact, case-sensitive match. Any
        /// other value, including null from a non-string SetValue argument, takes the
        /// company-to-pseudo-patient mapping branch.
        /// </summary>
        protected string WarehouseType { get; set; }

        /// <summary>
        /// Shared by every DSService instance. It must be assigned before the first instance is
        /// constructed, because the constructor reads InformationManager and event members through
        /// it without a null check.
        /// </summary>
        public static DSFrameworkManager StaticFrameworkManager { get; set; }

        /// <summary>
        /// Replaced wholesale by NewSession. SetValue, import and the return-data builders read and
        /// write its Mode, JobGUID, DeviceGUID, PatientGUID, CompanyGUID and ImportedItems.
        /// </summary>
        public DSServiceSession CurrentSession { get; set; }

        /// <summary>
        /// Instance view of the static manager with no per-instance copy, so settings and event
        /// subscriptions made through it affect all sessions.
        /// </summary>
        protected DSFrameworkManager FrameworkManager
        {
            get
            {
                return StaticFrameworkManager;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Event handlers subscribed here are removed only by contextChannel_Closed. Item types are
        /// registered before anything else reads the information manager.
        /// </summary>
        public DSService()
        {
            // The setter also copies the flag onto the shared framework manager.
            HideWhenClosedByUser = true;

            // Set to true here and never set to false anywhere in this class.
            ServiceAvailable = true;

            InitialiseInformationItemTypes();

            InitialiseEventHandlers();

            InitialiseFrameworkManagerForService();

            // Until a client sends a WarehouseType through SetValue, imports map source companies
            // to pseudo-patients rather than reattaching patients directly.
            WarehouseType = "SF"; // Default for backwards compat

            // A session object exists from construction, so Mode and the GUID reads do not hit
            // null before NewSession replaces it.
            CurrentSession = new DSServiceSession();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called from NewSession, which means it must run inside a service operation, because
        /// OperationContext.Current is only set there. It detaches the Closed handler from any
        /// earlier channel before attaching to the new one, so a second NewSession on the same
        /// instance does not leave the old channel able to trigger contextChannel_Closed.
        /// </summary>
        private void InitCallback()
        {
            // Unsubscribe from previous callback channel closed event if applicable
            IContextChannel contextChannel = callback as IContextChannel;

            if (contextChannel != null)
            {
                contextChannel.Closed -= new EventHandler(contextChannel_Closed);
            }

            // Deserialize current callback channel
            callback = OperationContext.Current.GetCallbackChannel<IDSServiceCallback>();

            // The cast to IContextChannel exposes State, OperationTimeout and the Closed event of
            // the callback proxy.
            contextChannel = callback as IContextChannel;

            // Set timeout
            contextChannel.OperationTimeout = TimeSpan.FromSeconds(60);

            // Subscribe to callback channel closed event
            if (contextChannel != null)
            {
                // Lets the service hide its window and drop its framework subscriptions when the
                // client disconnects.
                contextChannel.Closed += new EventHandler(contextChannel_Closed);
            }

           
        }

        /// <summary>
        /// Runs once per instance after the event handlers are attached. It sets logout off on the
        /// shared manager and re-applies the hide flag set at the start of the constructor.
        /// </summary>
        private void InitialiseFrameworkManagerForService()
        {
            FrameworkManager.AllowLogout = false;
            FrameworkManager.HideWhenClosedByUser = HideWhenClosedByUser;
        }

        /// <summary>
        /// Runs when the client's callback channel closes. It hides the main window and removes
        /// exactly the four handlers that InitialiseEventHandlers added. Later plugin and shutdown
        /// events therefore stop reaching this instance, and no callback is attempted on the dead
        /// channel.
        /// </summary>
        void contextChannel_Closed(object sender, EventArgs e)
        {
            OBLogger.WriteOBLog("DSSService", "Channel closed", 0);

            FrameworkManager.HideMainWindow();

            FrameworkManager.PluginClosed -= FrameworkManager_PluginClosed;
            FrameworkManager.PluginSaved -= FrameworkManager_PluginSaved;
            FrameworkManager.ReportPrepareForCloseApplication -= FrameworkManager_PrepareForCloseApplication;
            FrameworkManager.ReportEmergencyCloseApplication -= FrameworkManager_EmergencyCloseApplication;
        }

        /// <summary>
        /// Registers each type name with a fixed GUID on the shared type provider. This lets the
        /// B1Data containers and rows, legacy order blobs, ContentAttributes, GeneralInfo and
        /// company-patient mapping items be created and found by type name elsewhere in this class.
        /// </summary>
        private void InitialiseInformationItemTypes()
        {
            IInformationManager infoMng = FrameworkManager.InformationManager;

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("EFB0D1AB-DD66-4229-BC29-FAD6A67F7B91"),
                "Assessment");

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("5C858865-13E1-43E4-A5FF-4E6EEBB8500D"),
                "B1Data");

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("79B9EB5A-7021-4D25-A5EB-0CDCE40E4EF9"),
                "B1DataRow");

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("E247DB47-8396-4549-AF65-CF6DC498F3AB"),
                "ContentAttributes");

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("BF5804EE-2798-49E8-9DA8-348B3111E189"),
                "LegacyOrderDefinition");

            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("25083108-E486-4A85-9786-61DD2D5BBB25"),
                "LegacyBlobData");
            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("54FCC2E0-F324-4AFF-94A2-953223AA3396"),
                "LegacyBlobDataPackageGroup");
            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("A1138F0B-804D-4390-962F-83F4BFD5F08C"),
                "LegacyBlobDataPackage");
            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("C8A951FC-3D34-4790-8E99-0011012EFDF2"),
                "LegacyBlobDataPackageVersion");
            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("88DE4BA7-15DE-44E7-93A8-248CB445CA06"),
                "GeneralInfo");
            infoMng.InformationTypeProvider.AddInformationItemType(new Guid("5265B14E-455B-4FF3-8FEF-4C2C70B2BB86"),
                "B1CompanyPatientMapping");
        }

        /// <summary>
        /// Must stay in step with the removals in contextChannel_Closed; a handler added here but
        /// not removed there would keep firing for a closed session.
        /// </summary>
        private void InitialiseEventHandlers()
        {
            FrameworkManager.PluginClosed += FrameworkManager_PluginClosed;
            FrameworkManager.PluginSaved += FrameworkManager_PluginSaved;
            FrameworkManager.ReportPrepareForCloseApplication += FrameworkManager_PrepareForCloseApplication;
            FrameworkManager.ReportEmergencyCloseApplication += FrameworkManager_EmergencyCloseApplication;
        }

        /// <summary>
        /// Will report the info on the client call or, if the service has failed - to report the thrown exception
        /// </summary>
        void FrameworkManager_EmergencyCloseApplication(object sender, EventArgs e)
        {
            // Only the null check guards this path; there is no channel-state test or ClientAlive
            // ping. Null is sent as the return data, so no session data is gathered during an
            // emergency shutdown, and any callback failure is logged at level 2 and swallowed.
            if (callback != null)
            {
                OBLogger.WriteOBLog("Emergency shutdown", "Reporting emergency shutdown to client", 0);
                try
                {
                    // The exception message is sent before ServiceShutdown so the client receives
                    // the cause before the shutdown notice.
                    System.Exception lastException = LastException;
                    if (lastException != null)
                    {
                        this.callback.ReportLastException(lastException.Message);
                    }
                    this.callback.ServiceShutdown("ApplicationClosing", null);
                    
                }
                catch (Exception ex)
                {
                    OBLogger.WriteOBLog("Emergency shutdown", "Error reporting emergency shutdown to client: " + ex.Message, 2);
                    // This will be called if we can't make a call to the callback anymore, 
                    // i.e. an exception will be thrown when attempting the callback.
                    // This will be the case if the client has already closed the connection to
                    // the service - this is quite likely as we show progress via the client
                    // status bar and usually close the client when the service shuts its two
                    // main windows.
                }
            }
        }

        /// <summary>
        /// Runs when the framework is about to close. It notifies the client only if
        /// CheckClientAvailable's channel check and ping succeed, and sends the full
        /// GetValuesForReturn snapshot. Unlike the emergency path there is no try/catch, so a
        /// callback failure after the ping propagates to the code that raised the event.
        /// </summary>
        void FrameworkManager_PrepareForCloseApplication(object sender, EventArgs e)
        {
            // called when the dsframwork is closing and this service has to be stopped
            if (CheckClientAvailable())
            {
                System.Exception lastException = LastException;
                if (lastException != null)
                {
                    this.callback.ReportLastException(lastException.Message);
                }
                
                this.callback.ServiceShutdown("ApplicationClosing", GetValuesForReturn());
            }
        }

        #endregion

        #region IDSService Members

        /// <summary>
        /// Builds a fresh snapshot from the current session GUIDs on every call. It is the same
        /// shape the shutdown and content-closed callbacks carry.
        /// </summary>
        public DSReturnData GetDSInstanceData()
        {
            return GetValuesForReturn();
        }

        /// <summary>
        /// Reads back the AdditionalData, B1Data group, B1DataRow and property tree that
        /// SetAdditionalDataForItem writes. It reads from the imported items rather than from the
        /// session job. When ImportedItems is null or empty, the result has an empty, non-null
        /// DataGroups dictionary.
        /// </summary>
        public DSDataGroupCollection GetAdditionalData()
        {
            // returns some additional data off the just imported item
            DSDataGroupCollection bufferStorage = new DSDataGroupCollection();
            bufferStorage.DataGroups = new Dictionary<string, DSDataGroup>();

            // The concatenation logs the collection object's ToString, not the items it holds.
            OBLogger.WriteOBLog("GetAdditionalData", "Imported Item Collection: " + CurrentSession.ImportedItems, 0);

            if (CurrentSession.ImportedItems != null)
            {
                foreach (IInformationItem job in CurrentSession.ImportedItems)
                {
                    OBLogger.WriteOBLog("GetAdditionalData", "Processing next item: " + job, 0);

                    // is there additional data in this job
                    IInformationItem additionalDataContainer = job.GetItem("AdditionalData", "B1Data", false);

                    // Only the first imported item that has an AdditionalData container
                    // contributes; the break after its groups are read skips any later items.
                    if (additionalDataContainer != null)
                    {
                        // is there a b1data container?
                        foreach (IInformationItem dataGroup in additionalDataContainer.FindMatchingItems(null, "B1Data", false))
                        {
                            DSDataGroup dsGroup = new DSDataGroup();
                            // Groups are keyed by item ID, so two B1Data children with the same ID
                            // make the Dictionary.Add below throw ArgumentException.
                            dsGroup.Name = dataGroup.ID;
                            dsGroup.Rows = new List<DSDataGroupRow>();
                            // is there a b1datarow containing any more useful stuff
                            foreach (IInformationItem datarow in dataGroup.FindMatchingItems(null, "B1DataRow", false))
                            {
                                // might there be something useful here?
                                DSDataGroupRow row = new DSDataGroupRow();
                                // Rows are appended in the order FindMatchingItems returns them,
                                // not sorted by the positional IDs "0", "1" and so on that
                                // SetAdditionalDataForItem gives them.
                                row.Data = new Dictionary<string, object>();

                                foreach (IItemProperty prop in datarow.Properties.Values)
                                {
                                    // The indexer assignment means a repeated property name
                                    // overwrites the earlier value instead of throwing.
                                    row.Data[prop.Name] = prop.Value;
                                }

                                dsGroup.Rows.Add(row);
                            }

                            bufferStorage.DataGroups.Add(dsGroup.Name, dsGroup);
                        }

                        // at this point we have reached the end, as there is no more data in the job to extract
                        break;
                    }
                }
            }

            return bufferStorage;
        }

        /// <summary>
        /// Read by ImportBDX to skip the file dialog. It belongs to the instance rather than the
        /// session, so it survives NewSession and applies to every later import on this instance.
        /// </summary>
        public string TargetFile { get; set; }

        /// <summary>
        /// Mirrors the value onto the static framework manager, so whichever instance sets it last
        /// decides the behaviour for all sessions.
        /// </summary>
        public bool HideWhenClosedByUser
        {
            get
            {
                return hideWhenClosedByUser;
            }
            set
            {
                hideWhenClosedByUser = value;

                // Set DS Framework HideWhenClosedByUser property accordingly
                if (FrameworkManager != null)
                {
                    FrameworkManager.HideWhenClosedByUser = hideWhenClosedByUser;
                }
            }
        }

        /// <summary>
        /// Stores the groups under the item whose GUID is the session JobGUID. If no job is set or
        /// found, it logs at level 1 and returns false without touching the data.
        /// </summary>
        public bool SetAdditionalData(DSDataGroupCollection dsDataGroups)
        {
            bool result = false;

            IInformationItem targetItem = FrameworkManager.InformationManager.GetItem(this.CurrentSession.JobGUID);

            if (targetItem != null)
            {
                OBLogger.WriteOBLog("DSService", "Setting additional data for job '" + targetItem.ID + "'", 0);
                result = SetAdditionalDataForItem(dsDataGroups, targetItem);
            }
            else
            {
                OBLogger.WriteOBLog("DSService", "No Job Item found to store additional data under", 1);
            }

            return result;
        }

        /// <summary>
        /// Returns false when the item or collection is missing or holds no groups. It merges
        /// rather than replaces: existing group and row items are reused and their values
        /// overwritten by key. Rows are keyed by position, so if two rows were stored and a later
        /// call sends one row, item "0" is updated and item "1" is left as it was. Nothing here
        /// calls SaveData.
        /// </summary>
        private bool SetAdditionalDataForItem(DSDataGroupCollection dsDataGroups, IInformationItem targetItem)
        {
            bool result = false;

            if (targetItem != null && dsDataGroups != null && dsDataGroups.DataGroups.Count > 0)
            {
                IInformationItem mainAdditionalDataContainer = targetItem.GetItem("AdditionalData", "B1Data", false, false);

                if (mainAdditionalDataContainer == null)
                {
                    mainAdditionalDataContainer = FrameworkManager.InformationManager.AddItem(targetItem, "AdditionalData", "B1Data");
                }

                if (mainAdditionalDataContainer != null)
                {
                    // True once the container exists, even if every group sent has zero rows.
                    result = true;

                    foreach (DSDataGroup group in dsDataGroups.DataGroups.Values)
                    {
                        IInformationItem dataGroupItem = mainAdditionalDataContainer.GetItem(group.Name, "B1Data", false);

                        if (dataGroupItem == null)
                        {
                            dataGroupItem = FrameworkManager.InformationManager.AddItem(mainAdditionalDataContainer, group.Name, "B1Data");
                        }

                        // The row index restarts at zero for each group and becomes the row item's
                        // ID.
                        int i = 0;
                        foreach (DSDataGroupRow row in group.Rows)
                        {
                            IInformationItem dataRowItem = dataGroupItem.GetItem(i.ToString(), "B1DataRow", false);

                            if (dataRowItem == null)
                            {
                                dataRowItem = FrameworkManager.InformationManager.AddItem(dataGroupItem, i.ToString(), "B1DataRow");
                            }

                            foreach (KeyValuePair<string, object> property in row.Data)
                            {
                                dataRowItem.SetValue(property.Key, property.Value);
                            }

                            i++;
                        }
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Asks the saved plugin for its content definition through the GetRelatedInformationItems
        /// action. When the plugin is null or the action does not succeed, Guid.Empty and empty
        /// strings are sent. The client is only notified if it answers the availability check.
        /// </summary>
        void FrameworkManager_PluginSaved(object sender, PluginRelatedEventArgs e)
        {
            IDSPlugin plugin = e.RelatedPlugin;
            Guid contentDefinitionGuid = Guid.Empty;
            string pluginName = "";
            string pluginID = "";
            string pluginDisplayName = "";

            if (plugin != null)
            {
                IDSPluginActionResponse response = plugin.PerformAction("GetRelatedInformationItems");

                if (response.Result == ActionResult.Success)
                {
                    // An unboxing cast, so a stored value that is not a Guid throws
                    // InvalidCastException here.
                    contentDefinitionGuid = (Guid)response.GetResponseDataValue("ContentDefinition", Guid.Empty);
                }

                pluginName = plugin.Name;
                pluginID = plugin.ID;
                pluginDisplayName = plugin.DisplayName;
            }

            if (CheckClientAvailable())
            {
                this.callback.ContentSaved(contentDefinitionGuid, pluginName, pluginID, pluginDisplayName);
            }
        }

        /// <summary>
        /// Reports the closed plugin's content like PluginSaved does. It also sends the
        /// content-definition GUIDs currently reported by the main editor plugins, and the full
        /// return-data snapshot.
        /// </summary>
        void FrameworkManager_PluginClosed(object sender, PluginRelatedEventArgs e)
        {
            IDSPlugin plugin = e.RelatedPlugin;
            Guid contentDefinitionGuid = Guid.Empty;
            string pluginName = "";
            string pluginID = "";
            string pluginDisplayName = "";
            // Stays empty, and is sent as an empty array, when the event carries no plugin.
            IList<Guid> otherOpenContents = new List<Guid>();

            if (plugin != null)
            {
                IDSPluginActionResponse response = plugin.PerformAction("GetRelatedInformationItems");

                if (response.Result == ActionResult.Success)
                {
                    contentDefinitionGuid = (Guid)response.GetResponseDataValue("ContentDefinition", Guid.Empty);
                }

                pluginName = plugin.Name;
                pluginID = plugin.ID;
                pluginDisplayName = plugin.DisplayName;

                // Determine if any other content open and ready for
                // editing
                foreach (IDSPlugin otherPlugin in FrameworkManager.MainDocumentEditorPluginManager.OrderedPlugins)
                {
                    IDSPluginActionResponse otherResponse = otherPlugin.PerformAction("GetRelatedInformationItems");

                    if (response.Result == ActionResult.Success)
                    {
                        Guid otherDefinitionGuid = (Guid)otherResponse.GetResponseDataValue("ContentDefinition", Guid.Empty);

                        if (otherDefinitionGuid != Guid.Empty)
                        {
                            otherOpenContents.Add(otherDefinitionGuid);
                        }
                    }
                }
            }

            if (CheckClientAvailable())
            {
                this.callback.ContentClosed(contentDefinitionGuid, pluginName, pluginID, pluginDisplayName, otherOpenContents.ToArray(), GetValuesForReturn());
            }
        }

        /// <summary>
        /// Checks availability in two steps: a channel-state test, then a ClientAlive round trip.
        /// The ping is subject to the 60-second timeout set in InitCallback, so an unresponsive
        /// client can hold the calling event handler for up to that long. Every notification in
        /// this class pays this extra round trip first.
        /// </summary>
        private bool CheckClientAvailable()
        {
            bool result = false;

            IContextChannel contextChannel = callback as IContextChannel;

            // Callback seems to remain live after the session channel has closed
            // we need to detect this condition and return false if this is the case
            if (contextChannel != null && contextChannel.State != CommunicationState.Opened)
            {
                return false;
            }

            // Any exception, including the NullReferenceException raised when no callback has been
            // captured yet, leaves the result false.
            try
            {
                this.callback.ClientAlive();
                result = true;
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("DSService", "Client not available: " + ex.Message, 1);
                // This will be called if we can't make a call to the callback anymore, 
                // i.e. an exception will be thrown when attempting the callback.
                // This will be the case if the client has already closed the connection to
                // the service - this is quite likely as we show progress via the client
                // status bar and usually close the client when the service shuts its two
                // main windows.
            }

            return result;
        }

        /// <summary>
        /// Set to true by the constructor; its protected setter is not used elsewhere in this
        /// class.
        /// </summary>
        public bool ServiceAvailable
        {
            get;
            protected set;
        }

        /// <summary>
        /// Joins the exception's full type name and its message with a space, for example
        /// "System.IO.IOException Disk full". Returns null when no exception is stored.
        /// </summary>
        public string LastExceptionMessage
        {
            get
            {
                Exception lastException = LastException;
                if (lastException != null)
                {
                    return lastException.GetType().ToString() + " " + lastException.Message;
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the application-wide "LastException" entry from the current WPF Application. Every
        /// session therefore sees the same value. An entry that is not an Exception yields null
        /// through the as cast, and the getter needs a non-null Application.Current.
        /// </summary>
        public Exception LastException
        {
            get
            {
                Exception lastException = null;

                if (System.Windows.Application.Current.Properties.Contains("LastException"))
                {
                    lastException = System.Windows.Application.Current.Properties["LastException"] as Exception;
                }
                return lastException;
            }
        }

        /// <summary>
        /// Replaces CurrentSession, which drops any GUIDs, mode and imported items set earlier;
        /// TargetFile and WarehouseType live on the instance and carry over. The callback must be
        /// refreshed first so later notifications go to the client that just called.
        /// </summary>
        public void NewSession(string mode)
        {
            // Ensure callback channel is updated
            InitCallback();

            // Only queues the window move on a dispatcher and returns at once, so the window may
            // come forward after the session is set up.
            BringToFront();

            CurrentSession = new DSServiceSession();
            CurrentSession.Mode = mode;

            // Mode now reads from the new session, so this logs the mode just passed in.
            OBLogger.WriteOBLog("DSService", "New Session Started - Mode: " + Mode, 0);
        }

        /// <summary>
        /// Dispatches on the session mode, compared after ToLowerInvariant, so "BDXImport" and
        /// "bdximport" both reach ImportBDX. Returns false for "obcd", unknown modes, or an empty
        /// or null mode, which is logged at level 2.
        /// </summary>
        public bool Run()
        {
            // Perform action associated with Mode
            bool result = false;

            if (!String.IsNullOrEmpty(Mode))
            {
                string lowerMode = Mode.ToLowerInvariant();

                OBLogger.WriteOBLog("DSService", "Run called.  Mode: " + Mode, 0);

                switch(lowerMode)
                {
                    case "obcd":
                        OBLogger.WriteOBLog("DSService", "Run not required for 'obcd' mode.  No action", 1);
                        break;
                    case "bdxexport":
                        result = ExportBDX();
                        break;
                    case "bdximport":
                        result = ImportBDX();
                        break;
                    default:
                        OBLogger.WriteOBLog("DSService", "Run for mode '" + Mode + "' -- no action taken", 1);
                        break;
                }
            }
            else
            {
                OBLogger.WriteOBLog("DSService", "Run called, but no mode specified.", 2);
            }

            return result;
        }

        /// <summary>
        /// Uses TargetFile when set. Otherwise it shows a .bd6 open dialog owned by the main window
        /// and accepts the choice only if OK was pressed and the file exists. If no file results,
        /// it returns false without calling the import, so CurrentSession.ImportedItems keeps its
        /// previous value.
        /// </summary>
        private bool ImportBDX()
        {
            bool result = false;

            string fileName = TargetFile;

            if (String.IsNullOrEmpty(fileName))
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Data Station 6 (.bd6)|*.bd6";
                if (dialog.ShowDialog(Window.GetWindow(FrameworkManager.MainWindow) as IWin32Window) == DialogResult.OK && File.Exists(dialog.FileName))
                {
                    fileName = dialog.FileName;
                }
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                result = ImportBDX(fileName);
            }

            return result;
        }

        /// <summary>
        /// Reads items from a DS6X file, with or without the encrypted-format flag, or otherwise
        /// through the BD4 loader. Each item is then mapped, merged and saved with conflict
        /// handling, and the session GUIDs are updated from it. Returns true whenever the file
        /// yielded a list, whatever happens to individual items. ImportedItems is replaced even on
        /// failure, with an empty list then.
        /// </summary>
        private bool ImportBDX(string fileName)
        {
            bool result = false;

            // Holds original-to-new GUID pairs created when a conflicting item is imported again
            // with a new GUID. It is shared across all items of this file and handed to every
            // MergeItem call.
            Dictionary<Guid, Guid> tempGuidMappings = new Dictionary<Guid, Guid>();

            OBLogger.WriteOBLog("Import File", "Import file: " + fileName, 0);

            DSFileType fileType = DS6DataImportTools.DetermineObFileType(fileName);

            List<IInformationItem> importedItems = null;
            List<IInformationItem> importedJobs = new List<IInformationItem>();

            // Passed to MapCompanyToPatient and filled by RegenerateGuids, separately from
            // tempGuidMappings. Distinct objects in the file that carry the same GUID therefore
            // get the same replacement GUID during this import.
            Dictionary<Guid, Guid> companyToPatientMappings = new Dictionary<Guid, Guid>();

            OBLogger.WriteOBLog("Import File", "fileType: " + fileType, 0);
            if (fileType == DSFileType.DS6XFile)
            {
                OBLogger.WriteOBLog("Import File", "Importing with encryption", 0);
                // The boolean is true for DS6XFile and false for DS6XFilePlain; the file type name
                // is also passed through as text.
                importedItems = new DS6DataExportDS().Deserialize(fileName, true, fileType.ToString());
            }
            else if (fileType == DSFileType.DS6XFilePlain)
            {
                OBLogger.WriteOBLog("Import File", "Importing without encryption", 0);
                importedItems = new DS6DataExportDS().Deserialize(fileName, false, fileType.ToString());
            }
            else
            {
				try
                {
                    OBLogger.WriteOBLog("Import File", "Importing as BD4 file", 0);
                    importedItems = new BD4DataImport().Load(fileName, fileType, FrameworkManager.GetNextSiteCounter("OrderID"));
                }
                catch (NotSupportedException ex)
                {
                    // A NotSupportedException from the BD4 loader is shown to the user and leaves
                    // importedItems null, so the method returns false. Other exceptions from any
                    // loader are not caught here.
                    OBLogger.WriteOBLog("Import File", "Import failed: " + ex.Message, 1);
                    // new method in BD4 so an exception possible, show it to the user and stop
                    System.Windows.Forms.MessageBox.Show(Window.GetWindow(FrameworkManager.MainWindow) as IWin32Window, ex.Message);
                }
            }

            if (importedItems != null)
            {
                // Set before any merge runs, so a file whose items are all cancelled still reports
                // success.
                result = true;

                OBLogger.WriteOBLog("Import File", "Imported " + importedItems.Count + " items", 0);                

                foreach (IInformationItem item in importedItems)
                {
                    IInformationItem itemMain = item;

                    // Just deal with company for now
                    itemMain = MapCompanyToPatient(itemMain, companyToPatientMappings);

                    ImportItemOption chosenAction = ImportItemOption.Cancel;

                    // Retries the merge until chosenAction is NoAction. A JobOverwriteException
                    // first gets a type-based decision, with the user asked only when that yields
                    // NoAction. For example, a Job whose GUID already exists throws on the first
                    // pass, gets ImportAgain, is cloned under a new GUID with the pair recorded,
                    // and the clone merges on the second pass.
                    do
                    {
                        try
                        {
                            IInformationItem mergedItem = DS6ExportBase.MergeItem(FrameworkManager.InformationManager, itemMain,
                                FrameworkManager.CompaniesRootItem, tempGuidMappings);

                            if (mergedItem != null)
                            {
                                // The merged item is persisted immediately. If MergeItem returns
                                // null nothing is saved, but session values are still taken from
                                // the incoming item.
                                FrameworkManager.SaveData(mergedItem, true, true, null);
                            }

                            // With several items in a file, each later item can overwrite the
                            // session job, device and patient GUIDs, so the last item that has one
                            // of those types wins.
                            SetSessionValuesFromImportedItem(itemMain);

                            chosenAction = ImportItemOption.NoAction; // no exception, so stop the loop
                        }
                        catch (JobOverwriteException ex)
                        {
                            chosenAction = GetImportActionBasedOnItemType(ex.Item);

                            // NoAction at this point means the item type had no automatic rule, so
                            // the dialog's ImportAction decides instead.
                            if (chosenAction == ImportItemOption.NoAction) // need to ask the user
                            {
                                var messageWindow = new ImportDataMessageWindow(ex.Item);

                                if (FrameworkManager.MainWindow != null)
                                {
                                    messageWindow.Owner = Window.GetWindow(FrameworkManager.MainWindow);
                                }
                                messageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                messageWindow.ShowDialog();

                                chosenAction = messageWindow.ImportAction;
                            }

                            // The clone's new GUID is recorded against the conflicting item's
                            // original GUID so the following MergeItem calls receive the mapping,
                            // and the loop then merges the clone.
                            if (chosenAction == ImportItemOption.ImportAgain) // import item with new GUID
                            {
                                Guid originalItemGuid = ex.Item.Guid;

                                itemMain = DS6ExportBase.CloneItemForImport(ex.Item);
                                if (itemMain != null)
                                {
                                    Guid newItemGuid = itemMain.Guid;
                                    tempGuidMappings[originalItemGuid] = newItemGuid;
                                }
                            }
                            else if (chosenAction == ImportItemOption.Overwrite) // try to import it again
                            {
                                // Prepares the conflicting item against the copy already in the
                                // information manager; the loop then retries the merge.
                                DS6ExportBase.OverwriteItemForImport(ex.Item, ex.ItemFromInfoMng);
                            }
                            else if (chosenAction == ImportItemOption.Cancel) // undo action and terminate
                            {
                                // Mapping Cancel to NoAction ends the loop without a successful
                                // merge; the session values are not updated from this item, yet it
                                // is still added to the imported list below.
                                chosenAction = ImportItemOption.NoAction;
                            }
                        }
                    }
                    while (chosenAction != ImportItemOption.NoAction);

                    // Import stops when chosenAction is set to Undefined

                    importedJobs.Add(itemMain);
                }
            }
            else
            {
                OBLogger.WriteOBLog("Import File", "Import failed to return item: " + fileName, 1);                
            }

            // GetAdditionalData reads this list, so after a failed import it returns no groups.
            CurrentSession.ImportedItems = importedJobs;

            return result;
        }

        /// <summary>
        /// Acts only when the imported item has a Company ancestor. In PC mode, the imported
        /// patient gets fresh GUIDs and is attached under the session's company. Otherwise, a
        /// pseudo-patient for the source company and session company pair is found or created, and
        /// the imported patient is attached under it. For a source company with ID "C100", the
        /// pseudo-patient ID is "C100-P".
        /// </summary>
        private IInformationItem MapCompanyToPatient(IInformationItem itemToImport, Dictionary<Guid, Guid> tempGuidMappings)
        {
            IInformationItem sourceCompany = itemToImport.FindAncestorOfType("Company");

            if (sourceCompany != null)
            {
                if (WarehouseType == "PC")
                {
                    // Import as usual
                    OBLogger.WriteOBLog("MapCompanyToPatient", "PC Mode", 0);
                    IInformationItem patient = itemToImport.FindAncestorOfType("Patient");

                    if (patient != null)
                    {
                        // The target company comes from the session CompanyGUID, so a client must
                        // set it through SetValue before the import; if it is not found, the
                        // patient stays where it was.
                        OBLogger.WriteOBLog("MapCompanyToPatient", "PC Mode - Not mapping.  Reattaching imported patient to the target company: " + CurrentSession.CompanyGUID, 0);

                        // Reattach patient to target company
                        IInformationItem targetCompany = FrameworkManager.InformationManager.GetItem(CurrentSession.CompanyGUID);

                        if (targetCompany != null)
                        {
                            // GUIDs are regenerated before reattaching, so the imported patient
                            // subtree enters the store under new GUIDs. Both the child list and
                            // the Parent link are then set.
                            RegenerateGuids(patient, tempGuidMappings);                            
                            targetCompany.AddItem(patient);
                            patient.Parent = targetCompany;
                        }
                    }
                }
                else
                {
                    OBLogger.WriteOBLog("MapCompanyToPatient", "SF Mode", 0);
                    // Map company to patient
                    Guid targetPatientGuid = GetMappedPatientGuidForSourceCompany(sourceCompany);

                    // Create target patient is necessary, mapping table and return target patient id                    
                    IInformationItem targetPatient = FrameworkManager.InformationManager.CreateNewItem(targetPatientGuid, sourceCompany.ID + "-P", "Patient");

                    IInformationItem patient = itemToImport.FindAncestorOfType("Patient");

                    if (patient != null)
                    {
                        OBLogger.WriteOBLog("MapCompanyToPatient", "SF Mode - Mapping.  Reattaching imported patient to new 'business partner' patient: " + targetPatientGuid, 0);

                        // Same regeneration and reattachment as the PC branch, but the new parent
                        // is the pseudo-patient built from the mapped GUID.
                        RegenerateGuids(patient, tempGuidMappings);
                        targetPatient.AddItem(patient);
                        patient.Parent = targetPatient;
                    }
                }
            }

            return itemToImport;
        }

        /// <summary>
        /// Gives an item and everything below it new GUIDs, remembering each original in
        /// OriginalGuid. An item whose OriginalGuid is already set is skipped, which makes repeated
        /// calls safe. A GUID already in the dictionary reuses its mapped value: if G1 first
        /// becomes N1, another object carrying G1 also becomes N1. Children and signable sets are
        /// visited even when the item itself was skipped.
        /// </summary>
        private void RegenerateGuids(IInformationItem item, Dictionary<Guid, Guid> tempGuidMappings)
        {
            // only do this if the item has not been regenerated so far
            if (item.OriginalGuid == Guid.Empty)
            {
                if (tempGuidMappings.ContainsKey(item.Guid))
                {
                    item.OriginalGuid = item.Guid;
                    item.Guid = tempGuidMappings[item.Guid];
                    OBLogger.WriteOBLog("Regenerating Guid", "Item: " + item.OriginalGuid + " -> " + item.Guid, 0);
                }
                else
                {
                    Guid newGuid = Guid.NewGuid();
                    tempGuidMappings[item.Guid] = newGuid;
                    item.OriginalGuid = item.Guid;
                    item.Guid = newGuid;
                    OBLogger.WriteOBLog("Regenerating Guid", "Item: " + item.OriginalGuid + " -> " + item.Guid, 0);
                }
            }

            // and do all children
            foreach (IInformationItem child in item)
            {
                RegenerateGuids(child, tempGuidMappings);
            }

            foreach (ISignableSet set in item.SignableSets)
            {
                RegenerateGuids(set, tempGuidMappings);
            }
        }

        /// <summary>
        /// Mirrors the item overload for signable sets, using the same skip and reuse rules. Its
        /// children are items, so the recursion alternates between the two overloads.
        /// </summary>
        private void RegenerateGuids(ISignableSet set, Dictionary<Guid, Guid> tempGuidMappings)
        {
            // only do this if the item has not been regenerated so far
            if (set.OriginalGuid == Guid.Empty)
            {
                if (tempGuidMappings.ContainsKey(set.Guid))
                {
                    set.OriginalGuid = set.Guid;
                    set.Guid = tempGuidMappings[set.Guid];
                    OBLogger.WriteOBLog("Regenerating Guid", "Set: " + set.OriginalGuid + " -> " + set.Guid, 0);
                }
                else
                {
                    Guid newGuid = Guid.NewGuid();
                    tempGuidMappings[set.Guid] = newGuid;
                    set.OriginalGuid = set.Guid;
                    set.Guid = newGuid;
                    OBLogger.WriteOBLog("Regenerating Guid", "Set: " + set.OriginalGuid + " -> " + set.Guid, 0);
                }
            }

            // and do all children
            foreach (IInformationItem child in set)
            {
                RegenerateGuids(child, tempGuidMappings);
            }
        }

        /// <summary>
        /// Finds the pseudo-patient for the pair of source company GUID and session company GUID in
        /// the site's mapping list. With no session company, the target side is Guid.Empty and only
        /// mappings stored with Guid.Empty match. It returns Guid.Empty when the mapping list is
        /// missing, no target company exists to create under, or saving the new pseudo-patient
        /// fails.
        /// </summary>
        private Guid GetMappedPatientGuidForSourceCompany(IInformationItem sourceCompany)
        {
            // Get B1 company guid
            Guid sourceCompanyGuid = sourceCompany.Guid;
            Guid targetPatientGuid = Guid.Empty;

            // Get B1CompanyPatientMappings
            IInformationItem companyPatientMappings = FrameworkManager.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:B1CompanyPatientMappings", true);

            // Get B1 default Company to USE -- find company for session
            IInformationItem targetCompany = FrameworkManager.InformationManager.GetItem(CurrentSession.CompanyGUID);
            Guid targetCompanyGuid = Guid.Empty;

            if (targetCompany != null)
            {
                targetCompanyGuid = targetCompany.Guid;
            }

            if (companyPatientMappings != null)
            {
                // Trawl mappings find mappings with the specified source company + the specified target company guids
                IInformationItem mapping = companyPatientMappings.FindMatchingItems(null, "B1CompanyPatientMapping", false).FirstOrDefault(

                    x => x.GetValueAsGuid("SourceCompanyGUID", Guid.Empty) == sourceCompanyGuid 
                      && x.GetValueAsGuid("TargetCompanyGUID", Guid.Empty) == targetCompanyGuid 
             
                      );

                // If we find a match, we can return the Guid
                // Otherwise we create a new patient under the named company and return that
                if (mapping != null)
                {
                    targetPatientGuid = mapping.GetValueAsGuid("TargetPatientGUID", Guid.Empty);
                    OBLogger.WriteOBLog("Existing Mapping Retrieved", "Found mapping between source company " + sourceCompanyGuid + " + target company " + targetCompanyGuid + " and target pseudopatient " + targetPatientGuid, 0);

                    // Copy in new address data for the target patient from the incoming company

                    // Ensure that the mapping has a company address
                    IInformationItem targetExistingPseudoPatient = FrameworkManager.InformationManager.GetItem(targetPatientGuid);

                    // An existing pseudo-patient gets the source company's address only when it
                    // has none; an address already present is never replaced.
                    if (targetExistingPseudoPatient != null)
                    {
                        IInformationItem targetCompanyAddress = targetExistingPseudoPatient.GetItem("CompanyAddress", "Address", false);

                        if(targetCompanyAddress == null)
                        {
                            // Add the source company name and address to the target
                            IInformationItem sourceCompanyAddress = sourceCompany.GetItem("CompanyAddress", "Address", false);
                            if (sourceCompanyAddress != null)
                            {
                                targetCompanyAddress = sourceCompanyAddress.Clone(true, false, true) as IInformationItem;

                                FrameworkManager.InformationManager.AddItem(targetExistingPseudoPatient, targetCompanyAddress);
                                OBLogger.WriteOBLog("Mapping Company Address", "Address not already specified for target patient.  Address mapped to: " + targetCompanyAddress, 0);
                            }
                            else
                            {
                                OBLogger.WriteOBLog("Mapping Company Address Failed", "No source company address to map", 0);
                            }
                        }
                        else
                        {
                            OBLogger.WriteOBLog("Mapping Company Address", "Address does not need mapping.  Address already mapped to: " + targetCompanyAddress, 0);
                        }                        
                    }
                }
                else
                {
                    // Create patient with GUID
                    if (targetCompany != null)
                    {
                        // The new pseudo-patient takes its last name from the source company's
                        // Name, is flagged IsPseudoPatientForB1, and records the source company
                        // GUID. SetSessionValuesFromImportedItem later looks for that flag.
                        IInformationItem targetPseudoPatient = FrameworkManager.InformationManager.AddItem(targetCompany, sourceCompany.ID + "-P", "Patient");
                        targetPseudoPatient.SetValue("LastName", sourceCompany.GetValueAsString("Name", ""));
                        targetPseudoPatient.SetValue("IsPseudoPatientForB1", true);
                        targetPseudoPatient.SetValue("SourceCompanyGUID", sourceCompanyGuid);

                        // Add the source company name and address to the target
                        IInformationItem sourceCompanyAddress = sourceCompany.GetItem("CompanyAddress", "Address", false);
                        if (sourceCompanyAddress != null)
                        {
                            IInformationItem targetCompanyAddress = sourceCompanyAddress.Clone(true, false, true) as IInformationItem;
                            FrameworkManager.InformationManager.AddItem(targetPseudoPatient, targetCompanyAddress);
                            OBLogger.WriteOBLog("Mapping Company Address", "Address mapped to: " + targetCompanyAddress, 0);
                        }
                        else
                        {
                            OBLogger.WriteOBLog("Mapping Company Address Failed", "No source company address to map", 0);
                        }                        

                        // Persist mapping - only if patient is saved OK
                        if (FrameworkManager.SaveData(targetPseudoPatient, false, false, null) == SaveResult.Success)
                        {
                            targetPatientGuid = targetPseudoPatient.Guid;
                            OBLogger.WriteOBLog("Saving Mapping", "Created mapping between source company " + sourceCompanyGuid + " + target company " + targetCompanyGuid + " and target pseudopatient " + targetPatientGuid, 0);
                            // The mapping item ID is "Mapping-" followed by the source company
                            // GUID; the three GUID values are stored on it and saved separately.
                            IInformationItem newInfoItem = FrameworkManager.InformationManager.AddItem(companyPatientMappings, "Mapping-" + sourceCompanyGuid, "B1CompanyPatientMapping");
                            newInfoItem.SetValue("SourceCompanyGUID", sourceCompanyGuid);
                            newInfoItem.SetValue("TargetCompanyGUID", targetCompanyGuid);
                            newInfoItem.SetValue("TargetPatientGUID", targetPatientGuid);
                            FrameworkManager.SaveData(newInfoItem);
                        }
                    }
                }
            }

            return targetPatientGuid;
        }

        /// <summary>
        /// Gives the automatic answer to an import conflict: Job and Device become ImportAgain,
        /// Patient and Assessment become Overwrite. Any other type name, a different letter case,
        /// or a null item returns NoAction, which ImportBDX treats as "ask the user".
        /// </summary>
        private ImportItemOption GetImportActionBasedOnItemType(IInformationItem item)
        {
            ImportItemOption importActionOption = ImportItemOption.NoAction;

            if (item != null)
            {
                switch (item.ItemType.Name)
                {
                    case "Job":
                    case "Device":
                        importActionOption = ImportItemOption.ImportAgain;
                        break;
                    case "Patient":
                    case "Assessment":
                        importActionOption = ImportItemOption.Overwrite;
                        break;
                }
            }

            return importActionOption;
        }

        /// <summary>
        /// Sets the session job and device GUIDs from the item itself when its type matches,
        /// otherwise from the nearest ancestor of that type. For the patient, a non-Patient item
        /// uses the first Patient ancestor flagged IsPseudoPatientForB1. For example, an Assessment
        /// under a real patient under a flagged pseudo-patient sets PatientGUID to the
        /// pseudo-patient. A GUID with no match keeps its previous session value.
        /// </summary>
        private void SetSessionValuesFromImportedItem(IInformationItem item)
        {
            OBLogger.WriteOBLog("BDXImport", "Using item to set session GUIDs: " + item.Guid, 0);
            // Explore the item (and its ancestors) to see if any of the object types (Job, Device, Patient) are represeneted
            // If they are, update the session GUID to reflect the type of object being imported

            if (item != null)
            {
                if (item.ItemType.Name == "Job")
                {
                    CurrentSession.JobGUID = item.Guid;
                    OBLogger.WriteOBLog("BDXImport", "Setting Job Session GUID from imported file: " + item.Guid, 0);
                }
                else
                {
                    IInformationItem sourceJobItem = item.FindAncestorOfType("Job");

                    if (sourceJobItem != null)
                    {
                        CurrentSession.JobGUID = sourceJobItem.Guid;
                        OBLogger.WriteOBLog("BDXImport", "Setting Job Session GUID from imported file: " + item.Guid, 0);
                    }
                }

                if (item.ItemType.Name == "Device")
                {
                    CurrentSession.DeviceGUID = item.Guid;
                    OBLogger.WriteOBLog("BDXImport", "Setting Device Session GUID from imported file: " + item.Guid, 0);
                }
                else
                {
                    IInformationItem sourceDeviceItem = item.FindAncestorOfType("Device");

                    if (sourceDeviceItem != null)
                    {
                        CurrentSession.DeviceGUID = sourceDeviceItem.Guid;
                        OBLogger.WriteOBLog("BDXImport", "Setting Device Session GUID from imported file: " + sourceDeviceItem.Guid, 0);
                    }
                }

                // For patient, we need to determine the ancestors of the object item (real patient + maybe pseudo patient)
                // and find the one that is the "pseudo" patient (business partner)
                if (item.ItemType.Name == "Patient")
                {
                    CurrentSession.PatientGUID = item.Guid;
                    OBLogger.WriteOBLog("BDXImport", "Setting Patient Session GUID from imported file: " + item.Guid, 0);
                }
                else
                {
                    // Min 1, Max 3 as we have to deal with cross-company SF patient jobs
                    IList<IInformationItem> sourcePatientItems = item.FindAncestorsOfType("Patient");

                    if (sourcePatientItems != null)
                    {
                        IInformationItem sourceActualPatient = sourcePatientItems.FirstOrDefault(x => x.GetValueAsBool("IsPseudoPatientForB1", false));

                        if (sourceActualPatient != null)
                        {
                            CurrentSession.PatientGUID = sourceActualPatient.Guid;
                            OBLogger.WriteOBLog("BDXImport", "Setting Patient Session GUID from imported file: " + sourceActualPatient.Guid, 0);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Exports the session job and its patient's assessments to a .bd6 file chosen in a save
        /// dialog named after the job ID. If the job is not found, an error box is shown.
        /// Cancelling the dialog returns false.
        /// </summary>
        private bool ExportBDX()
        {
            bool result = false;

            // First, gather the items into a list (Job, Patient, Assessments)
            List<IInformationItem> exportItems = GetItemsToExport();
            IInformationItem jobItem = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

            if (jobItem != null && exportItems.Count > 0)
            {
                // Show File and Save dialog
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Data Station 6 (.bd6)|*.bd6";
                dialog.FileName = jobItem.ID;

                if (dialog.ShowDialog(Window.GetWindow(FrameworkManager.MainWindow) as IWin32Window) == DialogResult.OK)
                {
                    result = ExportItems(exportItems, dialog.FileName);
                }
            }
            else if (jobItem == null)
            {
                System.Windows.MessageBox.Show("Cannot export a job that has no measurement charts", "Export Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return result;
        }

        /// <summary>
        /// The job comes first, then up to four named Assessment items under the job's Patient
        /// ancestor, in the order General, LL, UL, Footcare, so the list holds at most five items.
        /// The patient and device items themselves are not included.
        /// </summary>
        private List<IInformationItem> GetItemsToExport()
        {
            List<IInformationItem> exportItems = new List<IInformationItem>();
            IInformationItem jobItem = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

            if (jobItem != null)
            {
                exportItems.Add(jobItem);

                IInformationItem patientItem = jobItem.FindAncestorOfType("Patient");

                if (patientItem != null)
                {
                    // Trawl beneath patient and add any open and closed assessments
                    IInformationItem generalAssessment = patientItem.GetItem("GeneralAssessment", "Assessment", false);
                    if (generalAssessment != null)
                    {
                        exportItems.Add(generalAssessment);
                    }

                    IInformationItem lowerLimbAssessment = patientItem.GetItem("LLAssessment", "Assessment", false);
                    if (lowerLimbAssessment != null)
                    {
                        exportItems.Add(lowerLimbAssessment);
                    }

                    // The same local is reused for the UL and Footcare lookups.
                    lowerLimbAssessment = patientItem.GetItem("ULAssessment", "Assessment", false);
                    if (lowerLimbAssessment != null)
                    {
                        exportItems.Add(lowerLimbAssessment);
                    }

                    lowerLimbAssessment = patientItem.GetItem("FootcareAssessment", "Assessment", false);
                    if (lowerLimbAssessment != null)
                    {
                        exportItems.Add(lowerLimbAssessment);
                    }
                }
            }

            return exportItems;
        }

        /// <summary>
        /// Returns true once Serialize returns normally; exceptions from it propagate to Run. The
        /// item list is only formatted into a log line when the severity threshold is below 1.
        /// </summary>
        private bool ExportItems(List<IInformationItem> exportItems, string fileName)
        {
            bool result = false;

            if (exportItems != null && exportItems.Count > 0)
            {
                if (OBLogger.LogSeverityLevel < 1)
                {
                    OBLogger.WriteOBLog("DSService", "Exporting following item to " + fileName + " -- " + exportItems, 0);
                }
                new DS6DataExportDS().Serialize(exportItems, fileName, true);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Passes null as the version, unlike OpenContentAtSpecificVersion, which passes the
        /// requested number.
        /// </summary>
        public bool OpenContent(Guid contentDefinitionGUID, bool showImmediately)
        {
            OBLogger.WriteOBLog("DSService", "OpenContent: " + contentDefinitionGUID, 0);

            return FrameworkManager.ShowContent(contentDefinitionGUID, showImmediately, null);
        }

        public bool OpenContentAtSpecificVersion(Guid contentDefinitionGUID, bool showImmediately, int versionNumber)
        {
            OBLogger.WriteOBLog("DSService", "OpenContentAtSpecificVersion: " + contentDefinitionGUID + " Version: " + versionNumber, 0);
            return FrameworkManager.ShowContent(contentDefinitionGUID, showImmediately, versionNumber);
        }

        /// <summary>
        /// Collects every main-editor plugin except the home-tab plugin, compared by reference, and
        /// closes them as a group. The forced path passes true to CheckAndClosePlugins; the other
        /// path uses the save-checking variant. The result is whatever the framework reports.
        /// </summary>
        public bool CloseAllContent(bool forceCloseWithoutSaving)
        {
            OBLogger.WriteOBLog("DSService", "CloseAllContent: (forceClose: " + forceCloseWithoutSaving.ToString() + ")", 0);

            bool result = false;

            // Doing this on a plugin by plugin basis is problematic.  Instead, we'll
            // determine the number of plugins (other than the HomeTab) and attempt to close them.
            // If they save and close OK, we'll record that.

            // Closing original content - we want to close all, excluding the hometab
            IList<IDSPlugin> pluginsToClose = new List<IDSPlugin>();

            foreach (IDSPlugin plugin in FrameworkManager.MainDocumentEditorPluginManager.Plugins)
            {
                if (plugin != FrameworkManager.HomeDocumentEditorPlugin)
                {
                    pluginsToClose.Add(plugin);
                }
            }

            if (forceCloseWithoutSaving)
            {
                result = FrameworkManager.CheckAndClosePlugins(FrameworkManager.MainDocumentEditorPluginManager, pluginsToClose, "Group", true);
            }
            else
            {
                result = FrameworkManager.CheckSaveAndClosePlugins(FrameworkManager.MainDocumentEditorPluginManager, pluginsToClose, "Group");
            }

            return result;
        }

        /// <summary>
        /// Queues the move on the dispatcher of the calling thread and returns at once. It returns
        /// true whether or not the window was brought forward, and even when no framework manager
        /// is set.
        /// </summary>
        public bool BringToFront()
        {
            if (FrameworkManager != null)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(FrameworkManager.BringMainWindowToFront));
            }

            return true;
        }

        /// <summary>
        /// Same queued pattern as BringToFront, and likewise always returns true.
        /// </summary>
        public bool SendToBack()
        {
            if (FrameworkManager != null)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(FrameworkManager.SendMainWindowToBack));
            }
            return true;
        }

        /// <summary>
        /// Prefixes the text with "&gt; ", so "Saving" appears as "&gt; Saving". It always returns
        /// true.
        /// </summary>
        public bool UpdateStatus(string statusMessage)
        {
            FrameworkManager.UpdateStatusBar("> " + statusMessage);

            return true;
        }

        /// <summary>
        /// Passes straight through to the shared manager, so it affects every session.
        /// </summary>
        public bool HomeTabVisible
        {
            get 
            {
                return FrameworkManager.HomeTabVisible; 
            }
            set 
            { 
                FrameworkManager.HomeTabVisible = value; 
            }
        }

        /// <summary>
        /// Returns null with no session; the setter does nothing then.
        /// </summary>
        public string Mode
        {
            get 
            {
                if (CurrentSession != null)
                {
                    return CurrentSession.Mode;
                }
                return null;
            }
            set
            {
                if (CurrentSession != null)
                {
                    CurrentSession.Mode = value;
                }
            }
        }

        /// <summary>
        /// Routes on the category after ToLowerInvariant, while keys in the sub-methods match
        /// case-sensitively. Unknown categories and keys are ignored, and every path returns null.
        /// Order matters: a GUID key must come first. For example, ("B1Patient","PatientGUID",g)
        /// followed by ("b1patient","PatientWeight","72") writes 72 to the patient's
        /// GeneralAssessment. A null category throws.
        /// </summary>
        public object SetValue(string category, string key, object value)
        {
            object setResult = null;

            // Logged at level -1, and the message is only built when the severity threshold is
            // below zero.
            if (OBLogger.LogSeverityLevel < 0)
            {
                OBLogger.WriteOBLog("DSService", "SetValue: " + category + "\\" + key + " = " + value, -1);
            }

            switch (category.ToLowerInvariant())
            {
                case "b1instance":
                    setResult = SetValueB1Instance(key, value);
                    break;
                case "b1patient":
                    setResult = SetValueB1Patient(key, value);
                    break;
                case "b1job":
                    setResult = SetValueB1Job(key, value);
                    break;
                case "b1device":
                    setResult = SetValueB1Device(key, value);
                    break;
                case "b1company":
                    setResult = SetValueB1Company(key, value);
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// InstanceGUID marks the ApplicationState item with the instance GUID and B1Mode true. The
        /// six job-type keys go to the session device's B1Specification item. Language goes to the
        /// manager. WarehouseType becomes null when the value is not a string.
        /// </summary>
        private object SetValueB1Instance(string key, object value)
        {
            object setResult = null;

            IInformationManager infoMng = FrameworkManager.InformationManager;

            switch (key)
            {
                case "InstanceGUID":
                    IInformationItem appstate = infoMng.RootItem.GetItem("ApplicationState", "ApplicationState", false);

                    appstate.SetValue("B1InstanceGUID", value);
                    appstate.SetValue("B1Mode", true);
                    break;
                case "B1JobType":
                case "B1AmputationLevel":
                case "B1SystemType":
                case "B1SocketSupply":
                case "B1CosmesisSupply":
                case "B1SeatingSupply":
                    SetValueB1JobType(key, value);
                    break;
                case "Language":
                    FrameworkManager.Language = value as string;
                    break;
                case "WarehouseType":
                    WarehouseType = value as string;
                    OBLogger.WriteOBLog("WarehouseType Set", "Set to: " + WarehouseType, 0);
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// Does nothing until a DeviceGUID has been set and found. The value is stored under the
        /// incoming key name, for example "B1SystemType", on a B1Specification item created if
        /// missing.
        /// </summary>
        private void SetValueB1JobType(string key, object value)
        {
            IInformationManager infoMng = FrameworkManager.InformationManager;

            if (CurrentSession.DeviceGUID != Guid.Empty)
            {
                IInformationItem device = infoMng.GetItem(CurrentSession.DeviceGUID);

                if (device != null)
                {
                    IInformationItem b1definition = GetOrCreateInformationItem(device, "B1Specification", "B1Data");
                    b1definition.SetValue(key, value);
                }
            }
        }

        /// <summary>
        /// The (Guid) unboxing cast needs an actual Guid; GUID text sent as a string throws
        /// InvalidCastException.
        /// </summary>
        private object SetValueB1Job(string key, object value)
        {
            object setResult = null;

            IInformationManager infoMng = FrameworkManager.InformationManager;

            switch (key)
            {
                case "JobGUID":
                    CurrentSession.JobGUID = (Guid)value;
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// Same unboxing rule as SetValueB1Job. The GUID is only recorded here; it is not checked
        /// against the store.
        /// </summary>
        private object SetValueB1Company(string key, object value)
        {
            object setResult = null;

            IInformationManager infoMng = FrameworkManager.InformationManager;

            switch (key)
            {
                case "CompanyGUID":
                    CurrentSession.CompanyGUID = (Guid)value;
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// DeviceGUID is recorded without a lookup. Side needs that GUID set and found first.
        /// </summary>
        private object SetValueB1Device(string key, object value)
        {
            object setResult = null;

            IInformationManager infoMng = FrameworkManager.InformationManager;

            switch (key)
            {
                case "DeviceGUID":
                    CurrentSession.DeviceGUID = (Guid)value;
                    break;
                // Convert.ToInt32 accepts numeric types or numeric strings. 1 sets left true and
                // right false, 2 the reverse, and any other number leaves both flags as they were.
                // GetDeviceValuesForReturn reads these back as 1, 2 or 0.
                case "Side":
                    if (CurrentSession.DeviceGUID != Guid.Empty)
                    {
                        IInformationItem device = infoMng.GetItem(CurrentSession.DeviceGUID);

                        if (device != null)
                        {
                            IInformationItem deviceInfo = GetOrCreateInformationItem(device, "DeviceInfo", "GeneralInfo");
                            if (deviceInfo != null)
                            {
                                int intValue = Convert.ToInt32(value);
                                if (intValue == 1)
                                {
                                    deviceInfo.SetValue("SideLeft", true);
                                    deviceInfo.SetValue("SideRight", false);
                                }
                                else if (intValue == 2)
                                {
                                    deviceInfo.SetValue("SideLeft", false);
                                    deviceInfo.SetValue("SideRight", true);
                                }
                            }
                        }
                    }
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// The Patient ancestor of the session job wins over PatientGUID. PatientGUID is used only
        /// when the session job is not found, so values can land on a different patient from the
        /// one PatientGUID names.
        /// </summary>
        private IInformationItem GetActualPatientForSessionJob()
        {
            IInformationItem result;

            IInformationItem currentSessionJob = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

            if (currentSessionJob != null)
            {
                result = currentSessionJob.FindAncestorOfType("Patient");
            }
            else
            {
                result = FrameworkManager.InformationManager.GetItem(CurrentSession.PatientGUID);
            }



            return result;
        }

        /// <summary>
        /// Every key except PatientGUID requires a non-empty PatientGUID, even though the target
        /// patient may come from the job instead. Weight and height go through Convert.ToInt32, so
        /// 72.5 becomes 72 and 73.5 becomes 74, while the string "72.5" throws FormatException. DOB
        /// is parsed with the invariant culture, for example "1970-01-31".
        /// </summary>
        private object SetValueB1Patient(string key, object value)
        {
            object setResult = null;

            IInformationManager infoMng = FrameworkManager.InformationManager;
          
            switch (key)
            {
                case "PatientGUID":
                    CurrentSession.PatientGUID = (Guid)value;
                    break;
                case "PatientWeight":
                    if(CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            IInformationItem genAssItem = GetOrCreateInformationItem(patient, "GeneralAssessment", "Assessment");
                            genAssItem.SetValue("PatientWeight", Convert.ToInt32(value));
                        }
                    }
                    break;
                case "PatientHeight":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            IInformationItem genAssItem = GetOrCreateInformationItem(patient, "GeneralAssessment", "Assessment");
                            genAssItem.SetValue("PatientHeight", Convert.ToInt32(value));
                        }
                    }
                   break;
                case "PatientDOB":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            patient.SetValue("DOB", Convert.ToDateTime(value, CultureInfo.InvariantCulture));
                        }
                    }
                   break;
                case "InsuranceNo":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();
                        if (patient != null)
                        {
                            patient.SetValue("InsuranceNumber", value as string);
                        }
                    }
                   break;
                case "PatientID":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            string idValue = value as string;
                            // An empty or non-string value leaves the existing patient ID
                            // unchanged.
                            if (!String.IsNullOrEmpty(idValue))
                            {
                                patient.ID = idValue;
                            }
                        }
                    }
                    break;
                case "PatientMobility":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            IInformationItem assInfoItem = GetOrCreateInformationItem(patient, "GeneralAssessment", "Assessment");

                            // Exactly one of Mobility1 to Mobility4 becomes true for values 1 to
                            // 4, and the raw number is stored too. With 3, Mobility3 is true and
                            // Mobility is 3. With 5, all four flags are false and Mobility is 5.
                            int intValue = Convert.ToInt32(value);
                            assInfoItem.SetValue("Mobility1", intValue == 1);
                            assInfoItem.SetValue("Mobility2", intValue == 2);
                            assInfoItem.SetValue("Mobility3", intValue == 3);
                            assInfoItem.SetValue("Mobility4", intValue == 4);
                            assInfoItem.SetValue("Mobility", intValue);
                        }
                    }
                    break;
                // Creates the LL, UL and Footcare assessments when missing, which also makes
                // GetItemsToExport include them. Only sets AmpSideLeft or AmpSideRight to true;
                // neither flag is cleared here, so sending 1 and then 2 leaves both true.
                case "Side":
                    if (CurrentSession.PatientGUID != Guid.Empty)
                    {
                        IInformationItem patient = GetActualPatientForSessionJob();

                        if (patient != null)
                        {
                            IInformationItem assInfoItem = GetOrCreateInformationItem(patient, "LLAssessment", "Assessment");
                            if (assInfoItem != null)
                            {
                                int intValue = Convert.ToInt32(value);
                                if (intValue == 1)
                                {
                                    assInfoItem.SetValue("AmpSideLeft", true);
                                }
                                else if (intValue == 2)
                                {
                                    assInfoItem.SetValue("AmpSideRight", true);
                                }
                            }

                            assInfoItem = GetOrCreateInformationItem(patient, "ULAssessment", "Assessment");
                            if (assInfoItem != null)
                            {
                                int intValue = Convert.ToInt32(value);
                                if (intValue == 1)
                                {
                                    assInfoItem.SetValue("AmpSideLeft", true);
                                }
                                else if (intValue == 2)
                                {
                                    assInfoItem.SetValue("AmpSideRight", true);
                                }
                            }

                            assInfoItem = GetOrCreateInformationItem(patient, "FootcareAssessment", "Assessment");
                            if (assInfoItem != null)
                            {
                                int intValue = Convert.ToInt32(value);
                                if (intValue == 1)
                                {
                                    assInfoItem.SetValue("AmpSideLeft", true);
                                }
                                else if (intValue == 2)
                                {
                                    assInfoItem.SetValue("AmpSideRight", true);
                                }
                            }
                        }
                    }
                    break;
            }

            return setResult;
        }

        /// <summary>
        /// Looks up the child by ID and type and adds it through the information manager when
        /// absent; the result is not saved here.
        /// </summary>
        private IInformationItem GetOrCreateInformationItem(IInformationItem parentItem, string itemID, string itemType)
        {
            IInformationItem itemFind = parentItem.GetItem(itemID, itemType, false);

            if (itemFind == null)
            {
                // create the B1 information item
                itemFind = FrameworkManager.InformationManager.AddItem(parentItem, itemID, itemType);
            }

            return itemFind;
        }

        /// <summary>
        /// Builds six patient, device, company, job and content dictionaries plus the legacy
        /// orderables. Each dictionary is empty when its session GUID is unset or its item is
        /// missing. For example, with only CompanyGUID set, DSCompany holds {"CompanyGUID": g}, and
        /// both content dictionaries are empty with no "Count" key, because the filler only runs
        /// when the patient or job is found.
        /// </summary>
        private DSReturnData GetValuesForReturn()
        {
            DSReturnData returnData = new DSReturnData();

            // Make buffer of data
            Dictionary<string, Dictionary<string, object>> returnDataMerge = new Dictionary<string, Dictionary<string, object>>();

            // === GET DSPatient Data ==== //
            Dictionary<string, object> patientDataReturn = GetPatientValuesForReturn();
            returnDataMerge["DSPatient"] = patientDataReturn;

            // === GET DSDevice Data ==== //
            Dictionary<string, object> deviceDataReturn = GetDeviceValuesForReturn();
            returnDataMerge["DSDevice"] = deviceDataReturn;

            // === GET DSCompany Data ==== //
            Dictionary<string, object> companyDataReturn = GetCompanyValuesForReturn();
            returnDataMerge["DSCompany"] = companyDataReturn;

            // === GET DSJob Data ==== //
            Dictionary<string, object> jobDataReturn = GetJobValuesForReturn();
            returnDataMerge["DSJob"] = jobDataReturn;

            // === GET DSPatientContent Data ==== //
            Dictionary<string, object> patientContentDataReturn = GetPatientContentDefinitionsForReturn();
            returnDataMerge["DSPatientContent"] = patientContentDataReturn;

            // === GET DSJobContent Data ==== //
            Dictionary<string, object> jobContentDataReturn = GetJobContentDefinitionsForReturn();
            returnDataMerge["DSJobContent"] = jobContentDataReturn;

            // Legacy orderable data
            Dictionary<string, Dictionary<string, object>> orderablesReturn = GetLegacyOrderableItemsForReturn();
            

            // Save the new list to the returnData object
            returnData.MainReturnData = returnDataMerge;
            returnData.OrderableItemsReturnData = orderablesReturn;

            return returnData;
        }

        /// <summary>
        /// Uses the session job, picks its most recent legacy order definition, and follows
        /// LegacyOrderData and then OrderedItems down to the packages. Each package becomes an
        /// entry keyed by its ID, holding ArticleNumber, Quantity (default 1) and IsSFItem (default
        /// false). Two packages with the same ID make Add throw.
        /// </summary>
        private Dictionary<string, Dictionary<string, Object>> GetLegacyOrderableItemsForReturn()
        {
            Dictionary<string, Dictionary<string, object>> result = new Dictionary<string, Dictionary<string, object>>();

            IInformationItem device = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

            if (device != null)
            {
                IInformationItem orderDefItem = GetMostRecentLegacyOrderItemForJob(device);

                // If there is a legacy order definition instance
                if (orderDefItem != null)
                {
                    // Get the legacy order data
                    IInformationItem legacyOrderData = orderDefItem.GetItem("LegacyOrderData", "LegacyBlobData", false);

                    
                    if (legacyOrderData != null)
                    {
                        IInformationItem orderablesCollection = legacyOrderData.GetItem("OrderedItems", "LegacyBlobDataPackageGroup", false);

                        if (orderablesCollection != null)
                        {
                            orderablesCollection.EnsurePropertiesArePopulated();

                            foreach (IInformationItem orderableItem in orderablesCollection.FindMatchingItems(null, "LegacyBlobDataPackage", false))
                            {
                                Dictionary<string, Object> packageProps = new Dictionary<string, object>();

                                packageProps["ItemArticleNumber"] = orderableItem.GetValueAsString("ArticleNumber");
                                packageProps["ItemDefaultQuantity"] = orderableItem.GetValueAsInt("Quantity", 1);
                                packageProps["IsSFItem"] = orderableItem.GetValueAsBool("IsSFItem", false); 
                                result.Add(orderableItem.ID, packageProps);
                            }
                        }
                    }


                    

                }
            }

            return result;
        }

        /// <summary>
        /// The legacy order info items are stored below the job item as separate items, so we have always to find the most up-to-date one
        /// the most up-to-date one has the highest order ID value
        /// </summary>
        /// <param name="jobInformationItem"></param>
        /// <returns></returns>
        private IInformationItem GetMostRecentLegacyOrderItemForJob(IInformationItem jobInformationItem)
        {
            IInformationItem result = null;

            // Definitions without an OrderID read as int.MinValue and are never chosen, because
            // the comparison is strict. Ties keep the first found: for OrderIDs 3, 7, 7 the first
            // 7 wins.
            int currentOrderId = int.MinValue;

            foreach (IInformationItem orderDefinition in jobInformationItem.FindMatchingItems(null, "LegacyOrderDefinition"))
            {
                int orderID = orderDefinition.GetValueAsInt("OrderID", int.MinValue);

                if (orderID > currentOrderId)
                {
                    currentOrderId = orderID;
                    result = orderDefinition;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses PatientGUID directly, which may be the pseudo-patient, rather than the patient
        /// above the job.
        /// </summary>
        private Dictionary<string, object> GetPatientContentDefinitionsForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            IInformationItem patient = FrameworkManager.InformationManager.GetItem(CurrentSession.PatientGUID);

            if (patient != null)
            {
                IList<IInformationItem> contentDefinitionItems = patient.FindMatchingItems(null, "ContentDefinition", false);
                FillDSContentDefinitionData(contentDefinitionItems, returnDictionary);
            }

            return returnDictionary;
        }

        /// <summary>
        /// Reads content definitions directly under the session job item.
        /// </summary>
        private Dictionary<string, object> GetJobContentDefinitionsForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            IInformationItem device = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

            if (device != null)
            {
                IList<IInformationItem> contentDefinitionItems = device.FindMatchingItems(null, "ContentDefinition", false);
                FillDSContentDefinitionData(contentDefinitionItems, returnDictionary);
            }

            return returnDictionary;
        }

        /// <summary>
        /// Flattens the definitions into indexed keys. With two definitions, the first having one
        /// saved version, the keys are "Content0Guid", "Content0Type", "Content0Indicator",
        /// "Content0Description", "Content0Version0VersionNumber" and so on, "Content0VersionCount"
        /// = 1, then the "Content1..." keys, and "Count" = 2. The Indicator key is filled from the
        /// Indication property.
        /// </summary>
        private void FillDSContentDefinitionData(IList<IInformationItem> contentDefinitionItems, Dictionary<string, object> dsContentData)
        {
            int countContentDefinition = 0;

            // Find all ContentDefinition items

            foreach (IInformationItem contentDefinition in contentDefinitionItems)
            {
                dsContentData[String.Concat("Content", countContentDefinition, "Guid")] = contentDefinition.Guid;

                dsContentData[String.Concat("Content", countContentDefinition, "Type")] = contentDefinition.GetValueAsString("Type", "");
                dsContentData[String.Concat("Content", countContentDefinition, "Indicator")] = contentDefinition.GetValueAsString("Indication", "");
                dsContentData[String.Concat("Content", countContentDefinition, "Description")] = contentDefinition.GetValueAsString("Description", "");

                string attributesXML = GetContentAttributesXML(contentDefinition);

                if (attributesXML != null)
                {
                    dsContentData[String.Concat("Content", countContentDefinition, "Attributes")] = attributesXML;
                }

                // Find all ContentDefinitionSetSummary items
                IList<IInformationItem> setItems = contentDefinition.FindMatchingItems(null, "ContentDefinitionSetSummary", true);

                if (setItems != null)
                {
                    int countSetItem = 0;

                    foreach (IInformationItem setItem in setItems)
                    {
                        dsContentData[String.Concat("Content", countContentDefinition, "Version", countSetItem, "VersionNumber")] = setItem.GetValueAsInt("SetVersion", 0);

                        // The version date falls back from SignatureDate to SaveDate to
                        // DateTime.MinValue. The unboxing casts throw if a stored value is not a
                        // DateTime.
                        DateTime dateToReturn = (DateTime)setItem.GetValue("SignatureDate", DateTime.MinValue);

                        if (dateToReturn == DateTime.MinValue)
                        {
                            dateToReturn = (DateTime)setItem.GetValue("SaveDate", DateTime.MinValue);
                        }
                        
                        dsContentData[String.Concat("Content", countContentDefinition, "Version", countSetItem, "VersionDate")] = dateToReturn;
                        dsContentData[String.Concat("Content", countContentDefinition, "Version", countSetItem, "UserName")] = setItem.GetValueAsString("SignerUserName", "");
                        dsContentData[String.Concat("Content", countContentDefinition, "Version", countSetItem, "Remarks")] = setItem.GetValueAsString("VersionRemarks", "");

                        countSetItem++;
                    }

                    dsContentData[String.Concat("Content", countContentDefinition, "VersionCount")] = countSetItem;
                }

                countContentDefinition++;
            }

            dsContentData["Count"] = countContentDefinition;
        }

        /// <summary>
        /// Turns the definition's Attributes item into a one-row DataTable named "Attributes", with
        /// one column per property that has a value, typed by that property's ValueType. The table
        /// is then written out with WriteXml. Returns null when there is no Attributes item; when
        /// it exists but no property has a value, the row has no columns.
        /// </summary>
        private string GetContentAttributesXML(IInformationItem contentDefinitionItem)
        {
            string result = null;

            IInformationItem attributesItem = contentDefinitionItem.GetItem("Attributes", "ContentAttributes", false);

            if (attributesItem != null)
            {
                DataTable table = new DataTable("Attributes");

                foreach (IItemProperty prop in attributesItem.Properties.Values)
                {
                    if (prop.HasValue)
                    {
                        // The column type comes from the property's ValueType, so it must be a
                        // type DataTable can hold; the second loop fills the row using the same
                        // HasValue filter so every value has a column.
                        table.Columns.Add(prop.Name, prop.ValueType);
                    }
                }

                DataRow dataRow = table.NewRow();

                foreach (IItemProperty prop in attributesItem.Properties.Values)
                {
                    if (prop.HasValue)
                    {
                        dataRow[prop.Name] = prop.Value;
                    }
                }

                table.Rows.Add(dataRow);

                StringWriter writer = new StringWriter();

                table.WriteXml(writer);

                result = writer.ToString();
            }

            return result;
        }

        /// <summary>
        /// Works in two passes. The session patient supplies name, insurance number, ID and the
        /// PatientAddress fields. Then the Patient above the session job supplies the Original*
        /// fields and the GeneralAssessment values. PatientGUID is echoed whenever it is set, even
        /// if the item is not found.
        /// </summary>
        private Dictionary<string, object> GetPatientValuesForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();
            IInformationItem patient = FrameworkManager.InformationManager.GetItem(CurrentSession.PatientGUID);
            
            // Dead simple at the moment as there is no UI to choose between original + business partner
            if (CurrentSession.PatientGUID != Guid.Empty)
            {
                returnDictionary["PatientGUID"] = CurrentSession.PatientGUID;
            }

            if (patient != null)
            {
                OBLogger.WriteOBLog("Getting Patient Values for Return", "Patient/Business Partner data from DS Patient " + patient.Guid, 0);

                // Values from B1 patient (=DS Company)
                returnDictionary["LastName"] = patient.GetValue("LastName");
                returnDictionary["FirstName"] = patient.GetValue("FirstName");
                returnDictionary["InsuranceNo"] = patient.GetValue("InsuranceNumber");
                returnDictionary["PatientID"] = patient.ID;

                IInformationItem b1patientaddress = patient.GetItem("PatientAddress", "Address", false);

                if (b1patientaddress != null)
                {
                    returnDictionary["AddressLine1"] = b1patientaddress.GetValue("AddressLine1");
                    returnDictionary["AddressLine2"] = b1patientaddress.GetValue("AddressLine2");
                    returnDictionary["City"] = b1patientaddress.GetValue("City");
                    returnDictionary["StateCounty"] = b1patientaddress.GetValue("StateCounty");
                    returnDictionary["PostcodeZIP"] = b1patientaddress.GetValue("PostcodeZIP");
                    returnDictionary["Country"] = b1patientaddress.GetValue("Country");

                    if (String.IsNullOrEmpty(b1patientaddress.GetValueAsString("PhoneBusiness", null)))
                    {
                        b1patientaddress.GetValueAsString("Phone1");
                    }
                    if (String.IsNullOrEmpty(b1patientaddress.GetValueAsString("PhonePrivate", null)))
                    {
                        b1patientaddress.GetValueAsString("Phone2");
                    }

                    returnDictionary["Phone1"] = b1patientaddress.GetValue("Phone1");
                    returnDictionary["Phone2"] = b1patientaddress.GetValue("Phone2");
                    returnDictionary["Fax"] = b1patientaddress.GetValue("Fax");
                }

                // Find actual patient in case we are SF + dealing with the pseudopatient
                IInformationItem patientMasterData = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);

                if (patientMasterData != null)
                {
                    patient = patientMasterData.FindAncestorOfType("Patient");
                }

                if (patient != null)
                {
                    OBLogger.WriteOBLog("Getting Patient Values for Return", "Patient height/weight/etc. data from DS Patient " + patient.Guid + " - " + patient.ToString(), 0);

                    IInformationItem assessmentInfoGeneral = patient.GetItem("GeneralAssessment", "Assessment", false);

                    returnDictionary["OriginalPatientID"] = patient.ID;
                    returnDictionary["OriginalPatientLastName"] = patient.GetValue("LastName");
                    returnDictionary["OriginalPatientFirstName"] = patient.GetValue("FirstName");

                    if (assessmentInfoGeneral != null)
                    {
                        returnDictionary["PatientWeight"] = assessmentInfoGeneral.GetValue("PatientWeight");
                        returnDictionary["PatientHeight"] = assessmentInfoGeneral.GetValue("PatientHeight");

                        // Allergies and InfectiousDiseases are null unless their Has flags are
                        // true. PatientDOB is only returned when a GeneralAssessment exists, since
                        // it sits inside that block.
                        bool containsAllergies = assessmentInfoGeneral.GetValueAsBool("HasAllergies", false);

                        if (containsAllergies)
                        {
                            returnDictionary["Allergies"] = assessmentInfoGeneral.GetValue("Allergies");
                        }
                        else
                        {
                            returnDictionary["Allergies"] = null;
                        }

                        bool containsCommunicableDiseases = assessmentInfoGeneral.GetValueAsBool("HasCommunicableDiseases", false);

                        if (containsCommunicableDiseases)
                        {
                            returnDictionary["InfectiousDiseases"] = assessmentInfoGeneral.GetValue("CommunicableDiseases");
                        }
                        else
                        {
                            returnDictionary["InfectiousDiseases"] = null;
                        }

                        int patientMobility = assessmentInfoGeneral.GetValueAsInt("Mobility", 0);
                        returnDictionary["PatientMobility"] = patientMobility;
                        returnDictionary["PatientDOB"] = patient.GetValueAsDateTime("DOB", DateTime.MinValue);
                    }
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// Side is 1 when SideLeft is set, 2 when only SideRight is set, and 0 when neither is set
        /// or DeviceInfo has no values. SideLeft wins if both are true.
        /// </summary>
        private Dictionary<string, object> GetDeviceValuesForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();
            IInformationItem device = FrameworkManager.InformationManager.GetItem(CurrentSession.DeviceGUID);
            if (CurrentSession.DeviceGUID != Guid.Empty)
            {
                returnDictionary["DeviceGUID"] = CurrentSession.DeviceGUID;
            }

            if (device != null)
            {
                IInformationItem deviceInfo = device.GetItem("DeviceInfo", "GeneralInfo", false);
                if (deviceInfo != null)
                {
                    // Side - we save 1 for left, 2 for right, which maps directly to the what
                    // DS expected for a long time so we can use this directly.
                    int intSide = 0;

                    if (deviceInfo.GetValueAsBool("SideLeft", false))
                    {
                        intSide = 1;
                    }
                    else if (deviceInfo.GetValueAsBool("SideRight", false))
                    {
                        intSide = 2;
                    }

                    returnDictionary["Side"] = intSide;
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// Only the company GUID is echoed, and only when it is non-empty.
        /// </summary>
        private Dictionary<string, object> GetCompanyValuesForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();
            IInformationItem company = FrameworkManager.InformationManager.GetItem(CurrentSession.CompanyGUID);
            if (CurrentSession.CompanyGUID != Guid.Empty)
            {
                returnDictionary["CompanyGUID"] = CurrentSession.CompanyGUID;
            }

            return returnDictionary;
        }

        /// <summary>
        /// Only the job GUID is echoed, and only when it is non-empty.
        /// </summary>
        private Dictionary<string, object> GetJobValuesForReturn()
        {
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            IInformationItem job = FrameworkManager.InformationManager.GetItem(CurrentSession.JobGUID);
            if (CurrentSession.JobGUID != Guid.Empty)
            {
                returnDictionary["JobGUID"] = CurrentSession.JobGUID;
            }

            return returnDictionary;
        }

        /// <summary>
        /// Offers an AddContent action to each application-information plugin in order, and the
        /// first success wins. It returns Guid.Empty when none succeed. B1ContentIndication is
        /// written to ApplicationState after every attempt, before the result is checked. When
        /// openContent is set, OpenContent's bool result is ignored.
        /// </summary>
        public Guid CreateContent(Guid targetGuid, string contentType, string contentTypeIndication, bool openContent, bool showImmediately)
        {
            Guid contentDefinitionGuid = Guid.Empty;

            OBLogger.WriteOBLog("DSService", "CreateContent: " + contentType + " - " + contentTypeIndication, 0);

            foreach (IDSPlugin plugin in FrameworkManager.ApplicationInformationPluginManager.OrderedPlugins)
            {
                OBLogger.WriteOBLog("DSService", "CreateContent - calling " + plugin, 0);
                IDSPluginAction action = plugin.CreateAction("AddContent");
                action.SetActionDataValue("ContentType", contentType);
                action.SetActionDataValue("ContentTypeIndication", contentTypeIndication);
                action.SetActionDataValue("TargetGuid", targetGuid);

                IDSPluginActionResponse dsResponse = plugin.PerformAction(action);
                // work out which type of item this is and set the additionalinfo depending on that

                IInformationItem appState = FrameworkManager.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false);
                appState.SetValue("B1ContentIndication", contentTypeIndication);

                if (dsResponse.Result == ActionResult.Success)
                {
                    contentDefinitionGuid = (Guid)dsResponse.GetResponseDataValue("ContentDefinitionGuid", Guid.Empty);
                    OBLogger.WriteOBLog("DSService", "CreateContent: " + contentType + " - " + contentTypeIndication + " - successfully created with GUID " + contentDefinitionGuid, 0);

                    if (openContent)
                    {
                        OpenContent(contentDefinitionGuid, showImmediately);
                    }

                    break;
                }
            }

            return contentDefinitionGuid;
        }

        /// <summary>
        /// The type name must match exactly, including letter case; an unknown GUID gives false.
        /// </summary>
        private bool ItemOfTypeExists(Guid itemGuid, string itemType)
        {
            IInformationItem itemToCheck = FrameworkManager.InformationManager.GetItem(itemGuid);

            if (itemToCheck != null && itemToCheck.ItemType.Name == itemType)
            {
                return true;
            }

            return false;
        }

        public bool PatientExists(Guid patientGuid)
        {
            return ItemOfTypeExists(patientGuid, "Patient");
        }

        public bool DeviceExists(Guid deviceGuid)
        {
            return ItemOfTypeExists(deviceGuid, "Device");
        }

        public bool CompanyExists(Guid companyGuid)
        {
            return ItemOfTypeExists(companyGuid, "Company");
        }

        public bool JobExists(Guid jobGuid)
        {
            return ItemOfTypeExists(jobGuid, "Job");
        }

        /// <summary>
        /// The caller chooses the GUID through CreateNewItem before attaching, whereas CreateJob
        /// lets AddItem assign one. The result is true whenever the device exists. Neither method
        /// calls SaveData; both mark the job CreatedByDSService and refresh the home tab lists.
        /// </summary>
        public bool CreateJobWithGuid(System.Guid deviceGuid, System.Guid jobGuid, string jobID)
        {
            OBLogger.WriteOBLog("DSService", "Create job " + jobGuid + ":" + jobID + " for device " + deviceGuid, 0);

            bool result = false;

            IInformationItem device = FrameworkManager.InformationManager.GetItem(deviceGuid);
            if (device != null)
            {
                IInformationItem job = FrameworkManager.InformationManager.CreateNewItem(jobGuid, jobID, "Job");
                FrameworkManager.InformationManager.AddItem(device, job);

                // Flag as created by this service
                job.SetValue("CreatedByDSService", true);
                
                FrameworkManager.RefreshHomeTabLists();
                OBLogger.WriteOBLog("Job created", "Job " + jobGuid + ":" + jobID + " for device " + deviceGuid, 0);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns Guid.Empty when the device is missing or AddItem returns null; otherwise the new
        /// job's assigned GUID.
        /// </summary>
        public Guid CreateJob(System.Guid deviceGuid, string jobID)
        {
            OBLogger.WriteOBLog("DSService", "Create job " + jobID + " for device " + deviceGuid, 0);

            Guid result = Guid.Empty;

            IInformationItem device = FrameworkManager.InformationManager.GetItem(deviceGuid);
            if (device != null)
            {
                IInformationItem job = FrameworkManager.InformationManager.AddItem(device, jobID, "Job");

                if (job != null)
                {
                    result = job.Guid;
                    OBLogger.WriteOBLog("Job created", "Job " + result + ":" + jobID + " for device " + deviceGuid, 0);

                    // Flag as created by this service
                    job.SetValue("CreatedByDSService", true);

                    FrameworkManager.RefreshHomeTabLists();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true whenever the patient exists. The device gets the caller's GUID and
        /// DeviceType and the CreatedByDSService flag, with no SaveData call.
        /// </summary>
        public bool CreateDeviceWithGuid(System.Guid patientGuid, System.Guid deviceGuid, string deviceID, string deviceType)
        {
            OBLogger.WriteOBLog("DSService", "Create device " + deviceGuid + ":" + deviceID + " for patient " + patientGuid, 0);

            bool result = false;

            IInformationItem patient = FrameworkManager.InformationManager.GetItem(patientGuid);
            if (patient != null)
            {
                IInformationItem device = FrameworkManager.InformationManager.CreateNewItem(deviceGuid, deviceID, "Device");
                FrameworkManager.InformationManager.AddItem(patient, device);

                device.SetValue("DeviceType", deviceType);

                // Flag as created by this service
                device.SetValue("CreatedByDSService", true);

                FrameworkManager.RefreshHomeTabLists();
                OBLogger.WriteOBLog("Device created", "Device " + deviceGuid + ":" + deviceID + " for patient " + patientGuid, 0);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns Guid.Empty when the patient is missing or AddItem returns null; otherwise the
        /// assigned device GUID.
        /// </summary>
        public Guid CreateDevice(System.Guid patientGuid, string deviceID, string deviceType)
        {
            OBLogger.WriteOBLog("DSService", "Create device " + deviceID + " for device " + patientGuid, 0);

            Guid result = Guid.Empty;

            IInformationItem patient = FrameworkManager.InformationManager.GetItem(patientGuid);
            if (patient != null)
            {
                IInformationItem device = FrameworkManager.InformationManager.AddItem(patient, deviceID, "Device");

                if (device != null)
                {
                    result = device.Guid;
                    OBLogger.WriteOBLog("Device created", "Device " + result + ":" + deviceID + " for patient " + patientGuid, 0);

                    // Flag as created by this service
                    device.SetValue("CreatedByDSService", true);

                    device.SetValue("DeviceType", deviceType);

                    FrameworkManager.RefreshHomeTabLists();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true whenever the company exists. The patient gets the caller's GUID, names and
        /// the CreatedByDSService flag, with no SaveData call.
        /// </summary>
        public bool CreatePatientWithGuid(System.Guid companyGuid, System.Guid patientGuid, string patientID, string lastName, string firstName)
        {
            OBLogger.WriteOBLog("DSService", "Create patient " + patientGuid + ":" + patientID + " " + lastName + " " + firstName + " for company " + companyGuid, 0);

            bool result = false;

            IInformationItem company = FrameworkManager.InformationManager.GetItem(companyGuid);
            if (company != null)
            {
                IInformationItem patient = FrameworkManager.InformationManager.CreateNewItem(patientGuid, patientID, "Patient");
                FrameworkManager.InformationManager.AddItem(company, patient);

                // Flag as created by this service
                patient.SetValue("CreatedByDSService", true);

                patient.SetValue("LastName", lastName);
                patient.SetValue("FirstName", firstName);

                FrameworkManager.RefreshHomeTabLists();
                OBLogger.WriteOBLog("Patient created", "Patient " + patientGuid + ":" + patientID + " for company " + companyGuid, 0);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns Guid.Empty when the company is missing or AddItem returns null; otherwise the
        /// assigned patient GUID.
        /// </summary>
        public Guid CreatePatient(System.Guid companyGuid, string patientID, string lastName, string firstName)
        {
            OBLogger.WriteOBLog("DSService", "Create patient " + patientID + " " + lastName + " " + firstName + " for company " + companyGuid, 0);

            Guid result = Guid.Empty;

            IInformationItem company = FrameworkManager.InformationManager.GetItem(companyGuid);
            if (company != null)
            {
                IInformationItem patient = FrameworkManager.InformationManager.AddItem(company, patientID, "Patient");

                if (patient != null)
                {
                    result = patient.Guid;
                    OBLogger.WriteOBLog("Patient created", "Patient " + result + ":" + patientID + " for company " + companyGuid, 0);

                    // Flag as created by this service
                    patient.SetValue("CreatedByDSService", true);

                    patient.SetValue("LastName", lastName);
                    patient.SetValue("FirstName", firstName);

                    FrameworkManager.RefreshHomeTabLists();
                }
            }

            return result;
        }

        /// <summary>
        /// Companies go under the site root's "Companies" item. The method returns false only when
        /// that container is missing.
        /// </summary>
        public bool CreateCompanyWithGuid(System.Guid companyGuid, string companyID, string companyName)
        {
            OBLogger.WriteOBLog("DSService", "Create company " + companyGuid + ":" + companyID + " " + companyName, 0);

            bool result = false;

            IInformationItem companies = FrameworkManager.InformationManager.SiteRootItem.GetItem("Companies", "Companies", false);
            if (companies != null)
            {
                IInformationItem company = FrameworkManager.InformationManager.CreateNewItem(companyGuid, companyID, "Company");
                FrameworkManager.InformationManager.AddItem(companies, company);

                // Flag as created by this service
                company.SetValue("CreatedByDSService", true);

                company.SetValue("Name", companyName);

                FrameworkManager.RefreshHomeTabLists();
                OBLogger.WriteOBLog("Company created", "Company " + companyGuid + ":" + companyID, 0);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns Guid.Empty when the Companies container is missing or AddItem returns null;
        /// otherwise the assigned company GUID.
        /// </summary>
        public Guid CreateCompany(string companyID, string companyName)
        {
            OBLogger.WriteOBLog("DSService", "Create company " + companyID + " " + companyName, 0);

            Guid result = Guid.Empty;

            IInformationItem companies = FrameworkManager.InformationManager.SiteRootItem.GetItem("Companies", "Companies", false);
            if (companies != null)
            {
                IInformationItem company = FrameworkManager.InformationManager.AddItem(companies, companyID, "Company");

                if (company != null)
                {
                    result = company.Guid;

                    // Flag as created by this service
                    company.SetValue("CreatedByDSService", true);

                    OBLogger.WriteOBLog("Company created", "Company " + result + ":" + companyID, 0);

                    company.SetValue("Name", companyName);

                    FrameworkManager.RefreshHomeTabLists();
                }
            }

            return result;
        }

        /// <summary>
        /// Asks each main-editor plugin for its content definition and returns true at the first
        /// match. Plugins whose action does not succeed are skipped.
        /// </summary>
        public bool IsContentOpen(Guid contentDefinition)
        {
            bool result = false;
            OBLogger.WriteOBLog("DSService", "IsContentOpen: " + contentDefinition, 0);

            foreach (IDSPlugin plugin in FrameworkManager.MainDocumentEditorPluginManager.OrderedPlugins)
            {
                IDSPluginActionResponse response = plugin.PerformAction("GetRelatedInformationItems");

                if (response.Result == ActionResult.Success)
                {
                    Guid pluginContentDefinitionGuid = (Guid)response.GetResponseDataValue("ContentDefinition", Guid.Empty);

                    if (contentDefinition == pluginContentDefinitionGuid)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
