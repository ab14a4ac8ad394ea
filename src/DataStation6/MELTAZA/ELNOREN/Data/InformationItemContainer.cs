using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Container of information items keyed by Guid; it is itself a properties collection, and its
    /// dirty state and last access time also take its sub items into account.
    /// </summary>
    public class InformationItemContainer : PropertiesCollection, IInformationItemContainer
    {
        /// <summary>
        /// This event gets raised when a new InformationItem gets added as a subItem of this container
        /// </summary>
        public event EventHandler<InformationItemAddedEventArgs> InformationItemAdded;

        /// <summary>
        /// This event gets raised when an InformationItem gets deleted as a subItem of this container
        /// </summary>
        public event EventHandler<InformationItemDeletedEventArgs> InformationItemDeleted;

        /// <summary>
        /// Gets all sub items in this container and also all sub items of the items contained in this container
        /// </summary>
        /// <returns></returns>
        public IList<IInformationItem> GetAllSubItems()
        {
            // Depth-first pre-order: each item comes right before its own descendants. Deleted
            // items are included, because IsDeleted is not checked here.
            List<IInformationItem> allItems = new List<IInformationItem>();

            foreach (var item in this.SubItems.Values)
            {
                allItems.Add(item);
                allItems.AddRange(item.GetAllSubItems());
            }

            return allItems;
        }

        Dictionary<Guid, IInformationItem> subItems = new Dictionary<Guid, IInformationItem>();
        public Dictionary<Guid, IInformationItem> SubItems
        {
            get { return subItems; }
            // Replacing the dictionary does not attach item_PropertyChanged to the new items.
            // Their dirty and delete changes reach this container only if they were added through
            // AddItem.
            protected set { subItems = value; }
        }

        /// <summary>
        /// This method makes all properties in this container, and all contained information items, readonly
        /// </summary>
        public override void MakeAllPropertiesReadOnly()
        {
            base.MakeAllPropertiesReadOnly();

            foreach (var item in this)
            {
                (item as IPropertiesCollection).MakeAllPropertiesReadOnly();
            }
        }

        protected virtual void OnInformationItemAdded(InformationItemAddedEventArgs eventArgs)
        {
            // While events are suppressed, neither the handlers nor the LastAccess update run. The
            // add or delete itself still takes place.
            if (!InformationManager.SuppressItemChangedEvents)
            {
                // Setting LastAccess here only raises this container's own tick. The getter also
                // reports the newest tick found among the sub items.
                this.LastAccess = Environment.TickCount;

                // The delegate is copied to a local first, so a handler unsubscribing between the
                // null check and the call cannot cause a null invocation.
                EventHandler<InformationItemAddedEventArgs> handler = InformationItemAdded;

                if (handler != null)
                {
                    handler(this, eventArgs);
                }
            }
        }

        protected virtual void OnInformationItemDeleted(InformationItemDeletedEventArgs eventArgs)
        {
            if (!InformationManager.SuppressItemChangedEvents)
            {
                this.LastAccess = Environment.TickCount;

                EventHandler<InformationItemDeletedEventArgs> handler = InformationItemDeleted;

                if (handler != null)
                {
                    handler(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Gets an information item based on the guid. Searches recursivelly through child information item containers.
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <returns></returns>
        public virtual IInformationItem GetItem(Guid itemGuid, bool recursive)
        {
            return GetItem(itemGuid, recursive, false);
        }

        /// <summary>
        /// Gets an information item based on the guid. Searches recursivelly through child information item containers.
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <returns></returns>
        public virtual IInformationItem GetItem(Guid itemGuid, bool recursive, bool includeDeleted)
        {
            // A deleted top-level hit is cleared to null rather than returned, so the recursive
            // search below still runs and may find a non-deleted item with the same Guid deeper
            // down.
            IInformationItem item = null;

            // check top level
            if (this.SubItems.TryGetValue(itemGuid, out item))
                if (item.IsDeleted && !includeDeleted)
                    item = null;

            // check child containers, only if the item hasn't been found
            if (item == null && recursive == true)
            {
                // Deleted child containers are not searched unless includeDeleted is set, so items
                // under a deleted parent stay hidden even when they are not deleted themselves.
                foreach (var i in this)
                {
                    if (!i.IsDeleted || includeDeleted)
                    {
                        item = i.GetItem(itemGuid, recursive, includeDeleted);

                        // if we found the item exit the loop
                        if (item != null)
                            break;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Gets the first item matching the provided id and type. Searches recursivelly through child 
        /// information item containers.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IInformationItem GetItem(string id, string type)
        {
            return GetItem(id, type, false);
        }

        public virtual IInformationItem GetItem(string id, string type, bool recursive)
        {
            return GetItem(id, type, recursive, false);
        }

        /// <summary>
        /// Gets the first item matching the provided id and type. Searches recursively through child 
        /// information item containers.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual IInformationItem GetItem(string id, string type, bool recursive, bool includeDeletedItems)
        {
            IInformationItem item = null;

            // check top level
            var subItemsAsArray = this.ToArray();
            // Unlike FindMatchingItems, a null type or id matches nothing here. Matching is
            // case-insensitive, for example "Order" matches "ORDER".
            if (subItemsAsArray != null && subItemsAsArray.Length > 0)
            {
                Int32 size = subItemsAsArray.Length;
                for (int index = 0; index < size; index++)
                {
                    var currentItem = subItemsAsArray[index];

                    if ((!currentItem.IsDeleted || includeDeletedItems) &&
                        StringComparer.InvariantCultureIgnoreCase.Compare(currentItem.ItemType.Name, type) == 0 &&
                        StringComparer.InvariantCultureIgnoreCase.Compare(currentItem.ID, id) == 0)
                    {
                        item = currentItem;
                        break;
                    }
                }
            }

            // check child containers, only if the item hasn't been found
            if (item == null && recursive == true)
            {
                foreach (var i in this)
                {
                    if (!i.IsDeleted || includeDeletedItems)
                    {
                        item = i.GetItem(id, type, recursive, includeDeletedItems);

                        // if we found the item exit the loop
                        if (item != null)
                            break;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Gets a list of all items matching the id and the type (a null id or type matches any)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindMatchingItems(string id, string type)
        {
            return FindMatchingItems(id, type, false);
        }

        /// <summary>
        /// Gets a list of all items matching the id and the type (a null id or type matches any)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindMatchingItems(string id, string type, bool recursive)
        {
            return FindMatchingItems(id, type, recursive, false);
        }

        /// <summary>
        /// Gets a list of all items matching the id and the type (a null id or type matches any)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindMatchingItems(string id, string type, bool recursive, bool includeDeletedItems)
        {
            // Direct matches come first, then each child's matches in child order. With recursive
            // set to false, only the direct sub items are examined.
            List<IInformationItem> matchingItems = new List<IInformationItem>();

            // search for matching items
            foreach (var currentItem in this)
            {
                if (!currentItem.IsDeleted || includeDeletedItems)
                {
                    if (type == null || StringComparer.InvariantCultureIgnoreCase.Compare(currentItem.ItemType.Name, type) == 0)
                    {
                        if (id == null || StringComparer.InvariantCultureIgnoreCase.Compare(currentItem.ID, id) == 0)
                        {
                            // found a match
                            matchingItems.Add(currentItem);
                        }
                    }
                }
            }

            // recursive search child containers
            if (recursive == true)
            {
                foreach (var currentItem in this)
                {
                    // only show non-deleted items, unless we were specifically asked to include deleted items
                    if (!currentItem.IsDeleted || includeDeletedItems)
                    {
                        // make sure all properties are populated so the Matches method works properly (in case this container is a DataRepositoryCachingPolicy.None object)
                        currentItem.EnsurePropertiesArePopulated(false, false);

                        IList<IInformationItem> childContainerMatches = currentItem.FindMatchingItems(id, type, recursive, includeDeletedItems);

                        // include all matching items
                        if (childContainerMatches.Count > 0)
                        {
                            matchingItems.AddRange(childContainerMatches);
                        }
                    }
                }
            }

            return matchingItems;
        }

        /// <summary>
        /// Gets a list of all items matching any of the ids and the type
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindMatchingItemsMultipleIDs(string[] ids, string type, bool recursive, bool includeDeletedItems)
        {
            IList<IInformationItem> matchingItems = null;
            // A null ids array returns null, not an empty list. Null entries inside the array are
            // skipped instead of being treated as "match any".
            if (ids != null)
            {
                // The HashSet keeps each item only once when it matches more than one id. For
                // example, ids {"a","A"} with case-insensitive matching give one result, not two.
                // The result order is not guaranteed.
                var itemsFound = new HashSet<IInformationItem>();

                foreach (var id in ids)
                {
                    if (id != null)
                    {
                        foreach (var item in FindMatchingItems(id, type, recursive, includeDeletedItems))
                        {
                            itemsFound.Add(item);
                        }
                    }
                }
                matchingItems = new List<IInformationItem>(itemsFound);
            }
            return matchingItems;
        }

        public virtual void AddItem(IInformationItem item)
        {
            // The indexer overwrites an existing entry with the same Guid. The earlier item still
            // keeps its PropertyChanged subscription, and adding the same item twice subscribes
            // the handler twice.
            this.SubItems[item.Guid] = item;

            item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

            OnPropertyChanged("SubItems");

            OnInformationItemAdded(new InformationItemAddedEventArgs(item));
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsDirty")
            {
                OnPropertyChanged("IsDirty");
            }
            else if(e.PropertyName == "IsDeleted")
            {
                IInformationItem item = sender as IInformationItem;

                if (item != null)
                {
                    // The deleted event fires only when an item changes to deleted. Undeleting an
                    // item raises nothing.
                    if (item.IsDeleted == true)
                        OnInformationItemDeleted(new InformationItemDeletedEventArgs(item));
                }
            }
        }

        public virtual void RemoveItem(IInformationItem item)
        {
            bool removed = this.SubItems.Remove(item.Guid);
            // The handler is unsubscribed even if the item was not in the dictionary. Delegate
            // equality on the same target and method means this removes the subscription that
            // AddItem attached.
            item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);

            // NOTE: We mark this container as dirty if the item is successfully removed. We need
            // to do this because the information item itself does not get marked as dirty, unless
            // the Delete method is called on the information item.The IsDirty property of this container however
            // returns true if at least one sub item is marked dirty, so we need to trigger the SubItems
            // container itself as being dirty here.
            if (removed)
            {
                // Setting IsChanged makes base.IsDirty true, so this container is saved after the
                // removal even though no remaining sub item is dirty.
                this.IsChanged = true;
            }

            OnPropertyChanged("SubItems");
        }

        #region IEnumerable<IInformationItem> Members

        public IEnumerator<IInformationItem> GetEnumerator()
        {
            return this.SubItems.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;

                // check if any sub items have been changed. For example, when a new item gets added to
                // this container it gets marked dirty. We need to save the change to the DB so that more
                // items can be added later.
                if (dirty == false)
                {
                    // Items with Persist set to false never make the container dirty, however many
                    // changes they have.
                    if (this.SubItems.Values.FirstOrDefault(x => x.Persist == true && x.IsDirty == true) != null)
                        dirty = true;
                }

                return dirty;
            }
        }

        /// <summary>
        /// This mirrors the IsDirty property and adds in the logic that only marks an IsAdded
        /// collection (IInformationItem, IInformationItemContainer, etc) as dirty if it has sub items
        /// that has changed. If the IsAdded collection is empty, it doesn't get stored to disk.
        /// </summary>
        public override bool IsLocallyDirty
        {
            get
            {
                bool dirty = base.IsLocallyDirty;

                // check if any sub items have been changed. For example, when a new item gets added to
                // this container it gets marked dirty. We need to save the change to the DB so that more
                // items can be added later.
                if (dirty == false)
                {
                    if (this.IsAdded == true && this.SubItems.Values.FirstOrDefault(x => x.Persist == true && x.IsDirty == true) != null)
                        dirty = true;
                }

                return dirty;
            }
        }

        /// <summary>
        /// Local changes are accepted before deleted children are removed. Removing a child sets
        /// IsChanged again, so the container may still report itself as dirty afterwards, depending
        /// on the base implementation.
        /// </summary>
        public override void AcceptChanges()
        {
            AcceptLocalChanges();

            // make a temp copy of the dictionary to prevent this error:
            // "Collection was modified; enumeration operation may not execute"
            // happening from the removes be executed below :-)
            var deletedItems = this.SubItems.Where(x => x.Value.IsDeleted == true).ToList();

            foreach (var item in deletedItems)
            {
                RemoveItem(item.Value);
            }

            foreach (var item in this.SubItems.Values)
            {

                item.AcceptChanges();
            }
        }

        public override void RejectChanges()
        {
            base.RejectChanges();

            // Added items are removed directly from the dictionary, not through RemoveItem. Their
            // handler stays attached and IsChanged is not set, so discarding additions does not
            // make the container dirty.
            var addedItems = this.SubItems.Where(x => x.Value.IsAdded == true).ToList();
            foreach (var item in addedItems)
            {
                this.SubItems.Remove(item.Key);
            }

            foreach (var item in this.SubItems.Values)
            {
                item.RejectChanges();
            }
        }

        public override int LastAccess
        {
            get
            {
                int tick = base.LastAccess;
                foreach (var item in this.SubItems.Values)
                {
                    // The tick difference is compared instead of the raw values so that
                    // Environment.TickCount wraparound is handled. For example, with tick =
                    // int.MaxValue - 5 and an item at int.MinValue + 4, the difference overflows
                    // to 10, which is greater than 0, so the wrapped item value is taken as the
                    // newer one.
                    tick = ((item.LastAccess - tick) > 0 ? item.LastAccess : tick);
                }
                return tick;
            }
            set
            {
                base.LastAccess = value;
            }
        }
    }
}
