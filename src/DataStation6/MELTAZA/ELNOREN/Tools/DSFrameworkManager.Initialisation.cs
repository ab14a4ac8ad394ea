/*
 * Sets up the framework manager's authorisation, logging, plugin composition, item-type metadata
 * and site root items, then completes startup once the main window's plugins can run.
 * InitialiseAuthoriser sets Authoriser and may clear ConnectionOK; the patient display patterns
 * read Authoriser, and CompleteInitialisation does its plugin, import, warning and pending-order
 * work only while ConnectionOK is true. InitialiseMEF fills ApplicationInformationPlugins, and
 * InitialiseWarningMessages and PerformWarningAction query those plugins through
 * ApplicationInformationPluginManager. Root items are resolved at the end of
 * InitialiseStandardPlugins, so they are in place before the import and pending-order steps that
 * follow it in CompleteInitialisation.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.Controls.WPF;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        /// <summary>
        /// <para>
        ///    Determines whether DS should run in Classic mode; in which case its layout and behaviour
        ///    should closely match that of DS6. Defaults to false (which causes the application to run
        ///    in Mobile mode).
        /// </para>
        /// </summary>
        public bool IsClassicMode { get; set; }

        /// <summary>
        /// Resolves the company, group and settings roots under CurrentSiteItem and makes sure the
        /// appointment root, task list and OrderSendFailed items exist, adding any that are
        /// missing. With -settingsOnly only the settings root is resolved, and it is created if
        /// absent; the other roots keep whatever value they already had.
        /// </summary>
        private void InitialiseAdditionalRootItems()
        {
            // Contains on the argument array matches whole arguments exactly and case-sensitively,
            // so "-settingsonly" or "-settingsOnly=1" does not take this path.
            if (Environment.GetCommandLineArgs().Contains("-settingsOnly"))
            {
                SiteSettingsRootItem = GetSiteSettingsRootItem();

                return;
            }

            // Companies and Groups are only looked up, never created, so either property can end
            // up null.
            CompaniesRootItem = CurrentSiteItem.GetItem("Companies", "Companies");
            GroupsRootItem = CurrentSiteItem.GetItem("Groups", "Groups");
            // Unlike GetSiteSettingsRootItem this lookup does not create the item, so
            // SiteSettingsRootItem may be null; the null check before OrderSendFailed allows for
            // that.
            SiteSettingsRootItem = CurrentSiteItem.GetItem("SiteSettings", "SiteLocalisationSettings");

            // The item returned by AddItem is not kept; these two blocks only make sure the items
            // exist for later code.
            if (CurrentSiteItem.GetItem("AppointmentRootItem", "AppRootItemType") == null)
            {
                InformationManager.AddItem(CurrentSiteItem, "AppointmentRootItem", "AppRootItemType");
            }

            if (CurrentSiteItem.GetItem("ObTaskList", "TasklistType") == null)
            {
                InformationManager.AddItem(CurrentSiteItem, "ObTaskList", "TasklistType");
            }

            // OrderSendFailed is the container that InitialisePendingOrders searches for failed
            // orders. It is only added when the settings item exists.
            if (SiteSettingsRootItem != null && SiteSettingsRootItem.GetItem("OrderSendFailed", "SiteLocalisationSettings") == null)
            {
                InformationManager.AddItem(SiteSettingsRootItem, "OrderSendFailed", "SiteLocalisationSettings");
            }
        }

        /// <summary>
        /// Returns the settings item. When the lookup returns null, a new settings item is added
        /// and that item is returned instead.
        /// </summary>
        private IInformationItem GetSiteSettingsRootItem()
        {
            var settingsItem = CurrentSiteItem.GetItem("SiteSettings", "SiteLocalisationSettings");
            if (settingsItem == null)
            {
                settingsItem = InformationManager.AddItem(InformationManager.SiteRootItem, "SiteSettings", "SiteLocalisationSettings");
            }

            return settingsItem;
        }

        /// <summary>
        /// These roots are assigned by InitialiseAdditionalRootItems and stay null until it runs,
        /// or when the site has no such item.
        /// </summary>
        public IInformationItem GroupsRootItem { get; private set; }

        public IInformationItem CompaniesRootItem { get; private set; }

        public IInformationItem SiteSettingsRootItem { get; private set; }

        public IInformationItem SitesRootItem { get; private set; }

        /// <summary>
        /// Attaches per-type metadata through SetValue: an icon loaded from a pack URI resource in
        /// the application, whether items of the type may own notes, and whether they are
        /// synchronised. Device is given a null icon, and Note and AppointmentType are only marked
        /// as synchronisable.
        /// </summary>
        private void InitialiseItemTypeProperties()
        {
            var typeProvider = InformationManager.InformationTypeProvider;

            IInformationItemType companyItemType = typeProvider.GetInformationItemType("Company");
            var cBitmap = new BitmapImage(new Uri("pack://application:,,,/Images/TypeIcons/company.png"));
            companyItemType.SetValue("Icon", cBitmap);
            companyItemType.SetValue("CanOwnNotes", true);
            companyItemType.SetValue("IsSynchronisable", true);

            IInformationItemType groupItemType = typeProvider.GetInformationItemType("Group");
            var gBitmap = new BitmapImage(new Uri("pack://application:,,,/Images/TypeIcons/patientGroup.gif"));
            groupItemType.SetValue("Icon", gBitmap);
            groupItemType.SetValue("CanOwnNotes", true);
            groupItemType.SetValue("IsSynchronisable", true);

            IInformationItemType patientItemType = typeProvider.GetInformationItemType("Patient");
            var pBitmap = new BitmapImage(new Uri("pack://application:,,,/Images/TypeIcons/patient.png"));
            patientItemType.SetValue("Icon", pBitmap);
            patientItemType.SetValue("CanOwnNotes", true);
            patientItemType.SetValue("IsSynchronisable", true);

            IInformationItemType deviceItemType = typeProvider.GetInformationItemType("Device");
            deviceItemType.SetValue("Icon", null);
            deviceItemType.SetValue("CanOwnNotes", true);
            deviceItemType.SetValue("IsSynchronisable", true);

            IInformationItemType jobItemType = typeProvider.GetInformationItemType("Job");
            var jBitmap = new BitmapImage(new Uri("pack://application:,,,/Images/TypeIcons/job.png"));
            jobItemType.SetValue("Icon", jBitmap);
            jobItemType.SetValue("CanOwnNotes", true);
            jobItemType.SetValue("IsSynchronisable", true);

            var noteItemType = typeProvider.GetInformationItemType("Note");
            noteItemType.SetValue("IsSynchronisable", true);

            IInformationItemType appointmentTypeItemType = typeProvider.GetInformationItemType("AppointmentType");
            appointmentTypeItemType.SetValue("IsSynchronisable", true);
        }

        /// <summary>
        /// Sets the patterns used to build each type's short display name and filter text. The %n%
        /// placeholders pair by position with the comma-separated property names, so "%1%. %2%"
        /// with "Name,ID" puts Name first and ID second.
        /// </summary>
        private void InitialiseInformationItemTypeSimpleDisplayNamePatterns()
        {
            var typeProvider = InformationManager.InformationTypeProvider;

            IInformationItemType companyItemType = typeProvider.GetInformationItemType("Company");
            companyItemType.SetSimpleDisplayNamePattern("%1%", "Name");
            companyItemType.SetSimpleFilterPattern("%1%. %2%", "Name,ID");

            IInformationItemType groupItemType = typeProvider.GetInformationItemType("Group");
            groupItemType.SetSimpleDisplayNamePattern("%1%", "ID");
            groupItemType.SetSimpleFilterPattern("%1%", "ID");

            IInformationItemType patientItemType = typeProvider.GetInformationItemType("Patient");
            // When Authoriser is null the patient patterns are not set at all, so this has to run
            // after InitialiseAuthoriser for patients to get any pattern.
            if (null != Authoriser)
            {
                // Holding DefaultDS6 always takes this first branch, and the nested DefaultDS6
                // checks then give the full name display and the "LastName, FirstName. ID" filter.
                if (Authoriser.IsAuthorisedTo("ReadAll-Patient-Name") ||
                    Authoriser.IsAuthorisedTo("DefaultDS6"))
                {
                    // Worked case: ReadAll-Patient-Name without ReadAll-Patient-Identifier filters
                    // on name only, and ReadOwn-Patient-Identifier adds the ID to the filter only
                    // for patients associated with the user.
                    patientItemType.SetSimpleDisplayNamePattern("%1%, %2%", "LastName,FirstName");
                    if (Authoriser.IsAuthorisedTo("ReadAll-Patient-Identifier") ||
                        Authoriser.IsAuthorisedTo("DefaultDS6"))
                    {
                        patientItemType.SetSimpleFilterPattern("%1%, %2%. %3%", "LastName,FirstName,ID");
                    }
                    else
                    {
                        patientItemType.SetSimpleFilterPattern("%1%, %2%", "LastName,FirstName");
                        if (Authoriser.IsAuthorisedTo("ReadOwn-Patient-Identifier") ||
                            Authoriser.IsAuthorisedTo("DefaultDS6"))
                        {
                            patientItemType.SetSimpleFilterPatternWhenAssociatedWithUser("%1%, %2%. %3%", "LastName,FirstName,ID");
                        }
                    }
                }
                else
                {
                    // Without read-all name access, the display name never shows a name for
                    // patients in general; it falls back to the ID in braces when identifiers are
                    // readable.
                    if (Authoriser.IsAuthorisedTo("ReadAll-Patient-Identifier") ||
                        Authoriser.IsAuthorisedTo("DefaultDS6"))
                    {
                        patientItemType.SetSimpleDisplayNamePattern("{%1%}", "ID");
                        patientItemType.SetSimpleFilterPattern("%1%", "ID");
                        // ReadOwn-Patient-Name restores the name display and a name-plus-ID filter
                        // only for patients associated with the current user.
                        if (Authoriser.IsAuthorisedTo("ReadOwn-Patient-Name") ||
                            Authoriser.IsAuthorisedTo("DefaultDS6"))
                        {
                            patientItemType.SetSimpleDisplayNamePatternWhenAssociatedWithCurrentUser("%1%, %2%", "LastName,FirstName");
                            patientItemType.SetSimpleFilterPatternWhenAssociatedWithUser("%1%, %2%. %3%", "LastName,FirstName,ID");
                        }
                    }
                    else
                    {
                        // With neither read-all permission, unassociated patients are shown and
                        // filtered only by GUID.
                        patientItemType.SetSimpleDisplayNamePattern("{%1%}", "GUID");
                        patientItemType.SetSimpleFilterPattern("%1%", "GUID");
                        // Each combination of the two ReadOwn permissions sets its own display and
                        // filter for associated patients. With neither permission no
                        // associated-user pattern is set, so associated patients also show the
                        // GUID.
                        if (Authoriser.IsAuthorisedTo("ReadOwn-Patient-Name") ||
                            Authoriser.IsAuthorisedTo("DefaultDS6"))
                        {
                            patientItemType.SetSimpleDisplayNamePatternWhenAssociatedWithCurrentUser("%1%, %2%", "LastName,FirstName");
                            if (Authoriser.IsAuthorisedTo("ReadOwn-Patient-Identifier") ||
                                Authoriser.IsAuthorisedTo("DefaultDS6"))
                            {
                                patientItemType.SetSimpleFilterPatternWhenAssociatedWithUser("%1%, %2%. %3%", "LastName,FirstName,ID");
                            }
                            else
                            {
                                patientItemType.SetSimpleFilterPatternWhenAssociatedWithUser("%1%, %2%", "LastName,FirstName");
                            }
                        }
                        else
                        {
                            if (Authoriser.IsAuthorisedTo("ReadOwn-Patient-Identifier") ||
                            Authoriser.IsAuthorisedTo("DefaultDS6"))
                            {
                                patientItemType.SetSimpleDisplayNamePatternWhenAssociatedWithCurrentUser("{%1%}", "ID");
                                patientItemType.SetSimpleFilterPatternWhenAssociatedWithUser("%1%", "ID");
                            }
                        }
                    }
                }
            }

            IInformationItemType deviceItemType = typeProvider.GetInformationItemType("Device");
            deviceItemType.SetSimpleDisplayNamePattern("%1%", "ID");
            deviceItemType.SetSimpleFilterPattern("%1%", "ID");

            IInformationItemType jobItemType = typeProvider.GetInformationItemType("Job");
            jobItemType.SetSimpleDisplayNamePattern("%1%", "ID");
            jobItemType.SetSimpleFilterPattern("%1%", "ID");

            // Site gets a display pattern only; no filter pattern is set for it.
            var siteItemType = typeProvider.GetInformationItemType("Site");
            siteItemType.SetSimpleDisplayNamePattern("%1%", "ID");
        }

        /// <summary>
        /// Finishes startup. When ConnectionOK is true it initialises plugin menus, activates the
        /// standard plugins, applies display settings, runs one command-line startup action, then
        /// handles -HC, warnings and pending orders. Otherwise it logs that these steps were
        /// skipped. Either way it logs the total load time from FrameworkStopwatch.
        /// </summary>
        public void CompleteInitialisation()
        {
            // ConnectionOK can already have been set to false by InitialiseAuthoriser when the
            // user lacks access to the site.
            if (ConnectionOK)
            {
                ApplicationInformationPluginManager.InitialisePluginMenus();

                InitialiseStandardPlugins();
                // InitialiseStandardPlugins ends by calling InitialiseAdditionalRootItems, so the
                // site root items are resolved before the import below.
                InitialisDisplaySettings();

                if (HomeDocumentEditorPlugin != null)
                    HomeDocumentEditorPlugin.PerformAction("MainWindowLoaded");

                // At most one startup action runs. -browseForLegacyDatabase takes priority over
                // -explicitlyPostProcessAllJobs. The automatic import runs only when neither flag
                // is given, -noImport is absent and the SuppressDBImport machine setting, which
                // defaults to false, is not set.
                if (RalleRexUtils.CommandLineContains("-browseForLegacyDatabase", Environment.GetCommandLineArgs()))
                {
                    DatabaseImport(true);
                }
                else if (RalleRexUtils.CommandLineContains("-explicitlyPostProcessAllJobs",
                  Environment.GetCommandLineArgs()))
                {
                    ExplicitlyPostProcessAllJobs();
                }
                else if (!RalleRexUtils.CommandLineContains("-noImport", Environment.GetCommandLineArgs()) &&
                    !(bool)LoadMachineUserSetting("SuppressDBImport", false))
                {
                    DatabaseImport(false);
                }

                CheckForHCCommandLineFlag();
                InitialiseWarningMessages();
                // InitialisePendingOrders is async void, so it is not awaited: the "Application
                // Ready" log can be written before HasPendingOrders is assigned, and its
                // exceptions do not reach this method.
                InitialisePendingOrders();
            }
            else
            {
                OBLogger.WriteOBLog("DSFrameworkManager Initialisation Completion", "Skipping home plugin and AppInfo plugins due to database connection error", (int)OBLogger.DiagnosticLevels.Info);
            }

            OBLogger.WriteOBLog("DSFramework",
                "Application Ready (total load time: " + FrameworkStopwatch.ElapsedMilliseconds + "ms)",
                (int)OBLogger.DiagnosticLevels.All);
        }
        /// <summary>
        /// Counts unsent failed orders. It reads the order GUID from each top-level *.order file in
        /// FailedOrderFolder and looks for an OrderSendFailed sub-item with that GUID. A matching
        /// sub-item whose SentToOrderingService is false adds one to the count, and a file with no
        /// matching sub-item is deleted. Files whose GUID cannot be read are neither counted nor
        /// deleted.
        /// </summary>
        public async void InitialisePendingOrders()
        {
            int count = 0;
            // The ?. makes a missing settings item skip the whole scan, which leaves the count at
            // 0.
            IInformationItem siteSettingsRootItem = InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
            IInformationItem orderSendFailedRootItem = siteSettingsRootItem?.GetItem("OrderSendFailed", "SiteLocalisationSettings");

            if (orderSendFailedRootItem != null)
            {
                // Population is requested before the scan because FindOrderSendFailedSubItem walks
                // SubItems.
                if (!orderSendFailedRootItem.SubItemsPopulated)
                    InformationManager.RequestPopulationForItem(orderSendFailedRootItem);

                // File access and XML parsing run on a thread-pool thread. The assignment after
                // the await resumes on the caller's captured synchronisation context when there is
                // one.
                await Task.Run(() =>
                {
                    if (Directory.Exists(RalleRexUtils.FailedOrderFolder))
                    {
                        string[] filePaths = Directory.GetFiles(RalleRexUtils.FailedOrderFolder, "*.order", SearchOption.TopDirectoryOnly);

                        foreach (string file in filePaths)
                        {
                            Guid orderGuid = RetrieveOrderGuidFromFile(file);
                            if (orderGuid != Guid.Empty)
                            {
                                IInformationItem jobItem = FindOrderSendFailedSubItem(orderSendFailedRootItem, orderGuid);
                                if (jobItem != null)
                                {
                                    // A missing SentToOrderingService value defaults to true, so
                                    // such an order is treated as already sent and is not counted.
                                    if (!jobItem.GetValueAsBool("SentToOrderingService", true))
                                        count++;
                                }
                                else
                                {
                                    DeleteFile(file);
                                }
                            }
                        }
                    }
                });
            }

            // Example: three files, where one has no matching sub-item (deleted), one is marked
            // sent and one is marked unsent, gives a count of 1.
            HasPendingOrders = count;
        }

        /// <summary>
        /// Linear search over the sub-items that returns the first whose OrderGuid equals
        /// orderGuid, or null. Items without OrderGuid read as Guid.Empty, which never matches
        /// because the caller skips empty GUIDs.
        /// </summary>
        private IInformationItem FindOrderSendFailedSubItem(IInformationItem orderSendFailedRootItem, Guid orderGuid)
        {
            IInformationItem result = null;

            foreach (KeyValuePair<Guid, IInformationItem> kvp in orderSendFailedRootItem.SubItems)
            {
                IInformationItem jobItem = kvp.Value;
                Guid guid = jobItem.GetValueAsGuid("OrderGuid", Guid.Empty);

                if (guid == orderGuid)
                {
                    result = jobItem;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the GUID held in the text of /OrderContent/OrderGuid, or Guid.Empty when the
        /// value does not parse. An unreadable file, malformed XML or a missing node makes
        /// SelectSingleNode or Load fail, and that exception is logged and also gives Guid.Empty.
        /// </summary>
        private Guid RetrieveOrderGuidFromFile(string file)
        {
            try
            {
                XmlDocument xmlContent = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs or
                // external entities referenced by the file.
                xmlContent.XmlResolver = null;
                xmlContent.Load(file);
                Guid orderGuid;
                if (Guid.TryParse(xmlContent.DocumentElement.SelectSingleNode("/OrderContent/OrderGuid").InnerXml, out orderGuid))
                {
                    return orderGuid;
                }
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("Reading from order file", e.Message, (int)OBLogger.DiagnosticLevels.All);
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Builds a new collection and replaces WarningMessages with it, so earlier warnings are
        /// dropped. Each plugin reports its warnings through indexed response keys: MessageCount,
        /// then Message0, MessageID0 and HasActionIfClicked0, and so on. For example, a count of 2
        /// reads index 0 and index 1.
        /// </summary>
        private void InitialiseWarningMessages()
        {
            ObservableCollection<WarningMessage> warningMessages = new ObservableCollection<WarningMessage>();

            if (ApplicationInformationPluginManager != null)
            {
                // check appinfo plugins for warning messages
                foreach (IDSPlugin applicationInformationPlugin in ApplicationInformationPluginManager.Plugins)
                {
                    IDSPluginActionResponse warningResponse = applicationInformationPlugin.PerformAction("GetWarningMessages");
                    // Plugins that do not return Successful contribute no warnings.
                    if (warningResponse.Result == ActionResult.Successful)
                    {
                        // The cast unboxes, so the plugin must supply MessageCount as a boxed int.
                        // A missing value falls back to 0.
                        int warningMessageCount = (int)warningResponse.GetResponseDataValue("MessageCount", 0);
                        if (warningMessageCount > 0)
                        {
                            for (int w = 0; w < warningMessageCount; w++)
                            {
                                // The as casts give null when a plugin supplies a non-string
                                // value.
                                string warningMessage = warningResponse.GetResponseDataValue("Message" + w, "") as string;
                                string warningMessageId = warningResponse.GetResponseDataValue("MessageID" + w, "") as string;
                                bool hasActionIfClicked = (bool)warningResponse.GetResponseDataValue("HasActionIfClicked" + w, false);
                                WarningMessage warning = new WarningMessage() { Message = warningMessage, MessageID = warningMessageId, HasActionIfClicked = hasActionIfClicked };
                                warningMessages.Add(warning);
                            }
                        }
                    }
                }
            }

            WarningMessages = warningMessages;
            HasWarningMessages = (warningMessages.Count > 0);
        }

        /// <summary>
        /// Offers the message ID to each AppInfo plugin in list order and stops at the first
        /// Successful response. If no plugin succeeds, nothing happens and no error is raised.
        /// </summary>
        public void PerformWarningAction(string messageId)
        {
            if (ApplicationInformationPluginManager != null)
            {
                // let the first appinfo plugin that handles the message perform its action
                foreach (IDSPlugin applicationInformationPlugin in ApplicationInformationPluginManager.Plugins)
                {
                    IDSPluginAction action = applicationInformationPlugin.CreateAction("PerformWarningAction");
                    action.SetActionDataValue("MessageID", messageId);
                    IDSPluginActionResponse response = applicationInformationPlugin.PerformAction(action);
                    if (response.Result == ActionResult.Successful)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With -HC, raises the request to show the options dialog on its General page.
        /// OptionsHighlightHomeCompany is set to true on the ApplicationState item just before the
        /// request and set back to false right after it.
        /// </summary>
        private void CheckForHCCommandLineFlag()
        {
            if (RalleRexUtils.CommandLineContains("-HC", Environment.GetCommandLineArgs()))
            {
                ShowOptionsDialogEventArgs ea = new ShowOptionsDialogEventArgs("General");
                IInformationItem appstateItem = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
                if (appstateItem != null)
                {
                    appstateItem.SetValue("OptionsHighlightHomeCompany", true);
                }
                OnRequestShowOptionsDialog(ea);
                if (appstateItem != null)
                {
                    appstateItem.SetValue("OptionsHighlightHomeCompany", false);
                }
            }
        }

        /// <summary>
        /// Sets up the home and device-selection plugins, initialises the main editor's plugins and
        /// then activates the starting tab. Device selection is started only when
        /// ShowDeviceSelectionContinuously is true and the StartOnNewDeviceTab user setting is set.
        /// Root items are resolved last.
        /// </summary>
        private void InitialiseStandardPlugins()
        {
            InitialiseHomePlugin();

            bool showDeviceSelectionContinuously = false;

            if (IsClassicMode)
            {
                // The local variable is only the fallback passed to LoadUserSetting. Outside
                // Classic mode ShowDeviceSelectionContinuously keeps whatever value it already
                // had.
                ShowDeviceSelectionContinuously = (bool)LoadUserSetting("ShowNewDeviceTab", showDeviceSelectionContinuously);
            }

            InitialiseDeviceSelectionPlugin();

            // Plugins are initialised before either of them is activated below.
            MainDocumentEditorPluginManager.InitialisePlugins();

            if (ShowDeviceSelectionContinuously && (bool)LoadUserSetting("StartOnNewDeviceTab", false))
            {
                MainDocumentEditorPluginManager.ActivatePlugin(DeviceSelectionPlugin, true);
            }
            else
            {
                MainDocumentEditorPluginManager.ActivatePlugin(HomeDocumentEditorPlugin, true);
            }

            // The list-population step is an optional delegate and is skipped when none is
            // assigned.
            if (PopulatePluginsViewableListMethod != null)
            {
                PopulatePluginsViewableListMethod();
            }

			InitialiseAdditionalRootItems();
        }

        /// <summary>
        /// Applies a -log=N or -log:N argument to OBLogger once per run; loggingInitialised makes
        /// later calls return at once.
        /// </summary>
        public void InitialiseLogger()
        {
            if (loggingInitialised)
                return;

            foreach (string commandLineArg in Environment.GetCommandLineArgs())
            {
                if (commandLineArg.StartsWith("-log=") || commandLineArg.StartsWith("-log:"))
                {
                    if (commandLineArg.Length > 5)
                    {
                        // Substring(5) drops the five-character prefix, so "-log=2" yields "2". An
                        // argument of exactly "-log=" fails the length check, and non-numeric text
                        // fails TryParse, so the level is left unchanged. With several valid
                        // arguments the last one wins.
                        string levelString = commandLineArg.Substring(5, commandLineArg.Length - 5);
                        int newLevel = OBLogger.LogSeverityLevel;
                        if (Int32.TryParse(levelString, out newLevel))
                        {
                            OBLogger.LogSeverityLevel = newLevel;
                            UpdateStatusBar(Translations[99010, "Logging level %level% specified."].Text.Replace("%level%", newLevel.ToString(CultureInfo.InvariantCulture)));

                            // A level below Info also switches on the legacy SDTS file logging.
                            if (newLevel < (int)OBLogger.DiagnosticLevels.Info)
                            {
                                OBFileUtilities.SDTSLoggingActive = true;
                                OBFileUtilities.WriteSDTSLog("Legacy SDTS Logging initiated (because log level set to value < 1");
                            }
                        }
                    }
                }
            }

            // The flag is set even when no -log argument was found, so the argument scan happens
            // only once.
            loggingInitialised = true;

            OBLogger.WriteOBLog("Logging Initialised", "Logging level severity = " + OBLogger.LogSeverityLevel, (int)OBLogger.DiagnosticLevels.All);
        }

        /// <summary>
        /// Composes MEF parts from the AppInfo assembly catalogs into this object's imports. It
        /// then keeps only the imports whose PluginCategory equals AppInfoPluginCategory, ordered
        /// by PluginIndex, and stores their instances as ApplicationInformationPlugins.
        /// </summary>
        private void InitialiseMEF()
        {
            AggregateCatalog catalog = new AggregateCatalog();

            foreach (var pluginCatalog in CreateAppInfoAssemblyCatalogs())
            {
                // A failure adding one catalog is logged and that catalog is left out, so the
                // other assemblies are still composed.
                try
                {
                    catalog.Catalogs.Add(pluginCatalog);
                }
                catch (Exception ex)
                {
                    // At severity 0 or below the log gets the full exception and, for type-load
                    // failures, each loader exception numbered from 1. Otherwise only the message
                    // is logged.
                    if (OBLogger.LogSeverityLevel <= 0)
                    {
                        OBLogger.WriteOBLog("Error Composing Assembly", pluginCatalog.Assembly + " (" + pluginCatalog.Assembly.Location + ") -- " + ex, 2);
                        if (ex is ReflectionTypeLoadException)
                        {
                            ReflectionTypeLoadException rex = ex as ReflectionTypeLoadException;
                            string subErrors = "Loader Exceptions: " + rex.LoaderExceptions.Count() + Environment.NewLine;
                            int e = 1;
                            foreach (Exception subEx in rex.LoaderExceptions)
                            {
                                subErrors += e + ": " + subEx + Environment.NewLine;
                                e++;
                            }
                            OBLogger.WriteOBLog("Loader Exception Details", subErrors, (int)OBLogger.DiagnosticLevels.All);
                        }
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Error Composing Assembly", pluginCatalog.Assembly + " (" + pluginCatalog.Assembly.Location + ") -- " + ex.Message, 2);
                    }
                }
            }

            //Create the CompositionContainer with the parts in the catalog
            CompositionContainer container = new CompositionContainer(catalog);

            //Fill the imports of this object
            container.ComposeParts(this);

            // orderby is a stable sort, so plugins that share a PluginIndex keep their import
            // order.
            var orderedAppInfoPlugins = from x in PotentialApplicationInformationPlugins
                                        where x.Metadata.PluginCategory == AppInfoPluginCategory
                                        orderby x.Metadata.PluginIndex
                                        select x;

            List<IDSPlugin> actualAppInfoPlugins = new List<IDSPlugin>();
            foreach (var appInfo in orderedAppInfoPlugins)
            {
                actualAppInfoPlugins.Add(appInfo.Value);
                OBLogger.WriteOBLog("Plugin Loaded", "AppInfo plugin loaded: " + appInfo.Value.GetType().ToString() + " - " + appInfo.Value.GetType().Assembly.Location, (int)OBLogger.DiagnosticLevels.All);
            }
            ApplicationInformationPlugins = actualAppInfoPlugins;
        }

        /// <summary>
        /// Points the shared task pane manager at this manager's placeholder panel as its default
        /// container.
        /// </summary>
        private void InitialiseTaskPaneManager()
        {
            OBTaskPaneManager.GetInstance().DefaultTargetContainer = TaskPanePlaceholderPanel;
        }

        public void RefreshTaskPane()
        {
            OBTaskPaneManager.GetInstance().Refresh();
        }

        /// <summary>
        /// Chooses the authoriser in three steps: an optional DefaultDS6 bootstrap for the current
        /// OS user, first-time setup mode when no user holds a real role, and otherwise the normal
        /// per-user authorisations. It then blocks access when the user lacks every site-level
        /// permission.
        /// </summary>
        private void InitialiseAuthoriser()
        {
            bool isFirstTimeInitialisation = false;

            // The bootstrap only applies when default DS6 users are allowed and UseOBDBService is
            // false. It grants DefaultDS6 only when no stored user details exist, meaning null or
            // an empty Guid.
            if (AllowDefaultDS6Users && !UseOBDBService)
            {
                if (!CheckAuthorisedUsersExist())
                {
                    IOBUser currentOSUser = OBUser.CreateFromCurrentUser();
                    IOBUser siteUser = InformationManager.GetStoredUserDetails(currentOSUser.SID);

                    if (siteUser == null || (siteUser.Guid == Guid.Empty))
                    {
                        OBLogger.WriteOBLog("Default Authorisations",
                            "Setting default DS6 permissions for user: " + currentOSUser,
                            (int)OBLogger.DiagnosticLevels.All);

                        SetDefaultDS6Permissions(currentOSUser);
                    }
                }
            }

            // CheckAuthorisedUsersExist ignores DefaultDS6 roles, so a site that was just
            // bootstrapped above still enters first-time mode when it is allowed.
            if (AllowFirstTimeInitialisation)
            {
                if (!CheckAuthorisedUsersExist())
                {
                    isFirstTimeInitialisation = true;
                    SetFirstTimeInitialisationMode();
                }
            }

            if (!isFirstTimeInitialisation)
            {
                Authoriser = AuthTools.InitialiseAuthorisationsForCurrentUser(InformationManager);
                InformationManager.Authoriser = Authoriser;
            }

            // Access needs AccessSite, AssignRolesToUsers or DefaultDS6. First-time mode grants
            // AssignRolesToUsers, which is one of the three. Clearing ConnectionOK makes
            // CompleteInitialisation skip its plugin and import work.
            if (ConnectionOK &&
                (!Authoriser.IsAuthorisedTo("AccessSite") &&
                 !Authoriser.IsAuthorisedTo("AssignRolesToUsers") &&
                 !Authoriser.IsAuthorisedTo("DefaultDS6")))
            {
                OBLogger.WriteOBLog("User Access", "The user " + Authoriser.User +
                    " does not have permission to access the site.",
                    2);

                ConnectionOK = false;
                ConnectionError = "The user " + Authoriser.User + " does not have permission to access the site.";
                RefreshStatusBarVisibility();
            }
        }

        /// <summary>
        /// Creates any missing item along SiteSettings, Roles, DefaultDS6 role, Permissions, and
        /// along Users and the user keyed by SID with its Roles item, saving each new item. Items
        /// that already exist are left untouched, so repeated calls add nothing.
        /// </summary>
        private void SetDefaultDS6Permissions(IOBUser user)
        {
            IInformationItem settingsItem = InformationManager.SiteRootItem.GetItem(
                "SiteSettings", "SiteLocalisationSettings");

            if (settingsItem == null)
            {
                settingsItem = InformationManager.AddItem(
                    InformationManager.SiteRootItem, "SiteSettings", "SiteLocalisationSettings");
                SaveData(settingsItem);
            }

            IInformationItem rolesItem = settingsItem.GetItem("Roles", "Roles");

            if (rolesItem == null)
            {
                rolesItem = InformationManager.AddItem(settingsItem, "Roles", "Roles");
                SaveData(rolesItem);
            }

            IInformationItem defaultDS6Item = rolesItem.GetItem("DefaultDS6", "Role");

            if (defaultDS6Item == null)
            {
                defaultDS6Item = InformationManager.AddItem(rolesItem, "DefaultDS6", "Role");
                SaveData(defaultDS6Item);
            }

            IInformationItem defaultPermissionsItem = defaultDS6Item.GetItem("Permissions", "Permissions");

            if (defaultPermissionsItem == null)
            {
                defaultPermissionsItem = InformationManager.AddItem(defaultDS6Item, "Permissions", "Permissions");
                // The DefaultDS6 flag is written only when the Permissions item is created, so an
                // existing Permissions item is never updated here.
                defaultPermissionsItem.SetValue("DefaultDS6", true);
                SaveData(defaultPermissionsItem);
            }

            IInformationItem usersItem = settingsItem.GetItem("Users", "Users");

            if (usersItem == null)
            {
                usersItem = InformationManager.AddItem(settingsItem, "Users", "Users");
                SaveData(usersItem);
            }

            IInformationItem currentUserItem = usersItem.GetItem(user.SID, "User");

            // A user item that already exists is not given the DefaultDS6 role.
            if (currentUserItem == null)
            {
                currentUserItem = InformationManager.AddItem(usersItem, user.SID, "User");
                currentUserItem.SetValue("UserName", user.UserName);
                currentUserItem.SetValue("RealName", user.UserDisplayName);
                IInformationItem currentUserRolesItem = InformationManager.AddItem(currentUserItem, "Roles", "Roles");
                // The role is recorded as a property named after the role, holding the role item's
                // Guid. CheckAuthorisedUsersExist reads these property names.
                currentUserRolesItem.SetValue("DefaultDS6", defaultDS6Item.Guid);

                SaveData(currentUserItem);
                SaveData(currentUserRolesItem);
            }
        }

        /// <summary>
        /// Installs a temporary authoriser for the current OS user with only the six setup
        /// permissions, on both this manager and InformationManager. No user record is stored.
        /// </summary>
        private void SetFirstTimeInitialisationMode()
        {
            IOBUser currentUser = OBUser.CreateFromCurrentUser();
            OBAuthInitialiser initialiser = new OBAuthInitialiser();
            initialiser.User = currentUser;
            initialiser.AllowedPermissions = new HashSet<string>();
            initialiser.AllowedPermissions.Add("InitialSetup");
            initialiser.AllowedPermissions.Add("DefinePermissions");
            initialiser.AllowedPermissions.Add("ViewPermissionConfiguration");
            initialiser.AllowedPermissions.Add("AssignRolesToUsers");
            initialiser.AllowedPermissions.Add("CreateUsers");
            initialiser.AllowedPermissions.Add("DeleteUsers");
            Authoriser = new OBAuth(initialiser);
            InformationManager.Authoriser = Authoriser;

            OBLogger.WriteOBLog("First Time Initialisation",
                "First Time Initialisation Mode active for user: " + currentUser,
                2);
        }

        /// <summary>
        /// Returns true when any stored user's Roles item has a property whose name is not
        /// DefaultDS6. For example, a user with roles {DefaultDS6} gives false, while {DefaultDS6,
        /// Admin} gives true. A missing Users item or an empty users list also gives false.
        /// </summary>
        private bool CheckAuthorisedUsersExist()
        {
            bool result = false;

            IInformationItem usersRootItem = InformationManager.SiteRootItem
                .GetItemByPath("SiteLocalisationSettings:SiteSettings\\Users:Users",
                false);
            if (usersRootItem != null)
            {
                var users = usersRootItem.FindMatchingItems(null, "User");

                if ((users != null) && (users.Count > 0))
                {
                    foreach (IInformationItem user in users)
                    {
                        var roles = user.GetItem("Roles", "Roles");
                        if (roles != null)
                        {
                            foreach (var role in roles.Properties.Values)
                            {
                                if (role.Name != "DefaultDS6")
                                {
                                    result = true;
                                    // This break only leaves the role loop; the check on result
                                    // below then leaves the user loop.
                                    break;
                                }
                            }
                            if (result)
                                break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
