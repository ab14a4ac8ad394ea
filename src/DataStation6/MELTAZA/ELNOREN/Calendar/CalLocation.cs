/*
 * Adapts a scheduling Location to the calendar's information-item model. Once an information item
 * is assigned, its values are copied into the location's properties. They are copied again
 * whenever the item raises a change while it is dirty. Header, ItemSelected and LocationType
 * expose this state for display, and the setters of Header and ItemSelected raise PropertyChanged
 * so bound views update.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Data;
using MindFusion.Scheduling;

namespace MELTAZA.ELNOREN.Calendar
{
    public class CalLocation : Location, INotifyPropertyChanged, ICalBase
    {
        #region Fields
        private IInformationItem informationItem = null;
        private bool itemSelected;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Interface ICalBase
        /// <summary>
        /// Viewable informationItem (Row).
        /// </summary>
        [CalSave(false)]
        public object Viewableitem { get; set; }
        /// <summary>
        /// Header for calendar. Alias for Name.
        /// </summary>
        [CalSave(false)]
        public string Header
        {
            get
            {
                return base.Name;
            }
            set
            {
                // Header reads straight through to Name, so both names are raised and a view bound
                // to either one sees the new value.
                base.Name = value;
                this.OnPropertyChanged("Header");
                this.OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Viewable image in calendar.
        /// </summary>
        [CalSave(false)]
        public ImageSource Image { get; set; }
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
                // Only the first non-null item is accepted. A null value, or any item after the
                // first, is ignored, so the location stays bound to one item and its change
                // handler is attached only once.
                if (value != null)
                {
                    if (this.informationItem == null)
                    {
                        this.informationItem = value;
                        CalTools.FillFromInformationItem(this, this.InformationItem);
                        this.informationItem.PropertyChanged += new PropertyChangedEventHandler(informationItem_PropertyChanged);
                    }
                }
            }
        }
        #endregion
        #region Properties
        [CalSave(false)]
        public IInformationItemType LocationType
        {
            get
            {
                // Returns null when no item has been assigned yet or when the item carries no
                // type.
                if (this.informationItem != null && this.informationItem.ItemType != null)
                    return this.informationItem.ItemType;
                return null;
            }
        }
        #endregion
        #region NotifyPropertyChanged
        private void OnPropertyChanged(String propertyName)
        {
            // Raising is skipped when nobody has subscribed, so setters can run before any view
            // binds.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private void informationItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Refills only while the item reports IsDirty; a change on a clean item leaves the
            // copied values as they are.
            if (this.InformationItem.IsDirty)
                CalTools.FillFromInformationItem(this, this.InformationItem);
        }
        #endregion
    }
}
