/*
 * Base for calendar resources, such as rooms and cars, that are backed by an information item.
 * Assigning InformationItem copies the item's values into the resource. It also subscribes a
 * handler that copies them again whenever the item changes while dirty. ItemSelected and Image
 * raise PropertyChanged through the virtual OnPropertyChanged. Header, Viewableitem and
 * InformationItem are virtual, so derived resources can supply their own behaviour.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using MindFusion.Scheduling;
using System.Diagnostics.Contracts;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    // Base class for resource objects.
    public class CalResourceBase : Resource, INotifyPropertyChanged, ICalBase
    {
        #region Fields and events
        /// <summary>
        /// Backing field for Header, protected so derived resources can fill it directly; Header's
        /// setter raises no PropertyChanged.
        /// </summary>
        protected string HeaderTxt;
        /// <summary>
        /// Held as the concrete InformationItem type, so the setter casts whatever IInformationItem
        /// it is given.
        /// </summary>
        protected InformationItem informationItem = null;
        /// <summary>
        /// Kept in a field so the subscription delegate is built at most once for each resource.
        /// </summary>
        private PropertyChangedEventHandler informationItemPropertyChangedHandler;
        protected bool itemSelected;
        protected ImageSource MyImage;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Interface ICalBase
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
        /// Header for calendar.
        /// </summary>
        [CalSave(false)]
        public virtual string Header 
        {
            get
            {
                return this.HeaderTxt;
            }
            set
            {
                this.HeaderTxt = value;
            }
        }
        /// <summary>
        /// Viewable image in calendar.
        /// </summary>
        [CalSave(false)]
        public ImageSource Image
        {
            get
            {
                return this.MyImage;
            }
            set
            {
                this.MyImage = value;
                this.OnPropertyChanged("Image");
            }
        }
        /// <summary>
        /// Viewable informationItem (Row).
        /// </summary>
        [CalSave(false)]
        public virtual object Viewableitem { get; set; }

        [CalSave(false)]
        public virtual IInformationItem InformationItem
        {
            get
            {
                return this.informationItem;
            }
            set
            {
                if (value != null)
                {
                    // Only the first non-null item is taken; later assignments are ignored.
                    if (this.informationItem == null)
                    {
                        // The cast yields null for an IInformationItem that is not an
                        // InformationItem. The field then stays null, and the null check below
                        // skips the subscription.
                        this.informationItem = value as InformationItem;
                        CalTools.FillFromInformationItem(this, this.informationItem);
                        if(this.informationItemPropertyChangedHandler == null)
                        {
                            this.informationItemPropertyChangedHandler = new PropertyChangedEventHandler(this.informationItem_PropertyChanged);
                            if (informationItem != null)
                                informationItem.PropertyChanged += informationItemPropertyChangedHandler;
                        }
                    }
                }
            }
        }
        #endregion
        #region NotifyPropertyChanged
        /// <summary>
        /// Virtual, so derived resources can extend or replace how property changes are announced.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void informationItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Refills only when the item is dirty, so notifications from a clean item do not
            // overwrite the copied values.
            if (this.informationItem.IsDirty)
                CalTools.FillFromInformationItem(this, this.InformationItem);
        }
        #endregion
    }
}
