using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Calendar; //for CalUICtrl
using MELTAZA.ELNOREN.Extensions;
using System.IO;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Interaction logic for AppointmentEditor.xaml
	/// </summary>
	public partial class AppointmentEditor : DocumentEditor
	{
        /// <summary>
        /// Collection of categories for the <see cref="MELTAZA.ELNOREN.Calendar"/>
        /// <see cref="CalItem"/> indication (weather window, reminder, protocol)
        /// </summary>
        public ObservableCollection<CategoryWrapper> AppointmentIndicationCategories
        {
			get { return (ObservableCollection<CategoryWrapper>)GetValue(AppointmentIndicationCategoriesProperty); }
			set { SetValue(AppointmentIndicationCategoriesProperty, value); }
        }
        /// <summary>
        /// Using a DependencyProperty as the backing store for AppointmentIndicationCategories.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty AppointmentIndicationCategoriesProperty =
            DependencyProperty.Register("AppointmentIndicationCategories", typeof(ObservableCollection<CategoryWrapper>), typeof(AppointmentEditor));

        /// <summary>
        /// Collection of appointment resources categories for the <see cref="MELTAZA.ELNOREN.Calendar"/> resources
        /// </summary>
        public ObservableCollection<CategoryWrapper> AppointmentResourcesCategories
        {
			get { return (ObservableCollection<CategoryWrapper>)GetValue(AppointmentResourcesCategoriesProperty); }
			set { SetValue(AppointmentResourcesCategoriesProperty, value); }
        }
        /// <summary>
        /// Using a DependencyProperty as the backing store for <see cref="AppointmentResourcesCategories"/>.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty AppointmentResourcesCategoriesProperty =
            DependencyProperty.Register("AppointmentResourcesCategories", typeof(ObservableCollection<CategoryWrapper>), typeof(AppointmentEditor));

		// Constructor
        public AppointmentEditor()
		{
			this.InitializeComponent();
		}
		
		public override string EditorName
		{
			get
			{
				// the configuration file must contain a reference to this name
				// (otherwise the plugin does not get initialised)
				return "AppointmentEditorPlugin";
			}
		}

		public override string DisplayName
		{
			get
			{
				// this is the name that will be shown e.g. in the menu
				return GetTranslation(115, "Calendar", true);
			}
		}

		public override string GroupName
		{
            // this is the group that will be shown e.g. in the menu
			get { return "Calendar"; }
		}

		/// <summary>
		/// File containing the translation for the editor
		/// </summary>
        protected override string TextDBPath
        {
            get { return Path.Combine(MELTAZA.ELNOREN.Tools.RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "CalendarTrans.dat"); }
        }

		public override IList<IInformationItem> OwnedInformationItems 
		{ 
			get 
			{
				IList<IInformationItem> infoItems = base.OwnedInformationItems;

				IInformationItem item;

                // Looks up the appointment root by its fixed id first and falls back to a path
                // search in the active site only when that lookup yields null.
                item = InformationManager.GetItem(new Guid("3C5EA7C3-CB47-4540-9191-76D6F81A4ABE"));
				if (item == null)
				{
                    item = GetActiveSiteItem().GetItemByPath("AppRootItemType:AppointmentRootItem", false);
				}
				
				// The base list is extended here, so each read of this property adds one more
				// entry to what the base returned.
				infoItems.Add(item);
				return infoItems; 
			} 
		}


		protected override bool UseDefaultEditorSpecificBinding
		{
			get
			{
				return false;
			}
		}

		protected override bool UseStandardTaskPaneContext
		{
			get
			{
				return false;
			}
		}

		public override bool PrepareForClose(string closeScope)
		{
			// The calendar control is prepared before the base close logic runs, so it can finish
			// its own work while the editor is still open.
			CalUserControl.PrepareForClose();
			return base.PrepareForClose(closeScope);
		}
		
		public override bool Initialise()
		{
			bool success = base.Initialise();

			// The guard keeps a repeated Initialise from subscribing the handlers a second time,
			// which would make every save, close or print request run twice.
			if (!CalUserControl.CalendarIsInitialized)
			{
                // Categories are loaded before the control is initialised, so the control can find
                // them when it starts.
                LoadAppointmentIndicationCategories();
                LoadAppointmentResourcesCategories();

				CalUserControl.RequestSetting += new EventHandler<SettingEventArgs>(calUserControl_RequestSetting);
				CalUserControl.RequestTranslation += new EventHandler<CalTranslationEventArgs>(calUserControl_RequestTranslation);
				CalUserControl.SetSetting += new EventHandler<SettingEventArgs>(calUserControl_SetSetting);
				CalUserControl.RequestSave += new EventHandler<RequestSaveEventArg>(calUserControl_RequestSave);
				CalUserControl.RequestClosePlugin += new EventHandler<RequestCloseEventArg>(calUserControl_RequestClosePlugin);
				CalUserControl.RequestCloseMainApp += new EventHandler<RequestCloseEventArg>(calUserControl_RequestCloseMainApp);
				CalUserControl.RequestSaveCurrentPlugin += new EventHandler<EventArgs>(calUserControl_RequestSaveCurrentPlugin);
                CalUserControl.RequestPrinting += new EventHandler<CalPrintEventArgs>(calUserControl_RequestPrinting);
				
                // Language, site, authoriser and information manager are all assigned before
                // CalUserControl.Initialise, which comes last and can rely on them.
                CalUserControl.LanguageOb = this.LanguageOB;

				CalUserControl.CurrentSite = GetActiveSiteItem();
				CalUserControl.Authoriser = this.Authoriser;

				CalUserControl.InformationManager = this.InformationManager;

				CalUserControl.Initialise();
			}

            return success;
		}

		protected override bool InitialiseAdditional()
		{
			bool success = base.InitialiseAdditional();

			// Without a company item, CompaniesRootItem is left unset on the control.
			if (this.BindableItem_Company != null)//BindableItem_Company needed for Calendar/ToDo authorisation
			{
				// The companies root is the parent of the bound company item.
				IInformationItem companiesRootItem = BindableItem_Company.InformationItem.Parent;

				CalUserControl.CompaniesRootItem = companiesRootItem;
			}
			CalUserControl.Translations = Translations;

			return success;
		}

		protected override bool InitialisePrintMode()
		{
			return base.InitialisePrintMode();
		}
		private IInformationItem CategoriesRootItem()
		{
			IInformationItem categoriesRootItem = null;
			// Returns null when either SiteSettings or its Categories item is missing, and both
			// callers then skip loading.
			IInformationItem localisationSettingsRootItem = InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
			if (localisationSettingsRootItem != null)
			{
				categoriesRootItem = localisationSettingsRootItem.GetItem("Categories", "SiteLocalisationSettings", false);
			}
			return categoriesRootItem;
		}

		private void LoadAppointmentIndicationCategories()
		{
			IInformationItem categoriesRootItem = CategoriesRootItem();
			if (categoriesRootItem != null)
			{
				IInformationItem appointmentIndicationRoot = categoriesRootItem.GetItemByPath("Categories:Calendar Appointment Indication", false);
				// The collection is left unassigned when there is no categories root, and is empty
				// when the indication subtree is missing.
				AppointmentIndicationCategories = new ObservableCollection<CategoryWrapper>();
				if (appointmentIndicationRoot != null)
				{
					foreach (IInformationItem itemChild in appointmentIndicationRoot.SubItems.Values)
					{
						// Only children of item type "Category" are wrapped, and other children
						// are ignored.
						if (itemChild.ItemType.Name != "Category") continue;
						AppointmentIndicationCategories.Add(new CategoryWrapper(itemChild, LanguageOB));
					}
				}
			}
		}

		private void LoadAppointmentResourcesCategories()
		{
			IInformationItem categoriesRootItem = CategoriesRootItem();
			if (categoriesRootItem != null)
			{
				IInformationItem appointmentResourcesRootItem = categoriesRootItem.GetItemByPath("Categories:Calendar Appointment Resources", false);
				// As for indications, the collection is empty when the resources subtree is
				// missing and unassigned when there is no categories root.
				AppointmentResourcesCategories = new ObservableCollection<CategoryWrapper>();
				if (appointmentResourcesRootItem != null)
				{
					foreach (IInformationItem itemChild in appointmentResourcesRootItem.SubItems.Values)
					{
						if (itemChild.ItemType.Name != "Category") continue;
						AppointmentResourcesCategories.Add(new CategoryWrapper(itemChild, LanguageOB));
					}
				}
			}
		}

		#region calUserControl event handlings

		private void calUserControl_RequestTranslation(object sender, CalTranslationEventArgs e)
		{
			e.Text = GetTranslation(e.TextId, e.DefaultText);
		}

		private void calUserControl_RequestPrinting(object sender, CalPrintEventArgs e)
		{
			IDSPluginAction action = CreatePluginAction("RequestCalendarPrint");

			action.SetActionDataValue("CalItems", e.PrintItems);
			action.SetActionDataValue("StartDate", e.StartDate);
			action.SetActionDataValue("EndDate", e.EndDate);
			action.SetActionDataValue("Attendant", e.Attendant);
			OnActionOccurred(new DSPluginActionEventArgs(action));
			// The response is read straight after raising the action, so the host has to fill it
			// while handling OnActionOccurred.
			MELTAZA.ELNOREN.Printing.IOBPrintReport printReportGenerator = action.Response.GetResponseDataValue("PrintReport") as MELTAZA.ELNOREN.Printing.IOBPrintReport;
			// A preview is requested only when the host returned a print report. Otherwise
			// printing ends here without a message.
			if (printReportGenerator != null)
			{
				PrepareReport(new CalPrintReport.PrintCalReport(InformationManager, printReportGenerator, e.PrintItems, Translations));

				// The action variable is reused for the preview request, and it carries the same
				// report generator that was prepared above.
				action = CreatePluginAction("RequestCalendarPrintPreview");
				action.SetActionDataValue("PrintPreview", printReportGenerator);
				OnActionOccurred(new DSPluginActionEventArgs(action));
			}
		}

		private void PrepareReport(MELTAZA.ELNOREN.Printing.OBPrintBase printReportGenerator)
		{
			// The language is set before Initialise, and Initialise runs before PrepareReport, so
			// the report is built with the editor's language.
			printReportGenerator.Language = LanguageOB;
			printReportGenerator.Initialise();
			printReportGenerator.PrepareReport();
		}

		private void calUserControl_RequestSaveCurrentPlugin(object sender, EventArgs e)
		{
			// A save started by the control does not save an item that is still new.
			RequestSaveCurrentPlugin(SaveMode.DoNotSaveIfNew);
		}

		/// <summary>
		/// Handles the <see cref="CalUICtrl.RequestCloseMainApp"/> event of the <see cref="CalUICtrl"/>.
		/// Closes Main app.
		/// </summary>
		/// <param name="sender">The <see cref="CalUICtrl"/> instance raising the event.</param>
		/// <param name="e">An <see cref="RequestCloseEventArg"/> instance containing Whether to discard the changes or not.</param>
		private void calUserControl_RequestCloseMainApp(object sender, RequestCloseEventArg e)
		{
			RequestCloseMainApp(e.DiscardChanges);
		}
		/// <summary>
		/// Handles the <see cref="CalUICtrl.RequestClosePlugin"/> event of the <see cref="CalUICtrl"/>.
		/// Closes current plugin.
		/// </summary>
		/// <param name="sender">The <see cref="CalUICtrl"/> instance raising the event.</param>
		/// <param name="e">An <see cref="RequestCloseEventArg"/> instance containing Whether to discard the changes or not.</param>
		private void calUserControl_RequestClosePlugin(object sender, RequestCloseEventArg e)
		{
			RequestCloseCurrentPlugin(e.DiscardChanges);
		}

		private void calUserControl_RequestSave(object sender, RequestSaveEventArg e)
		{
			RequestSaveInformationItem(e.ItemToSave, e.SaveSubItems, e.SuppressValidityCheck);
		}

		private void calUserControl_SetSetting(object sender, SettingEventArgs e)
		{
			SetSetting(e.SettingName, e.SettingValue, e.SettingSource);
			// Each change is saved to its source at once, so one save happens per setting the
			// control writes.
			SaveSettings(e.SettingSource);
		}

		private void calUserControl_RequestSetting(object sender, SettingEventArgs e)
		{
			SettingSource source;
			// The source GetSetting reports is not passed back to the control, which only receives
			// the value or the default it supplied.
			e.SettingValue = GetSetting(e.SettingName, e.SettingDefaultValue, out source);
		}
		#endregion

		

		public void PrepareForRefresh()
		{
			// When data model changes (while editor is still active) this is called 
			// before a refresh occurs...
            CalUserControl.PrepareForRefresh();
        }

	}
}
