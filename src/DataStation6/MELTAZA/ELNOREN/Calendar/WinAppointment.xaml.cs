/*
 * Edits one CalAppointment in a ribbon dialog. Initialize copies the appointment into the controls
 * while the initialising flag silences the conflict handlers, and from then on each user edit is
 * logged in changedPropertiesList. SaveAppointment writes the controls back through a chain of
 * Set* steps, each taking and returning a "changed" flag. Ticking a room, car, patient or staff
 * item, or moving the start date or times, checks the schedule for clashes and may show a conflict
 * dialog. Translations, settings and persistence are delegated to the host through the Request*
 * events, and mail or meeting requests are built from the saved appointment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;
using MindFusion.Scheduling;
using MindFusion.Scheduling.Wpf;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.ObOutlook;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    ///     Interaction logic for WinAppointment.xaml
    /// </summary>
    public partial class WinAppointment : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Log of user edits, created at the end of Initialize. Entries are added only while it is
        /// non-null, so changes made during construction and SetAppointment are not logged.
        /// SaveRequired treats one entry as enough to need a save. The save and copy handlers set
        /// it back to null so that OnClosing does not prompt again.
        /// </summary>
        private List<WinAppointmentDataChanged> changedPropertiesList;

        /// <summary>
        /// Holds the result of the most recent SetContacts run. It is reset to false at the start
        /// of each run.
        /// </summary>
        private bool contactsCollectionChanged;
        /// <summary>
        /// The "Employees" information item under the localisation settings, resolved and cached by
        /// InitialiseRootInformationItems. While it is null, GetSmtpEmailSender returns an empty
        /// string and SetSmtpEmailSender stores nothing.
        /// </summary>
        private IInformationItem employeesItem;

        /// <summary>
        /// Text last typed into the patient filter box. FilterPatientsList reads it for each item
        /// the view tests.
        /// </summary>
        private string filterPatientString;

        /// <summary>
        /// True only while SetAppointment pushes the appointment into the controls. The three
        /// ItemPropertyChanged handlers return at once while it is set, so restoring saved ticks
        /// raises no conflict dialogs.
        /// </summary>
        private bool initialising;
        /// <summary>
        /// Site localisation settings item, looked up once from CurrentSite and cached.
        /// employeesItem is resolved beneath it.
        /// </summary>
        private IInformationItem localisationRootItem;

        /// <summary>
        /// Guid of the signed-in user when only self-assignment of staff is allowed; otherwise
        /// Guid.Empty. While it is empty, FilterStaffByMappedUser rejects every item.
        /// </summary>
        private Guid mappedUserGuid;

        /// <summary>
        /// SMTP mail sender, created on the first SMTP send and reused for later sends from this
        /// window.
        /// </summary>
        private IWelrozoEmail welrozoEmail;

        // Stuff for sending appointment to outlook
        private IWelrozoOutlook welrozoOutlook;

        /// <summary>
        /// Mail sender used when the UseSmtpMail setting is false. It is created on first use and
        /// reused.
        /// </summary>
        private IWelrozoEmail welrozoOutlookEmail;

        /// <summary>
        /// Backing field for Patients. Its setter also rebuilds patientsView.
        /// </summary>
        private ObservableNotifiableCollection<IViewableItem> patients;

        /// <summary>
        /// Sorted view over patients. It is bound to lbContacts and takes the patient filter.
        /// </summary>
        private ListCollectionView patientsView;

        #region Constructor

        /// <summary>
        /// Recurrence starts as an empty holder. SetAppointment fills it from the appointment's
        /// pattern, and ShowRecurrenceForm edits it.
        /// </summary>
        public WinAppointment(CalAppointment appointment)
        {
            InitializeComponent();

            Appointment = appointment;
            Recurrence = new CalRecurrence();
        }

        #endregion

        #region Events

        /// <summary>
        /// The handler is expected to put the value into SettingValue on the args. The caller reads
        /// it back after the event returns, and a missing handler leaves the default passed to the
        /// args constructor.
        /// </summary>
        public event EventHandler<SettingEventArgs> RequestSetting;

        /// <summary>
        /// With no subscriber, OnRequestTranslation returns the default text it was given. The same
        /// handler is also attached to the email and recurrence dialogs.
        /// </summary>
        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after a pending save succeeds, just before an email or meeting request is built,
        /// so the host can persist the appointment.
        /// </summary>
        public event EventHandler<CalRequestSaveEventArgs> RequestSave;

        /// <summary>
        /// Raised through OnSetSetting, passing the args to the host unchanged.
        /// </summary>
        public event EventHandler<SettingEventArgs> SetSetting;

        #endregion

        #region Properties

        public CalAppointment Appointment { get; set; }

        public IOBAuth Authoriser { get; set; }

        public Schedule CalSchedule { get; set; }

        public ObservableNotifiableCollection<IViewableItem> CarResources { get; set; }

        public IInformationItem CurrentSite { get; set; }

        /// <summary>
        /// Assigning a collection replaces patientsView with a new view sorted by the items'
        /// LastName property. FillListBoxWithPatients binds whichever view exists when Initialize
        /// runs, so assigning Patients later does not rebind lbContacts.
        /// </summary>
        public ObservableNotifiableCollection<IViewableItem> Patients
        {
            get { return patients; }

            set
            {
                patients = value;
                patientsView = new ListCollectionView(patients);
                patientsView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
            }
        }

        public CalRecurrence Recurrence { get; set; }

        public ObservableNotifiableCollection<IViewableItem> RoomResources { get; set; }

        public CalSettings Settings { get; set; }

        public ObservableNotifiableCollection<IViewableItem> StaffMembers { get; set; }

        public ITranslationsBindableWrapper Translations { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Patient filter for patientsView. An item passes when its last or first name contains the
        /// typed text, ignoring case. For example, with the text "an", last name "Brand" passes and
        /// first name "Anna" also passes. Items that are not CalContactViewableItem are rejected,
        /// and so is every item while the text is empty.
        /// </summary>
        public bool FilterPatientsList(object item)
        {
            var result = false;
            var contactItem = item as CalContactViewableItem;
            if (contactItem == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(filterPatientString))
            {
                if (contactItem.LastName != null && contactItem.LastName.Contains(filterPatientString, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                if (contactItem.FirstName != null && contactItem.FirstName.Contains(filterPatientString, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Staff filter used when only self-assignment is allowed. A staff item passes only when
        /// its MappedUser equals mappedUserGuid. Non-staff items are rejected, and all items are
        /// rejected while the guid is empty.
        /// </summary>
        public bool FilterStaffByMappedUser(object item)
        {
            var result = false;
            if (mappedUserGuid == Guid.Empty)
            {
                return false;
            }
            var staffItem = item as CalStaffMemberViewableItem;
            if (staffItem == null)
            {
                return false;
            }
            if (staffItem.MappedUser == mappedUserGuid)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Must be called once after the properties are set. Its order matters. The reminder
        /// presets are added before SelectReminderInterval searches them. The list boxes are bound
        /// before the Select* steps walk their Items. The change log is created after
        /// SetAppointment, so restoring values logs nothing, but the meeting-change update that
        /// follows is logged and makes a save required.
        /// </summary>
        public void Initialize()
        {
            // Each translation id is passed together with the default text used when no
            // translation is supplied.
            MenuItem_Save.Header = OnRequestTranslation(31, "save");
            MenuItem_Copy.Header = OnRequestTranslation(56, "copy");
            MenuItem_Close.Header = OnRequestTranslation(57, "close");
            InitialiseRootInformationItems();
            InitializeControls();
            SetResources();
            SetAppointment();
            // Sort the indication categories combobox
            comboAppointmentIndicationCategories.Items.SortDescriptions.Clear();
            // Categories are ordered by their Index property rather than by display name.
            comboAppointmentIndicationCategories.Items.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
            // Selects the category whose value equals the appointment's indication.
            // SetAppointmentStatus reads SelectedValue back on save.
            comboAppointmentIndicationCategories.SelectedValue = Appointment.CalAppointmentIndication;
            changedPropertiesList = new List<WinAppointmentDataChanged>();

            // See if the status has changed
            CheckMeetingStatus();

            // See if the 'mail item' has changed
            CheckForMeetingChanges();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on every close path. When edits are logged, Yes writes the form into Appointment
        /// and sets DialogResult to true, No closes and keeps the appointment as it was, and Cancel
        /// keeps the window open. The save and copy handlers clear the log first, so they close
        /// without this prompt.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (SaveRequired())
            {
                var message = OnRequestTranslation(114, "Save Changes?");
                var caption = OnRequestTranslation(113, "Save");
                var result = MessageBox.Show(message, caption, MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    SaveAppointment(Appointment, false);
                    DialogResult = true;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    // Cancelling the close also skips the unsubscribing below, so the handlers
                    // stay attached while the window remains open.
                    e.Cancel = true;
                }
            }

            // The resource collections belong to the host and can outlive this window. Detaching
            // here stops them raising events into a closed window. All four collections must be
            // non-null by this point.
            if (!e.Cancel)
            {
                RoomResources.ItemPropertyChanged -= RoomResources_ItemPropertyChanged;
                CarResources.ItemPropertyChanged -= CarResources_ItemPropertyChanged;
                StaffMembers.ItemPropertyChanged -= StaffMembers_ItemPropertyChanged;
                Patients.ItemPropertyChanged -= Patients_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// A difference between the stored Place and the text, as judged by StringUtilities.StrEq,
        /// counts as a location change.
        /// </summary>
        private static bool AppointmentLocationChanged(CalAppointment calApp, string locationText)
        {
            return !StringUtilities.StrEq(calApp.Place, locationText);
        }

        /// <summary>
        /// Picks the reminder text by falling back step by step. The header text is used first,
        /// then the contact header when that is empty, and finally the start time as a long time
        /// string. The last case applies, for example, to an appointment with no subject and no
        /// contacts.
        /// </summary>
        private static string ReminderMessage(CalAppointment app)
        {
            var x = app.HeaderText;
            if (string.IsNullOrEmpty(x))
            {
                x = app.HeaderContacts;
            }
            if (string.IsNullOrEmpty(x))
            {
                x = app.StartTime.ToLongTimeString();
            }
            return x;
        }

        /// <summary>
        ///     Adds the changed property to a list for use when
        ///     saving at the end of the edit
        /// </summary>
        private void AddToChangedPropertiesList(string controlName, string propertyName, object data)
        {
            // Before Initialize has run, or after a save or copy button has cleared the log, edits
            // are silently not recorded.
            if (changedPropertiesList != null)
            {
                var changedProps = new WinAppointmentDataChanged {ControlName = controlName, WhatChanged = propertyName, Data = data};
                changedPropertiesList.Add(changedProps);
            }
        }

        /// <summary>
        /// Compares the stored flag with the check box. An indeterminate (null) check box counts as
        /// no change.
        /// </summary>
        private bool AllDayEventChanged(Appointment app)
        {
            var result = false;
            if (allDayEvent.IsChecked != null)
            {
                if (app.AllDayEvent != allDayEvent.IsChecked.Value)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers the schedule items in the period given by the current date and time controls,
        /// not by the saved appointment. It returns null when there is no schedule or when either
        /// date picker is empty.
        /// </summary>
        private IEnumerable<Item> AllScheduleItems()
        {
            MindFusion.Scheduling.ItemCollection itemCollection = null;
            if (CalSchedule != null)
            {
                var startTime = StartDateTime();
                var endTime = EndDateTime();
                if (endTime != null && startTime != null)
                {
                    itemCollection = CalSchedule.GetAllItems((DateTime) startTime, (DateTime) endTime);
                }
            }

            return itemCollection;
        }

        /// <summary>
        /// Builds a line of the form "&lt;Appointment label with colon&gt; &lt;start date&gt;
        /// &lt;start time&gt; - &lt;end date&gt; &lt;end time&gt;", using the current culture's
        /// short formats.
        /// </summary>
        private string AppointmentStartEnd(CalAppointment appointment)
        {
            var startDate = appointment.StartTime.Date.ToShortDateString();
            var startTime = appointment.StartTime.ToShortTimeString();
            var endDate = appointment.EndTime.Date.ToShortDateString();
            var endTime = appointment.EndTime.ToShortTimeString();
            return Translations[10, "Appointment"].TextWithColon + " " + startDate + " " + startTime + " - " + endDate + " " + endTime;
        }

        /// <summary>
        /// Adds the translated "Appointment Status" label only when the status has text. Otherwise
        /// the empty string is returned without a label, and callers skip it.
        /// </summary>
        private string AppointmentStatusText(CalAppointment appointment)
        {
            var result = AppointmentStatusTranslation(appointment);
            if (!string.IsNullOrEmpty(result))
            {
                return Translations[47, "Appointment Status"].TextWithColon + " " + result;
            }
            return result;
        }

        /// <summary>
        /// Only the four listed statuses have a translation. Any other value yields an empty
        /// string.
        /// </summary>
        private string AppointmentStatusTranslation(CalAppointment item)
        {
            var result = string.Empty;
            switch (item.CalAppointmentStatus)
            {
                case AppointmentStatus.Canceled:
                    result = Translations[46, "cancelled"].Text;
                    break;
                case AppointmentStatus.Confirmed:
                    result = Translations[44, "confirmed"].Text;
                    break;
                case AppointmentStatus.Deferred:
                    result = Translations[45, "deferred"].Text;
                    break;
                case AppointmentStatus.Offered:
                    result = Translations[43, "offered"].Text;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Email body. It contains the start/end, status, category, participants, cars and
        /// location, in that order, and each part that is not empty is followed by a blank line.
        /// The description is appended last, even when it is empty. Category and cars are read from
        /// the live controls rather than from the appointment.
        /// </summary>
        private string BodyText(string patientsText, CalAppointment appointment)
        {
            var body = new StringBuilder();
            var startEnd = AppointmentStartEnd(appointment);
            var categories = CategoriesText();
            var appStatus = AppointmentStatusText(appointment);
            var cars = CarsText();
            // The location combines the room list in textLocation1 with the Place of the
            // Appointment property, not of the parameter, and is prefixed with the translated
            // "Location" label.
            var location = LocationText(textLocation1.Text, Appointment, true);
            var participants = ParticipantsText(patientsText, appointment);
            if (!string.IsNullOrEmpty(startEnd))
            {
                body.AppendLine(startEnd);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(appStatus))
            {
                body.AppendLine(appStatus);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(categories))
            {
                body.AppendLine(categories);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(participants))
            {
                body.AppendLine(participants);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(cars))
            {
                body.AppendLine(cars);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(location))
            {
                body.AppendLine(location);
                body.AppendLine();
            }
            body.AppendLine(appointment.DescriptionText);

            return body.ToString();
        }

        /// <summary>
        /// Raised for any property change on a car item. A conflict check runs only when the item
        /// is now ticked. If the dialog unticks the item, that change raises this handler again,
        /// but it stops at the ticked test, so it does not loop.
        /// </summary>
        private void CarResources_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (initialising)
            {
                return;
            }
            if (!(e.Item is CalViewableItem vItem))
            {
                return;
            }
            if (vItem.ItemIsChecked)
            {
                CheckResourceItemConflict(vItem);
            }
        }

        /// <summary>
        /// Lists the ticked cars, separated by commas, in list-box order, behind the translated
        /// "Car" label. For example, with two cars ticked the result is "&lt;Car label&gt; A, B".
        /// It returns an empty string when no car is ticked. Every entry in lbCars must be a
        /// CalCarViewableItem, or the foreach cast throws.
        /// </summary>
        private string CarsText()
        {
            var body = new StringBuilder();
            foreach (CalCarViewableItem carItem in lbCars.Items)
            {
                var car = carItem.MfCar;
                if (!carItem.ItemIsChecked)
                {
                    continue;
                }
                if (body.Length == 0)
                {
                    body.Append(car.CarName);
                }
                else
                {
                    body.Append(", " + car.CarName);
                }
            }
            if (body.Length > 0)
            {
                body.Insert(0, Translations[22, "Car"].TextWithColon + " ");
            }
            return body.ToString();
        }

        /// <summary>
        /// Empty unless the selected category is a CategoryWrapper. In that case the result is the
        /// translated "Category" label followed by the category's display name.
        /// </summary>
        private string CategoriesText()
        {
            string result = string.Empty;
            if (comboAppointmentIndicationCategories.SelectedItem is CategoryWrapper categoryItem)
            {
                result = Translations[71, "Category"].TextWithColon + " " + categoryItem.DisplayName;
            }

            return result;
        }

        /// <summary>
        /// Whatever dates were set before, unchecking all-day moves both dates to today and sets
        /// the times to now and now plus 30 minutes. Setting the pickers raises their own changed
        /// handlers, which log the changes and may run booking checks.
        /// </summary>
        private void CheckEndTime()
        {
            // When the all day event is unchecked, we have to check whether
            // the time is set to the end of the day (and change it as needed)
            if (allDayEvent.IsChecked != null)
            {
                if (allDayEvent.IsChecked.Value == false)
                {
                    // Move the dates to todays date
                    startDatePicker.SelectedDate = DateTime.Now.Date;
                    endDatePicker.SelectedDate = DateTime.Now.Date;
                    // and the time to now + half an hour
                    startTimePicker.SelectedTime = DateTime.Now;
                    endTimePicker.SelectedTime = DateTime.Now.AddMinutes(30);
                }
            }
        }

        /// <summary>
        /// Compares the appointment with its meeting request found by Appointment.Id through
        /// welrozoOutlook, which is created here on first use. A changed start or end is reported
        /// to the user. If the user accepts, the new times and dates are put into the pickers and
        /// logged, so a later close prompts for a save.
        /// </summary>
        private void CheckForMeetingChanges()
        {
            CalMeetingRequest newMeeting = null;
            var changesMade = new StringBuilder();

            // Is there an outlook interface?
            if (welrozoOutlook == null)
            {
                welrozoOutlook = new WelrozoOutlook();
                welrozoOutlook.Initialize();
            }
            if (welrozoOutlook != null)
            {
                // Check if the item has been changed in Outlook
                // and thus needs updating.
                var outlookAppt = welrozoOutlook.LookForMeetingChanges(Appointment.Id);
                // CalMeetingRequest sets StartChanged and EndChanged. A line is added only when
                // the matching request item (OutlookAppt) is present.
                newMeeting = new CalMeetingRequest(Appointment, outlookAppt);
                if (newMeeting.StartChanged)
                {
                    if (newMeeting.OutlookAppt != null)
                    {
                        changesMade.AppendLine(Translations[146, "Start time changed"].TextWithColon + " " + newMeeting.OutlookAppt.InviteStart);
                    }
                }
                if (newMeeting.EndChanged)
                {
                    if (newMeeting.OutlookAppt != null)
                    {
                        changesMade.AppendLine(Translations[147, "End time changed"].TextWithColon + " " + newMeeting.OutlookAppt.InviteEnd);
                    }
                }
            }
            if (changesMade.Length > 0)
            {
                if (newMeeting != null)
                {
                    // Show the user the changes
                    // make a message
                    var header = Translations[148, "The Outlook Meeting Request has changed"].TextWithFullStop + Environment.NewLine + Environment.NewLine;
                    changesMade.Insert(0, header);
                    changesMade.AppendLine();
                    changesMade.AppendLine(Translations[150, "Do you want to use the new time"].TextWithQuestionMark);
                    var response = MessageBox.Show(changesMade.ToString(), Translations[149, "Meeting request"].Text, MessageBoxButton.YesNo, MessageBoxImage.Information);
                    if (response == MessageBoxResult.Yes)
                    {
                        if (newMeeting.OutlookAppt != null)
                        {
                            // Set the controls to the new start and end
                            startTimePicker.SelectedTime = newMeeting.OutlookAppt.InviteStart;
                            endTimePicker.SelectedTime = newMeeting.OutlookAppt.InviteEnd;
                            // Logged by hand so that SaveRequired reports the change even though
                            // it did not come from the user.
                            AddToChangedPropertiesList(startTimePicker.Name, "startTimePicker_TimeChanged", startTimePicker.SelectedTime);
                            AddToChangedPropertiesList(endTimePicker.Name, "endTimePicker_TimeChanged", endTimePicker.SelectedTime);
                            // Make sure the dates are OK as well
                            endDatePicker.SelectedDate = newMeeting.OutlookAppt.InviteEnd.Date;
                            startDatePicker.SelectedDate = newMeeting.OutlookAppt.InviteStart.Date;
                            AddToChangedPropertiesList(endDatePicker.Name, "endDatePicker_SelectedDateChanged", endDatePicker.SelectedDate);
                            AddToChangedPropertiesList(startDatePicker.Name, "startDatePicker_SelectedDateChanged", startDatePicker.SelectedDate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills txtMeetingStatus with one line per invite recipient, showing their response. It
        /// also creates welrozoOutlook if this is the first use. The text is cleared first, so a
        /// lookup with no recipients leaves it empty.
        /// </summary>
        private void CheckMeetingStatus()
        {
            // Empty the component
            txtMeetingStatus.Text = string.Empty;

            // Is there an outlook interface?
            if (welrozoOutlook == null)
            {
                welrozoOutlook = new WelrozoOutlook();
                welrozoOutlook.Initialize();
            }
            if (welrozoOutlook != null)
            {
                var inviteStatus = new WelrozoInviteStatus();
                inviteStatus.WelrozoAppID = Appointment.Id;
                welrozoOutlook.CheckInviteStatus(inviteStatus);
                txtMeetingStatus.Text = MeetingStatus(inviteStatus.InviteRecipients);
            }
        }

        /// <summary>
        /// Asks Bookings for appointments that clash with the resource in the current period. The
        /// answer is null when there is no clash (no dialog is shown) or when the dialog returns no
        /// result. Only an explicit false unticks the item; true keeps it.
        /// </summary>
        private void CheckResourceItemConflict(CalViewableItem resourceItem)
        {
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckResourceAvailability(Appointment, resourceItem, scheduledItems);
            var answer = ShowResourceUsage(resourceItem, clashingAppointments);
            if (answer != null)
            {
                if (answer == false)
                {
                    resourceItem.ItemIsChecked = false;
                }
            }
        }

        /// <summary>
        ///     Create an WELROZO meeting request and send it to outlook
        /// </summary>
        private void CreateMeetingRequest()
        {
            // Needs a saved appointment with a non-empty Id. Logged edits are written into
            // Appointment first, and the host is asked to persist them. Recipients come only from
            // contacts whose ContactType name is "StaffMember". A recipient's name is the mapped
            // user's real name, or else the email address, or else the contact name. Nothing is
            // created when there are no contacts or no welrozoOutlook.
            if (Appointment != null)
            {
                // Has this appointment been saved? It must be
                // in order to create a meeting request in outlook
                if (!string.IsNullOrEmpty(Appointment.Id))
                {
                    if (SaveRequired())
                    {
                        // First save the appointment
                        if (SaveAppointment(Appointment, false))
                        {
                            OnRequestSave(Appointment);
                        }
                    }
                    // Is there a contact (is this a patient meeting)
                    if (Appointment.Contacts != null && Appointment.Contacts.Count > 0)
                    {
                        // Is there an outlook interface?
                        if (welrozoOutlook != null)
                        {
                            // Make the meeting item from the appointment
                            var newMeeting = new WelrozoInvite();
                            newMeeting.InviteAppID = Appointment.Id;
                            newMeeting.InviteBody = MeetingRequestBody(Appointment);
                            newMeeting.InviteSubject = Appointment.HeaderText;
                            newMeeting.InviteStart = Appointment.StartTime;
                            newMeeting.InviteEnd = Appointment.EndTime;
                            // The invite location carries no label, unlike the email body, because
                            // it fills a location field of its own.
                            newMeeting.InviteLocation = LocationText(textLocation1.Text, Appointment, false);
                            // Create the recipient list
                            foreach (CalContact appContact in Appointment.Contacts)
                            {
                                if (appContact.ContactType.Name == "StaffMember")
                                {
                                    IInviteRecipient newRecipient = new WelrozoRecipient();
                                    newRecipient.Name = MappedUserRealName(appContact);
                                    newRecipient.EmailAddress = appContact.InformationItem.GetValueAsString("Email");
                                    if (string.IsNullOrEmpty(newRecipient.Name))
                                    {
                                        if (!string.IsNullOrEmpty(newRecipient.EmailAddress))
                                        {
                                            newRecipient.Name = newRecipient.EmailAddress;
                                        }
                                        else
                                        {
                                            newRecipient.Name = appContact.Name;
                                        }
                                    }
                                    newMeeting.InviteRecipients.Add(newRecipient);
                                }
                            }

                            welrozoOutlook.CreateMeetingRequest(newMeeting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds textLocation1 from the ticked rooms, separated by commas. It walks
        /// RoomResources in collection order, not the name-sorted order of lbRooms. Every entry
        /// must be a CalRoomViewableItem, or the cast throws.
        /// </summary>
        private void DefineLocationText()
        {
            if (RoomResources != null)
            {
                StringBuilder txt = new StringBuilder();
                foreach (var viewableItem in RoomResources)
                {
                    var roomItem = (CalRoomViewableItem) viewableItem;
                    if (roomItem.ItemIsChecked)
                    {
                        if (txt.Length == 0)
                        {
                            txt.Append(roomItem.RoomName);
                        }
                        else
                        {
                            txt.Append(", " + roomItem.RoomName);
                        }
                    }
                }
                textLocation1.Text = txt.ToString();
            }
        }

        /// <summary>
        /// Only the time pickers are shown or hidden. The date pickers stay visible for all-day
        /// events.
        /// </summary>
        private void EnableDatePicker(Visibility visible)
        {
            startTimePicker.Visibility = visible;
            endTimePicker.Visibility = visible;
        }

        /// <summary>
        /// Combines the end date picker with the hour and minute of the end time picker, dropping
        /// seconds. For example, a time of 14:45:30 gives 14:45:00 on the selected date. It returns
        /// null when no end date is selected. The time is used even for all-day events, and
        /// SetStartEndTime truncates it there.
        /// </summary>
        private DateTime? EndDateTime()
        {
            DateTime? result = null;
            if (endDatePicker.SelectedDate != null)
            {
                var date = (DateTime) endDatePicker.SelectedDate;
                var time = endTimePicker.SelectedTime;
                result = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
            }

            return result;
        }

        /// <summary>
        /// Binds the cars and subscribes to their item changes. OnClosing removes the subscription.
        /// </summary>
        private void FillListBoxWithCarResources()
        {
            if (CarResources != null)
            {
                lbCars.ItemsSource = CarResources;
                CarResources.ItemPropertyChanged += CarResources_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// lbContacts receives the sorted and filterable view as its DataContext rather than as
        /// ItemsSource.
        /// </summary>
        private void FillListBoxWithPatients()
        {
            if (patientsView != null)
            {
                lbContacts.DataContext = patientsView;
                Patients.ItemPropertyChanged += Patients_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// The list box shows a name-sorted view, while the change handler is attached to the
        /// underlying collection.
        /// </summary>
        private void FillListBoxWithRoomResources()
        {
            if (RoomResources != null)
            {
                var view = new ListCollectionView(RoomResources);
                view.SortDescriptions.Add(new SortDescription("RoomName", ListSortDirection.Ascending));
                lbRooms.ItemsSource = view;
                RoomResources.ItemPropertyChanged += RoomResources_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// Fills the staff list according to permission. With "Allow-AssignStaffToAppointment-All",
        /// every staff member is shown, sorted by Header. With
        /// "Allow-AssignStaffToAppointment-Self", only the staff member mapped to the current user
        /// is shown. With neither permission, or with no staff, lbCpos is left unbound and no
        /// handler is attached. SetAppStaffMembers and SelectStaffMembers then find no items.
        /// </summary>
        private void FillListBoxWithStaffMembers()
        {
            mappedUserGuid = Guid.Empty;
            if (StaffMembers != null && StaffMembers.Count > 0)
            {
                // if there is an 'Allow' property is a step towards filtering which contacts are presented
                if (Authoriser.IsAuthorisedTo("Allow-AssignStaffToAppointment-All"))
                {
                    var view = new CollectionViewSource {Source = StaffMembers};
                    view.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
                    lbCpos.ItemsSource = view.View;
                    StaffMembers.ItemPropertyChanged += StaffMembers_ItemPropertyChanged;
                }
                else if (Authoriser.IsAuthorisedTo("Allow-AssignStaffToAppointment-Self"))
                {
                    mappedUserGuid = Authoriser.User.Guid;
                    var view = new CollectionViewSource {Source = StaffMembers};
                    view.View.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
                    view.View.Filter = FilterStaffByMappedUser;
                    lbCpos.ItemsSource = view.View;
                    StaffMembers.ItemPropertyChanged += StaffMembers_ItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Lists the ticked contacts whose information item type is "Patient", separated by "; ",
        /// in appointment order. For example, two ticked patients give "A; B". Contacts without a
        /// CalViewableItem are skipped. The free-text patient names are copied separately into
        /// textPatientNames. The local variable hides the patients field.
        /// </summary>
        private void FillPatientsTextBox(CalAppointment appointment)
        {
            var patients = new StringBuilder();
            foreach (CalContact contact in appointment.Contacts)
            {
                if (!(contact.Viewableitem is CalViewableItem item))
                {
                    continue;
                }
                if (!item.ItemIsChecked || !StringUtilities.StrEq(contact.InformationItem.ItemType.Name, "Patient"))
                {
                    continue;
                }
                if (patients.Length > 0)
                {
                    patients.Append("; " + contact.Header);
                }
                else
                {
                    patients.Append(contact.Header);
                }
            }
            textPatients.Text = patients.ToString();
            textPatientNames.Text = appointment.PatientNames;
        }

        /// <summary>
        /// Makes the end date follow the start date when the start is moved past it. If either
        /// picker is empty, the lifted comparison is false and nothing changes.
        /// </summary>
        private void FixEndDatePickerDate()
        {
            DateTime? startDate = startDatePicker.SelectedDate;
            DateTime? endDate = endDatePicker.SelectedDate;
            if (startDate > endDate)
            {
                endDatePicker.SelectedDate = startDatePicker.SelectedDate;
            }
        }

        /// <summary>
        ///     Gets the owners organiser email name from the employee and
        ///     if there is none in the localisation then get default
        ///     as defined in settings
        /// </summary>
        /// <returns></returns>
        private string GetSmtpEmailSender()
        {
            // Returns an empty string when employeesItem was never resolved. The settings fallback
            // runs only after the employee lookup, and a non-string setting value gives null.
            string result = string.Empty;

            if (employeesItem != null)
            {
                var mappedUser = Authoriser.User;
                var staffMember = employeesItem.GetItem(mappedUser.MappedStaffMemberGuid, true);
                if (staffMember != null)
                {
                    result = staffMember.GetValueAsString("Email");
                }
                if (string.IsNullOrEmpty(result))
                {
                    var settingEvent = new SettingEventArgs("SmtpFromEmailAddress", string.Empty, SettingSource.User);
                    OnRequestSetting(settingEvent);
                    result = settingEvent.SettingValue as string;
                }
            }

            return result;
        }

        /// <summary>
        /// Each lookup is made only while its cached item is still null. A site without
        /// localisation settings leaves both items null and disables the sender lookups.
        /// </summary>
        private void InitialiseRootInformationItems()
        {
            // Get the System Settings (which contains the Organisation Settings (Employees))
            if (CurrentSite != null)
            {
                if (localisationRootItem == null)
                {
                    localisationRootItem = CurrentSite.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                }
                if (localisationRootItem != null)
                {
                    if (employeesItem == null)
                    {
                        employeesItem = localisationRootItem.GetItem("Employees", "Employees", false);
                    }
                }
            }
        }

        private void InitializeControls()
        {
            SetReminderComboBox();
        }

        /// <summary>
        /// Joins the room list text with the appointment's Place. For example, "R1, R2" and "Ward"
        /// give "R1, R2, Ward", or "&lt;Location label&gt;: R1, R2, Ward" when withHeader is true.
        /// When the room text is empty, Place alone is used, and it may be empty or null, in which
        /// case no label is added.
        /// </summary>
        private string LocationText(string txtLocation, CalAppointment appointment, bool withHeader)
        {
            string result;
            if (!string.IsNullOrEmpty(txtLocation))
            {
                result = txtLocation;
                if (!string.IsNullOrEmpty(appointment.Place))
                {
                    result = result + ", " + appointment.Place;
                }
            }
            else
            {
                result = appointment.Place;
            }
            if (!string.IsNullOrEmpty(result))
            {
                if (withHeader)
                {
                    result = OnRequestTranslation(140, "Location") + ": " + result;
                }
            }

            return result;
        }

        /// <summary>
        ///     Gets the realname of the user mapped to a patient
        /// </summary>
        /// <param name="contact">the object which creates the association</param>
        /// <returns>the name of the user</returns>
        private string MappedUserRealName(CalContact contact)
        {
            // Each lookup must succeed in turn: the users tree, the contact's MappedUser guid, the
            // user item and then its RealName value. Any missing step leaves the result as an
            // empty string. The local mappedUserGuid hides the field of the same name.
            var result = string.Empty;
            // get the user tree
            var userProperties = CurrentSite.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\Users:Users", false);
            if (userProperties != null)
            {
                // get the mapped user
                var mappedUserGuid = contact.InformationItem.GetValueAsGuid("MappedUser", Guid.Empty);
                if (mappedUserGuid != Guid.Empty)
                {
                    // get the user
                    var mappedUser = userProperties.GetItem(mappedUserGuid, false);
                    if (mappedUser != null)
                    {
                        // get the realname from the user
                        result = mappedUser.GetValueAsString("RealName", result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Body of the meeting request. It has the same parts as BodyText but omits the start/end
        /// and the location, which the invite carries in fields of its own. The order is also
        /// different: category, status, cars, then participants.
        /// </summary>
        private string MeetingRequestBody(CalAppointment appointment)
        {
            var body = new StringBuilder();
            var categories = CategoriesText();
            var appStatus = AppointmentStatusText(appointment);
            var cars = CarsText();
            var participants = ParticipantsText(textPatients.Text, appointment);
            if (!string.IsNullOrEmpty(categories))
            {
                body.AppendLine(categories);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(appStatus))
            {
                body.AppendLine(appStatus);
                body.AppendLine();
            }
            if (!string.IsNullOrEmpty(cars))
            {
                body.AppendLine(cars);
                body.AppendLine();
            }

            if (!string.IsNullOrEmpty(participants))
            {
                body.AppendLine(participants);
                body.AppendLine();
            }
            body.AppendLine(appointment.DescriptionText);

            return body.ToString();
        }

        /// <summary>
        /// One line per recipient, in the form "&lt;name&gt; - &lt;translated response&gt;". Each
        /// known response string has its own translation id and is passed as its own default text.
        /// Recipients with any other response are left out.
        /// </summary>
        private string MeetingStatus(IEnumerable<IInviteRecipient> inviteRecipients)
        {
            var result = new StringBuilder();
            if (inviteRecipients != null)
            {
                foreach (var recipient in inviteRecipients)
                {
                    switch (recipient.UserResponse)
                    {
                        case "Accepted":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(128, recipient.UserResponse));
                            break;
                        case "Tentative":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(129, recipient.UserResponse));
                            break;
                        case "Declined":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(130, recipient.UserResponse));
                            break;
                        case "Organizer":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(131, recipient.UserResponse));
                            break;
                        case "None":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(132, recipient.UserResponse));
                            break;
                        case "NotResponded":
                            result.AppendLine(recipient.Name + " - " + OnRequestTranslation(133, recipient.UserResponse));
                            break;
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Does nothing until welrozoOutlook has been created. Initialize creates it through
        /// CheckMeetingStatus.
        /// </summary>
        private void MenuItem_Open_Meeting_Click(object sender, RoutedEventArgs e)
        {
            if (welrozoOutlook != null)
            {
                var inviteStatus = new WelrozoInviteStatus();
                inviteStatus.WelrozoAppID = Appointment.Id;
                welrozoOutlook.OpenOutlookMeeting(inviteStatus);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnRequestSave(CalAppointment appt)
        {
            RequestSave?.Invoke(this, new CalRequestSaveEventArgs(appt));
        }

        private void OnRequestSetting(SettingEventArgs e)
        {
            RequestSetting?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event with args that hold the default text, then returns whatever Text the
        /// handler left in them. With no subscriber, the default text is returned unchanged.
        /// </summary>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            var result = defaultText;
            if (RequestTranslation != null)
            {
                var text = new CalTranslationEventArgs(textId, defaultText);

                RequestTranslation.Invoke(this, text);
                result = text.Text;
            }
            return result;
        }

        private void OnSetSetting(SettingEventArgs e)
        {
            SetSetting?.Invoke(this, e);
        }

        /// <summary>
        /// Empty when there are no ticked patients, even if free-text patient names exist.
        /// Otherwise the result is "&lt;Participants label&gt;: &lt;patients&gt;", followed by ",
        /// &lt;names&gt;" when PatientNames is set.
        /// </summary>
        private string ParticipantsText(string patientsText, CalAppointment appointment)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(patientsText))
            {
                result = OnRequestTranslation(141, "Participants") + ": " + patientsText;
                if (!string.IsNullOrEmpty(appointment.PatientNames))
                {
                    result = result + ", " + appointment.PatientNames;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the contact availability check when a patient is ticked. If the user refuses in the
        /// conflict dialog, the patient is unticked and the appointment's contact list is updated
        /// at once through SetAppContacts, before any save. The patients text box is then
        /// refreshed.
        /// </summary>
        private void Patients_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (initialising)
            {
                return;
            }
            if (!(e.Item is CalViewableItem vItem))
            {
                return;
            }
            if (!vItem.ItemIsChecked)
            {
                return;
            }
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckContactAvailability(Appointment, vItem, scheduledItems);
            var answer = ShowResourceUsage(vItem, clashingAppointments);
            if (answer != null)
            {
                if (answer == false)
                {
                    vItem.ItemIsChecked = false;
                    SetAppContacts(false, Appointment);
                    FillPatientsTextBox(Appointment);
                }
            }
        }

        /// <summary>
        /// Radio button changes are logged so that a status change makes a save required. The
        /// status itself is read back from the radio buttons in SetAppointmentStatus.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            if (item != null)
            {
                AddToChangedPropertiesList(item.Name, "Checked", e);
            }
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            if (item != null)
            {
                AddToChangedPropertiesList(item.Name, "Unchecked", e);
            }
        }

        /// <summary>
        ///     Checks if the settings for the recurrence pattern have changed
        /// </summary>
        private bool RecurrencePatternChanged(Appointment app)
        {
            // There are three cases. If neither the appointment nor the form has a pattern,
            // nothing changed. If the appointment has a pattern, it is compared with the form's.
            // If only the form has one, it is a change. An equal pattern still counts as a change
            // when the appointment's start or end differs from the recorded recurrence times, for
            // example after only the time was edited.
            var result = true;
            if (app.Recurrence == null && Recurrence.Recurrence == null)
            {
                result = false;
            }
            else if (app.Recurrence != null)
            {
                result = !app.Recurrence.SamePatternAs(Recurrence.Recurrence);
            }
            if (!result && Recurrence.Recurrence != null)
            {
                if (app.StartTime != Recurrence.RecurrenceStartTime || app.EndTime != Recurrence.RecurrenceEndTime)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the form's recurrence into the appointment. It applies the form pattern to an
        /// existing pattern, removes the pattern (allowing the appointment to be moved again), or
        /// attaches a clone of a new pattern. Each of these marks RecurrenceChanged through the
        /// CalAppointmentBase cast, so the app passed in must be a CalAppointment.
        /// </summary>
        private bool RecurrenceSettings(bool changed, Appointment app)
        {
            // Did the recurrence pattern change?
            var recChanged = RecurrencePatternChanged(app);
            if (recChanged)
            {
                if (app.Recurrence != null)
                {
                    if (Recurrence.Recurrence != null)
                    {
                        app.Recurrence.ApplyPattern(Recurrence.Recurrence);
                        ((CalAppointmentBase) (CalAppointment) app).RecurrenceChanged = true;
                    }
                    else
                    {
                        app.Recurrence = null;
                        app.AllowMove = true;
                        ((CalAppointmentBase) (CalAppointment) app).RecurrenceChanged = true;
                    }
                }
                else if (Recurrence.Recurrence != null)
                {
                    app.Recurrence = Recurrence.Recurrence.Clone() as Recurrence;
                    
                    ((CalAppointmentBase) (CalAppointment) app).RecurrenceChanged = true;
                }
                if (app.Recurrence != null)
                {
                    var ss = app.RecurrenceState;
                }
                changed = true;
            }
            // Reached when the pattern is unchanged but the appointment recurs and some other
            // field changed.
            if (!recChanged && app.RecurrenceState != RecurrenceState.NotRecurring && changed)
            {
                // If this is the first edit of a recurrence, mark the recurrence exception earlier
                // (e.g. when the user checks the client/resource/time conflict).
                // This allows you to see recurrence occurrences sooner in the calendar
                app.Recurrence.MarkException(app, false);
            }

            return changed;
        }

        /// <summary>
        /// Prefers the selected preset. Otherwise it parses typed text such as "45 Minutes". It
        /// returns null when neither gives a value.
        /// </summary>
        private CalComboBoxItem ReminderComboBoxItem()
        {
            if (!(reminderComboBox.SelectedItem is CalComboBoxItem item))
            {
                // If there is an item in the reminder text box that needs to be parsed
                item = ValidateReminderComboBoxText(reminderComboBox.Text);
            }
            return item;
        }

        /// <summary>
        /// A null check box counts as unchecked. When it is checked, the reminder is created or
        /// refreshed and reported as changed even if its values are the same. SaveAppointment calls
        /// this after SetDescription and SetStartEndTime, so the message and time use the edited
        /// subject and start.
        /// </summary>
        private bool ReminderSettings(bool changed, CalAppointment app)
        {
            if (app == null)
            {
                return changed;
            }
            var hasRem = false;
            if (reminderCheckBox.IsChecked != null)
            {
                hasRem = reminderCheckBox.IsChecked.Value;
            }
            if (hasRem)
            {
                // if does not have a reminder then create one
                if (app.Reminder == null)
                {
                    var newRem = new MindFusion.Scheduling.Reminder();
                    SetReminderProperties(newRem, ReminderMessage(app), app.StartTime);
                    app.Reminder = newRem;
                    app.ReminderUpdate();
                    changed = true;
                }
                else
                {
                    SetReminderProperties(app.Reminder, ReminderMessage(app), app.StartTime);
                    app.ReminderUpdate();
                    changed = true;
                }
            }
            else
            {
                if (app.Reminder != null)
                {
                    app.Reminder = null;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// The conflict check runs before the location text is rebuilt. If the dialog unticks the
        /// room, the rebuilt text already leaves it out. Unticking a room also rebuilds the text.
        /// </summary>
        private void RoomResources_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (initialising)
            {
                return;
            }
            if (!(e.Item is CalRoomViewableItem roomItem))
            {
                return;
            }
            if (roomItem.ItemIsChecked)
            {
                CheckResourceItemConflict(roomItem);
            }
            DefineLocationText();
        }

        /// <summary>
        ///     Save the appointment
        /// </summary>
        /// <returns>true if appt item has been changed</returns>
        private bool SaveAppointment(CalAppointment calApp, bool changed)
        {
            // Returns the incoming flag unchanged when calApp is null. The steps depend on their
            // order. SetAllDayEvent must come before SetStartEndTime, which reads app.AllDayEvent.
            // The subject and start time must be written before ReminderSettings uses them. The
            // start and end must be set before RecurrenceSettings compares them.
            if (calApp != null)
            {
                // Saving always clears the deleted mark.
                calApp.IsDeleted = false;
                Appointment app = calApp;
                // This Appointment Form is dealing with MindFusion type Appointments
                changed = SetPatientNames(changed, calApp);
                changed = SetDescription(changed, app);
                changed = SetAllDayEvent(changed, app);
                changed = SetStartEndTime(changed, app);
                changed = SetLocation(changed, app);
                changed = SetContacts(changed, app);
                changed = SetRooms(changed, app);
                changed = SetCars(changed, app);
                changed = ReminderSettings(changed, calApp);
                changed = RecurrenceSettings(changed, app);
                changed = SetAppointmentStatus(changed, app);
            }
            return changed;
        }

        /// <summary>
        ///     saves the appointment as a new appointment
        ///     What was Appointment is thus placed on the calendar and the
        ///     form refers to a new appointment which the user may edit/save
        /// </summary>
        private void SaveAppointmentAsNew(CalAppointment calApp)
        {
            // The copy becomes this window's Appointment, so the host reading the property after
            // the dialog gets the copy while the original stays as it was. Saving it with changed
            // set to true gives a true result whenever the clone is created, so DialogResult is
            // set and the window closes.
            var clonedApp = calApp.Clone() as CalAppointment;
            Appointment = clonedApp;
            if (SaveAppointment(Appointment, true))
            {
                DialogResult = true;
            }
            Close();
        }

        /// <summary>
        /// True as soon as one edit has been logged. It is false while the log is null.
        /// </summary>
        private bool SaveRequired()
        {
            var answer = false;
            if (changedPropertiesList != null)
            {
                if (changedPropertiesList.Count > 0)
                {
                    answer = true;
                }
            }

            return answer;
        }

        /// <summary>
        /// Statuses outside the four listed leave the radio buttons unchanged.
        /// </summary>
        private void SelectAppointmentStatus(CalAppointment app)
        {
            switch (app.CalAppointmentStatus)
            {
                case AppointmentStatus.Canceled:
                    RadioButtonCanceled.IsChecked = true;
                    break;
                case AppointmentStatus.Confirmed:
                    RadioButtonConfirmed.IsChecked = true;
                    break;
                case AppointmentStatus.Deferred:
                    RadioButtonDeferred.IsChecked = true;
                    break;
                case AppointmentStatus.Offered:
                    RadioButtonOffered.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Ticks exactly those cars whose MfCar is among the appointment's resources and unticks
        /// the rest. Nothing is touched when Resources is null.
        /// </summary>
        private void SelectCars(CalAppointment app)
        {
            if (app.Resources != null)
            {
                // Iterate round each Car
                foreach (CalCarViewableItem carItem in lbCars.Items)
                {
                    var calCar = carItem.MfCar;
                    // if the Car is present, check it, otherwise make sure it's not checked
                    if (app.Resources.Contains(calCar))
                    {
                        carItem.ItemIsChecked = true;
                    }
                    else
                    {
                        carItem.ItemIsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Visits lbContacts.Items, so only the entries the list currently shows are updated. At
        /// Initialize no filter is set, so all patients are visited.
        /// </summary>
        private void SelectContacts(CalAppointment app)
        {
            if (app.Contacts != null)
            {
                // Iterate round each Contact (upper part of the list)
                foreach (CalContactViewableItem contactItem in lbContacts.Items)
                {
                    var calContact = contactItem.MfContact;
                    // if the Contact is present, check it, otherwise make sure it's not checked
                    if (app.Contacts.Contains(calContact))
                    {
                        contactItem.ItemIsChecked = true;
                    }
                    else
                    {
                        contactItem.ItemIsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// First looks for a preset with exactly the reminder's interval. Failing that, it writes
        /// text showing only the largest non-zero unit, which ValidateReminderComboBoxText can
        /// parse back. For example, 45 minutes gives "45 Minutes", while 26 hours gives "1 Days".
        /// If no unit is non-zero, the reminder is switched off and the first preset is selected.
        /// </summary>
        private void SelectReminderInterval(CalAppointment appointment)
        {
            if (appointment != null)
            {
                if (appointment.Reminder != null)
                {
                    reminderCheckBox.IsChecked = true;
                    var tspan = appointment.Reminder.TimeInterval;
                    for (var i = 0; i < reminderComboBox.Items.Count; i++)
                    {
                        if (reminderComboBox.Items[i] is CalComboBoxItem item && item.ReminderInterval == tspan)
                        {
                            reminderComboBox.SelectedIndex = i;
                            break;
                        }
                    }
                    if (reminderComboBox.SelectedIndex < 0)
                    {
                        if (tspan.Days > 0)
                        {
                            var days = OnRequestTranslation(42, "Days");
                            reminderComboBox.Text = tspan.Days + " " + days;
                        }
                        else if (tspan.Hours > 0)
                        {
                            var hours = OnRequestTranslation(41, "Hours");
                            reminderComboBox.Text = tspan.Hours + " " + hours;
                        }
                        else if (tspan.Minutes > 0)
                        {
                            var minutes = OnRequestTranslation(39, "Minutes");
                            reminderComboBox.Text = tspan.Minutes + " " + minutes;
                        }
                        else
                        {
                            reminderCheckBox.IsChecked = false;
                            reminderComboBox.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ticks exactly those rooms whose MfRoom is among the appointment's resources and unticks
        /// the rest.
        /// </summary>
        private void SelectRooms(CalAppointment app)
        {
            if (app.Resources != null)
            {
                // Iterate round each Room
                foreach (CalRoomViewableItem roomItem in lbRooms.Items)
                {
                    var calRoom = roomItem.MfRoom;
                    // if the Room is present, check it, otherwise make sure it's not checked
                    if (app.Resources.Contains(calRoom))
                    {
                        roomItem.ItemIsChecked = true;
                    }
                    else
                    {
                        roomItem.ItemIsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Staff members are found in the appointment's Contacts, not in its Resources. If lbCpos
        /// was left unbound, there is nothing to visit.
        /// </summary>
        private void SelectStaffMembers(CalAppointment app)
        {
            if (app.Contacts != null)
            {
                // Iterate round each staff member (lower part of the list)
                foreach (CalStaffMemberViewableItem staffMemberItem in lbCpos.Items)
                {
                    var calContact = staffMemberItem.MfContact;
                    // if the StaffMember is present, check it, otherwise make sure it's not checked
                    if (app.Contacts.Contains(calContact))
                    {
                        staffMemberItem.ItemIsChecked = true;
                    }
                    else
                    {
                        staffMemberItem.ItemIsChecked = false;
                    }
                }
            }
        }

        private void SendEmail()
        {
            // Needs a saved Id, and writes pending edits into Appointment and persists them first.
            // The recipient is the staff member selected in lbCpos, not the ones ticked. When that
            // member has no Email value, the mapped user's real name is used instead. The
            // UseSmtpMail setting chooses between SMTP with a confirmation dialog and the other
            // mail sender, which sends with no dialog.
            var emailAddress = string.Empty;
            // If the appointment has been saved
            if (Appointment != null)
            {
                if (!string.IsNullOrEmpty(Appointment.Id))
                {
                    if (SaveRequired())
                    {
                        // First save the appointment
                        if (SaveAppointment(Appointment, false))
                        {
                            OnRequestSave(Appointment);
                        }
                    }
                    // Get the email address of the staff member
                    if (lbCpos.SelectedItem is CalStaffMemberViewableItem staffItem)
                    {
                        emailAddress = staffItem.MfContact.InformationItem.GetValueAsString("Email");
                        if (string.IsNullOrEmpty(emailAddress))
                        {
                            emailAddress = MappedUserRealName(staffItem.MfContact);
                        }
                    }
                    // Make the body of the message from the appointment
                    var emailBody = BodyText(textPatients.Text, Appointment);
                    // How are Emails sent?
                    var useSmtpMail = new SettingEventArgs("UseSmtpMail", false, SettingSource.User);
                    OnRequestSetting(useSmtpMail);
                    // The unboxing cast requires the host to put a bool into SettingValue, or to
                    // leave the false default.
                    var useSmtp = (bool) useSmtpMail.SettingValue;
                    // Get the servername
                    var smtpServer = new SettingEventArgs("SmtpServerName", string.Empty, SettingSource.User);
                    OnRequestSetting(smtpServer);
                    var smtpServerName = smtpServer.SettingValue as string;
                    // Initialise either smtp or outlook
                    if (useSmtp)
                    {
                        if (welrozoEmail == null)
                        {
                            welrozoEmail = new ElviRix.WelrozoEmail();
                        }
                        if (welrozoEmail != null)
                        {
                            var emailDialog = new WinEmail(emailAddress, GetSmtpEmailSender(), emailBody, Appointment);
                            emailDialog.RequestTranslation += RequestTranslation;
                            emailDialog.Owner = this;
                            emailDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            emailDialog.Initialise();
                            // Only confirmation is needed to initiate the email
                            var emailresult = emailDialog.ShowDialog();
                            if (emailresult == true)
                            {
                                // There was the chance to change the 'from' (sender) email address.
                                SetSmtpEmailSender(emailDialog.EmailSender);
                                welrozoEmail.EmailSmtpClient = smtpServerName;
                                welrozoEmail.SendMail(emailAddress, GetSmtpEmailSender(), emailBody, Appointment.Subject);
                            }
                        }
                    }
                    else
                    {
                        if (welrozoOutlookEmail == null)
                        {
                            welrozoOutlookEmail = new WelrozoOutlookEmail();
                        }
                        if (welrozoOutlookEmail != null)
                        {
                            welrozoOutlookEmail.EmailBody = emailBody;
                            welrozoOutlookEmail.EmailSubject = Appointment.Subject;
                            welrozoOutlookEmail.ToAddress = emailAddress;
                            welrozoOutlookEmail.SendMail();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a saved Id. It creates welrozoOutlook if needed, builds the request through
        /// CreateMeetingRequest, and then asks it to send.
        /// </summary>
        private void SendMeetingRequest()
        {
            // If the appointment has been saved
            if (Appointment != null)
            {
                if (!string.IsNullOrEmpty(Appointment.Id))
                {
                    if (welrozoOutlook == null)
                    {
                        welrozoOutlook = new WelrozoOutlook();
                        welrozoOutlook.Initialize();
                    }
                    if (welrozoOutlook != null)
                    {
                        CreateMeetingRequest();

                        welrozoOutlook.SendMeetingRequest();
                    }
                }
            }
        }

        /// <summary>
        /// The non-short-circuit OR keeps an earlier true and adds this step's own result.
        /// </summary>
        private bool SetAllDayEvent(bool changed, Appointment app)
        {
            var allDay = false;
            if (allDayEvent.IsChecked != null)
            {
                allDay = allDayEvent.IsChecked.Value;
            }

            var allDayEventChanged = AllDayEventChanged(app);
            if (allDayEventChanged)
            {
                app.AllDayEvent = allDay;
            }
            return changed | allDayEventChanged;
        }

        /// <summary>
        /// Writes the patient ticks straight into calApp, adding each ticked contact and removing
        /// each unticked one. It returns true when any add or remove reports a change. It visits
        /// only the entries that lbContacts currently shows.
        /// </summary>
        private bool SetAppContacts(bool changed, CalAppointment calApp)
        {
            // Add the selected Contacts to the current appointment
            foreach (CalContactViewableItem contactItem in lbContacts.Items)
            {
                var calContact = contactItem.MfContact;
                if (contactItem.ItemIsChecked)
                {
                    changed |= calApp.ContactAdd(calContact);
                }
                else
                {
                    changed |= calApp.ContactRemove(calContact);
                }
            }

            return changed;
        }

        /// <summary>
        /// A staff member's contact resource follows its contact. The resource is added only when
        /// the contact was newly added, and removed only when the contact was actually removed, so
        /// repeated saves do not duplicate it.
        /// </summary>
        private bool SetAppStaffMembers(bool changed, CalAppointment calApp)
        {
            // Add the selected StaffMembers to the current appointment
            foreach (CalStaffMemberViewableItem staffMemberItem in lbCpos.Items)
                // Add the StaffMember and its 'resource', or remove both
                if (staffMemberItem.ItemIsChecked)
                {
                    if (calApp.ContactAdd(staffMemberItem.MfContact))
                    {
                        calApp.ContactResourceAdd(staffMemberItem.MfContactResource);
                        changed = true;
                    }
                }
                else if (calApp.ContactRemove(staffMemberItem.MfContact))
                {
                    calApp.ContactResourceRemove(staffMemberItem.MfContactResource);
                    changed = true;
                }

            return changed;
        }

        /// <summary>
        /// Sets initialising so that restoring ticks raises no conflict dialogs. The recurrence is
        /// cloned so that form edits reach the appointment only on save. The master's start and end
        /// are recorded for RecurrencePatternChanged to compare against. Rooms are selected before
        /// DefineLocationText so that the room text matches the ticks.
        /// </summary>
        private void SetAppointment()
        {
            if (Appointment != null)
            {
                initialising = true;
                textSubject.Text = Appointment.HeaderText;
                textDescription.Text = Appointment.DescriptionText;
                allDayEvent.IsChecked = Appointment.AllDayEvent;
                StartAndEndDateTime();
                if (Appointment.Recurrence != null)
                {
                    Recurrence.Recurrence = Appointment.Recurrence.Clone() as Recurrence;
                    if (Appointment.Recurrence.Master != null)
                    {
                        Recurrence.Master = Appointment.Recurrence.Master;
                        Recurrence.RecurrenceStartTime = Appointment.Recurrence.Master.StartTime;
                        Recurrence.RecurrenceEndTime = Appointment.Recurrence.Master.EndTime;
                    }
                }

                SelectReminderInterval(Appointment);
                SelectRooms(Appointment);
                // textLocation2 holds the free-text Place, while textLocation1 shows the generated
                // room list.
                textLocation2.Text = Appointment.Place;
                DefineLocationText();
                SelectContacts(Appointment);
                FillPatientsTextBox(Appointment);
                SelectStaffMembers(Appointment);
                SelectCars(Appointment);
                SelectAppointmentStatus(Appointment);
                Appointment.UpdateInformationItem();
                initialising = false;
            }
        }

        private bool SetAppointmentStatus(bool changed, Appointment app)
        {
            if (app is CalAppointment appItem)
            {
                // If no radio button is checked, the status becomes default(AppointmentStatus).
                var newStatus = default(AppointmentStatus);
                if (RadioButtonCanceled.IsChecked == true)
                {
                    newStatus = AppointmentStatus.Canceled;
                }
                else if (RadioButtonConfirmed.IsChecked == true)
                {
                    newStatus = AppointmentStatus.Confirmed;
                }
                else if (RadioButtonDeferred.IsChecked == true)
                {
                    newStatus = AppointmentStatus.Deferred;
                }
                else if (RadioButtonOffered.IsChecked == true)
                {
                    newStatus = AppointmentStatus.Offered;
                }
                if (appItem.CalAppointmentStatus != newStatus)
                {
                    appItem.CalAppointmentStatus = newStatus;
                    changed = true;
                }
                // The indication category is written on every save but does not count toward the
                // returned flag. A changed selection is still logged, so the prompt on closing
                // appears.
                appItem.CalAppointmentIndication = comboAppointmentIndicationCategories.SelectedValue.CastTo<Guid>();
            }
            return changed;
        }

        /// <summary>
        /// Adds ticked cars and removes unticked ones. The flag is set only when CarAdd or
        /// CarRemove reports an actual change.
        /// </summary>
        private bool SetCars(bool changed, Appointment app)
        {
            if (app is CalAppointment calApp)
            {
                // Iterate round each Car and remove or add them as needed
                foreach (CalCarViewableItem carItem in lbCars.Items)
                {
                    var calCar = carItem.MfCar;
                    if (carItem.ItemIsChecked)
                    {
                        if (calApp.CarAdd(calCar))
                        {
                            changed = true;
                        }
                    }
                    else if (calApp.CarRemove(calCar))
                    {
                        changed = true;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Patients are applied first, then staff members, and the combined result is kept in
        /// contactsCollectionChanged.
        /// </summary>
        private bool SetContacts(bool changed, Appointment app)
        {
            contactsCollectionChanged = false;
            if (app is CalAppointment calApp)
            {
                contactsCollectionChanged = SetAppContacts(contactsCollectionChanged, calApp);
                contactsCollectionChanged = SetAppStaffMembers(contactsCollectionChanged, calApp);
            }

            return changed || contactsCollectionChanged;
        }

        /// <summary>
        ///     Sets the subject and description
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="app"></param>
        /// <returns></returns>
        private bool SetDescription(bool changed, Appointment app)
        {
            // Subject and description are compared with StringUtilities.StrEq, and only a
            // difference marks the appointment changed.
            if (!StringUtilities.StrEq(app.HeaderText, textSubject.Text))
            {
                app.HeaderText = textSubject.Text;
                changed = true;
            }
            if (!StringUtilities.StrEq(app.DescriptionText, textDescription.Text))
            {
                app.DescriptionText = textDescription.Text;
                changed = true;
            }

            return changed;
        }

        private bool SetLocation(bool changed, Appointment app)
        {
            // Only the free-text Place in textLocation2 is stored. The room list text is rebuilt
            // from the ticks rather than saved.
            var calApp = app as CalAppointment;
            if (AppointmentLocationChanged(calApp, textLocation2.Text))
            {
                if (calApp != null)
                {
                    calApp.Place = textLocation2.Text;
                    changed = true;
                }
            }

            return changed;
        }

        private bool SetPatientNames(bool changed, CalAppointment calApp)
        {
            // The free-text patient names are stored separately from the ticked patient contacts.
            if (!StringUtilities.StrEq(calApp.PatientNames, textPatientNames.Text))
            {
                calApp.PatientNames = textPatientNames.Text;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Presets are 0, 5, 10, 15 and 30 minutes, each hour from 1 to 12, then 18 hours, 1 day
        /// and 2 days. Each preset stores a translated unit label, and ValidateReminderComboBoxText
        /// matches typed units against these labels. The 0-minute preset makes
        /// SetReminderProperties choose NoReminder.
        /// </summary>
        private void SetReminderComboBox()
        {
            var day = OnRequestTranslation(11, "Day");
            var days = OnRequestTranslation(42, "Days");
            var hour = OnRequestTranslation(40, "Hour");
            var hours = OnRequestTranslation(41, "Hours");
            var minutes = OnRequestTranslation(39, "Minutes");
            CalComboBoxItem newItem = new CalComboBoxItem(new TimeSpan(0, 0, 0), minutes);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(0, 5, 0), minutes);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(0, 10, 0), minutes);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(0, 15, 0), minutes);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(0, 30, 0), minutes);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(1, 0, 0), hour);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(2, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(3, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(4, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(5, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(6, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(7, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(8, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(9, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(10, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(11, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(12, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(18, 0, 0), hours);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(1, 0, 0, 0), day);
            reminderComboBox.Items.Add(newItem);
            newItem = new CalComboBoxItem(new TimeSpan(2, 0, 0, 0), days);
            reminderComboBox.Items.Add(newItem);
        }

        /// <summary>
        /// If no interval can be resolved from the combo box, the reminder is left as it was. An
        /// interval of zero ticks gives NoReminder, and any other gives DisplayMessage. Intervals
        /// above Reminder.MaxInterval are clamped to that maximum.
        /// </summary>
        private void SetReminderProperties(MindFusion.Scheduling.Reminder reminder, string reminderMessage, DateTime exactTime)
        {
            if (reminder != null)
            {
                var rInterval = ReminderComboBoxItem();
                if (rInterval != null)
                {
                    if (rInterval.ReminderInterval.Ticks == 0)
                    {
                        reminder.Type = ReminderType.NoReminder;
                    }
                    else
                    {
                        reminder.Type = ReminderType.DisplayMessage;
                    }
                    reminder.Message = reminderMessage;
                    reminder.Time = exactTime;
                    if (rInterval.ReminderInterval > MindFusion.Scheduling.Reminder.MaxInterval)
                    {
                        reminder.TimeInterval = MindFusion.Scheduling.Reminder.MaxInterval;
                    }
                    else
                    {
                        reminder.TimeInterval = rInterval.ReminderInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Binds all four lists before SetAppointment walks their Items to restore the ticks.
        /// </summary>
        private void SetResources()
        {
            FillListBoxWithPatients();
            FillListBoxWithStaffMembers();
            FillListBoxWithRoomResources();
            FillListBoxWithCarResources();
        }

        private bool SetRooms(bool changed, Appointment app)
        {
            if (app is CalAppointment calApp)
            {
                // Iterate round each Room and remove or add them as needed
                foreach (CalRoomViewableItem roomItem in lbRooms.Items)
                {
                    var calRoom = roomItem.MfRoom;
                    if (roomItem.ItemIsChecked)
                    {
                        if (calApp.RoomAdd(calRoom))
                        {
                            changed = true;
                        }
                    }
                    else if (calApp.RoomRemove(calRoom))
                    {
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        ///     Sets the owner's email address stored in the Employee
        /// </summary>
        /// <param name="smtpEmailSender">the email address</param>
        private void SetSmtpEmailSender(string smtpEmailSender)
        {
            // The address is stored on the employee only when it differs from what
            // GetSmtpEmailSender returns. If that method falls back to the settings address and
            // the user kept it, nothing is written.
            if (employeesItem != null)
            {
                var mappedUser = Authoriser.User;
                var staffMember = employeesItem.GetItem(mappedUser.MappedStaffMemberGuid, true);
                if (staffMember != null)
                {
                    // Set the value
                    if (GetSmtpEmailSender() != smtpEmailSender)
                    {
                        staffMember.SetValue("Email", smtpEmailSender);
                    }
                }
            }
        }

        private bool SetStartEndTime(bool changed, Appointment app)
        {
            // For an all-day event, the start becomes midnight of the start date and the end
            // becomes midnight after the end date. For example, a start and end both on day D give
            // D 00:00 to D+1 00:00. A start later than the end is pulled back to the end, giving
            // zero length. For example, 10:00 to 09:00 on the same day gives 09:00 to 09:00.
            var startTime = StartDateTime();
            var endTime = EndDateTime();
            if (startTime != null && endTime != null)
            {
                var appStart = (DateTime) startTime;
                var appEnd = (DateTime) endTime;
                if (app.AllDayEvent)
                {
                    appStart = appStart.Date; //set the Start time to the beginning of the day
                    appEnd = appEnd.Date + TimeSpan.FromDays(1); //set the End time to the beginning of the next day
                    if (appEnd <= appStart)
                    {
                        appEnd = appStart + TimeSpan.FromDays(1);
                    }
                }

                // The start time might not be before the end time
                if (appStart > appEnd)
                {
                    appStart = appEnd;
                }

                // Check/change the start
                if (app.StartTime != appStart)
                {
                    changed = true;
                    app.StartTime = appStart;
                }
                // Check/change the end
                if (app.EndTime != appEnd)
                {
                    changed = true;
                    app.EndTime = appEnd;
                }
            }
            return changed;
        }

        /// <summary>
        ///     Opens the MfRecurrence form
        /// </summary>
        private void ShowRecurrenceForm()
        {
            // pop up the recurrence form
            var recForm = new RecurrenceForm {Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterScreen, TimeFormat = "hh:mm tt"};
            // On OK, the form's pattern replaces the edited one, and its times are written
            // straight into Appointment and recorded as the recurrence times. The time pickers are
            // not updated, and nothing is added to changedPropertiesList. "hh:mm tt" is a 12-hour
            // format with an AM/PM designator.
            recForm.SetRecurrence(Recurrence.Recurrence, Appointment.StartTime, Appointment.EndTime);
            if (Recurrence.Recurrence == null && Appointment != null)
            {
                recForm.SetDates(Appointment.StartTime, Appointment.EndTime);
            }
            recForm.EnableRemoveButton(Recurrence.Recurrence != null);
            recForm.DataContext = DataContext;
            recForm.RequestTranslation += RequestTranslation;
            recForm.SetTranslations();
            if (recForm.ShowDialog() == true)
            {
                Recurrence.Recurrence = recForm.Recurrence;
                Appointment.StartTime = recForm.StartTime;
                Appointment.EndTime = recForm.EndTime;
                Recurrence.RecurrenceStartTime = Appointment.StartTime;
                Recurrence.RecurrenceEndTime = Appointment.EndTime;
            }
            else if (recForm.Recurrence == null)
            {
                // Remove leaves the form no pattern and clears the edited one; Cancel keeps it.
                Recurrence.Recurrence = null;
            }
        }

        /// <summary>
        /// Applies the patient ticks to Appointment as soon as the drop-down closes, and then
        /// refreshes the patients text box.
        /// </summary>
        private void SplitButtonPatient_DropDownClosed(object sender, EventArgs e)
        {
            SetAppContacts(false, Appointment);
            FillPatientsTextBox(Appointment);
        }

        /// <summary>
        /// Runs the same contact availability check as for patients. Refusing unticks the staff
        /// member, and SetAppStaffMembers removes it from the appointment on save.
        /// </summary>
        private void StaffMembers_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (initialising)
            {
                return;
            }
            if (!(e.Item is CalViewableItem vItem))
            {
                return;
            }
            if (!vItem.ItemIsChecked)
            {
                return;
            }
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckContactAvailability(Appointment, vItem, scheduledItems);
            var answer = ShowResourceUsage(vItem, clashingAppointments);
            if (answer != null)
            {
                if (answer == false)
                {
                    vItem.ItemIsChecked = false;
                }
            }
        }

        /// <summary>
        /// All-day appointments store their end as midnight of the following day, so the end picker
        /// shows one day earlier. For example, D 00:00 to D+1 00:00 is shown as D to D.
        /// SetStartEndTime adds that day back.
        /// </summary>
        private void StartAndEndDateTime()
        {
            // Change the date pickers to the start and end times
            if (Appointment.AllDayEvent)
            {
                startDatePicker.SelectedDate = Appointment.StartTime.Date;
                startTimePicker.SelectedTime = Appointment.StartTime;
                var newTime = Appointment.EndTime.Date;
                newTime = newTime - TimeSpan.FromDays(1);
                endDatePicker.SelectedDate = newTime;
                endTimePicker.SelectedTime = newTime;
            }
            else
            {
                startDatePicker.SelectedDate = Appointment.StartTime.Date;
                endDatePicker.SelectedDate = Appointment.EndTime.Date;
                startTimePicker.SelectedTime = Appointment.StartTime;
                endTimePicker.SelectedTime = Appointment.EndTime;
            }
        }

        /// <summary>
        ///     Gets the start date and time from the display
        /// </summary>
        /// <returns></returns>
        private DateTime? StartDateTime()
        {
            // Combines the start date picker with the hour and minute of the start time picker,
            // with seconds set to zero. It returns null when no start date is selected.
            DateTime? result = null;
            if (startDatePicker.SelectedDate != null)
            {
                var date = (DateTime) startDatePicker.SelectedDate;
                var time = startTimePicker.SelectedTime;
                result = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
            }

            return result;
        }

        /// <summary>
        /// Accepts exactly two space-separated tokens, a whole number and a unit label. The first
        /// preset whose label matches the unit supplies the unit value. For example, "45 Minutes"
        /// yields a new item of 45 units of the minutes preset, and both "Hour" and "Hours" match
        /// because each label exists on some preset. Any other shape, or a non-numeric first token,
        /// returns null.
        /// </summary>
        private CalComboBoxItem ValidateReminderComboBoxText(string txt)
        {
            CalComboBoxItem result = null;
            if (!string.IsNullOrEmpty(txt))
            {
                var delimiter = new[] {" "};
                var parts = txt.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    // Get the typed in value
                    if (int.TryParse(parts[0].Trim(), out var timing))
                    {
                        // Iterate over the possible time intervals
                        foreach (CalComboBoxItem cbItem in reminderComboBox.Items)
                            // Find the one matching the text
                            if (StringUtilities.StrEq(cbItem.ReminderUnitText, parts[1].Trim()))
                            {
                                result = new CalComboBoxItem(Tools.NewTimeSpan(timing, cbItem.ReminderUnitValue), cbItem.ReminderUnitText);

                                break;
                            }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// All-day events hide the time pickers. SetStartEndTime ignores their values for such
        /// events.
        /// </summary>
        private void allDayEvent_Checked(object sender, RoutedEventArgs e)
        {
            EnableDatePicker(Visibility.Collapsed);
            AddToChangedPropertiesList(allDayEvent.Name, "allDayEvent_Checked", e);
        }

        /// <summary>
        /// Showing the time pickers again is followed by CheckEndTime, which resets the dates and
        /// times.
        /// </summary>
        private void allDayEvent_Unchecked(object sender, RoutedEventArgs e)
        {
            EnableDatePicker(Visibility.Visible);
            CheckEndTime();
            AddToChangedPropertiesList(allDayEvent.Name, "allDayEvent_Unchecked", e);
        }

        private void buttonSendMeetingRequest_Click(object sender, RoutedEventArgs e)
        {
            SendMeetingRequest();
        }

        /// <summary>
        /// Ticking or unticking a patient is logged so that a save is required, whatever value is
        /// recorded.
        /// </summary>
        private void checkPatient_Checked(object sender, RoutedEventArgs e)
        {
            var chkBox = sender as CheckBox;
            if (chkBox != null)
            {
                AddToChangedPropertiesList(chkBox.Name, "IsChecked", false);
            }
        }

        private void checkPatient_Unchecked(object sender, RoutedEventArgs e)
        {
            var chkBox = sender as CheckBox;
            if (chkBox != null)
            {
                AddToChangedPropertiesList(chkBox.Name, "IsChecked", false);
            }
        }

        private void comboAppointmentIndicationCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AddToChangedPropertiesList(comboAppointmentIndicationCategories.Name, "SelectionChanged", e);
        }

        /// <summary>
        /// Only marks the appointment as deleted and reports success. Removing it is left to the
        /// caller.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Appointment.IsDeleted = true;
            Close();
        }

        /// <summary>
        ///     Sets the start date on the end time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void endDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The end date is corrected before the change is logged.
            FixEndDatePickerDate();
            AddToChangedPropertiesList(endDatePicker.Name, "endDatePicker_SelectedDateChanged", e);
        }

        /// <summary>
        ///     Limit the option to change the end time to the next day or more
        /// </summary>
        private void endTimePicker_TimeChanged(object sender, CalTime e)
        {
            // On a single-day appointment, the end time cannot fall before the start. For example,
            // with a start of 10:00, choosing 09:00 as the end snaps it back to 10:00. Across
            // different days, any end time is accepted.
            if (startDatePicker.SelectedDate != null)
            {
                if (endDatePicker.SelectedDate != null)
                {
                    var start = (DateTime) startDatePicker.SelectedDate;
                    var end = (DateTime) endDatePicker.SelectedDate;
                    if (start == end && e.Time < startTimePicker.SelectedTime)
                    {
                        endTimePicker.SelectedTime = startTimePicker.SelectedTime;
                    }
                }
            }
            AddToChangedPropertiesList(endTimePicker.Name, "endTimePicker_TimeChanged", e);
        }

        /// <summary>
        /// Selection changes in the resource lists are logged so that a save is required.
        /// </summary>
        private void lbCars_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AddToChangedPropertiesList(lbCars.Name, "SelectionChanged", e);
        }

        private void lbCpos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AddToChangedPropertiesList(lbCpos.Name, "SelectionChanged", e);
        }

        private void lbRooms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AddToChangedPropertiesList(lbRooms.Name, "SelectionChanged", e);
        }

        /// <summary>
        /// Closing runs OnClosing, which prompts when edits are logged.
        /// </summary>
        private void menuItemClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The log is cleared first so that OnClosing does not prompt for the original appointment,
        /// which stays unchanged.
        /// </summary>
        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            changedPropertiesList = null;
            SaveAppointmentAsNew(Appointment);
            Close();
        }

        /// <summary>
        /// Same as the save button: the window closes even when nothing changed, and DialogResult
        /// is set only when SaveAppointment reports a change.
        /// </summary>
        private void menuItemSave_Click(object sender, RoutedEventArgs e)
        {
            changedPropertiesList = null;
            if (SaveAppointment(Appointment, false))
            {
                DialogResult = true;
            }
            Close();
        }

        private void mnuSendEmail_Click(object sender, RoutedEventArgs e)
        {
            SendEmail();
        }

        private void recurrenceButton_Click(object sender, RoutedEventArgs e)
        {
            ShowRecurrenceForm();
        }

        private void reminderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            AddToChangedPropertiesList(reminderCheckBox.Name, "reminderCheckBox_Checked", e);
        }

        private void reminderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            AddToChangedPropertiesList(reminderCheckBox.Name, "reminderCheckBox_Unchecked", e);
        }

        /// <summary>
        ///     Check whether the time after editing corresponds with one of the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reminderComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Picking a preset from the list turns the reminder on.
            if (reminderComboBox.SelectedItem is CalComboBoxItem)
            {
                reminderCheckBox.IsChecked = true;
            }
        }

        /// <summary>
        ///     Check whether the time the user has entered corresponds with one of the list
        ///     fixTextAfterEdit = true -- makes sure that after editing the combostringbox reminder time,
        ///     if it corresponds with one of its values, a change is noticed and the changes can be saved.
        ///     A Tab or Return is needed to confirm the edit, so in SetReminderElements,
        ///     the edited time should be corrected to the Combobox list value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reminderComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter with typed text that parses turns the reminder on. The parsed item is not
            // kept, because ReminderComboBoxItem parses the text again on save.
            if (e.Key == Key.Return)
                //if Enter key is pressed
            {
                if (!(reminderComboBox.SelectedItem is CalComboBoxItem))
                    //and no combobox item is selected (with mouse or 'arrow')
                {
                    var r = ValidateReminderComboBoxText(reminderComboBox.Text);
                    if (r != null)
                    {
                        reminderCheckBox.IsChecked = true;
                    }
                }
            }
        }

        private void saveAsNewButton_Click(object sender, RoutedEventArgs e)
        {
            // SaveAppointmentAsNew closes the window itself.
            changedPropertiesList = null;
            SaveAppointmentAsNew(Appointment);
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // The log is cleared before saving so that the Close below does not prompt a second
            // time.
            changedPropertiesList = null;
            if (SaveAppointment(Appointment, false))
            {
                DialogResult = true;
            }
            Close();
        }

        /// <summary>
        ///     Update the end time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The end date is corrected first, and the booking check then runs over the period now
            // shown. Bookings.UsedResources is read after CheckBookings so that it matches the
            // clashes just computed. The dialog's answer is not used.
            FixEndDatePickerDate();
            AddToChangedPropertiesList(startDatePicker.Name, "startDatePicker_SelectedDateChanged", e);
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckBookings(Appointment, scheduledItems);
            ShowResourceUsage(Appointment, Bookings.UsedResources, clashingAppointments);
        }

        /// <summary>
        ///     Shows the WinResourceUsage
        ///     This lists the resource items used at a specified busy time
        /// </summary>
        /// <param name="appointmentItem">The appointment being checked</param>
        /// <param name="usedResources">A list of items used</param>
        /// <param name="appointmentsWithResources">The list of appointments which use items used</param>
        /// <returns></returns>
        private bool? ShowResourceUsage(CalAppointment appointmentItem, List<CalResourceBase> usedResources, List<CalAppointment> appointmentsWithResources)
        {
            // No dialog is shown, and null is returned, when there are no clashing appointments.
            // Otherwise the overview dialog's result is returned.
            bool? result = null;
            if (appointmentsWithResources != null)
            {
                if (appointmentsWithResources.Count > 0)
                {
                    var wrui = new WinResourceUsage {DataContext = DataContext, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false};
                    wrui.Initialize(appointmentItem, usedResources, appointmentsWithResources);
                    result = wrui.ShowDialog();
                }
            }

            return result;
        }

        /// <summary>
        ///     Opens a window with the appointments listed corresponding with an item
        /// </summary>
        /// <param name="usedItem">the item</param>
        /// <param name="userList">the list of appointments</param>
        /// <returns>the answer as to whether the user wants to exchange one staff member for another</returns>
        private bool? ShowResourceUsage(CalViewableItem usedItem, List<CalAppointment> userList)
        {
            // Shows the conflict dialog for a single item only when at least one appointment
            // clashes. Its result is passed back, so false means the caller should untick the
            // item.
            bool? result = null;
            if (userList != null)
            {
                if (userList.Count > 0)
                {
                    var resWindow = new WinResourceConflict(usedItem, userList) {DataContext = DataContext, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false};
                    result = resWindow.ShowDialog();
                }
            }
            return result;
        }

        /// <summary>
        /// Closing either time drop-down runs the same whole-appointment booking check as a start
        /// date change, and the answer is not used.
        /// </summary>
        private void EndTimePicker_OnDropDownClosed(object sender, CalTime e)
        {
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckBookings(Appointment, scheduledItems);
            ShowResourceUsage(Appointment, Bookings.UsedResources, clashingAppointments);
        }

        private void StartTimePicker_OnDropDownClosed(object sender, CalTime e)
        {
            var scheduledItems = AllScheduleItems();
            var clashingAppointments = Bookings.CheckBookings(Appointment, scheduledItems);
            ShowResourceUsage(Appointment, Bookings.UsedResources, clashingAppointments);
        }

        /// <summary>
        ///     When the start time is changed,
        ///     of the date is the same as the end time, ensure the times are not exchanged
        ///     Do the standard: set end time to half an hour later
        /// </summary>
        private void startTimePicker_TimeChanged(object sender, CalTime e)
        {
            // On a single-day appointment, or when no start date is selected yet, the end is moved
            // to the new start plus 30 minutes. For example, a start of 09:15 gives an end of
            // 09:45. On a multi-day appointment the end time is left alone.
            if (startDatePicker.SelectedDate != null)
            {
                if (endDatePicker.SelectedDate != null)
                {
                    var start = (DateTime) startDatePicker.SelectedDate;
                    var end = (DateTime) endDatePicker.SelectedDate;
                    if (start == end)
                    {
                        endTimePicker.SelectedTime = e.Time.AddMinutes(30);
                    }
                }
            }
            else
            {
                endTimePicker.SelectedTime = e.Time.AddMinutes(30);
            }
            AddToChangedPropertiesList(startTimePicker.Name, "startTimePicker_TimeChanged", e);
        }

        /// <summary>
        /// Each text edit is logged so that closing prompts for a save.
        /// </summary>
        private void textDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddToChangedPropertiesList(textDescription.Name, "textDescription_TextChanged", e);
        }

        private void textLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddToChangedPropertiesList(textLocation2.Name, "textLocation_TextChanged", e);
        }

        private void textPatientNames_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddToChangedPropertiesList(textPatientNames.Name, "textPatientNames_TextChanged", e);
        }

        private void textPatients_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddToChangedPropertiesList(textPatients.Name, "textPatients_TextChanged", e);
        }

        private void textSubject_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddToChangedPropertiesList(textSubject.Name, "textSubject_TextChanged", e);
        }

        /// <summary>
        ///     Changes the contacts list box if text has been entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering starts at two characters. For example, "a" shows every patient while "an"
            // filters them. Assigning Filter on each keystroke makes the view evaluate the new
            // text, and the filter is removed when the text is shortened. BeginInit and EndInit
            // wrap each change to the split button's list.
            var item = (TextBox) sender;
            if (item != null)
            {
                filterPatientString = item.Text;
                if (patientsView == null)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(filterPatientString) && filterPatientString.Length > 1)
                {
                    SplitButtonPatient.BeginInit();
                    patientsView.Filter = FilterPatientsList;
                    SplitButtonPatient.EndInit();
                }
                else
                {
                    if (patientsView.Filter != null)
                    {
                        SplitButtonPatient.BeginInit();
                        patientsView.Filter = null;
                        SplitButtonPatient.EndInit();
                    }
                }
            }
        }

        #endregion
    }
}
