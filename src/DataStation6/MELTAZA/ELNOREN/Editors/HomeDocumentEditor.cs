/*
 * Drives the home screen. It reads the site's companies, its groups and the smart groups that
 * plugins supply from the information manager into model lists (Companies, Groups, SmartGroups),
 * then wraps them into a tree of viewable items under ViewableCompanies, which the selection
 * properties and menus work on. Start-up runs through InitialiseAdditional in a fixed order.
 * SetActive then starts two one-shot timers: one reselects the current item after a short pause,
 * and one starts a single background pass that fully loads every company and group and rebuilds
 * the smart groups on the UI thread. Most changes (adding companies, patients, devices and jobs
 * numbered from site counters, deleting, importing, external change notices) end in
 * WrapCompaniesAndGroupsInViewableItems, which reuses wrappers by GUID and restores the selection
 * afterwards. Context menus and the Edit menu are rebuilt on every opening from the item's type
 * and the user's permissions, and plugins then add their own entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using ZalnoLio;

using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using static MELTAZA.ELNOREN.Applications.SynoRa;
using static MELTAZA.ELNOREN.Tools.OBLogger;
using MELTAZA.ELNOREN.Reminder;
using MELTAZA.ELNOREN.ObSyncMng;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Home screen editor built on DocumentEditor. It keeps the model lists and the viewable tree
	/// in step, and many members are virtual hooks whose bodies here are empty or return a default,
	/// such as SelectItem returning false.
	/// </summary>
	public class HomeDocumentEditor : DocumentEditor
	{
		/// <summary>
		/// The running wait dialog thread, or null when none is shown. OpenWaitDialog and
		/// CloseWaitDialog are the only writers, and together they keep at most one dialog alive.
		/// </summary>
		protected WaitDialogThread WaitThread = null;
		/// <summary>
		/// The single reminder dialog. It is created by ShowReminderDialog, reused for later
		/// reminders, and reset to null by reminderDlg_Closed, so that the next reminder builds a
		/// fresh dialog.
		/// </summary>
		ReminderDlg reminderDlg;
		protected Point mouseMoveStartPoint = new Point();
		/// <summary>
		/// Root whose SubItems the background worker walks. It is captured from ViewableCompanies
		/// when loading starts, so the worker keeps using that root even if the property is
		/// reassigned later.
		/// </summary>
		IViewableItem backgroundLoadingViewableItems = null;
		/// <summary>
		/// Position of the background worker in the SubItems list. It also appears in every log
		/// line and in the exception message for the item that failed.
		/// </summary>
		int backgroundLoadingCurrentItemIndex = 0;
		/// <summary>
		/// Number of top-level entries counted when loading begins. It bounds the worker loop and
		/// is the "of N" figure in the log lines.
		/// </summary>
		int backgroundLoadingTotalItems = 0;
		bool backgroundLoadingCancelPending = false;
		/// <summary>
		/// Set once CompleteLoadingInBackground starts and never cleared. SetActive and the timer
		/// tick both check it, so the background pass runs at most once for the life of the editor.
		/// </summary>
		bool backgrounLoadingBegun = false;
		/// <summary>
		/// Set by the worker's completion handler only after a pass that was not cancelled. It is
		/// read by both selection callbacks and cleared by AddSmartGroupsToViewableItems before it
		/// appends anything.
		/// </summary>
		bool smartGroupsReadyToBeAppended = false;

		/// <summary>
		/// One-shot timer for reselecting the current item. Its interval and Tick handler are set
		/// in InitialiseAdditional, and the handler stops it, so each Start gives exactly one tick.
		/// </summary>
		protected System.Windows.Threading.DispatcherTimer delayedSelectTimer = new System.Windows.Threading.DispatcherTimer();
		/// <summary>
		/// One-shot timer that starts background loading. It is configured in InitialiseAdditional
		/// and started only from SetActive, and only while loading has not begun and neither
		/// command-line switch is set.
		/// </summary>
		protected System.Windows.Threading.DispatcherTimer delayedBackgroundLoadTimer = new System.Windows.Threading.DispatcherTimer();

		private void AddHomeCompany()
		{
			// A home company is created only when the site has no companies at all. It is filled
			// from licence details and saved without opening the details editor.
			if (this.CompaniesRootItem.SubItems.Count == 0)
			{
				// Passing false makes AddNewCompany select the company and save it at once without
				// opening the details editor. The licence values below are then written in, and
				// the company is saved a second time.
				Company newCompany = AddNewCompany(false);
				if (newCompany != null)
				{
					// The name and ID are filled first, then the address and email, then the home
					// flags, and the save comes last, so one save stores all of them together.
					CompanyDetailsFromLicenceInfo(newCompany);
					AddressDetailsFromLicenceInfo(newCompany);
					SetAsHomeCompany(newCompany.InformationItem);
					RequestSaveInformationItem(newCompany.InformationItem, true, true);
				}
			}
		}

		private void AddressDetailsFromLicenceInfo(Company company)
		{
			if (company.CompanyAddress == null)
			{
				// The new address item gets a fresh GUID and is attached under the company. The
				// check that follows depends on company.CompanyAddress returning this item once it
				// is attached.
				IInformationItem newAddressInformationItem = base.InformationManager.CreateNewItem(Guid.NewGuid(), "CompanyAddress", "Address");
				Address.CreateFromInformationItem(newAddressInformationItem);
				base.InformationManager.AddItem(company.InformationItem, newAddressInformationItem);
			}

			// The current region's two-letter ISO code is used when the licence gives no country.
			string defCountryId = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

			// When company.CompanyAddress is still null after the add above, every address field
			// is skipped and only the email is written.
			if (company.CompanyAddress != null)
			{
				IInformationItem companyAddressItem = company.CompanyAddress.InformationItem;
				companyAddressItem.SetValue("ContactName", GetLicenceInfo(LicenceInfoType.Contact, ""));
				companyAddressItem.SetValue("City", GetLicenceInfo(LicenceInfoType.City, ""));
				// Line 1 is always left blank, and the licence address goes into line 2.
				companyAddressItem.SetValue("AddressLine1", string.Empty);
				companyAddressItem.SetValue("AddressLine2", GetLicenceInfo(LicenceInfoType.Address, ""));
				companyAddressItem.SetValue("StateCounty", GetLicenceInfo(LicenceInfoType.State, ""));
				companyAddressItem.SetValue("PostcodeZIP", GetLicenceInfo(LicenceInfoType.Postcode, ""));
				// The country falls back to the region code found above. For example, with no
				// licence country and a current region of Germany, CountryID becomes "DE".
				companyAddressItem.SetValue("CountryID", GetLicenceInfo(LicenceInfoType.Country, defCountryId));

				// The phone labels come from the translation table, with "Phone" and "Fax" as the
				// defaults. The licence telephone goes into slot 1 and the licence fax into slot
				// 2.
				companyAddressItem.SetValue("Phone1Description", Translations[23021, "Phone"].Text);
				companyAddressItem.SetValue("Phone1", GetLicenceInfo(LicenceInfoType.Telephone, ""));
				companyAddressItem.SetValue("Phone2Description", Translations[23022, "Fax"].Text);
				companyAddressItem.SetValue("Phone2", GetLicenceInfo(LicenceInfoType.Fax, ""));

			}

			if (company.InformationItem != null)
			{
				company.InformationItem.SetValue("Email", GetLicenceInfo(LicenceInfoType.EMail, ""));
			}
		}

		private void CompanyDetailsFromLicenceInfo(Company company)
		{
			// Each field keeps its default when the licence value is empty. The name becomes "My
			// Company", and the ID keeps the counter-based value set by AddNewCompany, such as
			// "C0000".
			company.Name = GetLicenceInfo(LicenceInfoType.ProductionName, "My Company");
			company.ID = GetLicenceInfo(LicenceInfoType.ServiceNum, company.ID);
			string countryId = GetLicenceInfo(LicenceInfoType.Country, "");
		}

		/// <summary>
		/// Returns defValue when the licence value is empty or when reading it throws, so callers
		/// never receive null unless they pass null.
		/// </summary>
		private string GetLicenceInfo(MELTAZA.ELNOREN.Applications.SynoRa.LicenceInfoType infoType, string defValue)
		{
			string ret = defValue;

			try
			{
				var licenceinfo = MELTAZA.ELNOREN.Applications.SynoRa.GetLicenceInfo(infoType);
				if (!string.IsNullOrEmpty(licenceinfo))
				{
					ret = licenceinfo;
				}
			}
			catch (System.Exception e)
			{
				// The failure goes only to the console, not to OBLogger, and the default is
				// returned as if the licence value were empty.
				Console.WriteLine(e.Message);
			}

			return ret;
		}

		private void SetAsHomeCompany(IInformationItem informationItem)
		{
			// Setting the property first means that a later SetHomeCompanyFlags call with the same
			// saved GUID finds the two equal and changes nothing.
			HomeCompanyItem = informationItem;

			// Stored per machine, so the home company is shared by all users on this machine. The
			// state item is not persisted, so IsHomeCompany and IsAddedThisSession last only for
			// this session.
			SetSetting("HomeCompanyGUID", HomeCompanyItem.Guid, SettingSource.Machine);
			HomeCompanyItem.SetValue("IsDefaultCompany", true);

			// The application-state child is looked up first and added only when absent, so
			// repeated calls reuse one state item per company.
			IInformationItem homeCompanyAppStateItem = HomeCompanyItem.GetItem("State", "ApplicationState", false);
			if (homeCompanyAppStateItem == null)
			{
				homeCompanyAppStateItem = this.InformationManager.AddItem(HomeCompanyItem, "State", "ApplicationState");
				homeCompanyAppStateItem.Persist = false;
			}

			homeCompanyAppStateItem.SetValue("IsHomeCompany", true);
			homeCompanyAppStateItem.SetValue("IsAddedThisSession", true);
		}
		/// <summary>
		/// Does nothing in this class. Subclasses supply the behaviour.
		/// </summary>
		protected virtual void MakeCurrentSmartGroupActive()
		{

		}

		/// <summary>
		/// The site's "Companies" container, set by InitialiseCompaniesRootItem. New companies are
		/// added under it, and its InformationItemAdded event feeds
		/// companiesRootItem_InformationItemAdded.
		/// </summary>
		protected IInformationItem CompaniesRootItem { get; set; }
		protected IInformationItem GroupsRootItem { get; set; }
		/// <summary>
		/// Model objects for the companies. PopulateCompaniesFromInformationManager replaces the
		/// whole list, AddNewCompany and the root's added handler append to it, and dummy entries
		/// in it are skipped when wrapping.
		/// </summary>
		protected IList<ICompany> Companies { get; set; }
		protected IList<IGroup> Groups { get; set; }
		/// <summary>
		/// Smart groups gathered from plugins by PopulateSmartGroups, each built from one or more
		/// plugin checkers. The list is replaced on every populate, including the repopulate run by
		/// the background worker.
		/// </summary>
		protected IList<ISmartGroup> SmartGroups { get; set; }
		/// <summary>
		/// The dummy company and patient that hold devices with no real patient.
		/// AddDeviceToUnattachedDeviceList creates them on demand, and RemoveUnattachedDevices sets
		/// both back to null.
		/// </summary>
		protected ICompany UnattachedDevicesDummyCompany { get; set; }
		protected IPatient UnattachedDevicesDummyPatient { get; set; }
		/// <summary>
		/// The company item whose GUID is stored in the "HomeCompanyGUID" setting, or null when
		/// none is set or the GUID is unknown. It is used to select the home company and to protect
		/// it from deletion.
		/// </summary>
		protected IInformationItem HomeCompanyItem { get; set; }
		 
		public ApplicationInformationPluginManager ApplicationInformationPluginManager { get; set; }
		/// <summary>
		/// GUID of the current selection. The delayed reselect, RefreshLists and the dynamic Edit
		/// menu read it, and PrepareForClose stores it as "MostRecentSelection".
		/// </summary>
		protected Guid CurrentlySelectedItem { get; set; }

		public override string HorizontalScrollContainerRequirement
		{
			get { return "Disabled"; }
		}

		public override string VerticalScrollContainerRequirement
		{
			get { return "Disabled"; }
		}

		/// <summary>
		/// Filled by InitQuickCreateSupport from the plugins' answers. It stays true unless a
		/// successful broadcast reports otherwise.
		/// </summary>
		protected virtual bool QuickCreateSupportedByInstalledApplications { get; set; }

		/// <summary>
		/// Registered as a dependency property, so bindings see it each time
		/// WrapCompaniesAndGroupsInViewableItems assigns the rebuilt root.
		/// </summary>
		static readonly DependencyProperty ViewableCompaniesProperty =
			DependencyProperty.Register("ViewableCompanies", typeof(IViewableItem),
			typeof(HomeDocumentEditor), new PropertyMetadata(null));

		internal IViewableItem ViewableCompanies
		{
			get { return (IViewableItem)GetValue(ViewableCompaniesProperty); }
			set { SetValue(ViewableCompaniesProperty, value); }
		}

		/// <summary>
		/// ShowFilterNote and FilterNote are both set by DefineDateFilter. The note text is filled
		/// in only when the job date filter is switched on.
		/// </summary>
		public static readonly DependencyProperty ShowFilterNoteProperty =
			DependencyProperty.Register("ShowFilterNote", typeof(bool), typeof(HomeDocumentEditor));

		public bool ShowFilterNote
		{
			get { return (bool)GetValue(ShowFilterNoteProperty); }
			set { SetValue(ShowFilterNoteProperty, value); }
		}

		public static readonly DependencyProperty FilterNoteProperty =
			DependencyProperty.Register("FilterNote", typeof(string), typeof(HomeDocumentEditor));

		public string FilterNote
		{
			get { return (string)GetValue(FilterNoteProperty); }
			set { SetValue(FilterNoteProperty, value); }
		}

		public static readonly DependencyProperty SelectedGroupOrCompanyViewableItemProperty =
            DependencyProperty.Register("SelectedGroupOrCompanyViewableItem", typeof(IViewableItem),
            typeof(HomeDocumentEditor), new PropertyMetadata(new PropertyChangedCallback(SelectedGroupOrCompanyViewableItem_Changed)));

		/// <summary>
		/// WPF calls this only when the value actually changes. It moves IsSelected from the old
		/// wrapper to the new one, so only the current choice is marked selected, and setting null
		/// just clears the old flag.
		/// </summary>
		private static void SelectedGroupOrCompanyViewableItem_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var newItem = e.NewValue as IViewableItem;
			var oldItem = e.OldValue as IViewableItem;

			if (oldItem != null)
			{
				oldItem.IsSelected = false;
			}

			if (newItem != null)
			{
				newItem.IsSelected = true;
			}

            // The callback is static, so the owning editor is recovered from d. Any other owner
            // type skips the smart group step.
            var sender = d as HomeDocumentEditor;
            if (sender != null)
            {
                // Appending smart groups is deferred to a selection change so that it runs on the
                // UI thread after background loading has filled SmartGroups.
                bool listReadyToAppendSmartGroups = sender.smartGroupsReadyToBeAppended;
                if (listReadyToAppendSmartGroups)
                {
                    ((HomeDocumentEditor)sender).AddSmartGroupsToViewableItems();
                }
            }
		}

		public IViewableItem SelectedGroupOrCompanyViewableItem
		{
			get { return (IViewableItem)GetValue(SelectedGroupOrCompanyViewableItemProperty); }
			set { SetValue(SelectedGroupOrCompanyViewableItemProperty, value); }
		}

		public static readonly DependencyProperty SelectedPatientViewableItemProperty =
			DependencyProperty.Register("SelectedPatientViewableItem", typeof(IViewableItem),
			typeof(HomeDocumentEditor), new PropertyMetadata(new PropertyChangedCallback(SelectedPatientViewableItem_Changed)));

		public IViewableItem SelectedPatientViewableItem
		{
			get { return (IViewableItem)GetValue(SelectedPatientViewableItemProperty); }
			set { SetValue(SelectedPatientViewableItemProperty, value); }
		}

		/// <summary>
		/// Works like the group callback. Whichever of the two selections changes first after
		/// loading completes performs the pending smart group append.
		/// </summary>
		private static void SelectedPatientViewableItem_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var newItem = e.NewValue as IViewableItem;
			var oldItem = e.OldValue as IViewableItem;

			if (oldItem != null)
			{
				oldItem.IsSelected = false;
			}

			if (newItem != null)
			{
				newItem.IsSelected = true;
			}

            var sender = d as HomeDocumentEditor;
            if (sender != null)
            {
                bool listReadyToAppendSmartGroups = sender.smartGroupsReadyToBeAppended;
                if (listReadyToAppendSmartGroups)
                {
                    ((HomeDocumentEditor)sender).AddSmartGroupsToViewableItems();
                }
            }
		}

		/// <summary>
		/// Gates the "Mark as Closed" job entry and lets the DefaultDS6 permission create
		/// companies.
		/// </summary>
		public static readonly DependencyProperty IsProductionModeProperty =
            DependencyProperty.Register("IsProductionMode", typeof(bool),
            typeof(HomeDocumentEditor));

		public bool IsProductionMode
		{
			get { return (bool)GetValue(IsProductionModeProperty); }
			set { SetValue(IsProductionModeProperty, value); }
		}

        public override bool CheckCanClose(string closeScope)
        {
            bool canClose = false;
            // The home screen closes only when the whole application closes.
            if (closeScope == "MainApp")
            {
                canClose = true;
            }
            return canClose;
        }

        override public string DisplayName
        {
            get { return Translations[10000, "Home"].ToString(); }
        }

        protected override string TextDBPath
        {
            get
            {
                return "DS6.dat";
            }
        }

        protected override bool UseStandardNoteSectionForTaskPaneContext
        {
            get { return false; }
        }

        /// <summary>
        /// The editor's own task pane context, headed by TaskPaneHeader.
        /// </summary>
        protected IOBTaskPaneContext StandardContext
        {
            get { return TaskPaneContext; }
        }

        protected virtual string TaskPaneHeader
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Builds the task pane contexts once the lists are loaded; the base heads the standard
        /// context.
        /// </summary>
        protected virtual bool InitialiseTaskPaneContexts()
        {
            if (StandardContext != null)
            {
                StandardContext.RootItem.DisplayText = TaskPaneHeader;
            }
            return true;
        }

        /// <summary>
        /// A task pane context of the given key, empty (its earlier items are dropped).
        /// </summary>
        protected IOBTaskPaneContext CreateTaskPaneContext(string contextKey)
        {
            // An existing context with this key is reused, otherwise one is added. Clearing the
            // items means that repeated calls with the same key always return the same context,
            // emptied.
            IOBTaskPaneContext context = TaskPaneManager.GetContext(contextKey) ?? TaskPaneManager.AddContext(contextKey);
            context.RootItem.Items.Clear();
            return context;
        }

        /// <summary>
        /// Asks the host to import the file; the guids of the imported items, or null.
        /// </summary>
        protected IList<Guid> RequestImport(string fileName)
        {
            IDSPluginAction action = CreatePluginAction("RequestImportFile");
            action.SetActionDataValue("Filename", fileName);
            // The response value is cast with as, so a missing value or a value of another type
            // gives null. Import and RefreshAfterImport both accept null.
            return RaiseRequest(action).GetResponseDataValue("ImportedItemGUIDs", null) as IList<Guid>;
        }

        /// <summary>
        /// A new order object from the host.
        /// </summary>
        protected IOrder RequestOrderInstance()
        {
            return RaiseRequest(CreatePluginAction("RequestOrderInstance")).GetResponseDataValue("OrderInstance", null) as IOrder;
        }

        /// <summary>
        /// Asks the host to export the component list of the job.
        /// </summary>
        protected void ExportComponentList(IInformationItem jobItem)
        {
            IDSPluginAction action = CreatePluginAction("RequestExportComponentList");
            // The job is sent as a one-element list under the "Items" key, and the response is not
            // read.
            action.SetActionDataValue("Items", new List<IInformationItem> { jobItem });
            RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to show the calendar.
        /// </summary>
        protected void RequestViewCalendar()
        {
            RaiseRequest(CreatePluginAction("RequestViewCalendar"));
        }

        /// <summary>
        /// The lists show their entries in bold unless the user's "UseBoldFonts" setting is off.
        /// </summary>
        protected bool UseBoldFonts
        {
            // Convert.ToBoolean accepts a stored bool as well as the strings "True" and "False".
            // The default is true when the setting is absent.
            get { return Convert.ToBoolean(GetSetting("UseBoldFonts", true)); }
        }

        /// <summary>
        /// True once the editor is being closed.
        /// </summary>
        protected bool IsClosing { get; private set; }

        /// <summary>
        /// Brings the merged menu items up to date with the editor's state (on activation).
        /// </summary>
        protected virtual void UpdateMenuState()
        {
        }

        /// <summary>
        /// The merged menu item of the given name, from the menus the editor gives for merging;
        /// null when there is none.
        /// </summary>
        /// <summary>
        /// Shows the details editor of the viewable item given as parameter.
        /// </summary>
        public static readonly RoutedUICommand ShowItemAdminDetailsCommand = new RoutedUICommand("View / Edit Details", "ShowItemAdminDetailsCommand", typeof(HomeDocumentEditor));

        /// <summary>
        /// Shows the notes of the viewable item given as parameter.
        /// </summary>
        public static readonly RoutedUICommand OpenViewableItemNotesCommand = new RoutedUICommand("Notes", "OpenViewableItemNotesCommand", typeof(HomeDocumentEditor));

        /// <summary>
        /// The editor's menu, merged into the main window's menu.
        /// </summary>
        public Menu Menu { get; set; }

        /// <summary>
        /// The editor's own Menu is searched first, then each merge menu in turn, and the first
        /// item whose Name matches is returned.
        /// </summary>
        protected MenuItem GetMergeMenuItem(string name)
        {
            MenuItem inMenu = Menu == null ? null : FindMenuItem(Menu.Items, name);
            if (inMenu != null)
            {
                return inMenu;
            }
            foreach (ContextMenu menu in GetMenusForMerging())
            {
                MenuItem found = FindMenuItem(menu.Items, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// A depth-first search that checks each item before its children. OfType skips Separators
        /// and other non-MenuItem entries, so only MenuItems are compared or descended into.
        /// </summary>
        private static MenuItem FindMenuItem(ItemCollection items, string name)
        {
            foreach (MenuItem item in items.OfType<MenuItem>())
            {
                MenuItem found = item.Name == name ? item : FindMenuItem(item.Items, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills a task list item from the item it is about: its owner ID and guid.
        /// </summary>
        protected virtual bool SetTaskInformation(IObTasklistItem taskListItem, IInformationItem associatedItem)
        {
            // When either argument is null the task item is left untouched. The method returns
            // true in every case.
            if (taskListItem != null && associatedItem != null)
            {
                taskListItem.OwnerId = associatedItem.ID;
                taskListItem.OwnerGuid = associatedItem.Guid;
            }
            return true;
        }

		/// <summary>
		/// The home screen runs no data check of its own, so every call reports NotValidated
		/// whatever is passed.
		/// </summary>
		public override ValidityStatus CheckDataValid(IList<IInformationItem> itemsToValidate, IUserMessages userMessages, bool quickCheck)
		{
			return ValidityStatus.NotValidated;
		}

		public override bool SetActive(IDSPlugin previousActivePlugin)
		{
			// The base activation runs before the menus are updated, so UpdateMenuState sees the
			// editor already active.
			bool result = base.SetActive(previousActivePlugin);
			UpdateMenuState();

            // Restarting the timer coalesces rapid activations into one selection 500 ms after the
            // last one.
            delayedSelectTimer.Stop();
            delayedSelectTimer.Start();

			// Background loading runs only once per editor, and not at all when either
			// command-line switch is given. The 10 s delay lets the UI settle first.
			if (!this.backgrounLoadingBegun && !this.SuppressBackgroundLoading && !this.LoadOnDemandOnly)
			{
                delayedBackgroundLoadTimer.Stop();
                delayedBackgroundLoadTimer.Start();
			}

			return result;
		}

        private void delayedBackgroundLoadTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once. The flag is checked again because loading
            // may already have started by the time the tick arrives.
            delayedBackgroundLoadTimer.Stop();

            if (!this.backgrounLoadingBegun)
            {
			    CompleteLoadingInBackground();
            }
        }

		protected virtual void DelayedSelectCurrentItem()
		{
			// Nothing happens before the control is loaded or when no item has been selected yet.
			// SelectItem(Guid) returns false in this class, so the reselect takes effect only in
			// subclasses.
			if (this.IsLoaded && this.CurrentlySelectedItem != Guid.Empty)
			{
				this.SelectItem(this.CurrentlySelectedItem);
			}
		}

		public override bool PrepareForClose(string closeScope)
		{
			// IsClosing is set before anything else, so code that checks it during the shutdown
			// steps below already sees true.
			IsClosing = true;
			if (closeScope == "MainApp")
			{
				// The selection is remembered only when the whole application closes, not for
				// other close scopes.
				SetSetting("MostRecentSelection", this.CurrentlySelectedItem, SettingSource.User);
                this.SaveSettings(SettingSource.User);
			}

			// The reminder is stopped and its dialog closed before the base close runs. The wait
			// dialog is closed only after the base close returns.
			ReminderManager.StopReminder();

			if (reminderDlg != null)
			{
				reminderDlg.CloseWindow();
			}

			bool result = base.PrepareForClose(closeScope);

			this.CloseWaitDialog();

			return result;
		}

		protected override bool InitialiseInformationItemTypes()
		{
			bool result = base.InitialiseInformationItemTypes();

			// Three item types are registered after the base types. "Counters" is the type that
			// GetNextSiteCounter stores its numbers under.
			InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("DA32F40B-E0E9-4701-8A27-E25D037A687C"), "ContentDefinition");
			InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("F9CCFAA7-5708-47DC-AE74-3105F828853F"), "Counters");
			InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("4840F8F6-D9BB-4BE5-BDD2-2D02A0BB9F0C"), "Status"); 

			return result;
		}

		protected override bool InitialiseAdditional()
		{
			bool result = base.InitialiseAdditional();

			// Command-line switches are matched anywhere in the command line, ignoring case.
			if (Environment.CommandLine.Contains("-suppressBackgroundLoading", StringComparison.InvariantCultureIgnoreCase))
			{
				this.SuppressBackgroundLoading = true;
			}

			if (Environment.CommandLine.Contains("-loadOnDemandOnly", StringComparison.InvariantCultureIgnoreCase))
			{
				this.LoadOnDemandOnly = true;
			}

            delayedSelectTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // The Tick handlers are attached here once. InitialiseAdditional must therefore run
            // before SetActive starts either timer, or the ticks would have no handler.
            delayedSelectTimer.Tick += new EventHandler(delayedSelectTimer_Tick);

            delayedBackgroundLoadTimer.Interval = new TimeSpan(0, 0, 0, 10 , 0);
            delayedBackgroundLoadTimer.Tick += new EventHandler(delayedBackgroundLoadTimer_Tick);

			// The order matters: the root items must exist before they are populated, home flags
			// need the companies, and group membership needs both the wrapped companies and the
			// groups.
			InitialiseCompaniesRootItem();
			InitialiseGroupsRootItem();
			PopulateCompaniesFromInformationManager();
			SetHomeCompanyFlags();
			PopulateGroupsFromInformationManager();
			PopulateSmartGroups();
			WrapCompaniesAndGroupsInViewableItems();
			PopulateGroupsBelongedTo();

			// The external-change handler is attached after the lists exist, so queued refreshes
			// always have lists to rebuild.
			InitialiseExternalChangeWatcher();

			// ApplicationInformationPluginManager must already be assigned at this point, since
			// the event subscription dereferences it.
			ApplicationInformationPluginManager.RequestSelectedViewableItemsRefresh += new EventHandler<ViewableItemsRefreshEventArgs>(ApplicationInformationPluginManager_RequestSelectedViewableItemsRefresh);

			// AddHomeCompany runs after the lists are wrapped and does nothing when the site
			// already has at least one company.
			AddHomeCompany();

			// The reminder settings are read once here. Later changes go through EnableReminder
			// directly.
			InitialiseReminder();

			InitialiseDynamicEditMenuHandling();

			InitialiseTaskPaneContexts();

			return result;
		}

		protected virtual void InitQuickCreateSupport()
		{
			QuickCreateSupportedByInstalledApplications = true;

			// The action is broadcast to every application information plugin, and the answers
			// come back as "Response0" and so on, up to "ResponseCount". For example, with three
			// answers of false, true and false, the loop stops at the second and the result is
			// true.
			IDSPluginAction action = CreatePluginAction("CheckQuickCreateSupport");
			DSPluginActionEventArgs actionArgs = new DSPluginActionEventArgs(action);
			OnRequestBroadcastToAppInfoPlugins(actionArgs);

			// Quick create starts as true and stays true if the broadcast fails. Only a successful
			// broadcast can turn it off.
			if (action.Response.Result == ActionResult.Success)
			{
				int count = (int)action.Response.GetResponseDataValue("ResponseCount", 0);
				bool supported = false;
				for (int i = 0; i < count; i++)
				{
					IDSPluginActionResponse resp = action.Response.GetResponseDataValue("Response" + i) as IDSPluginActionResponse;
					var respondingPlugin = action.Response.GetResponseDataValue("RespondingPlugin" + i);

					if (resp != null)
					{
						// Each response overwrites supported, so the result is the value from the
						// first responder that says true, or else the last responder's value.
						supported = (bool)resp.GetResponseDataValue("SupportsQuickCreate", false);
						OBLogger.WriteOBLog("QuickCreateSupport", "Plugin " + i + " (" + respondingPlugin + ") returns " + supported.ToString(), LogSeverityLevels.Debug);

						// This version check runs before the supported test, so a true answer from
						// a matching older version is turned into false and the search goes on to
						// the next responder.
						IDSPlugin plugin = respondingPlugin as IDSPlugin;
						// This plugin reports quick create as unsupported in versions 1.0.x and
						// 1.2.x, whatever its response says.
						if(plugin != null && plugin.Name == "JalrorenApplicationInformationPlugin" && plugin.Version != null)
						{
							if(plugin.Version.StartsWith("1.2.") || plugin.Version.StartsWith("1.0."))
								supported = false;
						}

						if (supported)
						{
							OBLogger.WriteOBLog("QuickCreateSupport", "Further search for QuickCreate support not required", LogSeverityLevels.Debug);
							break;
						}
					}
				}
				QuickCreateSupportedByInstalledApplications = supported;
			}
			else
			{
				OBLogger.WriteOBLog("QuickCreateSupport", "'CheckQuickCreateSupport' action failed for AppInfoPlugins - error: " + action.Response.Result + " - " + action.Response.ResponseDetail, LogSeverityLevels.Error);
			}

			OBLogger.WriteOBLog("QuickCreateSupport", "Initialised to: " + QuickCreateSupportedByInstalledApplications + " (based on support returned by AppInfoPlugins)", LogSeverityLevels.Debug);
		}

		/// <summary>
		/// The two switches combine as follows. Suppress alone loads everything eagerly with no
		/// background pass. Load-on-demand, alone or with suppress, loads lazily with no background
		/// pass. Neither loads lazily and then runs the background pass.
		/// </summary>
		protected bool SuppressBackgroundLoading { get; set; }
		protected bool LoadOnDemandOnly { get; set; }

		protected virtual void CompleteLoadingInBackground()
		{
			// The flag is set before the worker starts, so a second activation or tick cannot
			// start another pass.
			this.backgrounLoadingBegun = true;

			this.backgroundLoadingViewableItems = this.ViewableCompanies;
			this.backgroundLoadingCurrentItemIndex = 0;
			this.backgroundLoadingCancelPending = false;
			this.backgroundLoadingTotalItems = this.backgroundLoadingViewableItems.SubItems.Count;

			// Only DoWork and RunWorkerCompleted are attached. Because the worker is started from
			// the UI thread, through the timer tick, RunWorkerCompleted is raised back on that
			// thread.
			BackgroundWorker bwLoader = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };

			bwLoader.DoWork += bwLoader_DoWork;
			bwLoader.RunWorkerCompleted += bw_RunWorkerCompleted;

			bwLoader.RunWorkerAsync();
		}

		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// e.Cancelled reflects the e.Cancel set in DoWork, which happens only when loading an
			// item threw.
			OBLogger.WriteOBLog("BackgroundLoader", "Loading items in background finished.  Cancelled: " + e.Cancelled, LogSeverityLevels.Debug);
			if (!e.Cancelled)
			{
				// This flag is only read by the selection-changed callbacks. Smart groups are
				// appended on the next selection change after loading completes, not immediately.
				this.smartGroupsReadyToBeAppended = true;
			}
		}

		/// <summary>
		/// Runs on a worker thread and fully loads each top-level company or group in index order.
		/// Any exception stops the loop, sets Cancel, and skips smart group population.
		/// </summary>
		private void bwLoader_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs off the UI thread. Each company or group is loaded in full with
			// UpdatingMode.All, and the smart group steps are then marshalled back to the UI
			// thread.
			this.backgroundLoadingCurrentItemIndex = 0;
			// The total is fixed when loading begins. Items added to ViewableCompanies afterwards
			// are not loaded here.
			while (this.backgroundLoadingCurrentItemIndex < this.backgroundLoadingTotalItems)
			{
				// At Debug logging every item is logged. At Informational logging one line covers
				// each block of ten, with the upper bound capped at the total: items 20..25 of 25
				// are logged as "20-25 of 25".
				if (OBLogger.LogSeverityLevel < LogSeverityLevels.Debug)
				{
					OBLogger.WriteOBLog("BackgroundLoader", "Loading item " + this.backgroundLoadingCurrentItemIndex + " of " + this.backgroundLoadingTotalItems, LogSeverityLevels.Debug);
				}
				else if (OBLogger.LogSeverityLevel < LogSeverityLevels.Informational)
				{
					if (this.backgroundLoadingCurrentItemIndex % 10 == 0)
					{
						int endItem = this.backgroundLoadingCurrentItemIndex + 10;
						if (endItem > this.backgroundLoadingTotalItems)
						{
							endItem = this.backgroundLoadingTotalItems;
						}

						OBLogger.WriteOBLog("BackgroundLoader", "Loading items " + this.backgroundLoadingCurrentItemIndex +
							"-" + endItem + " of " + this.backgroundLoadingTotalItems, LogSeverityLevels.Informational);
					}
				}

				try
				{
					IViewableItem viewableItem = this.backgroundLoadingViewableItems.SubItems[this.backgroundLoadingCurrentItemIndex];

					// Only company and group entries are loaded. Smart group entries and any other
					// entry types are skipped, but they still advance the index.
					if (viewableItem is CompanyViewableItem)
					{
						((CompanyViewableItem)viewableItem).Company.FromInformationItem(viewableItem.InformationItem, UpdatingMode.All);
					}
					else if (viewableItem is GroupViewableItem)
					{
						((GroupViewableItem)viewableItem).Group.FromInformationItem(viewableItem.InformationItem, UpdatingMode.All);
					}
				}
				catch (Exception ex)
				{
					// Setting e.Cancel makes the completion handler see Cancelled as true, so
					// smartGroupsReadyToBeAppended stays false and the smart groups are never
					// appended from this pass.
					e.Cancel = true;
					this.backgroundLoadingCancelPending = true;
					OBLogger.WriteOBLog("BackgroundLoader", "Exception occurred on item " + this.backgroundLoadingCurrentItemIndex + ": " + ex, LogSeverityLevels.Severe);
					return;
				}

				this.backgroundLoadingCurrentItemIndex++;
			}

			if (!e.Cancel)
			{
				OBLogger.WriteOBLog("BackgroundLoader", "Populating smart groups", LogSeverityLevels.Debug);
				// Invoke blocks the worker until the UI thread has run the call. SmartGroups is
				// therefore rebuilt, now that companies are fully loaded, before the worker
				// completes and the ready flag is set.
				this.Dispatcher.Invoke(new Action(PopulateSmartGroups));
				OBLogger.WriteOBLog("BackgroundLoader", "Populating smart groups - completed.", LogSeverityLevels.Debug);

				OBLogger.WriteOBLog("BackgroundLoader", "Preloading smart group data", LogSeverityLevels.Debug);
				// The content preload also runs synchronously on the UI thread, so each smart
				// group's Patients list is filled before loading is reported as finished.
				this.Dispatcher.Invoke(new Action(PreloadSmartGroupContent));
				OBLogger.WriteOBLog("BackgroundLoader", "Preloading smart group data - completed.", LogSeverityLevels.Debug);
			}

		}

		protected virtual void PreloadSmartGroupContent()
		{
			// Fills the Patients list of every smart group in SmartGroups.
			PopulateSmartGroupsContent();
		}

        private void delayedSelectTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires once per Start. SetActive restarts it on the next
            // activation.
            delayedSelectTimer.Stop();

            DelayedSelectCurrentItem();
        }

		private void InitialiseDynamicEditMenuHandling()
		{
			// The Edit menu is fetched from the host through a plugin action. When the host gives
			// none, the handler is never attached and the dynamic Edit entries are never rebuilt.
			MenuItem mainEditMenu = GetMainEditMenu();
            if (mainEditMenu != null)
            {
                mainEditMenu.SubmenuOpened += new RoutedEventHandler(mainEditMenu_SubmenuOpened);
            }
		}

		private void InitialiseExternalChangeWatcher()
		{
			this.InformationManager.InformationItemChangedExternally += new EventHandler<InformationItemChangedEventArgs>(InformationManager_InformationItemChangedExternally);
		}

		private void InitialiseReminder()
		{
			IDSPluginAction pluginAction = new DSPluginAction();
			// The two settings are passed as action data, so startup goes through the same
			// EnableReminder path that an external action would use.
			pluginAction.ActionData.Add("EnableReminder", (bool)GetSetting("EnableReminder", false));
			pluginAction.ActionData.Add("EnableReminderOwnTasks", (bool)GetSetting("EnableReminderOwnTasks", false));

			EnableReminder(pluginAction);
		}

		protected virtual void InitialiseCompaniesRootItem()
		{
			IInformationItem siteRootItem = GetActiveSiteItem();
			if (siteRootItem != null)
			{
				// An existing Companies child of the site is reused. If there is none, one is
				// created, saved and logged at Error level. With no active site the root stays
				// null and the company list stays empty.
				this.CompaniesRootItem = siteRootItem.GetItem("Companies", "Companies", false);

				if (this.CompaniesRootItem == null)
				{
					this.CompaniesRootItem = this.InformationManager.AddItem(siteRootItem, "Companies", "Companies");
					RequestSaveInformationItem(this.CompaniesRootItem, false);
					OBLogger.WriteOBLog("Created Companies Item", "No Companies root item was detected for site '" + siteRootItem.ID + "' (" + siteRootItem.Guid + ").  Created Companies item (" + this.CompaniesRootItem.Guid + ").", LogSeverityLevels.Error);
				}

				// The added-item handler is attached whether the root was found or created. The
				// groups root below has no such handler.
				this.CompaniesRootItem.InformationItemAdded += new EventHandler<InformationItemAddedEventArgs>(companiesRootItem_InformationItemAdded);
			}
		}

		protected virtual void InitialiseGroupsRootItem()
		{
			IInformationItem siteRootItem = GetActiveSiteItem();
			if (siteRootItem != null)
			{
				// Same lookup-or-create as the companies root. Groups added later are picked up
				// only through an explicit repopulate.
				this.GroupsRootItem = siteRootItem.GetItem("Groups", "Groups", false);

				if (this.GroupsRootItem == null)
				{
					this.GroupsRootItem = this.InformationManager.AddItem(siteRootItem, "Groups", "Groups");
					RequestSaveInformationItem(this.GroupsRootItem, false);
					OBLogger.WriteOBLog("Created Groups Item", "No Groups root item was detected for site '" + siteRootItem.ID + "' (" + siteRootItem.Guid + ").  Created Groups item (" + this.GroupsRootItem.Guid + ").", LogSeverityLevels.Error);
				}
			}
		}

		private void CreateDummyContextMenuForItem(IViewableItem viewableItem)
		{
			if (viewableItem != null)
			{
				if (viewableItem.ContextMenu != null)
				{
					viewableItem.ContextMenu.Opened -= ContextMenu_Opened;
				}

				// A fresh empty menu replaces the old one, and the old handler is detached.
				// Entries are built only when the menu opens, so they reflect the current
				// permissions and state.
				viewableItem.ContextMenu = new ContextMenu();
				viewableItem.ContextMenu.Tag = viewableItem;
				viewableItem.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
			}
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// The Tag set when the menu was created links the menu back to its viewable item.
			IViewableItem viewableItem = ((ContextMenu)sender).Tag as IViewableItem;

			UpdateStandardContextMenuEntriesForItemOnDemand(viewableItem);
			UpdateApplicationContextMenuEntriesForItemOnDemand(viewableItem);
		}

		private void mainEditMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// The current selection is resolved through the information manager, and every
			// viewable entry showing that item is collected.
			IInformationItem selectedItem = this.InformationManager.GetItem(CurrentlySelectedItem);
			IList<IViewableItem> matches = new List<IViewableItem>();

			GetViewableItemsForInformationItem(selectedItem, this.ViewableCompanies, matches);

			if (matches.Count > 0)
			{
				// The same item can appear under both a company and a group, so the first match in
				// tree order drives the Edit menu.
				UpdateStandardDynamicEditMenuEntriesForItemOnDemand(matches[0]);
			}
		}
		 
		private void UpdateApplicationContextMenuEntriesForItemOnDemand(IViewableItem viewableItem)
		{
			if (viewableItem != null)
			{
				IInformationItem informationItem = viewableItem.InformationItem;
				if (informationItem != null)
				{
					// Passing null for the item collection has plugins add their entries to the
					// item's own context menu.
					this.ApplicationInformationPluginManager.UpdateContextMenu(informationItem, viewableItem, null);
				}
			}
		}

		private void UpdateApplicationDynamicEditMenuEntriesForItemOnDemand(IViewableItem viewableItem, MenuItem dynamicEditMenu = null)
		{
			if (viewableItem != null)
			{
				IInformationItem informationItem = viewableItem.InformationItem;
				if (informationItem != null)
				{
					this.ApplicationInformationPluginManager.UpdateContextMenu(informationItem, viewableItem, dynamicEditMenu.Items);
				}
			}
		}

		protected bool IsDummyItem(IInformationItem item)
		{
			if (item != null)
			{
				// Items without the "IsDummyItem" value count as real.
				if (item.GetValueAsBool("IsDummyItem", false) == true) return true;
                    
			}

			return false;
		}

		private void UpdateStandardContextMenuEntriesForItemOnDemand(IViewableItem viewableItem)
		{
			if (viewableItem != null)
			{
				bool isDummyItem = false;

				if ((viewableItem.InformationItem != null) && (viewableItem.InformationItem.GetValueAsBool("IsDummyItem", false) == true))
				{
					isDummyItem = true;
				}

				// The menu is cleared on every open, because it is rebuilt each time. Dummy items
				// get an empty menu.
				viewableItem.ContextMenu.Items.Clear();

				if (!isDummyItem)
				{
					// The header and the type-specific entries come first. The plugin entries are
					// added afterwards, in ContextMenu_Opened, after the placeholder that each
					// type's builder inserts.
					AddStandardContextMenuHeaderItem(viewableItem);

					// The type checks run in this order and the first match wins, so only one
					// type's entry set is added.
					if (viewableItem is JobViewableItem)
					{
						AddStandardContextMenuEntriesForJobItem(viewableItem, viewableItem.ContextMenu.Items);
					}
					else if (viewableItem is DeviceViewableItem)
					{
						AddStandardContextMenuEntriesForDeviceItem(viewableItem, viewableItem.ContextMenu.Items);
					}
					else if (viewableItem is PatientViewableItem)
					{
						AddStandardContextMenuEntriesForPatientItem(viewableItem, viewableItem.ContextMenu.Items);
					}
					else if (viewableItem is CompanyViewableItem)
					{
						AddStandardContextMenuEntriesForCompanyItem(viewableItem, viewableItem.ContextMenu.Items);
					}
					else if (viewableItem is GroupViewableItem)
					{
						AddStandardContextMenuEntriesForGroupItem(viewableItem, viewableItem.ContextMenu.Items);
					}
				}
			}
		}

		private void UpdateStandardDynamicEditMenuEntriesForItemOnDemand(IViewableItem viewableItem)
		{
			MenuItem dynamicEditMenu = GetDynamicEditMenu();
			if (dynamicEditMenu != null)
			{
				// The old entries are cleared even when the editor is inactive or no item is
				// given, so stale entries never remain visible.
				dynamicEditMenu.Items.Clear();

				if ((this.IsActive) && (viewableItem != null))
				{
					bool isDummyItem = false;

					if ((viewableItem.InformationItem != null) && (viewableItem.InformationItem.GetValueAsBool("IsDummyItem", false) == true))
					{
						isDummyItem = true;
					}

					if (!isDummyItem)
					{
						AddStandardDynamicEditMenuHeaderItem(viewableItem, dynamicEditMenu);

						if (viewableItem is JobViewableItem)
						{
							AddStandardContextMenuEntriesForJobItem(viewableItem, dynamicEditMenu.Items);
						}
						else if (viewableItem is DeviceViewableItem)
						{
							AddStandardContextMenuEntriesForDeviceItem(viewableItem, dynamicEditMenu.Items);
						}
						else if (viewableItem is PatientViewableItem)
						{
							AddStandardContextMenuEntriesForPatientItem(viewableItem, dynamicEditMenu.Items);
						}
						else if (viewableItem is CompanyViewableItem)
						{
							AddStandardContextMenuEntriesForCompanyItem(viewableItem, dynamicEditMenu.Items);
						}
						else if (viewableItem is GroupViewableItem)
						{
							AddStandardContextMenuEntriesForGroupItem(viewableItem, dynamicEditMenu.Items);
						}
					}

					// Plugin entries are asked for even for dummy items, because this call sits
					// outside the dummy check above.
					UpdateApplicationDynamicEditMenuEntriesForItemOnDemand(viewableItem, dynamicEditMenu);
				}

				// The dynamic Edit menu is hidden whenever nothing was added, including when the
				// editor is inactive.
				if (dynamicEditMenu.Items.Count == 0)
				{
					dynamicEditMenu.Visibility = Visibility.Collapsed;
				}
				else
				{
					dynamicEditMenu.Visibility = Visibility.Visible;
				}

			}
		}

		private MenuItem GetMainEditMenu()
		{
			MenuItem ret = null;
						
			// The host is asked for its global "Edit" menu. Failure or a non-MenuItem answer gives
			// null.
			IDSPluginAction action = CreatePluginAction("GetActualMenuItem");
			action.SetActionDataValue("GlobalMenuName", "Edit");
			base.OnActionOccurred(new DSPluginActionEventArgs(action));

			if (action.Response.Result == ActionResult.Success)
			{
				ret = action.Response.GetResponseDataValue("MenuItem") as MenuItem;
			}
			   
			return ret;
		}

		private MenuItem GetDynamicEditMenu()
		{
			MenuItem ret = null;

			// Same request as GetMainEditMenu, but for the "EditCurrentItemDynamic" menu that
			// UpdateStandardDynamicEditMenuEntriesForItemOnDemand fills.
			IDSPluginAction action = CreatePluginAction("GetActualMenuItem");
			action.SetActionDataValue("GlobalMenuName", "EditCurrentItemDynamic");
			base.OnActionOccurred(new DSPluginActionEventArgs(action));

			if (action.Response.Result == ActionResult.Success)
			{
				ret = action.Response.GetResponseDataValue("MenuItem") as MenuItem;
			}
			   
			return ret;
		}

		private void AddStandardContextMenuHeaderItem(IViewableItem viewableItem)
		{
			if ((viewableItem != null) && (viewableItem.ContextMenu != null))
			{
				IInformationItem informationItem = viewableItem.InformationItem;
				if (informationItem != null)
				{
					// The header is a bold beige entry showing the item's display string, followed
					// by a separator. It has no click handler.
					MenuItem headerItem = new MenuItem();
					headerItem.Background = Brushes.Beige;
					headerItem.Foreground = Brushes.Black;
					headerItem.FontWeight = FontWeights.Bold;
					headerItem.Header = informationItem.SimpleDisplayString;
					viewableItem.ContextMenu.Items.Add(headerItem);
					viewableItem.ContextMenu.Items.Add(new Separator());
				}
			}
		}

		private void AddStandardDynamicEditMenuHeaderItem(IViewableItem viewableItem, MenuItem menu)
		{
			// The header is set only when the item also has a context menu, which
			// CreateDummyContextMenuForItem gives every wrapper that has passed through the task
			// update.
			if ((menu != null) && (viewableItem != null) && (viewableItem.ContextMenu != null))
			{
				IInformationItem informationItem = viewableItem.InformationItem;
				if (informationItem != null)
				{
					menu.Header = informationItem.SimpleDisplayString;
				}
			}
		}

		/// <summary>
		/// No standard entries for devices in this class. Subclasses can override it.
		/// </summary>
		protected virtual void AddStandardContextMenuEntriesForDeviceItem(IViewableItem viewableItem, ItemCollection menuItems)
		{ }

		protected virtual void AddStandardContextMenuEntriesForPatientItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			if (viewableItem != null)
			{
				IInformationItem parentItem = null;
				// The parent wrapper of a patient is its company, or its group when shown under
				// one, and it is the item that the "OwnCompany" permissions are checked against.
				if (viewableItem.ParentItem != null) parentItem = viewableItem.ParentItem.InformationItem;

				MenuItem mnuItem = new MenuItem() { Header = GetTranslation(10104, "View / Edit Details"), Tag = viewableItem, FontWeight = FontWeights.Bold };
				// The entry stays visible but disabled when the user may not read the details. The
				// click handler checks again before opening anything.
				if (!CheckCanShowAdminDetailsForItem(viewableItem.InformationItem)) mnuItem.IsEnabled = false;
				mnuItem.Click += new RoutedEventHandler(mnuContextViewDetails_Click);
				menuItems.Add(mnuItem);

				menuItems.Add(new Separator());

				//this is the location of the placeholder for custom plugin menus

				mnuItem = new MenuItem() { Name = "AppPlaceholder" };
				mnuItem.Visibility = Visibility.Collapsed;
				menuItems.Add(mnuItem);

				mnuItem = new MenuItem() { Header = GetTranslation(10201, "View Notes"), Tag = viewableItem };
				mnuItem.Click += new RoutedEventHandler(mnuContextViewNotes_Click);
				menuItems.Add(mnuItem);

				// Create Note is offered with either the "CreateNote-All" or the "DefaultDS6"
				// permission. The same rule is used for companies and jobs.
				if (((base.UserIsAuthorisedTo("CreateNote-All"))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					mnuItem = new MenuItem() { Header = GetTranslation(10202, "Create Note"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextCreateNote_Click);
					menuItems.Add(mnuItem);
				}

				// Any one of four grants is enough. The "OwnCompany" grant is checked against the
				// parent item, and the "OwnPatient" grant against the patient itself.
				if (((base.UserIsAuthorisedTo("CreateDevice-AllPatients"))
					|| (base.UserIsAuthorisedToWhenAssociated("CreateDevice-AllPatients-OwnCompany", parentItem))
					|| (base.UserIsAuthorisedToWhenAssociated("CreateDevice-OwnPatient", viewableItem.InformationItem))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					menuItems.Add(new Separator());

					// Classic mode labels the entry "Add Job", and other modes label it "Add
					// Device". Both run the same add-device handler.
					if (string.Compare(Appearance(), "classic", StringComparison.OrdinalIgnoreCase) == 0)
					{
						mnuItem = new MenuItem() { Header = GetTranslation(10406, "Add Job"), Tag = viewableItem };
					}
					else
					{
						mnuItem = new MenuItem() { Header = GetTranslation(10303, "Add Device"), Tag = viewableItem };
					}
					mnuItem.Click += new RoutedEventHandler(mnuContextPatientAddDevice_Click);
					menuItems.Add(mnuItem);
				}

				// Delete Patient is not offered while a group is selected, so a patient cannot be
				// deleted from a group view.
				if (this.GetSelectedGroupItem() == null)
				{
					if (((base.UserIsAuthorisedTo("DeletePatient-AllCompanies"))
						|| (base.UserIsAuthorisedToWhenAssociated("DeletePatient-OwnCompany", parentItem))
						|| (base.UserIsAuthorisedToWhenAssociated("DeletePatient-OwnPatient", viewableItem.InformationItem))
						|| (base.UserIsAuthorisedTo("DefaultDS6"))))
					{
						menuItems.Add(new Separator());

						mnuItem = new MenuItem() { Header = GetTranslation(10302, "Delete Patient"), Tag = viewableItem };
						mnuItem.Click += new RoutedEventHandler(mnuContextDeleteItem_Click);
						menuItems.Add(mnuItem);
					}
				}
			}
		}

		private string Appearance()
		{
			string appearance = "standard";

			// Reads "ClassicMode" from the application state, so the result can change between
			// menu openings.
			bool classicMode = this.BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicMode", false);
			if (classicMode)
			{
				appearance = "classic";
			}

			return appearance;
		}

		private void AddStandardContextMenuEntriesForCompanyItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			if (viewableItem != null)
			{
				MenuItem mnuItem = new MenuItem() { Header = GetTranslation(10104, "View / Edit Details"), Tag = viewableItem, FontWeight = FontWeights.Bold };
				mnuItem.Click += new RoutedEventHandler(mnuContextViewDetails_Click);
				if (!CheckCanShowAdminDetailsForItem(viewableItem.InformationItem)) mnuItem.IsEnabled = false;
				menuItems.Add(mnuItem);

				menuItems.Add(new Separator());

				mnuItem = new MenuItem() { Name = "AppPlaceholder" };
				mnuItem.Visibility = Visibility.Collapsed;
				menuItems.Add(mnuItem);

				mnuItem = new MenuItem() { Header = GetTranslation(10201, "View Notes"), Tag = viewableItem };
				mnuItem.Click += new RoutedEventHandler(mnuContextViewNotes_Click);
				menuItems.Add(mnuItem);

				if (((base.UserIsAuthorisedTo("CreateNote-All"))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					mnuItem = new MenuItem() { Header = GetTranslation(10202, "Create Note"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextCreateNote_Click);
					menuItems.Add(mnuItem);
				}

				// Add Patient is offered with the all-companies grant, the own-company grant for
				// this company, or "DefaultDS6".
				if (((base.UserIsAuthorisedTo("CreatePatient-AllCompanies"))
					|| (base.UserIsAuthorisedToWhenAssociated("CreatePatient-OwnCompany", viewableItem.InformationItem))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					menuItems.Add(new Separator());

					mnuItem = new MenuItem() { Header = GetTranslation(10112, "Add Patient"), Tag = viewableItem};
					mnuItem.Click += new RoutedEventHandler(mnuContextCompanyAddPatient_Click);
					menuItems.Add(mnuItem);
				}
				
				if (((base.UserIsAuthorisedTo("DeleteCompany")) || (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					// The home company can never be deleted from the context menu.
					if (!ItemIsHomeCompanyItem(viewableItem.ItemGUID))
					{
						menuItems.Add(new Separator());

						mnuItem = new MenuItem() { Header = GetTranslation(10111, "Delete Company"), Tag = viewableItem };
						mnuItem.Click += new RoutedEventHandler(mnuContextDeleteItem_Click);
						menuItems.Add(mnuItem);
					}
				}

				// The same rule as AddCompany: "CreateCompany" alone is enough, while "DefaultDS6"
				// needs production mode as well. The check goes to the Authoriser directly.
				if (((this.Authoriser.IsAuthorisedTo("CreateCompany"))) || (this.Authoriser.IsAuthorisedTo("DefaultDS6") && this.IsProductionMode))
				{
					mnuItem = new MenuItem() { Header = GetTranslation(10101, "Add Company"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextCreateCompany_Click);
					menuItems.Add(mnuItem);
				}
			}
		}

		protected virtual void AddStandardContextMenuEntriesForGroupItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			if (viewableItem != null)
			{
				// Group menus have details, the placeholder and delete entries, but no notes
				// entries.
				MenuItem mnuItem = new MenuItem() { Header = GetTranslation(10104, "View / Edit Details"), Tag = viewableItem, FontWeight = FontWeights.Bold };
				mnuItem.Click += new RoutedEventHandler(mnuContextViewDetails_Click);
				if (!CheckCanShowAdminDetailsForItem(viewableItem.InformationItem)) mnuItem.IsEnabled = false;
				menuItems.Add(mnuItem);

				menuItems.Add(new Separator());

				mnuItem = new MenuItem() { Name = "AppPlaceholder" };
				mnuItem.Visibility = Visibility.Collapsed;
				menuItems.Add(mnuItem);

				if (((base.UserIsAuthorisedTo("DeleteGroup"))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					// A separator is skipped when the last visible entry is already one, so two
					// separators never appear together.
					if (!LastVisibleMenuItemIsSeparator(menuItems))
					{
						menuItems.Add(new Separator());
					}

					mnuItem = new MenuItem() { Header = GetTranslation(10114, "Delete Group"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextDeleteItem_Click);
					menuItems.Add(mnuItem);
				}

			}
		}

		private bool LastVisibleMenuItemIsSeparator(ItemCollection menuItems)
		{
			bool lastItemIsSeparator = false;

			if ((menuItems != null) && (menuItems != null))
			{
				// Scans from the end. The first visible MenuItem means false and the first visible
				// Separator means true. Hidden entries, such as the collapsed placeholder, are
				// ignored.
				for (int i = menuItems.Count - 1; i >= 0; --i)
				{
					MenuItem item = menuItems[i] as MenuItem;
					if (item != null)
					{
						if (item.IsVisible)
						{
							lastItemIsSeparator = false;
							break;
						}
					}

					Separator item2 = menuItems[i] as Separator;
					if (item2 != null)
					{
						if (item2.IsVisible)
						{
							lastItemIsSeparator = true;
							break;
						}
					}
				}
			}

			return lastItemIsSeparator;
		}

		protected virtual void AddStandardContextMenuEntriesForJobItem(IViewableItem viewableItem, ItemCollection menuItems)
		{
			if (viewableItem != null)
			{
				IInformationItem parentItem = null;
				IInformationItem grandParentItem = null;
				// The ancestors are taken two and three levels up: the job's device is skipped,
				// then come the patient and its company, which the delete permissions are checked
				// against.
				if ((viewableItem.ParentItem != null) && (viewableItem.ParentItem.ParentItem != null))
				{
					// The patient, two levels up, is checked against "DeleteJob-OwnPatient", and
					// the company, three levels up, against the own-company grant. Either stays
					// null when the tree is shallower.
					parentItem = viewableItem.ParentItem.ParentItem.InformationItem;

					if (viewableItem.ParentItem.ParentItem.ParentItem != null)
					{
						grandParentItem = viewableItem.ParentItem.ParentItem.ParentItem.InformationItem;
					}
				}


                MenuItem mnuItem = new MenuItem() { Header = GetTranslation(10104, "View / Edit Details"), Tag = viewableItem, FontWeight = FontWeights.Bold };
                if (!CheckCanShowAdminDetailsForItem(viewableItem.InformationItem)) mnuItem.IsEnabled = false;
				mnuItem.Click += new RoutedEventHandler(mnuContextViewDetails_Click);
				menuItems.Add(mnuItem);

				// "Mark as Closed" appears only in production mode, right after the details entry,
				// before the first separator.
				if (IsProductionMode)
				{
					mnuItem = new MenuItem() { Header = GetTranslation(10421, "Mark as Closed"), Tag = viewableItem, Name = "menuMarkAsClosed" };
					mnuItem.Click += new RoutedEventHandler(mnuContextMarkAsClosed_Click);
					menuItems.Add(mnuItem);
				}

				menuItems.Add(new Separator());

				mnuItem = new MenuItem() { Name = "AppPlaceholder" };
				mnuItem.Visibility = Visibility.Collapsed;
				menuItems.Add(mnuItem);

				mnuItem = new MenuItem() { Header = GetTranslation(10201, "View Notes"), Tag = viewableItem };
				mnuItem.Click += new RoutedEventHandler(mnuContextViewNotes_Click);
				menuItems.Add(mnuItem);

				if (((base.UserIsAuthorisedTo("CreateNote-All"))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))))
				{
					mnuItem = new MenuItem() { Header = GetTranslation(10202, "Create Note"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextCreateNote_Click);
					menuItems.Add(mnuItem);
				}

				if (((base.UserIsAuthorisedTo("DefaultDS6"))
					|| (base.UserIsAuthorisedTo("DeleteJob-AllPatients"))
					|| (base.UserIsAuthorisedToWhenAssociated("DeleteJob-AllPatients-OwnCompany", grandParentItem))
					|| (base.UserIsAuthorisedToWhenAssociated("DeleteJob-OwnPatient", parentItem))))
				{
					menuItems.Add(new Separator());

					mnuItem = new MenuItem() { Header = GetTranslation(10402, "Delete Job"), Tag = viewableItem };
					mnuItem.Click += new RoutedEventHandler(mnuContextDeleteItem_Click);
					menuItems.Add(mnuItem);
				}

				// Export is always offered for jobs, after a separator, whatever the user's
				// permissions.
				menuItems.Add(new Separator());

				mnuItem = new MenuItem() { Header = GetTranslation(10409, "Export"), Tag = viewableItem };
				mnuItem.Click += new RoutedEventHandler(mnuContextExportItem_Click);
				menuItems.Add(mnuItem);
			}
		}

		protected virtual void mnuContextViewDetails_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = ((MenuItem)sender).Tag as IViewableItem;
			if (viewableItem != null)
			{
                // this viewable item can be dummy
                if (viewableItem.ItemGUID != Guid.Empty && CheckCanShowAdminDetailsForItem(viewableItem.InformationItem))
                {
				    RequestShowItemAdminDetails(viewableItem.ItemGUID);
                }
			}
		}

		protected virtual void mnuContextMarkAsClosed_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = ((MenuItem)sender).Tag as IViewableItem;

			// Nothing happens unless the clicked item can be selected. SelectItem returns false in
			// this class, so this takes effect only where a subclass selects.
			if (SelectItem(viewableItem))
			{
				IInformationItem informationItem = viewableItem.InformationItem;
				IInformationItem jobItem = null;

				if (informationItem != null)
				{
					if (informationItem.ItemType.Name == "Job")
					{
						jobItem = informationItem;
					}
					else if (informationItem.ItemType.Name == "Device")
					{
						IList<IInformationItem> jobItems = informationItem.FindMatchingItems(null, "Job", false);
						// A device resolves to a job only when it holds exactly one job.
						if (jobItems.Count == 1)
						{
							jobItem = jobItems[0];
						}
					}

				}


				if (jobItem != null)
				{
					IOrder order = GetOrderFromJobItem(jobItem);
					if (order != null)
					{
						if (!order.IsClosed)
						{
							// The close date and the email reply are set only once. Later calls
							// just save the order again.
							order.DateClosed = DateTime.Now;

							// SendEmailReply is called with 2 only on the first close. Import uses
							// 0 for newly imported orders.
							SendEmailReply(order, 2);
						}

						// The order's values are copied back into its information item, looked up
						// by the order's GUID, before the item is saved.
						IInformationItem orderInfoItem = this.InformationManager.GetItem(order.Guid);
						order.SetOrderValuesIntoInfoItem(orderInfoItem, this.InformationManager);

						if (RequestSaveInformationItem(orderInfoItem, false))
						{
							JobViewableItem jobViewableItem = viewableItem as JobViewableItem;
							if (jobViewableItem != null)
							{
								// On a successful save the job wrapper raises "OrderClosed", so
								// bound views update their closed state.
								jobViewableItem.NotifyPropertyChanged("OrderClosed");
							}
						}
					}
				}
			}
		}

		protected virtual void mnuContextPatientAddDevice_Click(object sender, RoutedEventArgs e)
		{
			// The clicked item is selected first, so the parameterless add runs with it as the
			// current selection, and only if the selection succeeds.
			if (this.SelectItem(((MenuItem)sender).Tag as IViewableItem))
			{
				AddDevice();
			}
		}

		protected virtual void mnuContextCompanyAddPatient_Click(object sender, RoutedEventArgs e)
		{
			if (this.SelectItem(((MenuItem)sender).Tag as IViewableItem))
			{
				AddPatient();
			}
		}

		protected virtual void mnuContextDeviceAddJob_Click(object sender, RoutedEventArgs e)
		{
			if (this.SelectItem(((MenuItem)sender).Tag as IViewableItem))
			{
				AddJob(true);
			}
		}

		protected virtual void mnuContextDeleteItem_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem selectedItem = ((MenuItem)sender).Tag as IViewableItem;
			if (selectedItem != null)
			{
                // this viewable item can be dummy
                if (selectedItem.ItemGUID != Guid.Empty)
                {
				    // The item is fetched again by GUID, and ConfirmAndDeleteItem does nothing
				    // when it is not found.
				    IInformationItem informationItem = this.InformationManager.GetItem(selectedItem.ItemGUID);
				    ConfirmAndDeleteItem(informationItem);
                }
			}
		}

		protected virtual void mnuContextCreateCompany_Click(object sender, RoutedEventArgs e)
		{
			AddCompany();
		}

		protected virtual void mnuContextExportItem_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem selectedItem = ((MenuItem)sender).Tag as IViewableItem;
			if (selectedItem != null)
			{
                // this viewable item can be dummy
                if (selectedItem.ItemGUID != Guid.Empty)
                {
				    IInformationItem informationItem = this.InformationManager.GetItem(selectedItem.ItemGUID);
				    ExportItem(informationItem);
                }
			}
		}

		protected virtual void mnuContextViewNotes_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = ((MenuItem)sender).Tag as IViewableItem;
			// ViewNotesForItem ignores null and empty-GUID wrappers, so dummy entries open no
			// notes.
			ViewNotesForItem(viewableItem);
		}

		protected virtual void ViewNotesForItem(IViewableItem viewableItem)
		{
			if (viewableItem != null)
			{
                // this viewable item can be dummy
                if (viewableItem.ItemGUID != Guid.Empty)
                {
				    OnRequestNotesView(viewableItem.ItemGUID, Guid.Empty);
                }
			}
		}

		protected virtual void mnuContextCreateNote_Click(object sender, RoutedEventArgs e)
		{
			IViewableItem viewableItem = ((MenuItem)sender).Tag as IViewableItem;
			if (viewableItem != null)
			{
                // this viewable item can be dummy
                if (viewableItem.ItemGUID != Guid.Empty)
                {
				    CreateNote(viewableItem.ItemGUID);
                }
			}
		}
		         
		public virtual void RefreshLists()
		{
			// The selection is restored by GUID after the rebuild, and group membership is
			// recomputed last, from the rebuilt lists.
			WrapCompaniesAndGroupsInViewableItems();

			if (this.CurrentlySelectedItem != Guid.Empty)
			{
				this.SelectItem(this.CurrentlySelectedItem);
			}

			PopulateGroupsBelongedTo();
		}

		public virtual void RepopulateCompanies()
		{
			// Reloading discards the old Company objects, so anything held only on them is lost
			// before the wrappers are rebuilt.
			PopulateCompaniesFromInformationManager();
			WrapCompaniesAndGroupsInViewableItems();
			PopulateGroupsBelongedTo();
		}

		private void PopulateGroupsBelongedTo()
		{
			IList<IGroup> groups = null;

			if (this.Groups != null)
			{
				// Groups are sorted by ID before membership is computed, so each patient's group
				// list comes out in ID order.
				groups = this.Groups.OrderBy(x => x.ID).ToList();
			}

			if (this.Companies != null)
			{
				foreach (ICompany company in this.Companies)
				{
					if (company != null)
					{
						foreach (IInformationItemFillable patient in company.Patients)
						{
							if (patient is IPatient)
							{
								((IPatient)patient).PopulateGroupsBelongedTo(groups);
							}
						}
					}

				}
			}

			if (this.Groups != null)
			{
				foreach (IGroup group in this.Groups)
				{
					if (group != null)
					{
						foreach (IInformationItemFillable patient in group.Patients)
						{
							if (patient is IPatient)
							{
								((IPatient)patient).PopulateGroupsBelongedTo(groups);
							}
						}
					}

				}
			}
		}

		private void PopulateGroupsBelongedTo(IPatient patient)
		{
			IList<IGroup> groups = null;

			if (this.Groups != null)
			{
				groups = this.Groups.OrderBy(x => x.ID).ToList();
			}

			if (patient != null)
			{
				// The single-patient form sorts the groups the same way, so the result matches a
				// full recompute for that patient.
				patient.PopulateGroupsBelongedTo(groups);
			}
		}

		public virtual void RepopulateGroups()
		{
			// Groups and smart groups are both reloaded, then wrapped, then membership is
			// recomputed, in the same order as at startup.
			PopulateGroupsFromInformationManager();
			PopulateSmartGroups();
			WrapCompaniesAndGroupsInViewableItems();
			PopulateGroupsBelongedTo();
		}

		public void RefreshHomeCompanySelection()
		{
			// Only the home flags change here. The rebuild then reapplies them to the wrappers.
			SetHomeCompanyFlags();
			WrapCompaniesAndGroupsInViewableItems();
			PopulateGroupsBelongedTo();
		}

		/// <summary>
		/// True only while a rebuild or an append is running. Both methods reset it in finally, so
		/// an exception cannot leave it set.
		/// </summary>
		protected bool WrappingCompaniesAndGroups { get; set; }

		protected virtual void AddSmartGroupsToViewableItems()
		{
			// The flag is cleared first because restoring the selection in the finally block fires
			// the selection callbacks again. Without this, the method would re-enter itself.
			this.smartGroupsReadyToBeAppended = false;
			this.WrappingCompaniesAndGroups = true;

			// save the current selection info
			IViewableItem saveSelectedGroupOrCompanyViewableItem = this.SelectedGroupOrCompanyViewableItem;
			// The selection is saved before the binding is removed and is set again in finally,
			// which fires the selection callbacks once more.
			IViewableItem saveSelectedPatientViewableItem = this.SelectedPatientViewableItem;

			this.RemoveGroupListBinding();

			try
			{
				IViewableItem vc = this.ViewableCompanies;
				if (vc == null)
				{
					vc = new GroupCollectionViewableItem();
				}

				if (this.SmartGroups != null)
				{
					foreach (ISmartGroup smartGroupItem in this.SmartGroups)
					{
						ISmartGroup localSmartGroup = smartGroupItem;

						// Matching is by GUID, so a smart group already present from a rebuild or
						// an earlier append is not added twice. Entries are only added here, never
						// removed.
						IViewableItem viewItem = vc.SubItems.FirstOrDefault(x => x.ItemGUID == localSmartGroup.Guid);
						if (viewItem == null)
						{
							viewItem = new SmartGroupViewableItem(smartGroupItem);
							vc.SubItems.Add(viewItem);
						}
					}
				}

				PopulateGroupsBelongedTo();
			}
			finally
			{
				this.WrappingCompaniesAndGroups = false;
				this.AddGroupListBinding();

				// restore the selection info
				this.SelectedGroupOrCompanyViewableItem = saveSelectedGroupOrCompanyViewableItem;
				this.SelectedPatientViewableItem = saveSelectedPatientViewableItem;
			}
		}

		private IViewableItem FindGroupOrCompanyViewableItem(IViewableItem currentItem)
		{
			if ((currentItem != null ? currentItem.InformationItem : null) != null && currentItem.InformationItem.IsDeleted)
			{
				// A deleted selection is replaced by the home company among the visible, filtered
				// entries, or failing that by the first company. When neither exists, the result
				// is null.
				IViewableItem newItem = ViewableCompanies.FilteredViewableElementsExcludingAnnotations.FirstOrDefault(x =>
				{
					var company = x as CompanyViewableItem;
					if (company != null && company.IsHomeCompany) return true;
					return false;
				});
				if (newItem == null)
				{
					newItem = ViewableCompanies.FilteredViewableElementsExcludingAnnotations.FirstOrDefault(x =>
					{
						if (x is CompanyViewableItem) return true;
						return false;
					});
				}

				return newItem;
			}

			return currentItem;
		}

		protected virtual void WrapCompaniesAndGroupsInViewableItems()
		{
			// After a population error the list is left exactly as it was rather than partly
			// rebuilt.
			if (this.InformationManager.PopulationErrorOccurred)
			{
				return;
			}

			this.WrappingCompaniesAndGroups = true;

			// save the current selection info
			IViewableItem saveSelectedGroupOrCompanyViewableItem = FindGroupOrCompanyViewableItem(this.SelectedGroupOrCompanyViewableItem);
			IViewableItem saveSelectedPatientViewableItem = this.SelectedPatientViewableItem;

			this.RemoveGroupListBinding();

			try
			{
				IViewableItem vc = this.ViewableCompanies;

				// This runs before wrapping so that the dummy company is removed once it holds no
				// devices, and then does not get wrapped.
				CheckUnattachedDevices();

				if (vc == null)
				{
					vc = new GroupCollectionViewableItem();
				}

				HideDisallowedItemsForUsers();

				List<IViewableItem> validViewableItems = new List<IViewableItem>();

				// Existing wrappers keep their positions in SubItems, and only wrappers created in
				// this run are appended at the end.
				for (int i = 0; i < this.Companies.Count; i++)
				{
					ICompany company = this.Companies[i];
					if (!company.IsDummyItem)
					{
						IViewableItem viewItem = WrapCompanyInViewableItem(company, vc);
						if (viewItem != null)
							validViewableItems.Add(viewItem);
					}
				}
				// The dummy company for unattached devices is skipped in the loop above and
				// wrapped separately, so it appears after the real companies.
				if (UnattachedDevicesDummyCompany != null)
				{
					IViewableItem viewItem = WrapCompanyInViewableItem(UnattachedDevicesDummyCompany, vc);
					if (viewItem != null)
					{
						validViewableItems.Add(viewItem);
					}
				}

				foreach (IGroup groupItem in this.Groups)
				{
					IGroup localGroupGroup = groupItem;
					Guid localGroupGuid = localGroupGroup.Guid;

					// Wrappers are reused by GUID, so the same wrapper object, with its expansion
					// and selection state, survives every rebuild, and only its sub-items are
					// refreshed.
					IViewableItem viewItem = vc.SubItems.FirstOrDefault(x => x.ItemGUID == localGroupGuid);
					if (viewItem == null)
					{
						viewItem = new GroupViewableItem(groupItem);
						vc.SubItems.Add(viewItem);
					}

					viewItem.PopulateSubItemsFromSource(); 
					validViewableItems.Add(viewItem);
				}

				if (this.SmartGroups != null)
				{
					foreach (ISmartGroup smartGroupItem in this.SmartGroups)
					{
						ISmartGroup localSmartGroup = smartGroupItem;

						IViewableItem viewItem = vc.SubItems.FirstOrDefault(x => x.ItemGUID == localSmartGroup.Guid);
						if (viewItem == null)
						{
							viewItem = new SmartGroupViewableItem(smartGroupItem);
							vc.SubItems.Add(viewItem);
						}

						validViewableItems.Add(viewItem);
					}
				}

				// Entries are gathered first and removed afterwards, so SubItems is not changed
				// while it is being enumerated.
				IList<IViewableItem> itemsToDelete = new List<IViewableItem>();

				// Smart group entries are removed only when they are no longer listed. Other
				// entries are also removed when their information item is missing or marked
				// deleted.
				foreach (IViewableItem viewItem in vc.SubItems)
				{
					if (viewItem is SmartGroupViewableItem)
					{
						if (!validViewableItems.Contains(viewItem))
						{
							itemsToDelete.Add(viewItem);
						}
					}
					else
					{
						if (!validViewableItems.Contains(viewItem) || viewItem.InformationItem == null || viewItem.InformationItem.IsDeleted)
						{
							itemsToDelete.Add(viewItem);
						}
					}
				}

				foreach (IViewableItem viewItem in itemsToDelete)
				{
					vc.SubItems.Remove(viewItem);
				}

				// Tasks and context menus are refreshed only after the list is final, so removed
				// entries are not updated.
				UpdateCompanyListViewableItemTasks(vc);

				// On the first call vc is a new collection, and this assignment is what publishes
				// it to the bindings.
				this.ViewableCompanies = vc;


				DefineDateFilter();

				this.UpdateBindingTargets();
			}
			finally
			{
				this.WrappingCompaniesAndGroups = false;
				this.AddGroupListBinding();

				// restore the selection info
				this.SelectedGroupOrCompanyViewableItem = saveSelectedGroupOrCompanyViewableItem;
				this.SelectedPatientViewableItem = saveSelectedPatientViewableItem;
			}
		}

		protected virtual void AddGroupListBinding() 
		{

		}

		protected virtual void RemoveGroupListBinding()
		{

		}

		protected virtual void UpdateCompanyListViewableItemTasks(IViewableItem viewableCompanies)
		{
			UpdateViewableItemTasksForSubItems(viewableCompanies);
		}

		protected virtual void UpdateViewableItemTasksForSubItems(IViewableItem parentViewableItem, bool recursive = true, bool whereExpandedOnly = true, bool handlePropertyChanged = false)
		{
			if (parentViewableItem != null)
			{
				foreach (IViewableItem childViewableItem in parentViewableItem.SubItems)
				{
					// Every direct child is updated. Only the top-level call can attach the expand
					// handler, because the recursive call below does not pass
					// handlePropertyChanged.
					UpdateViewableItemTasksForItem(childViewableItem);

					// When asked, an item expanded later gets the tasks of its sub items then.
					INotifyPropertyChanged notifyingChild = childViewableItem as INotifyPropertyChanged;
					if (handlePropertyChanged && notifyingChild != null)
					{
						// Detaching before attaching keeps exactly one subscription, however often
						// the update repeats.
						notifyingChild.PropertyChanged -= ViewableItemExpanded_PropertyChanged;
						notifyingChild.PropertyChanged += ViewableItemExpanded_PropertyChanged;
					}

					if (recursive)
					{
						// With the defaults, only expanded branches are walked. For example, an
						// expanded company has its patients updated, while a collapsed one has
						// only itself updated.
						if ((!whereExpandedOnly) || (childViewableItem.IsExpanded))
						{
							UpdateViewableItemTasksForSubItems(childViewableItem, recursive, whereExpandedOnly);
						}
					}
				}
			}

		}

		private void ViewableItemExpanded_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IViewableItem viewableItem = sender as IViewableItem;
			if (e.PropertyName == "IsExpanded" && viewableItem != null && viewableItem.IsExpanded)
			{
				// Only the newly expanded item's direct children are updated, with no recursion
				// and no expand handlers attached.
				UpdateViewableItemTasksForSubItems(viewableItem, false);
			}
		}

		private void UpdateViewableItemTasksForItem(IViewableItem item)
		{
			UpdateStandardViewableItemTasksForItem(item);

			// Plugin tasks are skipped in classic mode and for wrappers with an empty GUID. The
			// item is fetched again by GUID, so a deleted or unknown GUID skips the plugins.
			if ((!this.IsClassicMode) && (item.ItemGUID != Guid.Empty))
			{
				IInformationItem informationItem = this.InformationManager.GetItem(item.ItemGUID);
				if (informationItem != null)
				{
					this.ApplicationInformationPluginManager.UpdateTasks(informationItem, item);
				}
			}
		}

		private void UpdateStandardViewableItemTasksForItem(IViewableItem viewableItem)
		{
			if (viewableItem != null)
			{
				// Every refresh replaces the context menu, so its entries are always rebuilt from
				// the current state when it next opens.
				CreateDummyContextMenuForItem(viewableItem);

				if (viewableItem is DeviceViewableItem)
				{
					UpdateViewableItemDeviceTypeDisplayName(viewableItem as DeviceViewableItem);
				}
				else if (viewableItem is JobViewableItem)
				{
					UpdateJobViewableItemDisplayDetails(viewableItem as JobViewableItem);
				}
			}
		}

		private void UpdateViewableItemDeviceTypeDisplayName(DeviceViewableItem deviceViewableItem)
		{
			if (deviceViewableItem != null)
			{
				// Plugins are asked in turn, and the first successful answer sets both names and
				// ends the search.
				foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
				{
					IDSPluginAction action = CreatePluginAction("GetDeviceTypeInfo");
					action.SetActionDataValue("DeviceGuid", deviceViewableItem.InformationItem.Guid);
					action.SetActionDataValue("GetIcon", true);

					IDSPluginActionResponse response = plugin.PerformAction(action);

					if (response.Result == ActionResult.Success)
					{
						deviceViewableItem.DeviceTypeDisplayName = response.GetResponseDataValue("DeviceTypeDisplayName", "") as string;
						deviceViewableItem.DeviceTypeShortDisplayName = response.GetResponseDataValue("DeviceTypeShortDisplayName", "") as string;

						break;
					}
				}

				// The fallback applies whenever both names are empty, including after a successful
				// answer that returned empty strings.
				if ((string.IsNullOrEmpty(deviceViewableItem.DeviceTypeShortDisplayName)) && (string.IsNullOrEmpty(deviceViewableItem.DeviceTypeDisplayName)))
				{
					SetDeviceTypeDisplayNameToFallbackValue(deviceViewableItem);
						
				}
			}
		}

		private void UpdateJobViewableItemDisplayDetails(JobViewableItem jobViewableItem)
		{
			if (jobViewableItem != null)
			{
				foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
				{
					IDSPluginAction action = CreatePluginAction("GetJobInfo");
					action.SetActionDataValue("JobGuid", jobViewableItem.InformationItem.Guid);
					action.SetActionDataValue("GetIcon", true);

					IDSPluginActionResponse response = plugin.PerformAction(action);

					if (response.Result == ActionResult.Success)
					{
						// The first successful plugin sets the icon and the short document name.
						// Jobs have no fallback when no plugin succeeds.
						jobViewableItem.CustomIcon = response.GetResponseDataValue("Icon", null) as ImageSource;
						jobViewableItem.DefaultDocumentShortDisplayName = response.GetResponseDataValue("DefaultDocumentShortDisplayName") as string;
						break;
					}
				}
			}
		}

		protected virtual void DefineDateFilter()
		{
			IViewableItem baseViewableItem = this.ViewableCompanies;
			if (baseViewableItem != null)
			{
				bool hideJobsBefore = (bool)GetSettingFromSource("HideJobsBeforeEnabled", false, SettingSource.Machine);

				// 1 Jan 1800 acts as "no filter": every job is dated after it, so all jobs show.
				DateTime forceNoJobsFilter = new DateTime(1800, 1, 1);
				if (hideJobsBefore)
				{
					// The note's %date% placeholder is replaced with the filter date in the
					// current culture's short date format. The filter date defaults to the
					// no-filter date when unset.
					DateTime filterDate = (DateTime)GetSettingFromSource("HideJobsBefore", forceNoJobsFilter, SettingSource.Machine);
					baseViewableItem.DateFilter = filterDate;

					this.FilterNote = GetTranslation(99401, "Jobs created before %date% are not shown").Replace("%date%", filterDate.ToShortDateString());
					this.ShowFilterNote = true;
				}
				else
				{
					// override whatever Date Filter there was before with a minimum DateTime (all jobs displayed)
					baseViewableItem.DateFilter = forceNoJobsFilter;
					this.ShowFilterNote = false;
				}
			}
		}

		private void SetDeviceTypeDisplayNameToFallbackValue(DeviceViewableItem deviceViewableItem)
		{
			if (deviceViewableItem != null)
			{
				string typeString = "";
				if (deviceViewableItem.InformationItem != null)
				{
					// For example, a DeviceType of "ABC" gives "Unknown Device Type (ABC)" and a
					// short name "(ABC)". A device with no information item gives "Unknown Device
					// Type " and an empty short name.
					string deviceTypeName = deviceViewableItem.InformationItem.GetValueAsString("DeviceType", "");
					if (!string.IsNullOrEmpty(deviceTypeName))
					{
						typeString = "(" + deviceTypeName + ")";
					}
					else
					{
						typeString = "( ? )";
					}
				}

				deviceViewableItem.DeviceTypeDisplayName = "Unknown Device Type "+typeString;
				deviceViewableItem.DeviceTypeShortDisplayName = typeString;
			}
		}

		private IViewableItem WrapCompanyInViewableItem(ICompany company, IViewableItem viewableCompanies)
		{
			if (this.InformationManager.PopulationErrorOccurred)
			{
				return null;
			}

			Guid companyGuid = company.Guid;
			// A company's existing wrapper is reused by GUID. A new one is appended to SubItems,
			// and either way its sub-items are refreshed from the company.
			IViewableItem viewItem = viewableCompanies.SubItems.FirstOrDefault(x => x.ItemGUID == companyGuid);

			if (viewItem == null)
			{
				viewItem = new CompanyViewableItem(company);
				viewableCompanies.SubItems.Add(viewItem);
			}

			viewItem.PopulateSubItemsFromSource();
			
			return viewItem;
		}

		private void PopulateCompaniesFromInformationManager()
		{
			// A fresh list is built on every call. Only items of type "Company" found under the
			// root are loaded.
			this.Companies = new List<ICompany>();

			if (this.CompaniesRootItem != null)
			{
				this.CompaniesRootItem.EnsurePropertiesArePopulated();

				IList<IInformationItem> items = this.CompaniesRootItem.FindMatchingItems(null, "Company", false);

				bool hideDeceasedPatients = this.HideDeceasedPatients;

				foreach (IInformationItem child in items)
				{
					ICompany company = new Company();
					company.HideDeceasedPatients = hideDeceasedPatients;
					// Sub-items are loaded eagerly only when background loading is suppressed.
					// Otherwise only this level loads now and the rest loads in the background or
					// on demand.
					if (SuppressBackgroundLoading && !LoadOnDemandOnly)
					{
						// populate all sub items
						company.FromInformationItem(child, UpdatingMode.All);
					}
					else
					{
						// we don't want to automatically populate all sub items
						company.FromInformationItem(child, UpdatingMode.UpdateThis);
					}
					this.Companies.Add(company);
				}
			}
		}

		protected bool HideDeceasedPatients
		{
			get
			{
				// The cast expects the setting to be stored as a bool.
				return (bool)GetSetting("HideDeceasedPatients", false);
			}
		}

		private void SetHomeCompanyFlags()
		{
			Guid oldHomeCompanyGuid = Guid.Empty;
			// When no home company is stored, the GUID is Guid.Empty and HomeCompanyItem ends up
			// null.
			Guid homeCompanyGuid = (Guid)GetSetting("HomeCompanyGUID", Guid.Empty);

			if (this.HomeCompanyItem != null)
			{
				oldHomeCompanyGuid = this.HomeCompanyItem.Guid;
			}

			// Does nothing when the saved GUID already matches the current home company. An empty
			// or unknown GUID leaves HomeCompanyItem null.
			if (homeCompanyGuid != oldHomeCompanyGuid)
			{
				if (this.HomeCompanyItem != null)
				{
					// The old home company's IsHomeCompany flag is cleared before the new one is
					// set, so that at most one item carries the flag.
					IInformationItem homeCompanyAppStateItem = this.HomeCompanyItem.GetItem("State", "ApplicationState", false);
					if (homeCompanyAppStateItem != null)
					{
						homeCompanyAppStateItem.SetValue("IsHomeCompany", false);
					}
				}

				this.HomeCompanyItem = this.InformationManager.GetItem(homeCompanyGuid);

				if (this.HomeCompanyItem != null)
				{
					IInformationItem homeCompanyAppStateItem = this.HomeCompanyItem.GetItem("State", "ApplicationState", false);

					if (homeCompanyAppStateItem == null)
					{
						homeCompanyAppStateItem = this.InformationManager.AddItem(HomeCompanyItem, "State", "ApplicationState");
						homeCompanyAppStateItem.Persist = false;
					}

					homeCompanyAppStateItem.SetValue("IsHomeCompany", true);
				}
			}
		}

		private void PopulateGroupsFromInformationManager()
		{
			this.Groups = new List<IGroup>();

			// The per-user visibility item is read once. When it is absent, every group is shown.
			IInformationItem groupVisibilityContainerItem = this.Settings_UserGeneral.InformationItem.GetItem("GroupVisibility", "SiteLocalisationSettings", false);

			if (this.GroupsRootItem != null)
			{
				this.GroupsRootItem.EnsurePropertiesArePopulated();

				IList<IInformationItem> items = this.GroupsRootItem.FindMatchingItems(null, "Group", false);

				bool hideDeceasedPatients = this.HideDeceasedPatients;

				foreach (IInformationItem child in items)
				{
					// Each group's entry is read as a bool with true as the default, so only an
					// explicit false hides a group.
					bool includeInHomePage = true;

					if ((groupVisibilityContainerItem != null) && (child != null))
					{
						// Group visibility is looked up per user, keyed by the group GUID string.
						// Groups with no entry are shown.
						includeInHomePage = groupVisibilityContainerItem.GetValueAsBool(child.Guid.ToString(), true);
					}

					if (includeInHomePage)
					{
						IGroup group = new Group();
						group.HideDeceasedPatients = hideDeceasedPatients;
						if (SuppressBackgroundLoading && !LoadOnDemandOnly)
						{
							// populate all sub items
							group.FromInformationItem(child, UpdatingMode.All);
						}
						else
						{
							// we don't want to automatically populate all sub items
							group.FromInformationItem(child, UpdatingMode.UpdateThis);
						}
						this.Groups.Add(group);
					}
				}
			}

		}

		protected virtual void PopulateSmartGroups()
		{
			this.SmartGroups = new List<ISmartGroup>();

			HashSet<Guid> alreadySeen = new HashSet<Guid>();

			// A per-user visibility flag keyed by the smart group GUID string can hide a group. A
			// missing key defaults to visible.
			IInformationItem smartGroupVisibilityItem = this.GetBindableWrapperForSiteSettings("UserPreferences", this.InformationManager.Authoriser.User.SID).InformationItem.GetItem("SmartGroupVisibility", "SiteLocalisationSettings", false);

			foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
			{
				// Plugins are asked in the order of the plugin manager. Failed responses are
				// skipped, and their groups are not listed.
				IDSPluginActionResponse resp = plugin.PerformAction("GetSupportedSmartGroups");

				if (resp.Result == ActionResult.Success)
				{
					int respCount = (int)resp.GetResponseDataValue("Count", 0);
					for (int j = 0; j < respCount; j++)
					{
						// Smart groups are reported as numbered keys SmartGroupGUID0..Count-1. A
						// missing key yields Guid.Empty, which is skipped.
						Guid smartGroupGUID = (Guid)resp.GetResponseDataValue("SmartGroupGUID" + j, Guid.Empty);

						if (smartGroupGUID != Guid.Empty)
						{
							// A GUID seen before from another plugin does not create a second
							// group. Its checker is added to the group already built, so a patient
							// belongs if any plugin's checker accepts it.
							if (!alreadySeen.Contains(smartGroupGUID))
							{
								bool allowInclusion = true;

								if (smartGroupVisibilityItem != null)
								{
									allowInclusion = smartGroupVisibilityItem.GetValueAsBool(smartGroupGUID.ToString(), true);
								}

								if (allowInclusion)
								{
									ISmartGroup newSmartGroup = new SmartGroup();

									newSmartGroup.Guid = smartGroupGUID;
									// The name and display name default to empty strings when the
									// plugin omits them.
									newSmartGroup.Name = resp.GetResponseDataValue("SmartGroupName" + j, "") as string;
									newSmartGroup.DisplayName = resp.GetResponseDataValue("SmartGroupDisplayName" + j, "") as string;
									newSmartGroup.AddChecker(resp.GetResponseDataValue("SmartGroupContentChecker" + j, null) as ISmartGroupContentChecker);

									// The GUID is marked seen even when the group is dropped for
									// having no patients. Later plugins offering the same GUID
									// then find no entry to attach their checker to.
									alreadySeen.Add(smartGroupGUID);

									// not every SmartGroup has Patients! the following check is needed
									if (CheckSmartGroupHasAtLeastOnePatient(newSmartGroup)) this.SmartGroups.Add(newSmartGroup);
								}

							}
							else
							{
								var localGuid = smartGroupGUID;

								var sgItem = this.SmartGroups.FirstOrDefault(x => x.Guid == localGuid);
								if (sgItem != null)
								{
									sgItem.AddChecker(resp.GetResponseDataValue("SmartGroupContentChecker" + j, null) as ISmartGroupContentChecker);
								}

							}
						}
					}
				}
			}
		}

		protected virtual void PopulateSmartGroupsContent()
		{
			foreach (ISmartGroup smartGroup in this.SmartGroups)
			{
				this.PopulateSmartGroupContent(smartGroup);
			}
		}

		protected virtual void PopulateSmartGroupContent(ISmartGroup smartGroup)
		{
			if (smartGroup != null)
			{
				// The list is rebuilt from scratch on every call. Only company patients are
				// checked, not group lists, and the dummy company is included while it is in
				// Companies.
				smartGroup.Patients = new List<IInformationItemFillable>();

				foreach (ICompany company in this.Companies)
				{
					foreach (IPatient patient in company.Patients)
					{
						foreach (ISmartGroupContentChecker checker in smartGroup.Checkers)
						{
							// The break stops at the first matching checker, so a patient is added
							// at most once per company pass even when several checkers match.
							if (checker.CheckItemBelongsToSmartGroup(patient.InformationItem))
							{
								smartGroup.Patients.Add(patient);
								break;
							}
						}
					}
				}
			}
		}

		protected virtual bool CheckSmartGroupHasAtLeastOnePatient(ISmartGroup smartGroup)
		{
			// Stops at the first accepted patient. In the lazy loading modes the companies hold
			// only their own level at startup, so this check can reject groups until the
			// background pass repopulates them.
			if (smartGroup != null)
			{ 
				foreach (ICompany company in this.Companies)
				{
					foreach (IPatient patient in company.Patients)
					{
						foreach (ISmartGroupContentChecker checker in smartGroup.Checkers)
						{
							if (checker.CheckItemBelongsToSmartGroup(patient.InformationItem))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private void HideDisallowedItemsForUsers()
		{
			HideDisallowedPatientsForUsers();
		}

		private void HideDisallowedPatientsForUsers()
		{
			// Users who can read all patient identifiers see everyone. Otherwise each patient is
			// kept only if the user may read its own identifier, and the removal is applied to
			// companies, groups and smart groups alike.
			if ((this.UserIsAuthorisedTo("ReadAll-Patient-Identifier"))
				|| (this.UserIsAuthorisedTo("DefaultDS6")))
			{
				return;
			}

			foreach (ICompany company in this.Companies)
			{
				// Patients are collected first and removed afterwards, so the list is not changed
				// while it is enumerated.
				IList<Patient> patientsToRemove = new List<Patient>();

				IList<IInformationItemFillable> patients = company.Patients;
				if (patients != null)
				{
					// Every entry is cast to Patient, so a non-Patient entry in these lists throws
					// an InvalidCastException.
					foreach (Patient patient in patients)
					{
						if (!this.UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-Identifier", patient.InformationItem))
						{
							patientsToRemove.Add(patient);
						}
					}
				}

				foreach (Patient patient in patientsToRemove)
				{
					company.RemoveSubItem(patient);
				}
			}

			foreach (IGroup group in this.Groups)
			{
				IList<Patient> patientsToRemove = new List<Patient>();

				IList<IInformationItemFillable> patients = group.Patients;
				if (patients != null)
				{
					foreach (Patient patient in patients)
					{
						if (!this.UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-Identifier", patient.InformationItem))
						{
							patientsToRemove.Add(patient);
						}
					}
				}

				foreach (Patient patient in patientsToRemove)
				{
					group.RemoveSubItem(patient);
				}
			}

			foreach (ISmartGroup sg in this.SmartGroups)
			{
				IList<Patient> patientsToRemove = new List<Patient>();

				IList<IInformationItemFillable> patients = sg.Patients;
				if (patients != null)
				{
					foreach (Patient patient in patients)
					{
						if (!this.UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-Identifier", patient.InformationItem))
						{
							patientsToRemove.Add(patient);
						}
					}
				}

				foreach (Patient patient in patientsToRemove)
				{
					sg.RemoveSubItem(patient);
				}
			}
		}


		private void RefreshItem(IInformationItem item)
		{
			IList<IViewableItem> matches = new List<IViewableItem>();
			// Every viewable entry showing the item is refreshed, for example the same patient
			// under its company and under a group.
			GetViewableItemsForInformationItem(item, this.ViewableCompanies, matches);

			foreach (IViewableItem match in matches)
			{
				UpdateViewableItemTasksForItem(match);
			}

			PopulateGroupsBelongedTo();
		}

		private void GetViewableItemsForInformationItem(IInformationItem item, IViewableItem rootViewableItem, IList<IViewableItem> matchingItems)
		{
			// Matching compares references, so only the very same information item object counts.
			// Every loaded branch is searched, collapsed or not.
			if (rootViewableItem.InformationItem == item)
			{
				matchingItems.Add(rootViewableItem);
			}

			foreach (IViewableItem childViewableItem in rootViewableItem.SubItems)
			{
				GetViewableItemsForInformationItem(item, childViewableItem, matchingItems);
			}
		}

		public void RefreshItem(Guid itemGUID)
		{
			IInformationItem informationItem = this.InformationManager.GetItem(itemGUID);
			// An unknown GUID does nothing.
			if (informationItem != null)
			{
				RefreshItem(informationItem);
			}
		}

		protected virtual Guid FindClosestViewableItemGuid(Guid itemGuid)
		{
			IInformationItem informationItem = this.InformationManager.GetItem(itemGuid);
			IList<string> itemTypes = new List<string>(new string[] { "Job", "Device", "Patient", "Company", "Group", "SmartGroup" });

			if (informationItem != null)
			{
				// Types listed here are selectable as they are. For any other item, the nearest
				// ancestor is searched for in list order (Job first), which returns the most
				// specific selectable ancestor.
				if (itemTypes.Contains(informationItem.ItemType.Name))
				{
					// For example, an Order item stored under a job is not listed here, so the
					// search finds its Job ancestor and returns that GUID. An unknown GUID is
					// returned unchanged.
					return itemGuid;
				}
				else
				{
					foreach (string itemType in itemTypes)
					{
						IInformationItem amendedItem = informationItem.FindAncestorOfType(itemType);
						if (amendedItem != null)
						{
							return amendedItem.Guid;
						}
					}
				}
			}

			return itemGuid;
		}

		protected virtual IViewableItem FindViewableItem(Guid itemGuid)
		{
			// first search amongst viewable items
			IViewableItem viewableItem = this.ViewableCompanies.FindItem(itemGuid);

			// if not found, try populating the hierarchy
			if (viewableItem == null)
			{
				IInformationItem informationItem = this.InformationManager.GetItem(itemGuid);
				if (informationItem != null)
				{
					// Lazily loaded trees may not hold the item yet, so the company and then the
					// patient ancestor are expanded before searching again.
					IInformationItem ancestorItem = informationItem.FindAncestorOfType("Company");
					if (ancestorItem != null)
					{
						IViewableItem companyViewableItem = this.ViewableCompanies.FindItem(ancestorItem.Guid);

						if (companyViewableItem != null)
						{
							companyViewableItem.EnsureSubItemsPopulated();
							viewableItem = this.ViewableCompanies.FindItem(itemGuid);
						}
					}

					if (viewableItem == null)
					{
						ancestorItem = informationItem.FindAncestorOfType("Patient");
						if (ancestorItem != null)
						{
							IViewableItem patientViewableItem = this.ViewableCompanies.FindItem(ancestorItem.Guid);

							if (patientViewableItem != null)
							{
								patientViewableItem.EnsureSubItemsPopulated();
								viewableItem = this.ViewableCompanies.FindItem(itemGuid);
							}
						}
					}
				}
			}

			return viewableItem;
		}

		protected virtual void UpdateSelectedViewableItemTasks()
		{
		}

		/// <summary>
		/// These selection members are hooks that do nothing here. SelectItem returns false, so
		/// callers that act only after a successful selection, such as the job notification, do
		/// nothing unless a subclass selects.
		/// </summary>
		public virtual void SelectHomeCompany()
		{
		}

		public virtual bool SelectItem(Guid itemGuid, bool forceReselect = false)
		{
			return false;
		}

		protected virtual bool SelectItem(IViewableItem item, bool forceReselect = false)
		{
			return false;
		}

		protected virtual void SelectPath(List<IViewableItem> itemPath, bool forceReselect = false)
		{
		}

		protected virtual void MakeJobActive(IJob job)
		{
			Guid jobGuid = Guid.Empty;

			if (job != null)
			{
				jobGuid = job.Guid;
				// Activating a job activates its device, which in turn activates its patient, so
				// every level of the state stays consistent.
				MakeDeviceActive(job.Parent as IDevice);
			}

			// A null job clears "ActiveJobGuid" to Guid.Empty but leaves the device and patient
			// levels as they were.
			SetActiveItemGuid("ActiveJobGuid", jobGuid);
		}

		protected virtual void MakeDeviceActive(IDevice device)
		{
			Guid deviceGuid = Guid.Empty;

			if (device != null)
			{
				deviceGuid = device.Guid;
				MakePatientActive(device.Parent as IPatient);
			}

			SetActiveItemGuid("ActiveDeviceGuid", deviceGuid);
		}

		protected virtual void MakePatientActive(IPatient patient)
		{
			Guid patientGuid = Guid.Empty;

			if (patient != null)
			{
				patientGuid = patient.Guid;
				IInformationItem activeGroupOrCompanyItem = this.GetActiveGroupItem();
				IInformationItem patientInGroupItem = null;
				ISmartGroup activeSmartGroup = null;
				bool searchedGroup = false;
				bool searchedSmartGroup = false;

				// A patient is tied to the active group only if the group contains it as a grouped
				// patient. Otherwise the smart group is checked, and failing that the patient's
				// own company becomes active.
				if (activeGroupOrCompanyItem != null)
				{
					patientInGroupItem = activeGroupOrCompanyItem.GetItem(patientGuid.ToString(), "GroupedPatient", false);

					searchedGroup = true;
				}
				else
				{
					activeSmartGroup = this.GetActiveSmartGroup();

					if (activeSmartGroup != null)
					{
						// The smart group path is marked as searched only when the patient is
						// found. A miss falls through to activating the patient's own company.
						IInformationItemFillable foundItem = activeSmartGroup.Patients.FirstOrDefault(x => x.Guid == patientGuid);
						if (foundItem != null)
						{
							patientInGroupItem = foundItem.InformationItem;
							searchedSmartGroup = true;
						}
					}
				}
				if (patientInGroupItem == null)
				{
					MakeCompanyActive(patient.Parent as ICompany);
				}
				else if (searchedGroup)
				{
					SetActiveItemGuid("ActiveGroupGuid", activeGroupOrCompanyItem.Guid);
				}
				else if (searchedSmartGroup)
				{
					SetActiveItemGuid("ActiveSmartGroupGuid", activeSmartGroup.Guid);
				}
			}

			// The patient GUID is written last, after its group or company, and a null patient
			// writes Guid.Empty.
			SetActiveItemGuid("ActivePatientGuid", patientGuid);

		}

		protected ISmartGroup GetActiveSmartGroup()
		{
			ISmartGroup smartGroup = null;
			Guid smartGroupGuid = Guid.Empty;

			IInformationItem stateItem = GetStateInformationItem();
			if (stateItem != null)
			{
				// A missing state item or GUID, or a GUID that matches no current smart group,
				// gives null.
				smartGroupGuid = stateItem.GetValueAsGuid("ActiveSmartGroupGuid", Guid.Empty);

				if (this.SmartGroups != null)
				{
					smartGroup = this.SmartGroups.FirstOrDefault(x => x.Guid == smartGroupGuid);
				}
			}

			return smartGroup;
		}

		protected virtual void MakeCompanyActive(ICompany company)
		{
			Guid companyGuid = Guid.Empty;

			if (company != null)
			{
				companyGuid = company.Guid;
			}

			// A null company writes Guid.Empty, which clears the active company. The group and
			// smart group versions below work the same way.
			SetActiveItemGuid("ActiveCompanyGuid", companyGuid);
		}

		protected virtual void MakeGroupActive(IGroup group)
		{
			Guid groupGuid = Guid.Empty;

			if (group != null)
			{
				groupGuid = group.Guid;
			}

			SetActiveItemGuid("ActiveGroupGuid", groupGuid);
		}

		protected virtual void MakeSmartGroupActive(ISmartGroup group)
		{
			Guid groupGuid = Guid.Empty;

			if (group != null)
			{
				groupGuid = group.Guid;
			}

			SetActiveItemGuid("ActiveSmartGroupGuid", groupGuid);
		}

		protected virtual void SetActiveItemGuid(string key, Guid guid)
		{
			// Both this and SetSelectedItemGuid write into the root's "ApplicationState" child,
			// under the given key.
			this.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false).SetValue(key, guid);
		}

		protected virtual void SetSelectedItemGuid(string key, Guid guid)
		{
			this.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false).SetValue(key, guid);
		}

		protected virtual void SelectLastSelectedItem()
		{
			// Without remembered selection, the home company is selected, if there is one.
			bool rememberLastSelection = (bool)GetSetting("RememberLastSelection", false);
			if (rememberLastSelection)
			{
				// The GUID comes from the value PrepareForClose saved. When it is empty, nothing
				// is selected and the current selections are not cleared.
				Guid mostRecentSelection = (Guid)GetSetting("MostRecentSelection", Guid.Empty);

				if (mostRecentSelection != Guid.Empty)
				{
					SelectItem(mostRecentSelection);
				}
			}
			else
			{
				ClearSelections();

				if (this.HomeCompanyItem != null)
				{
					SelectItem(this.HomeCompanyItem.Guid);
				}
			}
		}

		protected virtual void ClearSelections()
		{
		}

		protected virtual void MakeCurrentDeviceOrJobActive()
		{

		}

		protected virtual void MakeCurrentPatientActive()
		{

		}

		protected virtual void MakeCurrentDeviceActive()
		{

		}

		protected virtual void MakeCurrentGroupActive()
		{

		}

		protected virtual void MakeCurrentCompanyActive()
		{

		}

		protected int CurrentEdition()
		{
			int recentEdition = 0;

			// Defaults to 0 when the edition is missing or not an int.
			object edition = this.BindableItem_ApplicationState["RegisteredEdition"].Value;
			if (edition is int)
			{
				recentEdition = (int)edition;
			}

			return recentEdition;
		}

		protected IList<Guid> Import()
		{
			// A null file name is passed on unchanged in the import request.
			return Import(null);
		}

		protected bool ImportAllowed(string fileName)
		{
			bool allowed = false;
			

			string[] looseExtensions = { ".BD4", ".BD5", ".BD6", ".OBD" };
			string[] strictExtensions = { ".BD4", ".BD5", ".BD6", ".OBD" };

			int recentEdition = 0;
			if (BindableItem_ApplicationState != null)
			{
				object edition = this.BindableItem_ApplicationState["RegisteredEdition"].Value;
				if (edition is int)
				{
					recentEdition = (int)edition;
				}
			}

			// The extension is upper-cased before comparison, so ".bd5" and ".BD5" are treated
			// alike.
			string extension = Path.GetExtension(fileName).ToUpper();
			// For example, "scan.bd6" and "SCAN.BD6" both give ".BD6" and are allowed, while
			// "notes.txt" is refused.
			if (recentEdition == 22)
			{
				if (looseExtensions.Contains(extension))
				{
					allowed = true;
				}
			}
			else
			{
				if (strictExtensions.Contains(extension))
				{
					allowed = true;
				}
			}

			return allowed;
		}

		protected virtual IList<Guid> Import(string fileName)
		{
			IList<Guid> itemsImported = null;

			if (this.BindableItem_ApplicationState != null)
			{
				// The import GUID is cleared first, so that any value found afterwards must have
				// been set by this import.
				this.BindableItem_ApplicationState.InformationItem.SetValue("OrderImportGUID", Guid.Empty);
			}

			itemsImported = RequestImport(fileName);

			if (itemsImported != null)
			{
				DSFileType newFileType = DSFileType.Legacy;
				foreach (Guid guid in itemsImported)
				{
					IInformationItem importedItem = this.InformationManager.GetItem(guid);
					// Each imported item goes through the order handler, which ignores nulls and
					// types other than "Order".
					this.HandleImportedOrder(importedItem);

					// An imported item of type "OBD" marks the whole import as an order import.
					if (importedItem.GetValueAsString("FileType") == "OBD")
					{
						newFileType = DSFileType.Order;
					}
				}

				//check for additional imported orders
				if (this.BindableItem_ApplicationState != null)
				{
					// A follow-on order is only looked up when no imported item was itself an
					// order file.
					if (newFileType != DSFileType.Order)   // only checking order imports for now
					{
						Guid spawnedOrderImportGuid = (Guid)this.BindableItem_ApplicationState.InformationItem.GetValue("OrderImportGUID", Guid.Empty);
						if (spawnedOrderImportGuid != Guid.Empty)
						{
							IInformationItem additionalImportedItem = this.InformationManager.GetItem(spawnedOrderImportGuid);
							this.HandleImportedOrder(additionalImportedItem);
						}
					}
				}
			}

			return itemsImported;
		}

		private void HandleImportedOrder(IInformationItem importedItem)
		{
			if (importedItem != null)
			{
				if (importedItem.ItemType.Name == "Order")
				{
					OBLogger.WriteOBLog("Order imported", "Order item: " + importedItem, LogSeverityLevels.Debug);

					// A fresh order object from the host is filled from the imported item before
					// the reply is sent with code 0.
					IOrder orderItem = this.RequestOrderInstance();
					orderItem.GetOrderValuesFromInfoItem(importedItem);

					SendEmailReply(orderItem, 0);
				}
			}
		}

		protected virtual void AddCompany()
		{
			// "CreateCompany" alone is enough, while "DefaultDS6" also needs production mode.
			// Because && binds tighter than ||, this reads as A || (B && C).
			if (base.UserIsAuthorisedTo("CreateCompany") || this.Authoriser.IsAuthorisedTo("DefaultDS6") && this.IsProductionMode)
			{
				AddNewCompany(true);
			}
		}

		private Company AddNewCompany(bool showItemAdminDetails)
		{
			Company companyItem = null;
			// The counter is taken and saved before the company exists, so a company that is
			// abandoned later still uses up its number.
			int companyIndex = GetNextSiteCounter("Company");
			// The counter is zero-padded to four digits, so 7 gives "C0007" and 12345 gives
			// "C12345". The raw index is stored separately as CompanyIndex.
			string companyID = "C" + companyIndex.ToString("0000");
			companyItem = new Company();
			companyItem.HideDeceasedPatients = HideDeceasedPatients;
			companyItem.CreateInformationItem(Guid.NewGuid(), companyID);
			this.Companies.Add(companyItem);

			this.InformationManager.AddItem(this.CompaniesRootItem, companyItem.InformationItem);
			companyItem.InformationItem.AddAssociatedUser(this.Authoriser.User.Guid);
			companyItem.InformationItem.SetValue("CompanyIndex", companyIndex);

			// The company is added to Companies and under the root, tied to the current user, and
			// given its index before it is selected. Then either the details editor opens or the
			// item is saved at once.
			SelectItem(companyItem.Guid);
			if (showItemAdminDetails)
			{
				RequestShowItemAdminDetails(companyItem.Guid);
			}
			else
			{
				RequestSaveInformationItem(companyItem.InformationItem, true, true);
			}

			return companyItem;
		}

		public override bool ArrowBeforeNavigationItem
		{
			get { return false; }
		}

		public override bool ArrowAfterNavigationItem
		{
			get { return false; }
		}

		protected virtual void AddGroup()
		{
			// Groups take no site counter. Every new group starts with the ID "NewGroup" and
			// relies on the details editor for its name.
			Group groupItem = new Group();
			groupItem.HideDeceasedPatients = HideDeceasedPatients;
			groupItem.CreateInformationItem(Guid.NewGuid(), "NewGroup");
			this.Groups.Add(groupItem);

			this.InformationManager.AddItem(this.GroupsRootItem, groupItem.InformationItem);

			// The rebuild runs before the group is selected, so that the new group has a wrapper
			// to select.
			WrapCompaniesAndGroupsInViewableItems();
				  
			groupItem.InformationItem.AddAssociatedUser(this.Authoriser.User.Guid);

			SelectItem(groupItem.Guid);
			RequestShowItemAdminDetails(groupItem.Guid);
		}

		protected virtual IDevice AddDevice(PatientViewableItem patientViewableItem, out string documentType, bool showAdminDetails = true, bool quickCreateMode = false)
		{
			IDevice deviceItem = null;
			documentType = null;

			IDSPluginAction action = CreatePluginAction("RequestShowDeviceSelector");
			action.SetActionDataValue("QuickCreateMode", quickCreateMode);

			OnActionOccurred(new DSPluginActionEventArgs(action));

			// Only an "AddNew" answer creates a device. Any other answer, or a failure, returns
			// null with documentType null.
			if (action.Response.Result == ActionResult.Success)
			{
				string selectedActionType = action.Response.GetResponseDataValue("SelectedActionType", "") as string;

				if (selectedActionType == "AddNew")
				{
					string deviceTypeShortDisplayName = action.Response.GetResponseDataValue("DeviceTypeShortDisplayName", "NewDevice") as string;
					string deviceType = action.Response.GetResponseDataValue("SelectedDeviceType", "") as string;
					documentType = action.Response.GetResponseDataValue("DocumentType", null) as string;
					IList<string> deviceTypeParams = action.Response.GetResponseDataValue("DeviceTypeParameters", null) as IList<string>;
					IPatient patient = null;
					if (patientViewableItem != null)
					{
						patient = patientViewableItem.Patient;
					}

					// A null patient wrapper passes a null patient, which sends the device to the
					// unattached list.
					deviceItem = AddDevice(patient, deviceType, deviceTypeShortDisplayName, deviceTypeParams, showAdminDetails, documentType);
				}
			}

			return deviceItem;
		}

		public virtual IDevice AddDevice(IPatient patient, string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams, bool showAdminDetails = true, string documentType = null)
		{
			int newDeviceIndex = GetNextSiteCounter("Device");
			// Device IDs combine the short type name, today's date and the site counter. For
			// example, "ECG" on 5 March 2024 with counter 17 gives "ECG-20240305-D17".
			string deviceID = shortDeviceTypeDisplayName + "-" + DateTime.Now.ToString("yyyyMMdd") + "-D" + newDeviceIndex;
			bool addedToUnattached = false;

			Device deviceItem = new Device();

			deviceItem.CreateInformationItem(Guid.NewGuid(), deviceID);
			deviceItem.DeviceType = deviceType;

			// A null or dummy patient sends the device to the "Jobs with no company" dummy branch
			// instead.
			if (patient != null && !patient.IsDummyItem)
			{
				deviceItem.Parent = patient;
				patient.AddSubItem(deviceItem);
			}
			else
			{
				AddDeviceToUnattachedDeviceList(deviceItem);
				addedToUnattached = true;
			}

			// The rebuild runs before selecting, so that the new device has a wrapper for
			// SelectItem and FindViewableItem to find.
			WrapCompaniesAndGroupsInViewableItems();

			deviceItem.InformationItem.AddAssociatedUser(this.Authoriser.User.Guid);

			// The parameters are stored on the device before the plugins are told of it, so later
			// jobs can read them back.
			SetDeviceTypeParams(deviceItem.InformationItem, deviceTypeParams);

			if (SelectItem(deviceItem.Guid))
			{
				InformApplicationsDeviceAdded(deviceItem.InformationItem, true, deviceTypeParams);

				// In classic mode, or when the jobs level is hidden, a job is created with the
				// device because the user has no separate job node to add one to.
				if (this.HideJobsLevel || this.IsClassicMode)
				{
					DeviceViewableItem deviceViewableItem = this.FindViewableItem(deviceItem.Guid) as DeviceViewableItem;
					AddJob(deviceViewableItem, false, documentType);
				}

				if (showAdminDetails)
				{
					RequestShowItemAdminDetails(deviceItem.Guid);
				}
			}

			return deviceItem;
		}

		protected virtual void AddDevice()
		{
		}

		public virtual IDevice AddDevice(string deviceType, string shortDeviceTypeDisplayName, IList<string> deviceTypeParams)
		{
			return null;
		}

		public virtual void RemoveUnattachedDevices()
		{
			if (this.UnattachedDevicesDummyCompany != null)
			{
				if (this.Companies != null)
				{
					// The dummy company is found in Companies by GUID and removed there and from
					// the root item. Clearing both fields lets the next unattached device recreate
					// them.
					ICompany item = this.Companies.FirstOrDefault(x => x.Guid == this.UnattachedDevicesDummyCompany.Guid);
					if (item != null)
					{
						this.Companies.Remove(item);
					}
				}

				if (this.CompaniesRootItem != null)
				{
					this.CompaniesRootItem.RemoveItem(this.UnattachedDevicesDummyCompany.InformationItem);
				}

				UnattachedDevicesDummyPatient = null;
				UnattachedDevicesDummyCompany = null;
			}
		}

		public virtual void CheckUnattachedDevices()
		{
			if (this.UnattachedDevicesDummyPatient != null)
			{
				IList<IInformationItemFillable> itemsToRemove = new List<IInformationItemFillable>();

				// Devices whose stored parent is no longer the dummy patient have been attached
				// elsewhere, so they are dropped from the dummy list.
				foreach (IInformationItemFillable child in this.UnattachedDevicesDummyPatient.SubItems.Values)
				{
					// A device stays only while its information item's parent is the dummy
					// patient. A device with no parent is also dropped.
					if ((child.InformationItem.Parent == null) || (child.InformationItem.Parent.Guid != this.UnattachedDevicesDummyPatient.Guid))
					{
						itemsToRemove.Add(child);
					}
				}

				foreach (IInformationItemFillable device in itemsToRemove)
				{
					this.UnattachedDevicesDummyPatient.RemoveSubItem(device);
				}

				// When the last device leaves the dummy patient, both the dummy patient and the
				// dummy company are removed.
				if (this.UnattachedDevicesDummyPatient.SubItems.Count <= 0)
				{
					RemoveUnattachedDevices();
				}
			}
		}

		protected virtual void AddDeviceToUnattachedDeviceList(Device device)
		{
			if (this.UnattachedDevicesDummyCompany == null)
			{
				this.UnattachedDevicesDummyCompany = new Company();
				// Fixed GUIDs let the dummy company and patient be found and replaced across
				// rebuilds. Persist = false keeps them out of storage.
				IInformationItem unattachedDevicesDummyCompanyInformationItem = this.UnattachedDevicesDummyCompany.CreateInformationItem(new Guid("C6AFE08B-0770-4B85-BEDB-3298BCD91424"), "");
				this.UnattachedDevicesDummyCompany.Name = GetTranslation(10500, "Jobs with no company");
				this.UnattachedDevicesDummyCompany.IsDummyItem = true;
				// The dummy company goes under the real Companies root, then its Persist flag is
				// cleared. The dummy patient is attached only to the dummy company.
				this.InformationManager.AddItem(this.CompaniesRootItem, unattachedDevicesDummyCompanyInformationItem);
				unattachedDevicesDummyCompanyInformationItem.Persist = false;
			}

			if (this.UnattachedDevicesDummyPatient == null)
			{
				this.UnattachedDevicesDummyPatient = new Patient();
				IInformationItem unattachedDevicesDummyPatientInformationItem = this.UnattachedDevicesDummyPatient.CreateInformationItem(new Guid("F3E70F39-5C98-4EE3-ABD1-887F6F609760"), "");
				this.UnattachedDevicesDummyPatient.LastName = GetTranslation(10501, "Jobs with no patient");
				this.UnattachedDevicesDummyPatient.IsDummyItem = true;
				unattachedDevicesDummyPatientInformationItem.Persist = false;
				this.UnattachedDevicesDummyPatient.Parent = this.UnattachedDevicesDummyCompany;
				this.UnattachedDevicesDummyCompany.AddSubItem(this.UnattachedDevicesDummyPatient);
			}

			device.Parent = this.UnattachedDevicesDummyPatient;
			this.UnattachedDevicesDummyPatient.AddSubItem(device);

			// The dummy patient is selected so that the view moves to the "Jobs with no patient"
			// branch where the device now sits.
			SelectItem(this.UnattachedDevicesDummyPatient.Guid);
		}

		protected virtual void InformApplicationsDeviceAdded(IInformationItem deviceItem, bool addedThroughUI, IList<string> deviceTypeParams)
		{
			foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
			{
				// Each plugin builds its own action, and the responses are not read, so one
				// plugin's failure does not stop the others.
				IDSPluginAction action = plugin.CreateAction("InformDeviceAdded");
				action.Source = this.Name;
				action.SetActionDataValue("AddedExplicitly", addedThroughUI);
				action.SetActionDataValue("DeviceGUID", deviceItem.Guid);
				action.SetActionDataValue("DeviceTypeParameters", deviceTypeParams);

				plugin.PerformAction(action);
			}
		}

		/// <summary>
		/// Returns the current value and stores value + 1, so the first call for a new name returns
		/// 0. The counters item is saved at once so that the next ID is unique even if nothing else
		/// is saved.
		/// </summary>
		protected virtual int GetNextSiteCounter(string counterName)
		{
			int counterValue = 0;
			IInformationItem counterItem = this.InformationManager.SiteRootItem.GetItem("Counters", "Counters", false);
			if (counterItem == null)
			{
				counterItem = this.InformationManager.AddItem(this.InformationManager.SiteRootItem, "Counters", "Counters");
			}
			else
			{
				// Clearing PropertiesPopulated makes the next read fetch the stored value again
				// instead of a cached one. A cached value could reuse a number already taken
				// elsewhere.
				counterItem.PropertiesPopulated = false;
			}

			if (counterItem != null)
			{
				counterValue = counterItem.GetValueAsInt(counterName, 0);
				// For example, a stored value of 41 returns 41 and stores 42.
				counterItem.SetValue(counterName, counterValue + 1);
				this.RequestSaveInformationItem(counterItem, false, true);
			}

			return counterValue;
		}

		protected virtual void SetDeviceTypeParams(IInformationItem deviceItem, IList<string> deviceTypeParams)
		{
			if (deviceItem != null)
			{
				string deviceTypeParamsString = null;

				if (deviceTypeParams != null)
				{
					// For example, ["A", "B"] is stored as "A//B". A null list leaves any stored
					// value in place.
					deviceTypeParamsString = string.Join("//", deviceTypeParams);
					deviceItem.SetValue("DeviceTypeParameters", deviceTypeParamsString);
				}
			}
		}

		protected virtual IList<string> GetDeviceTypeParams(IInformationItem deviceItem)
		{
			IList<string> ret = null;

			if (deviceItem != null)
			{
				string paramsString = deviceItem.GetValueAsString("DeviceTypeParameters", null);
				if (!string.IsNullOrEmpty(paramsString))
				{
					// Splitting drops empty pieces, so "A//B" gives ["A", "B"] and "A////B" gives
					// the same. An empty or missing value returns null.
					ret = new List<string>(paramsString.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries));
				}
			}

			return ret;
		}

		protected virtual IInformationItem AddJob(bool addedExplicitlyByUser)
		{
			// Returns null in this class. Subclasses that add a job to the current selection
			// override it.
			return null;
		}

		protected virtual IInformationItem AddJob(DeviceViewableItem deviceViewableItem, bool addedExplicitlyByUser, string documentType = null, bool quickCreate = false, bool openJobEditorWhenFinished = true)
		{
			IInformationItem newJobInformationItem = null;

			if (deviceViewableItem != null)
			{
				Job newJob = new Job();

				int jobIndex = GetNextSiteCounter("Job");
				// Job IDs extend the device ID. For example, device "ECG-20240305-D17" with job
				// counter 3 gives "ECG-20240305-D17-J3".
				string jobID = deviceViewableItem.Device.ID + "-J" + jobIndex;
				newJob.CreateInformationItem(Guid.NewGuid(), jobID);
				newJob.InitialCreationDate = DateTime.Now;

				// The device is expanded before the job is added, so the new job is visible once
				// the tree is rebuilt.
				deviceViewableItem.IsExpanded = true;

				deviceViewableItem.Device.AddSubItem(newJob);
				newJob.Parent = deviceViewableItem.Device;
				newJob.InformationItem.SetValue("JobIndex", jobIndex);
				// The job records its index and the DataStation version alongside its ID.
				newJob.InformationItem.SetValue("DataStationVersion", this.DataStationVersion);

				newJob.InformationItem.AddAssociatedUser(this.Authoriser.User.Guid);

				WrapCompaniesAndGroupsInViewableItems();

				// A job added implicitly leaves the device selected. Either way the job is then
				// selected so that plugins are told about it, and only if that selection succeeds.
				if (addedExplicitlyByUser)
				{
					SelectItem(newJob.Guid);
					if (openJobEditorWhenFinished)
					{
						RequestShowItemAdminDetails(newJob.Guid);
					}
				}
				else
				{
					// re-select the device instead of the job
					SelectItem(deviceViewableItem.ItemGUID);
				}

				// The device's stored parameters are sent with the job notification, so plugins
				// get the same parameters the device was created with.
				IList<string> deviceTypeParameters = GetDeviceTypeParams(deviceViewableItem.InformationItem);

				if (SelectItem(newJob.Guid))
				{
					InformApplicationsJobAdded(newJob.InformationItem, addedExplicitlyByUser, deviceTypeParameters, documentType, quickCreate);
				}

				newJobInformationItem = newJob.InformationItem;
			}

			return newJobInformationItem;
		}

		protected virtual void AddPatient()
		{
		}

		protected virtual Guid AddPatient(CompanyViewableItem companyViewableItem)
		{

			Guid patientGuid = Guid.Empty;

			// The dummy company is refused. The permission rule matches the one that shows "Add
			// Patient" in the company menu, and Guid.Empty is returned whenever nothing is
			// created.
			if (companyViewableItem != null && !companyViewableItem.Company.IsDummyItem)
			{
				if ((base.UserIsAuthorisedTo("CreatePatient-AllCompanies"))
					|| (base.UserIsAuthorisedToWhenAssociated("CreatePatient-OwnCompany", companyViewableItem.InformationItem))
					|| (base.UserIsAuthorisedTo("DefaultDS6")))
				{
					Patient newPatient = new Patient();

					int patientIndex = GetNextSiteCounter("Patient");
					// Patient IDs extend the company ID. For example, company "C0007" with patient
					// counter 42 gives "C0007-P42".
					string patientID = companyViewableItem.Company.ID + "-P" + patientIndex;
					newPatient.CreateInformationItem(Guid.NewGuid(), patientID);

					companyViewableItem.Company.AddSubItem(newPatient);
					newPatient.Parent = companyViewableItem.Company;

					newPatient.InformationItem.AddAssociatedUser(this.Authoriser.User.Guid);
					newPatient.InformationItem.SetValue("PatientIndex", patientIndex);

					WrapCompaniesAndGroupsInViewableItems();
					// RefreshItem after the rebuild gives the new patient's wrapper its context
					// menu and tasks, and sets its group membership.
					RefreshItem(newPatient.InformationItem);

					SelectItem(newPatient.Guid);

					patientGuid = newPatient.Guid;
				}
			}

			return patientGuid;
		}

		protected virtual void InformApplicationsJobAdded(IInformationItem deviceItem, bool addedThroughUI, IList<string> deviceTypeParameters, string documentType, bool quickCreate)
		{

			// The first parameter receives the new job's information item, and its GUID is sent as
			// "JobGUID". Each plugin gets its own action, and the responses are ignored.
			foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
			{
				IDSPluginAction action = plugin.CreateAction("InformJobAdded");
				action.Source = this.Name;
				action.SetActionDataValue("AddedExplicitly", addedThroughUI);
				action.SetActionDataValue("JobGUID", deviceItem.Guid);
				action.SetActionDataValue("DeviceTypeParameters", deviceTypeParameters);
				action.SetActionDataValue("DocumentType", documentType);
				action.SetActionDataValue("QuickCreate", quickCreate);

				plugin.PerformAction(action);
			}
		}

		protected virtual bool ConfirmAndDeleteItem(IInformationItem itemToDelete)
		{
			bool deleted = false;

			if (itemToDelete != null)
			{
				// Items in use are refused before the confirmation prompt. The default button is
				// Cancel.
				if (itemToDelete.IsEngaged)
				{
					// For example, a busy item shown as "Job 5" gives "Cannot delete Job 5 while
					// it is in use". No confirmation is asked and false is returned.
					MessageBox.Show(GetTranslation(20042, "Cannot delete %item% while it is in use").Replace("%item%", itemToDelete.SimpleDisplayString), GetTranslation(20016, "Delete Item"), MessageBoxButton.OK, MessageBoxImage.Warning);
					return false;
				}

				if (MessageBox.Show(GetTranslation(20020, "Are you sure you wish to delete %item%?").Replace("%item%", itemToDelete.SimpleDisplayString), GetTranslation(20016, "Delete Item"), MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
				{
					// Children are marked deleted first, then the item itself, and the parent is
					// saved last. An item with no parent is not marked deleted, yet it still
					// reports success and rebuilds the list.
					IInformationItem parentItem = itemToDelete.Parent;

					if (parentItem != null)
					{
						DeleteSubItemsAndRefreshTasks(itemToDelete);

						itemToDelete.IsDeleted = true;

						this.RequestSaveInformationItem(parentItem, true, true);
					}

					deleted = true;
				}
			}

			if (deleted)
			{
				WrapCompaniesAndGroupsInViewableItems();
			}

			return deleted;
		}

		protected bool ItemIsHomeCompanyItem(Guid selectedItemGuid)
		{
			bool ret = false;

			// Guid.Empty never matches, even when no home company is set.
			if ((selectedItemGuid != Guid.Empty) && (this.HomeCompanyItem != null) && (selectedItemGuid == this.HomeCompanyItem.Guid))
			{
				ret = true;
			}

			return ret;
		}

		void DeleteSubItemsAndRefreshTasks(IInformationItem itemToDelete)
		{
			// ToList takes a copy so that marking children deleted cannot disturb the enumeration.
			// Only children whose sub-items are already loaded are recursed into.
			foreach (IInformationItem childInformationItem in itemToDelete.SubItems.Values.ToList())
			{
				if (childInformationItem.SubItemsPopulated)
				{
					DeleteSubItemsAndRefreshTasks(childInformationItem);
				}

				childInformationItem.IsDeleted = true;
			}

			// Each level is saved after its children are marked, so the recursion saves from the
			// deepest loaded level upwards, and each level's wrappers are refreshed.
			this.RequestSaveInformationItem(itemToDelete, true, true);

			RefreshItem(itemToDelete);
		}

		protected virtual void companiesRootItem_InformationItemAdded(object sender, InformationItemAddedEventArgs e)
		{
			Company company = new Company();
			company.HideDeceasedPatients = HideDeceasedPatients;
			company.FromInformationItem(e.AddedItem, UpdatingMode.All);
			Companies.Add(company);

			// The added company is recorded at once, but the list rebuild is queued on the
			// dispatcher so that it runs after the current change completes.
			this.Dispatcher.BeginInvoke(new Action(this.RefreshLists));
		}

		protected void RefreshAfterImport(IList<Guid> importedItemGUIDs)
		{
			if ((importedItemGUIDs != null) && (importedItemGUIDs.Count > 0))
			{
				// The lists are rebuilt first, and then only the first imported GUID is selected
				// in the navigation.
				RefreshLists();

				RequestSelectItemInNavigation(importedItemGUIDs[0]);
			}
		}

		protected IList<Guid> ImportSingleFile(string fileName)
		{
			IList<Guid> itemsImported = null;

			if (ImportAllowed(fileName))
			{
				itemsImported = Import(fileName);
			}
			else
			{
				// Refused file types show an error message and return null, with no import request
				// made.
				MessageBox.Show("Cannot import file of this type: " + fileName, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			return itemsImported;
		}

		protected bool StoreFileData(string fileName, DragEventArgs e)
		{
			bool success = false;

			try
			{
				// The dragged data must be a MemoryStream under "FileContents". Anything else
				// throws, which is logged and returns false.
				MemoryStream ms = (System.IO.MemoryStream)(e.Data.GetData("FileContents", true));
				byte[] allBytes = new byte[ms.Length];
				ms.Position = 0;
				ms.Read(allBytes, 0, (int)ms.Length);

				// FileMode.Create overwrites any existing file of the same name. Success is judged
				// by the file existing afterwards.
				FileStream fs = new FileStream(fileName, FileMode.Create);
				fs.Write(allBytes, 0, allBytes.Length);
				fs.Close();
				
				FileInfo info = new FileInfo(fileName);
				if (info.Exists)
				{
					success = true;
				}
			}
			catch (Exception ex)
			{
				OBLogger.WriteOBLog("Drag and drop from Outlook", ex.Message, LogSeverityLevels.Error);
			}


			return success;
		}

		protected bool DeleteFile(string fileName)
		{
			bool success = true;

			// A null or empty name, or a file that does not exist, counts as success.
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
				}
				catch (Exception ex)
				{
					OBLogger.WriteOBLog("Drag and drop from Outlook", ex.Message, LogSeverityLevels.Error);
					success = false;
				}
			}

			return success;
		}

		protected string FileNameFromFileGroupDescriptor(Stream stream)
		{
			string fileName = string.Empty;

			if (stream != null)
			{
				StringBuilder filename = new StringBuilder("");

				byte[] fgd = new byte[512];
				// Up to 512 bytes are read, and the stream is closed once the name has been read.
				stream.Read(fgd, 0, 512);

				// The name is read as single-byte characters from a fixed offset of the
				// descriptor, stopping at the first zero byte or the end of the 512-byte buffer.
				for (int i = 76; i < fgd.Length && fgd[i] != 0; i++)
				{
					filename.Append(Convert.ToChar(fgd[i]));
				}

				stream.Close();

				// Invalid characters become spaces, and GetFileName strips any directory parts.
				// This keeps the result inside the temp folder. "." and ".." become empty, which
				// yields the temp folder path itself.
				string descriptorName = filename.ToString().Replace('?', ' ');
				foreach (char invalidChar in Path.GetInvalidPathChars())
				{
					descriptorName = descriptorName.Replace(invalidChar, ' ');
				}

				descriptorName = Path.GetFileName(descriptorName);
				if (descriptorName == "." || descriptorName == "..")
				{
					descriptorName = string.Empty;
				}

				// For example, a descriptor name "..\report.msg" passes the character check
				// unchanged and GetFileName keeps "report.msg", which is then joined to the temp
				// folder path.
				fileName = System.IO.Path.Combine(Path.GetTempPath(), descriptorName);
			}

			return fileName;
		}

		protected GroupViewableItem GroupItemFromContainer(object sender, ContentControl item)
		{
			GroupViewableItem groupVI = null;

			ItemsControl ic = sender as ItemsControl;
			if (ic != null && item != null)
			{
				// The container is mapped back to its data item. Null is returned when the sender
				// is not an ItemsControl, the container is null, or the item is not a group
				// wrapper. The three overloads below follow the same pattern.
				groupVI = ic.ItemContainerGenerator.ItemFromContainer(item) as GroupViewableItem;
			}

			return groupVI;
		}

		protected GroupViewableItem GroupItemFromContainer(object sender, ItemsControl item)
		{
			GroupViewableItem groupVI = null;
						
			ItemsControl ic = sender as ItemsControl;

			if (ic != null && item != null)
			{
				groupVI = ic.ItemContainerGenerator.ItemFromContainer(item) as GroupViewableItem;
			}

			return groupVI;
		}

		protected CompanyViewableItem CompanyItemFromContainer(object sender, ContentControl item)
		{
			CompanyViewableItem companyVI = null;

			ItemsControl ic = sender as ItemsControl;
			if (ic != null && item != null)
			{
				companyVI = ic.ItemContainerGenerator.ItemFromContainer(item) as CompanyViewableItem;
			}

			return companyVI;
		}

		protected CompanyViewableItem CompanyItemFromContainer(object sender, ItemsControl item)
		{
			CompanyViewableItem companyVI = null;

			ItemsControl ic = sender as ItemsControl;
			if (ic != null && item != null)
			{
				companyVI = ic.ItemContainerGenerator.ItemFromContainer(item) as CompanyViewableItem;
			}

			return companyVI;
		}
		 
		protected T ItemFromContainer<T>(object sender, DragEventArgs e)
		{
			object item = null;

			ItemsControl ic = sender as ItemsControl;
			if (ic != null)
			{
				// The element under the drop supplies the DataContext, which is mapped to its
				// container. The container, not the data item, is returned when it is a T, and
				// otherwise default(T).
				FrameworkElement fe = (System.Windows.FrameworkElement)e.OriginalSource;
				item = ic.ItemContainerGenerator.ContainerFromItem(fe.DataContext);
			}


			if (item is T)
			{
				return (T)item;
			}

			return default(T);
		}

		protected void AddPatientToGroup(GroupViewableItem group, PatientViewableItem patient)
		{
			if (!PatientIsAmemberOfTheGroup(group, patient))
			{
				// The grouped-patient entry is named after the patient GUID. Together with the
				// membership check above, this means a patient is added to a group at most once.
				IInformationItem groupPatientItem = base.InformationManager.CreateNewItem(patient.InformationItem.Guid.ToString(), "GroupedPatient");
				// The entry stores the patient GUID, which PatientIsAmemberOfTheGroup compares on
				// later checks. Only the group is saved, and only that patient's group list is
				// recomputed.
				groupPatientItem.SetValue("PatientGuid", patient.InformationItem.Guid);

				base.InformationManager.AddItem(group.InformationItem, groupPatientItem);

				RequestSaveInformationItem(group.InformationItem, true);

				PopulateGroupsBelongedTo(patient.Patient);
			}
		}

		protected void MovePatientToCompany(CompanyViewableItem company, PatientViewableItem patient)
		{
			if ((company != null) && (patient != null))
			{
				// Moves are only between two different companies. A patient shown under a group is
				// not moved by this method.
				if ((patient.ParentItem != null) && (company != patient.ParentItem) && (patient.ParentItem is CompanyViewableItem))
				{
					bool allowMove = false;

					if (this.Authoriser.IsAuthorisedTo("MovePatientToAnotherCompany"))
					{
						allowMove = true;
					}
					else if (this.Authoriser.IsAuthorisedTo("DefaultDS6"))
					{
						// Without the explicit permission, the DefaultDS6 role can move patients
						// only when started with -allowMovePatients.
						string[] commandLineArgs = Environment.GetCommandLineArgs();
						if (RalleRexUtils.CommandLineContains("-allowMovePatients", commandLineArgs))
						{
							allowMove = true;
						}
					}

					if (allowMove)
					{
						if (MessageBox.Show("Move '" + patient.Header + "' from '" + patient.ParentItem.Header + "' to '" + company.Header + "'?", "Move Patient", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
						{
							// Membership walks the parent chain, so a patient already under this
							// company in its stored data is left where it is.
							if (!PatientIsAMemberOfTheCompany(company, patient))
							{
								OBLogger.WriteOBLog("Moving Patient", "Moving patient " + patient.ItemGUID + " from company " + patient.ParentItem.ItemGUID + " to company " + company.ItemGUID, LogSeverityLevels.Information);

								// move the underlying information item
								patient.InformationItem.Parent.RemoveItem(patient.InformationItem);
								company.InformationItem.AddItem(patient.InformationItem);
								patient.InformationItem.Parent = company.InformationItem;

								// move the underlying viewable item's patient
								patient.Patient.Parent.RemoveSubItem(patient.Patient);
								patient.Patient.Parent = company.Company;

								// move the underlying viewable item
								patient.ParentItem.SubItems.Remove(patient);
								company.SubItems.Add(patient);
								patient.ParentItem = company;

								// Both items are marked changed, and only the company is saved.
								// The patient's new parent travels with that save.
								company.InformationItem.IsChanged = true;
								patient.InformationItem.IsChanged = true;

								RequestSaveInformationItem(company.InformationItem, true);

								OBLogger.WriteOBLog("Patient Moved", "", LogSeverityLevels.Debug);
							}
						}
					}
				}
			}

		}

		private bool PatientIsAmemberOfTheGroup(GroupViewableItem group, PatientViewableItem patient)
		{
			bool isMember = false;

			if ((group != null) && (patient != null))
			{
				// The group item is enumerated for its children, and only "GroupedPatient" entries
				// are compared by their "PatientGuid" value.
				foreach (IInformationItem itm in ((IInformationItem)group.InformationItem).Where(x => x.ItemType.Name == "GroupedPatient"))
				{
					if (itm.GetValueAsGuid("PatientGuid", Guid.Empty) == patient.InformationItem.Guid)
					{
						isMember = true;
						break;
					}
				}
			}

			return isMember;
		}

		private bool PatientIsAMemberOfTheCompany(CompanyViewableItem company, PatientViewableItem patient)
		{
			bool isMember = false;

			if ((company != null) && (patient != null))
			{
				IInformationItem item = patient.InformationItem;
				// Walks up the parent chain, so the patient also counts as a member when the
				// company is any ancestor, not only the direct parent.
				while (item != null)
				{
					if (item.Guid == company.ItemGUID)
					{
						isMember = true;
						break;
					}

					item = item.Parent;
				}
			}

			return isMember;
		}

		protected virtual void InformationManager_InformationItemChangedExternally(object sender, InformationItemChangedEventArgs e)
		{
			// Either list may be null. Only the listed item types are reloaded, and other changes
			// are ignored.
			IList<IInformationItem> changed = e.ChangedItems;
			IList<IInformationItem> subItemsChanged = e.ItemsWithChangedSubItems;
			bool refreshLists = false;
			bool updateTargets = false;

			if (changed != null)
			{
				foreach (IInformationItem item in changed)
				{
					string itemType = item.ItemType.Name;

					// Changed properties alone only reload the items. The full list refresh is
					// queued only when sub-items were added or removed.
					if ((itemType == "Companies") || ((itemType == "Groups")) || (itemType == "Company") || (itemType == "Patient")
						|| (itemType == "Device") || (itemType == "Job"))
					{
						item.EnsurePropertiesArePopulated(false, true);
						updateTargets = true;
					}

				}
			}

			if (subItemsChanged != null)
			{
				foreach (IInformationItem item in subItemsChanged)
				{
					string itemType = item.ItemType.Name;

					if ((itemType == "Companies") || ((itemType == "Groups")) || (itemType == "Company") || (itemType == "Patient")
						|| (itemType == "Device") || (itemType == "Job"))
					{
						item.EnsurePropertiesArePopulated(false, true);
						refreshLists = true;
					}

				}
			}

			if (refreshLists)
			{
				OBLogger.WriteOBLog("Change Notification", "'Refresh Lists' invoked", LogSeverityLevels.Debug);

				this.Dispatcher.BeginInvoke(new Action(this.RefreshLists));
			}
			else if (updateTargets)
			{
				// A property-only change reloads the items and writes a log line, but triggers no
				// list refresh.
				OBLogger.WriteOBLog("Change Notification", "'Update binding targets' invoked - (suppressed)", LogSeverityLevels.Debug);
				 
			}
		}

		protected virtual void ApplicationInformationPluginManager_RequestSelectedViewableItemsRefresh(object sender, ViewableItemsRefreshEventArgs e)
		{
		}

		protected virtual void ShowItemAdminDetailsExecute(object sender, ExecutedRoutedEventArgs e)
		{
			IViewableItem viewableItem = e.Parameter as IViewableItem;
			if (viewableItem != null)
			{
				if (CheckCanShowAdminDetailsForItem(viewableItem.InformationItem))
				{
					RequestShowItemAdminDetails(viewableItem.ItemGUID);
				}
			}
		}

		protected virtual void ShowItemAdminDetailsCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			IViewableItem viewableItem = e.Parameter as IViewableItem;

			if (viewableItem != null)
			{
				// When the parameter is not a viewable item, CanExecute keeps its default of
				// false.
				e.CanExecute = CheckCanShowAdminDetailsForItem(viewableItem.InformationItem);
			}
		}

		protected virtual void OpenViewableItemNotesExecute(object sender, ExecutedRoutedEventArgs e)
		{
			IViewableItem viewableItem = e.Parameter as IViewableItem;
			if (viewableItem != null)
			{
                // The notes view opens for the item's GUID with an empty second GUID.
                OnRequestNotesView(viewableItem.ItemGUID, Guid.Empty);
			}
		}

		protected virtual void OpenViewableItemNotesCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			IViewableItem viewableItem = e.Parameter as IViewableItem;

			if (viewableItem != null)
			{
				e.CanExecute = CheckCanShowNoteForItem(viewableItem.InformationItem);
			}
		}
		protected virtual bool CheckCanShowAdminDetailsForItem(IInformationItem item)
		{
			// Defaults to true for null, dummy items and types other than Company, Device and Job.
			// Device and job rights are checked against the owning patient.
			bool canShowAdminDetails = true;

			if ((item != null) && (item.GetValueAsBool("IsDummyItem", false) == false))
			{
				if (item.ItemType.Name == "Company")
				{
					canShowAdminDetails = ((base.UserIsAuthorisedTo("ReadAll-Company-Information"))
						|| (base.UserIsAuthorisedToWhenAssociated("ReadOwn-Company-Information", item))
						|| (base.UserIsAuthorisedTo("DefaultDS6")));
				}

				else if (item.ItemType.Name == "Device")
				{
					IInformationItem ancestor = item.FindAncestorOfType("Patient");
					canShowAdminDetails = ((base.UserIsAuthorisedTo("ReadAll-Patient-DeviceInformation"))
						|| (base.UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-DeviceInformation", ancestor))
						|| (base.UserIsAuthorisedTo("DefaultDS6")));
				}
				else if (item.ItemType.Name == "Job")
				{
					IInformationItem ancestor = item.FindAncestorOfType("Patient");
					canShowAdminDetails = ((base.UserIsAuthorisedTo("ReadAll-Patient-JobInformation"))
						|| (base.UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-JobInformation", ancestor))
						|| (base.UserIsAuthorisedTo("DefaultDS6")));
				}                    
			}


			return canShowAdminDetails;
		}

		protected virtual bool CheckCanShowNoteForItem(IInformationItem item)
		{
			bool canShowNotes = false;

			// Notes can be shown only for real Job items.
			if ((item != null) && (item.GetValueAsBool("IsDummyItem", false) == false) && (item.ItemType.Name == "Job"))
			{
				canShowNotes = ((base.UserIsAuthorisedTo("ViewNote-All"))
					|| (base.UserIsAuthorisedTo("DefaultDS6"))
					|| (base.UserIsAuthorisedTo("ViewNote-Own")));
			}

			return canShowNotes;
		}

		protected virtual bool OpenDefaultDocumentForDevice(IInformationItem informationItem)
		{
			bool success = false;

			// The wait cursor is restored on every path through this method except an exception.
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.Wait;

			string reportFailureDescription = "";

			if (informationItem != null)
			{
				OBLogger.WriteOBLog("Default Document", "Search AppInfoPlugins for default Document for: " + informationItem, LogSeverityLevels.Debug);

				foreach (IDSPlugin plugin in this.ApplicationInformationPluginManager.Plugins)
				{
					// Plugins are asked in order. A success does not end the loop by itself; only
					// StopSearch does, so later plugins may still be asked after one succeeds.
					IDSPluginActionResponse response = FindDefaultDocument(plugin, informationItem);

					if (response != null)
					{                                                                             
						if (response.Result == ActionResult.Success)
						{
							success = true;
						}
						else
						{
							string userFailureMsg = response.GetResponseDataValue("UserFailureMessage", "") as string;
							if (!string.IsNullOrEmpty(userFailureMsg))
							{
								reportFailureDescription = userFailureMsg;
							}
						}

						// A plugin can end the search by setting StopSearch, even after a failure.
						// The last non-empty failure message is the one shown.
						if ((bool)response.GetResponseDataValue("StopSearch", false))
						{
							break;
						}
					}
				}

				if (!success)
				{
					OBLogger.WriteOBLog("Default Document Failed", "Failed to find default Document for: " + informationItem, LogSeverityLevels.Debug);

					if (!string.IsNullOrEmpty(reportFailureDescription))
					{
						// The failure message is shown only when no plugin succeeded and at least
						// one gave a non-empty message.
						MessageBox.Show(reportFailureDescription);
					}
				}				
			}

			this.Cursor = oldCursor;

			return success;
		}

		private IDSPluginActionResponse FindDefaultDocument(IDSPlugin appInfoPlugin, IInformationItem informationItem)
		{
			IDSPluginActionResponse ret = null;

			IDSPluginAction action = appInfoPlugin.CreateAction("OpenDefaultDocument");
			action.Source = this.Name;

			// Job items, compared case-insensitively by type name, send "JobGUID". Every other
			// item sends "DeviceGUID".
			if (String.Compare(informationItem.ItemTypeName, "Job", StringComparison.OrdinalIgnoreCase) == 0)
			{
				action.SetActionDataValue("JobGUID", informationItem.Guid);
				ret = appInfoPlugin.PerformAction(action);
			}
			else
			{
				action.SetActionDataValue("DeviceGUID", informationItem.Guid);
				ret = appInfoPlugin.PerformAction(action);
			}

			return ret;
		}

		private static T GetAppSetting<T>(ApplicationSettings applicationSettings, string setting, object defaultValue)
		{
			// A user setting overrides the machine setting. An empty value falls back to the
			// default, and other values are converted with the invariant culture.
			T result = (T)defaultValue;
			string configValue = applicationSettings.GetUserSetting(setting);

			if (string.IsNullOrEmpty(configValue))
			{
				configValue = applicationSettings.GetMachineSetting(setting);
			}

			if (!string.IsNullOrEmpty(configValue))
			{
				// For example, a blank user value and a machine value of "True" read as bool give
				// true.
				result = (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(configValue);
			}

			return result;
		}

		private string GetDBConnectionInfo()
		{
			string serverDBConnection = string.Empty;

			IDSPluginAction action = new DSPluginAction("GetDBConnectionInfo");
			OnActionOccurred(new DSPluginActionEventArgs(action));

			// A failed request or an empty answer gives an empty string.
			if (action.Response.Result == ActionResult.Success)
			{
				serverDBConnection = action.Response.GetResponseDataValue("ServiceDBConnectionInfo", string.Empty) as string;
			}

			return serverDBConnection;
		}

		protected virtual void Synchronize()
		{
			ApplicationSettings applicationSettings = new ApplicationSettings("DSFrameworkManager.config");
			string sqlConnServerHost = string.Empty;
			string sqlConnServerDatabase = string.Empty;
			bool connectToSqlCe = GetAppSetting<bool>(applicationSettings, "ConnectToSqlCe", false);

			//check user authorisation
			if (!UserIsAuthorisedTo("Synchronize-Databases"))
			{
				MessageBox.Show("Please ask your system administrator to get the synchronization permission.");
				return;
			}

			// Only server mode opens the dialog. When ConnectToSqlCe is set, the user is told to
			// specify the server database instead.
			if(!connectToSqlCe)
			{
				string serverDBConnection = GetDBConnectionInfo();

				if (!string.IsNullOrEmpty(serverDBConnection))
				{
					// The connection info is expected as "host:database". Any other number of
					// parts leaves both host and database empty.
					string[] connectionInfo = serverDBConnection.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
					// For example, "hostA:dbA" gives host "hostA" and database "dbA", while
					// "hostA:1433:dbA" has three parts and leaves both empty.
					if (connectionInfo.Length == 2)
					{
						sqlConnServerHost = connectionInfo[0];
						sqlConnServerDatabase = connectionInfo[1];
					}
				}

				string SqlCeFile = GetAppSetting<string>(applicationSettings, "SqlServerCeFile", string.Empty);
				Guid authCurrentUserSid = this.Authoriser.User.Guid;
				string authCurrentUserUserDisplayName = this.Authoriser.User.UserDisplayName;

				IInformationItem clientDBGuidContainerItem = this.InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
				// The client database GUID is read from the root's application state and written
				// back after the dialog, so the same client identity is reused.
				Guid clientGuid = clientDBGuidContainerItem.GetValueAsGuid("ClientDatabaseGuid", Guid.Empty);

				try
				{
					ObSyncMng.ObSyncMng obSyncMngWindow = new ObSyncMng.ObSyncMng(sqlConnServerHost, sqlConnServerDatabase, SqlCeFile, authCurrentUserSid, authCurrentUserUserDisplayName, clientGuid);
					EventHandler<TranslationEventArgs> translate = new EventHandler<TranslationEventArgs>(syncLib_RequestTranslation);
					obSyncMngWindow.RequestTranslation += translate;
					obSyncMngWindow.CurrentUserConfigFolder = Path.GetDirectoryName(applicationSettings.CurrentUserConfigFilePath);
					obSyncMngWindow.IncludeAttachments = (bool)GetSettingFromSource("SyncAttachments", true, SettingSource.Application);
					obSyncMngWindow.SyncDirection = GetSetting("SyncDirection", "download") as string;
					obSyncMngWindow.SyncConflict = GetSetting("SyncConflict", "serverwins") as string;
					obSyncMngWindow.DataContext = this.DataContext;

					// ShowSyncDialog is expected to return when the user closes the dialog. Only
					// then are the chosen file and GUID read back.
					obSyncMngWindow.ShowSyncDialog();

					// The chosen database file and client GUID are saved after the dialog closes,
					// so the next sync reuses them.
					applicationSettings.SetUserSetting("SqlServerCeFile", obSyncMngWindow.ClientDatabase);
					clientDBGuidContainerItem.SetValue("ClientDatabaseGuid", obSyncMngWindow.ClientGuid);

					obSyncMngWindow.RequestTranslation -= translate;
					obSyncMngWindow.Dispose();
					obSyncMngWindow = null;
				}
				catch (Exception ex)
				{
					Tools.OBLogger.WriteOBLog("Synchronization", ex.Message, Tools.OBLogger.LogSeverityLevels.Fatal);
				}
			}
			else
			{
				MessageBox.Show("Please specify your server database.");
			}
		}

		private void syncLib_RequestTranslation(object sender, TranslationEventArgs args)
		{
			// Text requests from the sync window are answered from this editor's translation
			// table, with the requester's default text as the fallback.
			args.Text = GetTranslation(args.TextID, args.DefaultText);
		}

		public virtual void RetrievePatientsForMailing(IDSPluginAction action)
		{}

		public virtual void EnableReminder(IDSPluginAction action)
		{
			if (action != null)
			{
				bool enableReminder = (bool)action.GetActionDataValue("EnableReminder", false);
				bool enableReminderOwnTasks = (bool)action.GetActionDataValue("EnableReminderOwnTasks", false);

				// Either flag starts the reminder. All tasks are shown only with the permission
				// and the general flag. Otherwise only the user's own tasks are shown.
				if (enableReminder || enableReminderOwnTasks)
				{
					// The authoriser is handed over before any start, because StartReminder runs
					// in the "AllTasks" or "OwnTasks" mode chosen from it.
					ReminderManager.Authoriser = base.Authoriser;
					// Any running reminder is stopped first, so that only one is ever running.
					ReminderManager.StopReminder();

					if (enableReminder)
					{
						if (base.Authoriser.IsAuthorisedTo("Allow-ShowAllReminderTasks"))
						{
							OBLogger.WriteOBLog("Reminder All Tasks", "Start reminder", LogSeverityLevels.Information);
							ReminderManager.StartReminder(base.InformationManager.SiteRootItem, new EventHandler<ReminderTPLEventArgs>(this.reminder_FoundReminder), "AllTasks");
						}
						else
						{
							OBLogger.WriteOBLog("Reminder Own Tasks", "Start reminder", LogSeverityLevels.Information);
							ReminderManager.StartReminder(base.InformationManager.SiteRootItem, new EventHandler<ReminderTPLEventArgs>(this.reminder_FoundReminder), "OwnTasks");
						}
					}
					else
					{
						OBLogger.WriteOBLog("Reminder Own Tasks", "Start reminder", LogSeverityLevels.Information);
						ReminderManager.StartReminder(base.InformationManager.SiteRootItem, new EventHandler<ReminderTPLEventArgs>(this.reminder_FoundReminder), "OwnTasks");
					}
				}
				else
				{
					OBLogger.WriteOBLog("Reminder", "Stop reminder", LogSeverityLevels.Information);
					ReminderManager.StopReminder();
				}
			}
		}

		/// <summary>
		/// The signature for marshalling the reminder list through Dispatcher.BeginInvoke to
		/// ShowReminderDialog.
		/// </summary>
		public delegate void ShowReminderDialogDelegate(IList<ReminderItem> list);
		private void reminder_FoundReminder(object sender, ReminderTPLEventArgs e)
		{
			if (e.List != null)
			{
				// The reminder fires off the UI thread, so the dialog is marshalled to the
				// dispatcher.
				this.Dispatcher.BeginInvoke(new ShowReminderDialogDelegate(ShowReminderDialog), new object[] { e.List });
			}
		}

		private void ShowReminderDialog(IList<ReminderItem> list)
		{
			if (list != null)
			{
				// Only one dialog exists at a time. Later reminders refresh the open dialog.
				if (reminderDlg == null)
				{
					reminderDlg = new ReminderDlg(list);
					reminderDlg.Translations = this.Translations;
					reminderDlg.DataContext = this.DataContext;
					reminderDlg.Closed += new EventHandler(reminderDlg_Closed);

					reminderDlg.RequestSelectItemInNavigation += ReminderDlg_RequestSelectItemInNavigation;
				}

				reminderDlg.Refresh(list);
			}
		}

		private void ReminderDlg_RequestSelectItemInNavigation(object sender, ReminderDialogEventArgs e)
		{
			// Guid.Empty requests are ignored. Other GUIDs are passed to the navigation with true
			// as the second argument.
			if (e.ItemGuid != Guid.Empty)
			{
				RequestSelectItemInNavigation(e.ItemGuid, true);
			}
		}
		private void reminderDlg_Closed(object sender, EventArgs e)
		{
			if (reminderDlg != null)
			{
				IList<ReminderItem> reminderItems = reminderDlg.ReminderItemList;

				if (reminderItems != null)
				{
					foreach (ReminderItem item in reminderItems)
					{
						// Only items edited in the dialog are saved when it closes.
						if (item.InformationItem.IsLocallyDirty)
						{
							this.RequestSaveInformationItem(item.InformationItem, false);
						}
					}
				}

				if (reminderDlg != null)
				{
					reminderDlg.RequestSelectItemInNavigation -= ReminderDlg_RequestSelectItemInNavigation;
				}
			}
			// Cleared even when the dialog field was already null, so the next reminder creates a
			// new dialog and attaches fresh handlers.
			reminderDlg = null;
		}
		  
		private IOrder GetOrderFromJobItem(IInformationItem jobItem)
		{
			IOrder orderItem = null;

			IInformationItem orderInfoItem = GetOrderInfoItemFromJobItem(jobItem);
			if (orderInfoItem != null)
			{
				// The order object is built from the qualifying Order child, passing its "JobName"
				// value. Without such a child, null is returned.
				orderItem = OrderingFormEditor.OrderSending.GetOrderFromOrderInfoItem(orderInfoItem, orderInfoItem.GetValueAsString("JobName"));
			}

			return orderItem;
		}

		private IInformationItem GetOrderInfoItemFromJobItem(IInformationItem jobItem)
		{
			IInformationItem orderItem = null;

			if (jobItem != null)
			{
				foreach (KeyValuePair<Guid, IInformationItem> kvp in jobItem.SubItems)
				{
					if (kvp.Value.ItemType.Name == "Order")
					{
						// Only an Order child with more than 9 properties is accepted. When
						// several qualify, the last one enumerated wins.
						if (kvp.Value.Properties.Count > 9)
						{
							orderItem = kvp.Value;
						}
					}
				}
			}

			return orderItem;
		}

		protected void OpenWaitDialog(string message)
		{
            // Any existing wait dialog is closed first, so at most one runs.
            CloseWaitDialog();
            if (WaitThread == null)
            {
                // The wait dialog runs on its own thread, started with the message, and
                // CloseWaitDialog ends that thread.
                WaitThread = new ZalnoLio.WaitDialogThread();
                WaitThread.Start(message);
            }
		}

		protected void CloseWaitDialog()
		{
            if (WaitThread != null)
            {
                WaitThread.End();
                WaitThread = null;
            }
		}
	
	}
}
