using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using MindFusion.Scheduling;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Class CalContact. Inherits contact, interface INotifyPropertyChanged. Used as attended contact
    /// in appointment.
    /// </summary>
    public class CalContact : Contact, INotifyPropertyChanged, ICalBase
    {
        #region Fields and events
        private string headerText;
        private bool itemSelected;
        private IInformationItemType itemType;
        private ImageSource myImage;
        private IInformationItem informationItem = null;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructor
        /// <summary>
        /// Creates new object, sets informationItem type and creates a new informationItem.
        /// </summary>
        /// <param name="contact">Contact to copy in information-item.</param>
        public CalContact(Contact contact)
            : this()
        {
            // The type must be set before the item is created, because the item is built with
            // itemType. The item is assigned to the field directly, so it is not subscribed for
            // changes. Any later InformationItem assignment is then ignored.
            this.DefaultInformationItemType();
            this.CreateNewInformationItem();
            this.ContactProperties(contact);
        }
        public CalContact() : base()
        {
            // ContactType stays null with this constructor. Building a store key in CalAppointment
            // needs it.
            this.itemSelected = false;
        }

        /// <summary>
        /// Only the type is set. No information item is created until InformationItem is assigned.
        /// </summary>
        public CalContact(IInformationItemType itemType)
            : this()
        {
            this.itemType = itemType;
        }
        #endregion
        #region ICalBase Members
        /// <summary>
        /// Is itme selected or not. Used to change background color to grey.
        /// </summary>
        [CalSave(false)]
        public bool ItemSelected
        {
            get
            {
                return this.itemSelected;
            }
            set
            {
                this.itemSelected = value;
                this.OnPropertyChanged("ItemSelected");
            }
        }
        [CalSave(false)]
        public IInformationItemType ContactType
        {
            get
            {
                return this.itemType;
            }
        }
        /// <summary>
        /// Viewable informationItem (Row). Not used.
        /// </summary>
        [CalSave(false)]
        public object Viewableitem { get; set; }
        /// <summary>
        /// Viewable image in calendar.
        /// </summary>
        [CalSave(false)]
        public ImageSource Image
        {
            get
            {
                return this.myImage;
            }
            set
            {
                this.myImage = value;
                this.OnPropertyChanged("Image");
            }
        }
        /// <summary>
        /// Header for calendar. HeaderText is set to [LastName, FirstName].
        /// </summary>
        [CalSave(false)]
        public string Header
        {
            get
            {
                // Built on first read from LastName and FirstName, e.g. "Last, First", or just
                // "Last" without a first name. It is cached afterwards, so later name changes show
                // only after Header is set to empty.
                if (string.IsNullOrEmpty(this.headerText))
                {
                    this.headerText = this.LastName;
                    if (!string.IsNullOrEmpty(this.FirstName))
                        this.headerText += ", " + this.FirstName;
                }
                return this.headerText;
            }
            set
            {
                // Notifies only when StrEq treats the new text as different.
                if (!StringUtilities.StrEq(this.headerText, value))
                {
                    this.headerText = value;
                    this.OnPropertyChanged("Header");
                }
            }
        }
        /// <summary>
        /// Selected informationItem.
        /// </summary>
        [CalSave(false)]
        public IInformationItem InformationItem
        {
            get
            {
                return this.informationItem;
            }
            set
            {
                // Binds only once: null and any later assignment are ignored.
                if (value != null)
                {
                    if (this.informationItem == null)
                    {
                        this.informationItem = value;
                        CalTools.FillFromInformationItem(this, this.informationItem);
                        this.informationItem.PropertyChanged += new PropertyChangedEventHandler(informationItem_PropertyChanged);
                    }
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Copies contact properties to internal informationItem.
        /// </summary>
        /// <param name="contact">Contact to copy from.</param>
        private void ContactProperties(Contact contact)
        {
            // The values are set on this object's own contact fields.
            this.Address = contact.Address;
            this.Email = contact.Email;
            this.FirstName = contact.FirstName;
            this.LastName = contact.LastName;
            this.MiddleName = contact.MiddleName;
            this.Phone = contact.Phone;
        }
        /// <summary>
        /// Creates a new informationItem.
        /// </summary>
        private void CreateNewInformationItem()
        {
            Guid newGuid = Guid.NewGuid();
            string id = newGuid.ToString("N");
            this.informationItem = new InformationItem(newGuid, id, this.itemType);
        }
        /// <summary>
        /// Set default informationItem type to "Patient". But can also used for
        /// all other stuff like doctors or analyzers or ...
        /// </summary>
        private void DefaultInformationItemType()
        {
            InformationManager infoManager = InformationManager.GetInstance();
            this.itemType = infoManager.InformationTypeProvider.GetInformationItemType("Patient");
        }
        /// <summary>
        /// Polymorph-Eventhandler firing when a property has changed.
        /// </summary>
        /// <param name="sender">Object that fires event.</param>
        /// <param name="e">Event property.</param>
        private void informationItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The item's values are copied back only while it is dirty.
            if (this.InformationItem.IsDirty)
                CalTools.FillFromInformationItem(this, this.InformationItem);
        }
        private void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
