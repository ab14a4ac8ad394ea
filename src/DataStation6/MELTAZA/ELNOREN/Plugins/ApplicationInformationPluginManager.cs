/*
 * Keeps plugin tasks and context menus in step with whichever job, device, patient or company task
 * pane is about to open. When a pane's context raises PrepareToActivate, its handler first has
 * every plugin clear its home-item tasks. It then reads the selected item's GUID from the
 * "ApplicationState" information item and sends each plugin in OrderedPlugins an
 * "UpdateHomeItemTasks" action that carries that item, the pane context key and the group key.
 * Context menus are filled the same way with "UpdateHomeItemContextMenu". A plugin can also ask
 * for the selected viewable items to be refreshed; the manager raises an event and returns
 * whatever its subscribers supplied.
 */
using System;
using System.Windows.Controls;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Plugins
{
    public class ApplicationInformationPluginManager : DSPluginManager
    {
        /// <summary>
        /// The job and device fields may hold the same context object. The property setters below
        /// keep one subscription for that shared object, and the device handler then refreshes both
        /// panes.
        /// </summary>
        private IOBTaskPaneContext jobTaskPaneContext;
        private IOBTaskPaneContext deviceTaskPaneContext;
        private IOBTaskPaneContext patientTaskPaneContext;
        private IOBTaskPaneContext companyTaskPaneContext;
        /// <summary>
        /// Group items are never read as objects; only their Key is sent to plugins as
        /// "TaskPaneTargetGroupItemName", naming the group that receives the tasks.
        /// </summary>
        public IOBTaskPaneItem JobTaskPaneGroupItem { get; set; }
        public IOBTaskPaneItem DeviceTaskPaneGroupItem { get; set; }
        public IOBTaskPaneItem PatientTaskPaneGroupItem { get; set; }
        public IOBTaskPaneItem CompanyTaskPaneGroupItem { get; set; }


        public ApplicationInformationPluginManager() : base()
        {
        }

        public ApplicationInformationPluginManager(String language) : base(language)
        {
        }


        public ApplicationInformationPluginManager(String language, Menu mainMenu) : base(language, mainMenu)
        {
        }


        /// <summary>
        /// Activation is only passed on as an ActionOccurred event, and the response is left as it
        /// came in.
        /// </summary>
        protected override void HandleRequestActivatePlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            OnActionOccurred(new DSPluginActionEventArgs(action));
        }


        public IOBTaskPaneContext JobTaskPaneContext
        {
            get { return jobTaskPaneContext; }
            set
            {
                // The old job context is unsubscribed only when it is not the device context,
                // because a shared context carries the device handler, not the job handler.
                if ((jobTaskPaneContext != deviceTaskPaneContext) && (jobTaskPaneContext != null))
                {
                    jobTaskPaneContext.PrepareToActivate -= jobTaskPaneContext_PrepareToActivate;
                }

                jobTaskPaneContext = value;

                // For example, if the device context is A and job is then set to A, no job handler
                // is attached. A's device handler refreshes the job pane as well, so each
                // activation runs one cleanup.
                if ((jobTaskPaneContext != deviceTaskPaneContext) && (jobTaskPaneContext != null))
                {
                    jobTaskPaneContext.PrepareToActivate += jobTaskPaneContext_PrepareToActivate;
                }

            }
        }

        public IOBTaskPaneContext DeviceTaskPaneContext
        {
            get { return deviceTaskPaneContext; }
            set
            {
                if (deviceTaskPaneContext != null)
                {
                    deviceTaskPaneContext.PrepareToActivate -= deviceTaskPaneContext_PrepareToActivate;
                    // When a device context that was shared with job is replaced by something
                    // other than the job context, the job handler is attached to it. The device
                    // handler no longer covers the job pane, and the job setter never subscribed
                    // while the context was shared.
                    if ((deviceTaskPaneContext == jobTaskPaneContext) && (value != jobTaskPaneContext))
                    {
                        jobTaskPaneContext.PrepareToActivate += jobTaskPaneContext_PrepareToActivate;
                    }
                }

                deviceTaskPaneContext = value;

                if (deviceTaskPaneContext != null)
                {
                    deviceTaskPaneContext.PrepareToActivate += deviceTaskPaneContext_PrepareToActivate;
                }
            }
        }

        public IOBTaskPaneContext PatientTaskPaneContext
        {
            get { return patientTaskPaneContext; }
            set 
            {
                if (patientTaskPaneContext != null)
                {
                    patientTaskPaneContext.PrepareToActivate -= patientTaskPaneContext_PrepareToActivate;
                }

                patientTaskPaneContext = value;
                
                if (patientTaskPaneContext != null)
                {
                    
                    patientTaskPaneContext.PrepareToActivate += patientTaskPaneContext_PrepareToActivate;
                }
                
            }
        }

        public IOBTaskPaneContext CompanyTaskPaneContext
        {
            get { return companyTaskPaneContext; }
            set 
            {
                if (companyTaskPaneContext != null)
                {
                    companyTaskPaneContext.PrepareToActivate -= companyTaskPaneContext_PrepareToActivate;
                }

                companyTaskPaneContext = value;
                
                if (companyTaskPaneContext != null)
                {
                    companyTaskPaneContext.PrepareToActivate += companyTaskPaneContext_PrepareToActivate;
                }
            }
        }

        /// <summary>
        /// Cleanup must come before the update, or tasks left over from the last pane would stay
        /// beside the new ones.
        /// </summary>
        private void jobTaskPaneContext_PrepareToActivate(Object sender, ActivationEventArgs e)
        {
            CleanUpTasks();

            UpdateTasks(GetSelectedItemGuid("SelectedJobGuid"), jobTaskPaneContext, JobTaskPaneGroupItem);
        }

        private void deviceTaskPaneContext_PrepareToActivate(Object sender, ActivationEventArgs e)
        {
            CleanUpTasks();

            UpdateTasks(GetSelectedItemGuid("SelectedDeviceGuid"), deviceTaskPaneContext, DeviceTaskPaneGroupItem);

            // For a shared context, the job pane is refreshed after the device pane. Both updates
            // follow the single cleanup above, so the device tasks are not wiped by the job
            // refresh.
            if (deviceTaskPaneContext == jobTaskPaneContext)
            {
                UpdateTasks(GetSelectedItemGuid("SelectedJobGuid"), jobTaskPaneContext, JobTaskPaneGroupItem);
            }
        }

        private void patientTaskPaneContext_PrepareToActivate(Object sender, ActivationEventArgs e)
        {
            CleanUpTasks();
            
            UpdateTasks(GetSelectedItemGuid("SelectedPatientGuid"), patientTaskPaneContext, PatientTaskPaneGroupItem);
        }

        private void companyTaskPaneContext_PrepareToActivate(Object sender, ActivationEventArgs e)
        {
            CleanUpTasks();

            UpdateTasks(GetSelectedItemGuid("SelectedCompanyGuid"), companyTaskPaneContext, CompanyTaskPaneGroupItem);
        }



        /// <summary>
        /// Gets the selected info item guid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private Guid GetSelectedItemGuid(String propertyName)
        {
            // Guid.Empty is the result both when no ApplicationState item exists and when it lacks
            // the named property, because Guid.Empty is also passed as the default.
            Guid retVal = Guid.Empty;

            IInformationItem appStateItem = InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false);
            if (appStateItem != null)
            {
                retVal = appStateItem.GetValueAsGuid(propertyName, Guid.Empty);
            }
            return retVal;
        }


        /// <summary>
        /// Cleans up tasks on all the plugins
        /// </summary>
        private void CleanUpTasks()
        {
            // Cleanup is a named action sent to every plugin, so each plugin decides what it
            // removes.
            foreach (IDSPlugin plugin in OrderedPlugins)
            {
                CleanupTasksForPlugin(plugin);
            }
        }

        /// <summary>
        /// Cleans up tasks on the specified plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        private void CleanupTasksForPlugin(IDSPlugin plugin)
        {
            if (plugin != null)
            {
                plugin.PerformAction("CleanUpHomeItemTasks");
            }
        }


        /// <summary>
        /// Picks the pane from the item's type name: "Job", "Device", "Patient" or "Company". An
        /// item that is not found, or any other type name, does nothing.
        /// </summary>
        private void UpdateTasks(Guid informationItemGuid)
        {
            IInformationItem informationItem = InformationManager.GetItem(informationItemGuid);
            if (informationItem != null)
            {
                String type = informationItem.ItemType.Name;
                switch (type)
                {
                    case "Job" :
                        UpdateTasks(informationItem, JobTaskPaneContext, JobTaskPaneGroupItem);
                        break;

                    case "Device":
                        UpdateTasks(informationItem, DeviceTaskPaneContext, DeviceTaskPaneGroupItem);
                        break;

                    case "Patient":
                        UpdateTasks(informationItem, PatientTaskPaneContext, PatientTaskPaneGroupItem);                
                        break;

                    
                    case "Company":
                        UpdateTasks(informationItem, CompanyTaskPaneContext, CompanyTaskPaneGroupItem);
                        break;
                }
            }
        }

        private void UpdateTasks(Guid informationItemGuid, IOBTaskPaneContext taskPaneContext, IOBTaskPaneItem taskPaneGroupItem)
        {

            IInformationItem informationItem = null;
            // An empty GUID skips the lookup. The null item then yields actions with no
            // "InformationItemGuid" entry, which lets plugins clear the pane rather than fill it.
            if (informationItemGuid != Guid.Empty)
            {
                informationItem = InformationManager.GetItem(informationItemGuid);
            }

            
            // An item the information manager does not return also ends up here as null.
            UpdateTasks(informationItem, taskPaneContext, taskPaneGroupItem);
        }


        public void UpdateTasks(IInformationItem item, IOBTaskPaneContext taskPaneContext, IOBTaskPaneItem taskPaneGroupItem, IViewableItem targetViewableItem)
        {
            // Same fan-out as the overload below, with the target viewable item also passed.
            foreach (IDSPlugin plugin in OrderedPlugins)
            {
                UpdateTasksForPlugin(plugin, item, taskPaneContext, taskPaneGroupItem, targetViewableItem);
            }
        }
        /// <summary>
        /// Updates the tasks.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="taskPaneContext">The task pane context.</param>
        /// <param name="taskPaneGroupItem">The task pane group item.</param>
        public void UpdateTasks(IInformationItem item, IOBTaskPaneContext taskPaneContext, IOBTaskPaneItem taskPaneGroupItem)
        {
            // The message string, built from the context and the item, is only made when this
            // level check passes.
            if (OBLogger.LogSeverityLevel < 0)
            {
                OBLogger.WriteOBLog("Task Pane", "Updating Tasks For Context: " + taskPaneContext + " and item: " + item, OBLoggerSeverity.InfoDebugLevel1);
            
            }

            foreach (IDSPlugin plugin in OrderedPlugins)
            {
                UpdateTasksForPlugin(plugin, item, taskPaneContext, taskPaneGroupItem, null);
            }
        }

        /// <summary>
        /// With no context or group item, the action carries only the item GUID and the target
        /// viewable item.
        /// </summary>
        public void UpdateTasks(IInformationItem item, IViewableItem targetViewableItem)
        {
            foreach (IDSPlugin plugin in OrderedPlugins)
            {
                UpdateTasksForPlugin(plugin, item, null, null, targetViewableItem);
            }
        }

        
        


        /// <summary>
        /// Updates the tasks for plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="informationItem">The information item.</param>
        /// <param name="taskPaneContext">The task pane context.</param>
        /// <param name="taskPaneGroupItem">The task pane group item.</param>
        private void UpdateTasksForPlugin(IDSPlugin plugin, IInformationItem informationItem,  IOBTaskPaneContext taskPaneContext, IOBTaskPaneItem taskPaneGroupItem, IViewableItem targetViewableItem)
        {
            // Every data key is set only when its value is non-null, so a plugin sees the key
            // absent rather than a null entry. Source names this manager as the sender.
            IDSPluginAction action = plugin.CreateAction("UpdateHomeItemTasks");
            action.Source = "ApplicationInfoPluginManager";
            if (informationItem != null)
            {
                action.SetActionDataValue("InformationItemGuid", informationItem.Guid);
            }

            if (taskPaneContext != null)
            {
                action.SetActionDataValue("TaskPaneContextName", taskPaneContext.Key);
            }

            if (taskPaneGroupItem != null)
            {
                action.SetActionDataValue("TaskPaneTargetGroupItemName", taskPaneGroupItem.Key);
            }

            if (targetViewableItem != null)
            {
                action.SetActionDataValue("TargetViewableItem", targetViewableItem);
            }
            // Each plugin gets its own action from CreateAction; nothing is shared between
            // plugins.
            plugin.PerformAction(action);
        }



        /// <summary>
        /// Updates the context menu.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="targetViewableItem">The target viewable item.</param>
        public void UpdateContextMenu(IInformationItem item, IViewableItem targetViewableItem, ItemCollection menuItems = null )
        {
            // Plugins are visited in OrderedPlugins order, so entries they add to menuItems appear
            // in that order.
            foreach (IDSPlugin plugin in OrderedPlugins)
            {
                UpdateContextMenuForPlugin(plugin, item, targetViewableItem, menuItems);
            }
        }

        /// <summary>
        /// Updates the context menu for plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="informationItem">The information item.</param>
        /// <param name="targetViewableItem">The target viewable item.</param>
        private void UpdateContextMenuForPlugin(IDSPlugin plugin, IInformationItem informationItem, IViewableItem targetViewableItem, ItemCollection menuItems = null)
        {
            IDSPluginAction action = plugin.CreateAction("UpdateHomeItemContextMenu");
            action.Source = "ApplicationInfoPluginManager";
            if (informationItem != null)
            {
                action.SetActionDataValue("InformationItemGuid", informationItem.Guid);
            }

            if (targetViewableItem != null)
            {
                action.SetActionDataValue("TargetViewableItem", targetViewableItem);
            }

            // Unlike the other keys, the menu collection is always set, even when it is null.
            action.SetActionDataValue("TargetMenuItemsCollection", menuItems);

            plugin.PerformAction(action);
        }


        protected override IDSPluginActionResponse HandlePluginAction(IDSPluginAction action)
        {
            // The base class gets the action first. Only an action it reports as NotHandled
            // reaches the switch, and other action types pass through with the response the base
            // left.
            if (base.HandlePluginAction(action).Result == ActionResult.NotHandled)
            {
                String actionType = action.ActionType;
                switch (actionType)
                {

                    case "RequestSelectedViewableItemsRefresh" :
                        HandleRequestSelectedViewableItemsRefresh(action, action.Response);
                        break;
                }
            }
            return action.Response;
        }


        private void HandleRequestSelectedViewableItemsRefresh(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Subscribers fill the args before the call returns. A property that no subscriber
            // sets stays null and is written to the response as null.
            ViewableItemsRefreshEventArgs eventArgs = new ViewableItemsRefreshEventArgs();
            OnRequestSelectedViewableItemsRefresh(eventArgs);

            response.SetResponseDataValue("SelectedCompanyViewableItem", eventArgs.CompanyViewableItemRefreshed);
            response.SetResponseDataValue("SelectedPatientViewableItem", eventArgs.PatientViewableItemRefreshed);
            response.SetResponseDataValue("SelectedDeviceViewableItem", eventArgs.DeviceViewableItemRefreshed);
            response.SetResponseDataValue("SelectedJobViewableItem", eventArgs.JobViewableItemRefreshed);

            // Succeeded is set even when no handler is attached, in which case all four values are
            // null.
            response.Result = ActionResult.Succeeded;
        }


        public event EventHandler<ViewableItemsRefreshEventArgs> RequestSelectedViewableItemsRefresh;

        protected virtual void OnRequestSelectedViewableItemsRefresh(ViewableItemsRefreshEventArgs eventArgs)
        {
            // Copying the delegate into a local keeps it from turning null between the check and
            // the call if a subscriber detaches in between.
            EventHandler<ViewableItemsRefreshEventArgs> handler = RequestSelectedViewableItemsRefresh;
            if (handler != null)
                handler(this, eventArgs);
        }
    }
    /// <summary>
    /// Starts with all four items null; subscribers of RequestSelectedViewableItemsRefresh write
    /// the refreshed items back into it for the plugin's response.
    /// </summary>
    public class ViewableItemsRefreshEventArgs : EventArgs
    {

        public IViewableItem JobViewableItemRefreshed { get; set; }
        public IViewableItem DeviceViewableItemRefreshed { get; set; }
        public IViewableItem PatientViewableItemRefreshed { get; set; }
        public IViewableItem CompanyViewableItemRefreshed { get; set; }

        public ViewableItemsRefreshEventArgs() : base()
        {

        }
    }
}
