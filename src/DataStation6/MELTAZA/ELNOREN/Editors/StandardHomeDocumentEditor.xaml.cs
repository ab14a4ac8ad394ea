/*
 * Drives the three-pane home screen: a companies-and-groups tree (tvGroups), a patients tree
 * (tvPatients) and a devices-and-jobs tree (tvDevices), together with the task panes that follow
 * the current selection. Each tree's SelectedItemChanged handler stores the selected GUIDs,
 * re-applies the text filters and refreshes the matching task-pane context. Activating a context
 * then makes the selected company, group, patient, device or job the active item.
 * InitialiseTaskPaneContexts must run before any Update...TaskPaneItem method, because those
 * methods read companyContext, patientContext and deviceContext without null checks. The same
 * class also handles dragging a patient onto a group or company, a patient filter that is built on
 * first use, per-user sort preferences and importing dropped files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.OBDragDopLib;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Reminder;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Printing;
using System.Windows.Threading;
using System.Collections;
using System.Data.Common;
using System.Windows.Shapes;

#pragma warning disable 436

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for StandardHomeDocumentEditor.xaml
    /// </summary>
    public partial class StandardHomeDocumentEditor : HomeDocumentEditor
    {
        /// <summary>
        /// Task-pane context for the companies-and-groups tree. InitialiseGroupTaskPaneContext
        /// creates it with the editor ID plus "-Group". UpdateCurrentCompanyTaskPaneItem and
        /// UpdateCompanyProductionRemarksInTaskPane then look up its "CurrentCompany",
        /// "CurrentGroup", "Patients" and remarks items by ID. It stays null until
        /// InitialiseTaskPaneContexts has run.
        /// </summary>
        private IOBTaskPaneContext companyContext;
        /// <summary>
        /// Task-pane context for the patients tree, created with the suffix "-Patient".
        /// UpdateCurrentPatientTaskPaneItem reads its "CurrentPatient", "Devices" and "Notes"
        /// items, so it must exist before any patient selection change is handled.
        /// </summary>
        private IOBTaskPaneContext patientContext;
        /// <summary>
        /// Task-pane context shared by devices and jobs, created with the suffix "-Device". It is
        /// registered with the plugin manager as both the device context and the job context, and
        /// it also holds the order-remarks group that is added and removed while production mode is
        /// on.
        /// </summary>
        private IOBTaskPaneContext deviceContext;

        /// <summary>
        /// Controls whether the advanced patient filter panel is in use. It is registered without
        /// metadata, so it starts as false. The filter menu item toggles it and the close button
        /// clears it. FilterPatientsAdvanced reads it and, while it is false, strips any advanced
        /// filter from the selected company or group item.
        /// </summary>
        public static readonly DependencyProperty ShowAdvancedPatientFilterProperty =
            DependencyProperty.Register("ShowAdvancedPatientFilter", typeof(bool), typeof(StandardHomeDocumentEditor));
        public bool ShowAdvancedPatientFilter
        {
            get { return (bool)GetValue(ShowAdvancedPatientFilterProperty); }
            set { SetValue(ShowAdvancedPatientFilterProperty, value); }
        }

        /// <summary>
        /// Wraps the site settings node that holds per-field visibility flags for patient details.
        /// InitialiseAdvancedFilterPatient reads flags such as DateOfBirth and Gender from it, each
        /// defaulting to true, to decide which filter fields to offer.
        /// </summary>
        public static readonly DependencyProperty PatientFieldVisibilityItemProperty =
            DependencyProperty.Register("PatientFieldVisibilityItem", typeof(IInformationItemBindableWrapper), typeof(StandardHomeDocumentEditor));
        public IInformationItemBindableWrapper PatientFieldVisibilityItem
        {
            get { return (IInformationItemBindableWrapper)GetValue(PatientFieldVisibilityItemProperty); }
            set { SetValue(PatientFieldVisibilityItemProperty, value); }
        }

        /// <summary>
        /// Keeps the advanced patient filter items from being added more than once. It is set only
        /// at the end of InitialiseAdvancedFilterPatient, so if that method throws part way, the
        /// next request rebuilds from the start and any items already added are added again.
        /// </summary>
        private bool advancedPatientFilterInitialised = false;

        /// <summary>
        /// The base constructor runs first. InitializeComponent then creates the XAML-named
        /// elements (trees, filter boxes, sort menus, grid rows) that every other member here uses
        /// directly.
        /// </summary>
        public StandardHomeDocumentEditor()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the base menu update, then adjusts two merged menu items found by name. A name that
        /// is not found gives null, and that item is skipped.
        /// </summary>
        protected override void UpdateMenuState()
        {
            base.UpdateMenuState();

            MenuItem importExportImportMenuItem = GetMergeMenuItem("FileImportExportImport");
            if (importExportImportMenuItem != null)
            {
                // Home document editor is always editable, unlike in the normal data editors, so set enabled state purely on active state.
                importExportImportMenuItem.IsEnabled = IsActive;
            }

            // The synchronize item is only ever collapsed here, for users who lack the
            // "Synchronize-Databases" right. This method never sets it back to Visible.
            MenuItem synchronizeMenuItem = GetMergeMenuItem("FileSynchronize");
            if (synchronizeMenuItem != null) 
            {
                ApplicationSettings applicationSettings = new ApplicationSettings("DSFrameworkManager.config");
                if (!Authoriser.IsAuthorisedTo("Synchronize-Databases"))
                {
                    synchronizeMenuItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reads a setting as type T, trying the user value first and the machine value only when
        /// the user value is null or empty. A non-empty string goes through the type's
        /// TypeDescriptor converter using the invariant culture. For example, with T as double,
        /// "1.5" becomes 1.5 whatever the local decimal separator. When both values are empty,
        /// defaultValue is cast to T, so it must already be a boxed T (for instance a bool for T =
        /// bool), or the cast throws. A string the converter cannot parse also throws.
        /// </summary>
        private static T GetAppSetting<T>(ApplicationSettings applicationSettings, string setting, object defaultValue)
        {
            T ret = (T)defaultValue;
            string settingStr = applicationSettings.GetUserSetting(setting);
            if (string.IsNullOrEmpty(settingStr))
            {
                settingStr = applicationSettings.GetMachineSetting(setting);
            }
            if (!string.IsNullOrEmpty(settingStr))
            {
                ret = (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(settingStr);
            }
            return ret;
        }
        #region IDSPluginManager implementation

        /// <summary>
        /// Fixed identifier that the plugin framework uses for this editor.
        /// </summary>
        public override string EditorName
        {
            get
            {
                return "StandardHomeDocumentEditorPlugin";
            }
        }

        #endregion


        public override bool Initialise()
        {
            return base.Initialise();
        }


        /// <summary>
        /// The base result is returned unchanged, whatever the later steps do. Style-selector
        /// handling runs first, so HideJobsLevel is set before the style swap and the sort
        /// preferences are applied. The field-visibility item is prepared here, before the advanced
        /// patient filter can be opened. Sort preferences are loaded before the home company
        /// selection is refreshed.
        /// </summary>
        protected override bool InitialiseAdditional()
        {
            bool ret = base.InitialiseAdditional();

            InitialiseStyleSelectorHandling();

            InitPatientFieldVisibilityItem();
            

            // When bold fonts are off, each style on the shared "smartListSelector" resource is
            // replaced with its NotBold variant. This is the same selector instance whose
            // HideJobsLevel and IsProductionMode values are set elsewhere in this class. A missing
            // resource leaves the selector untouched.
            if (!UseBoldFonts)
            {
                SmartListStyleSelectorDS styleSelector = FindResource("smartListSelector") as SmartListStyleSelectorDS;
                if (styleSelector != null)
                {
                    styleSelector.CompanyStyle = FindResource("SmartListBoxItemCompanyStyleNotBold") as Style; 
                    styleSelector.PatientStyle = FindResource("SmartListBoxItemPatientStyleNotBold") as Style; 
                    styleSelector.DeviceStyle = FindResource("SmartListBoxItemDeviceStyleNotBold") as Style; 
                    styleSelector.DeviceStyleIfJobsHidden = FindResource("SmartListBoxItemDeviceWhenJobsHiddenStyleNotBold") as Style;
                    styleSelector.JobStyle = FindResource("SmartListBoxItemJobStyleNotBold") as Style;
                    styleSelector.JobStyleProd = FindResource("SmartListBoxItemJobProductionStyleNotBold") as Style;
                }
            }

            LoadUserSortPreferences();
            RefreshHomeCompanySelection();

            return ret;
        }

        /// <summary>
        /// Looks up the FieldVisibility\PatientDetails node under the site settings and wraps it
        /// for binding. When the node is missing, the FieldVisibility node is added under
        /// SiteSettings and a PatientDetails node is added beneath it before wrapping. If there is
        /// no site root item, nothing happens and PatientFieldVisibilityItem keeps its previous
        /// value, which is null at first.
        /// </summary>
        private void InitPatientFieldVisibilityItem()
        {
            if (InformationManager.SiteRootItem != null)
            {
                IInformationItem patientFieldVisibilityItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:FieldVisibility\SiteLocalisationSettings:PatientDetails", false);
                if (patientFieldVisibilityItem != null)
                {
                    PatientFieldVisibilityItem = patientFieldVisibilityItem.GetBindableInformationItemWrapper();
                }
                else
                {
                    IInformationItem settingsItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings", false);
                    InformationManager.AddItem(settingsItem, "FieldVisibility", "SiteLocalisationSettings");
                    patientFieldVisibilityItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:FieldVisibility", false);
                    InformationManager.AddItem(patientFieldVisibilityItem, "PatientDetails", "SiteLocalisationSettings");
                    PatientFieldVisibilityItem = patientFieldVisibilityItem.GetBindableInformationItemWrapper();
                }
            }
        }

        /// <summary>
        /// Turns on production mode when the application state's RegisteredEdition value is the int
        /// 22. A missing state item or a value that is not an int counts as 0. IsProductionMode is
        /// only ever set to true here, never cleared. The result is copied to the shared list style
        /// selector. InitialiseTaskPaneContexts calls this before it builds the contexts, because
        /// the "Add Company" entries check IsProductionMode.
        /// </summary>
        private void InitProductionMode()
        {
            int registeredEdition = 0;
            if (BindableItem_ApplicationState != null)
            {
                object badgeValue = BindableItem_ApplicationState["RegisteredEdition"].Value;
                if (badgeValue is int)
                {
                    registeredEdition = (int)badgeValue;
                }
            }

            if (registeredEdition == 22)
            {
                IsProductionMode = true;
            }

            SmartListStyleSelectorDS styleSelector = FindResource("smartListSelector") as SmartListStyleSelectorDS;
            if (styleSelector != null)
            {
                styleSelector.IsProductionMode = IsProductionMode;
            }
        }

        #region RetrievePatientsForMailing

        /// <summary>
        /// Passes the list of patients shown in the patient list to the action
        /// </summary>
        /// <param name="action"></param>
        public override void RetrievePatientsForMailing(IDSPluginAction action)
        {
            // Hands the patients tree's current ItemsSource to the action under the key
            // "PatientList", so the action gets whatever the tree is bound to at this moment.
            action.SetActionDataValue("PatientList", this.tvPatients.ItemsSource);
        }

        #endregion

        #region Show / Hide Jobs Level
        /// <summary>
        /// Decides whether the jobs level is hidden. The machine-level flag
        /// AllowOverride_HideJobsLevel, defaulting to true, chooses the source. When override is
        /// allowed, HideJobsLevel comes from GetSetting. Otherwise it is read only from the Windows
        /// machine source. Either way it defaults to false. Both outcomes are logged, and the value
        /// is then written into the application-state item that drives the home screen bindings.
        /// </summary>
        private void InitialiseStyleSelectorHandling()
        {
            bool allowOverride = (bool)GetSettingFromSource("AllowOverride_HideJobsLevel", true, SettingSource.WindowsMachine); // Default used if not present

            bool hideJobsLevel;

            if (allowOverride)
            {
                hideJobsLevel = (bool)GetSetting("HideJobsLevel", false);
            }
            else
            {
                hideJobsLevel = (bool)GetSettingFromSource("HideJobsLevel", false, SettingSource.WindowsMachine);
            }

            if (!allowOverride) OBLogger.WriteOBLog("Jobs Level Visibility", "Specified Sitewide, non-overridable");

            OBLogger.WriteOBLog("Jobs Level Visibility", (hideJobsLevel ? "Jobs Level Hidden" : "Jobs Level Shown"));

            // Set Home screen binding...
            BindableItem_ApplicationState["HideJobsLevel"].PropertyChanged += HideJobsLevel_PropertyChanged;
            // The PropertyChanged handler is attached just above, before this assignment, so the
            // value written here can reach the style selector through
            // HideJobsLevel_PropertyChanged.
            BindableItem_ApplicationState["HideJobsLevel"].Value = hideJobsLevel;

        }

        /// <summary>
        /// Reacts only to changes of the "Value" property. It re-reads the application-state value
        /// instead of using the sender. Any value that is not a bool (including null) is treated as
        /// false, so the jobs level is shown.
        /// </summary>
        void HideJobsLevel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                // Update xaml...
                SmartListStyleSelectorDS styleSelector = FindResource("smartListSelector") as SmartListStyleSelectorDS;
                if (styleSelector != null)
                {
                    object v = BindableItem_ApplicationState["HideJobsLevel"].Value;
                    if (v is bool) 
                    {
                        styleSelector.HideJobsLevel = (bool)v; 
                    } else
                    {
                        styleSelector.HideJobsLevel = false;
                    }
                } 
            }
        }

        #endregion

        #region Drag / Drop for Group / Company reallocation for Patients

        /// <summary>
        /// Records where the left button went down, relative to the window root.
        /// tvPatients_MouseMove compares the pointer against this point to tell a click from a
        /// drag.
        /// </summary>
        private void tvPatients_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseMoveStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved further than
        /// the system minimum drag distance on either axis. For example, if the horizontal minimum
        /// is 4, a 5-pixel sideways move starts it and a 3-pixel move does not. Moves that start on
        /// a Thumb, such as a scrollbar grip, are ignored so that scrolling does not start a drag.
        /// </summary>
        private void tvPatients_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = mouseMoveStartPoint - mousePos;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if ((Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    if (!(e.OriginalSource is Thumb)) StartDragWindow(sender, e);
                }
            }

        }

        /// <summary>
        /// Drags the patient tree's selected item. IsDragging is raised and a QueryContinueDrag
        /// handler is attached so the floating preview window follows the pointer. DoDragDrop then
        /// blocks until the drop ends, after which the window is destroyed, the handler is detached
        /// and the flag is cleared. The data format "PatientViewableItem" is the one the tvGroups
        /// drag handlers look for. With no selected item, no drag takes place, but the flag and the
        /// handler are still set and then undone.
        /// </summary>
        private void StartDragWindow(object dragSource, MouseEventArgs e)
        {
            OBTreeView fromLB = dragSource as OBTreeView;
            if (fromLB != null)
            {
                // Create a copy of the selected item as a visual brush - this is dragged around the screen when moving a point
                OBDragDropWindow.IsDragging = true;
                QueryContinueDragEventHandler QCDH = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
                fromLB.QueryContinueDrag += QCDH;

                if (fromLB.SelectedItem != null)
                {
                    OBDragDropWindow.CreateDragDropWindow((fromLB.ItemContainerGenerator.ContainerFromItem(fromLB.SelectedItem)) as TreeViewItem);
                    OBDragDropWindow.UpdateWindowLocation();

                    DataObject dataObj = new DataObject("PatientViewableItem", fromLB.SelectedItem);

                    OBDragDropWindow.ddWin.Show();
                    DragDrop.DoDragDrop(fromLB, dataObj, DragDropEffects.Copy);

                    OBDragDropWindow.DestroyDragDropWindow();
                }
                fromLB.QueryContinueDrag -= QCDH;
                OBDragDropWindow.IsDragging = false;
            }
        }

        /// <summary>
        /// Refuses the drop when the data does not carry a patient item, or when the tree raising
        /// the event is also the event source. Otherwise the effects chosen by the drag source are
        /// left as they are.
        /// </summary>
        private void tvGroups_DragEnter(object sender, DragEventArgs e)
        {
            if ((!e.Data.GetDataPresent("PatientViewableItem")) || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The target is the tree item under the pointer. A group target always takes precedence:
        /// the patient is added to that group. Only when the target is not a group is a company
        /// move attempted. That move needs either the MovePatientToAnotherCompany right, or
        /// DefaultDS6 together with the "-allowMovePatients" command-line switch.
        /// </summary>
        private void tvGroups_Drop(object sender, DragEventArgs e)
        {
            if ( (e.Data.GetDataPresent("PatientViewableItem")) || (sender != e.Source))
            {
                PatientViewableItem pvi = e.Data.GetData("PatientViewableItem") as PatientViewableItem;

                if (pvi != null)
                {
                    TreeViewItem targetTVI = this.ItemFromContainer<TreeViewItem>(sender, e);
                    GroupViewableItem targetGroup = GroupItemFromContainer(sender, targetTVI);
                    if (targetGroup != null)
                    {
                        AddPatientToGroup(targetGroup, pvi);
                    }
                    else if (Authoriser.IsAuthorisedTo("MovePatientToAnotherCompany") || (Authoriser.IsAuthorisedTo("DefaultDS6") && RalleRexUtils.CommandLineContains("-allowMovePatients", Environment.GetCommandLineArgs())))
                    {
                        CompanyViewableItem targetCompany = CompanyItemFromContainer(sender, targetTVI);
                        if (targetCompany != null)
                        {
                            MovePatientToCompany(targetCompany, pvi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets AllowDrop on the tree item under the pointer while dragging. Groups always accept
        /// the drop. A company accepts it only when the user may move patients (the same test as in
        /// tvGroups_Drop) and the dragged patient's parent is not that company. For example, a
        /// patient under company A accepts a drop on company B but not on A. Every other node, and
        /// any drag that does not carry a patient, refuses it.
        /// </summary>
        private void tvGroups_DragOver(object sender, DragEventArgs e)
        {
            TreeViewItem targetTVI = this.ItemFromContainer<TreeViewItem>(sender, e);
            if (targetTVI != null)
            {
                GroupViewableItem targetGroup = GroupItemFromContainer(sender, targetTVI);
                if (targetGroup != null)
                {
                    targetTVI.AllowDrop = true;
                    return;
                }
                CompanyViewableItem targetCompany = CompanyItemFromContainer(sender, targetTVI);
                if (targetCompany != null)
                {
                    if (Authoriser.IsAuthorisedTo("MovePatientToAnotherCompany") || (Authoriser.IsAuthorisedTo("DefaultDS6") && RalleRexUtils.CommandLineContains("-allowMovePatients", Environment.GetCommandLineArgs())))
                    {
                        PatientViewableItem pvi = e.Data.GetData("PatientViewableItem") as PatientViewableItem;
                        if (pvi != null)
                        {
                            if (!pvi.ParentItem.Equals(targetCompany)) 
                            {
                                targetTVI.AllowDrop = true;
                                return;
                            }
                            targetTVI.AllowDrop = false;
                            return;
                        }
                        targetTVI.AllowDrop = false;
                        return;
                    }
                }
                targetTVI.AllowDrop = false;
            }
        }

        /// <summary>
        /// Raised repeatedly while the drag is in progress; each call moves the floating preview
        /// window to the current pointer position.
        /// </summary>
        void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            OBDragDropWindow.UpdateWindowLocation();
        }

        #endregion

        /// <summary>
        /// A wait dialog opens only when a new item is selected, but CloseWaitDialog is called in
        /// every case at the end.
        /// </summary>
        private void tvGroups_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                // Can be slow - check NewValue for null to exclude InformationManager initialisation
                OpenWaitDialog(GetTranslation(8011, "Loading ..."));
            }

            // Filter patients on company (reapply filter to update with new company)
            string patientFilterText = txtPatientSimpleFilter.Text;
            // A TextBox does not raise TextChanged when Text is set to the value it already has.
            // Blanking the text first and then restoring it makes the simple filter run again
            // against the newly selected company or group, even if the text did not change.
            txtPatientSimpleFilter.Text = "";
            txtPatientSimpleFilter.Text = patientFilterText;
            FilterPatientsAdvanced();

            Guid itemGuid;

            // Each branch records the selected node under "CurrentlySelectedItemGuid" and writes
            // the GUID keys for the other node kinds. A company clears the group GUID, a group
            // clears the company GUID, and a smart group clears both. If none of the three types
            // is selected, none of the keys is written.
            if (tvGroups.SelectedItem is CompanyViewableItem)
            {
                ICompany company = (tvGroups.SelectedItem as CompanyViewableItem).Company;
                itemGuid = company.Guid;
                SetSelectedItemGuid("SelectedCompanyGuid", itemGuid);
                SetSelectedItemGuid("SelectedGroupGuid", Guid.Empty);
                SetSelectedItemGuid("CurrentlySelectedItemGuid", itemGuid);
            }
            else if (tvGroups.SelectedItem is GroupViewableItem)
            {
                IGroup group = (tvGroups.SelectedItem as GroupViewableItem).Group;
                itemGuid = group.Guid;
                SetSelectedItemGuid("SelectedGroupGuid", itemGuid);
                SetSelectedItemGuid("SelectedCompanyGuid", Guid.Empty);
                SetSelectedItemGuid("CurrentlySelectedItemGuid", itemGuid);
            } else if (tvGroups.SelectedItem is SmartGroupViewableItem) 
            {
                itemGuid = (tvGroups.SelectedItem as SmartGroupViewableItem).Group.Guid;
                SmartGroupViewableItem sg = tvGroups.SelectedItem as SmartGroupViewableItem;
                // A smart group's patient content is populated before its sub-items are filled
                // from that source.
                PopulateSmartGroupContent(sg.Group);
                sg.PopulateSubItemsFromSource();
                SetSelectedItemGuid("SelectedGroupGuid", Guid.Empty);
                SetSelectedItemGuid("SelectedCompanyGuid", Guid.Empty);
                SetSelectedItemGuid("CurrentlySelectedItemGuid", itemGuid);
            }

            // These refreshes run after the GUIDs above are stored and the filters re-applied, so
            // the task panes reflect the new selection. SelectedGroupOrCompanyViewableItem
            // receives null when the selection is not a viewable item.
            UpdateCurrentCompanyTaskPaneItem();
            UpdatePatientListViewableItemTasks();
            UpdateSelectedViewableItemTasks();
            this.SelectedGroupOrCompanyViewableItem = this.tvGroups.SelectedItem as IViewableItem;

            CloseWaitDialog();
        }

        /// <summary>
        /// Mirrors the group handler one level down: the device filter text is blanked and restored
        /// so that the device filter runs again for the new patient.
        /// </summary>
        private void tvPatients_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Filter devices on patient
            string deviceFilterText = txtDeviceFilter.Text;
            txtDeviceFilter.Text = "";
            txtDeviceFilter.Text = deviceFilterText;

            // Starts as Guid.Empty, so when the selection is not a patient, both
            // SelectedPatientGuid and CurrentlySelectedItemGuid are cleared.
            Guid itemGuid = Guid.Empty;

            if (tvPatients.SelectedItem is PatientViewableItem)
            {
                PatientViewableItem patientViewableItem = tvPatients.SelectedItem as PatientViewableItem;
                itemGuid = patientViewableItem.Patient.Guid;
                patientViewableItem.IsSelected = true;
                SelectedPatientViewableItem = patientViewableItem;
            }

            SetSelectedItemGuid("SelectedPatientGuid", itemGuid);
            SetSelectedItemGuid("CurrentlySelectedItemGuid", itemGuid);

            UpdateCurrentPatientTaskPaneItem();
            UpdateDeviceListViewableItemTasks();
        }

        /// <summary>
        /// Reports the current selection at each level back through the event args. The devices
        /// tree holds either a device or a job, so at most one of DeviceViewableItemRefreshed and
        /// JobViewableItemRefreshed is non-null.
        /// </summary>
        protected override void ApplicationInformationPluginManager_RequestSelectedViewableItemsRefresh(object sender, ViewableItemsRefreshEventArgs e)
        {
            UpdateSelectedViewableItemTasks();
            e.CompanyViewableItemRefreshed = tvGroups.SelectedItem as CompanyViewableItem;
            e.PatientViewableItemRefreshed = tvPatients.SelectedItem as PatientViewableItem;
            e.DeviceViewableItemRefreshed = tvDevices.SelectedItem as DeviceViewableItem;
            e.JobViewableItemRefreshed = tvDevices.SelectedItem as JobViewableItem;
        }

        /// <summary>
        /// Asks the plugin manager to refresh plugin tasks for each selected level in turn: job,
        /// device, then patient. A level with nothing of the matching type selected is skipped.
        /// </summary>
        protected override void UpdateSelectedViewableItemTasks()
        {
            JobViewableItem jvi = tvDevices.SelectedItem as JobViewableItem;
            if (jvi != null)
            {
                ApplicationInformationPluginManager.UpdateTasks(jvi.Job.InformationItem, jvi);
            }
            DeviceViewableItem dvi = tvDevices.SelectedItem as DeviceViewableItem;
            if (dvi != null)
            {
                ApplicationInformationPluginManager.UpdateTasks(dvi.Device.InformationItem, dvi);
            }
            PatientViewableItem pvi = tvPatients.SelectedItem as PatientViewableItem;
            if (pvi != null)
            {
                ApplicationInformationPluginManager.UpdateTasks(pvi.Patient.InformationItem, pvi);
            }
            CompanyViewableItem cvi = tvPatients.SelectedItem as CompanyViewableItem;
            if (cvi != null)
            {
                ApplicationInformationPluginManager.UpdateTasks(cvi.Company.InformationItem, cvi);
            }
        }

        /// <summary>
        /// Refreshes plugin tasks for the sub-items of the selected company or group, and then for
        /// those of the selected patient. A null selection is passed through unchanged.
        /// </summary>
        private void UpdatePatientListViewableItemTasks()
        {
            IViewableItem selectedGroupOrCompany = tvGroups.SelectedValue as IViewableItem;
            PatientViewableItem selectedPatient = tvPatients.SelectedItem as PatientViewableItem;
            
            UpdateViewableItemTasksForSubItems(selectedGroupOrCompany, false, true);
            UpdateViewableItemTasksForSubItems(selectedPatient, true, true);
        }

        private void UpdateDeviceListViewableItemTasks()
        {
            PatientViewableItem selectedPatient = tvPatients.SelectedItem as PatientViewableItem;
            UpdateViewableItemTasksForSubItems(selectedPatient, true, true);

        }

        /// <summary>
        /// Builds the context menu for a device. Its parent is taken as the patient and its
        /// grandparent as the company. Those two items feed the "OwnCompany" and "OwnPatient"
        /// permission checks, and either stays null when the hierarchy is shorter. "View / Edit
        /// Details" is always added in bold, but disabled when admin details may not be shown.
        /// "View Notes" is always added, while the create, job, delete and export entries each
        /// depend on their own rights or conditions.
        /// </summary>
        protected override void AddStandardContextMenuEntriesForDeviceItem(IViewableItem viewableItem, ItemCollection menuItems)
        {
            base.AddStandardContextMenuEntriesForDeviceItem(viewableItem, menuItems);

            if (viewableItem != null)
            {
                IInformationItem patientInfoItem = null;
                IInformationItem companyInfoItem = null;
                if (viewableItem.ParentItem != null)
                {
                    patientInfoItem = viewableItem.ParentItem.InformationItem;
                    if (viewableItem.ParentItem.ParentItem != null)
                    {
                        companyInfoItem = viewableItem.ParentItem.ParentItem.InformationItem;
                    }
                }

                MenuItem mi;

                mi = new MenuItem();
                mi.Header = GetTranslation(10104, "View / Edit Details");
                mi.Tag = viewableItem;
                mi.FontWeight = System.Windows.FontWeights.Bold;

                if (!this.CheckCanShowAdminDetailsForItem(viewableItem.InformationItem))
                {
                    mi.IsEnabled = false;
                }

                mi.Click += new RoutedEventHandler(mnuContextViewDetails_Click);
                menuItems.Add(mi);

                menuItems.Add(new Separator());

                // Placeholder for application plugin entries...
                mi = new MenuItem();
                mi.Name = "AppPlaceholder";
                mi.Visibility = System.Windows.Visibility.Collapsed;
                menuItems.Add(mi);

                mi = new MenuItem();
                mi.Header = GetTranslation(10201, "View Notes");
                mi.Tag = viewableItem;
                mi.Click += new RoutedEventHandler(mnuContextViewNotes_Click);
                menuItems.Add(mi);

                if (UserIsAuthorisedTo("CreateNote-All") || UserIsAuthorisedTo("DefaultDS6"))
                {
                    mi = new MenuItem();
                    mi.Header = GetTranslation(10202, "Create Note");
                    mi.Tag = viewableItem;
                    mi.Click += new RoutedEventHandler(mnuContextCreateNote_Click);
                    menuItems.Add(mi);
                }

                // "Add Job" is offered only while the jobs level is visible, and only to users
                // holding one of the job-creation rights for all patients, the patient's company,
                // the patient, or DefaultDS6.
                if (!HideJobsLevel)
                {
                    if (UserIsAuthorisedTo("CreateJob-AllPatients")
                        || this.UserIsAuthorisedToWhenAssociated("CreateJob-AllPatients-OwnCompany", companyInfoItem)
                        || this.UserIsAuthorisedToWhenAssociated("CreateJob-OwnPatient", patientInfoItem)
                        || UserIsAuthorisedTo("DefaultDS6"))
                    {
                        menuItems.Add(new Separator());
                        mi = new MenuItem();
                        mi.Header = GetTranslation(10406, "Add Job");
                        mi.Tag = viewableItem;
                        mi.Click += new RoutedEventHandler(mnuContextDeviceAddJob_Click);
                        menuItems.Add(mi);
                    }
                }

                if (UserIsAuthorisedTo("DeleteDevice-AllPatients")
                        || this.UserIsAuthorisedToWhenAssociated("DeleteDevice-AllPatients-OwnCompany", companyInfoItem)
                        || this.UserIsAuthorisedToWhenAssociated("DeleteDevice-OwnPatient", patientInfoItem)
                        || UserIsAuthorisedTo("DefaultDS6"))
                {
                    menuItems.Add(new Separator());
                    mi = new MenuItem();
                    mi.Header = GetTranslation(10404, "Delete Device");
                    mi.Tag = viewableItem;
                    mi.Click += new RoutedEventHandler(mnuContextDeleteItem_Click);
                    menuItems.Add(mi);
                }

                // With the jobs level hidden, a device with exactly one job stands in for that
                // job, so "Export" is offered on the device. With no jobs, or with two or more,
                // there is no export entry.
                if (HideJobsLevel && viewableItem.SubItems != null && viewableItem.SubItems.Count == 1)
                {
                    // If job level is hidden and there is one job hidden, allow export

                    menuItems.Add(new Separator());
                    mi = new MenuItem();
                    mi.Header = GetTranslation(10409, "Export");
                    mi.Tag = viewableItem;
                    mi.Click += new RoutedEventHandler(mnuContextExportItem_Click);
                    menuItems.Add(mi);
                }

            }
        }


        /// <summary>
        /// Re-wrapping the companies and groups resets the patient list, so the simple filter text
        /// is saved beforehand and restored afterwards. The advanced filter is then re-applied to
        /// whichever item is now selected.
        /// </summary>
        protected override void WrapCompaniesAndGroupsInViewableItems()
        {
            string patientFilterText = txtPatientSimpleFilter.Text;
            base.WrapCompaniesAndGroupsInViewableItems();
            this.txtPatientSimpleFilter.Text = patientFilterText;
            FilterPatientsAdvanced();
        }


        /// <summary>
        /// Works out the device and job GUIDs from the selection. A device gives its own GUID and
        /// an empty job GUID. A job gives its own GUID and its parent device's GUID, or Guid.Empty
        /// when the parent is not a device item. With neither selected, both are stored as
        /// Guid.Empty.
        /// </summary>
        private void tvDevices_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Guid deviceGuid = Guid.Empty;
            Guid jobGuid = Guid.Empty;

            if (tvDevices.SelectedItem is DeviceViewableItem)
            {
                deviceGuid = (tvDevices.SelectedItem as DeviceViewableItem).Device.Guid;
                jobGuid = Guid.Empty;
                SetSelectedItemGuid("CurrentlySelectedItemGuid", jobGuid);
            }
            else if (tvDevices.SelectedItem is JobViewableItem)
            {
                jobGuid = (tvDevices.SelectedItem as JobViewableItem).Job.Guid;
                DeviceViewableItem parent = (tvDevices.SelectedItem as JobViewableItem).ParentItem as DeviceViewableItem;
                if (parent != null)
                {
                    deviceGuid = parent.Device.Guid;
                }
                else
                {
                    deviceGuid = Guid.Empty;
                }
                SetSelectedItemGuid("CurrentlySelectedItemGuid", deviceGuid);
            }

            SetSelectedItemGuid("SelectedDeviceGuid", deviceGuid);
            SetSelectedItemGuid("SelectedJobGuid", jobGuid);

            UpdateCurrentDeviceJobTaskPaneItem();
        }

        /// <summary>
        /// Chooses the activation routine that matches the type of the selected node in the groups
        /// tree. When nothing is selected, nothing is activated.
        /// </summary>
        private void MakeCurrentCompanyOrGroupActive()
        {
            if (tvGroups.SelectedItem != null && tvGroups.SelectedItem is CompanyViewableItem)
            {
                MakeCurrentCompanyActive();
            }
            else if (tvGroups.SelectedItem != null && tvGroups.SelectedItem is GroupViewableItem)
            {
                MakeCurrentGroupActive();
            }
            else if (tvGroups.SelectedItem != null && tvGroups.SelectedItem is SmartGroupViewableItem)
            {
                MakeCurrentSmartGroupActive();
            }
        }

        /// <summary>
        /// Activates the selected company and clears every other level (smart group, group,
        /// patient, device, job), so exactly one company-level item is active.
        /// CurrentlySelectedItem then follows it.
        /// </summary>
        protected override void MakeCurrentCompanyActive()
        {
            CompanyViewableItem cvi = tvGroups.SelectedItem as CompanyViewableItem;
            if (cvi != null)
            {
                MakeCompanyActive(cvi.Company);
                MakeSmartGroupActive(null);
                MakeGroupActive(null);
                MakePatientActive(null);
                MakeDeviceActive(null);
                MakeJobActive(null);
                CurrentlySelectedItem = cvi.ItemGUID;
            }
        }

        /// <summary>
        /// Same pattern as the company case: the selected group becomes active and all other
        /// levels, the company included, are cleared.
        /// </summary>
        protected override void MakeCurrentGroupActive()
        {
            if (tvGroups.SelectedItem != null && tvGroups.SelectedItem is GroupViewableItem)
            {
                GroupViewableItem gvi = tvGroups.SelectedItem as GroupViewableItem;
                if (gvi != null)
                {
                    MakeGroupActive(gvi.Group);
                    MakeSmartGroupActive(null);
                    MakeCompanyActive(null);
                    MakePatientActive(null);
                    MakeDeviceActive(null);
                    MakeJobActive(null);
                    CurrentlySelectedItem = gvi.ItemGUID;
                }
            }
        }

        /// <summary>
        /// The smart group becomes active and the plain group, the company and all lower levels are
        /// cleared.
        /// </summary>
        protected override void MakeCurrentSmartGroupActive()
        {
            if (tvGroups.SelectedItem != null && tvGroups.SelectedItem is SmartGroupViewableItem)
            {
                SmartGroupViewableItem sgvi = tvGroups.SelectedItem as SmartGroupViewableItem;
                if (sgvi != null)
                {
                    MakeSmartGroupActive(sgvi.Group);
                    MakeGroupActive(null);
                    MakeCompanyActive(null);
                    MakePatientActive(null);
                    MakeDeviceActive(null);
                    MakeJobActive(null);
                    CurrentlySelectedItem = sgvi.ItemGUID;
                }
            }
        }

        /// <summary>
        /// Only the levels below the patient (device and job) are cleared. The active company or
        /// group is kept, so the patient stays in context.
        /// </summary>
        protected override void MakeCurrentPatientActive()
        {
            if (tvPatients.SelectedItem != null && tvPatients.SelectedItem is PatientViewableItem)
            {
                PatientViewableItem pvi = tvPatients.SelectedItem as PatientViewableItem;
                if (pvi != null)
                {
                    MakePatientActive(pvi.Patient);
                    MakeDeviceActive(null);
                    MakeJobActive(null);
                    CurrentlySelectedItem = pvi.ItemGUID;
                }
            }
        }

        /// <summary>
        /// Selecting a device clears the active job. Selecting a job activates only the job and
        /// leaves the active device as it was.
        /// </summary>
        protected override void MakeCurrentDeviceOrJobActive()
        {
            if (tvDevices.SelectedItem != null)
            {
                if (tvDevices.SelectedItem is DeviceViewableItem)
                {
                    DeviceViewableItem dvi = tvDevices.SelectedItem as DeviceViewableItem;
                    MakeDeviceActive(dvi.Device);
                    MakeJobActive(null);
                    CurrentlySelectedItem = dvi.ItemGUID;
                }
                else if (tvDevices.SelectedItem is JobViewableItem)
                {
                    JobViewableItem jvi = tvDevices.SelectedItem as JobViewableItem;
                    MakeJobActive(jvi.Job);
                    CurrentlySelectedItem = jvi.ItemGUID;
                }
            }
        }
        /// <summary>
        /// Stores the company's GUID under "HomeSelectedCompanyGuid", or Guid.Empty when company is
        /// null.
        /// </summary>
        private void MakeCompanySelected(ICompany company)
        {
            Guid companyGuid = Guid.Empty;
            if (company != null)
            {
                companyGuid = company.Guid;
            }

            SetSelectedItemGuid("HomeSelectedCompanyGuid", companyGuid);
        }

        /// <summary>
        /// The order matters. Quick-create support must be known before any context is built, since
        /// AddQuickCreateTaskPaneSection checks it. Production mode must be set before the standard
        /// and company contexts decide whether to add "Add Company". The base result is returned
        /// unchanged.
        /// </summary>
        protected override bool InitialiseTaskPaneContexts()
        {
            bool ret = base.InitialiseTaskPaneContexts();

            InitQuickCreateSupport();

            InitProductionMode();

            InitialiseStandardTaskPaneContext();
            InitialiseGroupTaskPaneContext();
            InitialisePatientTaskPaneContext();
            InitialiseDeviceJobTaskPaneContext();

            return ret;
        }

        protected override string TaskPaneHeader
        {
            get
            {
                return GetTranslation(10005, "General Tasks");
            }
        }

        /// <summary>
        /// Fills the standard context only when it exists. Because &amp;&amp; binds tighter than
        /// ||, the companies-and-groups entries appear for CreateCompany, or for DefaultDS6 only in
        /// production mode. For example, a DefaultDS6 user without production mode gets neither
        /// entry. The final UpdateTasks call passes a null item so that plugins can append general
        /// tasks.
        /// </summary>
        private void InitialiseStandardTaskPaneContext()
        {
            if (StandardContext != null)
            {
                AddQuickCreateTaskPaneSection(StandardContext);

                if (Authoriser.IsAuthorisedTo("CreateCompany") 
                    || Authoriser.IsAuthorisedTo("DefaultDS6") && IsProductionMode
                    )
                {
                    IOBTaskPaneItem groupItem = StandardContext.RootItem.Add("Groups", TaskPaneItemDisplayType.Header, GetTranslation(10102, "Companies and Groups"));
                    groupItem.IsExpanded = true;

                    IOBTaskPaneItem clickableItem = groupItem.Add("Groups:AddGroup", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10100, "Add Group"));
                    clickableItem.Clicked += new EventHandler<EventArgs>(taskPaneGroupAdd_Clicked);
                    clickableItem = groupItem.Add("Groups:AddCompany", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10101, "Add Company"));
                    clickableItem.Clicked += new EventHandler<EventArgs>(taskPaneCompanyAdd_Clicked);
                }

                AddCalendarTaskPaneSection(StandardContext);

                // Run other of the plugins that might want to add tasks to the list
                ApplicationInformationPluginManager.UpdateTasks(null, StandardContext, null);
            }
        }

        /// <summary>
        /// Adds the calendar header and its "View Calendar" entry only when there is a context and
        /// the user holds the ViewCalendar right.
        /// </summary>
        private void AddCalendarTaskPaneSection(IOBTaskPaneContext context)
        {
            if (context != null && Authoriser.IsAuthorisedTo("ViewCalendar"))
            {
                IOBTaskPaneItem calendarItem = context.RootItem.Add("Calendar", TaskPaneItemDisplayType.Header, GetTranslation(1202, "Calendar", true));
                calendarItem.IsExpanded = true;
                IOBTaskPaneItem calendarClickableItem = calendarItem.Add("Calendar:ViewCalendar", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10103, "View Calendar"));
                calendarClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewCalendar_Clicked);
            }
        }

        /// <summary>
        /// Adds the "Quick Create" header with its single device-and-job entry. It is skipped when
        /// no installed application supports quick create or when the context is null.
        /// </summary>
        private void AddQuickCreateTaskPaneSection(IOBTaskPaneContext context)
        {
            if (context != null && QuickCreateSupportedByInstalledApplications)
            {
                IOBTaskPaneItem quickCreateItem = context.RootItem.Add("QuickCreate", TaskPaneItemDisplayType.Header, GetTranslation(31010, "Quick Create"));
                quickCreateItem.IsExpanded = true;
                IOBTaskPaneItem quickCreateDeviceItem = quickCreateItem.Add("QuickCreate:Device", TaskPaneItemDisplayType.ClickableContent, GetTranslation(31011, "Device and Job"));
                quickCreateDeviceItem.Clicked += new EventHandler<EventArgs>(taskPaneQuickCreateDevice_Clicked);
            }
        }

        /// <summary>
        /// The wait dialog surrounds the calendar request and is closed once RequestViewCalendar
        /// returns.
        /// </summary>
        void taskPaneViewCalendar_Clicked(object sender, EventArgs e)
        {
            OpenWaitDialog(GetTranslation(8011, "Loading ..."));

            RequestViewCalendar();

            CloseWaitDialog();
        }

        /// <summary>
        /// Quick create runs in four steps. It adds a device with no patient and receives the job
        /// type chosen during creation. It then finds the new device's tree item and adds a job of
        /// that type to it. Finally it tries to open the default document for the device. When that
        /// open returns false, RemoveUnattachedDevices runs and the lists are refreshed. When no
        /// device is created, nothing else happens.
        /// </summary>
        void taskPaneQuickCreateDevice_Clicked(object sender, EventArgs e)
        {
            string newJobType;
            IDevice device = AddDevice((PatientViewableItem)null, out newJobType, false, true);
            if (device != null)
            {
                DeviceViewableItem newDeviceVI = FindViewableItem(device.Guid) as DeviceViewableItem;
                AddJob(newDeviceVI, false, newJobType, true);

                if (!OpenDefaultDocumentForDevice((device as IInformationItemFillable).InformationItem))
                {
                    RemoveUnattachedDevices();
                    RefreshLists();
                }
            }
        }

        /// <summary>
        /// Builds the company context. The current-company and current-group headers always get
        /// "View / Edit Details", while the delete entries depend on rights. The "Companies and
        /// Groups" header appears for CreateCompany, CreateGroup or DefaultDS6, and then each entry
        /// applies its own test. "Add Company" again means CreateCompany, or DefaultDS6 only in
        /// production mode, so the header can end up showing "Add Group" alone. "Add Patient" is
        /// always added, and UpdateCurrentCompanyTaskPaneItem later decides whether it is shown.
        /// </summary>
        private void InitialiseGroupTaskPaneContext()
        {
            companyContext = CreateTaskPaneContext(this.ID + "-Group");

            companyContext.RootItem.Add("Header", TaskPaneItemDisplayType.PureDisplay, GetTranslation(10113, "Company Tasks"));

            AddQuickCreateTaskPaneSection(companyContext);

            IOBTaskPaneItem currentCompanyItem = companyContext.RootItem.Add("CurrentCompany", TaskPaneItemDisplayType.Header, GetTranslation(10006, "Company"));
            currentCompanyItem.IsExpanded = true;
            IOBTaskPaneItem companyClickableItem = currentCompanyItem.Add("CurrentCompany:ViewDetails", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10104, "View / Edit Details"));
            companyClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewDetailsItem_Clicked);

            IOBTaskPaneItem currentGroupItem = companyContext.RootItem.Add("CurrentGroup", TaskPaneItemDisplayType.Header, GetTranslation(10105, "Group"));
            currentGroupItem.IsExpanded = true;
            IOBTaskPaneItem groupClickableItem = currentGroupItem.Add("CurrentGroup:ViewDetails", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10104, "View / Edit Details"));
            groupClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewDetailsItem_Clicked);

            if (Authoriser.IsAuthorisedTo("DeleteCompany") || Authoriser.IsAuthorisedTo("DefaultDS6"))
            {
                IOBTaskPaneItem companyDeleteItem = currentCompanyItem.Add("CurrentCompany:Delete", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10111, "Delete Company"));
                companyDeleteItem.Clicked += new EventHandler<EventArgs>(taskPaneItemDelete_Clicked);
            }

            if (Authoriser.IsAuthorisedTo("DeleteGroup") || Authoriser.IsAuthorisedTo("DefaultDS6"))
            {
                IOBTaskPaneItem groupDeleteItem = currentGroupItem.Add("CurrentGroup:Delete", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10114, "Delete Group"));
                groupDeleteItem.Clicked += new EventHandler<EventArgs>(taskPaneItemDelete_Clicked);
            }

            if (Authoriser.IsAuthorisedTo("CreateCompany") || Authoriser.IsAuthorisedTo("CreateGroup") 
                || Authoriser.IsAuthorisedTo("DefaultDS6")
                )
            {
                IOBTaskPaneItem groupItem = companyContext.RootItem.Add("Groups", TaskPaneItemDisplayType.Header, GetTranslation(10102, "Companies and Groups"));
                groupItem.IsExpanded = true;
                if (Authoriser.IsAuthorisedTo("CreateGroup") || Authoriser.IsAuthorisedTo("DefaultDS6"))
                {
                    IOBTaskPaneItem clickableItem = groupItem.Add("Groups:AddGroup", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10100, "Add Group"));
                    clickableItem.Clicked += new EventHandler<EventArgs>(taskPaneGroupAdd_Clicked);
                }
                if (Authoriser.IsAuthorisedTo("CreateCompany") || Authoriser.IsAuthorisedTo("DefaultDS6") && IsProductionMode)
                {
                    IOBTaskPaneItem clickableItem = groupItem.Add("Groups:AddCompany", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10101, "Add Company"));
                    clickableItem.Clicked += new EventHandler<EventArgs>(taskPaneCompanyAdd_Clicked);
                }
            }
            IOBTaskPaneItem patientsItem = companyContext.RootItem.Add("Patients", TaskPaneItemDisplayType.Header, GetTranslation(10004, "Patients"));
            patientsItem.IsExpanded = true;
            IOBTaskPaneItem patientsClickableItem = patientsItem.Add("Patients:AddPatient", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10112, "Add Patient"));
            patientsClickableItem.Clicked += new EventHandler<EventArgs>(taskPanePatientAdd_Clicked);

            AddNoteTaskPaneItems(companyContext.RootItem);

            AddCalendarTaskPaneSection(companyContext);

            // Selecting in the groups tree or using its filter box activates this context, which
            // raises companyContext_Activate.
            companyContext.AddActivator(tvGroups, ActivationType.SelectionChanged);
            companyContext.AddActivator(txtGroupFilter, ActivationType.SelectionChanged);
            companyContext.Activate += new EventHandler<ActivationEventArgs>(companyContext_Activate);
            this.ApplicationInformationPluginManager.CompanyTaskPaneContext = companyContext;
            // Prime Group, required if items are externally added when context inactive
            this.ApplicationInformationPluginManager.CompanyTaskPaneGroupItem = currentCompanyItem;
        }

        /// <summary>
        /// Adds the "Notes" header with an always-present "View Notes" entry and, for
        /// CreateNote-All or DefaultDS6, a "Create Note" entry. UpdateNoteTasks later finds these
        /// items by the same IDs.
        /// </summary>
        private void AddNoteTaskPaneItems(IOBTaskPaneItem parentItem)
        {
            IOBTaskPaneItem notesItem = parentItem.Add("Notes", TaskPaneItemDisplayType.Header, GetTranslation(10200, "Notes"));
            notesItem.IsExpanded = true;
            IOBTaskPaneItem notesClickableItem = notesItem.Add("Notes:View", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10201, "View Notes"));
            notesClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneNotesView_Clicked);

            if (UserIsAuthorisedTo("CreateNote-All") || UserIsAuthorisedTo("DefaultDS6"))
            {
                IOBTaskPaneItem notesCreateClickableItem = notesItem.Add("Notes:Create", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10202, "Create Note"));
                notesCreateClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneNotesCreate_Clicked);
            }
        }

        /// <summary>
        /// Builds the patient context. "Delete Patient" is always added here, and
        /// UpdateCurrentPatientTaskPaneItem decides its visibility from the rights and the current
        /// selection. "Add Device" sits under the "Devices" header, which is shown or hidden the
        /// same way.
        /// </summary>
        private void InitialisePatientTaskPaneContext()
        {
            patientContext = CreateTaskPaneContext(this.ID + "-Patient");

            patientContext.RootItem.Add("Header", TaskPaneItemDisplayType.PureDisplay, GetTranslation(10300, "Patient Tasks"));

            AddQuickCreateTaskPaneSection(patientContext);

            IOBTaskPaneItem currentPatientItem = patientContext.RootItem.Add("CurrentPatient", TaskPaneItemDisplayType.Header, GetTranslation(10301, "Patient"));
            currentPatientItem.IsExpanded = true;
            IOBTaskPaneItem patientClickableItem = currentPatientItem.Add("CurrentPatient:ViewDetails", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10104, "View / Edit Details"));
            patientClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewDetailsItem_Clicked);
            IOBTaskPaneItem patientDeleteItem = currentPatientItem.Add("CurrentPatient:Delete", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10302, "Delete Patient"));
            patientDeleteItem.Clicked += new EventHandler<EventArgs>(taskPaneItemDelete_Clicked);


            IOBTaskPaneItem deviceItem = patientContext.RootItem.Add("Devices", TaskPaneItemDisplayType.Header, GetTranslation(10002, "Devices"));
            deviceItem.IsExpanded = true;
            IOBTaskPaneItem deviceClickableItem = deviceItem.Add("Devices:AddDevice", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10303, "Add Device"));
            deviceClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneDeviceAdd_Clicked);

            AddNoteTaskPaneItems(patientContext.RootItem);

            AddCalendarTaskPaneSection(patientContext);

            patientContext.AddActivator(tvPatients, ActivationType.SelectionChanged);
            patientContext.AddActivator(txtPatientSimpleFilter, ActivationType.SelectionChanged);
            patientContext.Activate += new EventHandler<ActivationEventArgs>(patientContext_Activate);
            this.ApplicationInformationPluginManager.PatientTaskPaneContext = patientContext;
            // Prime Group, required if items are externally added when context inactive
            this.ApplicationInformationPluginManager.PatientTaskPaneGroupItem = currentPatientItem;
        }

        /// <summary>
        /// Builds one context for both devices and jobs, with separate current-job and
        /// current-device headers. Job entries come first so that they appear above the device
        /// entries. UpdateCurrentDeviceJobTaskPaneItem switches between device and job mode by
        /// changing visibility and the header text, and the context is registered with the plugin
        /// manager under both roles.
        /// </summary>
        private void InitialiseDeviceJobTaskPaneContext()
        {
            deviceContext = CreateTaskPaneContext(this.ID + "-Device");

            deviceContext.RootItem.Add("Header", TaskPaneItemDisplayType.PureDisplay, GetTranslation(10400, "Device Tasks"));

            AddQuickCreateTaskPaneSection(deviceContext);

            IOBTaskPaneItem currentJobItem = deviceContext.RootItem.Add("CurrentJob", TaskPaneItemDisplayType.Header, GetTranslation(10401, "Job"));
            currentJobItem.IsExpanded = true;
            IOBTaskPaneItem jobClickableItem = currentJobItem.Add("CurrentJob:ViewDetails", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10104, "View / Edit Details"));
            jobClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewDetailsItem_Clicked);
            IOBTaskPaneItem jobDeleteItem = currentJobItem.Add("CurrentJob:Delete", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10402, "Delete Job"));
            jobDeleteItem.Clicked += new EventHandler<EventArgs>(taskPaneItemDelete_Clicked);
            IOBTaskPaneItem jobExportItem = currentJobItem.Add("CurrentJob:Export", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10409, "Export"));
            jobExportItem.Clicked += new EventHandler<EventArgs>(taskPaneItemExport_Clicked);
            IOBTaskPaneItem jobReminderItem = currentJobItem.Add("CurrentJob:Reminder", TaskPaneItemDisplayType.ClickableContent, GetTranslation(99216, "Reminder"));
            jobReminderItem.Clicked += new EventHandler<EventArgs>(taskPaneJobReminder_Clicked);

            IOBTaskPaneItem currentDeviceItem = deviceContext.RootItem.Add("CurrentDevice", TaskPaneItemDisplayType.Header, GetTranslation(10403, "Device"));
            currentDeviceItem.IsExpanded = true;
            IOBTaskPaneItem deviceClickableItem = currentDeviceItem.Add("CurrentDevice:ViewDetails", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10104, "View / Edit Details"));
            deviceClickableItem.Clicked += new EventHandler<EventArgs>(taskPaneViewDetailsItem_Clicked);
            IOBTaskPaneItem deviceDeleteItem = currentDeviceItem.Add("CurrentDevice:Delete", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10404, "Delete Device"));
            deviceDeleteItem.Clicked += new EventHandler<EventArgs>(taskPaneItemDelete_Clicked);

            IOBTaskPaneItem deviceItem = deviceContext.RootItem.Add("Devices", TaskPaneItemDisplayType.Header, GetTranslation(10002, "Devices"));
            deviceItem.IsExpanded = true;
            IOBTaskPaneItem deviceAddItem = deviceItem.Add("Devices:AddDevice", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10303, "Add Device"));
            deviceAddItem.Clicked += new EventHandler<EventArgs>(taskPaneDeviceAdd_Clicked);

            IOBTaskPaneItem jobItem = deviceContext.RootItem.Add("Jobs", TaskPaneItemDisplayType.Header, GetTranslation(10405, "Jobs"));
            jobItem.IsExpanded = true;
            IOBTaskPaneItem jobAddItem = jobItem.Add("jobs:AddJob", TaskPaneItemDisplayType.ClickableContent, GetTranslation(10406, "Add Job"));
            jobAddItem.Clicked += new EventHandler<EventArgs>(taskPaneJobAdd_Clicked);

            AddNoteTaskPaneItems(deviceContext.RootItem);

            AddCalendarTaskPaneSection(deviceContext);

            deviceContext.AddActivator(tvDevices, ActivationType.SelectionChanged);
            deviceContext.AddActivator(txtDeviceFilter, ActivationType.SelectionChanged);
            deviceContext.Activate += new EventHandler<ActivationEventArgs>(deviceContext_Activate);
            this.ApplicationInformationPluginManager.DeviceTaskPaneContext = deviceContext;
            // Prime Group, required if items are externally added when context inactive
            this.ApplicationInformationPluginManager.DeviceTaskPaneGroupItem = currentDeviceItem;
            this.ApplicationInformationPluginManager.JobTaskPaneContext = deviceContext;
            // Prime Group, required if items are externally added when context inactive
            this.ApplicationInformationPluginManager.JobTaskPaneGroupItem = currentJobItem;
        }

        /// <summary>
        /// The entry's AssociatedData is set by the matching Update...TaskPaneItem method. When it
        /// is null or not an information item, the click does nothing. Otherwise deletion goes
        /// through ConfirmAndDeleteItem.
        /// </summary>
        void taskPaneItemDelete_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null)
                {
                    ConfirmAndDeleteItem(associatedItem);
                }
            }
        }

        /// <summary>
        /// Opens the reminder for the job set in the entry's AssociatedData, passing two empty
        /// strings.
        /// </summary>
        void taskPaneJobReminder_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null)
                {
                    SetReminder(associatedItem, "", "");
                }
            }
        }

        /// <summary>
        /// Sets the task owner's ID and GUID from the associated item. It builds the header from
        /// the nearest "Patient" ancestor as last name, then ", " and first name when the first
        /// name is not empty: LastName L and FirstName F give "L, F", and an empty first name gives
        /// just "L". Without a patient ancestor the header is left unchanged. The method returns
        /// true even when the task item or the associated item is null.
        /// </summary>
        protected override bool SetTaskInformation(IObTasklistItem taskListItem, IInformationItem associatedItem)
        {
            if (taskListItem != null)
            {
                if (associatedItem != null)
                {
                    taskListItem.OwnerId = associatedItem.ID;
                    taskListItem.OwnerGuid = associatedItem.Guid;
                    IInformationItem ancestorPatient = associatedItem.FindAncestorOfType("Patient");
                    if (ancestorPatient != null)
                    {
                        taskListItem.OwnerHeader = ancestorPatient.GetValueAsString("LastName", string.Empty);
                        if (!string.IsNullOrEmpty(ancestorPatient.GetValueAsString("FirstName", string.Empty)))
                        {
                            taskListItem.OwnerHeader = taskListItem.OwnerHeader + ", " + ancestorPatient.GetValueAsString("FirstName", string.Empty);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Exports the job stored in the entry's AssociatedData. An empty entry is ignored.
        /// </summary>
        void taskPaneItemExport_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null)
                {
                    ExportItem(associatedItem);
                }
            }
        }

        /// <summary>
        /// Passing true marks the job as added explicitly by the user.
        /// </summary>
        void taskPaneJobAdd_Clicked(object sender, EventArgs e)
        {
            AddJob(true);
        }

        void taskPaneDeviceAdd_Clicked(object sender, EventArgs e)
        {
            AddDevice();
        }

        void taskPanePatientAdd_Clicked(object sender, EventArgs e)
        {
            AddPatient();
        }

        void taskPaneCompanyAdd_Clicked(object sender, EventArgs e)
        {
            AddCompany();
        }

        void taskPaneGroupAdd_Clicked(object sender, EventArgs e)
        {
            AddGroup();
        }

        protected override bool UseDefaultEditorSpecificBinding
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the highest CompanyIndex among all companies. A company without the value counts
        /// as 0, and an empty list gives 0. For example, indexes 3, 7 and 5 give 7. Because the
        /// result starts at 0, negative indexes never win.
        /// </summary>
        private int GetLatestCompanyIndex()
        {
            int ret = 0;
            foreach (ICompany company in Companies)
            {
                int val = company.InformationItem.GetValueAsInt("CompanyIndex", 0);
                if (val > ret)
                {
                    ret = val;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same maximum search as GetLatestCompanyIndex, over the company's patients and their
        /// PatientIndex values.
        /// </summary>
        private int GetLatestPatientIndexForCompany(ICompany company)
        {
            int ret = 0;
            foreach (IPatient patient in company.Patients)
            {
                int val = patient.InformationItem.GetValueAsInt("PatientIndex", 0);
                if (val > ret)
                {
                    ret = val;
                }
            }

            return ret;
        }

        /// <summary>
        /// The new patient goes under the selected company. When a group or smart group is selected
        /// instead, the cast gives null and that null is passed on. The details view opens only
        /// when a non-empty GUID comes back.
        /// </summary>
        protected override void AddPatient()
        {
            CompanyViewableItem newPatientCompany = tvGroups.SelectedItem as CompanyViewableItem;
            Guid newItemId = AddPatient(newPatientCompany);
            if (newItemId != Guid.Empty)
            {
                RequestShowItemAdminDetails(newItemId);
            }
        }

        /// <summary>
        /// Adds a device under the selected patient, or with no patient when none is selected. The
        /// job type returned through the out parameter is not used here.
        /// </summary>
        protected override void AddDevice()
        {
            PatientViewableItem newDevicePatient = tvPatients.SelectedItem as PatientViewableItem;

            string JobType;
            AddDevice(newDevicePatient, out JobType, true, false);
        }

        /// <summary>
        /// Uses the selected patient when there is one. Otherwise it passes a null patient, cast
        /// explicitly to IPatient to pick the IPatient overload.
        /// </summary>
        public override IDevice AddDevice(string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams)
        {
            IDevice device;
            PatientViewableItem newJobPatient = tvPatients.SelectedItem as PatientViewableItem;
            if (newJobPatient != null)
            {
                device = AddDevice(newJobPatient.Patient, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, true, null);
            }
            else
            {
                device = AddDevice((IPatient)null, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, true, null);

            }
            return device;
        }

        /// <summary>
        /// The target device is the selected device, or the parent device when a job is selected.
        /// Plugins may first prompt about the device type. If CheckAndPromptForNewDeviceType
        /// returns false, no job is added and the method returns null.
        /// </summary>
        protected override IInformationItem AddJob(bool addedExplicitlyByUser)
        {
            DeviceViewableItem newJobDevice;

            JobViewableItem jvi = tvDevices.SelectedItem as JobViewableItem;
            if (jvi != null)
            {
                newJobDevice = jvi.ParentItem as DeviceViewableItem;
            }
            else
            {
                newJobDevice = tvDevices.SelectedItem as DeviceViewableItem;
            }

            if (!CheckAndPromptForNewDeviceType(newJobDevice))
            {
                return null;
            }

            return AddJob(newJobDevice, addedExplicitlyByUser, null, false);
        }

        /// <summary>
        /// For each job of the device, asks every plugin to run "CheckAndPromptForNewDeviceType".
        /// The search stops at the first plugin that reports the job type as updated; the result
        /// stays true. It also stops at the first plugin that answers SourceDidNotUnderstand, and
        /// then the result is false. Other responses move on to the next plugin. For example,
        /// plugin 1 completing with Updated false and plugin 2 not understanding gives false. A
        /// null device, or one with no jobs, gives true.
        /// </summary>
        private bool CheckAndPromptForNewDeviceType(DeviceViewableItem deviceViewableItem)
        {
            bool result = true;
            bool jobTypeUpdated = false;
            bool noJobUpdateSpecified = false;
            if (deviceViewableItem != null)
            {
                foreach (IViewableItem viJob in deviceViewableItem.SubItems)
                {
                    if (viJob != null)
                    {
                        foreach (IDSPlugin plugin in ((DSPluginManager)ApplicationInformationPluginManager).Plugins)
                        {
                            IDSPluginAction action = plugin.CreateAction("CheckAndPromptForNewDeviceType");
                            action.Source = Name;

                            action.SetActionDataValue("JobGUID", viJob.ItemGUID);

                            IDSPluginActionResponse response = plugin.PerformAction(action);
                            if (response.Result == ActionResult.ActionComplete)
                            {
                                jobTypeUpdated = (bool)response.GetResponseDataValue("Updated", false);
                                if (jobTypeUpdated)
                                {
                                    break;
                                }
                            }
                            else if (response.Result == ActionResult.SourceDidNotUnderstand)
                            {
                                noJobUpdateSpecified = true;
                                result = false;
                                break;
                            }
                        }
                    }
                    // The inner break only leaves the plugin loop. This test carries the stop out
                    // to the job loop as well.
                    if (jobTypeUpdated || noJobUpdateSpecified)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same maximum search again, over the device's jobs and their JobIndex values.
        /// </summary>
        private int GetLatestJobIndexForDevice(IDevice device)
        {
            int ret = 0;
            foreach (IJob job in device.Jobs)
            {
                int val = job.InformationItem.GetValueAsInt("JobIndex", 0);
                if (val > ret)
                {
                    ret = val;
                }
            }

            return ret;
        }

        /// <summary>
        /// Raised when the groups tree or its filter box activates the company context.
        /// </summary>
        private void companyContext_Activate(object sender, ActivationEventArgs e)
        {
            UpdateCurrentCompanyTaskPaneItem();

            // Set the actual viewable item to reflect the currently active task pane
            MakeCurrentCompanyOrGroupActive();
        }

        private void patientContext_Activate(object sender, ActivationEventArgs e)
        {
            UpdateCurrentPatientTaskPaneItem();

            // Set the actual viewable item to reflect the currently active task pane
            MakeCurrentPatientActive();
        }

        private void deviceContext_Activate(object sender, ActivationEventArgs e)
        {
            UpdateCurrentDeviceJobTaskPaneItem();

            // Set the actual viewable item to reflect the currently active task pane
            MakeCurrentDeviceOrJobActive();
        }

        /// <summary>
        /// Refreshes the company context. A dummy company is treated as no selection. "Patients" is
        /// shown only when a real company is selected and the user may create patients for all
        /// companies, for this company, or holds DefaultDS6. "View / Edit Details" follows
        /// CheckCanShowAdminDetailsForItem. "Delete Company" is hidden for a null selection or the
        /// home company. Every entry's AssociatedData is set to the current selection, including
        /// null, so clicks act on what is selected now.
        /// </summary>
        private void UpdateCurrentCompanyTaskPaneItem()
        {
            IOBTaskPaneItem companyItem = companyContext.RootItem.GetItem("CurrentCompany");
            IOBTaskPaneItem groupItem = companyContext.RootItem.GetItem("CurrentGroup");            
            IInformationItem selectedCompany = GetSelectedCompanyItem();
            IInformationItem selectedGroup = GetSelectedGroupItem();
            if (companyItem != null)
            {
                IOBTaskPaneItem patientsItem = companyContext.RootItem.GetItem("Patients");

                if (selectedCompany != null && !IsDummyItem(selectedCompany))
                {
                    companyItem.DisplayText =GetTranslation(10006, "Company") + ": " + selectedCompany.GetValueAsString("Name", "");
                    companyItem.Visibility = Visibility.Visible;

                    if (UserIsAuthorisedTo("CreatePatient-AllCompanies") || UserIsAuthorisedToWhenAssociated("CreatePatient-OwnCompany", selectedCompany) || UserIsAuthorisedTo("DefaultDS6"))
                    {
                        patientsItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        patientsItem.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    companyItem.Visibility = Visibility.Collapsed;
                    patientsItem.Visibility = Visibility.Collapsed;
                }

                IOBTaskPaneItem viewCompanyItem = companyItem.GetItem("CurrentCompany:ViewDetails");
                if (viewCompanyItem != null)
                {
                    viewCompanyItem.AssociatedData = selectedCompany;
                    if (this.CheckCanShowAdminDetailsForItem(selectedCompany))
                    {
                        viewCompanyItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        viewCompanyItem.Visibility = Visibility.Collapsed;
                    }
                }

                IOBTaskPaneItem deleteCompanyItem = companyItem.GetItem("CurrentCompany:Delete");
                if (deleteCompanyItem != null)
                {
                    deleteCompanyItem.AssociatedData = selectedCompany;

                    if (selectedCompany == null || ItemIsHomeCompanyItem(selectedCompany.Guid))
                    {
                        deleteCompanyItem.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        deleteCompanyItem.Visibility = Visibility.Visible;
                    }
                }
            }

            if (groupItem != null)
            {
                if (selectedGroup != null)
                {
                    groupItem.DisplayText =GetTranslation(10105, "Group") + ": " + selectedGroup.GetValueAsString("Name", "");
                    groupItem.Visibility = Visibility.Visible;
                }
                else
                {
                    groupItem.Visibility = Visibility.Collapsed;
                }

                IOBTaskPaneItem viewGroupItem = groupItem.GetItem("CurrentGroup:ViewDetails");
                if (viewGroupItem != null)
                {
                    viewGroupItem.AssociatedData = selectedGroup;
                    if (this.CheckCanShowAdminDetailsForItem(selectedGroup))
                    {
                        viewGroupItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        viewGroupItem.Visibility = Visibility.Collapsed;
                    }
                }

                IOBTaskPaneItem deleteGroupItem = groupItem.GetItem("CurrentGroup:Delete");
                if (deleteGroupItem != null)
                {
                    deleteGroupItem.AssociatedData = selectedGroup;
                }
            }

            // The notes entries attach to the selected company, or to the group when no company is
            // selected.
            IInformationItem informationItem = selectedCompany;
            if (informationItem == null)
                informationItem = selectedGroup;

            UpdateNoteTasks(companyContext.RootItem, informationItem);
            UpdateCompanyProductionRemarksInTaskPane(selectedCompany);
        }

        /// <summary>
        /// Shows the selected company's ProductionRemarks only while production mode is on. The
        /// header and text items are created the first time they are needed and reused afterwards,
        /// with the text updated in place. When the remarks are empty or no company is selected,
        /// the whole group is removed.
        /// </summary>
        private void UpdateCompanyProductionRemarksInTaskPane(IInformationItem selectedCompanyItem)
        {
            if (IsProductionMode)
            {
                const string companyRemarksGroupId = "CompanyProductionRemarksGroup";
                const string companyRemarksTextId = "CompanyProductionRemarksText";
                string remarks = null;
                if (selectedCompanyItem != null)
                {
                    remarks = selectedCompanyItem.GetValueAsString("ProductionRemarks", "");
                }

                if (!string.IsNullOrEmpty(remarks))
                {

                    IOBTaskPaneItem remarksGroupTaskPaneItem = companyContext.RootItem.GetItem(companyRemarksGroupId);

                    if (remarksGroupTaskPaneItem == null)
                    {
                        remarksGroupTaskPaneItem = companyContext.RootItem.Add(companyRemarksGroupId, TaskPaneItemDisplayType.Header, GetTranslation(20040, "Production Remarks"));
                        remarksGroupTaskPaneItem.IsExpanded = true;
                    }

                    IOBTaskPaneItem remarksTaskPaneItem = remarksGroupTaskPaneItem.GetItem(companyRemarksTextId);
                    if (remarksTaskPaneItem == null)
                    {
                        remarksTaskPaneItem = remarksGroupTaskPaneItem.Add(companyRemarksTextId, TaskPaneItemDisplayType.WordWrappingPureDisplay, remarks);
                    }
                    else
                    {
                        remarksTaskPaneItem.DisplayText = remarks;
                    }
                }
                else
                {
                    companyContext.RootItem.Remove(companyRemarksGroupId);
                }
            }
        }

        /// <summary>
        /// Counts the item's "Note" entries for the header. For example, 3 notes give "Notes (3)"
        /// and 0 give plain "Notes". The item, which may be null, becomes the AssociatedData of the
        /// create and view entries, so their clicks act on it. Without a "Notes" header under the
        /// root, nothing is changed.
        /// </summary>
        private void UpdateNoteTasks(IOBTaskPaneItem rootItem, IInformationItem informationItem)
        {
            if (rootItem != null)
            {
                IOBTaskPaneItem notesGroupItem = rootItem.GetItem("Notes");
                if (notesGroupItem != null)
                {
                    int noteCount = 0;
                    if (informationItem != null)
                    {
                        IList<IInformationItem> noteItems = informationItem.FindMatchingItems(null, "Note", false);
                        if (noteItems != null)
                        {
                            noteCount = noteItems.Count;

                        }
                    }
                    if (noteCount > 0)
                    {
                        notesGroupItem.DisplayText = GetTranslation(10200, "Notes") + " (" + noteCount + ")";
                    }
                    else
                    {
                        notesGroupItem.DisplayText = GetTranslation(10200, "Notes");
                    }

                    IOBTaskPaneItem createNoteItem = notesGroupItem.GetItem("Notes:Create");
                    if (createNoteItem != null)
                    {
                        createNoteItem.AssociatedData = informationItem;
                    }

                    IOBTaskPaneItem viewNotesItem = notesGroupItem.GetItem("Notes:View");
                    viewNotesItem.AssociatedData = informationItem;
                    
                }
            }
        }

        /// <summary>
        /// Refreshes the patient context. A dummy patient counts as no patient. "Delete Patient"
        /// depends on the rights for all companies, own company, own patient, or DefaultDS6. It is
        /// always hidden while a group is selected, even when those rights are held. "Devices"
        /// depends on the device-creation rights for the current company and patient.
        /// </summary>
        private void UpdateCurrentPatientTaskPaneItem()
        {
            IOBTaskPaneItem patientItem = patientContext.RootItem.GetItem("CurrentPatient");
            IOBTaskPaneItem patientsItem = patientContext.RootItem.GetItem("Patients");
            IOBTaskPaneItem devicesItem = patientContext.RootItem.GetItem("Devices");
            IInformationItem selectedCompany = GetSelectedCompanyItem();
            IInformationItem selectedPatient = GetSelectedPatientItem();
            if (patientItem != null)
            {
                if (selectedPatient != null && !IsDummyItem(selectedPatient))
                {
                    patientItem.DisplayText = GetTranslation(10301, "Patient") + ": " +selectedPatient.SimpleDisplayString;
                    patientItem.Visibility = Visibility.Visible;
                }
                else
                {
                    patientItem.Visibility = Visibility.Collapsed;
                }

                IOBTaskPaneItem viewPatientItem = patientItem.GetItem("CurrentPatient:ViewDetails");
                if (viewPatientItem != null)
                {
                    if (this.CheckCanShowAdminDetailsForItem(selectedPatient))
                    {
                        viewPatientItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        viewPatientItem.Visibility = Visibility.Collapsed;
                    }
                    viewPatientItem.AssociatedData = selectedPatient;
                }

                IOBTaskPaneItem deletePatientItem = patientItem.GetItem("CurrentPatient:Delete");
                if (deletePatientItem != null)
                {
                    deletePatientItem.AssociatedData = selectedPatient;
                    if (UserIsAuthorisedTo("DeletePatient-AllCompanies") || UserIsAuthorisedToWhenAssociated("DeletePatient-OwnCompany", selectedCompany) || UserIsAuthorisedToWhenAssociated("DeletePatient-OwnPatient", selectedPatient) || UserIsAuthorisedTo("DefaultDS6"))
                    {
                        deletePatientItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        deletePatientItem.Visibility = Visibility.Collapsed;
                    }
                    if (GetSelectedGroupItem() != null)
                        deletePatientItem.Visibility = Visibility.Collapsed;
                }
            }

            if (patientsItem != null)
            {
                // For patient only selected, patients (add new) group not required
                patientsItem.Visibility = Visibility.Collapsed;
            }

            if (devicesItem != null)
            {
                if (UserIsAuthorisedTo("CreateDevice-AllPatients") || UserIsAuthorisedToWhenAssociated("CreateDevice-AllPatients-OwnCompany", selectedCompany) || UserIsAuthorisedToWhenAssociated("CreateDevice-OwnPatient", selectedPatient) || UserIsAuthorisedTo("DefaultDS6"))
                {
                    devicesItem.Visibility = Visibility.Visible;
                }
                else
                {
                    devicesItem.Visibility = Visibility.Collapsed;
                }
            }

            UpdateNoteTasks(patientContext.RootItem, GetSelectedPatientItem());
        }

        /// <summary>
        /// Refreshes the shared device/job context. A selected job puts it in job mode: the header
        /// reads "Job Tasks", and "Delete Device" and "Add Job" are hidden. A selected device
        /// without a job gives device mode. With neither selected, the header text is left as it
        /// was. "Devices" is always collapsed here. The export and reminder entries are always
        /// visible under the job header, which is itself hidden when there is no job.
        /// </summary>
        void UpdateCurrentDeviceJobTaskPaneItem()
        {
            IOBTaskPaneItem currentDeviceItem = deviceContext.RootItem.GetItem("CurrentDevice");
            IOBTaskPaneItem currentJobItem = deviceContext.RootItem.GetItem("CurrentJob");
            IOBTaskPaneItem headerItem = deviceContext.RootItem.GetItem("Header");
            if (currentDeviceItem != null)
            {
                IInformationItem selectedDevice = GetSelectedDeviceItem();
                IInformationItem selectedJob = GetSelectedJobItem();
                IOBTaskPaneItem devicesItem = deviceContext.RootItem.GetItem("Devices");
                IOBTaskPaneItem jobsItem = deviceContext.RootItem.GetItem("Jobs");

                IInformationItem selectedCompany = GetSelectedCompanyItem();
                IInformationItem selectedPatient = GetSelectedPatientItem();

                bool jobContextVisible = false;

                if (selectedDevice != null)
                {
                    currentDeviceItem.DisplayText = GetTranslation(10403, "Device") + ": " + selectedDevice.ID;
                    currentDeviceItem.Visibility = Visibility.Visible;
                }
                else
                {
                    currentDeviceItem.Visibility = Visibility.Collapsed;
                }

                if (selectedJob != null)
                {
                    currentJobItem.DisplayText =  GetTranslation(10401, "Job") + ": " + selectedJob.ID;
                    currentJobItem.Visibility = Visibility.Visible;
                }
                else
                {
                    currentJobItem.Visibility = Visibility.Collapsed;
                }

                if (headerItem != null)
                {
                    if (selectedJob != null)
                    {
                        headerItem.DisplayText = GetTranslation(10407, "Job Tasks");
                        jobContextVisible = true;
                    }
                    else if (selectedDevice != null)
                    {
                        headerItem.DisplayText = GetTranslation(10400, "Device Tasks");
                        jobContextVisible = false;
                    }
                }

                IOBTaskPaneItem viewDeviceItem = currentDeviceItem.GetItem("CurrentDevice:ViewDetails");
                if (viewDeviceItem != null)
                {
                    viewDeviceItem.AssociatedData = selectedDevice;
                    if (this.CheckCanShowAdminDetailsForItem(selectedDevice))
                    {
                        viewDeviceItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        viewDeviceItem.Visibility = Visibility.Collapsed;
                    }
                }

                IOBTaskPaneItem deleteDeviceItem = currentDeviceItem.GetItem("CurrentDevice:Delete");
                if (deleteDeviceItem != null)
                {
                    // Delete is shown only with one of the delete-device rights, a selected
                    // device, and device mode. For example, selecting a job under a device hides
                    // it and clears its AssociatedData, so an old device cannot be deleted through
                    // it.
                    if (UserIsAuthorisedTo("DeleteDevice-AllPatients") || UserIsAuthorisedToWhenAssociated("DeleteDevice-AllPatients-OwnCompany", selectedCompany) || UserIsAuthorisedToWhenAssociated("DeleteDevice-OwnPatient", selectedPatient) || UserIsAuthorisedTo("DefaultDS6"))
                    {
                        if (selectedDevice != null && !jobContextVisible)
                        {
                            deleteDeviceItem.Visibility = Visibility.Visible;
                            deleteDeviceItem.AssociatedData = selectedDevice;
                        }
                        else
                        {
                            deleteDeviceItem.Visibility = Visibility.Collapsed;
                            deleteDeviceItem.AssociatedData = null;
                        }
                    }
                    else
                    {
                        deleteDeviceItem.Visibility = Visibility.Collapsed;
                        deleteDeviceItem.AssociatedData = null;
                    }
                }

                IOBTaskPaneItem viewJobItem = currentJobItem.GetItem("CurrentJob:ViewDetails");
                if (viewJobItem != null)
                {
                    viewJobItem.AssociatedData = selectedJob;
                    if (this.CheckCanShowAdminDetailsForItem(selectedJob))
                    {
                        viewJobItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        viewJobItem.Visibility = Visibility.Collapsed;
                    }
                }

                IOBTaskPaneItem deleteJobItem = currentJobItem.GetItem("CurrentJob:Delete");
                if (deleteJobItem != null)
                {
                    if (UserIsAuthorisedTo("DeleteJob-AllPatients") || UserIsAuthorisedToWhenAssociated("DeleteJob-AllPatients-OwnCompany", selectedCompany) || UserIsAuthorisedToWhenAssociated("DeleteJob-OwnPatient", selectedPatient) || UserIsAuthorisedTo("DefaultDS6"))
                    {
                        deleteJobItem.Visibility = Visibility.Visible;
                        deleteJobItem.AssociatedData = selectedJob;
                    }
                    else
                    {
                        deleteJobItem.Visibility = Visibility.Collapsed;
                        deleteJobItem.AssociatedData = null;
                    }
                }

                IOBTaskPaneItem exportJobItem = currentJobItem.GetItem("CurrentJob:Export");
                if (exportJobItem != null)
                {
                    exportJobItem.Visibility = Visibility.Visible;
                    exportJobItem.AssociatedData = selectedJob;
                }

                IOBTaskPaneItem reminderJobItem = currentJobItem.GetItem("CurrentJob:Reminder");
                if (reminderJobItem != null)
                {
                    reminderJobItem.Visibility = Visibility.Visible;
                    reminderJobItem.AssociatedData = selectedJob;
                }

                if (devicesItem != null)
                {
                    devicesItem.Visibility = Visibility.Collapsed;
                }

                if (jobsItem != null)
                {
                    // "Add Job" needs the jobs level to be visible, a job-creation right, a
                    // selected device and device mode. Any other combination collapses it.
                    if (!HideJobsLevel)
                    {
                        if (UserIsAuthorisedTo("CreateJob-AllPatients") || UserIsAuthorisedToWhenAssociated("CreateJob-AllPatients-OwnCompany", selectedCompany) || UserIsAuthorisedToWhenAssociated("CreateJob-OwnPatient", selectedPatient) || UserIsAuthorisedTo("DefaultDS6"))
                        {
                            if (selectedDevice != null && !jobContextVisible)
                            {
                                jobsItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                jobsItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            jobsItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        jobsItem.Visibility = Visibility.Collapsed;
                    }
                }
                // Notes follow the most specific selection: the job when one is selected,
                // otherwise the device (which may be null).
                if (selectedJob != null)
                {
                    UpdateNoteTasks(deviceContext.RootItem, selectedJob);
                }
                else
                { 
                UpdateNoteTasks(deviceContext.RootItem, selectedDevice);
                }

                // Order remarks follow the same priority: the job, then the device, and otherwise
                // the remarks group is removed.
                if (selectedJob != null)
                {
                    UpdateJobOrderNoteInTaskPane(selectedJob);
                }
                else if (selectedDevice != null)
                {
                    UpdateDeviceOrderNoteInTaskPane(selectedDevice);
                }
                else
                {
                    ClearOrderNoteFromTaskPane();
                }
            }
        }

        private void ClearOrderNoteFromTaskPane()
        {
            deviceContext.RootItem.Remove("OrderRemarksGroup");
        }

        /// <summary>
        /// In production mode, shows the job's OrderNote only when the job has exactly one "Order"
        /// sub-item. With zero or several orders, or an empty note, the group is removed. The group
        /// is created the first time it is needed and the text is updated in place after that.
        /// Outside production mode nothing changes.
        /// </summary>
        private void UpdateJobOrderNoteInTaskPane(IInformationItem selectedJobItem)
        {
            if (IsProductionMode)
            {
                const string orderRemarksGroupId = "OrderRemarksGroup";
                const string orderRemarksTextId = "OrderRemarksText";

                string orderNote = null;
                if (selectedJobItem != null)
                {
                    IList<IInformationItem> orderItems = selectedJobItem.FindMatchingItems(null, "Order", false);
                    if (orderItems != null && orderItems.Count == 1)
                    {
                        orderNote = orderItems[0].GetValueAsString("OrderNote", null);
                    }
                }

                if (!string.IsNullOrEmpty(orderNote))
                {

                    IOBTaskPaneItem orderRemarksGroupTaskPaneItem = deviceContext.RootItem.GetItem(orderRemarksGroupId);

                    if (orderRemarksGroupTaskPaneItem == null)
                    {
                        orderRemarksGroupTaskPaneItem = deviceContext.RootItem.Add(orderRemarksGroupId, TaskPaneItemDisplayType.Header, "Order Remarks");
                        orderRemarksGroupTaskPaneItem.IsExpanded = true;
                    }

                    IOBTaskPaneItem orderRemarksTaskPaneItem = orderRemarksGroupTaskPaneItem.GetItem(orderRemarksTextId);
                    if (orderRemarksTaskPaneItem == null)
                    {
                        orderRemarksTaskPaneItem = orderRemarksGroupTaskPaneItem.Add(orderRemarksTextId, TaskPaneItemDisplayType.WordWrappingPureDisplay, orderNote);
                    }
                    else
                    {
                        orderRemarksTaskPaneItem.DisplayText = orderNote;
                    }
                }
                else
                {
                    this.deviceContext.RootItem.Remove(orderRemarksGroupId);
                }
            }
        }

        /// <summary>
        /// With jobs hidden in production mode, a device's single job supplies the order note,
        /// because that job cannot be selected on its own. If the device has no jobs or several,
        /// the current remarks are left as they are. Outside that mode the remarks group is
        /// cleared.
        /// </summary>
        private void UpdateDeviceOrderNoteInTaskPane(IInformationItem selectedDeviceItem)
        {
            if (IsProductionMode && HideJobsLevel)
            {
                if (selectedDeviceItem != null)
                {
                    IList<IInformationItem> jobItem = selectedDeviceItem.FindMatchingItems(null, "Job", false);
                    if (jobItem != null && jobItem.Count == 1)
                    {
                        this.UpdateJobOrderNoteInTaskPane(jobItem[0]);
                    }
                }
            }
            else
            {
                this.ClearOrderNoteFromTaskPane();
            }
        }


        /// <summary>
        /// Opens the notes view for the item in AssociatedData, with Guid.Empty as the second
        /// argument.
        /// </summary>
        private void taskPaneNotesView_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null)
                {
                    this.OnRequestNotesView(associatedItem.Guid, Guid.Empty);
                }
            }
        }

        private void taskPaneNotesCreate_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null)
                {
                    CreateNote(associatedItem.Guid);
                }
            }
        }

        /// <summary>
        /// Checks again, at click time, that admin details may be shown before opening them.
        /// </summary>
        void taskPaneViewDetailsItem_Clicked(object sender, EventArgs e)
        {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null)
            {
                IInformationItem associatedItem = taskPaneItem.AssociatedData as IInformationItem;
                if (associatedItem != null && CheckCanShowAdminDetailsForItem(associatedItem))
                {
                    RequestShowItemAdminDetails(associatedItem.Guid);
                }
            }
        }

        /// <summary>
        /// The filter items are created the first time the advanced filter is opened, not during
        /// initialisation.
        /// </summary>
        private void InitialiseAdvancedFilters()
        {
            if (!advancedPatientFilterInitialised)
            {
                InitialiseAdvancedFilterPatient();
            }
        }

        /// <summary>
        /// Builds the advanced patient filter. Name fields need a ReadAll or ReadOwn patient-name
        /// right, while ID and Remarks are always added. Each visibility flag defaults to true, so
        /// a flag that is missing from settings still shows its field. Country follows the
        /// "Address1Country" flag. The FilterCost values (0.5 for ID, 10 for DOB and Country, 5 for
        /// the rest) are handed to the filter control as they are. Gender, patient-type and
        /// custom-field filters are added last.
        /// </summary>
        private void InitialiseAdvancedFilterPatient()
        {
            if (Authoriser.IsAuthorisedTo("ReadAll-Patient-Name") || Authoriser.IsAuthorisedTo("ReadOwn-Patient-Name"))
            {
                FlexibleFilterTextItem ffti = this.ffPatientAdvanced.CreateTextFilter("LastName", GetTranslation(99321, "Last Name") + ":");
                this.ffPatientAdvanced.AddFilterItem(ffti);

                ffti = this.ffPatientAdvanced.CreateTextFilter("FirstName", GetTranslation(99320, "First Name") + ":");
                this.ffPatientAdvanced.AddFilterItem(ffti);
            }

            FlexibleFilterTextItem ffti2 = this.ffPatientAdvanced.CreateTextFilter("ID", GetTranslation(20001, "ID") + ":");
            ffti2.FilterCost = .5;
            this.ffPatientAdvanced.AddFilterItem(ffti2);

            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("DateOfBirth", true))
            {
                FlexibleFilterTextItem flexibleFilterText = this.ffPatientAdvanced.CreateTextFilter("DOB", this.GetTranslation(23003, "DOB") + ":");
                flexibleFilterText.FilterCost = 10.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterText);
            }
            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("Nationality", true))
            {
                FlexibleFilterTextItem flexibleFilterText = this.ffPatientAdvanced.CreateTextFilter("Nationality", this.GetTranslation(23013, "Nationality") + ":");
                flexibleFilterText.FilterCost = 5.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterText);
            }
            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("Language", true))
            {
                FlexibleFilterTextItem flexibleFilterText = this.ffPatientAdvanced.CreateTextFilter("Language", this.GetTranslation(23014, "Language") + ":");
                flexibleFilterText.FilterCost = 5.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterText);
            }
            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("Email", true))
            {
                FlexibleFilterTextItem flexibleFilterText = this.ffPatientAdvanced.CreateTextFilter("Email", this.GetTranslation(23024, "Email") + ":");
                flexibleFilterText.FilterCost = 5.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterText);
            }
            FlexibleFilterTextItem flexibleFilterText2 = this.ffPatientAdvanced.CreateTextFilter("Remarks", this.GetTranslation(2028, "Remarks") + ":");
            flexibleFilterText2.FilterCost = 5.0;
            this.ffPatientAdvanced.AddFilterItem(flexibleFilterText2);
            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("Address1Country", true))
            {
                FlexibleFilterTextItem flexibleFilterText = this.ffPatientAdvanced.CreateTextFilter("Country", this.GetTranslation(20010, "Country") + ":");
                flexibleFilterText.FilterCost = 10.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterText);
            }
            if (this.PatientFieldVisibilityItem.InformationItem.GetValueAsBool("Gender", true))
            {
                this.AddPatientGenderAdvancedFilterDropDown();
            }
            this.AddPatientTypeAdvancedFilterDropDowns();
            this.PopulateCustomPatientFieldsForFilter();

            this.advancedPatientFilterInitialised = true;
        } // InitialiseAdvancedFilterPatient

        /// <summary>
        /// Needs the ShowPatientCareFields right. The Patient Types and Indirect Patient Companies
        /// dropdowns are added only when their category node exists and has at least one sub-item.
        /// The care-type dropdown always has the two fixed keys "direct" and "indirect".
        /// </summary>
        private void AddPatientTypeAdvancedFilterDropDowns()
        {
            if (this.UserIsAuthorisedTo("ShowPatientCareFields"))
            {
                IInformationItem informationItem = this.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Patient Types", false);
                if (informationItem != null && informationItem.SubItems.Count > 0)
                {
                    this.AddDropDownPatientFieldForFilter(this.GetTranslation(22005, "Patient Type") + ":", informationItem, "PatientType", false);
                }
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(new KeyValuePair<string, string>("direct", this.GetTranslation(23007, "Direct")));
                list.Add(new KeyValuePair<string, string>("indirect", this.GetTranslation(23006, "Indirect")));
                FlexibleFilterComboItem flexibleFilterComboItem = this.ffPatientAdvanced.CreateComboFilter("PatientCareType", this.GetTranslation(23004, "Patient Care Type") + ":");
                foreach (KeyValuePair<string, string> current in list)
                {
                    flexibleFilterComboItem.AddPossibleValue(current.Key, current.Value);
                }
                flexibleFilterComboItem.FilterCost = 5.0;
                this.ffPatientAdvanced.AddFilterItem(flexibleFilterComboItem);
                informationItem = this.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Indirect Patient Companies", false);
                if (informationItem != null && informationItem.SubItems.Count > 0)
                {
                    this.AddDropDownPatientFieldForFilter(this.GetTranslation(23009, "Patient's Company") + ":", informationItem, "IndirectPatientCompany", false);
                }
            }
        }

        /// <summary>
        /// Gender uses the fixed keys "male" and "female", with translated display text.
        /// </summary>
        private void AddPatientGenderAdvancedFilterDropDown()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>("male", this.GetTranslation(23030, "Male")));
            list.Add(new KeyValuePair<string, string>("female", this.GetTranslation(23029, "Female")));
            FlexibleFilterComboItem flexibleFilterComboItem = this.ffPatientAdvanced.CreateComboFilter("Gender", this.GetTranslation(23028, "Gender") + ":");
            foreach (KeyValuePair<string, string> current in list)
            {
                flexibleFilterComboItem.AddPossibleValue(current.Key, current.Value);
            }
            flexibleFilterComboItem.FilterCost = 5.0;
            this.ffPatientAdvanced.AddFilterItem(flexibleFilterComboItem);
        }

        /// <summary>
        /// Any change in the filter control runs the advanced filter again.
        /// </summary>
        private void ffPatientAdvanced_FilterChanged(object sender, EventArgs e)
        {
            this.FilterPatientsAdvanced();
        }

        private void FilterPatientsAdvanced()
        {
            IList<IFlexibleFilterItem> activeFilters = this.ffPatientAdvanced.GetActiveFilters();
            this.FilterPatientsAdvanced(activeFilters);
        }

        /// <summary>
        /// Applies the active filters to the item selected in the groups tree. The first time,
        /// setting UseAdvancedFilter turns filtering on. If it is already on, RefreshFilterNow runs
        /// it again with the new list. An empty or null list, or a hidden filter panel, sets both
        /// the filter and the flag to null and false. Nothing happens when the groups tree has no
        /// selection.
        /// </summary>
        private void FilterPatientsAdvanced(IList<IFlexibleFilterItem> filterItems)
        {
            if (this.ShowAdvancedPatientFilter)
            {
                if (filterItems != null && filterItems.Count > 0)
                {
                    IViewableItem viewableItem = this.tvGroups.SelectedItem as IViewableItem;
                    if (viewableItem != null)
                    {
                        viewableItem.AdvancedFilter = filterItems;
                        if (!viewableItem.UseAdvancedFilter)
                        {
                            viewableItem.UseAdvancedFilter = true;
                        }
                        else
                        {
                            viewableItem.RefreshFilterNow();
                        }
                    }
                }
                else
                {
                    IViewableItem viewableItem = this.tvGroups.SelectedItem as IViewableItem;
                    if (viewableItem != null)
                    {
                        viewableItem.AdvancedFilter = null;
                        viewableItem.UseAdvancedFilter = false;
                    }
                }
            }
            else
            {
                IViewableItem viewableItem = this.tvGroups.SelectedItem as IViewableItem;
                if (viewableItem != null)
                {
                    viewableItem.AdvancedFilter = null;
                    viewableItem.UseAdvancedFilter = false;
                }
            }
        }

        /// <summary>
        /// Adds a filter for each site custom field with IncludeInFilter set whose item type is
        /// "Patient". The label is the display name in the current language, then the English one,
        /// then the field ID. Fields flagged IsCustomDropDown become dropdowns keyed
        /// "CustomDropDown_" plus the ID, and the rest become text filters.
        /// </summary>
        private void PopulateCustomPatientFieldsForFilter()
        {
            IInformationItem informationItem = this.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\CustomFields:Patient", false);
            if (informationItem != null)
            {
                foreach (IInformationItem current in informationItem.SubItems.Values)
                {
                    if (current.GetValueAsBool("IncludeInFilter", false) && !(current.ItemType.Name != "Patient"))
                    {
                        string displayName;
                        if (current.Properties.ContainsKey("DisplayName_" + this.LanguageOB))
                        {
                            displayName = current.GetValueAsString("DisplayName_" + this.LanguageOB);
                        }
                        else if (current.Properties.ContainsKey("DisplayName_English"))
                        {
                            displayName = current.GetValueAsString("DisplayName_English");
                        }
                        else
                        {
                            displayName = current.ID;
                        }
                        if (current.GetValueAsBool("IsCustomDropDown", false))
                        {
                            this.AddDropDownPatientFieldForFilter(displayName, current, "CustomDropDown_" + current.ID, true);
                        }
                        else
                        {
                            this.AddCustomFieldForFilter(displayName, current.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a dropdown with the category's children: "CustomFieldValue" items for custom
        /// fields, "Category" items otherwise. The label follows the same language, English, ID
        /// fallback. Custom values are keyed by their ID, and categories by their CategoryGUID as a
        /// string, or Guid.Empty when it is missing. Options are ordered by label, so labels "Beta"
        /// and "Alpha" are listed as "Alpha", "Beta".
        /// </summary>
        private void AddDropDownPatientFieldForFilter(string displayName, IInformationItem categoryItem, string filterName, bool isCustom)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            IList<IInformationItem> list2;
            if (isCustom)
            {
                list2 = categoryItem.FindMatchingItems(null, "CustomFieldValue");
            }
            else
            {
                list2 = categoryItem.FindMatchingItems(null, "Category");
            }
            foreach (IInformationItem current in list2)
            {
                string value = "";
                if (current.Properties.ContainsKey("DisplayName_" + this.LanguageOB))
                {
                    value = current.GetValueAsString("DisplayName_" + this.LanguageOB);
                }
                else
                {
                    if (current.Properties.ContainsKey("DisplayName_English"))
                    {
                        value = current.GetValueAsString("DisplayName_English");
                    }
                    else
                    {
                        value = current.ID;
                    }
                }
                if (isCustom)
                {
                    list.Add(new KeyValuePair<string, string>(current.ID,value));
                }
                else
                {
                    list.Add(new KeyValuePair<string, string>(current.GetValueAsGuid("CategoryGUID", Guid.Empty).ToString(), value));
                }
            }
            list = new List<KeyValuePair<string, string>>(list.OrderBy((KeyValuePair<string, string> x) => x.Value));
            FlexibleFilterComboItem flexibleFilterComboItem = this.ffPatientAdvanced.CreateComboFilter(filterName, displayName + ":");
            foreach (KeyValuePair<string, string> current2 in list)
            {
                flexibleFilterComboItem.AddPossibleValue(current2.Key, current2.Value);
            }
            flexibleFilterComboItem.FilterCost = 5.0;
            this.ffPatientAdvanced.AddFilterItem(flexibleFilterComboItem);
        }

        /// <summary>
        /// Text filter keyed "CustomField_" plus the field name, with the same cost of 5.
        /// </summary>
        private void AddCustomFieldForFilter(string displayName, string fieldName)
        {
            FlexibleFilterTextItem flexibleFilterTextItem = this.ffPatientAdvanced.CreateTextFilter("CustomField_" + fieldName, displayName + ":");
            flexibleFilterTextItem.FilterCost = 5.0;
            this.ffPatientAdvanced.AddFilterItem(flexibleFilterTextItem);
        }

        /// <summary>
        /// Does nothing when no home company is known.
        /// </summary>
        public override void SelectHomeCompany()
        {
            if (this.HomeCompanyItem != null)
            {
                this.SelectItem(this.HomeCompanyItem.Guid, false);
            }
        }

        public override bool SelectItem(Guid itemGuid, bool forceReselect = false)
        {
            // This method is used by the framework manager to get this editor to select the likely item when browsing from another
            // plugin, or the option to force refresh from already selected item even if not in view hierarchy of old item
            bool ret = false;

            // Guid.Empty selects nothing and returns false. Otherwise true is returned only when
            // the found item ends up selected. A GUID with no viewable item also returns false.
            if (itemGuid != Guid.Empty) 
            {
                // If the itemGuid is hidden - locate the nearest visible item (typically its parent)
                itemGuid = FindClosestViewableItemGuid(itemGuid);

                // Find the item in the viewable items
                IViewableItem viewableItem = FindViewableItem(itemGuid);

                if (viewableItem != null)
                {
                    // Perform the item selection...
                    SelectItem(viewableItem, forceReselect);
                    if (viewableItem.IsSelected)
                    {
                        // The selection has succeeded
                        ret = true;
                        // Each branch sets the context that matches the item type and activates
                        // that level. The job branch also refreshes the device pane first.
                        // ActivateCurrentContext then runs for whichever context was set.
                        if (viewableItem is JobViewableItem)
                        {
                            // Jobs shown...
                            ShowDevices();
                            UpdateCurrentDeviceJobTaskPaneItem();
                            TaskPaneManager.SetCurrent(deviceContext);
                            MakeCurrentDeviceOrJobActive();
                        }
                        else if (viewableItem is DeviceViewableItem)
                        {
                            ShowDevices();
                            TaskPaneManager.SetCurrent(deviceContext);
                            MakeCurrentDeviceOrJobActive();
                        }
                        else if (viewableItem is CompanyViewableItem)
                        {
                            ShowPatientsAndGroups();
                            TaskPaneManager.SetCurrent(companyContext);
                            MakeCurrentCompanyActive();
                        }
                        else if (viewableItem is GroupViewableItem)
                        {
                            ShowPatientsAndGroups();
                            TaskPaneManager.SetCurrent(companyContext);
                            MakeCurrentGroupActive();
                        } else if (viewableItem is SmartGroupViewableItem) {
                            ShowPatientsAndGroups();
                            TaskPaneManager.SetCurrent(companyContext);
                            MakeCurrentSmartGroupActive();

                        }
                        else if (viewableItem is PatientViewableItem)
                        {
                            ShowPatientsAndGroups();
                            TaskPaneManager.SetCurrent(patientContext);
                            MakeCurrentPatientActive();
                        }
                        TaskPaneManager.ActivateCurrentContext();
                    }
                }

            }

            return ret;
        }

        /// <summary>
        /// Builds the path from root to item by walking ParentItem and inserting each node at the
        /// front. For example, a job gives [company, patient, device, job]. A patient shown under a
        /// selected group or smart group is swapped for the instance inside that group, and the
        /// walk continues from the group, so the group, not the company, stands above the patient.
        /// This overload always returns true.
        /// </summary>
        protected override bool SelectItem(IViewableItem item, bool forceReselect = false)
        {
            List<IViewableItem> itemPath = new List<IViewableItem>();
            IViewableItem viewableItem = item;
            while (viewableItem != null)
            {
                itemPath.Insert(0, viewableItem);
                IViewableItem next = viewableItem.ParentItem;
                if (viewableItem is PatientViewableItem)
                {
                    // A smart group operating on the patients (e.g. by language) will alter the instance of the patient
                    // viewable item when refreshed, so relocate the new instance corresponding to the original item
                    IViewableItem localPathItem = viewableItem;
                    IViewableItem parent = (tvGroups.SelectedItem as GroupViewableItem);
                    if (parent == null)
                    {
                        parent = (tvGroups.SelectedItem as SmartGroupViewableItem);
                    }
                    if (parent != null)
                    {
                        // The patient is matched by its information item. == on an interface
                        // compares references, so only the same underlying information item
                        // matches.
                        IViewableItem itemReReferenced = parent.SubItems.FirstOrDefault(x => x.InformationItem == localPathItem.InformationItem);
                        if (itemReReferenced != null)
                        {
                            itemPath[0] = itemReReferenced;
                            next = parent;
                        }

                    }
                }
                viewableItem = next;
            }

            SelectPath(itemPath, forceReselect);

            return true;
        }

        /// <summary>
        /// Does nothing when the last item on the path is already selected, unless a reselect is
        /// forced. Otherwise every selection is cleared, CurrentlySelectedItem is reset, and the
        /// path is selected from the root down. Each node is scrolled into view only while the
        /// editor is visible.
        /// </summary>
        protected override void SelectPath(List<IViewableItem> itemPath, bool forceReselect = false)
        {
            if (itemPath != null && itemPath.Count > 0)
            {
                if (forceReselect || !itemPath.Last().IsSelected)
                {
                    this.ViewableCompanies.ClearAllSelections();
                    this.CurrentlySelectedItem = Guid.Empty;

                    foreach (IViewableItem vi in itemPath)
                    {
                        vi.IsSelected = true;
                        if (this.IsVisible)
                        {
                            this.EnsureTreeViewItemVisible(vi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the tree from the item type. If the item is not among the tree's top-level
        /// items, the tree's filter box is cleared and the attempt repeated. Other item types, such
        /// as jobs, return false.
        /// </summary>
        private bool EnsureTreeViewItemVisible(IViewableItem viewableItem)
        {
            bool ret = false;

            if (viewableItem is PatientViewableItem)
            {
                ret = EnsureTreeViewItemVisible(tvPatients, viewableItem);
                if (!ret)
                {
                    // Clear patient filter...
                    txtPatientSimpleFilter.Clear();
                    // Try again...
                    EnsureTreeViewItemVisible(tvPatients, viewableItem);
                }
            }
            else if (viewableItem is CompanyViewableItem || viewableItem is GroupViewableItem || viewableItem is SmartGroupViewableItem)
            {
                ret = EnsureTreeViewItemVisible(tvGroups, viewableItem);
                if (!ret)
                {
                    // Clear group filter...
                    txtGroupFilter.Clear();
                    // Try again...
                    EnsureTreeViewItemVisible(tvGroups, viewableItem);
                }
            }
            else if (viewableItem is DeviceViewableItem)
            {
                ret = EnsureTreeViewItemVisible(tvDevices, viewableItem);
                if (!ret)
                {
                    // Clear device filter...
                    txtDeviceFilter.Clear();
                    // Try again...
                    EnsureTreeViewItemVisible(tvDevices, viewableItem);
                }
            }

            return ret;
        }

        /// <summary>
        /// Searches only the tree's top-level items, matching by GUID. For the match, it keeps
        /// calling BringIntoView and then reading the container through a Background-priority
        /// dispatcher call, which lets container generation run in between. It gives up after as
        /// many attempts as there are items, so 50 items allow at most 50 attempts, and logs the
        /// failure. The result is true whenever the item was found, even if no container appeared.
        /// </summary>
        private bool EnsureTreeViewItemVisible(OBTreeView treeView, IViewableItem viewableItem)
        {
            bool ret = false;

            int index = 0;
            foreach (IViewableItem vi in treeView.Items)
            {
                if (vi.ItemGUID == viewableItem.ItemGUID)
                {
                    ItemsControl columnHeaderTI = null;
                    int attempts = 0;
                    int max = treeView.Items.Count;
                    while (columnHeaderTI == null)
                    {
                        treeView.BringIntoView(index);
                        this.Dispatcher.Invoke(DispatcherPriority.Background, (DispatcherOperationCallback)delegate { columnHeaderTI = (ItemsControl)treeView.ItemContainerGenerator.ContainerFromIndex(index); return null; }, null);
                        attempts++;
                        if (attempts >= max)
                        {
                            OBLogger.WriteOBLog("Aborting EnsureListItemVisible", "Giving up on trying to make item " + index + " visible after " + attempts + " attempts");
                            break;
                        }
                    }
                    ret = true;
                    break;
                }
                index++;
            }

            return ret;
        }

        /// <summary>
        /// Returns to the patients-and-groups view, with the patient context current and the
        /// selected patient active.
        /// </summary>
        private void lblBackToPatientsAndGroups_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowPatientsAndGroups();
            TaskPaneManager.SetCurrent(patientContext);
            MakeCurrentPatientActive();
        }

        private void ShowDevices()
        {
        }

        private void ShowPatientsAndGroups()
        {
        }

        /// <summary>
        /// The sort menus are placed relative to the editor itself rather than the clicked image.
        /// </summary>
        private void imgDevicesSort_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mnuDevicesSort.PlacementTarget = this;
            mnuDevicesSort.IsOpen = true;
        }

        private void imgPatientSort_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mnuPatientSort.PlacementTarget = this;
            mnuPatientSort.IsOpen = true;
        }

        private void imgCompaniesSort_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mnuCompaniesSort.PlacementTarget = this;
            mnuCompaniesSort.IsOpen = true;
        }

        /// <summary>
        /// Each sort handler applies the sort and then stores its key word. These words, such as
        /// "NameAscend" and "GroupDescend", must match the cases in LoadSortFilter, or the stored
        /// preference falls back to that switch's default.
        /// </summary>
        private void mnuContextPatientSortNameASC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortNameAscending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "NameAscend");
        }

        private void mnuContextPatientSortNameDESC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortNameDescending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "NameDescend");
        }
        private void mnuContextPatientSortModifiedASC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortModifiedAscending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "ModifiedAscend");
        }

        private void mnuContextPatientSortModifiedDESC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortModifiedDescending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "ModifiedDescend");
        }
        private void mnuContextPatientSortCreatedASC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortCreatedAscending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "CreatedAscend");
        }

        private void mnuContextPatientSortCreatedDESC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortCreatedDescending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "CreatedDescend");
        }

        private void mnuContextPatientSortGroupASC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortGroupAscending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "GroupAscend");
        }

        private void mnuContextPatientSortGroupDESC_Click(object sender, RoutedEventArgs e)
        {
            PatientsSortGroupDescending();
            SaveUserSortPreference(StdViewSortKeys.PatientsSort, "GroupDescend");
        }

        private void mnuContextDevicesSortNameASC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortNameAscending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "NameAscend");
        }

        private void mnuContextDevicesSortNameDESC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortNameDescending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "NameDescend");
        }

        /// <summary>
        /// Goes through the device tree's resources and stops at the first HierarchicalDataTemplate
        /// whose DataType is JobViewableItem.
        /// </summary>
        private HierarchicalDataTemplate GetDevicesJobsHierarchicalDataTemplate()
        {
            HierarchicalDataTemplate ret = null;

            foreach (DictionaryEntry de in tvDevices.Resources)
            {
                ret = de.Value as HierarchicalDataTemplate;
                if (ret != null && ret.DataType != null && (Type)ret.DataType == typeof(JobViewableItem))
                {
                    break;
                }
            }

            return ret;
        }

        private void mnuContextDevicesSortModifiedASC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortModifiedAscending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "ModifiedAscend");
        }

        private void mnuContextDevicesSortModifiedDESC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortModifiedDescending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "ModifiedDescend");
        }
        private void mnuContextDevicesSortCreatedASC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortCreatedAscending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "CreatedAscend");
        }

        private void mnuContextDevicesSortCreatedDESC_Click(object sender, RoutedEventArgs e)
        {
            DevicesSortCreatedDescending();
            SaveUserSortPreference(StdViewSortKeys.DevicesSort, "CreatedDescend");
        }


        private void mnuContextCompaniesSortNameASC_Click(object sender, RoutedEventArgs e)
        {
            CompaniesSortNameAscending();
            SaveUserSortPreference(StdViewSortKeys.GroupsSort, "NameAscend");
        }

        private void mnuContextCompaniesSortNameDESC_Click(object sender, RoutedEventArgs e)
        {
            CompaniesSortNameDescending();
            SaveUserSortPreference(StdViewSortKeys.GroupsSort, "NameDescend");
        }


        /// <summary>
        /// Builds the filter items if needed, toggles the panel and then filters again. After
        /// layout, the filter row is capped at half of the patients grid. For example, with a
        /// 600-pixel grid, a 400-pixel row is fixed at 300 pixels, while a 200-pixel row goes back
        /// to Auto height.
        /// </summary>
        private void mnuContextPatientFilterAdvanced_Click(object sender, RoutedEventArgs e)
        {
            this.InitialiseAdvancedFilters();
            this.ShowAdvancedPatientFilter = !this.ShowAdvancedPatientFilter;
            this.FilterPatientsAdvanced();
            if (this.ShowAdvancedPatientFilter)
            {
                // Force layout, then limit the filter row height to half the available area
                this.gdPatients.UpdateLayout();
                if (this.grdRowAdvancedFilter.ActualHeight > this.gdPatients.ActualHeight / 2.0)
                {
                    this.grdRowAdvancedFilter.Height = new GridLength(gdPatients.ActualHeight / 2.0, GridUnitType.Pixel);
                }
                else
                {
                    this.grdRowAdvancedFilter.Height = new GridLength(1.0, GridUnitType.Auto);
                }
            }
        }

        /// <summary>
        /// With the jobs level hidden, a job cannot be selected, so the selected device is exported
        /// in its place. The export runs only while the editor is active.
        /// </summary>
        private void mnuFileImportExportExport_Click(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                IInformationItem selectedJobItem;
                if (HideJobsLevel)
                {
                    selectedJobItem = GetSelectedDeviceItem();
                }
                else
                {
                    selectedJobItem = GetSelectedJobItem();
                }
                this.ExportItem(selectedJobItem);
            }
        }

        private void mnuFileImportExportComponentList_Click(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                IInformationItem selectedJobItem = GetSelectedJobItem();
                this.ExportComponentList(selectedJobItem);
            }
        }

        /// <summary>
        /// After an import that produced at least one item, the lists are refreshed and the first
        /// imported item is selected. The company pane is refreshed in every case.
        /// </summary>
        private void mnuFileImportExportImport_Click(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                IList<Guid> importedItemGuids = this.Import();
                if (importedItemGuids != null && importedItemGuids.Count > 0)
                {
                    RefreshLists();
                    RequestSelectItemInNavigation(importedItemGuids[0]);
                }
                UpdateCurrentCompanyTaskPaneItem();
            }
        }

        /// <summary>
        /// Only real file drops show the copy effect. Any other data is marked as not droppable.
        /// </summary>
        private void homeScreen_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Imports each dropped file whose type is allowed and shows an error box for the others.
        /// importedItemGuids is replaced by each successful import, so the refresh and navigation
        /// use the list from the last file imported.
        /// </summary>
        private void homeScreen_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];

                if (fileNames != null && fileNames.Length > 0)
                {
                    IList<Guid> importedItemGuids = null;
                    foreach (string fileName in fileNames)
                    {
                        if (ImportAllowed(fileName))
                        {
                            importedItemGuids = Import(fileName);
                        }
                        else
                        {
                            MessageBox.Show("Cannot import file of this type: " + fileName, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    if (importedItemGuids != null && importedItemGuids.Count > 0)
                    {
                        RefreshLists();
                        RequestSelectItemInNavigation(importedItemGuids[0]);
                    }
                }
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor")) 
            {
                // A virtual-file drop carries a descriptor stream instead of a path. The file name
                // is read from it, the data is written to that name, imported, and the file is
                // deleted again. Each step runs only if the one before it succeeded, starting with
                // DeleteFile returning true.
                Stream fileStream = (Stream)e.Data.GetData("FileGroupDescriptor");
                string fileName = FileNameFromFileGroupDescriptor(fileStream);
                    if (DeleteFile(fileName))
                    {
                        if (StoreFileData(fileName, e))
                        {
                            // File saved off now do normal import...
                            IList<Guid> importedItemGuids = ImportSingleFile(fileName);
                            RefreshAfterImport(importedItemGuids);
                            DeleteFile(fileName);
                        }
                    }
            }
        }

        private void homeScreen_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Restores the last selection only when the editor is visible at the time the main window
        /// finishes loading.
        /// </summary>
        public void MainWindowLoaded()
        {
            if (IsVisible)
            {
                SelectLastSelectedItem();
            }
        }

        /// <summary>
        /// Raises the "ShowOptionsDialog" action for the "StandardDSGeneral" options. The state
        /// flag OptionsHighlightHideBeforeDate is true only around the OnActionOccurred call, so
        /// only code running during that call sees it set.
        /// </summary>
        private void txtFilterInfo_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IInformationItem stateItem = this.GetStateInformationItem();
            if (stateItem != null)
            {
                stateItem.SetValue("OptionsHighlightHideBeforeDate", true);
            }
            IDSPluginAction actionForOptions = CreatePluginAction("ShowOptionsDialog");
            actionForOptions.SetActionDataValue("OptionsID", "StandardDSGeneral");
            OnActionOccurred(new DSPluginActionEventArgs(actionForOptions));
            if (stateItem != null)
            {
                stateItem.SetValue("OptionsHighlightHideBeforeDate", false);
            }
        }

        private void mnuFileSynchronize_Click(object sender, RoutedEventArgs e)
        {
            Synchronize();
        }

        /// <summary>
        /// Splits the database file path into folder and file name for the data layer. It calls
        /// ClientGuid with a newly generated GUID and returns whatever that call gives back,
        /// disposing the data layer before returning.
        /// </summary>
        private System.Guid LoadClientGuid(String sqlServerCe)
        {
            string dataSource = System.IO.Path.GetDirectoryName(sqlServerCe);
            string fileName = System.IO.Path.GetFileName(sqlServerCe);
            DataLayerCe client = new DataLayerCe(dataSource, fileName);
            Guid ret = client.ClientGuid(Guid.NewGuid());
            client.Dispose();
            return ret;
        }

        /// <summary>
        /// Hides the panel and removes the advanced filter from the selected item, so the full list
        /// comes back.
        /// </summary>
        private void btnCloseAdvancedPatientFilter_Click(object sender, RoutedEventArgs e)
        {
            this.ShowAdvancedPatientFilter = false;
            this.FilterPatientsAdvanced();
            this.grdRowAdvancedFilter.Height = new GridLength(0.0);
            this.grdRowAdvancedFilter.Height = new GridLength(1.0, GridUnitType.Auto);    // Minimum 1 to cover up zero height bug
        }

        private void tvPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // ScrollViewers don't respond naturally if embedded within a listview or other container and under the mouse pointer...
            e.Handled = true;
            // The copy keeps the device, timestamp and delta. Raising it on the sender bubbles it
            // up from the panel to the containers around it, so the inner scroll viewer does not
            // keep it.
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = MouseWheelEvent;
            ((UIElement)sender).RaiseEvent(e2);
        }

        public override bool SetActive(IDSPlugin previousActivePlugin)
        {
            return base.SetActive(previousActivePlugin);
        }

        /// <summary>
        /// After the base selection, scrolls the patients tree to the selected top-level item. If
        /// no patient is selected, it scrolls to the first one.
        /// </summary>
        protected override void DelayedSelectCurrentItem()
        {
            base.DelayedSelectCurrentItem();
            if (this.IsLoaded && this.tvPatients != null && this.tvPatients.Items.Count > 0)
            {
                this.tvPatients.BringIntoView(GetSelectedItemIndexFromTreeview(this.tvPatients));
            }
        }

        /// <summary>
        /// Returns the top-level index whose GUID matches the selected item. It returns 0 for a
        /// null tree, no selection, or no match, so those cases cannot be told apart from the first
        /// item.
        /// </summary>
        private static int GetSelectedItemIndexFromTreeview(TreeView tvList)
        {
            if (tvList != null)
            {
                ViewableItem vi = tvList.SelectedItem as ViewableItem;
                if (vi != null)
                {
                    for (int i = 0; i < tvList.Items.Count; i++)
                    {
                        ViewableItem comp = tvList.Items[i] as ViewableItem;
                        if (comp != null)
                        {
                            if (comp.ItemGUID == vi.ItemGUID)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Sort preferences live under a settings node named by machine name, ":", and the user's
        /// SID, so each user on each machine keeps their own. The "SortPreferences" node and the
        /// per-key node (for example "PatientsSort") are created when missing. SortParameter is
        /// then written and the user-local settings saved.
        /// </summary>
        private void SaveUserSortPreference(StdViewSortKeys sortPreferenceKey, string sortParameter)
        {
            this.Settings_MachineUserGeneral = this.GetBindableWrapperForSiteSettings("MachineUserPreferences",
                System.Environment.MachineName + ":" + this.Authoriser.User.SID);

            IInformationItem sortPrefs = this.Settings_MachineUserGeneral.InformationItem.GetItem("SortPreferences", "SiteLocalisationSettings", false);
            if (sortPrefs == null)
            {
                sortPrefs = this.InformationManager.AddItem(this.Settings_MachineUserGeneral.InformationItem, "SortPreferences", "SiteLocalisationSettings");
            }
            IInformationItem filter = sortPrefs.GetItem(sortPreferenceKey.ToString(), "SiteLocalisationSettings", false);
            if (filter == null)
            {
                filter = this.InformationManager.AddItem(sortPrefs, sortPreferenceKey.ToString(), "SiteLocalisationSettings");
            }
            filter.SetValue("SortParameter", sortParameter);

            SaveSettings(SettingSource.UserSpecificLocal);
        }

        private void LoadUserSortPreferences()
        {
            LoadUserSortPreference(StdViewSortKeys.GroupsSort);
            LoadUserSortPreference(StdViewSortKeys.PatientsSort);
            LoadUserSortPreference(StdViewSortKeys.DevicesSort);
        }

        /// <summary>
        /// Applies a stored sort only when a non-empty SortParameter exists for the key. A missing
        /// node or value leaves the current sort as it is.
        /// </summary>
        private bool LoadUserSortPreference(StdViewSortKeys sortPreferenceKey)
        {
            bool retVal = false;

            this.Settings_MachineUserGeneral = this.GetBindableWrapperForSiteSettings("MachineUserPreferences",
                System.Environment.MachineName + ":" + this.Authoriser.User.SID);

            IInformationItem sortPrefs = this.Settings_MachineUserGeneral.InformationItem.GetItem("SortPreferences", "SiteLocalisationSettings", false);

            if (sortPrefs != null)
            {
                IInformationItem filter = sortPrefs.GetItem(sortPreferenceKey.ToString(), "SiteLocalisationSettings", false);
                if (filter != null)
                {
                    string sortParameter = filter.GetValueAsString("SortParameter");
                    if (!string.IsNullOrEmpty(sortParameter))
                    {
                        LoadSortFilter(sortParameter, sortPreferenceKey);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Unknown words fall back to name ascending for each list. The groups list understands
        /// only the two name sorts, so a stored "ModifiedAscend" for GroupsSort sorts companies by
        /// name ascending. Exceptions from the sort calls are logged and not rethrown.
        /// </summary>
        private void LoadSortFilter(string sortParameter, StdViewSortKeys sortKey)
        {
            OBLogger.WriteOBLog("stdHomeDocEditor", "LoadSortFilter: " + sortKey.ToString() + " " + sortParameter);
            try
            {
                switch (sortKey)
                {
                    case StdViewSortKeys.GroupsSort:
                        {
                            switch (sortParameter)
                            {
                                case "NameAscend": this.CompaniesSortNameAscending();
                                    break;
                                case "NameDescend": this.CompaniesSortNameDescending();
                                    break;
                                default: this.CompaniesSortNameAscending();
                                    break;
                            }
                        }; break;
                    case StdViewSortKeys.PatientsSort:
                        {
                            switch (sortParameter)
                            {
                                case "NameAscend": this.PatientsSortNameAscending();
                                    break;
                                case "NameDescend": this.PatientsSortNameDescending();
                                    break;
                                case "ModifiedAscend": this.PatientsSortModifiedAscending();
                                    break;
                                case "ModifiedDescend": this.PatientsSortModifiedDescending();
                                    break;
                                case "CreatedAscend": this.PatientsSortCreatedAscending();
                                    break;
                                case "CreatedDescend": this.PatientsSortCreatedDescending();
                                    break;
                                case "GroupAscend": this.PatientsSortGroupAscending();
                                    break;
                                case "GroupDescend": this.PatientsSortGroupDescending();
                                    break;
                                default: this.PatientsSortNameAscending();
                                    break;
                            }
                        }; break;
                    case StdViewSortKeys.DevicesSort:
                        {
                            switch (sortParameter)
                            {
                                case "NameAscend": this.DevicesSortNameAscending();
                                    break;
                                case "NameDescend": this.DevicesSortNameDescending();
                                    break;
                                case "ModifiedAscend": this.DevicesSortModifiedAscending();
                                    break;
                                case "ModifiedDescend": this.DevicesSortModifiedDescending();
                                    break;
                                case "CreatedAscend": this.DevicesSortCreatedAscending();
                                    break;
                                case "CreatedDescend": this.DevicesSortCreatedDescending();
                                    break;
                                default: this.DevicesSortNameAscending();
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("stdHomeDocEditor", "Error:" + e.Message);
            }
        }

        /// <summary>
        /// An unknown GUID gives null, and the cast passes null through. A GUID that belongs to a
        /// non-device item makes the cast throw. When a job is created, its details open and its
        /// GUID is returned. Otherwise Guid.Empty is returned.
        /// </summary>
        public Guid PluginRequestAddJob(Guid deviceGuid, bool userAdded)
        {
            DeviceViewableItem device = (DeviceViewableItem)this.FindViewableItem(deviceGuid);
            IInformationItem job = AddJob(device, userAdded, null, false);
            if (job != null)
            {
                RequestShowItemAdminDetails(job.Guid);
                return job.Guid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Same pattern for patients. The cast throws if the GUID belongs to something other than a
        /// company, and the details open only for a non-empty result.
        /// </summary>
        public Guid PluginRequestAddPatient(Guid companyGuid)
        {
            CompanyViewableItem company = (CompanyViewableItem)this.FindViewableItem(companyGuid);
            Guid newItemId = AddPatient(company);
            if (newItemId != Guid.Empty)
            {
                RequestShowItemAdminDetails(newItemId);
            }

            return newItemId;
        }

        public void PluginRequestAddCompany()
        {
            AddCompany();
        }

        public void PluginRequestAddGroup()
        {
            AddGroup();
        }

        /// <summary>
        /// Same pattern for devices. The job type chosen during creation is ignored, and the
        /// device's details open before its GUID is returned.
        /// </summary>
        public Guid PluginRequestAddDevice(Guid patientGuid)
        {
            PatientViewableItem patient = (PatientViewableItem)this.FindViewableItem(patientGuid);
            string JobType;
            IDevice device = AddDevice(patient, out JobType, true, false);
            if (device != null)
            {
                RequestShowItemAdminDetails(device.Guid);
                return device.Guid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Same behaviour as the calendar task-pane click: the wait dialog is shown while the
        /// calendar request runs.
        /// </summary>
        public void PluginRequestViewCalendar()
        {
            OpenWaitDialog(GetTranslation(8011, "Loading ..."));

            RequestViewCalendar();

            CloseWaitDialog();
        }

        /// <summary>
        /// Runs the quick-create handler directly. That handler ignores its sender and arguments,
        /// so passing nulls is enough.
        /// </summary>
        public void PluginRequestQuickCreate()
        {
            taskPaneQuickCreateDevice_Clicked(null, null);
        }

        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                return false;
            }
        }
    }
}
