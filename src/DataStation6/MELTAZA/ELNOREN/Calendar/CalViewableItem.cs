/*
 * Wraps information items for the calendar's lists. CalViewableItem answers ViewableItem's members
 * from the wrapped item, reads and writes its named properties through Text and SetText, and
 * raises PropertyChanged for the marks and changed fields. Each subclass picks its own Header from
 * those fields and, on first use, builds a calendar object from the item (through CalMfData, or
 * directly for a staff member's resource). It caches that object and points it back at the
 * wrapper. Room and car names are also written into the cached object, so it follows a name set
 * here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// An information item the calendar lists (patient, staff member, room, car, location,
    /// company). ItemIsChecked marks it as taken for the appointment being edited.
    /// </summary>
    public class CalViewableItem : ViewableItem
    {
        private bool itemIsChecked;
        private bool itemSelected;

        public CalViewableItem(IInformationItem informationItem)
        {
            // InfoItem is set only here; every value the wrapper shows is read from it.
            this.InfoItem = informationItem;
        }

        public IInformationItem InfoItem { get; private set; }

        public CalSettings Settings { get; set; }

        public bool ItemIsChecked
        {
            get { return this.itemIsChecked; }
            set
            {
                // Raises the change only when the value really changes.
                if (this.itemIsChecked != value)
                {
                    this.itemIsChecked = value;
                    this.OnPropertyChanged("ItemIsChecked");
                }
            }
        }

        /// <summary>
        /// Unlike ItemIsChecked, this raises PropertyChanged on every assignment, even of the same
        /// value.
        /// </summary>
        public bool ItemSelected
        {
            get { return this.itemSelected; }
            set
            {
                this.itemSelected = value;
                this.OnPropertyChanged("ItemSelected");
            }
        }

        /// <summary>
        /// Same Guid as ItemGUID; both read the wrapped item each time.
        /// </summary>
        public Guid Guid
        {
            get { return this.InfoItem.Guid; }
        }

        public override IInformationItem InformationItem
        {
            get { return this.InfoItem; }
        }

        public override string Header
        {
            get { return this.InfoItem.ID; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string ItemID
        {
            get { return this.InfoItem.ID; }
        }

        public override Guid ItemGUID
        {
            get { return this.InfoItem.Guid; }
        }

        /// <summary>
        /// A new empty list on each read, so items added to it are not kept.
        /// </summary>
        public override IList<Image> Icons
        {
            get { return new List<Image>(); }
        }

        /// <summary>
        /// Follows the subclass's Header, so lists that show ToString show the same text as the
        /// header.
        /// </summary>
        public override string ToString()
        {
            return this.Header;
        }

        protected string Text(string propertyName)
        {
            return this.InfoItem.GetValueAsString(propertyName);
        }

        /// <summary>
        /// Writes the value into the information item and tells of the change.
        /// </summary>
        protected void SetText(string propertyName, string value)
        {
            this.InfoItem.SetValue(propertyName, value);
            this.OnPropertyChanged(propertyName);
            // Header is raised too because the subclasses build it from these fields, e.g. a
            // contact's header from FirstName and LastName.
            this.OnPropertyChanged("Header");
        }
    }

    /// <summary>
    /// A patient (or other contact person) with the calendar contact made from it.
    /// </summary>
    public class CalContactViewableItem : CalViewableItem
    {
        private CalContact mfContact;

        public CalContactViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public CalContact MfContact
        {
            get
            {
                // Built once from the item as it is at the first read; the cached contact is kept
                // afterwards.
                if (this.mfContact == null)
                {
                    this.mfContact = CalMfData.CreateContactFromInformationItem(this.InfoItem);
                    this.mfContact.Viewableitem = this;
                }
                return this.mfContact;
            }
        }

        public string FirstName
        {
            get { return this.Text("FirstName"); }
            set { this.SetText("FirstName", value); }
        }

        public string LastName
        {
            get { return this.Text("LastName"); }
            set { this.SetText("LastName", value); }
        }

        /// <summary>
        /// "First Last", or the last name alone.
        /// </summary>
        public string FullName
        {
            // First name F and last name L give "F L"; an empty first name gives just "L".
            get { return string.IsNullOrEmpty(this.FirstName) ? this.LastName : this.FirstName + " " + this.LastName; }
        }

        public override string Header
        {
            // The same fields, last name first: "L, F", or "L" alone.
            get { return string.IsNullOrEmpty(this.FirstName) ? this.LastName : this.LastName + ", " + this.FirstName; }
        }
    }

    /// <summary>
    /// A staff member: a contact of the appointment, and also a resource of it (MfContactResource).
    /// </summary>
    public class CalStaffMemberViewableItem : CalContactViewableItem
    {
        private CalStaffMember mfContactResource;
        private List<string> staffRoleNames = new List<string>();

        public CalStaffMemberViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public CalStaffMember MfContactResource
        {
            get
            {
                // Created here, not through CalMfData; its Name is the Header at the first read,
                // and this getter does not change it later.
                if (this.mfContactResource == null)
                {
                    this.mfContactResource = new CalStaffMember();
                    this.mfContactResource.InformationItem = this.InfoItem;
                    this.mfContactResource.Name = this.Header;
                    this.mfContactResource.Viewableitem = this;
                }
                return this.mfContactResource;
            }
        }

        /// <summary>
        /// The staff member's roles: one property a role, holding the role's Guid.
        /// </summary>
        public IPropertiesCollection StaffRoles
        {
            // Null when the item gives back nothing that is an IPropertiesCollection, as the as
            // cast shows.
            get { return this.InfoItem.GetItem("StaffRoles", "StaffRoles", false) as IPropertiesCollection; }
        }

        /// <summary>
        /// The getter hands out the live list, so changes made inside it raise nothing; only
        /// assigning a new list raises StaffRoleNames.
        /// </summary>
        public List<string> StaffRoleNames
        {
            get { return this.staffRoleNames; }
            set
            {
                this.staffRoleNames = value;
                this.OnPropertyChanged("StaffRoleNames");
            }
        }

        /// <summary>
        /// The user the staff member is mapped to, or Guid.Empty.
        /// </summary>
        public Guid MappedUser
        {
            get { return this.InfoItem.GetValueAsGuid("MappedUser", Guid.Empty); }
        }
    }

    /// <summary>
    /// A room, headed by its room name.
    /// </summary>
    public class CalRoomViewableItem : CalViewableItem
    {
        private CalRoom mfRoom;

        public CalRoomViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public CalRoom MfRoom
        {
            get
            {
                if (this.mfRoom == null)
                {
                    this.mfRoom = CalMfData.CreateRoomFromInformationItem(this.InfoItem);
                    this.mfRoom.Viewableitem = this;
                }
                return this.mfRoom;
            }
        }

        public string RoomName
        {
            get { return this.Text("RoomName"); }
            set
            {
                this.SetText("RoomName", value);
                // Reading MfRoom here creates the room on first use, so setting the name also
                // builds the cached room.
                this.MfRoom.RoomName = value;
            }
        }

        public string RoomNo
        {
            get { return this.Text("RoomNo"); }
            // The number goes into the item only; the cached room is not updated.
            set { this.SetText("RoomNo", value); }
        }

        public override string Header
        {
            get { return this.RoomName; }
        }
    }

    public class CalCarViewableItem : CalViewableItem
    {
        private CalCar mfCar;

        public CalCarViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public CalCar MfCar
        {
            get
            {
                if (this.mfCar == null)
                {
                    this.mfCar = CalMfData.CreateCarFromInformationItem(this.InfoItem);
                    this.mfCar.Viewableitem = this;
                }
                return this.mfCar;
            }
        }

        public string CarName
        {
            get { return this.Text("CarName"); }
            set
            {
                this.SetText("CarName", value);
                // As with rooms, the name goes to both the item and the cached car, while CarNo
                // and CarColour below go to the item only.
                this.MfCar.CarName = value;
            }
        }

        public string CarNo
        {
            get { return this.Text("CarNo"); }
            set { this.SetText("CarNo", value); }
        }

        public string CarColour
        {
            get { return this.Text("CarColour"); }
            set { this.SetText("CarColour", value); }
        }

        public override string Header
        {
            get { return this.CarName; }
        }
    }

    public class CalLocationViewableItem : CalViewableItem
    {
        private CalLocation mfLocation;

        public CalLocationViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public CalLocation MfLocation
        {
            get
            {
                if (this.mfLocation == null)
                {
                    this.mfLocation = CalMfData.CreateLocationFromInformationItem(this.InfoItem);
                    this.mfLocation.Viewableitem = this;
                }
                return this.mfLocation;
            }
        }

        public override string Header
        {
            // The header comes from the location object, so reading it creates and caches that
            // object.
            get { return this.MfLocation.Header; }
        }
    }

    public class CalCompanyViewableItem : CalViewableItem
    {
        public CalCompanyViewableItem(IInformationItem informationItem)
            : base(informationItem)
        {
        }

        public override string Header
        {
            get
            {
                string name = this.Text("CompanyName");
                // A company without a name is shown by its ID.
                return string.IsNullOrEmpty(name) ? this.InfoItem.ID : name;
            }
        }
    }
}
