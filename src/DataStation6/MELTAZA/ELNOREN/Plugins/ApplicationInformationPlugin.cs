/*
 * Turns host requests, sent as named actions, into overridable hooks for one application's plugin,
 * and raises the plugin's own requests back to the host as events. Do lets the DSPlugin base
 * supply the response first and only dispatches when its result is still the default value.
 * DoInitialise must come first: it stores the information manager, authoriser and task pane
 * manager that later handlers read, and hooks the assembly resolver. Each Do method sets the
 * response result and data, while the matching virtual hook returns a neutral default until a
 * subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Base of the application information plugins (found by DSFrameworkManager in the
    /// *ApplicationInformationPlugin.dll files). Such a plugin speaks for one application: it names
    /// its device types, adds its tasks and menu entries to the home items, reports its smart
    /// groups, supported devices and job icons, and prepares print reports. The host sends the
    /// requests as actions; Do turns them into the overridable members below.
    /// </summary>
    public abstract class ApplicationInformationPlugin : DSPlugin
    {
        #region Host-supplied state

        /// <summary>
        /// Filled by DoInitialise, which throws when it is missing. Item lookups in the handlers
        /// give null while it is unset.
        /// </summary>
        public IInformationManager InformationManager { get; set; }

        /// <summary>
        /// May stay null; UserIsAuthorisedTo then denies every permission.
        /// </summary>
        public IOBAuth Authoriser { get; set; }

        public IOBTaskPaneManager TaskPaneManager { get; set; }

        /// <summary>
        /// Set only at the end of DoInitialise, from InitialiseInformationItemTypes. It stays false
        /// if DoInitialise throws before that point.
        /// </summary>
        public bool IsInitialised { get; private set; }

        /// <summary>
        /// The name of the application this plugin speaks for.
        /// </summary>
        public virtual string ApplicationName
        {
            // Defaults to the DSPlugin Name, which is the runtime type name unless overridden.
            get { return this.Name; }
        }

        /// <summary>
        /// "major.minor" of Version.
        /// </summary>
        public virtual string VersionMajorMinor
        {
            get
            {
                // A null Version is read as an empty string so Split cannot throw. That gives one
                // empty part, and the null Version is returned unchanged.
                string[] parts = (this.Version ?? string.Empty).Split('.');
                return parts.Length >= 2 ? parts[0] + "." + parts[1] : this.Version;
            }
        }

        /// <summary>
        /// The folder of the plugin's translation database.
        /// </summary>
        protected virtual string TextDBPath
        {
            get { return null; }
        }

        protected bool UserIsAuthorisedTo(string permission)
        {
            // Without an authoriser every check fails, including any made before initialisation.
            return this.Authoriser != null && this.Authoriser.IsAuthorisedTo(permission);
        }

        /// <summary>
        /// Asks the host to save the item (and its sub-items) now.
        /// </summary>
        protected bool RequestSaveInformationItem(IInformationItem item, bool saveSubItems, bool suppressValidityCheck)
        {
            // The item goes to the host as a one-element list under the "Items" scope, with the
            // save flags beside it.
            IDSPluginAction action = this.CreatePluginAction("RequestSave");
            action.SetActionDataValue("Scope", "Items");
            action.SetActionDataValue("Items", new List<IInformationItem> { item });
            action.SetActionDataValue("SaveSubItems", saveSubItems);
            action.SetActionDataValue("SuppressValidityCheck", suppressValidityCheck);
            // OnActionOccurred attaches a response if none exists, logs the action and invokes the
            // subscribers synchronously. The result can therefore be read right after this call.
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
            // True only when a subscriber set the response result to Success. No subscriber, or
            // any other result, gives false.
            return action.Response != null && action.Response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to show the notes of the item (and open the given note).
        /// </summary>
        protected void RequestNotesView(Guid itemGuid, Guid noteGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestNotesView");
            action.SetActionDataValue("ItemGuid", itemGuid);
            action.SetActionDataValue("NoteGuid", noteGuid);
            // No response is read back, so the caller cannot tell whether the host showed the
            // notes.
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        #endregion

        #region Action dispatch

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            // The base returns the action's response, creating one if needed. A result already set
            // on it means some earlier handling took place.
            IDSPluginActionResponse response = base.Do(action);
            // Dispatch only runs while the result is still the default, so an already-answered
            // action is not handled twice. Unknown action types match no case and keep the default
            // result.
            if (response.Result == default(ActionResult))
            {
                switch (action.ActionType)
                {
                    case "Initialise": this.DoInitialise(action, response); break;
                    case "CompleteInitialise": this.DoCompleteInitialise(action, response); break;
                    case "UpdateHomeItemTasks": this.DoUpdateHomeItemTasks(action, response); break;
                    case "UpdateHomeItemContextMenu": this.DoUpdateHomeItemContextMenu(action, response); break;
                    case "UpdateDeviceSelectionContextMenu": this.DoUpdateDeviceSelectionContextMenu(action, response); break;
                    case "GetJobInfo": this.DoGetJobInfo(action, response); break;
                    case "GetDeviceTypeInfo": this.DoGetDeviceTypeInfo(action, response); break;
                    case "GetSupportedSmartGroups": this.DoGetSupportedSmartGroups(action, response); break;
                    case "GetSupportedDevices": this.DoGetSupportedDevices(action, response); break;
                    case "CheckQuickCreateSupport": this.DoCheckQuickCreateSupport(action, response); break;
                    case "UpdateMetaDataForExportItems": this.DoUpdateMetaDataForExportItems(action, response); break;
                    case "ImportMetaData": this.DoImportMetaData(action, response); break;
                    case "InformJobAdded": this.DoInformJobAdded(action, response); break;
                    case "GetAboutPlugins": this.DoGetAboutPlugins(action, response); break;
                    case "CheckCanPrint": this.DoCheckCanPrint(action, response); break;
                    case "PreparePrintReport": this.DoPreparePrintReport(action, response); break;
                }
            }
            return response;
        }

        /// <summary>
        /// Takes the host's information manager, authoriser, task pane and root path, then runs
        /// the plugin's own initialisation.
        /// </summary>
        protected virtual void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Each lookup passes the current value as its second argument, so a repeated
            // Initialise keeps earlier values where the action carries none. The as-casts yield
            // null for a value of the wrong type.
            this.InformationManager = action.GetActionDataValue("InformationManager", this.InformationManager) as IInformationManager;
            this.Authoriser = action.GetActionDataValue("Authoriser", this.Authoriser) as IOBAuth;
            this.TaskPaneManager = action.GetActionDataValue("TaskPaneManager", this.TaskPaneManager) as IOBTaskPaneManager;
            this.Translations = action.GetActionDataValue("TranslationHandler", this.Translations) as ITranslationsBindableWrapper;
            this.OBRootPath = action.GetActionDataValue("OBRootPath", this.OBRootPath) as string;
            // The information manager is the only required value: without it the plugin cannot
            // resolve items. The exception leaves IsInitialised unchanged.
            if (this.InformationManager == null)
            {
                throw new PluginFunctionalityException("Error retrieving 'InformationManager' data value from Initialise action.", action);
            }

            // The language is switched before the item types are set up, so any text those types
            // read is already translated.
            this.InitialiseTranslationHandling();
            bool initialised = this.InitialiseInformationItemTypes();
            if (initialised)
            {
                // Removing before adding keeps one subscription when Initialise arrives again.
                // Removing a handler that was never added does nothing.
                AppDomain.CurrentDomain.AssemblyResolve -= this.CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += this.CurrentDomain_AssemblyResolve;
                // Subclass extras run only after the item types succeeded.
                this.InitialiseAdditional();
            }
            this.IsInitialised = initialised;
            // A failed type initialisation reports Failure rather than throwing, and leaves the
            // resolver unhooked.
            response.Result = initialised ? ActionResult.Success : ActionResult.Failure;
        }

        /// <summary>
        /// Runs once all plugins are initialised.
        /// </summary>
        protected virtual void DoCompleteInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// The base has no item types to set up, so it reports success.
        /// </summary>
        protected virtual bool InitialiseInformationItemTypes()
        {
            return true;
        }

        protected virtual void InitialiseAdditional()
        {
        }

        #endregion

        #region Home item tasks and menus

        private IInformationItem GetActionItem(IDSPluginAction action)
        {
            // The data value is unboxed to a Guid; the empty Guid is passed as the fallback
            // argument.
            Guid guid = (Guid)action.GetActionDataValue("InformationItemGuid", Guid.Empty);
            // An empty Guid or a missing information manager gives null, which every caller treats
            // as NotHandled.
            return guid == Guid.Empty || this.InformationManager == null ? null : this.InformationManager.GetItem(guid);
        }

        /// <summary>
        /// Adds the plugin's tasks for the item (by its type) to the named task-pane context and
        /// group.
        /// </summary>
        protected virtual void DoUpdateHomeItemTasks(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IInformationItem item = this.GetActionItem(action);
            IViewableItem viewableItem = action.GetActionDataValue("TargetViewableItem") as IViewableItem;
            IOBTaskPaneContext context = null;
            IOBTaskPaneItem groupItem = null;
            string contextName = action.GetActionDataValue("TaskPaneContextName") as string;
            // The context is only looked up when a task pane manager exists and a context name was
            // sent. The group is looked up only within a found context.
            if (this.TaskPaneManager != null && !string.IsNullOrEmpty(contextName))
            {
                context = this.TaskPaneManager.GetContext(contextName);
                string groupName = action.GetActionDataValue("TaskPaneTargetGroupItemName") as string;
                if (context != null && !string.IsNullOrEmpty(groupName))
                {
                    // The hooks may therefore receive a null context or group and must check
                    // before adding tasks.
                    groupItem = context.RootItem.GetItem(groupName);
                }
            }

            // Stays NotHandled for a missing item or an item type other than Job or Device.
            ActionResult result = ActionResult.NotHandled;
            if (item != null)
            {
                switch (item.ItemType.Name)
                {
                    case "Job": result = this.UpdateHomeItemTasksForJob(item, context, groupItem, viewableItem); break;
                    case "Device": result = this.UpdateHomeItemTasksForDevice(item, context, groupItem, viewableItem); break;
                }
            }
            response.Result = result;
        }

        protected virtual ActionResult UpdateHomeItemTasksForJob(IInformationItem jobInformationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem)
        {
            return ActionResult.Success;
        }

        protected virtual ActionResult UpdateHomeItemTasksForDevice(IInformationItem deviceInformationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem)
        {
            return ActionResult.Success;
        }

        protected virtual void DoUpdateHomeItemContextMenu(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IInformationItem item = this.GetActionItem(action);
            ItemCollection menuItems = action.GetActionDataValue("TargetMenuItemsCollection") as ItemCollection;
            // Only Job items get menu entries here; a missing item or menu collection gives
            // NotHandled.
            response.Result = item != null && menuItems != null && item.ItemType.Name == "Job"
                ? this.UpdateHomeItemContextMenuForJob(item, action.GetActionDataValue("TargetViewableItem") as IViewableItem, menuItems)
                : ActionResult.NotHandled;
        }

        protected virtual ActionResult UpdateHomeItemContextMenuForJob(IInformationItem jobInformationItem, IViewableItem targetViewableItem, ItemCollection menuItems)
        {
            return ActionResult.Success;
        }

        protected virtual void DoUpdateDeviceSelectionContextMenu(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IInformationItem item = this.GetActionItem(action);
            ItemCollection menuItems = action.GetActionDataValue("TargetMenuItemsCollection") as ItemCollection;
            // Unlike the home item menu, any item type is passed on. The device type may be null
            // when the action carries none.
            response.Result = item != null && menuItems != null
                ? this.UpdateDeviceSelectionContextMenuForJob(item, action.GetActionDataValue("TargetViewableItem") as IViewableItem, menuItems, action.GetActionDataValue("DeviceType") as string)
                : ActionResult.NotHandled;
        }

        protected virtual ActionResult UpdateDeviceSelectionContextMenuForJob(IInformationItem jobInformationItem, IViewableItem targetViewableItem, ItemCollection menuItems, string deviceType)
        {
            return ActionResult.Success;
        }

        #endregion

        #region Devices, jobs and smart groups

        /// <summary>
        /// The device types this application handles.
        /// </summary>
        protected virtual IList<string> GetSupportedDevices()
        {
            // An empty list makes DoGetJobInfo return without a result for every job.
            return new List<string>();
        }

        protected virtual string GetDeviceTypeDisplayName(string deviceType)
        {
            return null;
        }

        protected virtual string GetDeviceTypeShortDisplayName(string deviceType)
        {
            // Falls back to the full display name, so subclasses need only override that one.
            return this.GetDeviceTypeDisplayName(deviceType);
        }

        protected virtual ImageSource GetIconForJob(string deviceType, IInformationItem jobItem)
        {
            return null;
        }

        protected virtual ImageSource GetIconForContentDefinition(IInformationItem contentDefinitionItem)
        {
            return null;
        }

        protected virtual string GetDocumentShortDisplayNameForContentDefinition(IInformationItem contentDefinitionItem)
        {
            return null;
        }

        protected virtual void DoGetSupportedDevices(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Rebuilt on every request from GetSupportedDevices.
            response.SetResponseDataValue("SupportedDevices", this.GetSupportedDevices());
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Display names of a device (by DeviceGuid or DeviceType) when the type is one of this
        /// application's.
        /// </summary>
        protected virtual void DoGetDeviceTypeInfo(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A device type sent with the action wins; the Guid is only used when no type was
            // sent.
            string deviceType = action.GetActionDataValue("DeviceType") as string;
            Guid deviceGuid = (Guid)action.GetActionDataValue("DeviceGuid", Guid.Empty);
            if (deviceType == null && deviceGuid != Guid.Empty && this.InformationManager != null)
            {
                IInformationItem device = this.InformationManager.GetItem(deviceGuid);
                // The type comes from the device item's DeviceType value, so an unknown Guid
                // leaves it null.
                deviceType = device == null ? null : device.GetValue("DeviceType") as string;
            }
            string displayName = deviceType == null ? null : this.GetDeviceTypeDisplayName(deviceType);
            // With the base returning null names, the result is never set. The host then sees the
            // action as unanswered by this application.
            if (displayName != null)
            {
                response.SetResponseDataValue("DeviceTypeDisplayName", displayName);
                response.SetResponseDataValue("DeviceTypeShortDisplayName", this.GetDeviceTypeShortDisplayName(deviceType));
                response.Result = ActionResult.Success;
            }
        }

        /// <summary>
        /// The icon and document name of a job (JobGuid) whose device type is one of this
        /// application's.
        /// </summary>
        protected virtual void DoGetJobInfo(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // An empty Guid or missing information manager ends the handler with no result.
            Guid jobGuid = (Guid)action.GetActionDataValue("JobGuid", Guid.Empty);
            IInformationItem jobItem = jobGuid == Guid.Empty || this.InformationManager == null ? null : this.InformationManager.GetItem(jobGuid);
            if (jobItem == null)
            {
                return;
            }
            IInformationItem deviceItem = jobItem.FindAncestorOfType("Device");
            // The device ancestor's type is used; a job without a Device ancestor is asked for its
            // own DeviceType value.
            string deviceType = (deviceItem ?? jobItem).GetValue("DeviceType") as string;
            // Jobs of other applications' device types are left unanswered, so another plugin can
            // claim them.
            if (deviceType == null || !this.GetSupportedDevices().Contains(deviceType))
            {
                return;
            }
            // The icon is only built when the host asks for it; the flag falls back to false.
            if ((bool)action.GetActionDataValue("GetIcon", false))
            {
                response.SetResponseDataValue("Icon", this.GetIconForJob(deviceType, jobItem));
            }
            // Only the first matching ContentDefinition is used.
            IInformationItem contentDefinition = jobItem.FindMatchingItems(null, "ContentDefinition", false).FirstOrDefault();
            if (contentDefinition != null)
            {
                response.SetResponseDataValue("DefaultDocumentShortDisplayName", this.GetDocumentShortDisplayNameForContentDefinition(contentDefinition));
            }
            // Success is reported even when no content definition was found and no name was added.
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Subclasses add their smart groups as SmartGroupName/SmartGroupDisplayName/
        /// SmartGroupContentChecker + index and set Count.
        /// </summary>
        protected virtual void DoGetSupportedSmartGroups(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Count 0 tells the host there are no indexed entries to read.
            response.SetResponseDataValue("Count", 0);
            response.Result = ActionResult.Success;
        }

        protected virtual bool CheckQuickCreateSupport()
        {
            return false;
        }

        protected virtual void DoCheckQuickCreateSupport(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The base reports false, so quick create is off unless overridden.
            response.SetResponseDataValue("QuickCreateSupported", this.CheckQuickCreateSupport());
            response.Result = ActionResult.Success;
        }

        protected virtual void DoInformJobAdded(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.Success;
        }

        protected virtual void DoUpdateMetaDataForExportItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.Success;
        }

        protected virtual void DoImportMetaData(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.Success;
        }

        #endregion

        #region About plugins

        /// <summary>
        /// The about pages this application supplies: a new list, to which subclasses add theirs
        /// (and which they keep, where they keep their pages).
        /// </summary>
        protected virtual IList<IDSPlugin> GetAboutPlugins(bool forceReload = false)
        {
            // A fresh list on each call, whatever forceReload says.
            return new List<IDSPlugin>();
        }

        protected virtual void DoGetAboutPlugins(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // ForceReload falls back to false when the host does not send it.
            response.SetResponseDataValue("AboutPlugins", this.GetAboutPlugins((bool)action.GetActionDataValue("ForceReload", false)));
            response.Result = ActionResult.Success;
        }

        #endregion

        #region Printing

        protected virtual bool CheckCanPrint(IOBPrintReport printReport)
        {
            return false;
        }

        protected virtual void PreparePrintReport(IOBPrintReport printReport)
        {
        }

        protected virtual void DoCheckCanPrint(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IOBPrintReport report = action.GetActionDataValue("PrintReport") as IOBPrintReport;
            // A missing or wrong-typed report gives CanPrint false, with the action still answered
            // Success.
            response.SetResponseDataValue("CanPrint", report != null && this.CheckCanPrint(report));
            response.Result = ActionResult.Success;
        }

        protected virtual void DoPreparePrintReport(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IOBPrintReport report = action.GetActionDataValue("PrintReport") as IOBPrintReport;
            // Printability is checked again here, so a report is never prepared without
            // CheckCanPrint agreeing. Otherwise the result stays unset.
            if (report != null && this.CheckCanPrint(report))
            {
                this.PreparePrintReport(report);
                // The outcome is read from the report after preparation: ReportOK false gives
                // Failure.
                response.Result = report.ReportOK ? ActionResult.Success : ActionResult.Failure;
            }
        }

        #endregion

        #region Assembly resolution

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Subscribed in DoInitialise only after the item types initialise. A null return lets
            // the runtime try other handlers or fail the load.
            return this.AssemblyResolve(args.Name, args.RequestingAssembly);
        }

        /// <summary>
        /// Finds assemblies of this application that the default probing misses; null when the
        /// plugin knows none.
        /// </summary>
        protected virtual Assembly AssemblyResolve(string targetAssemblyName, Assembly requestingAssembly)
        {
            // Returns null in the base, so this plugin resolves nothing unless a subclass
            // overrides it.
            return null;
        }

        #endregion
    }
}
