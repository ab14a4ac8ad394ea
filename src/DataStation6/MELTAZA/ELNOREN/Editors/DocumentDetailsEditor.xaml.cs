/*
 * Adds task pane behaviour to a document editor. It builds the Quick Create and Calendar sections,
 * and gates admin details and notes on the item type and the user's rights. It also confirms and
 * cascades deletion of information items, and turns task pane clicks into plugin actions. Most add
 * handlers follow one chain: ask the active plugin for its control via GetControl, take a related
 * Guid from that editor, create an action on the active plugin, and perform it through the plugin
 * named StandardHomeDocumentEditorPlugin, logging the new item's Guid on success.
 * setApplicationPluginManagerFromSHDE fills ApplicationInformationPluginManager through the same
 * chain, and it must be set before task updates run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    public partial class DocumentDetailsEditor : DocumentEditor
    {
        protected virtual bool QuickCreateSupportedByInstalledApplications { get; set; }
        
        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                // Don't want to use standard viewable item refresh on this editor
                // since it uses this editors own custom operations
                return false;
            }
        }

        /// <summary>
        /// UpdateViewableItemTasksForItem and UpdateJobViewableItemDisplayDetails both dereference
        /// this, so it must be assigned, usually by setApplicationPluginManagerFromSHDE, before
        /// either runs.
        /// </summary>
        public Plugins.ApplicationInformationPluginManager ApplicationInformationPluginManager { get; set; }

        #region Custom Viewable Item Details Specific Logic

        /// <summary>
        /// Refreshes one viewable item's tasks. The standard job details come first; then, outside
        /// classic mode only, the plugin manager adds tasks for the backing information item. An
        /// empty ItemGUID, or a Guid the manager cannot find, skips the plugin step.
        /// </summary>
        private void UpdateViewableItemTasksForItem(IViewableItem item)
        {
            // Ensure we update the basic item info first
            UpdateStandardViewableItemTasksForItem(item);

            // Add in the extra non-classic mode support
            if (!IsClassicMode)
            {
                IInformationItem infoItem = item.ItemGUID != Guid.Empty ? InformationManager.GetItem(item.ItemGUID) : null;

                if (infoItem != null)
                {
                    ApplicationInformationPluginManager.UpdateTasks(infoItem, item);
                }
            }
        }

        /// <summary>
        /// Only a JobViewableItem gets extra handling here; null and every other viewable type pass
        /// through unchanged.
        /// </summary>
        private void UpdateStandardViewableItemTasksForItem(IViewableItem viewableItem)
        {
            if (viewableItem != null)
            {
                if (viewableItem is JobViewableItem)
                {
                    UpdateJobViewableItemDisplayDetails(viewableItem as JobViewableItem);
                }
            }
        }

        /// <summary>
        /// Asks each plugin in turn for GetJobInfo with the icon requested, and takes the icon and
        /// default short document name from the first one that answers Success. The loop breaks
        /// there, so later plugins are not asked. If none succeed, both properties keep their
        /// current values.
        /// </summary>
        private void UpdateJobViewableItemDisplayDetails(JobViewableItem jobViewableItem)
        {
            if (jobViewableItem != null)
            {
                // NB: A more efficient solution here may be to make the icon available as a safe memory property of the viewable item rather than needing
                // to request it this way.  However, we may need to get into downloading this icon if not already available so we need the plugin in this aspect
                foreach (Plugins.IDSPlugin plugin in ((Plugins.DSPluginManager)ApplicationInformationPluginManager).Plugins)
                {
                    // Job Specific Icon                
                    Plugins.IDSPluginAction getIconAction = CreatePluginAction("GetJobInfo");
                    getIconAction.SetActionDataValue("JobGuid", jobViewableItem.InformationItem.Guid);
                    getIconAction.SetActionDataValue("GetIcon", true);
                    Plugins.IDSPluginActionResponse response = plugin.PerformAction(getIconAction);

                    if (response.Result == Plugins.ActionResult.Success)
                    {
                        // Because of the as casts, a missing value or one of the wrong type sets
                        // the property to null rather than throwing.
                        jobViewableItem.CustomIcon = response.GetResponseDataValue("Icon", null) as ImageSource;
                        jobViewableItem.DefaultDocumentShortDisplayName = response.GetResponseDataValue("DefaultDocumentShortDisplayName") as String;
                        break;
                    }
                } 
            }
        }

        /// <summary>
        /// Adds an expanded Quick Create parent holding one Device and Job task, which is wired to
        /// taskPaneQuickCreateDevice_Clicked. A null context adds nothing, and subclasses may
        /// override this.
        /// </summary>
        protected virtual void AddQuickCreateTaskPaneSection(IOBTaskPaneContext context)
        {
            if (context != null)
            {
                IOBTaskPaneItem quickCreateSection = context.RootItem.Add("QuickCreate", TaskPaneItemDisplayType.Parent, GetTranslation(31010, "Quick Create"));
                quickCreateSection.IsExpanded = true;

                quickCreateSection.Add("QuickCreate:Device", TaskPaneItemDisplayType.Task, GetTranslation(31011, "Device and Job")).Clicked += new EventHandler<EventArgs>(taskPaneQuickCreateDevice_Clicked); 
            }
        }

        /// <summary>
        /// The Calendar section appears only when a context is given and the user holds the
        /// ViewCalendar right.
        /// </summary>
        protected void AddCalendarTaskPaneSection(IOBTaskPaneContext context)
        {
            if (context != null && Authoriser.IsAuthorisedTo("ViewCalendar"))
            {
                IOBTaskPaneItem calendarSection = context.RootItem.Add("Calendar", TaskPaneItemDisplayType.Parent, GetTranslation(1202, "Calendar", true));

                calendarSection.IsExpanded = true;
                calendarSection.Add("Calendar:ViewCalendar", TaskPaneItemDisplayType.Task, GetTranslation(10103, "View Calendar")).Clicked += new EventHandler<EventArgs>(taskPaneViewCalendar_Clicked);
            }
        }

        /// <summary>
        /// Defaults to true, so null items, items flagged IsDummyItem and any type other than
        /// Company, Device or Job are shown. Each of those three types needs one of three rights:
        /// its ReadAll right, its ReadOwn right when the user is associated with the relevant item,
        /// or DefaultDS6.
        /// </summary>
        protected virtual bool CheckCanShowAdminDetailsForItem(IInformationItem item)
        {
            bool canShow = true;

            if (item != null && !item.GetValueAsBool("IsDummyItem", false))
            {
                if (item.ItemType.Name == "Company")
                {
                    canShow = base.UserIsAuthorisedTo("ReadAll-Company-Information") || UserIsAuthorisedToWhenAssociated("ReadOwn-Company-Information", item) || base.UserIsAuthorisedTo("DefaultDS6");
                }
                else if (item.ItemType.Name == "Device")
                {
                    // Device and Job rights are judged against the owning Patient found by walking
                    // up the ancestors, not against the item itself; a Company is judged against
                    // itself.
                    var _parentPatientItem = item.FindAncestorOfType("Patient");
                    canShow = base.UserIsAuthorisedTo("ReadAll-Patient-DeviceInformation") || UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-DeviceInformation", _parentPatientItem) || base.UserIsAuthorisedTo("DefaultDS6");
                }
                else if (item.ItemType.Name == "Job")
                {
                    var _parentPatientItem = item.FindAncestorOfType("Patient");
                    canShow = base.UserIsAuthorisedTo("ReadAll-Patient-JobInformation") || UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-JobInformation", _parentPatientItem) || base.UserIsAuthorisedTo("DefaultDS6");
                }
            }
            return canShow;

        }

        /// <summary>
        /// Defaults to false, the opposite of admin details. Only a real, non-dummy Job can show
        /// notes, and only with ViewNote-All, DefaultDS6 or ViewNote-Own. For example, a Company
        /// item gives false whatever rights the user has.
        /// </summary>
        protected virtual bool CheckCanShowNoteForItem(IInformationItem item)
        {
            bool canShow = false;

            if (item != null && !item.GetValueAsBool("IsDummyItem", false))
            {
                if (item.ItemType.Name == "Job")
                {
                    canShow = base.UserIsAuthorisedTo("ViewNote-All") || base.UserIsAuthorisedTo("DefaultDS6") || base.UserIsAuthorisedTo("ViewNote-Own");
                }
            }
            return canShow;
        }

        /// <summary>
        /// Returns true only when the user presses OK. An engaged item shows a warning and returns
        /// false without asking, and Cancel, the default button, also gives false. A confirmed item
        /// without a Parent returns true with nothing marked or saved.
        /// </summary>
        protected virtual bool ConfirmAndDeleteItem(IInformationItem itemToDelete)
        {
            bool itemWasDeleted = false;

            if (itemToDelete != null)
            {   
                if (itemToDelete.IsEngaged)
                {
                    // %item% in the translated text is replaced by the item's SimpleDisplayString,
                    // both here and in the confirmation prompt.
                    MessageBox.Show(GetTranslation(20042, "Cannot delete %item% while it is in use").Replace("%item%", itemToDelete.SimpleDisplayString),
                        GetTranslation(20016, "Delete Item"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                
                if (MessageBox.Show(GetTranslation(20020, "Are you sure you wish to delete %item%?").Replace("%item%", itemToDelete.SimpleDisplayString),
                    GetTranslation(20016, "Delete Item"), MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                {
                    IInformationItem parent = itemToDelete.Parent;

                    if(parent != null)
                    {
                        // Descendants are marked and saved first. The item itself is then flagged
                        // deleted, and its parent is saved with that flag in place.
                        DeleteSubItemsAndRefreshTasks(itemToDelete);

                        itemToDelete.IsDeleted = true;
                        RequestSaveInformationItem(parent, true, true);
                    }

                    itemWasDeleted = true;
                }
            }

            return itemWasDeleted;
        }

        /// <summary>
        /// Recurses depth first. A child whose sub items are populated has its own children marked
        /// and saved before it is marked, while unloaded children are marked without recursing. For
        /// example, deleting A with populated child B, which has unloaded child C, marks C, saves
        /// B, marks B and saves A. The caller then marks A.
        /// </summary>
        private void DeleteSubItemsAndRefreshTasks(IInformationItem itemToDelete)
        {
            // Work through and mark sub items as deleted
            foreach(IInformationItem subItem in itemToDelete.SubItems.Values.ToList())
            {
                if (subItem.SubItemsPopulated)
                {
                    DeleteSubItemsAndRefreshTasks(subItem);
                }
                subItem.IsDeleted = true;
            }

            RequestSaveInformationItem(itemToDelete, true, true);
        }

        #endregion

        #region Task Pane Logic

        #region Common Task
        /// <summary>
        /// Sets a reminder on the clicked task's associated item with both text arguments empty.
        /// Senders that are not task pane items, or carry no information item, are ignored.
        /// </summary>
        protected void taskPaneJobReminder_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null)
                {
                    SetReminder(data, "", "");
                }
            }
        }

        /// <summary>
        /// Uses the same sender and AssociatedData guard as the reminder handler, then exports the
        /// item.
        /// </summary>
        protected void taskPaneItemExport_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null)
                {
                    ExportItem(data);
                }
            }
        }

        #endregion
        #region Calendar
        /// <summary>
        /// Acts only when StandardHomeDocumentEditorPlugin can be found; the action's Source is
        /// this editor's ID and the response is not inspected.
        /// </summary>
        protected void taskPaneViewCalendar_Clicked(object sender, EventArgs e)
        {
            IDSPlugin plugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

            if (plugin != null)
            {
                Plugins.IDSPluginAction viewCalendarAction = plugin.CreateAction("ViewCalendar");
                viewCalendarAction.Source = this.ID;
                plugin.PerformAction(viewCalendarAction);
            }
        }
        #endregion

        /// <summary>
        /// Follows the same route as the calendar handler but sends LaunchQuickCreate; the response
        /// is ignored.
        /// </summary>
        private void taskPaneQuickCreateDevice_Clicked(object sender, EventArgs e)
        {
            IDSPlugin plugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

            if (plugin != null)
            {
                Plugins.IDSPluginAction viewCalendarAction = plugin.CreateAction("LaunchQuickCreate");
                viewCalendarAction.Source = this.ID;
                plugin.PerformAction(viewCalendarAction);
            }
        }

        /// <summary>
        /// The action is created by the active plugin but performed by
        /// StandardHomeDocumentEditorPlugin. It carries the control's RelatedDeviceItemGuid and
        /// UserExplicityAdded set to true. A failure at any step ends the handler silently, and
        /// only a success is logged, with the returned JobGUID.
        /// </summary>
        protected void taskPaneJobAdd_Clicked(object sender, EventArgs e)
        {
            // This is a direct cast, so an active plugin that is not a DocumentEditorPlugin throws
            // InvalidCastException, while null reaches the check below.
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null)
                        {
                            IDSPluginAction addJob = plugin.CreateAction("AddJob");
                            addJob.Source = this.ID;
                            addJob.SetActionDataValue("DeviceGUID", shde.RelatedDeviceItemGuid);
                            addJob.SetActionDataValue("UserExplicityAdded", true);
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(addJob);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                OBLogger.WriteOBLog("DocumentDetailsEditor", "Job Added: " + pluginResponse.ResponseData["JobGUID"] + "at Device: " + shde.RelatedDeviceItemGuid, 0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like the job handler, but sends AddDevice with the control's
        /// RelatedPatientItemGuid and logs the returned DeviceGUID.
        /// </summary>
        protected void taskPaneDeviceAdd_Clicked(object sender, EventArgs e)
        {
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null)
                        {
                            IDSPluginAction addDevice = plugin.CreateAction("AddDevice");
                            addDevice.Source = this.ID;
                            addDevice.SetActionDataValue("PatientGUID", shde.RelatedPatientItemGuid);
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(addDevice);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                OBLogger.WriteOBLog("DocumentDetailsEditor", "Device Added: " + pluginResponse.ResponseData["DeviceGUID"] + "at Patient: " + shde.RelatedPatientItemGuid , 0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends AddPatient with the control's RelatedCompanyItemGuid as CompanyGUID and logs the
        /// returned PatientGUID.
        /// </summary>
        protected void taskPanePatientAdd_Clicked(object sender, EventArgs e)
        {
            // Start of the patient creation logic            
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null) 
                        {
                            IDSPluginAction addPatient = plugin.CreateAction("AddPatient");
                            addPatient.Source = this.ID;
                            addPatient.SetActionDataValue("CompanyGUID", shde.RelatedCompanyItemGuid);
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(addPatient);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                OBLogger.WriteOBLog("DocumentDetailsEditor", "Patient Added: " + pluginResponse.ResponseData["PatientGUID"] + "at company: " + shde.RelatedCompanyItemGuid, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AddCompany carries no parent Guid. The control is still fetched, but only so the null
        /// check on it can pass.
        /// </summary>
        protected void taskPaneCompanyAdd_Clicked(object sender, EventArgs e)
        {
            // Start of the company creation logic
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null)
                        {
                            IDSPluginAction addCompany = plugin.CreateAction("AddCompany");
                            addCompany.Source = this.ID;
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(addCompany);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                OBLogger.WriteOBLog("DocumentDetailsEditor", "Company Added: " + pluginResponse.ResponseData["CompanyGUID"], 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like AddCompany, AddGroup carries only Source, and the returned GroupGUID is logged.
        /// </summary>
        protected void taskPaneGroupAdd_Clicked(object sender, EventArgs e)
        {
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null)
                        {
                            IDSPluginAction addGroup = plugin.CreateAction("AddGroup");
                            addGroup.Source = this.ID;
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(addGroup);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                OBLogger.WriteOBLog("DocumentDetailsEditor", "Group Added: " + pluginResponse.ResponseData["GroupGUID"], 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The result of ConfirmAndDeleteItem is dropped, so the handler does nothing more whether
        /// or not the item was deleted.
        /// </summary>
        protected virtual void taskPaneItemDelete_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null)
                {
                    ConfirmAndDeleteItem(data);
                }
            }
        }

        /// <summary>
        /// Admin details open only when CheckCanShowAdminDetailsForItem allows; a refused click
        /// does nothing visible.
        /// </summary>
        protected virtual void taskPaneViewDetailsItem_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null && CheckCanShowAdminDetailsForItem(data))
                {
                    RequestShowItemAdminDetails(data.Guid);
                }
            }
        }

        /// <summary>
        /// Opens notes for the item with Guid.Empty as the second argument. Unlike the details
        /// handler, no CheckCanShowNoteForItem call is made here.
        /// </summary>
        protected virtual void taskPaneNotesView_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null)
                {
                    OnRequestNotesView(data.Guid, Guid.Empty);
                }
            }
        }

        /// <summary>
        /// Creates a note keyed by the clicked item's Guid, behind the same sender and
        /// AssociatedData guard.
        /// </summary>
        protected virtual void taskPaneNotesCreate_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem item = sender as IOBTaskPaneItem;

            if (item != null)
            {
                IInformationItem data = item.AssociatedData as IInformationItem;

                if (data != null)
                {
                    CreateNote(data.Guid);
                }
            }
        }
        #endregion

        #region SHDE Plugin
        /// <summary>
        /// Fetches the plugin manager through the same GetControl chain as the add handlers, though
        /// the control itself is not used. On any failure the property keeps its previous value,
        /// which may be null.
        /// </summary>
        protected void setApplicationPluginManagerFromSHDE()
        {
            DocumentEditorPlugin plugin = (DocumentEditorPlugin)RequestActivePlugin(false);

            if (plugin != null)
            {
                Plugins.IDSPluginActionResponse response = plugin.PerformAction("GetControl");

                if (response.Result == ActionResult.Success)
                {
                    DocumentEditor shde = response.GetResponseDataValue("Control") as DocumentEditor;

                    if (shde != null)
                    {
                        IDSPlugin StandardHomeDocumentEditorPlugin = RequestPluginByName("StandardHomeDocumentEditorPlugin");

                        if (StandardHomeDocumentEditorPlugin != null)
                        {
                            // Request the application information plugin manager from SHDE
                            IDSPluginAction requestAppInfoPluginManager = plugin.CreateAction("RequestAppInfoPluginManager");
                            requestAppInfoPluginManager.Source = this.ID;
                            IDSPluginActionResponse pluginResponse = StandardHomeDocumentEditorPlugin.PerformAction(requestAppInfoPluginManager);

                            if (pluginResponse.Result == Plugins.ActionResult.Success)
                            {
                                // The as cast leaves the property null if the response holds
                                // something other than an ApplicationInformationPluginManager
                                // under AppInfoPluginManager.
                                this.ApplicationInformationPluginManager = pluginResponse.ResponseData["AppInfoPluginManager"] as ApplicationInformationPluginManager;
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }
}
