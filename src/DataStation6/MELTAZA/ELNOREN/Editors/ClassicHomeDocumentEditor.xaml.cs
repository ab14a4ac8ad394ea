using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO.Packaging;
using System.Windows.Markup;
using OrderingFormEditor;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Interaction logic for ClassicHomeDocumentEditor.xaml
	/// </summary>
	public partial class ClassicHomeDocumentEditor : HomeDocumentEditor
	{
		HashSet<IInformationItem> patientsAccessedSinceLastSave = new HashSet<IInformationItem>();
		HashSet<IInformationItem> devicesModifiedSinceLastSave = new HashSet<IInformationItem>();
		public ClassicHomeDocumentEditor()
		{
			InitializeComponent();
		}

		public override string EditorName
		{
			get
			{
				return "ClassicHomeDocumentEditorPlugin";
			}
		}

		protected override bool UseStandardTaskPaneContext
		{
			get
			{
				return false;
			}
		}

		public override bool SetInactive(IDSPlugin nextActivePlugin)
		{
			bool retVal = base.SetInactive(nextActivePlugin);
			this.dgJobs.Width = 300;

			return retVal;
		}

		public override bool SetActive(IDSPlugin previousActivePlugin)
		{
			bool retVal = base.SetActive(previousActivePlugin);
			// Setting a fixed width and then NaN (auto) makes the grid measure again against the
			// current layout when the tab comes back.
			this.dgJobs.Width = 300;
			this.dgJobs.Width = double.NaN;

			return retVal;
		}

		protected override bool InitialiseAdditional()
		{
			// ensure that the form knows which mode (easy/classic) we are in
			((IPropertiesCollectionBindableWrapper)this.BindableItem_ApplicationState)["HideJobsLevel"].Value = false;
			((IPropertiesCollectionBindableWrapper)this.BindableItem_ApplicationState)["ClassicMode"].Value = true;

			// Quick-create support is set up before the base initialisation runs; the header
			// translation and production mode steps that follow depend on the controls and state
			// the base has set up.
			InitQuickCreateSupport();
			bool retVal = base.InitialiseAdditional();

			TranslateColumnHeaders();
			InitProductionMode();

			if (!UseBoldFonts)
			{
				// we're using a DataTemplateSelector and an "Item.", rather than just using a static "Item."
				// the use of the "Item." means that when C# code executes (update title, etc) the data binding is cleared.
				// so we need to execute some code to restore the binding
				ClassicListItemTemplateSelector classicListItemTemplateSelector = this.FindResource("classicListItemTemplateSelector") as ClassicListItemTemplateSelector;
				if (classicListItemTemplateSelector != null)
				{
					classicListItemTemplateSelector.CompanyTemplate = FindResource("ClassicCompanyItemTemplateNotBold") as DataTemplate;
					classicListItemTemplateSelector.PatientTemplate = FindResource("ClassicPatientItemTemplateNotBold") as DataTemplate;

					foreach (DataGridColumn column in this.dgJobs.Columns)
					{
						DataGridTemplateColumn templateColumn = column as DataGridTemplateColumn;
						// The job ID column is the only one with no header, which is how it is
						// told apart from the date, Prod ID and type columns.
						if (templateColumn != null && templateColumn.Header == null)
						{
							templateColumn.CellTemplate = FindResource("ClassicJobIDCellTemplateNotBold") as DataTemplate;
						}
					}
				}
			}

			return retVal;
		}

		private void InitProductionMode()
		{
			int registeredEdition = 0;

			if (this.BindableItem_ApplicationState != null)
			{
				object o = ((IPropertiesCollectionBindableWrapper)this.BindableItem_ApplicationState)["RegisteredEdition"].Value;
				if (o is int)
				{
					registeredEdition = (int)o;
				}
			}
			// Only edition 22 turns on production mode. Any other value, including a missing or
			// non-integer setting read as 0, hides the production info column and the Prod ID
			// column.
			if (registeredEdition == 22)
			{
				this.IsProductionMode = true;
			}
			else
			{
				this.colProdInfo.Width = new GridLength(0);
				this.colProdID.Visibility = Visibility.Collapsed;
			}
		}

		private void TranslateColumnHeaders()
		{
			this.colCreatedDate.Header = GetTranslation(22002, "Created");
			this.colModifiedDate.Header = GetTranslation(10420, "Modified");
			this.colType.Header = GetTranslation(10434, "Type");

			// Left untranslated on purpose, so a language change keeps the fixed text.
			this.colProdID.Header = "Prod ID";
		}

		protected override void HandleLanguageChange()
		{
			base.HandleLanguageChange();

			// do this after base.HandleLanguageChange() because it refreshes the column headers.
			TranslateColumnHeaders();
		}

		public override IList<IInformationItem> OwnedInformationItemsSuppressingChildren
		{
			get
			{
				IList<IInformationItem> retVal = base.OwnedInformationItemsSuppressingChildren;

				IViewableItem lastSelectedPatientItem = this.lbPatients.SelectedItem as IViewableItem;
				if (lastSelectedPatientItem != null && lastSelectedPatientItem.InformationItem != null)
				{
					// The patient on display is always counted, even if its selection event never
					// added it.
					patientsAccessedSinceLastSave.Add(lastSelectedPatientItem.InformationItem);
				}

				// The result is rebuilt from the accessed-patient set and the renamed-device set,
				// so the base list is never returned; everything viewed or renamed since the last
				// save counts as owned until HandleSaveComplete clears both sets.
				retVal = new List<IInformationItem>(patientsAccessedSinceLastSave);
				foreach (IInformationItem item in devicesModifiedSinceLastSave)
				{
					retVal.Add(item);
				}

				return retVal;
			}
		}

		private void btnPatientDetails_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = this.lbPatients.SelectedItem as IViewableItem;
			if (viewableItem != null)
			{
				RequestShowItemAdminDetails(viewableItem.ItemGUID);
			}
		}

		private void btnPatientNotes_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = this.lbPatients.SelectedItem as IViewableItem;
			if (viewableItem != null)
			{
				ViewNotesForItem(viewableItem);
			}
		}

		public override void HandleSaveComplete()
		{
			// i.e. remove editors for deleted patients.
			base.HandleSaveComplete();

			// Both sets are cleared only after the base save handling has run, so they stay intact
			// for that processing.
			patientsAccessedSinceLastSave.Clear();
			devicesModifiedSinceLastSave.Clear();
		}

		private void MakeCurrentCompanyOrGroupActive()
		{
			if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is CompanyViewableItem)
			{
				MakeCurrentCompanyActive();
			}
			else if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is GroupViewableItem)
			{
				MakeCurrentGroupActive();
			}
			else if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is SmartGroupViewableItem)
			{
				MakeCurrentSmartGroupActive();
			}
			else
			{
				// With nothing selected, or a selection of an unrecognised type, the company,
				// smart group and group are all cleared so no stale context remains.
				MakeCompanyActive(null);
				MakeSmartGroupActive(null);
				MakeGroupActive(null);
			}
		}

		protected override void MakeCurrentCompanyActive()
		{
			if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is CompanyViewableItem)
			{
				CompanyViewableItem companyViewableItem = SelectedGroupOrCompanyViewableItem as CompanyViewableItem;
				if (companyViewableItem != null)
				{
					// Selecting a company clears the other container kinds and every level below,
					// so only one container is ever active at a time.
					MakeCompanyActive(companyViewableItem.Company);
					MakeSmartGroupActive(null);
					MakeGroupActive(null);
					MakePatientActive(null);
					MakeDeviceActive(null);
					MakeJobActive(null);
					
					CurrentlySelectedItem = companyViewableItem.ItemGUID;
				}
			}
		}

		protected override void MakeCurrentGroupActive()
		{
			if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is GroupViewableItem)
			{
				GroupViewableItem groupViewableItem = SelectedGroupOrCompanyViewableItem as GroupViewableItem;
				if (groupViewableItem != null)
				{
					MakeGroupActive(groupViewableItem.Group);
					MakeSmartGroupActive(null);
					MakeCompanyActive(null);
					MakePatientActive(null);
					MakeDeviceActive(null);
					MakeJobActive(null);
					
					CurrentlySelectedItem = groupViewableItem.ItemGUID;
				}
			}
		}

		protected override void MakeCurrentSmartGroupActive()
		{
			if (SelectedGroupOrCompanyViewableItem != null && SelectedGroupOrCompanyViewableItem is SmartGroupViewableItem)
			{
				SmartGroupViewableItem groupViewableItem = SelectedGroupOrCompanyViewableItem as SmartGroupViewableItem;
				if (groupViewableItem != null)
				{
					MakeSmartGroupActive(groupViewableItem.Group);
					MakeGroupActive(null);
					MakeCompanyActive(null);
					MakePatientActive(null);
					MakeDeviceActive(null);
					MakeJobActive(null);

					CurrentlySelectedItem = groupViewableItem.ItemGUID;
				}
			}
		}

		protected override void MakeCurrentPatientActive()
		{
			if (lbPatients.SelectedItem != null && lbPatients.SelectedItem is PatientViewableItem)
			{
				PatientViewableItem patientViewableItem = lbPatients.SelectedItem as PatientViewableItem;
				if (patientViewableItem != null)
				{
					MakePatientActive(patientViewableItem.Patient);
					MakeDeviceActive(null);
					MakeJobActive(null);
					
					SetSelectedItemGuid("SelectedPatientGuid", patientViewableItem.ItemGUID);

					CurrentlySelectedItem = patientViewableItem.ItemGUID;
				}
			}
			else
			{
				// ensure any old selections are cleared by passing in null.
				MakePatientActive(null);

				// An empty GUID is stored so that a later restore of the last selection does not
				// bring back a patient who is no longer selected.
				SetSelectedItemGuid("SelectedPatientGuid", System.Guid.Empty);
			}
		}

		protected override void MakeCurrentDeviceActive()
		{
			// Selection comes from the job grid; the device is always taken from the job's parent.
			// A row with no device parent leaves the current device and job unchanged.
			JobViewableItem jobViewableItem = dgJobs.SelectedItem as JobViewableItem;
			if (jobViewableItem != null)
			{
				DeviceViewableItem deviceViewableItem = jobViewableItem.ParentItem as DeviceViewableItem;
				if (deviceViewableItem != null)
				{
					MakeDeviceActive(deviceViewableItem.Device);
					MakeJobActive(jobViewableItem.Job);
					
					SetSelectedItemGuid("SelectedDeviceGuid", deviceViewableItem.ItemGUID);
					SetSelectedItemGuid("SelectedJobGuid", jobViewableItem.ItemGUID);

					CurrentlySelectedItem = jobViewableItem.ItemGUID;
				}
			}
		}

		protected override void ClearSelections()
		{
			base.ClearSelections();
			
			this.lbGroups.SelectedItem = null;
			this.lbPatients.SelectedItem = null;
			this.dgJobs.SelectedItem = null;

			// the code above doesn't fire for some reason.
			// so forcibly deselect all other items
			MakeCompanyActive(null);
			MakePatientActive(null);
			MakeDeviceActive(null);
			MakeJobActive(null);
		}

		public override bool SelectItem(Guid itemGuid, bool forceReselect = false)
		{
			bool retVal = false;

			if (itemGuid != Guid.Empty)
			{
				// The GUID is mapped to the closest item that has a view here, and that mapped
				// GUID is the one looked up.
				itemGuid = FindClosestViewableItemGuid(itemGuid);

				IViewableItem viewableItem = FindViewableItem(itemGuid);

				if (OBLogger.LogSeverityLevel < OBLogger.SeverityLevel.eVeryIntensive)
				{
					if (viewableItem != null)
					{
						OBLogger.WriteOBLog("SelectItem", viewableItem.ToString());
					}
					else
					{
						OBLogger.WriteOBLog("SelectItem", "null");
					}
				}

				if (viewableItem != null)
				{
					SelectItem(viewableItem, forceReselect);
					// Success counts only when the item really became selected. Active-context
					// updates then run only for companies, groups and patients; jobs and devices
					// get theirs from the job grid's selection handler.
					if (viewableItem.IsSelected == true)
					{
						retVal = true;

						if (viewableItem as JobViewableItem == null && viewableItem as DeviceViewableItem == null)
						{
							if (viewableItem as CompanyViewableItem != null)
							{
								MakeCurrentCompanyActive();
							}
							else if (viewableItem as GroupViewableItem != null)
							{
								MakeCurrentGroupActive();
							}
							else if (viewableItem as PatientViewableItem != null)
							{
								MakeCurrentPatientActive();
							}
						}
					}
				}
			}

			return retVal;
		}

		protected override bool SelectItem(IViewableItem item, bool forceReselect = false)
		{
			List<IViewableItem> itemPath = new List<IViewableItem>();

			// there is a 'gotcha' if we're in classic mode, because there is no navigation control, so we can't select a job if we need to
			// create a new parent structure to hold it.
			// so in this case if we're selecting a PatientViewable, by default we'll select the related CompanyViewable as well to 
			// create the in-memory company/group structure which will later be consolidated into a single group on save.
			{
				IViewableItem itemLoop = item;
				while (itemLoop != null)
				{
					// Each parent is inserted at the front, so the finished path runs root first,
					// down to the item being selected.
					itemPath.Insert(0, itemLoop);

					IViewableItem nextItem = itemLoop.ParentItem;

					// When a group is selected, the patient's entry under that group is put in
					// place of the company-side entry and the walk continues up through the group.
					// The selected path then matches the list the user is looking at.
					if (itemLoop as PatientViewableItem != null)
					{
						GroupViewableItem groupItem = SelectedGroupOrCompanyViewableItem as GroupViewableItem;

						if (groupItem != null)
						{
							IViewableItem localPathItem = itemLoop;
							IViewableItem correspondingPatientInGroup = groupItem.SubItems.FirstOrDefault(x => x.InformationItem == localPathItem.InformationItem);

							if (correspondingPatientInGroup != null)
							{
								itemPath[0] = correspondingPatientInGroup;

								// Diverting to the group here means the company above the patient
								// is never added to the path.
								nextItem = groupItem;
							}
						}
					}

					itemLoop = nextItem;
				}
			}

			// in this case we should always select all the items, because some structure may have been added since we last selected this item
			SelectPath(itemPath, true);

			return true;
		}

		protected override void SelectPath(List<IViewableItem> itemPath, bool forceReselect = false)
		{
			if (itemPath != null && itemPath.Count > 0)
			{
				// the isSelected tree structure migth have already been shortened to ensure that the
				// correct version is shown to the user (i.e. if we are showing groups, then the company
				// has already been discarded in favour of the group).

				if (forceReselect || !itemPath.Last().IsSelected)
				{
					ViewableCompanies.ClearAllSelections();			// this call will clear the CurrentlySelectedItem, so we need to set this after clearing selections.

					// Reset after ClearAllSelections; each item's selection handling during the
					// loop below then sets the current item again.
					CurrentlySelectedItem = Guid.Empty;

					foreach (IViewableItem item in itemPath)
					{
						// next for the isSelected tree structure
						item.IsSelected = true;

						// ensure that, having made the next head of the structure selected, that this item is viewable in the 
						// nav tree.  Since we select the root item first in this loop and work our ways down the tree, this
						// ensures the selected item is in view at the end of this 
						EnsureListItemVisible(item, true);
					}
				}
			}
		}

		private void EnsureListItemVisible(IViewableItem viewableItem, bool selectItem)
		{
			if (viewableItem as PatientViewableItem != null)
			{
				lbPatients.SelectedItem = viewableItem;

				// if the item is not visible, clear the filter.
				if (IsActive && EnsureListItemVisible(lbPatients, viewableItem) == false)
				{
					this.txtPatientSimpleFilter.Clear();
					EnsureListItemVisible(lbPatients, viewableItem);
				}

				if (selectItem)
				{
					MakeCurrentPatientActive();
				}
			}
			else if (viewableItem as CompanyViewableItem != null || viewableItem as GroupViewableItem != null)
			{
				SelectedGroupOrCompanyViewableItem = viewableItem;

				if (IsActive)
				{
					EnsureListItemVisible(lbGroups, viewableItem);
				}

				if (selectItem)
				{
					MakeCurrentCompanyOrGroupActive();
				}
			}
			else if (viewableItem as DeviceViewableItem != null)
			{
				if (selectItem)
				{
					this.dgJobs.SelectedItem = viewableItem;
				}
			}

			else if (viewableItem as JobViewableItem != null)
			{
				if (selectItem)
				{
					this.dgJobs.SelectedItem = viewableItem;
				}
			}
		}

		private bool EnsureListItemVisible(OBListBox listBox, IViewableItem viewableItem)
		{
			bool retVal = false;

			int index = 0;
			foreach (var item in listBox.Items)
			{
				if (((IViewableItem)item).ItemGUID == viewableItem.ItemGUID)
				{
					ListBoxItem listBoxItem = null;
					int maxRetries = listBox.Items.Count;
					int retries = 0;
					// Retries are capped at the number of items in the list, so a container that
					// never materialises cannot hang the UI thread; once the cap is hit the
					// attempt is logged and given up.
					while ((listBoxItem == null) && (retries < maxRetries))
					{
						listBox.BringIntoView(index);

						// tell the dispatcher to find the listBoxItem on a background thread
						// when the binding has been updated, otherwise it fails.
						Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (System.Windows.Threading.DispatcherOperationCallback)delegate
						{
							listBoxItem = (ListBoxItem)listBox.ItemContainerGenerator.ContainerFromIndex(index);
							return null;
						}, null);

						++retries;
					}

					if (retries >= maxRetries)
					{
						OBLogger.WriteOBLog("Aborting EnsureListItemVisible", "Giving up on trying to make item " + index + " visible after " + retries + " attempts");
					}

					// Returns true when the item was found in the list even if its container never
					// appeared; false means only that the GUID is not among the list's current
					// items.
					retVal = true;
					break;
				}
				++index;
			}

			return retVal;
		}

		protected override void AddGroupListBinding()
		{
			base.AddGroupListBinding();

			// bind the currently selected group or company in case the user changes it in the navigation tree
			Binding groupBinding = new Binding("SelectedGroupOrCompanyViewableItem");
			groupBinding.Source = this;

			lbGroups.SetBinding(ListBox.SelectedItemProperty, groupBinding);
		}

		protected override void RemoveGroupListBinding()
		{
			base.RemoveGroupListBinding();
			BindingOperations.ClearBinding(this.lbGroups, ListBox.SelectedItemProperty);
		}

		protected override void UpdateCompanyListViewableItemTasks(IViewableItem viewableCompanies)
		{
			UpdateViewableItemTasksForSubItems(viewableCompanies, false);
		}

		private void lbGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skipped while the company/group lists are being wrapped, so rebuilding them does not
			// fire activation.
			if (!WrappingCompaniesAndGroups && !this.IsClosing)	// second parameter guards against repopulating the patient list when disposing of the collection after closing the plugin
			{
				MakeCurrentCompanyOrGroupActive();

				if (SelectedGroupOrCompanyViewableItem is SmartGroupViewableItem)
				{
					// The GUID is read before the content is repopulated, because repopulating
					// changes the patient list selection.
					Guid selectedGroupGuid = ((SmartGroupViewableItem)SelectedGroupOrCompanyViewableItem).Group.Guid;

					SmartGroupViewableItem smartGroupViewableItem = lbGroups.SelectedItem as SmartGroupViewableItem;
					if (smartGroupViewableItem != null)
					{
						PopulateSmartGroupContent(smartGroupViewableItem.Group);			// will change the selected item in OBListView lbPatients
						smartGroupViewableItem.PopulateSubItemsFromSource();				// force refreshing of the patient list
					}

					// For a smart group the plain group and company GUIDs are blanked and the
					// smart group is kept only as the current item, so restoring the last
					// selection reaches it by that route.
					SetSelectedItemGuid("SelectedGroupGuid", System.Guid.Empty);
					SetSelectedItemGuid("SelectedCompanyGuid", System.Guid.Empty);
					SetSelectedItemGuid("CurrentlySelectedItemGuid", selectedGroupGuid);
				}
				
				UpdateViewableItemTasksForSubItems(SelectedGroupOrCompanyViewableItem, false);

				// in this navigation mode, there are two lists of patients - one on the lefthand side,
				// which is the list of patients in the currently selected company, and one on the righthand side
				// which is the list of patient details.  We don't want any confusion about patient lists, so
				// set the SelectedItem to null in one list box.
				this.lbPatients.SelectedItem = null;
			}
		}

		public IDevice AddDeviceForCurrentPatient(string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams, bool showAdminDetails = true, string documentType = null)
		{
			PatientViewableItem patientViewableItem = this.lbPatients.SelectedItem as PatientViewableItem;

			IDevice retVal = null;
			if (patientViewableItem != null)
			{
				retVal = AddDevice(patientViewableItem.Patient, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, showAdminDetails, documentType);
			}
			else
			{
				retVal = AddDevice(null, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, showAdminDetails, documentType);
			}
			if (retVal != null)
			{
				OpenDefaultDocumentForDevice(retVal.InformationItem);
			}

			return retVal;
		}

		public override IDevice AddDevice(IPatient patient, string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams, bool showAdminDetails = true, string documentType = null)
		{
			IDevice retVal = base.AddDevice(patient, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, showAdminDetails, documentType);
			PatientViewableItem patientViewableItem = this.lbPatients.SelectedItem as PatientViewableItem;
			// Tasks are refreshed for the patient selected in the list, which may be a different
			// patient from the one the device was just added to.
			UpdateViewableItemTasksForSubItems(patientViewableItem, handlePropertyChanged: true);

			return retVal;
		}

		private void lbPatients_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(!WrappingCompaniesAndGroups && !this.IsClosing)	// second parameter guards against repopulating the patient list when disposing of the collection after closing the plugin
			{
				// Flagged before activation so that the newly viewed patient is added to the owned
				// items on the next query.
				this.ReportStatusChanged("OwnedInformationItems", null);

				MakeCurrentPatientActive();

				PatientViewableItem patientViewableItem = this.lbPatients.SelectedItem as PatientViewableItem;
				UpdateViewableItemTasksForSubItems(patientViewableItem, handlePropertyChanged: true);

				if (patientViewableItem != null)
				{
					// Keeps the viewable tree's selection in step with the list box, whose own
					// selection changed first.
					patientViewableItem.IsSelected = true;

					InformationManager.Log("R", patientViewableItem.InformationItem, "View Patient Details (from classic home tab)");
				}
			}
		}

		private void dgJobs_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			MakeCurrentDeviceActive();
		}

		private void classicHomeScreen_Loaded(object sender, RoutedEventArgs e)
		{
		}

		protected override void SelectLastSelectedItem()
		{
			base.SelectLastSelectedItem();

			if (!(bool)GetSetting("RememberLastSelection", false))
			{
				this.lbPatients.SelectedItem = null;
			}
		}

		public void MainWindowLoaded()
		{
			// don't try and select navigation items if we're not going to see it
			if (this.IsVisible)
			{
				SelectLastSelectedItem();
			}
		}

		private void btnNewPatient_Click(object sender, RoutedEventArgs e)
		{
			AddPatient();
		}

		protected override void AddPatient()
		{
			// if SelectedGroupOrCompanyViewableItem is a SmartGroup, the system will throw a
			// silent exception, so rather than showing a working button or ignoring the exception, we show a message instructing the user how to
			// add the patient.
			CompanyViewableItem groupViewableItem = SelectedGroupOrCompanyViewableItem as CompanyViewableItem;
			if (SelectedGroupOrCompanyViewableItem == null)
			{
				// sometimes in the Classic Home Tab we end up with null here.  This could be because our internal processes rush on ahead and clear and 
				// reselect the currently selected patient, in which case we should just pick SelectedGroupOrCompanyViewableItem, somewhat randomly, from the lists in
				// the UI
				SelectedGroupOrCompanyViewableItem = lbGroups.SelectedItem as IViewableItem;
				groupViewableItem = lbGroups.SelectedItem as CompanyViewableItem;
			}

			if (groupViewableItem != null)
			{
				AddPatient(groupViewableItem);

				if (this.txtLastName.Focusable)
				{
					this.txtLastName.Focus();
				}
			}
			else
			{
				MessageBox.Show("A company must be selected before a new patient can be created", "New Patient", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		protected override void AddDevice()
		{
			// The cursor is restored at the end with no try/finally, so an exception from
			// AddDevice leaves the wait cursor showing.
			Cursor currentCursor = Cursor;
			Cursor = Cursors.Wait;

			PatientViewableItem patientViewableItem = this.lbPatients.SelectedItem as PatientViewableItem;
			// add a device if none is selected
			// OR
			// add a device to the currently selected patient if their details pass
			if (patientViewableItem == null || EnsureMinPatientDataEntered(true) )
			{
				string newDeviceTypeDisplayName = null;
				IDevice device = AddDevice(patientViewableItem, out newDeviceTypeDisplayName, false, false);
				if (device != null)
				{
					OpenDefaultDocumentForDevice(device.InformationItem);
				}
			}

			Cursor = currentCursor;
		}
		public override IDevice AddDevice(string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams)
		{
			IDevice retVal = null;

			PatientViewableItem patientViewableItem = this.lbPatients.SelectedItem as PatientViewableItem;
			if (patientViewableItem != null)
			{
				retVal = AddDevice(patientViewableItem.Patient, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, false);
			}
			else
			{
				retVal = AddDevice(null, deviceType, shortDeviceTypeDisplayName, deviceTypeParams, false);
			}
		
			if (retVal != null)
			{
				OpenDefaultDocumentForDevice(retVal.InformationItem);
			}

			return retVal;
		}

		private bool EnsureMinPatientDataEntered(bool showWarningMessages = true)
		{
			bool retVal = false;

			PatientViewableItem selectedPatient = this.lbPatients.SelectedItem as PatientViewableItem;
			// Only the last name is checked; an empty or null value fails.
			if (selectedPatient != null && !string.IsNullOrEmpty(selectedPatient.Patient.LastName))
			{
				retVal = true;
			}

			if (!retVal && showWarningMessages)
			{
				MessageBox.Show(GetTranslation(50003, "Please enter a valid last name"), GetTranslation(3000, "Validation Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
			}

			return retVal;
		}

		private void btnNewGroup_Click(object sender, RoutedEventArgs e)
		{
			AddGroup();
		}

		private void btnNewJob_Click(object sender, RoutedEventArgs e)
		{
			AddDevice();
		}

		protected override void mnuContextPatientAddDevice_Click(object sender, RoutedEventArgs e)
		{
			base.mnuContextPatientAddDevice_Click(sender, e);
		}

		#region ContextMenu
		protected override void AddStandardContextMenuEntriesForJobItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			base.AddStandardContextMenuEntriesForJobItem(viewableItem, menuItems);

			if (viewableItem != null)
			{
				JobViewableItem jobViewableItem = viewableItem as JobViewableItem;
				if (jobViewableItem != null)
				{
					if (IsProductionMode)
					{
						// mark as closed
						MenuItem markAsClosed = FindMenuItem(menuItems, "menuMarkAsClosed");
						if (markAsClosed != null)
						{
							if (jobViewableItem.OrderClosed)
							{
								markAsClosed.IsChecked = true;
							}
						}
					}
				}
			}
		}

		private MenuItem FindMenuItem(ItemCollection menuItems, string itemName)
		{
			MenuItem retVal = null;

			if (menuItems != null)
			{
				foreach (var item in menuItems)
				{
					MenuItem menuItem = item as MenuItem;
					// Names are matched ordinally, ignoring case; the first match wins.
					if (menuItem != null && string.Compare(menuItem.Name, itemName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						retVal = menuItem;
						break;
					}
				}
			}
			return retVal;
		}

		protected override void AddStandardContextMenuEntriesForDeviceItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			base.AddStandardContextMenuEntriesForDeviceItem(viewableItem, menuItems);

			if (viewableItem != null)
			{
				IInformationItem parentItem = null;
				IInformationItem grandParentItem = null;
				if (viewableItem.ParentItem != null)
				{
					parentItem = viewableItem.ParentItem.InformationItem;		// Patient
					if (viewableItem.ParentItem.ParentItem != null)
					{
						grandParentItem = viewableItem.ParentItem.ParentItem.InformationItem;		// Company
					}
				}

				MenuItem item = new MenuItem()
				{
					Header = GetTranslation(108, "Open"),
					Tag = viewableItem,
					FontWeight = FontWeights.Bold,
				};
				item.Click += mnuContextOpenDefault_Click;
				menuItems.Add(item);

				item = new MenuItem()
				{
					Header = GetTranslation(10104, "View / Edit Details"),
					Tag = viewableItem,
				};
				if (!CheckCanShowAdminDetailsForItem(viewableItem.InformationItem) )
				{
					item.IsEnabled = false;
				}
				item.Click += mnuContextViewDetails_Click;
				menuItems.Add(item);

				menuItems.Add(new Separator());
				item = new MenuItem()
				{
					Name = "AppPlaceholder",
					Visibility = System.Windows.Visibility.Collapsed,
				};
				// Stays collapsed; it marks the position where extra entries can be added.
				menuItems.Add(item);		// placeholder for where the app can add extra entries

				item = new MenuItem()
				{
					Header = GetTranslation(10201, "View Notes"),
					Tag = viewableItem,
				};
				item.Click += mnuContextViewNotes_Click;
				menuItems.Add(item);

				if (UserIsAuthorisedTo("CreateNote-All") || UserIsAuthorisedTo("DefaultDS6"))
				{
					item = new MenuItem()
					{
						Header = GetTranslation(10202, "Create Note"),
						Tag = viewableItem,
					};
					item.Click += mnuContextCreateNote_Click;
					menuItems.Add(item);
				}

				if (HideJobsLevel && IsProductionMode)
				{
					// deviceViewableItems are LINKED to jobViewableItems in this mode.
					item = new MenuItem()
					{
						Header = GetTranslation(10421, "Mark as Closed"),
						Tag = viewableItem
					};
					item.Click += mnuContextMarkAsClosed_Click;

					// This cast throws if the item is not a device; the block runs only when
					// HideJobsLevel and production mode are both on.
					DeviceViewableItem deviceViewable = (DeviceViewableItem)viewableItem;
					if (deviceViewable.OrderClosed)
					{
						item.IsChecked = true;
					}

					// Mark as Closed is built for every device but offered only once an order has
					// been sent.
					if (deviceViewable.HasSentOrder)
					{
						menuItems.Add(item);
					}
				}

				if (!HideJobsLevel)
				{
					if (UserIsAuthorisedTo("CreateJob-AllPatients") ||
						UserIsAuthorisedToWhenAssociated("CreateJob-AllPatients-OwnCompany", grandParentItem) ||
						UserIsAuthorisedToWhenAssociated("CreateJob-OwnPatient", parentItem) ||
						UserIsAuthorisedTo("DefaultDS6"))
					{
						menuItems.Add(new Separator());
						item = new MenuItem()
						{
							Header = GetTranslation(10406, "Add Job"),
							Tag = viewableItem
						};
						item.Click += mnuContextDeviceAddJob_Click;
						menuItems.Add(item);
					}
				}

				if (UserIsAuthorisedTo("DeleteDevice-AllPatients") ||
						UserIsAuthorisedToWhenAssociated("DeleteDevice-AllPatients-OwnCompany", grandParentItem) ||
						UserIsAuthorisedToWhenAssociated("DeleteDevice-OwnPatient", parentItem) ||
						UserIsAuthorisedTo("DefaultDS6"))
				{
					menuItems.Add(new Separator());
					item = new MenuItem()
					{
						Header = GetTranslation(10402, "Delete Job"),
						Tag = viewableItem,
					};
					item.Click += mnuContextDeleteItem_Click;
					menuItems.Add(item);
				}

				// Export is offered only when the device has exactly one sub-item.
				if (HideJobsLevel &&
					viewableItem.SubItems != null && viewableItem.SubItems.Count == 1)
				{
					menuItems.Add(new Separator());
					item = new MenuItem()
					{
						Header = GetTranslation(10409, "Export"),
						Tag = viewableItem,
					};
					item.Click += mnuContextExportItem_Click;
					menuItems.Add(item);
				}
			}
		}

		private void mnuContextOpenDefault_Click(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = sender as MenuItem;

			// Tag holds the viewable item set when the menu was built; an item with an empty GUID
			// is ignored.
			IViewableItem pvi = menuItem.Tag as IViewableItem;
			if (pvi != null && pvi.ItemGUID != System.Guid.Empty)
			{
				OpenDefaultDocumentForDevice(pvi.InformationItem);
				RefreshLists();
			}
		}
		#endregion


		protected override IInformationItem AddJob(bool addedExplicitlyByUser)
		{
			DeviceViewableItem deviceViewableItem;
			JobViewableItem jobViewableItem = this.dgJobs.SelectedItem as JobViewableItem;
			if (jobViewableItem != null)
			{
				// The device is taken from the selected job's parent, or else the selected row
				// itself is treated as a device. Null goes through when the row is neither.
				deviceViewableItem = jobViewableItem.ParentItem as DeviceViewableItem;		// in classic mode, device items are linked to job items.
			}
			else
			{
				deviceViewableItem = this.dgJobs.SelectedItem as DeviceViewableItem;
			}

			return AddJob(deviceViewableItem, addedExplicitlyByUser, openJobEditorWhenFinished:false);
		}

		private void OpenDefaultDocumentExecute(object sender, ExecutedRoutedEventArgs e)
		{
			IViewableItem viewableItem = e.Parameter as IViewableItem;
			if (viewableItem != null)
			{
				OpenDefaultDocumentForDevice(viewableItem.InformationItem);
				RefreshLists();
			}
		}

		private void OpenDefaultDocumentCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		#region DragAndDrop
		private void lbPatients_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Point currentMousePosn = e.GetPosition(null);		// null == screen
			// Measured from the point stored on left-button-down; a drag starts only once either
			// axis exceeds the system minimum drag distance, so ordinary clicks still select
			// patients.
			Vector mouseMoveDistance = mouseMoveStartPoint - currentMousePosn;

			// user is moving mouse with the left button is pressed, i.e. starting a drag operation.
			if (System.Windows.Input.MouseButtonState.Pressed == e.LeftButton)
			{
				// but not if they are dragging a column header divider to resize it!
				if (!(e.OriginalSource is System.Windows.Controls.Primitives.Thumb))
				{
					// make sure we've moved a significant way away from the original mouse down position.
					if (Math.Abs(mouseMoveDistance.X) > SystemParameters.MinimumHorizontalDragDistance ||
						Math.Abs(mouseMoveDistance.Y) > SystemParameters.MinimumVerticalDragDistance)
					{
						StartDragWindow(sender, e);
					}
				}
			}
		}

		private void lbGroups_DragEnter(object sender, DragEventArgs e)
		{
			// Only a dragged patient is accepted, and not when the drop source is the groups list
			// itself.
			if (!e.Data.GetDataPresent("PatientViewableItem") ||
				sender == e.Source)
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void lbGroups_Drop(object sender, DragEventArgs e)
		{
			// Either condition lets the drop go ahead, but nothing happens without a
			// PatientViewableItem in the data.
			if (e.Data.GetDataPresent("PatientViewableItem") ||
					sender != e.Source)
			{
				PatientViewableItem patientViewableItem = e.Data.GetData("PatientViewableItem") as PatientViewableItem;
				if (patientViewableItem != null)
				{
					// Find the data behind the ListViewItem
					ListBoxItem listBoxItem = ItemFromContainer<ListBoxItem>(sender, e);

					GroupViewableItem groupViewableItem = GroupItemFromContainer(sender, listBoxItem);
					if (groupViewableItem != null)
					{
						// A group target always takes the patient; a company target needs the move
						// permission, or the default role together with the command-line switch.
						AddPatientToGroup(groupViewableItem, patientViewableItem);
					}
					else if(Authoriser.IsAuthorisedTo("MovePatientToAnotherCompany") || 
							(Authoriser.IsAuthorisedTo("DefaultDS6") && RalleRexUtils.CommandLineContains("-allowMovePatients", Environment.GetCommandLineArgs())))
					{
						// another possibility is that the user wants to move a patient to a company, so...
						CompanyViewableItem companyViewableItem = CompanyItemFromContainer(sender, listBoxItem);
						if (companyViewableItem != null)
						{
							MovePatientToCompany(companyViewableItem, patientViewableItem);
						}
					}
				}
			}
		}

		private void lbGroups_DragOver(object sender, DragEventArgs e)
		{
			ListBoxItem listBoxItem = ItemFromContainer<ListBoxItem>(sender, e);

			if (listBoxItem != null)
			{
				if (GroupItemFromContainer(sender, listBoxItem) != null)
				{
					listBoxItem.AllowDrop = true;		// can drop items onto groups in the Location ListBox as this will create a Group relationship
				}
				else
				{
					// it could be a Company item
					CompanyViewableItem companyViewableItem = CompanyItemFromContainer(sender, listBoxItem);
					if( companyViewableItem != null )
					{
						if(Authoriser.IsAuthorisedTo("MovePatientToAnotherCompany") ||
							(Authoriser.IsAuthorisedTo("DefaultDS6") && RalleRexUtils.CommandLineContains("-allowMovePatients", Environment.GetCommandLineArgs())))
						{
							// check the item being dragged is a patient, and make sure it's not just back to the same company.
							PatientViewableItem patientViewableItem = e.Data.GetData("PatientViewableItem") as PatientViewableItem;
							if (patientViewableItem != null)
							{
								// A drop back onto the patient's own company is refused.
								if (!patientViewableItem.ParentItem.Equals(companyViewableItem))
								{
									listBoxItem.AllowDrop = true;		// can drop items onto a company in the Location ListBox as this will change the patient's company.
								}
								else
								{
									// going backwards and forwards between two groups?
									listBoxItem.AllowDrop = false;
								}
							}
							else
							{
								// dragging a company onto a company, ignore it as we only want to be able to drag patients onto companies.
								listBoxItem.AllowDrop = false;
							}
						}
						else
						{
							listBoxItem.AllowDrop = false;
						}
					}
					else
					{
						// not a group or company item, don't allow the item to be dropped - this disable dragging of patients between companies, which may be added
						// at a future date.
						listBoxItem.AllowDrop = false;
					}
				}
			}
		}

		private void lbPatients_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			mouseMoveStartPoint = e.GetPosition(null);
		}

		private void StartDragWindow(object dragSource, System.Windows.Input.MouseEventArgs e)
		{
			OBListBox s = dragSource as OBListBox;
			if (s != null)
			{
				MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.IsDragging = true;

				// set up the handler to change the DropWindow cursor
				QueryContinueDragEventHandler d = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
				// The handler keeps the custom drag window following the cursor and is removed
				// once DoDragDrop returns, because the drag runs synchronously.
				s.QueryContinueDrag += d;

				// set up the drop window to give a visual indication of what is being dragged
				if (s.SelectedItem != null)
				{
					// The container is used as the picture for the drag window; the patient itself
					// travels under the "PatientViewableItem" format.
					ListBoxItem i = s.ItemContainerGenerator.ContainerFromItem(s.SelectedItem) as ListBoxItem;

					MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.CreateDragDropWindow(i);		// shows the window
					MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.UpdateWindowLocation();

					DataObject dataObject = new DataObject("PatientViewableItem", s.SelectedItem);

					MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.ddWin.Show();
					DragDrop.DoDragDrop(s, dataObject, DragDropEffects.Copy);

					MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.DestroyDragDropWindow();			// hides the window
				}

				// dragging finished, remove our DropWindow cursor-updating handler
				s.QueryContinueDrag -= d;

				MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.IsDragging = false;
			}
		}

		/// <summary>
		/// Mouse has moved outside the list box and is now dragging - notify the WPF system so 
		/// it can change the drag cursor accordingly, and also update our custom window cursor
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// WPF drag auto change the mouse cursor appropriately for the current application state,
			// but only in conventional apps.  Our custom cursor window will be unaffected, so
			// we need to update it ourselves.

			// update the mouse cursors
			MELTAZA.ELNOREN.OBDragDopLib.OBDragDropWindow.UpdateWindowLocation();
		}

		void homeScreen_DragEnter(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.FileDrop) &&
				!e.Data.GetDataPresent("FileGroupDescriptor"))
			{
				e.Effects = DragDropEffects.None;
			}
			else
			{
				e.Effects = DragDropEffects.Copy;
			}
		}

		void homeScreen_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Note that you can have more than one file.
				string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
				if(files != null && files.Length > 0)
				{
					IList<Guid> patients = null;
					// Every dropped file is imported, but only the patient list returned by the
					// last file is used for the refresh.
					foreach(string file in files)
					{
						patients = ImportSingleFile(file);
					}

					RefreshAfterImport(patients);
				}
			}
			else if (e.Data.GetDataPresent("FileGroupDescriptor"))
			{
				Stream s = (Stream)e.Data.GetData("FileGroupDescriptor");
				//Using the Windows Shell, recover the file name from the "FileGroupDescriptor"

				string filePath = FileNameFromFileGroupDescriptor(s);

				// Anything at the target path is removed before the stream is written, and the
				// temporary file is deleted after the import. If storing fails, the file is left
				// in place.
				if (DeleteFile(filePath) && StoreFileData(filePath, e) == true)
				{
					IList<Guid> patients = ImportSingleFile(filePath);

					RefreshAfterImport(patients);

					DeleteFile(filePath);
				}
			}
		}

		#endregion

		private static T GetAppSetting<T>(ApplicationSettings applicationSettings, string setting, object defaultValue)
		{
			// The default must be of type T or unboxable to it, or this cast throws.
			T retVal = (T)defaultValue;
	
			// The user setting wins; the machine setting is read only when the user value is null
			// or empty.
			string strValue = applicationSettings.GetUserSetting(setting);
			if (String.IsNullOrEmpty(strValue))
			{
				strValue = applicationSettings.GetMachineSetting(setting);
			}

			if (!String.IsNullOrEmpty(strValue))
			{
				// Parsed with the invariant culture, so stored values do not depend on the user's
				// locale.
				retVal = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(strValue);
			}

			return retVal;
		}

		protected override void UpdateMenuState()
		{
			base.UpdateMenuState();

			// work out whether we can synchronise.
			MenuItem synchroItem = GetMergeMenuItem("FileSynchronize");
			if (synchroItem != null)
			{
				ApplicationSettings registrySettings = new ApplicationSettings("DSFrameworkManager.config");
				if (!Authoriser.IsAuthorisedTo("Synchronize-Databases"))
				{
					synchroItem.Visibility = System.Windows.Visibility.Collapsed;			// hide if not licensed
				}
			}
		}

		private void mnuFileSynchronize_Click(object sender, RoutedEventArgs e)
		{
			Synchronize();
		}

		private void mnuFileImportExportExport_Click(object sender, RoutedEventArgs e)
		{
			if(this.IsActive)
			{
				IInformationItem itemToExport;

				if (HideJobsLevel)
				{
					itemToExport = GetSelectedDeviceItem();
				}
				else
				{
					itemToExport = GetSelectedJobItem();
				}

				ExportItem(itemToExport);
			}
		}

		private void mnuFileImportExportImport_Click(object sender, RoutedEventArgs e)
		{
			if (this.IsActive)
			{
				IList<Guid> guids = Import();
				if (guids != null && guids.Count > 0)
				{
					RefreshLists();
					// Only the first imported GUID is selected.
					RequestSelectItemInNavigation(guids[0]);
				}
			}
		}

		private void RenameItemCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if(e.Parameter is DeviceViewableItem)
			{
				e.CanExecute = true;
			}
			else
			{
				e.CanExecute = false;
			}
		}

		private void RenameItemExecute(object sender, ExecutedRoutedEventArgs e)
		{
			DeviceViewableItem deviceItem = e.Parameter as DeviceViewableItem;
			if(deviceItem != null)
			{
				Forms.Controls.WPF.SimpleInputWindow newNameWindow = new Forms.Controls.WPF.SimpleInputWindow();

				newNameWindow.Title					= GetTranslation(10423, "Rename Job");
				newNameWindow.Description	= GetTranslation(50000, "Please enter a valid ID");
				newNameWindow.Entry					= deviceItem.ItemID;
				newNameWindow.Owner					= Window.GetWindow(this);

				if (newNameWindow.ShowDialog() == true)
				{
					// Only a real change marks the device as modified and reports owned items, so
					// cancelling or keeping the same ID adds nothing to the next save.
					if (deviceItem.Device.ID != newNameWindow.Entry)
					{
						deviceItem.Device.ID = newNameWindow.Entry;
						this.devicesModifiedSinceLastSave.Add(deviceItem.InformationItem);
						this.ReportStatusChanged("OwnedInformationItems", null);
					}
				}
			}
		}

		private void btnShowCompanyList_Checked(object sender, RoutedEventArgs e)
		{
			grdColGroups.Width = new GridLength(1, GridUnitType.Star);
		}

		private void btnShowCompanyList_Unchecked(object sender, RoutedEventArgs e)
		{
			grdColGroups.Width = new GridLength(0);
		}

		private void btnPatientClose_Click(object sender, RoutedEventArgs e)
		{
			this.lbPatients.SelectedItem = null;
		}

		public override void RemoveUnattachedDevices()
		{
			// Nothing happens, not even the base call, when there is no dummy company for
			// unattached devices.
			if(UnattachedDevicesDummyCompany != null)
			{
				base.RemoveUnattachedDevices();
				this.lbGroups.SelectedItem = null;
				this.lbPatients.SelectedItem = null;
			}
		}
	}
}
