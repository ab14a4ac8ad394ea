/*
 * An appointment base class that copies its scheduling state into a backing information item kept
 * by the InformationManager, and reads that state back. CalInformationItem resolves the item
 * lazily. An occurrence of a series shares its master's item, a NotOccurrence appointment gets a
 * new item keyed by its Id, and any other state leaves it null. Writes go through SetItemValue.
 * Reads go through GetSimpleProperties, GetRecurrrenceProperties and GetReminderProperties, which
 * copy stored values back onto the appointment. Pending edits are committed with AcceptChanges or
 * reverted with DiscardChanges, and helper methods build "; "-separated display lists of cars,
 * rooms, staff and patient contacts.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MindFusion.Scheduling;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Each instance caches two items: the backing item in InfoItem and the appointments root in
    /// AppointmentRootItem. Both are filled on first use and are not refreshed afterwards, unless
    /// CalInformationItem is assigned directly.
    /// </summary>
    public class CalAppointmentBase : Appointment
    {
        #region Properties and Fields

        /// <summary>
        /// This is the key under which the serialized recurrence settings live on the backing item.
        /// GetRecurrrenceProperties reads it and UpdateRecurrence writes it.
        /// </summary>
        protected const string RECURRENCE_ITEM_NAME = "RecurrenceItem";
        protected const string PREFIX_CAR = "Car_";
        protected const string PREFIX_CONTACT = "CNT_";
        protected const string PREFIX_LOCATION = "LOC_";
        protected const string PREFIX_ROOM = "ROOM_";
        protected const string PREFIX_STAFF = "StaffMember_";

        #region CalAppointmentHaederDefinition
        /// <summary>
        /// The value is static, so it is shared by all instances. An empty result counts as not yet
        /// loaded, so the settings lookup is repeated on every access until a non-empty header
        /// value is stored.
        /// </summary>
        private static string calAppointmentHaederDefinition;
        protected static string CalAppointmentHaederDefinition
        {
            get
            {
                if (string.IsNullOrEmpty(calAppointmentHaederDefinition))
                {
                    // The lookup walks from the site root to the site localisation settings and
                    // then to the general preferences panel. If the setting is absent it yields an
                    // empty string. A null result from either item lookup would surface as a
                    // NullReferenceException on the next line.
                    IInformationItem itm = InformationManager.GetInstance().SiteRootItem;
                    IInformationItem itmSettings = itm.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                    IPropertiesCollection pnls = (IPropertiesCollection)itmSettings.GetItemByPath("SiteLocalisationSettings:Preferences\\SiteLocalisationSettings:General", false);
                    calAppointmentHaederDefinition = pnls.GetValueAsString("CalendarAppointmentHeader", string.Empty);
                }
                return calAppointmentHaederDefinition;
            }
        }
        #endregion

        #region BaseProperties
        private static List<string> baseProperties;
        /// <summary>
        /// This list is built once and shared. Each name must match both a stored property name and
        /// a settable property of the appointment, because GetSimpleProperties copies the values
        /// back by that name.
        /// </summary>
        private static List<string> SimpleProperties()
        {
            if (baseProperties == null)
            {
                baseProperties = new List<string>();
                baseProperties.Add("AllDayEvent");
                baseProperties.Add("AllowChangeEnd");
                baseProperties.Add("AllowChangeStart");
                baseProperties.Add("AllowMove");
                baseProperties.Add("DescriptionText");
                baseProperties.Add("Details");
                baseProperties.Add("EndTime");
                baseProperties.Add("HeaderText");
                baseProperties.Add("Id");
                baseProperties.Add("Locked");
                baseProperties.Add("StartTime");
                baseProperties.Add("Subject");
                baseProperties.Add("Visible");
            }
            return baseProperties;
        }
        #endregion

        /// <summary>
        /// This is filled by the first call to GetAppointmentRootItem. Later calls return it
        /// regardless of which site item they pass.
        /// </summary>
        protected IInformationItem AppointmentRootItem = null;
        protected IInformationItem InfoItem;
        public virtual IInformationItem CalInformationItem
        {
            // If GetInformationItem returns null, nothing is cached. The resolution is then
            // retried on every later access, and callers must expect null.
            get
            {
                if (InfoItem == null)
                {
                    InfoItem = GetInformationItem();
                }
                return InfoItem;
            }
            set
            {
                InfoItem = value;
            }
        }

        protected bool Init = false;
        protected bool RecurrenceHasChanged = false;
        /// <summary>
        /// Change notification is raised only when the flag is set to true. Clearing it to false is
        /// silent.
        /// </summary>
        [CalSave(false)]
        public bool RecurrenceChanged
        {
            get
            {
                return RecurrenceHasChanged;
            }
            set
            {
                RecurrenceHasChanged = value;
                if (RecurrenceHasChanged == true)
                {
                    NotifyPropertyChanged("RecurrenceChanged");
                }
            }
        }

        #endregion

        #region Methods


        /// <summary>
        /// The values are written by name through SetInformationItemPropertyValue. Null values,
        /// such as a null DescriptionText, are skipped, so the stored value is kept rather than
        /// cleared. If the backing item can't be resolved, nothing is written.
        /// </summary>
        public virtual void UpdateInformationItem()
        {
            SetInformationItemPropertyValue("AllDayEvent", this.AllDayEvent);
            SetInformationItemPropertyValue("AllowChangeEnd", this.AllowChangeEnd);
            SetInformationItemPropertyValue("AllowChangeStart", this.AllowChangeStart);
            SetInformationItemPropertyValue("AllowMove", this.AllowMove);
            SetInformationItemPropertyValue("DescriptionText", this.DescriptionText);
            SetInformationItemPropertyValue("EndTime", this.EndTime);
            SetInformationItemPropertyValue("HeaderText", this.HeaderText);
            SetInformationItemPropertyValue("Id", this.Id);
            SetInformationItemPropertyValue("Locked", this.Locked);
            SetInformationItemPropertyValue("StartTime", this.StartTime);
            SetInformationItemPropertyValue("Visible", this.Visible);
        }

        /// <summary>
        /// These two methods act on whatever CalInformationItem resolves to. For an occurrence that
        /// is the master's shared item, so the whole series' pending edits are committed or
        /// rejected. If no item resolves, the call throws.
        /// </summary>
        public void AcceptChanges()
        {
            this.CalInformationItem.AcceptLocalChanges();
        }

        public void DiscardChanges()
        {
            this.CalInformationItem.RejectLocalChanges();
        }

        public IInformationItem GetAppointmentRootItem(IInformationItem currentSiteItem)
        {
            // The appointments root is looked up under the site by path. If it is missing, it is
            // created with a fresh Guid and registered under the site item, so later lookups find
            // it.
            if (AppointmentRootItem == null)
            {
                AppointmentRootItem = currentSiteItem.GetItemByPath("AppRootItemType:AppointmentRootItem", false);
                if (AppointmentRootItem == null)
                {
                    Guid itemId = Guid.NewGuid();
                    AppointmentRootItem = new InformationItem(itemId, "AppointmentRootItem", CalTypes.AppRootItemType);
                    InformationManager.GetInstance().AddItem(currentSiteItem, AppointmentRootItem);
                }
            }
            return AppointmentRootItem;
        }

        #region Protected methods

        /// <summary>
        /// The names are joined with "; " only when both parts are non-empty. For example, ("Room
        /// A", "Smith") gives "Room A; Smith", ("", "Smith") gives "Smith", and ("Room A", null)
        /// gives "Room A". txt must be non-null whenever patientNames is non-null, because its
        /// Length is read.
        /// </summary>
        protected static string AppendPatientNames( string txt, string patientNames )
        {
            if ( patientNames != null )
            {
                if ( txt.Length > 0 )
                {
                    if ( patientNames.Length > 0 )
                    {
                        txt += "; " + patientNames;
                    }
                }
                else if ( patientNames.Length > 0 )
                {
                    txt = patientNames;
                }
            }
            return txt;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens or braces. SetItemValue uses it to
        /// store Guid values.
        /// </summary>
        protected static string GuidToString( Guid guid )
        {
            return guid.ToString( "N" );
        }

        /// <summary>
        /// Any format that Guid.TryParse accepts is read, including the "N" form written above.
        /// Null or unparseable input yields Guid.Empty.
        /// </summary>
        protected static Guid StringToGuid( string guidString )
        {
            Guid resultingGuid = Guid.Empty;
            Guid _testGuid;

            if ( Guid.TryParse( guidString, out _testGuid ) )
            {
                resultingGuid = _testGuid;
            }
            return resultingGuid;
        }

        /// <summary>
        /// This collects the last names of CalContact entries whose contact type name matches. The
        /// counter i only records whether a first name has been written, so separators fall between
        /// names. For example, matches Meyer and Kahn give "Meyer; Kahn". A null or empty
        /// collection gives an empty string.
        /// </summary>
        protected static string TextWithContacts( ResourceCollection<Contact> contacts, string contactType )
        {
            string names = string.Empty;

            if ( contacts != null )
            {
                if ( contacts.Count > 0 )
                {
                    int i = 0;
                    for ( int c = 0; c < contacts.Count; c++ )
                    {
                        CalContact cont = contacts[ c ] as CalContact;
                        if ( cont != null )
                        {
                            if ( StringUtilities.StrEq( cont.ContactType.Name, contactType ) )
                            {
                                if ( i == 0 )
                                {
                                    names += contacts[ c ].LastName;
                                    i++;
                                }
                                else
                                {
                                    names += "; " + contacts[ c ].LastName;
                                }
                            }
                        }
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// The item is added under the site's appointments root, and the same reference is
        /// returned. A null item is returned without touching the manager. If no root is obtained,
        /// the item is returned but not added.
        /// </summary>
        protected IInformationItem AddNewItemToInformationManager( IInformationItem item, IInformationItem currentSiteItem )
        {
            if ( item != null )
            {
                InformationManager infoMan = InformationManager.GetInstance();
                IInformationItem apptItem = GetAppointmentRootItem( currentSiteItem );
                if ( apptItem != null )
                {
                    infoMan.AddItem( apptItem, item );
                }
            }
            return item;
        }

        /// <summary>
        /// The result is the Header of each CalCar resource, in Resources order, joined with "; ".
        /// With no cars it is an empty string.
        /// </summary>
        protected string Cars()
        {
            StringBuilder sb = new StringBuilder();
            foreach ( Resource res in Resources )
            {
                if ( res is CalCar )
                {
                    if ( sb.Length > 0 )
                    {
                        sb.Append( "; " + ( ( CalCar ) res ).Header );
                    }
                    else
                    {
                        sb.Append( ( ( CalCar ) res ).Header );
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Resources and contacts are added to the clone's collections by reference, and they are
        /// appended to anything the clone already holds. Id, Subject, Details and the Allow flags
        /// are not copied here.
        /// </summary>
        protected void Copy( CalAppointmentBase clone )
        {
            clone.AllDayEvent = this.AllDayEvent;
            clone.DescriptionText = this.DescriptionText;
            clone.EndTime = this.EndTime;
            clone.HeaderText = this.HeaderText;
            clone.Location = this.Location;
            clone.Locked = this.Locked;
            clone.Priority = Priority;
            clone.Reminder = this.Reminder;
            clone.StartTime = this.StartTime;
            clone.Tag = this.Tag;
            clone.Task = this.Task;
            clone.Visible = this.Visible;
            foreach ( Resource resource in Resources )
            {
                clone.Resources.Add( resource );
            }
            foreach ( Contact contact in Contacts )
            {
                clone.Contacts.Add( contact );
            }
        }

        /// <summary>
        /// The new item takes this appointment's Id and the appointment type. Accepting local
        /// changes right away makes its initial state the baseline, so only later edits count as
        /// pending.
        /// </summary>
        protected IInformationItem CreateInformationItem()
        {
            IInformationItem informationItem = new InformationItem(Id, CalTypes.AppointmentType);
            informationItem.AcceptLocalChanges();
            return informationItem;
        }

        protected IInformationItem GetInformationItem()
        {
            IInformationItem informationItemResult = null;
            // An occurrence has no item of its own. It reuses the master's item, resolving it
            // through the master's own lazy getter, so writes from an occurrence land on the
            // series.
            if ( this.RecurrenceState == RecurrenceState.Occurrence )
            {
                if ( this.Recurrence != null )
                {
                    CalAppointmentBase _master = this.Recurrence.Master as CalAppointmentBase;
                    if ( _master != null )
                    {
                        if ( _master.CalInformationItem != null )
                        {
                            informationItemResult = _master.CalInformationItem;
                        }
                    }
                }
            }
            else if ( this.RecurrenceState == RecurrenceState.NotOccurrence )
            {
                informationItemResult = CreateInformationItem();
            }
            return informationItemResult;
        }

        /// <summary>
        /// The result is default(T) when the item can't be resolved, the property is missing, or
        /// the stored object is of another type. For example, a Guid written through SetItemValue
        /// is stored as a string, so reading it with T = Guid yields Guid.Empty.
        /// </summary>
        protected T GetInformationItemPropertyValue<T>( string propertyName )
        {
            T result = default( T );
            if ( CalInformationItem != null )
            {
                object value = CalInformationItem.GetValue( propertyName );
                if ( value is T )
                {
                    result = ( T ) value;
                }
            }
            return result;
        }

        protected void GetRecurrrenceProperties( IInformationItem informationItem )
        {
            if ( informationItem != null )
            {
                // Only non-empty stored settings are passed on.
                // CalRecurrence.AppointmentRecurrence then applies them to this appointment.
                string recurrenceSettings = informationItem.GetValueAsString( RECURRENCE_ITEM_NAME );
                if( !string.IsNullOrEmpty( recurrenceSettings ) )
                {
                    CalRecurrence.AppointmentRecurrence( this, recurrenceSettings );
                }
            }
        }

        protected void GetReminderProperties(IInformationItem informationItem)
        {
            if (informationItem != null)
            {
                // The existing reminder object is reused if there is one. The loader fills that
                // object in place, so it is updated even when the message stays empty. A new
                // reminder is attached only when it ends up with a message.
                MindFusion.Scheduling.Reminder reminder = this.Reminder;
                if (reminder == null)
                {
                    reminder = new MindFusion.Scheduling.Reminder();
                }
                CalReminder.LoadReminderInformation(informationItem, reminder);
                if (!string.IsNullOrEmpty(reminder.Message))
                {
                    this.Reminder = reminder;
                }
            }
        }

        /// <summary>
        /// Each listed name is copied from the item onto this appointment. Names whose stored value
        /// is null are skipped, leaving the current property value unchanged.
        /// </summary>
        protected void GetSimpleProperties(IInformationItem informationItem)
        {
            if (informationItem != null)
            {
                List<string> _simpleValues = SimpleProperties();
                foreach (string simplePropertyName in _simpleValues)
                {
                    SetProperty(this, informationItem, simplePropertyName);
                }
            }
        }

        private static void SetProperty(object target, IInformationItem item, string propertyName)
        {
            object obj = item.GetValue(propertyName);
            if (obj != null)
            {
                CalTools.SetPropertyValue(target, propertyName, obj);
            }
        }

        /// <summary>
        /// The result is the Header of each contact whose backing item type is named "Patient",
        /// joined with "; ", for use with AppendPatientNames.
        /// </summary>
        protected string PatientContacts()
        {
            StringBuilder sb = new StringBuilder();
            // Only entries that are CalContact are listed; other contacts are skipped.
            foreach (CalContact cont in Contacts.OfType<CalContact>())
            {
                if (StringUtilities.StrEq(cont.InformationItem.ItemType.Name, "Patient"))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("; " + cont.Header);
                    }
                    else
                    {
                        sb.Append(cont.Header);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The named property is removed from the resolved backing item. If none resolves, the call
        /// does nothing.
        /// </summary>
        protected void RemoveItemValue(CalAppointment app, string propertyName)
        {
            if (CalInformationItem != null)
            {
                CalInformationItem.DeleteProperty(propertyName);
            }
        }

        /// <summary>
        /// This is built the same way as Cars, but from CalRoom resources.
        /// </summary>
        protected string Rooms()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Resource res in Resources)
            {
                if (res is CalRoom)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("; " + ((CalRoom)res).Header);
                    }
                    else
                    {
                        sb.Append(((CalRoom)res).Header);
                    }
                }
            }
            return sb.ToString();
        }

        protected void SetInformationItemPropertyValue( string propertyName, object value )
        {
            SetItemValue( propertyName, value );
        }

        /// <summary>
        /// Null values are dropped first, so a property can't be cleared here. Guid values are
        /// stored as their 32-digit "N" string, and all other values are stored as given. If no
        /// backing item resolves, nothing is stored.
        /// </summary>
        protected void SetItemValue( string propertyName, object o )
        {
            if ( o != null )
            {
                if ( CalInformationItem != null )
                {
                    if ( o is Guid )
                    {
                        string sb = GuidToString( ( Guid ) o );
                        CalInformationItem.SetValue( propertyName, sb );
                        return;
                    }
                    CalInformationItem.SetValue( propertyName, o );
                    return;
                }
                System.Console.WriteLine("test");
            }
        }

        /// <summary>
        /// This includes contacts whose backing item type is named CpoType, TechnicianType or
        /// StaffMember, joined with "; " in Contacts order.
        /// </summary>
        protected string StaffMembers()
        {
            StringBuilder sb = new StringBuilder();
            foreach (CalContact cont in Contacts.OfType<CalContact>())
            {
                if (StringUtilities.StrEq(cont.InformationItem.ItemType.Name, "CpoType")
                    || StringUtilities.StrEq(cont.InformationItem.ItemType.Name, "TechnicianType")
                    || StringUtilities.StrEq(cont.InformationItem.ItemType.Name, "StaffMember"))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("; " + cont.Header);
                    }
                    else
                    {
                        sb.Append(cont.Header);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The current recurrence pattern is serialized into the master's backing item under
        /// RECURRENCE_ITEM_NAME. Nothing happens when there is no recurrence or when the master is
        /// not a CalAppointment.
        /// </summary>
        protected void UpdateRecurrence()
        {
            if (Recurrence != null)
            {
                CalAppointment _app = Recurrence.Master as CalAppointment;
                if (_app != null)
                {
                    CalRecurrence.UpdateRecurrenceInformationItem(_app.CalInformationItem, Recurrence, RECURRENCE_ITEM_NAME);
                }
            }
        }

        #endregion
        #endregion
    }
}
