using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Tools;
using RalleRex;
using MindFusion.Scheduling.Wpf;
using System.Collections.Generic;
using MindFusion.Scheduling;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Class object for appointments.
    /// </summary>
    [ItemPresenter(typeof(CalAppointmentPresenter))]
    public class CalAppointment : CalAppointmentBase, IDisposable, ICalAppointment
    {
        #region Constructors
        /// <summary>
        /// Only the Id of the given appointment is taken over, as OutlookId. No change handler is
        /// attached, so property changes on this instance are not written to an information item by
        /// AppointmentPropertyChangedEventHandler.
        /// </summary>
        public CalAppointment(Appointment appointment)
            : base()
        {
            this.OutlookId = appointment.Id;
            this.AllowDelete = true;
        }
        /// <summary>
        /// Attaches the handler that writes changed properties into the information item. Clone
        /// relies on this constructor so that a copy saves its own changes.
        /// </summary>
        public CalAppointment()
            : base()
        {
            this.AddAppointmentPropertyChangedEventHandler();
        }
        #endregion
        #region Fields
        private bool disposed = false;
        private bool propertyChangedEventHandlerIsSet = false;
        #endregion
        #region ICalAppointment interface
        public override DateTime StartTime
        {
            get
            {
                return base.StartTime;
            }
            set
            {
                // Only a real change is notified, so assigning the same time again does not
                // trigger a store write.
                if (base.StartTime != value)
                {
                    base.StartTime = value;
                    base.NotifyPropertyChanged("StartTime");
                }
            }
        }
        public override DateTime EndTime
        {
            get
            {
                return base.EndTime;
            }
            set
            {
                if (base.EndTime != value)
                {
                    base.EndTime = value;
                    base.NotifyPropertyChanged("EndTime");
                }
            }
        }
        /// <summary>
        /// Information-Item assigned to the Calendar-Item.
        /// </summary>
        public override MELTAZA.ELNOREN.Data.IInformationItem CalInformationItem
        {
            get
            {
                return base.CalInformationItem;
            }
            set
            {
                // Init stays set while values are loaded from the item, so the change handler
                // skips them instead of writing them straight back. It must be reset afterwards,
                // or all later changes stop being saved.
                base.Init = true;
                base.InfoItem = value;
                this.GetSimpleProperties(base.InfoItem);
                this.GetReminderProperties(base.InfoItem);
                this.GetRecurrrenceProperties(base.InfoItem);
                base.Init = false;
            }
        }
        public string Participants { get; set; }
        /// <summary>
        /// Id of the appointment this object was created from.
        /// </summary>
        public string OutlookId { get; set; }
        public Guid CalAppointmentIndication
        {
            get
            {
                // Guids are kept in the store as strings and converted on every read and write.
                return CalAppointmentBase.StringToGuid(this.GetInformationItemPropertyValue<string>("CalAppointmentIndication"));
            }
            set
            {
                this.SetInformationItemPropertyValue("CalAppointmentIndication", CalAppointmentBase.GuidToString(value));
                base.NotifyPropertyChanged("CalAppointmentIndication");
            }
        }
        public Guid CalAppointmentResourcesStatus
        {
            get
            {
                return CalAppointmentBase.StringToGuid(this.GetInformationItemPropertyValue<string>("CalAppointmentResourcesStatus"));
            }
            set
            {
                this.SetInformationItemPropertyValue("CalAppointmentResourcesStatus", CalAppointmentBase.GuidToString(value));
                base.NotifyPropertyChanged("CalAppointmentResourcesStatus");
            }
        }
        /// <summary>
        /// Current state of an appointment: cancelled or confirmed.
        /// </summary>
        public AppointmentStatus CalAppointmentStatus
        {
            get
            {
                // The store holds an Int32 that is cast to the enum. Any number casts, so the
                // value is not checked against the enum members here.
                return (AppointmentStatus)this.GetInformationItemPropertyValue<Int32>("CalAppointmentStatus");
            }
            set
            {
                // Save
                this.SetInformationItemPropertyValue("CalAppointmentStatus", (Int32)value);
                // Notify
                base.NotifyPropertyChanged("CalAppointmentStatus");
                // CalAppointmentStatusImageNo reads the same stored entry, so it must be notified
                // too. Without this a bound status image would not refresh.
                base.NotifyPropertyChanged("CalAppointmentStatusImageNo");
            }
        }
        /// <summary>
        /// Numeric value of CalAppointmentStatus, stored in property CalAppointmentStatus.
        /// Used during properties ToString-Method for showing status image.
        /// </summary>
        public int CalAppointmentStatusImageNo
        {
            get
            {
                // Reads the same "CalAppointmentStatus" entry as CalAppointmentStatus. The setter
                // goes through that property, so both notifications fire.
                return this.GetInformationItemPropertyValue<Int32>("CalAppointmentStatus");
            }
            set
            {
                this.CalAppointmentStatus = (AppointmentStatus)value;
            }
        }

        /// <summary>
        /// Person names belonging to informationManager.
        /// </summary>
        public string PatientNames
        {
            get
            {
                string retVal = this.GetInformationItemPropertyValue<string>("PatientNames");
                // A missing entry is returned as an empty string, so callers and the header
                // builder never get null.
                if (retVal == null)
                    retVal = string.Empty;
                return retVal;
            }
            set
            {
                this.SetInformationItemPropertyValue("PatientNames", value);
                base.NotifyPropertyChanged("PatientNames");
                // HeaderContacts is computed from PatientNames, so it has to be notified together
                // with it.
                base.NotifyPropertyChanged("HeaderContacts");
            }
        }
        /// <summary>
        /// Guid from results (company) belonging to the patient. Used for price category handling.
        /// </summary>
        public Guid CompanyGuid
        {
            get
            {
                return CalAppointmentBase.StringToGuid(this.GetInformationItemPropertyValue<string>("CompanyGuid"));
            }
            set
            {
                this.SetInformationItemPropertyValue("CompanyGuid", CalAppointmentBase.GuidToString(value));
                base.NotifyPropertyChanged("CompanyGuid");
            }
        }
        /// <summary>
        /// Appointment header with contacts.
        /// </summary>
        public string HeaderContacts
        {
            get
            {
                // Rebuilt from the header definition on every read; nothing is cached.
                return this.BuildDisplayHeader();
            }
        }
        /// <summary>
        /// Has the item been deleted, and not saved?
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return this.CalInformationItem.IsDeleted;
            }
            set
            {
                this.CalInformationItem.IsDeleted = value;
            }
        }
        /// <summary>
        /// Appointment images.
        /// </summary>
        [CalSave(false)]
        public System.Windows.Media.ImageSource Image { get; set; }
        /// <summary>
        /// Place the appointment happens.
        /// </summary>
        [CalSave(true)]
        public string Place
        {
            get
            {
                return this.GetInformationItemPropertyValue<string>("Place");
            }
            set
            {
                this.SetInformationItemPropertyValue("Place", value);
                base.NotifyPropertyChanged("Place");
            }
        }
        /// <summary>
        /// Is the item dirty and not saved?
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.CalInformationItem.IsLocallyDirty;
            }
        }
        /// <summary>
        /// Is appointment new?
        /// </summary>
        public bool IsNew
        {
            get
            {
                bool retVal = false;
                // New means an item is assigned but has no parent yet. With no item at all this is
                // false.
                if (base.InfoItem != null && base.InfoItem.Parent == null)
                    retVal = true;
                return retVal;
            }
        }
        /// <summary>
        /// Add appointment to parent item.
        /// </summary>
        /// <param name="currentSite">Parent item (mostly site).</param>
        public void AddItemToAppointmentRootItem(IInformationItem currentSite)
        {
            // Does nothing unless IsNew is true, so an appointment without an information item is
            // never added.
            if (IsNew)
                this.AddNewItemToInformationManager(base.InfoItem, currentSite);
        }
        /// <summary>
        /// Updates reminder options if changed.
        /// </summary>
        public void ReminderUpdate()
        {
            CalReminder.UpdateReminderInformationItem(this.CalInformationItem, this.Reminder);
        }
        /// <summary>
        /// Add a contact. If contact already excits, an old contact with findings
        /// will be updatet.
        /// </summary>
        /// <param name="contact">New contact to add.</param>
        /// <returns>Was new contact added?</returns>
        public bool ContactAdd(Contact contact)
        {
            bool retVal = false;
            // Null and contacts already in the list are ignored. Only a CalContact gets a store
            // entry; a plain Contact is listed but not saved.
            if (contact != null && !this.Contacts.Contains(contact))
            {
                this.Contacts.Add(contact);
                CalContact calContact = contact as CalContact;
                this.UpdateContact(calContact);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Remove a contact.
        /// </summary>
        /// <param name="contact">Contact to remove.</param>
        /// <returns>Was the contact removed?</returns>
        public bool ContactRemove(Contact contact)
        {
            bool retVal = false;
            if (this.Contacts.Contains(contact))
            {
                // A plain Contact is taken out of the list, but the method returns false because
                // it has no store entry.
                this.Contacts.Remove(contact);
                CalContact calContact = contact as CalContact;
                if (calContact != null)
                {
                    string propertyName = ContactPropertyName(calContact);
                    RemoveItemValue(this, propertyName);
                    retVal = true;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Add a room.
        /// </summary>
        /// <param name="room">New room to add.</param>
        /// <returns>Was the new room added?</returns>
        public bool RoomAdd(CalRoom room)
        {
            bool retVal = false;
            if (!this.Resources.Contains(room))
            {
                this.Resources.Add(room);
                // The key is the prefix plus the 32-digit guid without hyphens ("N" format), e.g.
                // PREFIX_ROOM + "0f8fad5bd9cb469fa16570867728950e". The stored value is the guid
                // itself.
                string propertyName = PREFIX_ROOM + room.InformationItem.Guid.ToString("N");
                this.SetItemValue(propertyName, room.InformationItem.Guid);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Remove a room.
        /// </summary>
        /// <param name="room">Room to remove.</param>
        /// <returns>Was the room removed?</returns>
        public bool RoomRemove(CalRoom room)
        {
            bool retVal = false;
            if (this.Resources.Contains(room))
            {
                this.Resources.Remove(room);
                // The key must be built exactly as in RoomAdd, or the stored entry is left behind.
                string propertyName = PREFIX_ROOM + room.InformationItem.Guid.ToString("N");
                RemoveItemValue(this, propertyName);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Add a car.
        /// </summary>
        /// <param name="car">New car to add.</param>
        /// <returns>Was the new car added?</returns>
        public bool CarAdd(CalCar car)
        {
            bool retVal = false;
            if (!this.Resources.Contains(car))
            {
                this.Resources.Add(car);
                // Same key scheme as rooms, with PREFIX_CAR. CarRemove must build the identical
                // key.
                string propertyName = PREFIX_CAR + car.InformationItem.Guid.ToString("N");
                this.SetItemValue(propertyName, car.InformationItem.Guid);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Remove a car.
        /// </summary>
        /// <param name="car">Car to remove.</param>
        /// <returns>Was the car removed?</returns>
        public bool CarRemove(CalCar car)
        {
            bool retVal = false;
            if (this.Resources.Contains(car))
            {
                this.Resources.Remove(car);
                string propertyName = PREFIX_CAR + car.InformationItem.Guid.ToString("N");
                RemoveItemValue(this, propertyName);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Is deleting item allowed?
        /// </summary>
        public bool AllowDelete { get; set; }

        #endregion
        #region Methods
        public override object Clone()
        {
            // The copy gets the ID "APP" plus its guid in hyphenated "D" format, 39 characters in
            // all.
            IInformationItem cloneItem = (IInformationItem)this.CalInformationItem.Clone(true, false, true);
            cloneItem.ID = "APP" + cloneItem.Guid.ToString("D");
            // The default constructor attaches the clone's own change handler.
            CalAppointment clone = new CalAppointment();
            // Copy runs first. The CalInformationItem setter below then loads values from the
            // cloned item, and those are applied after the copied ones.
            this.Copy(clone);
            clone.CalInformationItem = cloneItem;
            clone.Id = cloneItem.ID;
            // These setters write through SetInformationItemPropertyValue, so they have to follow
            // the assignment of the clone's item.
            clone.CalAppointmentIndication = this.CalAppointmentIndication;
            clone.CalAppointmentResourcesStatus = this.CalAppointmentResourcesStatus;
            clone.CalAppointmentStatus = this.CalAppointmentStatus;
            clone.CalAppointmentStatusImageNo = this.CalAppointmentStatusImageNo;
            clone.OutlookId = this.OutlookId;
            clone.RecurrenceChanged = this.RecurrenceChanged;
            clone.Image = this.Image;
            return clone;
        }
        /// <summary>
        /// Add a resource, not a application resource container like rooms or cars,
        /// but a real resource.
        /// </summary>
        /// <param name="contactResource">Resourcce to add.</param>
        /// <returns>Was object added?</returns>
        public bool ContactResourceAdd(Resource contactResource)
        {
            bool retVal = false;
            // No store entry is written, unlike rooms, cars and contacts.
            if (contactResource != null && !this.Resources.Contains(contactResource))
            {
                this.Resources.Add(contactResource);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Remove a resource, not a application resource container like rooms or cars,
        /// but a real resource.
        /// </summary>
        /// <param name="contactResource">Resource to remove.</param>
        /// <returns>WAs object removed?</returns>
        public bool ContactResourceRemove(Resource contactResource)
        {
            bool retVal = false;
            if (contactResource != null && this.Resources.Contains(contactResource))
            {
                retVal = this.Resources.Remove(contactResource);
            }
            return retVal;
        }
        /// <summary>
        /// Find a attended contact based on guid of IInformationItem of CalContact.
        /// </summary>
        /// <param name="searchContact">Contact to search for.</param>
        /// <returns>If found a CalContact.</returns>
        public CalContact FindContact(CalContact searchContact)
        {
            // Looks up by the guid of the contact's information item, not by reference.
            return this.FindContact(searchContact.InformationItem.Guid);
        }
        /// <summary>
        /// Find a attended contact based on guid of IInformationItem of CalContact.
        /// </summary>
        /// <param name="searchContactGuid">Guid of contact to search for.</param>
        /// <returns>If found a CalContact.</returns>
        public CalContact FindContact(Guid searchContactGuid)
        {
            CalContact foundContact = null;
            // Only entries that are CalContact are searched; other contacts are skipped. The
            // first match wins.
            foreach (CalContact attendedContact in this.Contacts.OfType<CalContact>())
            {
                if (attendedContact.InformationItem.Guid == searchContactGuid)
                {
                    foundContact = attendedContact;
                    break;
                }
            }
            return foundContact;
        }
        /// <summary>
        /// Find a attended resource based on guid of IInformationItem of CalResource.
        /// </summary>
        /// <param name="searchResource">Resource to search for.</param>
        /// <returns>If found a CalResource.</returns>
        public CalResourceBase FindResource(CalResourceBase searchResource)
        {
            return this.FindResource(searchResource.InformationItem.Guid);
        }
        /// <summary>
        /// Find a attended resource based on guid of IInformationItem of CalResource.
        /// </summary>
        /// <param name="resourceGuid">Resource guid to search for.</param>
        /// <returns>If found a CalResource.</returns>
        public CalResourceBase FindResource(Guid resourceGuid)
        {
            CalResourceBase foundResource = null;
            // Only entries that are CalResourceBase are searched; other resources are skipped.
            // The first match wins.
            foreach (CalResourceBase attendedResource in this.Resources.OfType<CalResourceBase>())
            {
                if (attendedResource.InformationItem.Guid == resourceGuid)
                {
                    foundResource = attendedResource;
                    break;
                }
            }
            return foundResource;
        }
        #endregion
        #region Appointment and properties changed event handling
        /// <summary>
        /// Staff members are keyed as "StaffMember_" plus the N-format guid; every other type uses
        /// PREFIX_CONTACT. Adding and removing both use this method, so their keys match.
        /// ContactType must be set on the contact.
        /// </summary>
        private static string ContactPropertyName(CalContact calContact)
        {
            string propertyName;
            if (StringUtilities.StrEq(calContact.ContactType.Name, "StaffMember"))
                propertyName = calContact.ContactType.Name + "_" + calContact.InformationItem.Guid.ToString("N");
            else
                propertyName = PREFIX_CONTACT + calContact.InformationItem.Guid.ToString("N");
            return propertyName;
        }
        /// <summary>
        /// Initiate appointment propertychangedeventhandler. Fires when properties have changed.
        /// </summary>
        private void AddAppointmentPropertyChangedEventHandler()
        {
            // The guard ensures the handler is subscribed only once.
            if (!this.propertyChangedEventHandlerIsSet)
            {
                this.PropertyChanged += new PropertyChangedEventHandler(AppointmentPropertyChangedEventHandler);
                this.propertyChangedEventHandlerIsSet = true;
            }
        }
        /// <summary>
        /// Eventhandler which fires when a property changed. Based on the property 
        /// the value will be stored to database.
        /// </summary>
        /// <param name="sender">Event trigger.</param>
        /// <param name="args">Event parameter.</param>
        private void AppointmentPropertyChangedEventHandler(object sender, PropertyChangedEventArgs args)
        {
            // Skipped while Init is set, i.e. while values are being loaded from the item.
            if (!this.Init)
            {
                CalAppointment appointmentObject = sender as CalAppointment;
                if (appointmentObject != null)
                {
                    // For an occurrence of a series, the value is read from the master. It is
                    // still written into this object's item.
                    if (appointmentObject.Recurrence != null && appointmentObject.Recurrence.Master != null)
                    {
                        appointmentObject = appointmentObject.Recurrence.Master as CalAppointment;
                    }
                    string propertyName = CalTools.CheckPropertyName(args.PropertyName);
                    object value = CalTools.GetPropertyValue(appointmentObject, propertyName);
                    // Only the names listed below are saved here. Properties such as Place or the
                    // status save themselves in their own setters.
                    if (StringUtilities.StrEq(propertyName, "AllDayEvent"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "AllowChangeEnd"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "AllowChangeStart"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "AllowMove"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "DescriptionText"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "EndTime"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "HeaderText"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "Id"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "Locked"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "StartTime"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "Visible"))
                    {
                        this.SetInformationItemPropertyValue(propertyName, value);
                    }
                    else if (StringUtilities.StrEq(propertyName, "RecurrenceChanged"))
                    {
                        // The recurrence and the reminder are updated from this object, not from
                        // the master.
                        this.UpdateRecurrence();
                    }
                    else if (StringUtilities.StrEq(propertyName, "Reminder"))
                    {
                        CalReminder.UpdateReminderInformationItem(this.CalInformationItem, this.Reminder);
                    }
                }
            }
        }
        /// <summary>
        /// Build header using contacts appointment name.
        /// </summary>
        /// <returns>Appointment display name.</returns>
        private string BuildDisplayHeader()
        {
            // Falls back to HeaderText when there is no definition or the result is empty.
            // Example: the definition "%names% - %subject%" with names "A" and subject "Visit"
            // gives "A - Visit".
            string retVal = base.HeaderText;
            if (!string.IsNullOrEmpty(CalAppointmentBase.CalAppointmentHaederDefinition))
            {
                string calAppointmentHeader = CalAppointmentBase.CalAppointmentHaederDefinition;
                // Replacements run in this fixed order on the growing string. A value inserted
                // earlier that contains a later token is replaced as well. A null value removes
                // its placeholder, and unknown tokens stay as written.
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%patient%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%patient%", this.PatientContacts());
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%names%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%names%", this.PatientNames);
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%subject%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%subject%", base.HeaderText);
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%location%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%location%", this.Place);
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%staffmembers%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%staffmembers%", this.StaffMembers());
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%rooms%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%rooms%", this.Rooms());
                }
                if (CalAppointmentBase.CalAppointmentHaederDefinition.Contains("%cars%"))
                {
                    calAppointmentHeader = calAppointmentHeader.Replace("%cars%", this.Cars());
                }
                // The result is empty only when every placeholder expands to nothing, e.g.
                // "%names%" with no names.
                if (!string.IsNullOrEmpty(calAppointmentHeader))
                    retVal = calAppointmentHeader;
            }
            return retVal;
        }
        /// <summary>
        /// Disposal of object.
        /// </summary>
        /// <param name="disposing">Is disposing?</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A second Dispose call does nothing. The handler is removed only when Dispose is
                // called explicitly.
                if (!this.disposed)
                {
                    this.PropertyChanged -= AppointmentPropertyChangedEventHandler;
                }
                disposed = true;
            }
        }
        /// <summary>
        /// Update Contact properties with new Contact informations.
        /// </summary>
        /// <param name="calContact">Contact with updated informations.</param>
        private void UpdateContact(CalContact calContact)
        {
            if (calContact != null)
            {
                string propertyName = ContactPropertyName(calContact);
                this.SetItemValue(propertyName, calContact.InformationItem.Guid);
            }
        }
        #endregion
    }
}
