/*
 * Base class for application plugins that open legacy jobs: the host's actions arrive in Do, and
 * LaunchLegacyEditors creates a data blob proxy over the job, gets the editors from the subclass,
 * wraps them as plugins, initialises them against the blob, launches them in the host and
 * remembers the first one per content definition. Most virtual hooks default to doing nothing or
 * answering false or empty, so a subclass supplies the applications, editors, devices and
 * printing. Each request to the host goes through RaiseRequest, which raises an action event and
 * reads back the response the host attached to it. The remaining helpers handle splash screens,
 * device type values, country IDs, order address details, compatibility and print DLLs, and
 * home-view tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Base of the legacy (DS5) application plugin: opens a legacy job by creating the legacy
    /// editors of its content definition over a data blob proxy, wrapping each in a
    /// LegacyEditorWrapperPlugin and launching the wrappers in the host. The subclass names the
    /// installed applications, editors and devices.
    /// </summary>
    /// <summary>
    /// How a legacy data blob is printed: the whole job or only its summary page (the
    /// "LegacyPrintoutType" setting).
    /// </summary>
    public enum PrintoutType
    {
        Full,
        Summary
    }

    /// <summary>
    /// Every hook in the first region answers "nothing supported" by default, so a subclass that
    /// overrides none of them opens no content and handles no print requests.
    /// </summary>
    public abstract class LegacyApplicationInformationPluginBase : ApplicationInformationPlugin
    {
        #region Hooks of the subclass

        protected virtual bool HandleDefaultLegacyPlugins
        {
            get { return false; }
        }

        protected virtual IList<string> GetInstalledApplicationNames()
        {
            return new List<string>();
        }

        protected virtual string GetLegacyOBRootPath()
        {
            return this.OBRootPath;
        }

        protected virtual IList<string> GetAppSupportedLanguages()
        {
            return new List<string>();
        }

        protected virtual IList<IEditor> GetLegacyEditorInstances(IInformationItem contentDefinitionItem, IDataAccessible dataBlobProxy)
        {
            return new List<IEditor>();
        }

        protected virtual bool CheckLegacyEditorRequiresRealDataBlob(IEditor legacyEditor)
        {
            return false;
        }

        protected virtual bool CheckLegacyEditorRequiresRealHistoricalDataBlob(IEditor legacyEditor)
        {
            return false;
        }

        protected virtual void PrepareCompatibilityConfigSettings(IInformationItem contentDefinitionItem)
        {
        }

        protected virtual string GetCompatibilityDllNameForContent(IInformationItem contentDefinitionItem)
        {
            return null;
        }

        protected virtual string GetPrintDllNameForContent(IInformationItem contentDefinitionItem)
        {
            return null;
        }

        protected virtual bool ApplicationSupportedForContent(IInformationItem contentDefinitionItem)
        {
            return false;
        }

        protected virtual IList<string> GetSupportedDevicesForLegacyJob(IInformationItem jobItem)
        {
            return new List<string>();
        }

        protected virtual bool? PromptForNewDeviceType(IInformationItem jobItem, out bool updateOccurred, bool allowSkip = true)
        {
            updateOccurred = false;
            return null;
        }

        protected virtual IInformationItem AddContent(IInformationItem targetItem, string contentType, string contentTypeIndication)
        {
            return null;
        }

        protected virtual bool ShowContent(IInformationItem contentDefinitionItem, bool switchToContent, int? versionNumber)
        {
            return false;
        }

        protected virtual void SetSplashScreenForLoadingApplication(IDSPlugin relatedAboutPlugin, IInformationItem contentDefinitionItem, IInformationItem jobItem)
        {
        }

        protected virtual bool CheckCanPrintFromRequest(IOBPrintReport printReport, string appName, IList<string> flags)
        {
            return false;
        }

        protected virtual void PreparePrintReportFromRequest(IOBPrintReport printReport, string appName, IList<string> flags)
        {
        }

        protected virtual bool LegacyEditorSupportedForPrinting(LegacyEditorWrapper targetLegacyEditorWrapper)
        {
            return false;
        }

        #endregion

        #region Actions from the host

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            // The base class gets the first chance; this switch runs only when the base left the
            // result at its default, and action types not listed keep the base's response.
            IDSPluginActionResponse response = base.Do(action);
            if (response.Result == default(ActionResult))
            {
                switch (action.ActionType)
                {
                    case "ShowContent": this.DoShowContent(action, response); break;
                    case "AddContent": this.DoAddContent(action, response); break;
                    case "OpenDefaultDocument": this.DoOpenDefaultDocument(action, response); break;
                    case "CheckAndPromptForNewDeviceType": this.DoCheckAndPromptForNewDeviceType(action, response); break;
                    case "GetCustomDeviceSelectorPlugin": this.DoGetCustomDeviceSelectorPlugin(action, response); break;
                    case "GetDSModePreference": this.DoGetDSModePreference(action, response); break;
                    case "GetDBConnectionSettingIDs": this.DoGetDBConnectionSettingIDs(action, response); break;
                    case "GetSupportedOrderTypes": this.DoGetSupportedOrderTypes(action, response); break;
                    case "GetInstalledApplicationNames":
                        response.SetResponseDataValue("InstalledApplicationNames", this.GetInstalledApplicationNames());
                        response.Result = ActionResult.Success;
                        break;
                }
            }
            return response;
        }

        private void DoShowContent(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IInformationItem contentDefinitionItem = action.GetActionDataValue("ContentDefinitionItem", null) as IInformationItem;
            // SwitchToContent defaults to true when the action carries no value; an absent
            // VersionNumber gives null, which ShowContent receives as is.
            bool switchToContent = (bool)action.GetActionDataValue("SwitchToContent", true);
            int? versionNumber = action.GetActionDataValue("VersionNumber", null) as int?;
            // A missing content definition fails without calling ShowContent.
            response.Result = contentDefinitionItem != null && this.ShowContent(contentDefinitionItem, switchToContent, versionNumber) ? ActionResult.Success : ActionResult.Unsuccessful;
        }

        private void DoAddContent(IDSPluginAction action, IDSPluginActionResponse response)
        {
            Guid targetGuid = (Guid)action.GetActionDataValue("TargetGuid", Guid.Empty);
            IInformationItem targetItem = this.InformationManager.GetItem(targetGuid);
            // AddContent is reached only when the target GUID resolves to an item; missing content
            // strings come through as "".
            IInformationItem contentItem = targetItem == null ? null : this.AddContent(targetItem, action.GetActionDataValue("ContentType", "") as string, action.GetActionDataValue("ContentTypeIndication", "") as string);
            // Guid.Empty is the failure value the caller gets with Unsuccessful.
            response.SetResponseDataValue("ContentDefinitionGuid", contentItem == null ? Guid.Empty : contentItem.Guid);
            response.Result = contentItem != null ? ActionResult.Success : ActionResult.Unsuccessful;
        }

        private void DoCheckAndPromptForNewDeviceType(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IInformationItem jobItem = this.InformationManager.GetItem((Guid)action.GetActionDataValue("JobGUID", Guid.Empty));
            if (jobItem != null)
            {
                bool updated;
                // The prompt's return value is discarded and skipping is allowed; the caller
                // learns only whether an update happened.
                this.PromptForNewDeviceType(jobItem, out updated);
                response.SetResponseDataValue("Updated", updated);
                // ActionComplete is set whatever the prompt did, while a job that cannot be found
                // leaves the response untouched.
                response.Result = ActionResult.ActionComplete;
            }
        }

        protected virtual void DoGetDSModePreference(IDSPluginAction action, IDSPluginActionResponse response)
        {
        }

        /// <summary>
        /// None by default; the database connection options page takes the IDs of a completed answer.
        /// </summary>
        protected virtual void DoGetDBConnectionSettingIDs(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A count of zero with Completed means no settings IDs follow.
            response.SetResponseDataValue("DBConnectionSettingsCount", 0);
            response.Result = ActionResult.Completed;
        }

        protected virtual void DoGetSupportedOrderTypes(IDSPluginAction action, IDSPluginActionResponse response)
        {
        }

        protected virtual void DoGetCustomDeviceSelectorPlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
        }

        /// <summary>
        /// A print the host makes from an editor's request (RequestPrint) carries the application
        /// and the flags of what to print: the request hooks answer it; any other print the base.
        /// </summary>
        protected override void DoPreparePrintReport(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IOBPrintReport report = action.GetActionDataValue("PrintReport") as IOBPrintReport;
            string appName = action.GetActionDataValue("AppName", "") as string;
            IList<string> flags = action.GetActionDataValue("Flags", null) as IList<string>;
            // Without flags the print is not one made from a request, so the base prepares it.
            if (flags == null)
            {
                base.DoPreparePrintReport(action, response);
            }
            else if (report != null && this.CheckCanPrintFromRequest(report, appName, flags))
            {
                this.PreparePrintReportFromRequest(report, appName, flags);
                // When the report is missing or the subclass declines, the response is left as it
                // was, with no result set here.
                response.Result = report.ReportOK ? ActionResult.Success : ActionResult.Failure;
            }
        }

        protected virtual void DoOpenDefaultDocument(IDSPluginAction action, IDSPluginActionResponse response)
        {
        }

        #endregion

        #region Opening legacy jobs

        /// <summary>
        /// One wrapper plugin for each legacy editor, in the editors' order, over the job's blob.
        /// </summary>
        protected virtual IList<LegacyEditorWrapperPlugin> WrapLegacyEditors(IDataBlobProxy dataBlobProxy, IList<IEditor> legacyEditors, bool defaultLegacyHandling = false)
        {
            // All wrappers share the same blob proxy, so an edit through one editor is visible to
            // the others.
            return legacyEditors.Select(x => new LegacyEditorWrapperPlugin(x, dataBlobProxy, defaultLegacyHandling)).ToList();
        }

        protected virtual void SetLegacyAppName(IInformationItem contentDefinitionItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers)
        {
        }

        protected virtual void SetLegacyEditorProperties(IInformationItem contentDefinitionItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers, bool defaultLegacyHandling)
        {
        }

        /// <summary>
        /// Each wrapper is launched without switching to it; the first one is activated separately
        /// once all are launched.
        /// </summary>
        protected virtual void LaunchLegacyEditors(IInformationItem jobItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers)
        {
            foreach (LegacyEditorWrapperPlugin legacyEditorWrapper in legacyEditorWrappers)
            {
                // This helper also stamps the job GUID on the wrapper before the host receives it.
                this.LaunchDocumentEditorPlugin(legacyEditorWrapper, jobItem, false);
            }
        }

        /// <summary>
        /// Opens the legacy editors of the content definition of the job: creates the blob proxy
        /// and the editors, wraps, initialises and launches them, and activates the first one.
        /// </summary>
        protected virtual bool LaunchLegacyEditors(IInformationItem contentDefinitionItem, IInformationItem jobItem, bool defaultLegacyHandling)
        {
            // Content already open is brought forward instead of being loaded a second time.
            if (this.ActivateContentIfLoaded(contentDefinitionItem))
            {
                return true;
            }
            // Closing other plugins passes false, so all of them are asked to close, not only
            // those disallowing MDI; if the host refuses, nothing is loaded.
            if (!this.ApplicationSupportedForContent(contentDefinitionItem) || !this.CloseAllOtherPlugins(false))
            {
                return false;
            }
            // The window disable pairs with the enable in finally, which also closes the splash on
            // every exit, including the early false return and any exception.
            this.RequestDisableMainWindow(true);
            try
            {
                this.SetSplashScreenForLoadingApplication(this.GetRelatedAboutPlugin(contentDefinitionItem, jobItem), contentDefinitionItem, jobItem);
                IDataBlobProxy dataBlobProxy = this.CreateDataBlobProxy(jobItem, contentDefinitionItem);
                // The proxy is filled from the information manager before the home country is
                // stamped, so that value is written over the loaded state.
                dataBlobProxy.UpdateFromInformationManager();
                this.SetHomeCompanyCountryInBlob(dataBlobProxy);
                // Compatibility settings are prepared before the editors are created, so the
                // editors see them when constructed.
                this.PrepareCompatibilityConfigSettings(contentDefinitionItem);
                IList<IEditor> legacyEditors = this.GetLegacyEditorInstances(contentDefinitionItem, dataBlobProxy);
                if (legacyEditors == null || legacyEditors.Count == 0)
                {
                    return false;
                }
                IList<LegacyEditorWrapperPlugin> wrappers = this.WrapLegacyEditors(dataBlobProxy, legacyEditors, defaultLegacyHandling);
                this.SetLegacyEditorProperties(contentDefinitionItem, wrappers, defaultLegacyHandling);
                // The job's country comes from its nearest Company ancestor, or the home company
                // when none has one.
                bool allInitialised = this.InitialiseLegacyEditors(contentDefinitionItem, dataBlobProxy, wrappers, this.GetCountryIDForJob(jobItem));
                // The synchroniser is attached even when an editor failed to initialise.
                this.InitialiseLegacyDataBlobSynchroniser(contentDefinitionItem, dataBlobProxy, wrappers);
                if (allInitialised)
                {
                    // Everything from here on runs only when every editor initialised; the
                    // historical values are written after launch and the editors are told the blob
                    // was refreshed only after that.
                    this.LaunchLegacyEditors(jobItem, wrappers);
                    this.SetLegacyAppName(contentDefinitionItem, wrappers);
                    this.PopulateHistoricalProperties(jobItem, contentDefinitionItem, wrappers, dataBlobProxy);
                    this.CompleteLegacyEditorInitialisation(legacyEditors);
                    foreach (IDSPlugin wrapper in wrappers)
                    {
                        this.PreparePluginRelatedItems(wrapper, contentDefinitionItem);
                    }
                    this.ActivateFirstPlugin(wrappers);
                    // The first wrapper stands for the whole set, so a later request for this
                    // content activates it through ActivateContentIfLoaded.
                    this.SetLoadedPluginAssociatedWithContent(contentDefinitionItem, wrappers[0]);
                }
                return allInitialised;
            }
            finally
            {
                this.RequestEnableMainWindow(true);
                this.CloseSplashScreen();
            }
        }

        #endregion

        #region Helpers of the subclass

        /// <summary>
        /// Content definition GUID to the first wrapper plugin launched for it; entries are dropped
        /// once the host can no longer activate them.
        /// </summary>
        private readonly Dictionary<Guid, IDSPlugin> loadedPluginsByContent = new Dictionary<Guid, IDSPlugin>();
        /// <summary>
        /// Created lazily by EnsureCompatibilityShadowFormInitialised and recreated after disposal.
        /// </summary>
        private System.Windows.Forms.Form compatibilityShadowForm;
        private IApplicationSettings commonLegacyAppSettings;

        /// <summary>
        /// The settings shared by the legacy applications (stored under "LegacyApps").
        /// </summary>
        protected IApplicationSettings CommonLegacyAppSettings
        {
            // Created on first use and then reused for every read of the shared legacy settings.
            get { return this.commonLegacyAppSettings ?? (this.commonLegacyAppSettings = new ApplicationSettings(new AssemblyName("LegacyApps"))); }
        }

        protected bool IsClassicMode
        {
            get
            {
                IInformationItem state = this.GetStateInformationItem();
                // False when there is no application state item, as for ProductionMode below.
                return state != null && state.GetValueAsBool("ClassicMode", false);
            }
        }

        protected bool IsProductionMode()
        {
            IInformationItem state = this.GetStateInformationItem();
            return state != null && state.GetValueAsBool("ProductionMode", false);
        }

        protected IInformationItem GetStateInformationItem()
        {
            if (this.InformationManager == null || this.InformationManager.RootItem == null)
            {
                // Without a manager or a root item, callers treat every state flag as false.
                return null;
            }
            return this.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false);
        }

        protected void ReportProgress(string statusText)
        {
            // A zero current and total report only the status text.
            this.ReportProgress(statusText, 0, 0);
        }

        protected void ReportProgress(string statusText, int current, int total)
        {
            IDSPluginAction action = this.CreatePluginAction("ReportProgress");
            action.SetActionDataValue("StatusBarText", statusText);
            // Progress values are sent as doubles; the integer arguments are converted.
            action.SetActionDataValue("CurrentProgress", (double)current);
            action.SetActionDataValue("MaximumProgress", (double)total);
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        protected IDSPluginActionResponse RaiseRequest(IDSPluginAction action)
        {
            // The host answers by setting action.Response during the event, so the response is
            // read after the event returns and may be null if nobody answered.
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
            return action.Response;
        }

        protected void RequestDisableMainWindow(bool showWaitCursor)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestDisableMainWindow");
            action.SetActionDataValue("ShowWaitCursor", showWaitCursor);
            this.RaiseRequest(action);
        }

        protected void RequestEnableMainWindow(bool showNormalCursor)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestEnableMainWindow");
            action.SetActionDataValue("ShowNormalCursor", showNormalCursor);
            this.RaiseRequest(action);
        }

        protected bool RequestSelectItemInNavigation(Guid itemGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSelectItemInNavigation");
            action.SetActionDataValue("ItemGuid", itemGuid);
            // The home view is also activated, so the selection is visible.
            action.SetActionDataValue("ActivateHome", true);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            // A null response counts as failure, as in the other request helpers.
            return response != null && response.Result == ActionResult.Success;
        }

        protected void RefreshAndExpandSelectedViewableItem()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestSelectedViewableItemsRefresh"));
            // Only when the host returns the selected job's viewable item is it expanded;
            // otherwise nothing happens.
            IViewableItem jobViewableItem = response == null ? null : response.GetResponseDataValue("SelectedJobViewableItem", null) as IViewableItem;
            if (jobViewableItem != null)
            {
                jobViewableItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Asks the host to launch (and show) the document editor plugin for the job.
        /// </summary>
        protected bool LaunchDocumentEditorPlugin(IDSPlugin plugin, IInformationItem jobItem, bool switchToPlugin)
        {
            LegacyEditorWrapperPlugin wrapperPlugin = plugin as LegacyEditorWrapperPlugin;
            if (wrapperPlugin != null && jobItem != null)
            {
                // The job GUID is set before the launch request, so the wrapper already knows its
                // job when the host takes it.
                wrapperPlugin.LegacyEditorWrapper.RelatedJobItemGuid = jobItem.Guid;
            }
            IDSPluginAction action = this.CreatePluginAction("RequestLaunchPlugin");
            action.SetActionDataValue("Plugin", plugin);
            // Passed as a nullable bool, the type the host reads this value as.
            action.SetActionDataValue("SwitchToPlugin", (bool?)switchToPlugin);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        protected bool CloseAllOtherPlugins(bool closeOnlyPluginsDisallowingMDI)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestCloseAllPlugins");
            action.SetActionDataValue("CloseOnlyPluginsDisallowingMDI", closeOnlyPluginsDisallowingMDI);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        protected void ShowSplashScreen(string heading, System.Windows.Media.ImageSource image, string status)
        {
            // The splash manager is shared: a null heading or image keeps the previous one, while
            // the status is always replaced, even with null.
            SimpleSplashManager splash = SimpleSplashManager.GetSimpleSplashManager();
            if (heading != null)
            {
                splash.SplashHeading = heading;
            }
            if (image != null)
            {
                splash.SplashImage = image;
            }
            splash.SplashStatus = status;
            splash.Show();
        }

        protected void CloseSplashScreen()
        {
            SimpleSplashManager.CloseSplashScreen();
        }

        protected void ResetSplashScreen()
        {
            SimpleSplashManager.ResetSplashScreen();
        }

        protected void SetSplashScreenForLoadingApplicationWithFallbackValues(IDSPlugin relatedAboutPlugin, string displayName, System.Windows.Media.ImageSource icon)
        {
            // The about plugin's display name is preferred; the status line is cleared.
            this.ShowSplashScreen(relatedAboutPlugin != null ? relatedAboutPlugin.DisplayName : displayName, icon, null);
        }

        protected void SetDeviceTypeParams(IInformationItem item, IList<string> deviceTypeParams)
        {
            if (item != null && deviceTypeParams != null)
            {
                // Parameters are stored as one string joined by "//", e.g. ["a", "b"] becomes
                // "a//b"; a null item or list writes nothing.
                item.SetValue("DeviceTypeParameters", string.Join("//", deviceTypeParams));
            }
        }

        protected IList<string> GetDeviceTypeParams(IInformationItem item)
        {
            string paramsString = item == null ? null : item.GetValueAsString("DeviceTypeParameters", null);
            // Empty entries are dropped on reading, and an absent or empty value gives null rather
            // than an empty list.
            return string.IsNullOrEmpty(paramsString) ? null : new List<string>(paramsString.Split(new[] { "//" }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A new content definition item of the given ID below the job, for the device type.
        /// </summary>
        protected IInformationItem CreateContentDefinitionItem(IInformationItem jobItem, string contentDefinitionID, string deviceType, IList<string> deviceTypeParams, bool targetsDS6)
        {
            // The new item is stamped with this plugin's application name, which
            // GetDefaultContentDefinitionItemForJob later matches on.
            IInformationItem item = this.InformationManager.AddItem(jobItem, contentDefinitionID, PropertyStrings.ContentDefinitionDataType);
            item.SetValue(PropertyStrings.AppName, this.ApplicationName);
            item.SetValue(PropertyStrings.LegacyDeviceType, deviceType);
            item.SetValue(PropertyStrings.TargetsDS6, targetsDS6);
            this.SetDeviceTypeParams(item, deviceTypeParams);
            return item;
        }

        /// <summary>
        /// The job's first content definition of this plugin's application; null when none.
        /// </summary>
        protected IInformationItem GetDefaultContentDefinitionItemForJob(IInformationItem jobItem)
        {
            // Both the item type and the AppName must match, so another application's content
            // definition on the same job is ignored.
            return jobItem == null ? null : jobItem.SubItems.Values.FirstOrDefault(x => x.ItemTypeName == PropertyStrings.ContentDefinitionDataType && x.GetValueAsString(PropertyStrings.AppName, "") == this.ApplicationName);
        }

        /// <summary>
        /// The legacy device type of the job: its LegacyDeviceType, or that of its first content definition.
        /// </summary>
        protected string GetLegacyJobDeviceType(IInformationItem jobItem)
        {
            // The job's own value wins; only when it is missing or empty does its first content
            // definition supply one, using that item's ID when it has no device type, and "" when
            // there is no content definition.
            string result = jobItem.GetValueAsString(PropertyStrings.LegacyDeviceType, null);
            if (string.IsNullOrEmpty(result))
            {
                IInformationItem contentDefinition = jobItem.SubItems.Values.FirstOrDefault(x => x.ItemTypeName == PropertyStrings.ContentDefinitionDataType);
                result = contentDefinition == null ? "" : contentDefinition.GetValueAsString(PropertyStrings.LegacyDeviceType, contentDefinition.ID);
            }
            // Every "DS5_" in the value is removed, e.g. "DS5_X1" gives "X1".
            return result.Replace("DS5_", "");
        }

        /// <summary>
        /// The job's supported devices with their display names.
        /// </summary>
        protected IList<KeyValuePair<string, string>> GetSupportedDevicesNames(IInformationItem jobItem)
        {
            // Key is the device type, value its display name, in the order the hook returns them.
            return this.GetSupportedDevicesForLegacyJob(jobItem).Select(x => new KeyValuePair<string, string>(x, this.GetDeviceTypeDisplayName(x))).ToList();
        }

        /// <summary>
        /// Sets the job's device (its parent) to the given device type and saves it.
        /// </summary>
        protected bool? SetNewDeviceLevel(IInformationItem jobItem, string deviceType)
        {
            // The job's parent is treated as its device item.
            IInformationItem deviceItem = jobItem == null ? null : jobItem.Parent;
            if (deviceItem == null || string.IsNullOrEmpty(deviceType))
            {
                // A missing device item or empty type returns false without saving; otherwise the
                // save request's answer is returned, which may be null.
                return false;
            }
            deviceItem.SetValue(PropertyStrings.DeviceTypeProperty, deviceType);
            return this.RequestSaveInformationItem(deviceItem, false, true);
        }

        /// <summary>
        /// For an application without DS5 definitions, the devices whose name contains it.
        /// </summary>
        protected IList<string> GetSupportedDevicesForNonDS5Application(string applicationName)
        {
            // Types prefixed "DS5_" are excluded; the name match is a case-sensitive substring
            // test, so "Lab" matches "LabX" and "MyLab".
            return this.GetSupportedDevices().Where(x => !x.StartsWith("DS5_") && x.Contains(applicationName)).ToList();
        }

        protected string GetHomeCompanyCountryID()
        {
            IInformationItem site = this.InformationManager == null ? null : this.InformationManager.SiteRootItem;
            // "" when there is no manager, no site root or no country value.
            return site == null ? "" : site.GetValueAsString(PluginDataStrings.CountryIDKey, "");
        }

        protected string GetCountryIDForJob(IInformationItem jobItem)
        {
            IInformationItem company = jobItem;
            // The walk starts at the job itself and stops at the first item of type "Company".
            while (company != null && company.ItemTypeName != "Company")
            {
                company = company.Parent;
            }
            string countryID = company == null ? null : company.GetValueAsString(PluginDataStrings.CountryIDKey, null);
            // An empty country on the company falls back to the home company's country.
            return string.IsNullOrEmpty(countryID) ? this.GetHomeCompanyCountryID() : countryID;
        }

        protected void SetHomeCompanyCountryInBlob(IDataBlobProxy dataBlobProxy)
        {
            // Written at the root category under "HomeCountryID"; the job's own country goes under
            // "CountryID" in InitialiseLegacyEditors.
            dataBlobProxy.SetStateValue("HomeCountryID", this.GetHomeCompanyCountryID(), Category.Root, "AppInfoPlugin");
        }

        /// <summary>
        /// The order group of the device (its custom group, "Custom" appended, or its standard
        /// one) under the index, with the default addresses of the country's row in the
        /// OrderAddresses.config table (columns Device, Country, Email, Alias, CC, CCAlias), in
        /// the keys the ordering options read.
        /// </summary>
        protected void AddResponseValuesForDeviceOrderAddressDetails(IDSPluginActionResponse response, int index, string device, DataSet emailMap, bool custom, string countryID)
        {
            // A custom group has "Custom" appended, e.g. device "A" gives "ACustom" and the
            // description "<display name of A> (Custom)".
            string groupID = custom ? device + "Custom" : device;
            DataRow match = null;
            foreach (DataTable table in emailMap.Tables)
            {
                // Only tables with a Device column are searched; every row of every such table is
                // checked.
                if (!table.Columns.Contains("Device"))
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    // A table without a Country column matches any country.
                    bool countryMatches = !table.Columns.Contains("Country") || Convert.ToString(row["Country"]) == countryID;
                    if (Convert.ToString(row["Device"]) == groupID && countryMatches)
                    {
                        // No break follows, so when several rows match, the last one found wins.
                        match = row;
                    }
                }
            }
            // Each address field reads "" when no row matched or the row's table lacks that
            // column.
            Func<string, string> column = name => match != null && match.Table.Columns.Contains(name) ? Convert.ToString(match[name]) : "";
            // The index is appended to every key, so with index 2 the keys are "GroupID2",
            // "GroupDescription2" and so on, letting several groups share one response.
            response.SetResponseDataValue("GroupID" + index, groupID);
            response.SetResponseDataValue("GroupDescription" + index, this.GetDeviceTypeDisplayName(device) + (custom ? " (Custom)" : ""));
            response.SetResponseDataValue("GroupDefaultEmailAddress" + index, column("Email"));
            response.SetResponseDataValue("GroupDefaultEmailAlias" + index, column("Alias"));
            response.SetResponseDataValue("GroupDefaultCCAddress" + index, column("CC"));
            response.SetResponseDataValue("GroupDefaultCCAlias" + index, column("CCAlias"));
            // Every group defaults to e-mail and not fax, whatever the table holds.
            response.SetResponseDataValue("GroupDefaultSendByEmail" + index, true);
            response.SetResponseDataValue("GroupDefaultSendByFax" + index, false);
        }

        protected System.Windows.Forms.Form EnsureCompatibilityShadowFormInitialised()
        {
            if (this.compatibilityShadowForm == null || this.compatibilityShadowForm.IsDisposed)
            {
                // An invisible form kept off the taskbar; CreateControl creates its window handle
                // without showing it.
                this.compatibilityShadowForm = new System.Windows.Forms.Form { ShowInTaskbar = false, Opacity = 0 };
                this.compatibilityShadowForm.CreateControl();
            }
            return this.compatibilityShadowForm;
        }

        protected void SetApplicationNameInPlugin(string appName, LegacyEditorWrapperPlugin editorWrapper)
        {
            editorWrapper.LegacyEditorWrapper.AppName = appName;
        }

        /// <summary>
        /// The legacy editor of the class in the DLL, created with the data blob (and the name of
        /// its application).
        /// </summary>
        protected IEditor CreateLegacyEditorInstanceFromDLL(string dllPath, string className, IDataAccessible dataBlobProxy, string appName, object context)
        {
            // The class must exist (GetType throws otherwise) and must have a constructor taking
            // the data blob proxy as its only argument.
            Assembly assembly = Assembly.LoadFrom(dllPath);
            Type editorType = assembly.GetType(className, true);
            return (IEditor)Activator.CreateInstance(editorType, dataBlobProxy);
        }

        protected LegacyAboutWrapperPlugin CreateLegacyAboutWrapperPluginFromDLL(string className, string dllPath)
        {
            // Null when the DLL file is missing, the class is not found, or the instance is not an
            // IAboutPlugin.
            Type aboutType = File.Exists(dllPath) ? Assembly.LoadFrom(dllPath).GetType(className, false) : null;
            IAboutPlugin legacyAbout = aboutType == null ? null : Activator.CreateInstance(aboutType) as IAboutPlugin;
            return legacyAbout == null ? null : new LegacyAboutWrapperPlugin(legacyAbout, this.GetLegacyOBRootPath());
        }

        /// <summary>
        /// The data blob proxy over the job, for the content definition.
        /// </summary>
        protected IDataBlobProxy CreateDataBlobProxy(IInformationItem jobItem, IInformationItem contentDefinitionItem)
        {
            DataBlobProxy proxy = new DataBlobProxy { InformationManager = this.InformationManager, RelatedInformationItem = jobItem };
            // Initialise runs after the manager and the job are set, so it can use both.
            proxy.Initialise();
            // HideJobsLevel is false when there is no application state item.
            proxy.HideJobsLevel = this.GetStateInformationItem() != null && this.GetStateInformationItem().GetValueAsBool(PluginDataStrings.HideJobsLevel, false);
            return proxy;
        }

        /// <summary>
        /// Runs the compatibility DLL of the content (if any) over the blob before the editors load.
        /// </summary>
        protected void ProcessCompatibilityDLL(IInformationItem contentDefinitionItem, IDataBlobProxy dataBlobProxy)
        {
            string dllName = this.GetCompatibilityDllNameForContent(contentDefinitionItem);
            // Nothing happens when the content has no compatibility DLL or there is no blob.
            if (string.IsNullOrEmpty(dllName) || dataBlobProxy == null)
            {
                return;
            }
            string path = Path.Combine(this.GetLegacyOBRootPath(), dllName);
            if (File.Exists(path))
            {
                // Each exported type with a public Process method is instantiated with its
                // parameterless constructor and called with the blob; a missing DLL file is
                // skipped.
                foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes().Where(x => x.GetMethod("Process") != null))
                {
                    type.GetMethod("Process").Invoke(Activator.CreateInstance(type), new object[] { dataBlobProxy });
                }
            }
        }

        /// <summary>
        /// The about plugin of the content's application (from GetAboutPlugins); null when none.
        /// </summary>
        protected IDSPlugin GetRelatedAboutPlugin(IInformationItem contentDefinitionItem, IInformationItem jobItem)
        {
            string appName = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, "").Replace("DS5_", "");
            // The device type without "DS5_" is matched against each about plugin's Name or
            // GroupName, and the first match wins.
            return this.GetAboutPlugins().FirstOrDefault(x => x.Name == appName || x.GroupName == appName);
        }

        /// <summary>
        /// Tells each editor its language and country, then fills its controls from the blob;
        /// true when all of them did.
        /// </summary>
        protected bool InitialiseLegacyEditors(IInformationItem contentDefinitionItem, IDataBlobProxy dataBlobProxy, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers, string countryID)
        {
            bool allInitialised = true;
            // The job's country is stored in the blob before any editor reads its data.
            dataBlobProxy.SetStateValue("CountryID", countryID, Category.Root, "AppInfoPlugin");
            foreach (LegacyEditorWrapperPlugin wrapper in legacyEditorWrappers)
            {
                wrapper.RequiresRealDataBlob = this.CheckLegacyEditorRequiresRealDataBlob(wrapper.LegacyEditor);
                wrapper.LegacyEditorWrapper.RelatedContentDefinitionItemGuid = contentDefinitionItem.Guid;
                // The AND-assignment keeps going after a failure, so every editor is still
                // initialised while the overall result turns false.
                allInitialised &= wrapper.LegacyEditor.JobDataToControlValues();
            }
            return allInitialised;
        }

        /// <summary>
        /// Joins each wrapper to a synchroniser that copies the content definition's values to and from the blob.
        /// </summary>
        protected void InitialiseLegacyDataBlobSynchroniser(IInformationItem contentDefinitionItem, IDataBlobProxy dataBlobProxy, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers)
        {
            // One synchroniser is created for the blob and shared by all wrappers of this content.
            DataBlobSynchroniser synchroniser = new DataBlobSynchroniser { DataBlob = dataBlobProxy };
            LegacyBlobSynchronisationInitialiser.Init(synchroniser, this.InformationManager, contentDefinitionItem);
            foreach (LegacyEditorWrapperPlugin wrapper in legacyEditorWrappers)
            {
                wrapper.LegacyDataBlobSynchroniser = synchroniser;
            }
        }

        /// <summary>
        /// Writes the historical values the editors ask for into the blob state.
        /// </summary>
        protected void PopulateHistoricalProperties(IInformationItem jobItem, IInformationItem contentDefinitionItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers, IDataBlobProxy dataBlobProxy)
        {
            foreach (LegacyEditorWrapperPlugin wrapper in legacyEditorWrappers)
            {
                System.Collections.ArrayList required = wrapper.LegacyEditor.HistoricalPropertiesRequired();
                // An editor that returns null needs no historical values.
                if (required == null)
                {
                    continue;
                }
                foreach (object property in required)
                {
                    // Each required name, e.g. "Serial", is read from the job and stored as
                    // "Historical_Serial"; a value the job lacks is stored as null.
                    string key = Convert.ToString(property);
                    dataBlobProxy.SetStateValue("Historical_" + key, jobItem.GetValueAsString(key, null), Category.Root, "AppInfoPlugin");
                }
            }
        }

        protected void CompleteLegacyEditorInitialisation(IList<IEditor> legacyEditors)
        {
            foreach (IEditor editor in legacyEditors)
            {
                // Called once historical values are in the blob, so each editor can refresh from
                // the complete state.
                editor.BlobDataRefreshed();
            }
        }

        protected void PreparePluginRelatedItems(IDSPlugin plugin, IInformationItem contentDefinitionItem)
        {
            LegacyEditorWrapperPlugin wrapperPlugin = plugin as LegacyEditorWrapperPlugin;
            if (wrapperPlugin != null)
            {
                wrapperPlugin.LegacyEditorWrapper.RelatedContentDefinitionItemGuid = contentDefinitionItem.Guid;
            }
        }

        protected void ActivateFirstPlugin(IList<LegacyEditorWrapperPlugin> legacyEditorWrappers)
        {
            // With no wrappers nothing is activated.
            if (legacyEditorWrappers.Count > 0)
            {
                IDSPluginAction action = this.CreatePluginAction("RequestActivatePlugin");
                action.SetActionDataValue("TargetPlugin", legacyEditorWrappers[0]);
                this.RaiseRequest(action);
            }
        }

        protected void SetLoadedPluginAssociatedWithContent(IInformationItem contentDefinitionItem, IDSPlugin plugin)
        {
            // A later launch for the same content replaces the stored plugin.
            this.loadedPluginsByContent[contentDefinitionItem.Guid] = plugin;
        }

        /// <summary>
        /// Activates the plugin already loaded for the content; false when none is (any longer) open.
        /// </summary>
        protected bool ActivateContentIfLoaded(IInformationItem contentDefinitionItem)
        {
            IDSPlugin plugin;
            if (!this.loadedPluginsByContent.TryGetValue(contentDefinitionItem.Guid, out plugin))
            {
                return false;
            }
            IDSPluginAction action = this.CreatePluginAction("RequestActivatePlugin");
            action.SetActionDataValue("TargetPlugin", plugin);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            // A failed or unanswered activation means the plugin is gone, so its entry is removed
            // and the caller loads the content again.
            if (response != null && response.Result == ActionResult.Success)
            {
                return true;
            }
            this.loadedPluginsByContent.Remove(contentDefinitionItem.Guid);
            return false;
        }

        protected LegacyEditorWrapper GetLegacyEditorWrapperFromPlugin(IDSPlugin plugin)
        {
            LegacyEditorWrapperPlugin wrapperPlugin = plugin as LegacyEditorWrapperPlugin;
            return wrapperPlugin == null ? null : wrapperPlugin.LegacyEditorWrapper;
        }

        protected PrintoutType GetPrintoutType()
        {
            // A machine-level setting shared by the legacy applications, defaulting to "Full".
            string setting = this.CommonLegacyAppSettings.GetMachineSetting("LegacyPrintoutType", PrintoutType.Full.ToString());
            PrintoutType result;
            // Enum.TryParse is case-sensitive here and also accepts numbers: "Summary" and "1"
            // give Summary, while "summary" or any other unparsable value gives Full.
            return Enum.TryParse(setting, out result) ? result : PrintoutType.Full;
        }

        /// <summary>
        /// Adds the printable reports of the blob's content to the print report.
        /// </summary>
        protected void PrintLegacyDataBlob(IInformationItem contentDefinitionItem, IDataBlobProxy dataBlob, PrintoutType printoutType, IOBPrintReport printReport)
        {
            string printDll = this.GetPrintDllNameForContent(contentDefinitionItem);
            // Content without a print DLL adds nothing to the report.
            if (string.IsNullOrEmpty(printDll))
            {
                return;
            }
            string path = Path.Combine(this.GetLegacyOBRootPath(), printDll);
            if (File.Exists(path))
            {
                // Each exported type with a public Print method is instantiated and called with
                // the blob, true for a summary printout, and the report.
                foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes().Where(x => x.GetMethod("Print") != null))
                {
                    type.GetMethod("Print").Invoke(Activator.CreateInstance(type), new object[] { dataBlob, printoutType == PrintoutType.Summary, printReport });
                }
            }
        }

        #endregion

        #region Home items

        protected MenuItem AddContextMenuItem(IInformationItem informationItem, ItemCollection menuItems, string header, System.Windows.RoutedEventHandler click)
        {
            if (menuItems == null)
            {
                // Null when there is no menu to add to; the Tag carries the information item for
                // the click handler.
                return null;
            }
            MenuItem item = new MenuItem { Header = header, Tag = informationItem };
            item.Click += click;
            menuItems.Add(item);
            return item;
        }

        protected void AddContextMenuSeparatorAtPlaceholder(ItemCollection menuItems)
        {
            // A separator is added only after at least one item and never straight after another
            // separator.
            if (menuItems != null && menuItems.Count > 0 && !(menuItems[menuItems.Count - 1] is Separator))
            {
                menuItems.Add(new Separator());
            }
        }

        /// <summary>
        /// One task per item (e.g. "View" + app name for each content definition), replacing
        /// earlier tasks of that key.
        /// </summary>
        protected void AddTasksToViewableItem(IList<IInformationItem> items, IViewableItem targetViewableItem, string taskKey, string displayName, EventHandler<EventArgs> click)
        {
            // Earlier tasks under this key are removed first, so calling again replaces the tasks
            // instead of duplicating them.
            this.RemoveTasksFromViewableItem(targetViewableItem, taskKey);
            foreach (IInformationItem item in items)
            {
                // Every task shows the same text; its AssociatedData carries the item, which lets
                // the shared click handler tell them apart.
                ViewableItemTask task = new ViewableItemTask { Key = taskKey, DisplayText = displayName, AssociatedData = item, IsEnabled = true };
                task.Clicked += click;
                targetViewableItem.Tasks.Add(task);
            }
        }

        protected void RemoveTasksFromViewableItem(IViewableItem targetViewableItem, string taskKey)
        {
            // The matching tasks are copied to a list first, so removing them does not change the
            // collection being enumerated.
            foreach (IViewableItemTask task in targetViewableItem.Tasks.Where(x => x.Key == taskKey).ToList())
            {
                targetViewableItem.Tasks.Remove(task);
            }
        }

        protected void AddTaskToTaskPaneGroup(IInformationItem informationItem, IOBTaskPaneItem taskPaneGroupItem, string taskKey, string displayName, IViewableItem targetViewableItem, EventHandler<EventArgs> click)
        {
            IOBTaskPaneItem task = taskPaneGroupItem.Add(taskKey, TaskPaneItemDisplayType.Task, displayName);
            // The handler gets the information item, the viewable item and the task itself through
            // AssociatedData.
            task.AssociatedData = new TaskAssociatedInfo { InformationItem = informationItem, ViewableItem = targetViewableItem, TaskPaneItem = task };
            task.Clicked += click;
        }

        #endregion
    }
}
