/*
 * Hosts a MindFusion scheduling view (calView) beside filterable lists of patients, staff members,
 * rooms and cars, and keeps the appointments of a hosting application in step with it. Initialise
 * loads the settings, creates the CalManager and fills the schedule's contacts, resources and
 * appointments; after that, button, tab, date picker, company box and filter handlers switch
 * between day, week, month and resource views and regroup them. Appointment edits are written back
 * into CalAppointment information items and passed to the host through RequestSave, while
 * translations, settings and printing are also requested through events. View changes are wrapped
 * in BeginCalInit and EndCalInit, which share the calViewInit flag: a second BeginCalInit while
 * one is open does nothing, and the first EndCalInit that follows closes it. A refresh raised by
 * the manager is held back in refreshPending while an edit or an item selection is in progress.
 */
using MindFusion.Scheduling;
using MindFusion.Scheduling.Wpf;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Calendar
{
    public partial class CalUICtrl : UserControl, IDisposable
    {

        #region Constructors (1)

        public CalUICtrl()
        {
            // Starting with calViewInit false lets the first BeginCalInit call BeginInit on the
            // view; the calendar itself is only set up later, by Initialise.
            this.calViewInit = false;
            InitializeComponent();
        }

        #endregion Constructors

        #region Events (2)

        /// <summary>
        /// Raised to request the main app to close
        /// </summary>
        public event EventHandler<RequestCloseEventArg> RequestCloseMainApp;

        /// <summary>
        /// Raised to request the removal of the plugin from the hosting application
        /// </summary>
        public event EventHandler<RequestCloseEventArg> RequestClosePlugin;

        /// <summary>
        /// Request for printing 
        /// </summary>
        public event EventHandler<CalPrintEventArgs> RequestPrinting;

        /// <summary>
        /// Raised to request the main app to save an info item
        /// </summary>
        public event EventHandler<RequestSaveEventArg> RequestSave;

        /// <summary>
        /// Raised to request the main app to save the current plugin
        /// </summary>
        public event EventHandler<EventArgs> RequestSaveCurrentPlugin;

        /// <summary>
        /// Raised to request the main app for a setting value
        /// </summary>
        public event EventHandler<SettingEventArgs> RequestSetting;

        /// <summary>
        /// Raised to request the main app to return a translation
        /// </summary>
        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        /// <summary>
        /// Raised to request the main app to set a setting value
        /// </summary>
        public event EventHandler<SettingEventArgs> SetSetting;

        #endregion Events

        #region Methods (6)

        // Public Methods (8) 

        public IOBAuth Authoriser { get; set; }

        /// <summary>
        /// Set to true only as the last step of Initialise, so an exception during setup leaves it
        /// false.
        /// </summary>
        public bool CalendarIsInitialized { get; set; }

        /// <summary>
        /// The site is given to the CalManager, to the appointment window, and to
        /// AppointmentSaveChanges, which attaches new appointments under it.
        /// </summary>
        public IInformationItem CurrentSite { get; set; }

        /// <summary>
        /// Holds the information manager
        /// </summary>
        public IInformationManager InformationManager
        {
            get
            {
                // Lazily takes the shared InformationManager.GetInstance() on the first read when
                // no manager was assigned. AppointmentSaveChanges reads the backing field
                // directly, so it depends on NewCalendarManager having read this property first.
                if (informationManager == null)
                {
                    informationManager = MELTAZA.ELNOREN.Data.InformationManager.GetInstance();
                }
                return informationManager;
            }
            set
            {
                informationManager = value;
            }
        }

        /// <summary>
        /// Passed to each CategoryWrapper built in PopulateStaffTypes.
        /// </summary>
        public string LanguageOb { get; set; }

        /// <summary>
        /// The root item holding all companies information
        /// </summary>
        public IInformationItem CompaniesRootItem { get; set; }

        /// <summary>
        /// Looked up by text id and default text in PrintPreview, and handed on to the appointment
        /// window.
        /// </summary>
        public ITranslationsBindableWrapper Translations { get; set; }

        public void Dispose()
        {
            // The only work done on dispose is to unregister the CalAppointment item class from
            // Schedule; SuppressFinalize follows the usual dispose pattern.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Filters the car by car name property
        /// </summary>
        /// <param name="item">Item to be determined whether it agrees upon the provided rule. 
        /// In this case this is a CalCarViewableItem</param>
        /// <returns>True if car name is found in a property of the item, otherwise False.</returns>
        public bool FilterCarPredicate(object item)
        {
            // Used as the Filter of the cars' default collection view by FilterCars. Anything that
            // is not a CalCarViewableItem is rejected. A null or empty filterCarString accepts
            // every car; otherwise the car name must contain the text, ignoring case, so the text
            // "van" matches "Van 2".
            bool returnValue = false;
            CalCarViewableItem car = item as CalCarViewableItem;
            if (car != null)
            {
                if (!string.IsNullOrEmpty(this.filterCarString))
                {
                    if (StringUtilities.Contains(car.CarName, this.filterCarString, 
                            StringComparison.OrdinalIgnoreCase))
                    {
                        returnValue = true;
                    }
                }
                else
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Determines whether an item belongs to a particular company.
        /// Assumes that the object is of CalContactViewableItem.
        /// </summary>
        /// <param name="item">CalContactViewableItem item to verify against the company.</param>
        /// <returns>True if the item is from the informationitem, otherwise False.</returns>
        public bool FilterCompany(object item)
        {
            // Works in two stages. First, a null filterCompany leaves the result false; the "All
            // Companies" placeholder (Guid.Empty) accepts everything, and otherwise the item's
            // nearest "Company" ancestor must have the selected Guid. Second, for contact items
            // only, a non-empty patient filter text found in neither the last name nor the first
            // name forces false. The second stage can only lower the result, never raise it.
            bool returnValue = false;
            CalViewableItem viewableItem = item as CalViewableItem;
            if (this.filterCompany != null)
            {
                if (filterCompany.Guid == Guid.Empty)
                {
                    returnValue = true;
                }
                else if (viewableItem != null)
                {
                    Guid companyGuid = CompanyGuid(viewableItem);
                    if (filterCompany.Guid == companyGuid)
                    {
                        returnValue = true;
                    }
                }
            }
            // Example: with the filter text "ann", a patient whose first name is "Anna" keeps its
            // company result, and one with no "ann" in either name is hidden.
            CalContactViewableItem patientViewableItem = viewableItem as CalContactViewableItem;
            if (patientViewableItem != null)
            {
                if (!string.IsNullOrEmpty(this.filterPatientString) &&
                    !StringUtilities.Contains(patientViewableItem.LastName, this.filterPatientString, StringComparison.OrdinalIgnoreCase) &&
                    !StringUtilities.Contains(patientViewableItem.FirstName, this.filterPatientString, StringComparison.OrdinalIgnoreCase))
                    returnValue = false;
                    
            }

            return returnValue;
        }

        /// <summary>
        /// Initialise contents of the Calendar User Control on the form 
        /// upon the presence of the calendar being active. 
        /// This is only done once. 
        /// </summary>
        public void Initialise()
        {
            // The order matters: the settings must exist before CalendarInitSettings reads them,
            // the manager must exist before ShowResources fills the view from it, and permissions
            // are applied last. Any exception is written to the console and shown in a message
            // box, and the control is left only partly set up.
            try
            {
                this.CalSettingsInstance();
                this.CalendarInitSettings();
                this.NewCalendarManager();

                this.ShowResources();
                this.ScrollToWorkTimeStartHour();

                this.SetPermission();
                this.CalendarIsInitialized = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Prepares all fields before all eventhandles and objects are garbage collected and used
        /// externally by whoever instantiated it. In this way it will not have effect.
        /// </summary>
        /// <returns>True if there were no errors encountered</returns>
        public bool PrepareForClose()
        {
            // The selected company's Guid is stored under "CalSelectedCompany", which
            // SelectedCompanyIndex reads back on the next load. The method returns true whenever
            // it runs to the end.
            IInformationItem item = cboSelectCompany.SelectedItem as IInformationItem;
            if (item != null)
            {
                calSettings.OnSetUserSetting("CalSelectedCompany", item.Guid);
            }
            if (calMng != null)
            {
                calMng.Close();
            }
            return true;
        }

        /// <summary>
        /// Whipes the current calendar selection. This ensures there is no outstanding 
        /// event on the calendar. Useful when one logs in a different user, 
        /// if in between we make mistakingly a new appointment.
        /// </summary>
        public void PrepareForRefresh()
        {
            // A fresh Selection is empty. calView_DateClick needs a non-empty selection before it
            // opens a new appointment, and Refresh needs an empty one before it reloads, so
            // clearing it here blocks the first and unblocks the second.
            this.calView.Selection = new Selection();
        }

        public void PrintPreview()
        {
            this.PrintPreview(null);
        }

        /// <summary>
        /// Print the current selected date range's appointments, 
        /// selected the ResourceView.
        /// </summary>
        public void PrintPreview(CalViewableItem viewableItem)
        {
            // The dialog opens with the range the view is showing, as computed by CalendarDates.
            WinPrintDates winPrintDates = this.ShowWinPrintDates();

            string attendant = string.Empty;
            if (winPrintDates.ShowDialog() == true)
            {
                List<CalAppointment> itemList = new List<CalAppointment>();
                this.PrintReportGrouping();

                if (winPrintDates.StartDate != null)
                {
                    if (winPrintDates.EndDate != null)
                    {
                        DateTime startDate = winPrintDates.StartDate.Value.Date;
                        DateTime endDate = winPrintDates.EndDate.Value.Date;
                        // GetAllItems is queried up to midnight after the chosen end day, so the
                        // whole last day is included: a range from day 3 to day 5 asks for day 3
                        // 00:00 to day 6 00:00. The same extended end is passed on to the print
                        // request.
                        DateTime tomorrowDate = endDate.AddDays(1);
                        MindFusion.Scheduling.ItemCollection itemCollection = this.calView.Schedule.GetAllItems(startDate, tomorrowDate);
                        // With an item, only appointments that list that patient's or staff
                        // member's MfContact are kept, and the attendant is the patient's full
                        // name or the staff member's last name. An item of any other type leaves
                        // the list empty, which leads to the "nothing to print" message.
                        if (viewableItem != null)
                        {
                            if (viewableItem is CalContactViewableItem)
                            {
                                CalContactViewableItem cvi = viewableItem as CalContactViewableItem;
                                attendant = cvi.FullName;

                                // Every schedule item is cast to CalAppointment here, which relies
                                // on the view creating CalAppointment items, as set up in
                                // CalendarInitSettings.
                                foreach (CalAppointment item in itemCollection)
                                {
                                    if (item.Contacts.Contains(cvi.MfContact))
                                    {
                                        itemList.Add(item);
                                    }
                                }
                            }
                            else if (viewableItem is CalStaffMemberViewableItem)
                            {
                                CalStaffMemberViewableItem svi = viewableItem as CalStaffMemberViewableItem;
                                attendant = svi.LastName;

                                foreach (CalAppointment item in itemCollection)
                                {
                                    if (item.Contacts.Contains(svi.MfContact))
                                    {
                                        itemList.Add(item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (CalAppointment item in itemCollection)
                            {
                                itemList.Add(item);
                            }
                        }
                        // A print request is raised only when at least one appointment matched;
                        // otherwise the user is told which period was searched.
                        if (itemList.Count > 0)
                        {
                            if (viewableItem == null)
                            {
                                this.OnRequestPrinting(string.Empty, itemList, startDate, tomorrowDate);
                            }
                            else
                            {
                                this.OnRequestPrinting(attendant, itemList, startDate, tomorrowDate);
                            }
                        }
                        else
                        {
                            string msg = Translations[143, "No printable information is loaded"].Text
                                + Environment.NewLine +
                                Translations[144, "Selected time period:"].TextWithColon + " "
                                + winPrintDates.StartDate.Value.Date.ToShortDateString()
                                + " - " + winPrintDates.EndDate.Value.Date.ToShortDateString();
                            MessageBox.Show(msg, Translations[145, "Printing"].Text,
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
        }

        // Protected Methods (3) 

        /// <summary>
        /// Populate the company combo box with all the companies available 
        /// </summary>
        protected void CompanyListItemSource()
        {
            // The "All Companies" placeholder is added first, so it sits at index 0, which
            // SelectedCompanyIndex falls back to. Companies come from CompaniesRootItem when it is
            // set, and otherwise are looked up through the manager's company type, so calMng must
            // already exist.
            IList<IInformationItem> infoItemList = new List<IInformationItem>();
            this.AddEmptyCompany(infoItemList);

            if (this.CompaniesRootItem != null)
            {
                CalTools.FindCompaniesFromSite(this.CompaniesRootItem, infoItemList);
            }
            else
            {
                CalTools.FindCompaniesFromSite(this.calMng.CompanyType, infoItemList);
            }

            cboSelectCompany.ItemsSource = infoItemList;
            if (cboSelectCompany.Items.Count > 0)
            {
                // The stored selection is applied before the SelectionChanged handler is attached,
                // so this initial selection does not trigger the reload in
                // cboSelectCompany_SelectionChanged.
                cboSelectCompany.SelectedIndex = this.SelectedCompanyIndex();
            }
            this.cboSelectCompany.SelectionChanged += new SelectionChangedEventHandler(cboSelectCompany_SelectionChanged);
        }

        protected virtual void OnRequestCloseMainApp(RequestCloseEventArg e)
        {
            EventHandler<RequestCloseEventArg> handler = this.RequestCloseMainApp;

            // Event will be null if there are no subscribers 
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        protected virtual void OnRequestClosePlugin(RequestCloseEventArg e)
        {
            EventHandler<RequestCloseEventArg> handler = this.RequestClosePlugin;

            // Event will be null if there are no subscribers 
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        protected virtual void OnRequestSaveCurrentPlugin()
        {
            EventHandler<EventArgs> handler = RequestSaveCurrentPlugin;

            // Event will be null if there are no subscribers 
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, System.EventArgs.Empty);
            }
        }

        private void OnRequestPrinting(string attendant, List<CalAppointment> itemList, DateTime startDate, DateTime endDate)
        {
            // Both dates are cut to midnight before they go to the host; endDate is the day after
            // the last day chosen.
            if (this.RequestPrinting != null)
            {
                this.RequestPrinting(this, new CalPrintEventArgs(attendant, itemList, startDate.Date, endDate.Date));
            }
        }

        /// <summary>
        /// Requests the main app to save the item.
        /// </summary>
        /// <param name="itemToSave">IInformationItem.</param>
        /// <param name="saveSubItems">Bool indcating whether or not subitems should be saved as well.</param>
        /// <param name="suppressValidityCheck">Bool indicating whether or not the validity check should
        /// be suppressed</param>
        private void OnRequestSave(IInformationItem itemToSave, bool saveSubItems, bool suppressValidityCheck)
        {
            if (this.RequestSave != null)
            {
                this.RequestSave(this, new RequestSaveEventArg(itemToSave, saveSubItems, suppressValidityCheck));
            }
        }

        /// <summary>
        /// Request a translated text from the hosting environment.
        /// </summary>
        /// <param name="textId">Id of the text to get a translation for.</param>
        /// <param name="defaultText">Untranslated text to be returned in case of no translation
        /// availability.</param>
        /// <returns>Translated text if available, otherwise the defaultText parameter.</returns>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            // Without a subscriber the default text comes back unchanged; otherwise the result is
            // whatever the handler left in args.Text, starting from the default.
            string textToTranslate = defaultText;

            if (RequestTranslation != null)
            {
                CalTranslationEventArgs args = new CalTranslationEventArgs(textId, defaultText);
                RequestTranslation(this, args);
                textToTranslate = args.Text;
            }

            return textToTranslate;
        }

        // Private Static Methods (6) 

        private static Guid CompanyGuid(CalViewableItem viewableItem)
        {
            // Returns Guid.Empty when the item has no "Company" ancestor; such items pass
            // FilterCompany only when the "All Companies" placeholder is selected.
            Guid companyGuid = Guid.Empty;
            IInformationItem ancestorCompanyItem = viewableItem.InfoItem.FindAncestorOfType("Company");
            if (ancestorCompanyItem != null)
            {
                companyGuid = ancestorCompanyItem.Guid;
            }
            return companyGuid;
        }

        /// <summary>
        /// Comparison for List.Sort that puts staff types in ascending Index order; equal indexes
        /// compare as 0.
        /// </summary>
        private static int CompareStaffTypesIndex(CategoryWrapper a, CategoryWrapper b)
        {
            if (a.Index > b.Index)
            {
                return 1;
            }
            if (a.Index < b.Index)
            {
                return -1;
            }
            return 0;
        }

        private static IInformationItem CreateInformationItem(string appointmentId)
        {
            // The item gets the "APP" id that the CalAppointment also uses, so the appointment and
            // its information item share one identifier.
            InformationItem appointment = new InformationItem(appointmentId, CalTypes.AppointmentType);
            appointment.AcceptLocalChanges();
            return appointment;
        }

        private static LinearGradientBrush CreateLinearGradientBrush(Color start, Color end, double angle)
        {
            // A two-stop gradient from start at offset 0 to end at offset 1; the angle is in
            // degrees, as the LinearGradientBrush constructor takes it.
            return new LinearGradientBrush(
                    new GradientStopCollection
                    { 
                        new GradientStop() { Color = start, Offset = 0}, 
                        new GradientStop() { Color = end, Offset = 1} 
                    }, angle
                );
        }

        private static CalAppointment FindMasterItem(Item item)
        {
            // For an occurrence of a recurring series, the series master is returned, so the
            // appointment window edits the master. An item that is not a CalAppointment gives
            // null, and calView_ItemClick then skips the window.
            CalAppointment masterCalApp = item as CalAppointment;
            if (item.Recurrence != null && item.Recurrence.Master != null)
            {
                masterCalApp = item.Recurrence.Master as CalAppointment;
            }
            return masterCalApp;
        }

        /// <summary>
        /// Searches in a category wrapper, if it can find in its Guid the
        /// staffRole Guid.
        /// </summary>
        /// <param name="cw">The CategoryWrapper to be checked.</param>
        /// <returns>True if found, false in all other cases.</returns>
        private static bool FindWithGuid(CategoryWrapper cw)
        {
            // A Predicate for List.Find that takes no extra arguments, so the Guid it looks for is
            // passed through the static staffRoleGuid, which StaffMemberRoleNames sets just before
            // each Find.
            if (cw.Guid == staffRoleGuid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether an appointment is related to the given company.
        /// </summary>
        /// <param name="company">The company to check against.</param>
        /// <param name="app">The appointment to check.</param>
        /// <returns>True if related, false in all other cases.</returns>
        private static bool IsAppointmentRelatedToCompany(IInformationItem company, CalAppointment app)
        {
            bool returnValue = false;

            // The placeholder company (ID "EmptyCompany") means no company filter, so every
            // appointment passes. The company argument must not be null.
            if (company.ID == "EmptyCompany")
            {
                returnValue = true;
            }
            else if (app != null)
            {
                // Appointments without any contacts are shown under every company.
                if (app.Contacts.Count == 0)
                {
                    returnValue = true;
                }
                else
                {
                    // Otherwise at least one contact of type "Patient" must have an information
                    // item whose direct parent is the company; other contact types are ignored.
                    foreach (CalContact contact in app.Contacts)
                    {
                        if ((contact.ContactType.Name == "Patient") &&
                            contact.InformationItem.Parent.Guid == company.Guid)
                        {
                            returnValue = true;
                            break;
                        }
                    }
                }
            }
            return returnValue;
        }

        private static System.Windows.Media.Brush MyBrush(string colour)
        {
            System.Windows.Media.ColorConverter cc = new System.Windows.Media.ColorConverter();
            // ColorConverter accepts named colours and hex strings. The gradient keeps the
            // colour's RGB and runs from alpha 0 to alpha 130 at 90 degrees: "Red" gives ARGB
            // (0,255,0,0) fading to (130,255,0,0). A null conversion result gives a null brush.
            object color = cc.ConvertFrom(colour);
            if (color != null)
            {
                System.Windows.Media.Color selectedColor = (System.Windows.Media.Color)color;
                return CreateLinearGradientBrush(Color.FromArgb(0, selectedColor.R,
                        selectedColor.G, selectedColor.B), Color.FromArgb(130, selectedColor.R,
                        selectedColor.G, selectedColor.B), 90);
            }
            return null;
        }

        private static string NewAppointmentId()
        {
            Guid guid = Guid.NewGuid();

            // The "D" format is the 36-character hyphenated form, so each id is "APP" plus 36
            // characters, 39 characters in all.
            return "APP" + guid.ToString("D");
        }

        private static void StaffMemberGrouping(CollectionView staffView)
        {
            if (staffView != null)
            {
                if (staffView.GroupDescriptions != null)
                {
                    // Existing group descriptions are replaced only when the view can group. Staff
                    // members are then grouped by their StaffRoleNames, with group names compared
                    // ignoring case.
                    if (staffView.CanGroup == true)
                    {
                        staffView.GroupDescriptions.Clear();
                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("StaffRoleNames");
                        groupDescription.StringComparison = StringComparison.OrdinalIgnoreCase;
                        staffView.GroupDescriptions.Add(groupDescription);
                    }
                }
            }
        }

        private static void StaffMemberRoleNames(
            ObservableNotifiableCollection<IViewableItem> cposViewable,
            List<CategoryWrapper> listStaffTypes)
        {
            // For each staff member, every Guid stored in the StaffRoles properties is looked up
            // in listStaffTypes through FindWithGuid, and the display names found are collected.
            // Guids with no matching category are skipped. StaffRoleNames is assigned only when at
            // least one name was found, so a member without a match keeps any earlier value. Every
            // item must be a CalStaffMemberViewableItem, and every property value must be a boxed
            // Guid, or the casts throw.
            staffRoleGuid = Guid.Empty;
            foreach (CalStaffMemberViewableItem smvi in cposViewable)
            {
                List<string> namesList = new List<string>();
                if (smvi.StaffRoles != null)
                {
                    foreach (KeyValuePair<string, IItemProperty> keyValuePair
                            in smvi.StaffRoles.Properties)
                    {
                        staffRoleGuid = (Guid)keyValuePair.Value.Value;
                        CategoryWrapper cw = listStaffTypes.Find(FindWithGuid);

                        if (cw != null)
                        {
                            namesList.Add(cw.DisplayName);
                        }
                    }
                }
                if (namesList.Count > 0)
                {
                    smvi.StaffRoleNames = namesList;
                }
            }
        }

        private static void StaffMemberSortDescription(CollectionView staffView)
        {
            // Staff members are sorted by Header within the groups set by StaffMemberGrouping.
            staffView.SortDescriptions.Clear();
            staffView.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
        }

        // Private Methods (36) 

        private void AddAppointmentsToScheduleItems()
        {
            // Rebuilds the schedule items from scratch using the manager's appointments and the
            // company chosen in cboSelectCompany.
            this.calView.Schedule.Items.Clear();
            IInformationItem company = cboSelectCompany.SelectedItem as IInformationItem;

            foreach (CalAppointment item in this.calMng.AppointmentsMf)
            {
                // Without the edit permission, moving, resizing and deleting are turned off on
                // each appointment the manager holds, including ones that are then not shown.
                if (!this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
                {
                    item.AllowMove = false;
                    item.AllowChangeEnd = false;
                    item.AllowChangeStart = false;
                    item.AllowDelete = false;
                }
                // Only appointments related to the selected company are added, and each gets its
                // category colour after it is in the schedule.
                if (IsAppointmentRelatedToCompany(company, item))
                {
                    this.calView.Schedule.Items.Add(item);
                    this.SetBackgroundColor(item);
                }
            }
        }

        private void AddCarToResourceCollection(CalCarViewableItem item)
        {
            // Checking a car adds its resource only while the cars tab is the active grouping, and
            // only once. Unchecking removes it whatever tab is active, so a stale row is removed
            // even after a tab switch.
            if (item != null)
            {
                if (item.ItemSelected == true)
                {
                    if (this.IsGroupBy(TabItemCars))
                    {
                        if (!this.calView.ItemResources.Contains(item.MfCar))
                        {
                            this.calView.ItemResources.Add(item.MfCar);
                        }
                    }
                }
                else if (this.calView.ItemResources.Contains(item.MfCar))
                {
                    this.calView.ItemResources.Remove(item.MfCar);
                }
            }
        }

        private void AddCarsToScheduleResources()
        {
            // The list is bound to the manager's car collection, and later check or uncheck
            // changes reach the view through CarViewable_ItemPropertyChanged.
            this.lbCars.DataContext = this.calMng.CarViewable;
            this.CarsSortDescription();
            this.calMng.CarViewable.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(CarViewable_ItemPropertyChanged);
        }

        private void AddCarsToItemResources()
        {
            // Adds only checked cars and skips ones already present; GroupByCars clears
            // ItemResources before calling this.
            foreach (IViewableItem viewableItem in calMng.CarViewable)
            {
                CalCarViewableItem car = (CalCarViewableItem)viewableItem;
                if (car.ItemSelected == true)
                {
                    if (!calView.ItemResources.Contains(car.MfCar))
                    {
                        calView.ItemResources.Add(car.MfCar);
                    }
                }
            }
        }

        private void AddContactToItemContactsCollection(object itemArg)
        {
            // Patients and staff members share Contact_ItemPropertyChanged, so the runtime type
            // decides which tab rule applies; other types are ignored.
            if (itemArg is CalContactViewableItem)
            {
                this.AddPatientsToItemContactsCollection(itemArg);
            }
            else if (itemArg is CalStaffMemberViewableItem)
            {
                this.AddStaffMembersToItemContactsCollection(itemArg);
            }
        }

        /// <summary>
        /// Adds 'Empty Company'to the beginning of the ObservableNotifiableCollection IInformationItem
        /// </summary>
        private void AddEmptyCompany(IList<IInformationItem> infoItemList)
        {

            // Guid.Empty and the ID "EmptyCompany" are the markers that FilterCompany and
            // IsAppointmentRelatedToCompany read as "no company filter". The display name is text
            // 29 from the host, or "All Companies" by default.
            IInformationItem EmptyCompany = new InformationItem(Guid.Empty, "EmptyCompany", this.calMng.CompanyType);
            EmptyCompany.SetValue("Name", OnRequestTranslation(29, "All Companies"));
            infoItemList.Add(EmptyCompany);
        }

        private void AddPatientsToItemContacts()
        {
            // Checked patients are added without a duplicate check, so this relies on
            // GroupByContacts having cleared ItemContacts first.
            foreach (IViewableItem viewableItem in calMng.PatientsViewable)
            {
                CalContactViewableItem patient = (CalContactViewableItem)viewableItem;
                if (patient.ItemSelected == true)
                {
                    this.calView.ItemContacts.Add(patient.MfContact);
                }
            }
        }

        private void AddPatientsToItemContactsCollection(object itemArg)
        {
            // The same rule as for cars: add while the patients tab is the active grouping and the
            // contact is missing, and remove on uncheck whatever the tab.
            CalContactViewableItem contact = itemArg as CalContactViewableItem;
            if (contact != null)
            {
                if (contact.ItemSelected == true)
                {
                    if (this.IsGroupBy(TabItemPatients))
                    {
                        if (!this.calView.ItemContacts.Contains(contact.MfContact))
                        {
                            this.calView.ItemContacts.Add(contact.MfContact);
                        }
                    }
                }
                else if (this.calView.ItemContacts.Contains(contact.MfContact))
                {
                    this.calView.ItemContacts.Remove(contact.MfContact);
                }
            }
        }

        private void AddPatientsToScheduleContacts()
        {
            // All patients go into Schedule.Contacts whether checked or not; which rows the view
            // shows is decided separately by ItemContacts.
            this.lbPatients.DataContext = this.calMng.PatientsViewable;
            this.PatientsSortDescription();
            this.calMng.PatientsViewable.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(Contact_ItemPropertyChanged);
            foreach (IViewableItem viewableItem in calMng.PatientsViewable)
            {
                CalContactViewableItem patient = (CalContactViewableItem)viewableItem;
                this.calView.Schedule.Contacts.Add(patient.MfContact);
            }
        }

        private void AddRoomToResourceCollection(CalRoomViewableItem item)
        {
            // Same rule as for cars and patients, with the rooms tab as the condition for adding.
            if (item != null)
            {
                if (item.ItemSelected == true)
                {
                    if (this.IsGroupBy(TabItemRooms) && !this.calView.ItemResources.Contains(item.MfRoom))
                    {
                        this.calView.ItemResources.Add(item.MfRoom);
                    }
                }
                else if (this.calView.ItemResources.Contains(item.MfRoom))
                {
                    this.calView.ItemResources.Remove(item.MfRoom);
                }
            }
        }

        private void AddRoomsToScheduleResources()
        {
            // As with patients, every room goes into Schedule.Resources, and only checked rooms
            // later become rows through AddRoomsToItemResources.
            this.lbRooms.DataContext = this.calMng.RoomViewable;
            this.RoomsSortDescription();
            this.calMng.RoomViewable.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(this.RoomViewable_ItemPropertyChanged);
            foreach (IViewableItem viewableItem in calMng.RoomViewable)
            {
                CalRoomViewableItem room = (CalRoomViewableItem)viewableItem;
                this.calView.Schedule.Resources.Add(room.MfRoom);
            }
        }

        private void AddRoomsToItemResources()
        {

            // Adds checked rooms that are not yet present; the grouping methods clear
            // ItemResources before calling this.
            foreach (IViewableItem viewableItem in calMng.RoomViewable)
            {
                CalRoomViewableItem room = (CalRoomViewableItem)viewableItem;
                if (room.ItemSelected == true)
                {
                    if (!calView.ItemResources.Contains(room.MfRoom))
                    {
                        calView.ItemResources.Add(room.MfRoom);
                    }
                }
            }
        }

        private void AddStaffMembersToItemContacts()
        {
            // Adds the MfContact of each checked staff member once; GroupByStaffMembers clears
            // ItemContacts first.
            foreach (IViewableItem viewableItem in calMng.StaffMembers)
            {
                CalStaffMemberViewableItem staff = (CalStaffMemberViewableItem)viewableItem;
                if (staff.ItemSelected == true)
                {
                    if (!calView.ItemContacts.Contains(staff.MfContact))
                    {
                        calView.ItemContacts.Add(staff.MfContact);
                    }
                }
            }
        }

        private void AddStaffMembersToItemContactsCollection(object itemArg)
        {
            // Same rule as for patients, with the staff members tab as the condition for adding.
            CalStaffMemberViewableItem contact = itemArg as CalStaffMemberViewableItem;
            if (contact != null)
            {
                if (contact.ItemSelected == true)
                {
                    if (this.IsGroupBy(TabItemStaffMembers))
                    {
                        if (!this.calView.ItemContacts.Contains(contact.MfContact))
                        {
                            this.calView.ItemContacts.Add(contact.MfContact);
                        }
                    }
                }
                else if (this.calView.ItemContacts.Contains(contact.MfContact))
                {
                    this.calView.ItemContacts.Remove(contact.MfContact);
                }
            }
        }

        private void AddStaffMembersToResources()
        {
            // Adds the resource form (MfContactResource) of each checked staff member, without a
            // duplicate check, so that staff can share rows with rooms in GroupByResources, which
            // clears the collection first.
            foreach (IViewableItem viewableItem in calMng.StaffMembers)
            {
                CalStaffMemberViewableItem staff = (CalStaffMemberViewableItem)viewableItem;
                if (staff.ItemSelected == true)
                {
                    this.calView.ItemResources.Add(staff.MfContactResource);
                }
            }
        }

        private void AddStaffMembersToResourceCollectionOfSchedule()
        {
            // Adds each staff member's MfContact to Schedule.Contacts; members without one are
            // skipped.
            foreach (IViewableItem viewableItem in calMng.StaffMembers)
            {
                CalStaffMemberViewableItem staff = (CalStaffMemberViewableItem)viewableItem;
                if (staff.MfContact != null)
                {
                    this.calView.Schedule.Contacts.Add(staff.MfContact);
                }
            }
        }

        private void AddStaffMembersToScheduleContacts()
        {
            // Role names must be filled in before grouping, because the group description reads
            // StaffRoleNames.
            List<CategoryWrapper> listStaffTypes = this.PopulateStaffTypes();
            StaffMemberRoleNames(this.calMng.StaffMembers, listStaffTypes);

            // The list is bound to the default view of the staff collection, the same view
            // FilterStaff later sets its filter on, so grouping, sorting and filtering all apply
            // to lbCPOs.
            ICollectionView staffView = CollectionViewSource.GetDefaultView(calMng.StaffMembers);
            StaffMemberGrouping(staffView as CollectionView);
            StaffMemberSortDescription(staffView as CollectionView);

            this.lbCPOs.ItemsSource = staffView;
            this.calMng.StaffMembers.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(Contact_ItemPropertyChanged);
            this.AddStaffMembersToResourceCollectionOfSchedule();
        }

        private void AfterItemCreated(CalAppointment app)
        {
            // An item drawn in place gets the selected company if it has none; it is saved only
            // when the manager exists.
            if (app != null)
            {
                this.AppointmentCompany(app);
                if (this.calMng != null)
                {
                    this.AppointmentSaveChanges(app);
                }
            }
        }

        private void AllowInplaceEdit(bool allow)
        {
            // The permission check overrides the argument: without "Allow-EditAppointment",
            // in-place create and edit are switched off even when allow is true.
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                if (this.calView != null)
                {
                    this.calView.AllowInplaceCreate = allow;
                    this.calView.AllowInplaceEdit = allow;
                }
            }
            else
            {
                if (this.calView != null)
                {
                    this.calView.AllowInplaceCreate = false;
                    this.calView.AllowInplaceEdit = false;
                }
            }
        }

        private void AppointmentCompany(CalAppointment appointment)
        {
            // Only an unset CompanyGuid is filled. Picking "All Companies" writes Guid.Empty,
            // which leaves it unset.
            if (appointment.CompanyGuid == Guid.Empty)
            {
                // This also updates filterCompany, which FilterCompany reads the next time the
                // patients view is filtered.
                this.filterCompany = cboSelectCompany.SelectedItem as IInformationItem;
                if (this.filterCompany != null)
                {
                    appointment.CompanyGuid = this.filterCompany.Guid;
                }

            }
        }

        private void AppointmentDelete(CalAppointment appointment)
        {
            if (appointment != null)
            {
                Appointment mfAppointment = appointment as Appointment;
                // Removed from the view first; then, when the item has a parent in the information
                // tree, it is deleted there and the parent is saved with its subitems and with the
                // validity check applied. An item without a parent is only removed from the view.
                if (this.calView.Schedule.Items.Contains(mfAppointment))
                {
                    this.calView.Schedule.Items.Remove(mfAppointment);
                }
                if (appointment.CalInformationItem != null)
                {
                    if (appointment.CalInformationItem.Parent != null)
                    {
                        appointment.CalInformationItem.Parent.DeleteItem(appointment.CalInformationItem.Guid, false);
                        OnRequestSave(appointment.CalInformationItem.Parent, true, false);
                    }
                }
            }
        }

        private void AppointmentSaveChanges(CalAppointment appointment)
        {
            if (appointment != null)
            {
                // New appointments are attached under the site's appointment root first, so they
                // have a parent when they are saved.
                if (appointment.IsNew)
                {
                    appointment.AddItemToAppointmentRootItem(CurrentSite);
                }
                // Pending edits are copied into the information item before it is saved.
                if (appointment.IsDirty)
                {
                    appointment.UpdateInformationItem();
                }
                if (appointment.CalInformationItem != null)
                {
                    // A "Metadata" subitem is added when it is missing, then the item is saved
                    // with its subitems and without the validity check.
                    if (appointment.CalInformationItem.GetItem("Metadata", "Metadata", false) == null)
                    {
                        this.informationManager.AddItem(appointment.CalInformationItem, "Metadata", "Metadata");
                    }
                    OnRequestSave(appointment.CalInformationItem, true, true);
                }
            }
        }

        private void BeginCalInit()
        {
            if (this.calView != null)
            {
                // calViewInit prevents a second BeginInit while one is already open; see also
                // EndCalInit.
                if (this.calViewInit == false)
                {
                    this.calView.BeginInit();
                    this.calViewInit = true;
                }
            }
        }

        /// <summary>
        /// Checks the new start and endtime of a modified appointment against those of other appointments,
        /// whether or not they share resources in the same period.
        /// </summary>
        /// <param name="modifiedAppointment">Appointment with new start and endtime: Adjust against 
        /// these values</param>
        /// <param name="usedResources">Receives the resources that are already used</param>
        /// <param name="appointmentsWithResources">Receives the appointments using those resources</param>
        private void CheckResourcesAvailibility(CalAppointment modifiedAppointment,
            List<CalResourceBase> usedResources, List<CalAppointment> appointmentsWithResources)
        {
            // Only appointments with resources are checked. Every other item in the modified time
            // span that shares a resource is recorded once in appointmentsWithResources, and each
            // shared resource is recorded once in usedResources.
            if (modifiedAppointment.Resources.Count > 0)
            {
                if (this.calView.Schedule != null)
                {
                    MindFusion.Scheduling.ItemCollection itemCollection =
                        this.calView.Schedule.GetAllItems(modifiedAppointment.StartTime, modifiedAppointment.EndTime);
                    if (itemCollection.Count > 0)
                    {
                        foreach (CalAppointment itemApp in itemCollection)
                        {
                            // The item itself is skipped by Id, and so is an item that starts
                            // exactly when the modified one ends: for 10:00–11:00, an 11:00–12:00
                            // booking of the same room is not reported.
                            if (!StringUtilities.StrEq(itemApp.Id, modifiedAppointment.Id) &&
                                itemApp.StartTime != modifiedAppointment.EndTime)
                            {
                                foreach (Resource itemResource in itemApp.Resources)
                                {
                                    CalResourceBase mfRes = (CalResourceBase)itemResource;
                                    // Matching goes through the modified appointment's
                                    // FindResource, so the resource recorded is the modified
                                    // appointment's own instance.
                                    CalResourceBase resource = modifiedAppointment.FindResource(mfRes);
                                    if (resource != null)
                                    {
                                        if (!usedResources.Contains(resource))
                                        {
                                            usedResources.Add(resource);
                                        }
                                        if (!appointmentsWithResources.Contains(itemApp))
                                        {
                                            appointmentsWithResources.Add(itemApp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void CheckStaffMemberUsage(CalAppointment modifiedAppointment,
            List<CalAppointment> appointmentsWithResources)
        {
            // Every contact of the modified appointment is compared, patients as well as staff. An
            // overlapping appointment is added once, at its first shared contact; usedResources is
            // not touched.
            if (modifiedAppointment.Contacts.Count > 0)
            {
                MindFusion.Scheduling.ItemCollection itemCollection =
                    this.calView.Schedule.GetAllItems(modifiedAppointment.StartTime, modifiedAppointment.EndTime);

                foreach (CalAppointment itemApp in itemCollection)
                {
                    if (!StringUtilities.StrEq(itemApp.Id, modifiedAppointment.Id) &&
                        itemApp.Contacts.Count > 0)
                    {
                        foreach (CalContact contact in modifiedAppointment.Contacts)
                        {
                            CalContact stfContact = itemApp.FindContact(contact);
                            if (stfContact != null)
                            {
                                if (!appointmentsWithResources.Contains(itemApp))
                                {
                                    appointmentsWithResources.Add(itemApp);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Contact_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // After a patient or staff member is checked or unchecked, the rows are updated and
            // the view scrolls back to the start of work time.
            this.AddContactToItemContactsCollection(e.Item);
            this.ScrollToWorkTimeStartHour();
        }

        private void CalendarDates(out DateTime startDate, out DateTime endDate)
        {
            // Defaults to today for views not handled below.
            startDate = DateTime.Now.Date;
            endDate = DateTime.Now.Date;
            if (this.calView.CurrentView == CalendarView.ResourceView)
            {
                startDate = this.calView.Date;
                endDate = this.calView.EndDate;
            }
            else if (this.calView.CurrentView == CalendarView.Month)
            {
                // Month: from day 1 of the shown month to day 1 of the next month, so a 30-day
                // month gives startDate.AddDays(30).
                startDate = new DateTime(calView.Date.Year, calView.Date.Month, 1);
                int days = DateTime.DaysInMonth(calView.Date.Year, calView.Date.Month);
                endDate = startDate.AddDays(days);
            }
            else if (this.calView.CurrentView == CalendarView.Timetable)
            {
                // Timetable: the first and last shown dates; PrintPreview then adds a day so the
                // last column is included.
                startDate = this.calView.TimetableSettings.Dates[0];
                endDate = this.calView.TimetableSettings.Dates[this.calView.TimetableSettings.Dates.Count - 1];
            }
        }

        private void CalendarDaySettings(GroupType groupType)
        {
            if (this.calCalendar != null)
            {
                // Reads the first date picked in calCalendar, so the picker needs a selection.
                DateTime selectedDate = this.calCalendar.SelectedDates[0];
                this.BeginCalInit();
                this.calView.CurrentView = CalendarView.Timetable;
                this.calView.GroupType = groupType;
                this.calView.Date = selectedDate.Date;
                this.calView.TimetableSettings.Dates.Clear();

                this.calView.TimetableSettings.WorkTimeStartHour = this.calSettings.WorktimeStartHour.Hours;
                this.calView.TimetableSettings.WorkTimeEndHour = this.calSettings.WorktimeEndHour.Hours;
                this.calView.TimetableSettings.TwelveHourFormat = this.calSettings.TwelveHourFormat;
                this.calView.TimetableSettings.Dates.Add(selectedDate);
                this.EndCalInit();

                // The view state is saved to the settings so that CurrentViewFromSetting can
                // restore the day view later.
                this.calSettings.SelectedDate = this.calView.Date;
                this.calSettings.CalendarGroupType = this.calView.GroupType;
                this.calSettings.CalendarDateRange = DateRange.Day;
                this.calSettings.CurrentView = this.calView.CurrentView;
            }
        }

        private void CalendarInitSettings()
        {
            this.BeginCalInit();
            // The class is registered before InteractiveItemType is set to it, so items the user
            // draws are CalAppointment instances, which the rest of this control casts them to.
            RegisterCustomAppointmentClass();
            this.calView.InteractiveItemType = typeof(CalAppointment);
            // The schedule is cleared here, before NewCalendarManager attaches it to the manager.
            this.calView.Schedule.Clear();
            this.calView.Culture = CultureInfo.CurrentUICulture;
            this.calView.TimetableSettings.WorkTimeStartHour = this.calSettings.WorktimeStartHour.Hours;
            this.calView.TimetableSettings.WorkTimeEndHour = this.calSettings.WorktimeEndHour.Hours;
            this.calView.TimetableSettings.TwelveHourFormat = this.calSettings.TwelveHourFormat;
            this.calView.DateTimeFormat.FirstDayOfWeek = this.calSettings.FirstDayOfWeek;
            this.calView.FirstWeekendDay = this.calSettings.FirstWeekendDay;
            this.calView.CurrentView = this.calSettings.CurrentView;
            this.calView.DisableReminders = this.calSettings.DisableReminders;
            this.calView.RemindersCheckInterval = this.calSettings.RemindersCheckInterval;

            this.calView.TimetableSettings.CalendarStyle.Style = Theme.EvvoDor.TimetableStyle;
            this.calView.ResourceViewSettings.CalendarStyle.Style = Theme.EvvoDor.ResourceViewCalendarStyle;
            this.calView.ResourceViewSettings.CellStyle.Style = Theme.EvvoDor.ResourceViewCellStyle;

            this.calView.TimetableSettings.MaxAllDayItems = this.calSettings.MaxAllDayItems;

            // Month styling is applied once during setup, whatever view is current.
            this.CalendarMonthView();
            this.calCalendar.SelectedDate = DateTime.Now;
            this.EndCalInit();
        }

        private void CalendarMonthSettings()
        {
            this.BeginCalInit();
            // Month view without grouping; the choice is saved so CurrentViewFromSetting can
            // restore it.
            this.calView.GroupType = GroupType.None;
            this.calView.CurrentView = CalendarView.Month;
            this.calSettings.CalendarGroupType = this.calView.GroupType;
            this.calSettings.CurrentView = this.calView.CurrentView;
            this.calSettings.CalendarDateRange = DateRange.Month;
            this.EndCalInit();
        }

        private void CalendarMonthView()
        {
            this.BeginCalInit();
            // Only styles are set here; the current view is left unchanged.
            this.calView.GroupType = GroupType.None;
            this.calView.MonthSettings.CalendarStyle.Style = Theme.EvvoDor.MonthStyle;
            this.calView.MonthSettings.HeaderStyle.Style = Theme.EvvoDor.MonthHeaderStyle;
            this.calView.MonthSettings.DaySettings.CalendarStyle.Style = Theme.EvvoDor.MonthDaySettingsStyle;
            this.calView.MonthSettings.Style = Theme.EvvoDor.Month;
            this.calView.MonthSettings.DaySettings.Style = Theme.EvvoDor.MonthDaySettings;
            this.EndCalInit();
        }

        private ResourceViewSettings CalendarResourceDaySettings()
        {
            ResourceViewSettings resourceViewSettings = new ResourceViewSettings();
            // Day layout for the resource view. The bottom timeline has 30-minute cells with a
            // Minute unit, which ScrollToSelectedTime relies on: hour 8 scrolls to 8 × 60 / 30 =
            // 16 cells.
            resourceViewSettings.TopTimelineSettings.NowFillBrush = Brushes.Red;
            resourceViewSettings.Timelines = 3;
            resourceViewSettings.GroupRowHeader = true;
            resourceViewSettings.TopTimelineSettings.Unit = TimeUnit.Week;
            resourceViewSettings.TopTimelineSettings.UnitCount = 1;
            resourceViewSettings.TopTimelineSettings.Format = "D";
            resourceViewSettings.MiddleTimelineSettings.Unit = TimeUnit.Day;
            resourceViewSettings.MiddleTimelineSettings.UnitCount = 1;
            resourceViewSettings.MiddleTimelineSettings.Format = "HH:mm";
            resourceViewSettings.BottomTimelineSettings.Unit = TimeUnit.Minute;
            resourceViewSettings.BottomTimelineSettings.UnitCount = 30;
            resourceViewSettings.BottomTimelineSettings.Format = "mm";
            resourceViewSettings.ViewStyle = ResourceViewStyle.Flat;
            return resourceViewSettings;
        }

        private ResourceViewSettings CalendarResourceMonthSettings()
        {
            // Month layout: two timelines, weeks above and 12-day cells below. The bottom unit is
            // not Minute, so ScrollToSelectedTime does not scroll horizontally here.
            return new ResourceViewSettings
            {
                TopTimelineSettings =
                {
                    NowFillBrush = Brushes.Red
                },
                Timelines = 2,
                GroupRowHeader = true,
                MiddleTimelineSettings =
                {
                    Unit = TimeUnit.Week,
                    UnitCount = 1,
                    Format = "d"
                },
                BottomTimelineSettings =
                {
                    Unit = TimeUnit.Day,
                    UnitCount = 12,
                    Format = "HH"
                },
                ViewStyle = ResourceViewStyle.Flat
            };
        }

        private ResourceViewSettings CalendarResourceWeekSettings()
        {
            // Week layout: weeks above and 4-day cells below; as with the month layout, no
            // horizontal scroll to the work start hour.
            return new ResourceViewSettings
            {
                TopTimelineSettings =
                {
                    NowFillBrush = Brushes.Red
                },
                Timelines = 2,
                GroupRowHeader = true,
                MiddleTimelineSettings =
                {
                    Unit = TimeUnit.Week,
                    UnitCount = 1,
                    Format = "D"
                },
                BottomTimelineSettings =
                {
                    Unit = TimeUnit.Day,
                    UnitCount = 4,
                    Format = "HH"
                },
                ViewStyle = ResourceViewStyle.Flat
            };
        }

        private void CalendarSelectionChanged(SelectedDatesCollection selectedDates)
        {
            this.BeginCalInit();

            // Resource view: a one-day span starting at the picked date, whatever range the
            // settings hold.
            if (this.calView.CurrentView == CalendarView.ResourceView)
            {
                this.calView.Date = selectedDates[0];
                this.calView.EndDate = this.calView.Date.AddDays(1);
            }
            else if (this.calView.CurrentView == CalendarView.Month)
            {
                DateTime selectedDate = selectedDates[0];
                // Month view: the view date moves to day 1 of the picked month.
                DateTime monthViewStartDate = new DateTime(selectedDate.Year, selectedDate.Month, 1);
                this.calView.Date = monthViewStartDate;
            }
            else if (this.calView.CurrentView == CalendarView.Timetable)
            {
                // Timetable: a week range rebuilds the whole week around the date picked in
                // calCalendar; otherwise only the picked date is shown.
                if (this.calSettings.CalendarDateRange == DateRange.Week)
                {
                    this.CalendarWeekSettings();
                }
                else
                {
                    this.calView.TimetableSettings.Dates.Clear();
                    this.calView.TimetableSettings.Dates.Add(selectedDates[0]);
                }
            }
            this.EndCalInit();

            this.ScrollToWorkTimeStartHour();
            this.SelectedDateToSetting();
        }

        private void CalendarWeekSettings()
        {
            this.BeginCalInit();
            // Reads the first date picked in calCalendar, which must have a selection.
            DateTime selectedDate = this.calCalendar.SelectedDates[0];
            this.calView.CurrentView = CalendarView.Timetable;
            this.calView.GroupType = GroupType.None;
            this.calView.TimetableSettings.WorkTimeStartHour = this.calSettings.WorktimeStartHour.Hours;
            this.calView.TimetableSettings.WorkTimeEndHour = this.calSettings.WorktimeEndHour.Hours;
            this.calView.TimetableSettings.TwelveHourFormat = this.calSettings.TwelveHourFormat;
            this.calView.TimetableSettings.ShowDayHeader = true;

            this.calSettings.SelectedDate = selectedDate;
            this.calSettings.WeekDate = selectedDate;
            this.calSettings.CurrentView = this.calView.CurrentView;
            this.calSettings.CalendarGroupType = this.calView.GroupType;
            this.calSettings.CalendarDateRange = DateRange.Week;
            // Saves both SelectedDate and WeekDate, then fills the six timetable dates.
            this.WeekView(selectedDate);
            this.EndCalInit();
        }

        private void CarViewable_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // A null car from a non-car item is ignored by AddCarToResourceCollection.
            CalCarViewableItem car = e.Item as CalCarViewableItem;
            this.AddCarToResourceCollection(car);
            this.ScrollToWorkTimeStartHour();
        }

        private void CarsSortDescription()
        {
            // Clears any existing sort before sorting cars by name.
            if (lbCars.Items.SortDescriptions.Count > 0)
            {
                lbCars.Items.SortDescriptions.Clear();
            }
            lbCars.Items.SortDescriptions.Add(new SortDescription("CarName", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Check registration of the CalAppointment class 
        /// </summary>
        private static void RegisterCustomAppointmentClass()
        {
            // Registration is done through static Schedule methods, shared by all schedules, and
            // is undone in Dispose; the check avoids registering the class twice.
            if (!Schedule.IsClassRegistered(typeof(CalAppointment)))
            {
                Schedule.RegisterItemClass(typeof(CalAppointment), "CalAppointment", 1);
            }
        }

        private void CalSettingsInstance()
        {
            // Created and loaded only once. The += copies the delegates subscribed to this
            // control's RequestSetting and SetSetting at this moment, so the host must subscribe
            // before Initialise for the settings to reach it.
            if (this.calSettings == null)
            {
                this.calSettings = new CalSettings();
                this.calSettings.RequestSetting += RequestSetting;
                this.calSettings.SetSetting += SetSetting;
                this.calSettings.LoadSettings();
            }
        }

        private CalAppointment CreateNewAppointment(Selection calSelection)
        {
            string appointmentId = NewAppointmentId();
            IInformationItem appInfoItem = CreateInformationItem(appointmentId);
            // The new appointment starts at the first selected range and lasts 30 minutes: a
            // selection at 09:00 gives 09:00–09:30.
            CalAppointment newApp = new CalAppointment()
            {
                CalInformationItem = appInfoItem,
                Id = appointmentId,
                StartTime = calSelection.Ranges[0],
                EndTime = calSelection.Ranges[0].AddMinutes(30)
            };
            // The selection's contact, if it is a CalContact, becomes the first attendee; any
            // other value passes null.
            newApp.ContactAdd(calSelection.Contact as CalContact);
            bool? dialogResult = OpenAppointmentWindow(newApp);
            // null means the dialog was not confirmed. On OK, OpenAppointmentWindow has already
            // saved the appointment and added it to the schedule.
            if (dialogResult != true)
            {
                newApp = null;
            }
            return newApp;
        }

        private void DayViewNoGrouping()
        {
            this.CalendarDaySettings(GroupType.None);
            this.ScrollToWorkTimeStartHour();
        }

        private void Dispose(bool disposing)
        {
            // Only the first call does any work; the class is unregistered only for a
            // Dispose(true) call.
            if (!this.disposed)
            {
                if (disposing && Schedule.IsClassRegistered(typeof(CalAppointment)))
                {
                    Schedule.UnregisterClass(typeof(CalAppointment));
                }
                this.disposed = true;
            }
        }

        private void EndCalInit()
        {
            if (this.calView != null)
            {
                // Closes the open BeginInit and clears calViewInit; when none is open, nothing
                // happens.
                if (this.calViewInit == true)
                {
                    this.calView.EndInit();
                    this.calViewInit = false;
                }
            }
        }

        private void FilterCars()
        {
            // The predicate reads filterCarString, so the text is stored first. Assigning Filter
            // again makes the view re-evaluate every car.
            this.filterCarString = this.textCarFilter.Text;
            CollectionViewSource.GetDefaultView(this.calMng.CarViewable).Filter = FilterCarPredicate;
        }

        private void FilterRooms()
        {
            string filterRoomString = this.textRoomFilter.Text;

            ICollectionView roomView = CollectionViewSource.GetDefaultView(this.calMng.RoomViewable);
            if (roomView != null)
            {
                // The lambda keeps the text from this call, so each keystroke sets a new filter.
                // Empty text accepts all items; otherwise only rooms whose name contains the text,
                // ignoring case, pass.
                roomView.Filter = item =>
                {
                    CalRoomViewableItem room = item as CalRoomViewableItem;
                    if (!string.IsNullOrEmpty(filterRoomString))
                    {
                        if (room != null)
                        {
                            if (StringUtilities.Contains(room.RoomName, filterRoomString, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                };
            }
        }

        private void FilterStaff()
        {
            filterStaffString = this.textStaffMemberFilter.Text;

            ICollectionView staffView = CollectionViewSource.GetDefaultView(this.calMng.StaffMembers);
            if (staffView != null)
            {
                // Unlike FilterRooms, this lambda reads the field at evaluation time. Items that
                // are not CalViewableItem are rejected, and matching is done on Header, ignoring
                // case.
                staffView.Filter = item =>
                {
                    bool returnValue = false;
                    CalViewableItem viewableItem = item as CalViewableItem;
                    if (viewableItem != null)
                    {
                        if (!string.IsNullOrEmpty(filterStaffString))
                        {
                            if (StringUtilities.Contains(viewableItem.Header, filterStaffString, StringComparison.OrdinalIgnoreCase))
                            {
                                returnValue = true;
                            }
                        }
                        else
                        {
                            returnValue = true;
                        }
                    }
                    return returnValue;
                };
            }
        }

        private void GroupByCars()
        {
            if (this.calView != null)
            {
                this.BeginCalInit();
                // Clearing first removes rows left over from room or staff grouping before only
                // the checked cars are added.
                this.calView.ItemResources.Clear();
                this.AddCarsToItemResources();

                this.calView.CurrentView = CalendarView.ResourceView;
                this.calView.GroupType = GroupType.Resources;
                this.EndCalInit();
                this.ScrollToWorkTimeStartHour();
            }

        }

        private void GroupByContacts()
        {
            if (this.calView != null)
            {
                this.BeginCalInit();

                // Only checked patients become rows after the contact rows are cleared;
                // ResourceViewGroupByContacts switches the view to contact grouping.
                this.calView.ItemContacts.Clear();
                this.ResourceViewGroupByContacts();
                this.AddPatientsToItemContacts();

                this.EndCalInit();
                this.ScrollToWorkTimeStartHour();
            }
        }

        private void GroupByLocations()
        {
            if (this.calView != null)
            {
                this.BeginCalInit();
                // Same pattern as GroupByCars, with checked rooms.
                this.calView.ItemResources.Clear();
                this.AddRoomsToItemResources();

                this.calView.CurrentView = CalendarView.ResourceView;
                this.calView.GroupType = GroupType.Resources;
                this.EndCalInit();
                this.ScrollToWorkTimeStartHour();
            }
        }

        // Called by ResourceViewGrouping
        private void GroupByResources()
        {
            this.BeginCalInit();
            this.calView.ItemResources.Clear();

            // Checked rooms and checked staff members (as resources) share one resource grouping.
            this.AddRoomsToItemResources();
            this.AddStaffMembersToResources();

            this.calView.CurrentView = CalendarView.ResourceView;
            this.calView.GroupType = GroupType.Resources;
            this.EndCalInit();
            this.ScrollToWorkTimeStartHour();
        }

        private void GroupByStaffMembers()
        {
            if (this.calView != null)
            {
                this.BeginCalInit();

                // Contact rows are rebuilt from the checked staff members only.
                this.calView.ItemContacts.Clear();
                this.calView.CurrentView = CalendarView.ResourceView;
                this.calView.GroupType = GroupType.Contacts;

                this.AddStaffMembersToItemContacts();

                this.EndCalInit();
                this.ScrollToWorkTimeStartHour();
            }
        }

        /// <summary>
        /// Set the calendar view
        /// </summary>
        private void ResourceViewGroupByContacts()
        {
            // Each property is assigned only when it differs from the current value.
            if (this.calView.CurrentView != CalendarView.ResourceView)
            {
                this.calView.CurrentView = CalendarView.ResourceView;
            }
            if (this.calView.GroupType != GroupType.Contacts)
            {
                this.calView.GroupType = GroupType.Contacts;
            }
        }

        private bool IsGroupBy(TabItem tabItem)
        {
            // The active tab of TabResources decides which list's check changes are shown as rows.
            return this.TabResources.SelectedItem.Equals(tabItem);
        }

        private void NewCalendarManager()
        {
            if (this.calMng == null)
            {
                // Looks for an item with a fixed Guid under the root. When it is missing, the
                // site's appointment root is obtained from CalManager and saved without subitems
                // and without the validity check.
                this.appRootItem = this.InformationManager.RootItem.GetItem(new Guid("3C5EA7C3-CB47-4540-9191-76D6F81A4ABE"), false);
                if (this.appRootItem == null)
                {
                    this.appRootItem = CalManager.GetAppointmentRootItem(CurrentSite);
                    OnRequestSave(this.appRootItem, false, true);
                }
                // The manager is built once, shares this control's settings and the view's
                // schedule, and reports refreshes through calMng_RefreshRequested. As with the
                // settings, translation subscribers are copied at this point.
                this.calMng = new CalManager(this.InformationManager, this.CurrentSite);
                this.calMng.RequestTranslation += RequestTranslation;
                this.calMng.Settings = this.calSettings;
                this.calMng.MfSchedule = this.calView.Schedule;
                this.calMng.CompaniesRootItem = this.CompaniesRootItem;
                this.calMng.RefreshRequested += new EventHandler<EventArgs>(calMng_RefreshRequested);
            }
        }

        private bool? OpenAppointmentWindow(CalAppointment appointment)
        {
            // The window gets the same settings, authoriser, schedule, translations and lists as
            // this control; its RequestSave is handled by form_RequestSave.
            WinAppointment form = new WinAppointment(appointment);
            form.Translations = Translations;
            form.RequestSetting += RequestSetting;
            form.SetSetting += SetSetting;
            form.Settings = this.calSettings;
            form.CurrentSite = this.CurrentSite;
            form.Authoriser = this.Authoriser;
            form.CalSchedule = this.calView.Schedule;
            form.DataContext = this.DataContext;
            form.RequestTranslation += RequestTranslation;
            form.RequestSave += new EventHandler<CalRequestSaveEventArgs>(form_RequestSave);

            form.Patients = calMng.PatientsViewable;
            form.StaffMembers = calMng.StaffMembers;
            form.CarResources = calMng.CarViewable;
            form.RoomResources = calMng.RoomViewable;

            form.Owner = Window.GetWindow(this);
            form.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            form.Initialize();
            bool? dialogResult = form.ShowDialog();

            // On OK, an appointment marked deleted is removed; otherwise it is saved, added to the
            // schedule if missing, and given the selected company when it has none. Any other
            // result changes nothing here.
            if (dialogResult == true)
            {
                appointment = form.Appointment;
                if (appointment.IsDeleted)
                {
                    AppointmentDelete(appointment);
                }
                else
                {
                    AppointmentSaveChanges(appointment);
                    Appointment addedAppointment = appointment as Appointment;
                    if (!this.calView.Schedule.Items.Contains(addedAppointment))
                    {
                        this.calView.Schedule.Items.Add(addedAppointment);
                    }
                    AppointmentCompany(appointment);
                }
            }
            return dialogResult;
        }

        private void PatientDetails_Click(object sender, RoutedEventArgs e)
        {
            // Prints the patient selected in the list; no selection does nothing.
            CalContactViewableItem item = this.lbPatients.SelectedItem as CalContactViewableItem;
            if (item != null)
            {
                this.PrintPreview(item);
            }
        }

        private void PatientsSortDescription()
        {
            // Sorts by last name, then first name.
            if (lbPatients.Items.SortDescriptions.Count > 0)
            {
                lbPatients.Items.SortDescriptions.Clear();
            }
            lbPatients.Items.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
            lbPatients.Items.SortDescriptions.Add(new SortDescription("FirstName", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Populating the list of the StaffTypes, so that the proper Header 
        /// can be found for the Guid in the Staff Roles property.
        /// </summary>
        private List<CategoryWrapper> PopulateStaffTypes()
        {
            List<CategoryWrapper> StaffTypeList = new List<CategoryWrapper>();
            // Staff types are the "Category" subitems at this path below the site root; when the
            // path is missing, an empty list is returned.
            IInformationItem staffTypes =
                    this.InformationManager.SiteRootItem.GetItemByPath(
                    "SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Staff types", false);
            if (staffTypes != null)
            {
                foreach (IInformationItem staffType in staffTypes.SubItems.Values)
                {
                    if (staffType.ItemType.Name == "Category")
                    {
                        StaffTypeList.Add(new CategoryWrapper(staffType, this.LanguageOb));
                    }
                }
            }
            // Sorted by Index so the role names are added in category order.
            StaffTypeList.Sort(CompareStaffTypesIndex);
            return StaffTypeList;
        }

        /// <summary>
        /// This method will determine the grouping related method to use, it will default back the calendar view.
        /// In case of grouping, the grouping method as well as the List is set.
        /// </summary>
        private GroupType PrintReportGrouping()
        {
            // Patients and staff tabs map to contact grouping, rooms and cars to resource
            // grouping; any other tab, or a view other than the resource view, gives None.
            GroupType grType = GroupType.None;
            if (this.calView.CurrentView == CalendarView.ResourceView)
            {
                if (this.IsGroupBy(TabItemPatients) ||
                        this.IsGroupBy(TabItemStaffMembers))
                {
                    grType = GroupType.Contacts;
                }
                else if (this.IsGroupBy(TabItemRooms))
                {
                    grType = GroupType.Resources;
                }
                else if (this.IsGroupBy(TabItemCars))
                {
                    grType = GroupType.Resources;
                }
            }
            return grType;
        }

        /// <summary>
        /// Grouping in ResourceView by the various Tabs
        /// </summary>
        /// <param name="selectedTabItem"></param>
        private void ResourceViewGrouping(TabItem selectedTabItem)
        {
            // A tab not listed leaves the grouping unchanged.
            if (selectedTabItem.Equals(TabItemPatients))
            {
                this.GroupByContacts();
            }
            else if (selectedTabItem.Equals(TabItemStaffMembers))
            {
                this.GroupByStaffMembers();
            }
            else if (selectedTabItem.Equals(TabItemRooms))
            {
                this.GroupByLocations();
            }
            else if (selectedTabItem.Equals(TabItemCars))
            {
                this.GroupByCars();
            }
            else if (selectedTabItem.Equals(TabItemResources))
            {
                this.GroupByResources();
            }
        }

        private void RoomViewable_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // A null room from a non-room item is ignored by AddRoomToResourceCollection.
            CalRoomViewableItem room = e.Item as CalRoomViewableItem;
            this.AddRoomToResourceCollection(room);
            this.ScrollToWorkTimeStartHour();
        }

        private void RoomsSortDescription()
        {
            // Clears any existing sort before sorting rooms by name.
            if (lbRooms.Items.SortDescriptions.Count > 0)
            {
                lbRooms.Items.SortDescriptions.Clear();
            }
            lbRooms.Items.SortDescriptions.Add(new SortDescription("RoomName", ListSortDirection.Ascending));
        }

        private void SaveScrollPos()
        {
            // Captured before a dialog or edit and written back by SetScrollPos afterwards, so the
            // view returns to the position the user had.
            this.vScrollPos = this.calView.VScrollPos;
            this.hScrollPos = this.calView.HScrollPos;
        }

        private void Schedule_ItemReminderTriggered(object sender, ItemEventArgs e)
        {
            CalAppointment curAppointment = e.Item as CalAppointment;
            if (curAppointment != null)
            {
                string caption = OnRequestTranslation(10, "Appointment");
                // The message has the participants, then the subject or, when there is none, the
                // reminder message, then the start and end times, for example "09:00 - 09:30".
                string appText = curAppointment.Participants;
                if (!string.IsNullOrEmpty(curAppointment.Subject))
                {
                    appText += Environment.NewLine + curAppointment.Subject;
                }
                else if (!string.IsNullOrEmpty(curAppointment.Reminder.Message))
                {
                    appText += Environment.NewLine + curAppointment.Reminder.Message;
                }
                appText += Environment.NewLine +
                    curAppointment.StartTime.ToShortTimeString() + " - " +
                    curAppointment.EndTime.ToShortTimeString();

                MessageBox.Show(appText, caption);
                curAppointment.Reminder = null; //Prevent popping up now again and again
            }
        }

        private void ScrollToSelectedTime(int selectedHour)
        {

            if (this.calView != null)
            {
                // Timetable: the cell index is the chosen hour minus the timetable StartTime (in
                // minutes), divided by CellTime. With hour 8, StartTime 360 and 30-minute cells:
                // (480 − 360) / 30 = 4. Integer division drops a partial cell.
                if (this.calView.CurrentView == CalendarView.Timetable)
                {
                    long selectedTimeTicks = (TimeSpan.FromHours(selectedHour)).Ticks -
                        TimeSpan.FromMinutes(this.calView.TimetableSettings.StartTime).Ticks;
                    long scrollPeriodTicks = this.calView.TimetableSettings.CellTime.Ticks;
                    int vscrollFactor = (int)(selectedTimeTicks / scrollPeriodTicks);
                    this.calView.VScrollPos = vscrollFactor;
                }
                else if ((this.calView.CurrentView == CalendarView.ResourceView)
                    && (this.calView.ResourceViewSettings.BottomTimelineSettings.Unit == TimeUnit.Minute)
                    )
                {
                    // Resource view with minute cells: the hour in minutes divided by the cell
                    // size, so hour 8 with 30-minute cells gives 16. Other views and units are not
                    // scrolled.
                    double selectedTimeSlot = (double)(selectedHour * 60) / (double)(calView.ResourceViewSettings.BottomTimelineSettings.UnitCount);
                    this.calView.HScrollPos = selectedTimeSlot;
                }
            }
        }

        private void ScrollToWorkTimeStartHour()
        {
            // Uses the work start hour that was copied into the view from the settings.
            this.ScrollToSelectedTime(this.calView.TimetableSettings.WorkTimeStartHour);
        }

        private int SelectedCompanyIndex()
        {
            int returnIndex = 0;
            // Finds the company saved by PrepareForClose. When nothing is stored or no item has
            // that Guid, index 0, the "All Companies" placeholder, is used.
            Guid company = this.calSettings.OnRequestUserSetting<Guid>("CalSelectedCompany", Guid.Empty);
            if (company != Guid.Empty)
            {
                if (this.cboSelectCompany.Items.Count > 0)
                {
                    for (int itemIndex = 0; itemIndex < this.cboSelectCompany.Items.Count; itemIndex++)
                    {
                        IInformationItem itm = this.cboSelectCompany.Items[itemIndex] as IInformationItem;
                        if (itm != null)
                        {
                            if (itm.Guid == company)
                            {
                                returnIndex = itemIndex;
                                break;
                            }
                        }
                    }
                }
            }
            return returnIndex;
        }

        private CategoryWrapper SelectedIndicationCategory(CalAppointment app)
        {
            CategoryWrapper returnCategory = null;
            if (app != null)
            {
                // A hidden ListBox, created once, does the Guid-to-category lookup:
                // SelectedValuePath "Guid" means setting SelectedValue selects the category with
                // that Guid. Its DataContext is copied from this control when it is created, not
                // bound.
                if (this.appointmentIndicationCategories == null)
                {
                    this.appointmentIndicationCategories = new ListBox();
                    this.appointmentIndicationCategories.DataContext = this.DataContext;
                    this.appointmentIndicationCategories.SelectedValuePath = "Guid";
                    this.appointmentIndicationCategories.SetBinding(ItemsControl.ItemsSourceProperty, "AppointmentIndicationCategories");
                }
                // An appointment without an indication, or one whose Guid matches no category,
                // gives null.
                if (app.CalAppointmentIndication != Guid.Empty)
                {
                    appointmentIndicationCategories.SelectedValue = app.CalAppointmentIndication;

                    returnCategory = appointmentIndicationCategories.SelectedItem as CategoryWrapper;
                }
            }
            return returnCategory;
        }

        private void SelectedDateToSetting()
        {
            // Only a picked date is saved; a cleared picker leaves the stored date as it was.
            if (this.calCalendar.SelectedDate != null)
            {
                this.calSettings.SelectedDate = (DateTime)this.calCalendar.SelectedDate;
            }
        }

        private void SetBackgroundColor(CalAppointment app)
        {
            CategoryWrapper cat = this.SelectedIndicationCategory(app);
            // Only categories with a colour change the item's style; otherwise the existing style
            // is kept.
            if (cat != null && !string.IsNullOrEmpty(cat.Colour))
            {
                CalendarStyle cs = new CalendarStyle();
                cs.Background = MyBrush(cat.Colour);
                this.calView.SetItemStyle(app, cs);
            }
        }

        private void SetPermission()
        {
            // In-place create and edit follow the "Allow-EditAppointment" permission only, unlike
            // AllowInplaceEdit, which takes a wanted value.
            if (Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                calView.AllowInplaceCreate = true;
                calView.AllowInplaceEdit = true;
            }
            else
            {
                calView.AllowInplaceCreate = false;
                calView.AllowInplaceEdit = false;
            }
        }

        private void SetUserSettings()
        {
            this.calView.FirstWeekendDay = this.calSettings.FirstWeekendDay;
            this.calView.DateTimeFormat.FirstDayOfWeek = this.calSettings.FirstDayOfWeek;
            this.calView.TimetableSettings.WorkTimeEndHour = this.calSettings.WorktimeEndHour.Hours;
            this.calView.TimetableSettings.WorkTimeStartHour = this.calSettings.WorktimeStartHour.Hours;
            this.calView.TimetableSettings.TwelveHourFormat = this.calSettings.TwelveHourFormat;
            // Re-applies week, work time and clock settings to the view, then restores the saved
            // view.
            this.CurrentViewFromSetting();
        }

        private void CurrentViewFromSetting()
        {
            CalendarView curView = this.calSettings.CurrentView;
            // Timetable with a week or day range, and month with a month range, go through their
            // own setup methods. A saved resource view always opens grouped by the patients tab.
            // Anything else only sets the view type.
            if (curView == CalendarView.Timetable && this.calSettings.CalendarDateRange == DateRange.Week)
            {
                this.CalendarWeekSettings();
            }
            else if (curView == CalendarView.Timetable && this.calSettings.CalendarDateRange == DateRange.Day)
            {
                this.DayViewNoGrouping();
            }
            else if (curView == CalendarView.Month && this.calSettings.CalendarDateRange == DateRange.Month)
            {
                this.CalendarMonthSettings();
            }
            else if (curView == CalendarView.ResourceView)
            {
                this.SetResourceView(this.TabItemPatients);
            }
            else
            {
                this.calView.CurrentView = curView;
            }
        }

        /// <summary>
        /// Update Calendar date of the calView; 
        /// the calCalendar DateSelected always holds updated date
        /// </summary>
        private void SyncCalendarDates()
        {
            if (this.calView != null)
            {
                // Only a picked date is copied, without its time of day.
                if (this.calCalendar.SelectedDate != null)
                {
                    DateTime calendarDate = (DateTime)calCalendar.SelectedDate;
                    this.calView.Date = calendarDate.Date;
                }
            }
        }

        private void SetResourceView(TabItem selectedTabItem)
        {
            this.SyncCalendarDates();
            // Day: one day from the picked date. Week: from CalTools.WeekStartDate for 7 days.
            // Month: from month start to CalTools.CurrentMonthEnd. Each range uses its own
            // timeline layout. Any other range keeps the current dates and layout.
            if (calSettings.CalendarDateRange == DateRange.Day)
            {
                calView.EndDate = calView.Date.AddDays(1);
                calView.ResourceViewSettings = CalendarResourceDaySettings();
            }
            else if (calSettings.CalendarDateRange == DateRange.Week)
            {
                calView.Date = CalTools.WeekStartDate(calView.Date);
                calView.EndDate = calView.Date.AddDays(7);
                calView.ResourceViewSettings = CalendarResourceWeekSettings();
            }
            else if (calSettings.CalendarDateRange == DateRange.Month)
            {
                calView.Date = CalTools.CurrentMonthStart(calView.Date);
                calView.EndDate = CalTools.CurrentMonthEnd(calView.Date);
                calView.ResourceViewSettings = CalendarResourceMonthSettings();
            }
            // After regrouping by the chosen tab, in-place editing is switched off, and the view
            // type is saved while the date range setting is kept.
            this.ResourceViewGrouping(selectedTabItem);
            this.AllowInplaceEdit(false);
            this.calSettings.CurrentView = CalendarView.ResourceView;
        }

        private void SetScrollPos()
        {
            // Restores the positions saved by SaveScrollPos.
            this.calView.VScrollPos = this.vScrollPos;
            this.calView.HScrollPos = this.hScrollPos;
        }

        private void SetTimeTableView()
        {
            // Reads the view and range that the button handlers have just stored. A combination
            // not listed changes nothing.
            if (this.calSettings.CurrentView == CalendarView.Timetable)
            {
                if (this.calSettings.CalendarDateRange == DateRange.Day)
                {
                    this.DayViewNoGrouping();
                }
                else if (this.calSettings.CalendarDateRange == DateRange.Week)
                {
                    this.CalendarWeekSettings();
                }
            }
            else if (this.calSettings.CurrentView == CalendarView.Month &&
                     this.calSettings.CalendarDateRange == DateRange.Month)
            {
                this.CalendarMonthSettings();
            }
        }

        private void ShowPatientsOfSelectedCompany()
        {
            // Stores the current text and company in the fields that FilterCompany reads;
            // assigning Filter again re-filters the patients list.
            this.filterPatientString = this.textPatientFilter.Text;
            this.filterCompany = this.cboSelectCompany.SelectedItem as IInformationItem;
            CollectionViewSource.GetDefaultView(this.calMng.PatientsViewable).Filter = FilterCompany;
        }

        private bool? ShowResourceUsage(CalAppointment appointmentItem,
            List<CalResourceBase> usedResources, List<CalAppointment> appointmentsWithResources)
        {
            bool? result = null;

            // The dialog is shown only when there is a conflict; otherwise null is returned.
            if (appointmentsWithResources != null && appointmentsWithResources.Count > 0)
            {
                WinResourceUsage f = new WinResourceUsage()
                {
                    DataContext = this.DataContext,
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ShowInTaskbar = false
                };
                f.Initialize(appointmentItem, usedResources, appointmentsWithResources);
                result = f.ShowDialog();
            }

            return result;
        }

        private void ShowResources()
        {
            this.BeginCalInit();
            // Without a manager the lists are not loaded, but the reminder handler and user
            // settings are still applied.
            if (this.calMng != null)
            {
                // The company list is filled first because AddAppointmentsToScheduleItems reads
                // the selected company.
                this.CompanyListItemSource();
                this.calView.Schedule.Contacts.Clear();
                this.calView.Schedule.Resources.Clear();
                this.calView.Schedule.Locations.Clear();
                this.calView.Schedule.Items.Clear();

                // The schedule collections are cleared and rebuilt in order: contacts and
                // resources first, then appointments that refer to them.
                this.AddPatientsToScheduleContacts();
                this.AddStaffMembersToScheduleContacts();
                this.AddRoomsToScheduleResources();
                this.AddCarsToScheduleResources();
                this.AddAppointmentsToScheduleItems();

                this.ShowPatientsOfSelectedCompany(); //must be called after the list has been instantiated
            }
            this.calView.Schedule.ItemReminderTriggered += new EventHandler<ItemEventArgs>(Schedule_ItemReminderTriggered);

            this.SetUserSettings();
            this.EndCalInit();
        }

        private WinPrintDates ShowWinPrintDates()
        {
            WinPrintDates winPrintDates = new WinPrintDates()
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = this.DataContext
            };
            // Prefills the dialog with the shown range, cut to whole days.
            this.CalendarDates(out DateTime startDate, out DateTime endDate);
            winPrintDates.StartDate = startDate.Date;
            winPrintDates.EndDate = endDate.Date;
            return winPrintDates;

        }

        private void StaffMembers_Click(object sender, RoutedEventArgs e)
        {
            // Prints the staff member selected in lbCPOs; no selection does nothing.
            CalStaffMemberViewableItem item = this.lbCPOs.SelectedItem as CalStaffMemberViewableItem;
            if (item != null)
            {
                this.PrintPreview(item);
            }
        }

        private void TabResources_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TabControl control = sender as TabControl;
            if (control != null)
            {
                TabItem selectedTab = control.SelectedItem as TabItem;
                if (selectedTab != null)
                {
                    // Regroups only when the mouse-up position hits the selected tab's own
                    // element, so other mouse-ups reaching this handler do not change the view.
                    if (selectedTab.InputHitTest(e.GetPosition(selectedTab)) != null)
                    {
                        this.SetResourceView(selectedTab);
                    }
                }
            }
        }

        // Called from XAML
        private void TextBlock_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textblock = sender as TextBlock;
            if (textblock != null)
            {
                // Each menu item whose Tag parses to a positive text id is translated, with its
                // current header as the default; other items keep their header. Every item must be
                // a MenuItem for this loop.
                foreach (MenuItem item in textblock.ContextMenu.Items)
                {
                    int textId = CalTools.StringToObj<int>(item.Tag as string);
                    if (textId > 0)
                    {
                        item.Header = OnRequestTranslation(textId, item.Header as string);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the dates for the calendar whilst in week view.
        /// </summary>
        private void WeekView(DateTime selectedDate)
        {
            // Six timetable columns are added, days 0 to 5 from CalTools.WeekStartDate; the
            // seventh day is not shown.
            this.calView.TimetableSettings.Dates.Clear();
            DateTime firstDayOfWeek = CalTools.WeekStartDate(selectedDate);
            for (int daysFromFirstDay = 0; daysFromFirstDay < 6; daysFromFirstDay++) //Only Mo - Sa
            {
                DateTime weekDay = firstDayOfWeek.AddDays(daysFromFirstDay);
                this.calView.TimetableSettings.Dates.Add(weekDay);
            }
        }

        private void buttonDayView_Click(object sender, RoutedEventArgs e)
        {
            // The settings are written first because SetTimeTableView reads them; editing is
            // re-enabled because SetResourceView turns it off, subject to the permission.
            this.calSettings.CurrentView = CalendarView.Timetable;
            this.calSettings.CalendarDateRange = DateRange.Day;
            this.AllowInplaceEdit(true);
            this.SetTimeTableView();
        }

        private void buttonMonthView_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the day button, with the month view and range.
            this.calSettings.CurrentView = CalendarView.Month;
            this.calSettings.CalendarDateRange = DateRange.Month;
            this.AllowInplaceEdit(true);
            this.SetTimeTableView();
        }

        private void buttonPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            this.PrintPreview();
        }

        private void buttonWeekView_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the day button, with the timetable view and week range.
            this.calSettings.CurrentView = CalendarView.Timetable;
            this.calSettings.CalendarDateRange = DateRange.Week;
            this.AllowInplaceEdit(true);
            this.SetTimeTableView();
        }

        private void calCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view follows the date picker through CalendarSelectionChanged.
            this.CalendarSelectionChanged(this.calCalendar.SelectedDates);
        }

        private void calMng_RefreshRequested(object sender, EventArgs e)
        {
            // BeginInvoke queues Refresh on this control's dispatcher instead of running it inside
            // the manager's event.
            this.Dispatcher.BeginInvoke(new Action(this.Refresh));

        }

        private void Refresh()
        {
            // Appointments are reloaded only when no edit is in progress, no item is selected and
            // the date selection is empty. Otherwise refreshPending is set, and ItemInplaceEdited,
            // ItemModified and ItemSelectionComplete retry the refresh when the blocking state
            // ends.
            if (this.editInProgress == false)
            {
                if ((this.calView.ItemSelection == null).Equals(true) || 
                    (this.calView.ItemSelection.Count.Equals(0)).Equals(true))
                {
                    if (this.calView.Selection.IsEmpty)
                    {
                        this.AddAppointmentsToScheduleItems();
                        this.refreshPending = false;
                        return;
                    }
                }
            }
            this.refreshPending = true;
        }

        private void calView_DateClick(object sender, ResourceDateEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                // A double left click on a selected time range opens the new-appointment dialog; a
                // cancelled dialog gives null, and the save and colour calls then do nothing.
                if (((e.Clicks == 2) && (e.LeftButton == MouseButtonState.Pressed)))
                {
                    MindFusion.Scheduling.Wpf.Calendar calendar = sender as MindFusion.Scheduling.Wpf.Calendar;
                    if (calendar != null && !calendar.Selection.IsEmpty)
                    {
                        this.SaveScrollPos();
                        this.BeginCalInit();

                        CalAppointment calApp = this.CreateNewAppointment(calendar.Selection);

                        this.AppointmentSaveChanges(calApp);
                        this.EndCalInit();
                        this.SetBackgroundColor(calApp);
                        this.SetScrollPos();
                        // The selection is reset so the same range is not reused and Refresh is no
                        // longer blocked.
                        calendar.Selection.Reset();
                    }
                }
            }
        }

        private void calView_ItemClick(object sender, ItemMouseEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                // A double left click opens the appointment window for the item, or for its series
                // master when it is an occurrence.
                if ((e.LeftButton == MouseButtonState.Pressed) && (e.Clicks == 2))
                {
                    this.SaveScrollPos();
                    this.BeginCalInit();
                    this.calView.ResetDrag();
                    CalAppointment itemApp = FindMasterItem(e.Item);
                    if (itemApp != null)
                    {
                        OpenAppointmentWindow(itemApp);
                    }
                    this.EndCalInit();
                    this.SetBackgroundColor(itemApp);
                    this.SetScrollPos();
                    MindFusion.Scheduling.Wpf.Calendar appCal = sender as MindFusion.Scheduling.Wpf.Calendar;
                    if (appCal != null)
                    {
                        appCal.Selection.Reset();
                    }
                }
            }
        }

        private void calView_ItemCreated(object sender, ItemEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                // Items drawn in place are given a company and saved as soon as they are created;
                // the scroll position is saved and restored around this.
                CalAppointment app = e.Item as CalAppointment;
                if (app != null)
                {
                    this.SaveScrollPos();
                    this.BeginCalInit();
                    this.AfterItemCreated(app);
                    // Sets the manager's RefreshPending flag for the newly created item.
                    this.calMng.RefreshPending = true;
                    this.EndCalInit();
                    SetBackgroundColor(app);
                    this.SetScrollPos();
                    MindFusion.Scheduling.Wpf.Calendar cal = sender as MindFusion.Scheduling.Wpf.Calendar;
                    if (cal != null)
                    {
                        cal.Selection.Reset();
                    }
                }
            }
        }

        private void calView_ItemCreating(object sender, ItemConfirmEventArgs e)
        {
            // Marks an edit as started so Refresh waits until it finishes.
            this.editInProgress = true;
        }

        private void calView_ItemDeleted(object sender, ItemEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                this.SaveScrollPos();
                // The search runs from midnight of the start day to 23:59:59 of the end day: an
                // item from 22:00 to 01:00 the next day covers both days.
                DateTime startDate = e.Item.StartTime.Date;
                DateTime endDate = e.Item.EndTime;
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                if (this.calView.Schedule.GetAllItems(startDate, endDate).Count == 0)
                {
                    this.BeginCalInit();
                    this.EndCalInit();
                }
                // The item is then removed from the schedule and from the information tree.
                this.AppointmentDelete(e.Item as CalAppointment);
                this.SetScrollPos();
            }
        }

        private void calView_ItemInplaceEditEnding(object sender, ItemEditConfirmEventArgs e)
        {
        }

        private void calView_ItemInplaceEditStarting(object sender, ItemConfirmEventArgs e)
        {
            // Marks an edit as started so Refresh waits until it finishes.
            this.editInProgress = true;
        }

        private void calView_ItemInplaceEdited(object sender, ItemEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                CalAppointment app = e.Item as CalAppointment;
                if (app != null)
                {
                    // The edited text is saved, the edit is marked finished, and a refresh that
                    // arrived during the edit runs now.
                    this.AppointmentSaveChanges(app);
                }
                this.editInProgress = false;
                if (this.refreshPending)
                {
                    this.Refresh();
                }
            }
        }

        private void calView_ItemModified(object sender, ItemModifiedEventArgs e)
        {
            if (this.Authoriser.IsAuthorisedTo("Allow-EditAppointment"))
            {
                CalAppointment app = e.Item as CalAppointment;
                if (app != null)
                {
                    // After a move or resize, appointments sharing resources or contacts in the
                    // new time span are collected and shown in a dialog, and the appointment is
                    // saved whatever the dialog result.
                    List<CalResourceBase> usedResources = new List<CalResourceBase>();
                    List<CalAppointment> appointmentsWithResources = new List<CalAppointment>();
                    this.CheckResourcesAvailibility(app, usedResources, appointmentsWithResources);
                    this.CheckStaffMemberUsage(app, appointmentsWithResources);

                    if (appointmentsWithResources.Count > 0)
                    {
                        this.ShowResourceUsage(app, usedResources, appointmentsWithResources);
                    }
                    this.AppointmentSaveChanges(app);
                }
                this.editInProgress = false;
                if (this.refreshPending)
                {
                    this.Refresh();
                }
            }
        }

        private void calView_ItemModifying(object sender, ItemModifyConfirmEventArgs e)
        {
            // Marks an edit as started so Refresh waits until it finishes.
            this.editInProgress = true;
        }

        private void calView_ItemSelectionComplete(object sender, EventArgs e)
        {
            // Once no item is selected, a refresh held back during the selection runs.
            if ((this.calView.ItemSelection == null).Equals(true) ||
                (this.calView.ItemSelection.Count.Equals(0)).Equals(true))
            {
                if (this.refreshPending)
                {
                    this.Refresh();
                }
            }
        }

        private void cboSelectCompany_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts only to a single newly selected company and only outside a BeginCalInit
            // bracket, so changes made while the view is initialising are ignored.
            if (e.AddedItems.Count == 1 && this.calViewInit == false)
            {
                this.BeginCalInit();
                this.AddAppointmentsToScheduleItems();
                ShowPatientsOfSelectedCompany(); //must be called after the list has been instantiated
                this.EndCalInit();
            }
        }

        private void form_RequestSave(object sender, CalRequestSaveEventArgs e)
        {
            // Lets the open appointment window save without closing: the same steps as the OK path
            // of OpenAppointmentWindow, apart from deletion.
            if (e.Appointment != null)
            {
                this.AppointmentSaveChanges(e.Appointment);
                Appointment appointment = e.Appointment as Appointment;
                if (!this.calView.Schedule.Items.Contains(appointment))
                {
                    this.calView.Schedule.Items.Add(appointment);
                }
                this.AppointmentCompany(e.Appointment);
            }
        }

        private void groupItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void textCarFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-filters the car list on each change of the text.
            this.FilterCars();
        }

        private void textPatientFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The patient filter shares its refresh with the company filter, so both are re-read
            // together.
            this.ShowPatientsOfSelectedCompany();
        }

        private void textRoomFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-filters the room list on each change of the text.
            this.FilterRooms();
        }

        private void textStaffMemberFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-filters the staff list on each change of the text.
            this.FilterStaff();

        }

        #endregion Methods

        #region Fields (16) 

        /// <summary>
        /// Scratch value shared by every instance, written by StaffMemberRoleNames and read by
        /// FindWithGuid.
        /// </summary>
        private static Guid staffRoleGuid;

        /// <summary>
        /// The appointment root found or created by NewCalendarManager.
        /// </summary>
        private IInformationItem appRootItem;

        /// <summary>
        /// Holds just one appointment indication item. This is used
        /// in the method SelectedIndicationCategory. 
        /// This field is to speed up the process in SelectedIndicationCategory.
        /// </summary>
        private ListBox appointmentIndicationCategories;

        /// <summary>
        /// Manipulation of the calendar and holding configuration.
        /// </summary>
        private CalManager calMng;

        /// <summary>
        /// Created once by CalSettingsInstance. Most view switches save their state here, and
        /// CurrentViewFromSetting reads it back.
        /// </summary>
        private CalSettings calSettings;

        /// <summary>
        /// True if the CalendarView has been initialised.
        /// </summary>
        private bool calViewInit;

        /// <summary>
        /// True if this instance is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Set by the ...ing events of the view and cleared after ItemInplaceEdited or
        /// ItemModified; while it is true, Refresh only sets refreshPending.
        /// </summary>
        private bool editInProgress;

        /// <summary>
        /// Filter text read by FilterCarPredicate; null or empty shows all cars.
        /// </summary>
        private string filterCarString;

        /// <summary>
        /// Filter for displayed companies
        /// </summary>
        private IInformationItem filterCompany;
        /// <summary>
        /// Filter text read by FilterCompany for patient names; null or empty leaves the company
        /// filter alone.
        /// </summary>
        private string filterPatientString;

        /// <summary>
        /// Filter text read by the staff filter lambda each time it runs.
        /// </summary>
        private string filterStaffString;

        /// <summary>
        /// Saves the value of the current calendar Horizontal Scroll Position
        /// </summary>
        private double hScrollPos;

        /// <summary>
        /// Backing field of InformationManager; filled on the first read of the property when
        /// nothing was assigned.
        /// </summary>
        private IInformationManager informationManager;

        /// <summary>
        /// True if a refresh was requested while the calendar was being edited
        /// </summary>
        private bool refreshPending;
        /// <summary>
        /// Saves the value of the current calendar Vertical Scroll Position
        /// </summary>
        private double vScrollPos;

        #endregion Fields
    }
}
