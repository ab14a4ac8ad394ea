using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Base class for classes wrapping IInformationItems to which their properties can be bound.
    /// 
    /// Provides a PropertyChanged event, which is raised whenever any properties in the IInformationItem we are wrapping
    /// changes.
    /// </summary>
    public abstract class InformationItemFillable : IInformationItemFillable, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Dictionary of additional data items from our information item which we are interested in,
        /// indexed by their Guid.
        /// </summary>
        IDictionary<Guid, IInformationItemFillable> subItems = new Dictionary<Guid, IInformationItemFillable>();

        /// <summary>
        /// The information item we are wrapping.
        /// </summary>
        private IInformationItem informationItem;

        /// <summary>
        /// The metadata information item of the part we are wrapping.
        /// </summary>
        private IInformationItem metaDataInformationItem;

        /// <summary>
        /// True if disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The type name used when creating the information item.
        /// </summary>
        protected abstract string InformationItemTypeName { get; }

        #region PropertyChanged

        /// <summary>
        /// Event raised when any properties change.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        protected IInformationItemBindableWrapper BindableWrapperForItem { get; set; }

        #region Passing through of events from the IInformationItem


        /// <summary>
        /// Populate this object from the given information item
        /// - passing on the PropertyChanged events from the information item
        /// </summary>
        /// <param name="sourceInformationItem">the information item neet to configure to wrap</param>
        public virtual void FromInformationItem(IInformationItem sourceInformationItem, bool populateSubItems)
        {
            if (populateSubItems)
            {
                // True becomes a depth of 10 levels. False uses the default depth of 0.
                FromInformationItem(sourceInformationItem, 10);
            }
            else
            {
                FromInformationItem(sourceInformationItem);
            }
        }

        /// <summary>
        /// Populate this object from the given information item: UpdatingMode.All also populates
        /// the sub-items (as populateSubItems true).
        /// </summary>
        public virtual void FromInformationItem(IInformationItem sourceInformationItem, UpdatingMode updatingMode)
        {
            FromInformationItem(sourceInformationItem, updatingMode == UpdatingMode.All);
        }

        /// <summary>
        /// Populate this object from the given information item
        /// - passing on the PropertyChanged events from the information item
        /// </summary>
        /// <param name="sourceInformationItem">the information item neet to configure to wrap</param>
        public virtual void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0)
        {
            // A null item is reported as ArgumentException, not ArgumentNullException.
            if (sourceInformationItem == null)
            {
                throw new ArgumentException("SourceInformationItem not provided -- null reference", "sourceInformationItem");
            }

            if (sourceInformationItem.Guid == new Guid("2dd19ff4-7e2b-4535-a3e0-a7d08d1b7fee"))
            {
                System.Console.Write("a");
            }

            // detach from any item we were previously wrapping
            if (InformationItem != null)
            {
                InformationItem.InformationItemAdded -= new EventHandler<InformationItemAddedEventArgs>(InformationItem_InformationItemAdded);
                InformationItem.InformationItemDeleted -= new EventHandler<InformationItemDeletedEventArgs>(InformationItem_InformationItemDeleted);
                InformationItem.PropertyChanged -= new PropertyChangedEventHandler(InformationItem_PropertyChanged);
                ClearBoundProperties(GetBindableWrapperForItem());
            }

            // set the information item
            InformationItem = sourceInformationItem;

            // see if we manage add/remove
            sourceInformationItem.InformationItemAdded += new EventHandler<InformationItemAddedEventArgs>(InformationItem_InformationItemAdded);
            sourceInformationItem.InformationItemDeleted += new EventHandler<InformationItemDeletedEventArgs>(InformationItem_InformationItemDeleted);

            // wire up the property changed event
            sourceInformationItem.PropertyChanged += new PropertyChangedEventHandler(InformationItem_PropertyChanged);

            // look for metadata item
            MetaDataInformationItem = sourceInformationItem.GetItem("Metadata", "Metadata", false);
            // An existing "Metadata" child is wrapped whatever IncludeMetaData returns; that flag
            // only decides whether a missing one is created. So wrapping an item that has no
            // metadata adds a new child record to the source item itself.
            if (MetaDataInformationItem == null)
            {
                //create meta data as it's not there
                CreateMetaDataItem();
            }

            // bind to bindable wrapper
            SetBoundProperties(GetBindableWrapperForItem());
        }

        public virtual IInformationItem CreateInformationItem(Guid guid, string id)
        {
            // create the information item
            var im = InformationManager.GetInstance();

            // An empty type name is rejected before the manager is asked, so no record is created.
            if (String.IsNullOrEmpty(InformationItemTypeName))
                throw new InvalidOperationException("InformationTypeName must not be null or empty when creating information item.");

            IInformationItem fde;
            try
            {
                fde = im.CreateNewItem(guid, id, InformationItemTypeName);
            }
            catch (ArgumentException e)
            {
                // The manager's ArgumentException is wrapped so callers see a configuration error
                // naming the type, with the original kept as the inner exception.
                throw new InformationManagerNotConfiguredException("InformationManager not configured correctly for creating information items of type '" + InformationItemTypeName + "'", e);
            }
            InformationItem = fde;

            if(InformationItem != null)
            {
                // create metadata
                CreateMetaDataItem();

                // pupulateMetaData
                if (MetaDataInformationItem != null)
                {
                    // insert datestamps
                    var time = DateTime.Now;
                    // Both stamps share one local time, so a new item starts with DateCreated
                    // equal to DateModified.
                    DateCreated = time;
                    DateModified = time;
                }

                // handle item add/remove
                InformationItem.InformationItemAdded += new EventHandler<InformationItemAddedEventArgs>(InformationItem_InformationItemAdded);
                InformationItem.InformationItemDeleted += new EventHandler<InformationItemDeletedEventArgs>(InformationItem_InformationItemDeleted);

                // wire up the property changed event
                InformationItem.PropertyChanged += new PropertyChangedEventHandler(InformationItem_PropertyChanged);
            }
            // bind to bindable wrapper
            SetBoundProperties(GetBindableWrapperForItem());

            return fde;
        }

        protected virtual void CreateMetaDataItem()
        {
            // create metadata item
            if (InformationItem != null && IncludeMetaData)
            {
                var im = InformationManager.GetInstance();
                // The name and type "Metadata" must match the GetItem lookup in
                // FromInformationItem, or each later wrap will add another metadata child instead
                // of finding this one.
                MetaDataInformationItem = im.AddItem(InformationItem, "Metadata", "Metadata");
            }
        }

        /// <summary>
        /// Indicates whether a metadata information item submitted when calling FromInformationItem should be wrapped (if present),
        /// and whether a metadata information item should be automatically created if CreateInformationItem is called.  This must
        /// be overridden to return false for derived classes which should not have metadata.
        /// </summary>
        protected virtual bool IncludeMetaData
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Get the bindable wrapper for our item
        /// </summary>
        /// <returns></returns>
        private IPropertiesCollectionBindableWrapper GetBindableWrapperForItem()
        {

            // check if we haven't had the property set or the item has changed
            if (BindableWrapperForItem == null || BindableWrapperForItem.InformationItem != InformationItem)
            {
                // get a bindable wrapper for the item
                BindableWrapperForItem = InformationItem.GetBindableInformationItemWrapper();
            }

            return BindableWrapperForItem;

        }

        /// <summary>
        /// Stored as the "IsDummyItem" value of the wrapped item. Without an item it reads false
        /// and writes are ignored.
        /// </summary>
        public bool IsDummyItem
        {
            get
            {
                return InformationItem != null && InformationItem.GetValueAsBool("IsDummyItem", false);
            }
            set
            {
                if (InformationItem != null)
                {
                    InformationItem.SetValue("IsDummyItem", value);
                }
            }
        }

        /// <summary>
        /// Handles our item raising the HandlePropertyChanged
        /// event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InformationItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HandlePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Handles the information item raising the PropertyChanged event
        /// Allows sub-classes to handle property changes performing any synchronization required
        /// between properties, before raising the our PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void HandlePropertyChanged(string propertyName)
        {
            // pass property changes on to our own handler for this
            if (propertyName == "ID")
            {
                // By default only ID and the two dirty flags are passed on. Both IsDirty and
                // IsLocallyDirty raise "IsDirty", because IsDirty is the only dirty property
                // exposed for binding.
                OnPropertyChanged("ID");
            }

            // pass IsDirty change on
            if (propertyName == "IsDirty" || propertyName == "IsLocallyDirty")
            {
                OnPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Handles the InformationItemAdded event of the informationItem object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="OBAuth.Data.InformationItemAddedEventArgs"/> instance containing the event data.</param>
        private void InformationItem_InformationItemAdded(object sender, InformationItemAddedEventArgs e)
        {
            HandleInformationItemAdded(e.AddedItem);
        }

        /// <summary>
        /// Handles the InformationItemDeleted event of the informationItem object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="OBAuth.Data.InformationItemDeletedEventArgs"/> instance containing the event data.</param>
        private void InformationItem_InformationItemDeleted(object sender, InformationItemDeletedEventArgs e)
        {
            HandleInformationItemDeleted(e.DeletedItem);
        }

        /// <summary>
        /// Handles an InformationItemDeleted event from our information item.
        /// </summary>
        /// <param name="deletedItem">The deleted item.</param>
        protected virtual void HandleInformationItemDeleted(IInformationItem deletedItem)
        {
            // do nothing by default
        }

        /// <summary>
        /// Handles an InformationItemAdded event from our information item.
        /// </summary>
        /// <param name="addedItem">The added item.</param>
        protected virtual void HandleInformationItemAdded(IInformationItem addedItem)
        {

            // do nothing by default

        }

        /// <summary>
        /// Sets up to respond to PropertyChanged events from properties we are interested in.
        /// Response is via the InformationItemFillable_PropertyChanged handler which handles events from all properties and 
        /// passes each one back on to this class's PropertyChanged event.
        /// 
        /// This method should be overridden by derived classes if additional events from bound properties of a particular type
        /// are required.
        /// </summary>
        /// <param name="bindableWrapper">The bindable properties collection.</param>
        protected virtual void SetBoundProperties(IPropertiesCollectionBindableWrapper bindableWrapper)
        {
            // GetBoundPropertyNames must return the same names here and in ClearBoundProperties.
            // Removal only detaches names that are still listed, so a list that changes leaves
            // handlers attached. The default list is empty, so nothing is hooked unless a derived
            // class overrides it.
            foreach (string boundPropertyName in GetBoundPropertyNames())
            {
                // hookup event handler to bound property
                bindableWrapper[boundPropertyName].PropertyChanged += new PropertyChangedEventHandler(InformationItemFillable_PropertyChanged);
            }
        }

        /// <summary>
        /// Disconnects this class's event handler from the PropertyChanged events
        /// we subscribe to. This method will be called when detatching this class from 
        /// our child information item.
        /// </summary>
        /// <param name="bindableWrapper">The bindable properties collection.</param>
        protected virtual void ClearBoundProperties(IPropertiesCollectionBindableWrapper bindableWrapper)
        {
            foreach (string boundPropertyName in GetBoundPropertyNames())
            {
                // A new delegate removes the earlier handler because delegate equality compares
                // the target and method, not the instance.
                bindableWrapper[boundPropertyName].PropertyChanged -= new PropertyChangedEventHandler(this.InformationItemFillable_PropertyChanged);
            }
        }

        protected virtual IList<string> GetBoundPropertyNames()
        {
            // override to return a list of bound property names which we will pass property changed on for
            return new List<string>();
        }

        /// <summary>
        /// Handles the PropertyChanged event of any of the properties which we 
        /// subscribe to handle.
        /// 
        /// All such events will come through this method, which will then pass on the notification
        /// by raising our own PropertyChanged event, passing all events from the child properties on 
        /// to our client.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void InformationItemFillable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var p = sender as IItemProperty;
            // The name passed on is the property's own Name, not e.PropertyName. Senders that are
            // not IItemProperty are dropped silently.
            if (p != null)
                PassOnPropertyChangedEvent(p.Name);
        }

        protected virtual void PassOnPropertyChangedEvent(String propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// With no wrapped item the write is ignored and nothing is raised.
        /// </summary>
        protected void SetInformationItemValue(string propertyName, object value)
        {
            if (InformationItem != null)
                InformationItem.SetValue(propertyName, value);
        }

        /// <summary>
        /// With no wrapped item the caller's default comes back unchanged.
        /// </summary>
        protected object GetInformationItemValue(string propertyName, object defaultValue)
        {
            if (InformationItem != null)
                return InformationItem.GetValue(propertyName, defaultValue);
            else
                return defaultValue;
        }

        #endregion //Passing through results of events from the IInformationItem

        #region Properties

        public string ID
        {
            // With no wrapped item ID reads as an empty string and writes are ignored.
            get { return InformationItem != null ? InformationItem.ID : ""; }
            set { if (InformationItem != null) InformationItem.ID = value; }
        }

        public bool IsDirty
        {
            get
            {
                return InformationItem != null ? InformationItem.IsDirty : false;
            }
        }

        public Guid Guid
        {
            get
            {
                // Guid.Empty when nothing is wrapped.
                return InformationItem != null ? InformationItem.Guid : Guid.Empty;
            }
        }

        /// <summary>
        /// This is the live dictionary, not a copy, so callers' changes act on this object's sub
        /// items.
        /// </summary>
        public IDictionary<Guid, IInformationItemFillable> SubItems
        {
            get
            {
                return subItems;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                var dateCreated = DateTime.MinValue;

                // DateTime.MinValue stands for "not set". If metadata has no DateCreated, the main
                // item's "InitialCreationDate" is tried next, and MinValue is returned if neither
                // exists.
                if (MetaDataInformationItem != null)
                    dateCreated =
                        MetaDataInformationItem.GetValueAsDateTime("DateCreated", DateTime.MinValue);

                // if not read from metadata -- try read from standard plan properties
                if (dateCreated == DateTime.MinValue && informationItem != null)
                    dateCreated = informationItem.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue);

                return dateCreated;
            }
            set
            {
                // Without a metadata item the value is discarded, including when IncludeMetaData
                // is false.
                if (MetaDataInformationItem != null)
                    MetaDataInformationItem.SetValue("DateCreated", value);
            }
        }

        public void SetModificationDate()
        {
            // Local time, not UTC, the same as the stamps written on creation.
            DateModified = DateTime.Now;
        }

        public DateTime DateModified
        {
            get
            {
                var dateModified = DateTime.MinValue;

                if (MetaDataInformationItem != null)
                    dateModified =
                        MetaDataInformationItem.GetValueAsDateTime("DateModified", DateTime.MinValue);

                // Unlike DateCreated there is no fallback, so an item without metadata always
                // reports MinValue.
                return dateModified;
            }
            set
            {
                if (MetaDataInformationItem != null)
                    MetaDataInformationItem.SetValue("DateModified", value);
            }
        }

        public IInformationItemFillable Parent { get; set; }

        #endregion

        #region Support for Sub Items


        /// <summary>
        /// This property should be overridden by derived classes to control the
        /// type name of sub items which are automatically added
        /// when calling UpdateSubItemsFromInformationItem
        /// </summary>
        /// <value>The name of the information item type for sub items.</value>
        protected virtual string InformationItemTypeNameForMainSubItems
        {
            get
            {
                return null;
            }
        }

        #endregion Support for Sub Items

        #region Properties

        public IInformationItem InformationItem
        {
            get { return informationItem; }

            // Setting this alone does not move event subscriptions. The bound wrapper is rebuilt
            // on the next GetBindableWrapperForItem call.
            protected set { informationItem = value; }
        }

        public virtual IInformationItem MetaDataInformationItem
        {
            get { return metaDataInformationItem; }
            protected set { metaDataInformationItem = value; }
        }



        #endregion

        /// <summary>
        /// Adds the sub item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddSubItem(IInformationItemFillable item)
        {
            if (item != null)
            {
                // add to our sub items in memory
                SubItems.Add(item.Guid, item);

                // if the item has an IIInformationItem in it - also add it to our information item
                if (item.InformationItem != null)
                {
                    InformationItem.AddItem(item.InformationItem);
                }
            }
        }

        /// <summary>
        /// Removes the sub item and its associated IInformationItem as required
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveSubItem(IInformationItemFillable item)
        {
            if (item != null)
            {
                // remove form our sub items in memory
                SubItems.Remove(item.Guid);

                // if the item has an IIInformationItem in it - also remove it from our information item
                if (item.InformationItem != null)
                {
                    InformationItem.RemoveItem(item.InformationItem);
                }
            }
        }

        #region Icons for binding

        /// <summary>
        /// Gets the type icon.
        /// </summary>
        /// <value>The type icon.</value>
        public ImageSource TypeIcon
        {
            get
            {
                // Null when there is no item, no item type, or the type's "Icon" value is not an
                // ImageSource.
                if (InformationItem != null && InformationItem.ItemType != null)
                    return InformationItem.ItemType.GetValue("Icon", null) as ImageSource;
                else
                    return null;
            }
        }

        #endregion

        protected void UpdateSubItemsFromInformationItem(IInformationItem sourceInformationItem,
            string subInformationItemTypeName, Type subItemObjectType, int populateSubItemsDepth)
        {
            // go through any new sub items in the sourceInformationItem and add them to our list
            foreach (IInformationItem ii in sourceInformationItem.FindMatchingItems(null,
                subInformationItemTypeName))
            {
                // Properties are loaded before CheckSubItemAcceptable and FromInformationItem read
                // the sub item.
                ii.EnsurePropertiesArePopulated(true, true);
                
                // see if we already have it in our collection
                IInformationItemFillable item = null;
                SubItems.TryGetValue(ii.Guid, out item);

                // Only records returned by FindMatchingItems are visited. A wrapper whose record
                // no longer matches stays in SubItems. A rejected record loses its wrapper here,
                // but the stored record is left alone.
                if (CheckSubItemAcceptable(ii))
                {
                    // A deleted record that is accepted is skipped. Any wrapper already held for
                    // it stays in SubItems.
                    if (!ii.IsDeleted)
                    {
                        // if the item is new - create it and add it to our collection
                        if (item == null)
                        {

                            // The type is checked only when a new wrapper is needed.
                            // Activator.CreateInstance also needs a public parameterless
                            // constructor, or it throws.
                            if (!typeof(IInformationItemFillable).IsAssignableFrom(subItemObjectType))
                                throw new ArgumentException("SubItemObjectType '" + subItemObjectType.Name +
                                    "' does not implement IInformationItemFillable interface", "subItemObjectType");

                            item = (IInformationItemFillable)Activator.CreateInstance(subItemObjectType);
                            // Parent is set before FromInformationItem runs, so the child can
                            // reach its parent while populating.
                            item.Parent = this;

                            SubItems.Add(ii.Guid, item);
                        }
                        // update it from the information item
                        item.FromInformationItem(ii, populateSubItemsDepth - 1);
                    }
                }
                else
                {
                    // if item already has an entry in the sub-items list -- remove it
                    if (item != null)
                        SubItems.Remove(ii.Guid);
                }
            }
        }

        /// <summary>
        /// Returning false removes any existing wrapper for that record during
        /// UpdateSubItemsFromInformationItem, but does not dispose it.
        /// </summary>
        protected virtual bool CheckSubItemAcceptable(IInformationItem informationSubItem)
        {
            return true;
        }

        #region Utils



        /// <summary>
        /// Called whenever a property changes, raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared here, and this call keeps the standard pattern for derived
            // classes that add one.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing. The disposing false path only sets the flag,
            // because other managed objects must not be touched from a finalizer.
            if (!disposed)
            {
                if (disposing)
                {
                    if (InformationItem != null)
                    {
                        // detatch from the events at the information item level
                        InformationItem.InformationItemAdded -= new EventHandler<InformationItemAddedEventArgs>(InformationItem_InformationItemAdded);
                        InformationItem.InformationItemDeleted -= new EventHandler<InformationItemDeletedEventArgs>(InformationItem_InformationItemDeleted);
                        InformationItem.PropertyChanged -= new PropertyChangedEventHandler(InformationItem_PropertyChanged);

                        // The cached wrapper is used, so handlers are cleared from the same
                        // property objects they were attached to, provided InformationItem has not
                        // been replaced.
                        ClearBoundProperties(GetBindableWrapperForItem());
                    }
                }
                disposed = true;
            }
        }

        #endregion

    }
}
