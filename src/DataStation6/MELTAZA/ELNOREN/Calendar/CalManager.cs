/*
 * Builds and caches the calendar's view of items held by an information manager. Appointments come
 * from the site's appointment root item, and the patients, staff members, locations, rooms and
 * cars come from site items wrapped as viewable items. Each appointment item becomes a
 * CalAppointment: properties whose names start with a prefix such as "CNT_" or "ROOM_" are parsed
 * as Guids, looked up in the manager and matched by Guid against the cached viewable lists. The
 * appointment list stays cached until RefreshPending is set, which the manager's external-change
 * event does for appointment or appointment-root items. The viewable lists are built on first read
 * and never reset in this class. The constructor subscribes to that event and Close unsubscribes,
 * so Close must be called before an instance is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MindFusion.Scheduling;
using MindFusion.Scheduling.Wpf;
using MindFusion.Scheduling.Reporting;
using System.Windows;
using System.Windows.Media.Imaging;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// CurrentSite can only be set by the constructor, but InfoManager has a public setter. Most
    /// members check InfoManager for null, while others dereference it directly, so it must be set
    /// before those are used.
    /// </summary>
    public class CalManager
    {
        /// <summary>
        /// Cache behind AppointmentsMf. It stays null until the first read and is replaced by a new
        /// list whenever RefreshPending is true at read time.
        /// </summary>
        IList<CalAppointment> appointmentItemList;
        /// <summary>
        /// Filled by ResourcesItem the first time the CalResources item is found or created. After
        /// that the site settings are not searched again.
        /// </summary>
        IInformationItem calResourcesRootItem;
        ObservableNotifiableCollection<IViewableItem> carViewableItemList;
        /// <summary>
        /// Backs StaffMembers despite its name. It is filled from StaffMemberInformationItems.
        /// </summary>
        ObservableNotifiableCollection<IViewableItem> cpoViewableItemList;
        ObservableNotifiableCollection<IViewableItem> locationViewableItemList;
        ObservableNotifiableCollection<IViewableItem> patientViewableItemList;
        ObservableNotifiableCollection<IViewableItem> roomViewableItemList;

        /// <summary>
        /// Subscribes to external changes so the appointment cache can be marked stale. Close
        /// removes this same handler.
        /// </summary>
        public CalManager(IInformationManager informationManager, IInformationItem currentSite)
        {
            this.CurrentSite = currentSite;
            this.InfoManager = informationManager;
            this.InfoManager.InformationItemChangedExternally += this.InfoManager_InformationItemChangedExternally;
        }

        /// <summary>
        /// Raised at the end of every external-change notification, whether or not RefreshPending
        /// was set by it.
        /// </summary>
        public event EventHandler<EventArgs> RefreshRequested;
        /// <summary>
        /// Not raised here. CalReportPreview attaches its current handlers to each report, so
        /// handlers added after a preview is built do not reach that report.
        /// </summary>
        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot. The root item comes from
        /// GetAppointmentRootItem, which adds one if the site has none, so even a read can change
        /// the site's item tree. The list is empty when InfoManager is null.
        /// </summary>
        public IList<IInformationItem> Appointments
        {
            get
            {
                IList<IInformationItem> appointments = new List<IInformationItem>();

                if (this.InfoManager != null)
                {
                    IInformationItem appointmentRootItem = CalManager.GetAppointmentRootItem(this.CurrentSite);
                    if (appointmentRootItem != null)
                    {
                        appointmentRootItem.EnsurePropertiesArePopulated();
                        foreach (KeyValuePair<Guid, IInformationItem> item in appointmentRootItem.SubItems)
                        {
                            // Sub-items with an empty Guid are skipped before any lookup.
                            if (item.Value.Guid != Guid.Empty)
                            {
                                // Each sub-item is fetched again through the manager by its Guid.
                                // Items the manager does not return, and items marked deleted, are
                                // left out.
                                IInformationItem infoItem = this.InfoManager.GetItem(item.Value.Guid);
                                if (infoItem != null && !infoItem.IsDeleted)
                                {
                                    infoItem.EnsurePropertiesArePopulated();
                                    appointments.Add(infoItem);
                                }
                            }
                        }
                    }
                }
                return appointments;
            }
        }

        /// <summary>
        /// Rebuilds only when the cache is null or RefreshPending is true. A rebuild assigns a new
        /// list, so a reference taken before it keeps the old contents. For example, if an external
        /// change sets RefreshPending, the next read converts every current appointment item again
        /// and returns a different list object.
        /// </summary>
        public IList<CalAppointment> AppointmentsMf
        {
            get
            {
                if (this.appointmentItemList == null || this.RefreshPending)
                {
                    this.appointmentItemList = new List<CalAppointment>();
                    foreach (IInformationItem appItem in this.Appointments)
                    {
                        CalAppointment app = this.NewAppointmentFromInformationItem(appItem);
                        this.appointmentItemList.Add(app);
                    }
                    // The flag is cleared only after the loop. If a conversion throws, the partly
                    // filled list stays in the field but the flag stays set, so the next read
                    // rebuilds again.
                    this.RefreshPending = false;
                }
                return this.appointmentItemList;
            }
        }

        /// <summary>
        /// Built once from CarsInformationItems. Each item gets the Settings reference current at
        /// build time, so replacing Settings later does not reach cars already wrapped.
        /// </summary>
        public ObservableNotifiableCollection<IViewableItem> CarViewable
        {
            get
            {
                if (this.carViewableItemList == null)
                {
                    this.carViewableItemList = new ObservableNotifiableCollection<IViewableItem>();
                    foreach (IInformationItem carItem in this.CarsInformationItems)
                    {
                        CalViewableItem item = CalResource.ViewableItem(carItem) as CalViewableItem;
                        item.Settings = this.Settings;
                        this.carViewableItemList.Add(item);
                    }
                }
                return this.carViewableItemList;
            }
        }

        /// <summary>
        /// Registers the car type through the type provider and uses the type it returns. It then
        /// collects the direct sub-items of the CalResources item whose type is that exact object.
        /// </summary>
        public IList<IInformationItem> CarsInformationItems
        {
            get
            {
                IList<IInformationItem> carItemList = new List<IInformationItem>();
                if (this.InfoManager != null)
                {
                    IInformationItemType carType = this.InfoManager.InformationTypeProvider.AddInformationItemType(CalTypes.CarType.Guid, CalTypes.CarType.Name);
                    this.FindResourceOfType(carItemList, carType);
                }
                return carItemList;
            }
        }

        /// <summary>
        /// Looks the type up by the name "Company". If it is missing, a type with a fresh Guid is
        /// registered, so the first read can change the type provider. CompanySubitems looks the
        /// same name up without creating it.
        /// </summary>
        public IInformationItemType CompanyType
        {
            get
            {
                IInformationItemType companyType = null;
                if (this.InfoManager != null)
                {
                    companyType = this.InfoManager.InformationTypeProvider.GetInformationItemType("Company");
                    if (companyType == null)
                    {
                        companyType = new InformationItemType(Guid.NewGuid(), "Company");
                        this.InfoManager.InformationTypeProvider.AddInformationItemType(companyType);
                    }
                }
                return companyType;
            }
        }

        /// <summary>
        /// Unlike CompanyType and PatientType, this is looked up and created by the fixed CalTypes
        /// Guid, so repeated creation keeps the same identifier.
        /// </summary>
        public IInformationItemType CpoType
        {
            get
            {
                IInformationItemType cpoType = null;
                if (this.InfoManager != null)
                {
                    cpoType = this.InfoManager.InformationTypeProvider.GetInformationItemType(CalTypes.CpoType.Guid);
                    if (cpoType == null)
                    {
                        cpoType = new InformationItemType(CalTypes.CpoType.Guid, CalTypes.CpoType.Name);
                        this.InfoManager.InformationTypeProvider.AddInformationItemType(cpoType);
                    }
                }
                return cpoType;
            }
        }

        public IInformationItem CurrentSite { get; private set; }

        public IInformationManager InfoManager { get; set; }

        public ObservableNotifiableCollection<IViewableItem> LocationViewable
        {
            get
            {
                if (this.locationViewableItemList == null)
                {
                    this.locationViewableItemList = new ObservableNotifiableCollection<IViewableItem>();
                    foreach (IInformationItem locItem in this.Locations)
                    {
                        CalViewableItem item = CalResource.ViewableItem(locItem) as CalViewableItem;
                        item.Settings = this.Settings;
                        this.locationViewableItemList.Add(item as IViewableItem);
                    }
                }
                return this.locationViewableItemList;
            }
        }

        /// <summary>
        /// Searches from the site root by the location type's name, passing true as the third
        /// argument. When InfoManager is null, the empty list made above is returned.
        /// </summary>
        public IList<IInformationItem> Locations
        {
            get
            {
                IList<IInformationItem> locationItemList = new List<IInformationItem>();
                if (this.InfoManager != null)
                {
                    locationItemList = this.InfoManager.SiteRootItem.FindMatchingItems(null, CalTypes.LocationType.Name, true);
                }
                return locationItemList;
            }
        }

        public Schedule MfSchedule { get; set; }

        /// <summary>
        /// When set, CompanySubitems searches only under this item and passes false as the third
        /// argument. Otherwise it searches the whole site root and passes true.
        /// </summary>
        public IInformationItem CompaniesRootItem { get; set; }

        /// <summary>
        /// Same pattern as CompanyType: a missing "Patient" type is registered with a new random
        /// Guid.
        /// </summary>
        public IInformationItemType PatientType
        {
            get
            {
                IInformationItemType patientType = null;
                if (this.InfoManager != null)
                {
                    patientType = this.InfoManager.InformationTypeProvider.GetInformationItemType("Patient");
                    if (patientType == null)
                    {
                        patientType = new InformationItemType(Guid.NewGuid(), "Patient");
                        this.InfoManager.InformationTypeProvider.AddInformationItemType(patientType);
                    }
                }
                return patientType;
            }
        }

        /// <summary>
        /// Reading PatientType here may register the type as a side effect before any patients are
        /// collected.
        /// </summary>
        public IList<IInformationItem> Patients
        {
            get
            {
                IList<IInformationItem> patients = new List<IInformationItem>();
                if (this.InfoManager != null && this.PatientType != null)
                {
                    // Collects sub-items of every company whose type name matches "Patient"
                    // through StrEq.
                    this.CompanySubitems(this.InfoManager, patients, "Patient");
                }
                return patients;
            }
        }

        /// <summary>
        /// Built once from Patients. Unlike the other viewable lists, this one writes later changes
        /// back to the manager through the handlers attached below.
        /// </summary>
        public ObservableNotifiableCollection<IViewableItem> PatientsViewable
        {
            get
            {
                if (this.patientViewableItemList == null)
                {
                    this.patientViewableItemList = new ObservableNotifiableCollection<IViewableItem>();
                    foreach (IInformationItem patientItem in this.Patients)
                    {
                        CalViewableItem item = CalResource.ViewableItem(patientItem) as CalViewableItem;
                        item.Settings = this.Settings;
                        this.patientViewableItemList.Add(item as IViewableItem);
                    }

                    // The handlers are attached only after the initial fill. Attaching them
                    // earlier would make the loading adds run the CollectionChanged handler,
                    // adding every patient to the manager again.
                    this.patientViewableItemList.CollectionChanged += this.patientViewableItemList_CollectionChanged;
                    this.patientViewableItemList.ItemPropertyChanged += this.patientViewableItemList_ItemPropertyChanged;
                }
                return this.patientViewableItemList;
            }
        }

        /// <summary>
        /// Set by the external-change handler and cleared only when AppointmentsMf rebuilds.
        /// Setting it from outside forces the next AppointmentsMf read to reload.
        /// </summary>
        public bool RefreshPending { get; set; }

        public ObservableNotifiableCollection<IViewableItem> RoomViewable
        {
            get
            {
                if (this.roomViewableItemList == null)
                {
                    this.roomViewableItemList = new ObservableNotifiableCollection<IViewableItem>();
                    foreach (IInformationItem roomItem in this.Rooms)
                    {
                        CalViewableItem item = CalResource.ViewableItem(roomItem) as CalViewableItem;
                        item.Settings = this.Settings;
                        this.roomViewableItemList.Add(item as IViewableItem);
                    }
                }
                return this.roomViewableItemList;
            }
        }

        /// <summary>
        /// Same lookup as CarsInformationItems, using the room type and the same CalResources item.
        /// </summary>
        public IList<IInformationItem> Rooms
        {
            get
            {
                IList<IInformationItem> roomItemList = new List<IInformationItem>();
                if (this.InfoManager != null)
                {
                    IInformationItemType roomType = this.InfoManager.InformationTypeProvider.AddInformationItemType(CalTypes.RoomType.Guid, CalTypes.RoomType.Name);
                    this.FindResourceOfType(roomItemList, roomType);
                }
                return roomItemList;
            }
        }

        public CalSettings Settings { get; set; }

        /// <summary>
        /// Takes direct sub-items of the Employees item under site settings whose type is the same
        /// object as the type named "StaffMember". The type is only looked up, never created, and
        /// the result is empty when the Employees item is missing.
        /// </summary>
        public IList<IInformationItem> StaffMemberInformationItems
        {
            get
            {
                IList<IInformationItem> staffMemberInformationItems = new List<IInformationItem>();
                IInformationItemType staffMemberType = this.InfoManager.InformationTypeProvider.GetInformationItemType("StaffMember");
                IInformationItem employees = this.EmployeesRootItem();
                if (employees != null)
                {
                    foreach (KeyValuePair<Guid, IInformationItem> item in employees.SubItems)
                    {
                        if (item.Value.ItemType == staffMemberType)
                        {
                            staffMemberInformationItems.Add(item.Value);
                        }
                    }
                }
                return staffMemberInformationItems;
            }
        }

        /// <summary>
        /// Built once and cached in cpoViewableItemList. Appointment conversion casts every entry
        /// to CalStaffMemberViewableItem.
        /// </summary>
        public ObservableNotifiableCollection<IViewableItem> StaffMembers
        {
            get
            {
                if (this.cpoViewableItemList == null)
                {
                    this.cpoViewableItemList = new ObservableNotifiableCollection<IViewableItem>();
                    foreach (IInformationItem staffMemberItem in this.StaffMemberInformationItems)
                    {
                        CalViewableItem item = CalResource.ViewableItem(staffMemberItem) as CalViewableItem;
                        item.Settings = this.Settings;
                        this.cpoViewableItemList.Add(item as IViewableItem);
                    }
                }
                return this.cpoViewableItemList;
            }
        }

        /// <summary>
        /// Same create-if-missing pattern as CpoType, keyed by the technician type's fixed Guid.
        /// </summary>
        public IInformationItemType TechnicianType
        {
            get
            {
                IInformationItemType technicianType = null;
                if (this.InfoManager != null)
                {
                    technicianType = this.InfoManager.InformationTypeProvider.GetInformationItemType(CalTypes.TechnicianType.Guid);
                    if (technicianType == null)
                    {
                        technicianType = new InformationItemType(CalTypes.TechnicianType.Guid, CalTypes.TechnicianType.Name);
                        this.InfoManager.InformationTypeProvider.AddInformationItemType(technicianType);
                    }
                }
                return technicianType;
            }
        }

        /// <summary>
        /// Finds the appointment root under the given site by path. Every caller in this class
        /// passes CurrentSite.
        /// </summary>
        public static IInformationItem GetAppointmentRootItem(IInformationItem currentSiteItem)
        {
            IInformationItem appRootItem = currentSiteItem.GetItemByPath("AppRootItemType:AppointmentRootItem", false);
            if (appRootItem == null)
            {
                // A missing root is created with a new Guid and added through the shared
                // InformationManager instance, not through a particular manager's InfoManager.
                appRootItem = new InformationItem(Guid.NewGuid(), "AppointmentRootItem", CalTypes.AppRootItemType);
                InformationManager.GetInstance().AddItem(currentSiteItem, appRootItem);
            }
            return appRootItem;
        }

        /// <summary>
        /// Marks the item deleted rather than removing it. Appointments skips deleted items, so the
        /// appointment drops out at the next rebuild. The cached AppointmentsMf list is not changed
        /// here. Event items that are not CalAppointment, or that have no information item, are
        /// ignored.
        /// </summary>
        public static void RemoveAppointmentFromInformationManager(ItemEventArgs e)
        {
            CalAppointment app = e.Item as CalAppointment;
            if (app != null)
            {
                if (app.CalInformationItem != null)
                {
                    app.CalInformationItem.IsDeleted = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when InfoManager or the appointment is null. An appointment that already
        /// carries an information item is stored as it is. Otherwise a new item is created for it
        /// first.
        /// </summary>
        public void AddAppointmentToInformationManager(CalAppointment app)
        {
            if (this.InfoManager != null && app != null)
            {
                IInformationItem appRootItem = CalManager.GetAppointmentRootItem(this.CurrentSite);
                IInformationItem appItem = app.CalInformationItem;

                if (appItem == null)
                {
                    // The appointment type is registered before the item is created, so the item's
                    // type is known to the provider when the item is stored.
                    CalManager.AddAppointmentType();
                    // The new item takes the appointment's Id as its Guid, which keeps the
                    // appointment and its stored item under one identifier.
                    appItem = new InformationItem(app.Id, CalTypes.AppointmentType);
                    app.CalInformationItem = appItem;
                }
                // The cached list is read first, so any pending rebuild runs before the new item
                // is stored and cannot load it a second time.
                IList<CalAppointment> appointmentList = this.AppointmentsMf;

                this.InfoManager.AddItem(appRootItem, appItem);

                // The new appointment is added to the cached list directly rather than by forcing
                // a reload.
                appointmentList.Add(app);
            }
        }

        /// <summary>
        /// Compares only the date parts. An appointment starting at 14:30 on a given day matches
        /// any selectedDate on that day, whatever its time. The result is a new list, so callers
        /// can change it without touching the cache.
        /// </summary>
        public IList<CalAppointment> AppointmentsMfByDate(DateTime selectedDate)
        {
            IList<CalAppointment> list = new List<CalAppointment>();

            if (this.AppointmentsMf != null)
            {
                foreach (CalAppointment n in this.AppointmentsMf.Where(n => n.StartTime.Date == selectedDate.Date))
                {
                    list.Add(n);
                }
            }

            return list;
        }

        /// <summary>
        /// After this, external changes no longer set RefreshPending or raise RefreshRequested.
        /// </summary>
        public void Close()
        {
            this.InfoManager.InformationItemChangedExternally -= this.InfoManager_InformationItemChangedExternally;
        }

        /// <summary>
        /// Previews a report restricted by the given patient item. The other overload passes no
        /// patient.
        /// </summary>
        public void PrintPreview(CalContactViewableItem selectedPatientItem, GroupType groupType, DateTime? startDate, DateTime? endDate)
        {
            CalReporting calReporting = this.CalReportPreview(groupType, startDate, endDate);
            calReporting.SelectedPatientItem = selectedPatientItem;
            calReporting.Preview();
        }

        /// <summary>
        /// SelectedPatientItem is set to null explicitly, so the report has no patient filter.
        /// </summary>
        public void PrintPreview(GroupType groupType, DateTime? startDate, DateTime? endDate)
        {
            CalReporting calReporting = this.CalReportPreview(groupType, startDate, endDate);
            calReporting.SelectedPatientItem = null;
            calReporting.Preview();
        }

        protected virtual void OnRefreshRequested()
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot make the call run on null.
            var handler = RefreshRequested;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Works on the shared InformationManager instance and registers the appointment type by
        /// its Guid only when it is not already known.
        /// </summary>
        private static void AddAppointmentType()
        {
            InformationManager infoManager = InformationManager.GetInstance();
            
            if (infoManager.InformationTypeProvider.GetInformationItemType(CalTypes.AppointmentType.Guid) == null)
            {
                infoManager.InformationTypeProvider.AddInformationItemType(CalTypes.AppointmentType);
            }
        }

        /// <summary>
        /// Gives every appointment the same application resource image. A new BitmapImage is loaded
        /// on each call, with BeginInit and EndInit around setting UriSource as WPF requires.
        /// </summary>
        private static void AppointmentImage(CalAppointment app)
        {
            BitmapImage bmImage = new BitmapImage();
            bmImage.BeginInit();
            bmImage.UriSource = new Uri("/DataStation6;component/Resources/doctor.png", UriKind.Relative);
            bmImage.EndInit();

            app.Image = bmImage;
        }

        // This method walks through all the 'Company' infoItems and looks for the typeName specified
        private void CompanySubitems(IInformationManager infoManager, IList<IInformationItem> infoItemList, string subItemTypeName)
        {
            // If no type named "Company" exists, nothing is added. Results are appended to the
            // caller's list, which is not cleared first.
            IInformationItemType companyType = infoManager.InformationTypeProvider.GetInformationItemType("Company");
            if (companyType != null)
            {
                IList<IInformationItem> companyItemList;
                if (this.CompaniesRootItem != null)
                {
                    companyItemList = this.CompaniesRootItem.FindMatchingItems(null, companyType.Name, false);
                }
                else
                {
                    companyItemList = infoManager.SiteRootItem.FindMatchingItems(null, companyType.Name, true);
                }
                foreach (IInformationItem compItem in companyItemList)
                {
                    // Each company and each sub-item is fetched again through the manager by Guid.
                    // Sub-items the manager does not return, deleted ones and those of another
                    // type name are skipped, and each match is populated before it is added.
                    foreach (KeyValuePair<Guid, IInformationItem> item in infoManager.GetItem(compItem.Guid).SubItems)
                    {
                        IInformationItem subItem = infoManager.GetItem(item.Value.Guid);
                        if (subItem != null && !subItem.IsDeleted && subItem.ItemType.Name.StrEq(subItemTypeName))
                        {
                            subItem.EnsurePropertiesArePopulated();
                            infoItemList.Add(subItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a boxed Guid or a string that parses as one. Null, other types and unparsable
        /// strings, for example "not-a-guid", all give Guid.Empty, which ItemGuids treats as no
        /// reference.
        /// </summary>
        private static Guid ParseGuid(object value)
        {
            Guid resultGuid = Guid.Empty;
            if (value is Guid)
            {
                resultGuid = (Guid)value;
            }
            else if (value is string && Guid.TryParse(value as string, out resultGuid))
            {
                // parse succeeded
            }
            return resultGuid;
        }

        /// <summary>
        /// For each referenced car it scans CarViewable, which is built on first use, and adds the
        /// first car with the same Guid to the resources. References without a match are ignored,
        /// and a car referenced twice is added twice. The foreach casts every entry to
        /// CalCarViewableItem.
        /// </summary>
        private void AppointmentCar(CalAppointment app, IInformationItem infoItem)
        {
            IList<IInformationItem> carList = this.CarItemGuids(infoItem);
            foreach (IInformationItem carListInfoItem in carList)
            {
                foreach (CalCarViewableItem carViewableItem in this.CarViewable)
                {
                    IInformationItem carItem = carViewableItem.MfCar.InformationItem;
                    if (carItem != null && carItem.Guid == carListInfoItem.Guid)
                    {
                        app.Resources.Add(carViewableItem.MfCar);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An appointment holds one location, so each match overwrites the last. With several
        /// "LOC_" properties, the last match in property order wins.
        /// </summary>
        private void AppointmentLocation(CalAppointment app, IInformationItem infoItem)
        {
            IList<IInformationItem> locationList = this.LocationItemGuids(infoItem);
            foreach (IInformationItem locationListInfoItem in locationList)
            {
                foreach (CalLocationViewableItem locationViewableItem in this.LocationViewable)
                {
                    IInformationItem locationItem = locationViewableItem.MfLocation.InformationItem;
                    if (locationItem != null && locationItem.Guid == locationListInfoItem.Guid)
                    {
                        app.Location = locationViewableItem.MfLocation;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the information item from the appointment itself, so CalInformationItem must be
        /// set before this is called, as NewAppointmentFromInformationItem does.
        /// </summary>
        private void AppointmentPatients(CalAppointment app)
        {
            IInformationItem infoItem = app.CalInformationItem;
            IList<IInformationItem> patientInfoItemList = this.PatientInformationItems(infoItem);
            foreach (IInformationItem patientInfoItem in patientInfoItemList)
            {
                foreach (CalContactViewableItem patientViewableItem in this.PatientsViewable)
                {
                    IInformationItem patientItem = patientViewableItem.MfContact.InformationItem;
                    if (patientItem != null && patientItem.Guid == patientInfoItem.Guid)
                    {
                        app.Contacts.Add(patientViewableItem.MfContact);
                        break;
                    }
                }
            }
        }

        private void AppointmentRoom(CalAppointment app, IInformationItem infoItem)
        {
            IList<IInformationItem> roomList = this.RoomItemGuids(infoItem);
            foreach (IInformationItem roomListInfoItem in roomList)
            {
                foreach (CalRoomViewableItem roomViewableItem in this.RoomViewable)
                {
                    IInformationItem roomItem = roomViewableItem.MfRoom.InformationItem;
                    if (roomItem != null && roomItem.Guid == roomListInfoItem.Guid)
                    {
                        app.Resources.Add(roomViewableItem.MfRoom);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds matching staff members as contacts. AppointmentStaffMembersResource repeats the
        /// same lookup to add them as resources as well.
        /// </summary>
        private void AppointmentStaffMembers(CalAppointment app, IInformationItem infoItem)
        {
            IList<IInformationItem> staffMemberList = this.StaffMemberItemGuids(infoItem);
            foreach (IInformationItem staffMemberListInfoItem in staffMemberList)
            {
                foreach (CalStaffMemberViewableItem staffMemberViewableItem in this.StaffMembers)
                {
                    IInformationItem staffMemberItem = staffMemberViewableItem.MfContact.InformationItem;
                    if (staffMemberItem != null && staffMemberItem.Guid == staffMemberListInfoItem.Guid)
                    {
                        app.Contacts.Add(staffMemberViewableItem.MfContact);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching as AppointmentStaffMembers, but adds MfContactResource to the resources
        /// instead of MfContact to the contacts.
        /// </summary>
        private void AppointmentStaffMembersResource(CalAppointment app, IInformationItem infoItem)
        {
            IList<IInformationItem> staffMemberList = this.StaffMemberItemGuids(infoItem);
            foreach (IInformationItem staffMemberListInfoItem in staffMemberList)
            {
                foreach (CalStaffMemberViewableItem staffMemberViewableItem in this.StaffMembers)
                {
                    IInformationItem staffMemberItem = staffMemberViewableItem.MfContact.InformationItem;
                    if (staffMemberItem != null && staffMemberItem.Guid == staffMemberListInfoItem.Guid)
                    {
                        app.Resources.Add(staffMemberViewableItem.MfContactResource);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a report bound to this manager with the given grouping and optional date range.
        /// The `+=` copies the RequestTranslation handlers present at this moment, and adding null
        /// leaves the report's event unchanged.
        /// </summary>
        private CalReporting CalReportPreview(GroupType groupType, DateTime? startDate, DateTime? endDate)
        {
            CalReporting calReporting = new CalReporting(this);
            calReporting.RequestTranslation += this.RequestTranslation;
            calReporting.StartDate = startDate;
            calReporting.EndDate = endDate;
            calReporting.GroupBy = groupType;
            return calReporting;
        }

        /// <summary>
        /// Returns the referenced items themselves, found from properties whose names start with
        /// "Car_" in any letter case.
        /// </summary>
        private List<IInformationItem> CarItemGuids(IInformationItem infoItem)
        {
            return ItemGuids(infoItem, "Car_");
        }

        /// <summary>
        /// Follows SiteSettings and then Employees. It returns null if either item is missing and,
        /// unlike ResourcesItem, never creates them.
        /// </summary>
        private IInformationItem EmployeesRootItem()
        {
            IInformationItem employeeRootItem = null;
            IInformationItem siteSettingsItem = this.InfoManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
            if (siteSettingsItem != null)
            {
                employeeRootItem = siteSettingsItem.GetItem("Employees", "Employees", false);
            }
            return employeeRootItem;
        }

        // This method walks through all the typeNames under 'CalResources' and looks for resources with that type defined
        private void FindResourceOfType(IList<IInformationItem> infoItemList, IInformationItemType type)
        {
            // Only direct sub-items of CalResources are checked, by reference equality on the
            // type. A null type or a missing CalResources item adds nothing.
            IInformationItem calResources = this.ResourcesItem();
            if (type != null && calResources != null)
            {
                foreach (KeyValuePair<Guid, IInformationItem> item in calResources.SubItems)
                {
                    if (item.Value.ItemType == type)
                    {
                        infoItemList.Add(item.Value);
                    }
                }
            }
        }

        private IInformationItem GetItem(Guid guid)
        {
            return this.InfoManager.GetItem(guid);
        }

        private void InfoManager_InformationItemChangedExternally(object sender, InformationItemChangedEventArgs e)
        {
            // Set 'RefreshPending' to true if any items which affect appointments have changed, this will cause them to be read back from the information manager
            if (e.ChangedItems != null)
            {
                foreach (IInformationItem item in e.ChangedItems)
                {
                    // Type names are compared exactly and case-sensitively. The first relevant
                    // item is enough, so the loop stops there.
                    if (item.ItemType.Name == "AppointmentType" || item.ItemType.Name == "AppRootItemType")
                    {
                        this.RefreshPending = true;
                        break;
                    }
                }
            }
            // Changed sub-items are checked only when the changed items did not already set the
            // flag. The handler never clears the flag, even when no relevant item changed.
            if (!this.RefreshPending && e.ItemsWithChangedSubItems != null)
            {
                foreach (IInformationItem item in e.ItemsWithChangedSubItems)
                {
                    if (item.ItemType.Name == "AppointmentType" || item.ItemType.Name == "AppRootItemType")
                    {
                        this.RefreshPending = true;
                        break;
                    }
                }
            }
            this.OnRefreshRequested();
        }

        /// <summary>
        /// A property counts when its name starts with the prefix, ignoring case, its value parses
        /// to a non-empty Guid, and the manager returns an item for that Guid. For example, with
        /// the prefix "ROOM_", properties "ROOM_1" and "room_2" are both read but "ROOMS" is not.
        /// Results follow property enumeration order.
        /// </summary>
        private List<IInformationItem> ItemGuids(IInformationItem infoItem, string itemPrefix)
        {
            List<IInformationItem> infoItemList = new List<IInformationItem>();
            // retrieving all the items (guid) for the named properties starting with the given prefix
            foreach (KeyValuePair<string, IItemProperty> property in infoItem.Properties)
            {
                if (property.Value.Name.StartsWith(itemPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    Guid itemGuid = CalManager.ParseGuid(property.Value.Value);
                    if (itemGuid != Guid.Empty)
                    {
                        IInformationItem item = this.GetItem(itemGuid);
                        if (item != null)
                        {
                            infoItemList.Add(item);
                        }
                    }
                }
            }
            return infoItemList;
        }

        private List<IInformationItem> LocationItemGuids(IInformationItem infoItem)
        {
            return ItemGuids(infoItem, "LOC_");
        }

        /// <summary>
        /// Ties the item to the appointment first, because AppointmentPatients reads it from there.
        /// The later steps force each viewable list to build on first use, which for patients also
        /// attaches the write-back handlers.
        /// </summary>
        private CalAppointment NewAppointmentFromInformationItem(IInformationItem infoItem)
        {
            CalAppointment app = new CalAppointment {CalInformationItem = infoItem};
            this.AppointmentPatients(app);
            this.AppointmentStaffMembers(app, infoItem);
            this.AppointmentStaffMembersResource(app, infoItem);
            this.AppointmentLocation(app, infoItem);
            this.AppointmentRoom(app, infoItem);
            this.AppointmentCar(app, infoItem);
            AppointmentImage(app);
            return app;
        }

        // retrieving all the items (guid) for the named properties starting with 'CNT_' 
        private List<IInformationItem> PatientInformationItems(IInformationItem infoItem)
        {
            return ItemGuids(infoItem, "CNT_");
        }

        // This method returns the root information item for the CalResources
        private IInformationItem ResourcesItem()
        {
            // The lookup runs again on every call until an item is cached. When site settings are
            // missing, null is returned and nothing is cached, so later calls try again.
            if (this.calResourcesRootItem == null)
            {
                IInformationItem siteLocalisation = this.InfoManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                if (siteLocalisation != null)
                {
                    this.calResourcesRootItem = siteLocalisation.GetItem("CalResources", CalTypes.CalResources.Name, false);
                    if (this.calResourcesRootItem == null)
                    {
                        // The CalResources type is registered if it is missing before the item is
                        // added, so the item is created with a known type.
                        if (this.InfoManager.InformationTypeProvider.GetInformationItemType(CalTypes.CalResources.Guid) == null)
                        {
                            this.InfoManager.InformationTypeProvider.AddInformationItemType(CalTypes.CalResources.Guid, CalTypes.CalResources.Name);
                        }
                        this.calResourcesRootItem = this.InfoManager.AddItem(siteLocalisation, "CalResources", CalTypes.CalResources.Name);
                    }
                }
            }
            return this.calResourcesRootItem;
        }

        private List<IInformationItem> RoomItemGuids(IInformationItem infoItem)
        {
            return ItemGuids(infoItem, "ROOM_");
        }

        private List<IInformationItem> StaffMemberItemGuids(IInformationItem infoItem)
        {
            return ItemGuids(infoItem, "StaffMember_");
        }

        /// <summary>
        /// Writes edits to the patient list back to the manager. New patients without a parent are
        /// put under the manager's root item and added there. Removed patients are only marked
        /// deleted, which drops them from later reads of Patients. Both loops cast each entry to
        /// CalContactViewableItem.
        /// </summary>
        private void patientViewableItemList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CalContactViewableItem item in e.NewItems)
                {
                    if (item.InfoItem.Parent == null)
                    {
                        item.InfoItem.Parent = this.InfoManager.RootItem;
                    }
                    this.InfoManager.AddItem(item.InfoItem.Parent, item.InfoItem);
                }
            }
            if (e.OldItems != null)
            {
                foreach (CalContactViewableItem item in e.OldItems)
                {
                    item.InfoItem.IsDeleted = true;
                }
            }
        }

        private void patientViewableItemList_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
        }
    }
}
