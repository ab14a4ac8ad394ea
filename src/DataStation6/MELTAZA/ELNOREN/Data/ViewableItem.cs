/*
 * Provides the shared behaviour of items shown in a tree. This covers a sub-item list that keeps a
 * Guid index and parent links in step, and filtering by simple text, by a list of name/value
 * filters or by creation date. It also covers selection and expansion flags, tasks, and an
 * authoriser looked up through the parents. The filtered lists are computed on every read, so any
 * change that affects them raises their names through RefreshFilterNow. Sub-item changes can be
 * held back with SuppressCollectionChangedEvents and then announced once, as a reset, by
 * ProcessPendingCollectionChangedEvents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Base of the records shown in the home screen tree and lists: keeps the sub-items (also by
    /// Guid), the simple filter, the tasks and the selection state. Subclasses say what they
    /// wrap and how their sub-items are filled.
    /// </summary>
    public abstract class ViewableItem : IViewableItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor because it needs this instance as its owner.
        /// </summary>
        private readonly ViewableItemCollection subItems;
        private readonly ViewableItemTaskCollection tasks = new ViewableItemTaskCollection();
        /// <summary>
        /// Never null: the setter replaces null with an empty string, which matches every item.
        /// </summary>
        private string simpleFilter = "";
        private bool isExpanded;
        private bool isSelected;
        private bool useAdvancedFilter;
        /// <summary>
        /// When null, the authoriser is taken from ParentItem.
        /// </summary>
        private IOBAuth authoriser;

        protected ViewableItem()
        {
            subItems = new ViewableItemCollection(this);
            // Must exist before any sub-item is added, because the collection writes to it on
            // every insert.
            SubItemsKeyed = new Dictionary<Guid, IViewableItem>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region What the item shows

        public abstract string Header { get; }
        public abstract string Description { get; }
        public abstract string ItemID { get; }
        public abstract Guid ItemGUID { get; }
        public abstract IInformationItem InformationItem { get; }
        public abstract IList<Image> Icons { get; }

        public virtual bool HasMultipleDocuments
        {
            get { return false; }
        }

        /// <summary>
        /// Items of a lower grouping sort first; within a grouping they sort by SortString.
        /// </summary>
        public virtual int Grouping
        {
            get { return 0; }
        }

        public virtual string SortString
        {
            get { return Header; }
        }

        /// <summary>
        /// A numeric sort key for items that sort by time rather than by text.
        /// </summary>
        public virtual long SortLong
        {
            get { return 0; }
        }

        public virtual ImageSource TypeIcon
        {
            get { return null; }
        }

        public ImageSource CustomIcon { get; set; }

        public bool HasCustomIcon
        {
            get { return CustomIcon != null; }
        }

        public virtual bool IsClosed
        {
            get { return false; }
        }

        public System.Windows.Controls.ContextMenu ContextMenu { get; set; }

        #endregion

        #region Sub-items

        public IList<IViewableItem> SubItems
        {
            get { return subItems; }
        }

        /// <summary>
        /// The sub-items by their ItemGUID, kept in step with SubItems.
        /// </summary>
        protected Dictionary<Guid, IViewableItem> SubItemsKeyed { get; private set; }

        public IViewableItem ParentItem { get; set; }

        public bool HasSubItemsOrTasks
        {
            get { return SubItems.Count > 0 || Tasks.Count > 0; }
        }

        public virtual void PopulateSubItemsFromSource()
        {
        }

        public virtual void EnsureSubItemsPopulated()
        {
        }

        protected void AddSubItem(IViewableItem subItem)
        {
            // Adding through SubItems sets ParentItem and indexes the item by Guid. Unless notices
            // are suppressed, it also refreshes the filtered lists.
            SubItems.Add(subItem);
        }

        /// <summary>
        /// Drops the sub-items whose information item has been deleted or taken out of the tree.
        /// </summary>
        protected void RemoveDeletedViewableSubItems()
        {
            // Iterates over a copy because items are removed along the way.
            foreach (var subItem in SubItems.ToList())
            {
                var item = subItem.InformationItem;
                // A sub-item whose information item has no parent is dropped only when this item
                // has an information item of its own.
                if (item != null && (item.IsDeleted || (InformationItem != null && item.Parent == null)))
                {
                    SubItems.Remove(subItem);
                }
            }
        }

        /// <summary>
        /// While set, changes to SubItems are collected and announced once by
        /// ProcessPendingCollectionChangedEvents.
        /// </summary>
        public bool SuppressCollectionChangedEvents
        {
            get { return subItems.Suppress; }
            set { subItems.Suppress = value; }
        }

        protected void ProcessPendingCollectionChangedEvents()
        {
            // Refreshes the filtered lists only if a change was held back; the reset notice tells
            // listeners to read the whole list again.
            if (subItems.ProcessPending())
            {
                RefreshFilterNow();
            }
        }

        /// <summary>
        /// Depth-first search starting at this item; returns the first match, or null.
        /// </summary>
        public IViewableItem FindItem(Guid itemGuid)
        {
            if (ItemGUID == itemGuid)
                return this;
            foreach (var subItem in SubItems)
            {
                var found = subItem.FindItem(itemGuid);
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion

        #region Filtering

        public string SimpleFilter
        {
            get { return simpleFilter; }
            set
            {
                // Each sub-item receives the same filter, so a whole subtree filters alike when
                // its items use this setter.
                simpleFilter = value ?? "";
                foreach (var subItem in SubItems)
                {
                    subItem.SimpleFilter = simpleFilter;
                }
                RefreshFilterNow();
            }
        }

        /// <summary>
        /// DateTime.MinValue, the default, turns the date filter off. Setting it raises no notice,
        /// so RefreshFilterNow has to be called before the change shows.
        /// </summary>
        public DateTime DateFilter { get; set; }

        /// <summary>
        /// Switching between the simple and the advanced filter filters the sub-items again.
        /// </summary>
        public bool UseAdvancedFilter
        {
            get { return useAdvancedFilter; }
            set
            {
                if (useAdvancedFilter != value)
                {
                    useAdvancedFilter = value;
                    RefreshFilterNow();
                }
            }
        }

        /// <summary>
        /// Null disables it, since IncludeInAdvancedFilter then includes every item.
        /// </summary>
        public IList<IFlexibleFilterItem> AdvancedFilter { get; set; }

        public virtual bool AlwaysIncludeInFilter
        {
            get { return false; }
        }

        /// <summary>
        /// An empty filter matches everything; otherwise the header, description or ID must hold
        /// it (case-insensitive), or, when asked, one of the sub-items must match.
        /// </summary>
        public virtual bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
        {
            if (string.IsNullOrEmpty(simpleFilterString) || AlwaysIncludeInFilter)
                return true;
            // A deleted item is hidden whenever a filter is set, even if one of its sub-items
            // would match.
            if (InformationItem != null && InformationItem.IsDeleted)
                return false;
            // Example: the filter "lab" matches the header "Lab results", because case is ignored.
            if (StringUtilities.Contains(Header, simpleFilterString, StringComparison.InvariantCultureIgnoreCase)
                || StringUtilities.Contains(Description, simpleFilterString, StringComparison.InvariantCultureIgnoreCase)
                || StringUtilities.Contains(ItemID, simpleFilterString, StringComparison.InvariantCultureIgnoreCase))
                return true;
            // Sub-items are checked recursively with the flag kept, so an item stays visible when
            // any descendant matches.
            return includeIfSubItemsMatchFilter && SubItems.Any(x => x.IncludeInSimpleFilter(simpleFilterString, true));
        }

        /// <summary>
        /// Every filter that has a value must find it in one of the item's properties or in the
        /// header; when asked, a matching sub-item is enough.
        /// </summary>
        public virtual bool IncludeInAdvancedFilter(IList<IFlexibleFilterItem> advancedFilters, bool includeIfSubItemsMatchFilter)
        {
            if (advancedFilters == null || AlwaysIncludeInFilter)
                return true;
            bool matches = true;
            // Filters without a value are skipped, so a list holding only empty filters matches
            // everything.
            foreach (var filter in advancedFilters.Where(x => x.HasValue))
            {
                string wanted = Convert.ToString(filter.FilterValue);
                // When the item lacks the named property, or has no information item, the header
                // is searched instead. Example: a filter value "42" matches the property text
                // "A420" but not "41".
                string value = InformationItem != null ? InformationItem.GetValueAsString(filter.FilterName, null) : null;
                if (!StringUtilities.Contains(value ?? Header, wanted, StringComparison.InvariantCultureIgnoreCase))
                {
                    matches = false;
                    break;
                }
            }
            // A sub-item match counts only when the item itself fails. Sub-items are asked with
            // the flag kept, so any descendant can make the item visible.
            return matches || (includeIfSubItemsMatchFilter && SubItems.Any(x => x.IncludeInAdvancedFilter(advancedFilters, true)));
        }

        public virtual bool ItemCreatedAfterDate(DateTime date)
        {
            // An item without sub-items passes the date check here; otherwise it passes if any
            // sub-item was created after the date.
            return SubItems.Count == 0 || SubItems.Any(x => x.ItemCreatedAfterDate(date));
        }

        private bool PassesFilter(IViewableItem item)
        {
            // AlwaysIncludeInFilter bypasses both the text checks and the date check.
            if (item.AlwaysIncludeInFilter)
                return true;
            // Both filter kinds also accept sub-item matches, so a parent stays visible while any
            // of its descendants matches.
            bool passes = UseAdvancedFilter ? item.IncludeInAdvancedFilter(AdvancedFilter, true) : item.IncludeInSimpleFilter(SimpleFilter, true);
            return passes && (DateFilter == DateTime.MinValue || item.ItemCreatedAfterDate(DateFilter));
        }

        /// <summary>
        /// Items such as addresses that are shown above the sub-items.
        /// </summary>
        protected virtual List<IViewableItem> GetFlatViewableElementsToShowBeforeSubItems()
        {
            return new List<IViewableItem>();
        }

        public IEnumerable<IViewableItem> ViewableAnnotations
        {
            get { return GetFlatViewableElementsToShowBeforeSubItems(); }
        }

        public IEnumerable<IViewableItem> FilteredViewableElementsExcludingAnnotations
        {
            // Ordering uses Grouping only, and non-ViewableItem entries count as grouping 0.
            // LINQ's OrderBy is stable, so items in the same grouping keep their SubItems order.
            get { return SubItems.Where(PassesFilter).OrderBy(x => x is ViewableItem ? ((ViewableItem)x).Grouping : 0).ToList(); }
        }

        public IEnumerable<IViewableItem> FilteredViewableElementsIncludingAnnotations
        {
            // Annotations always come first and are not filtered.
            get { return ViewableAnnotations.Concat(FilteredViewableElementsExcludingAnnotations).ToList(); }
        }

        public IEnumerable<IViewableItem> DeepFilteredViewableElementsExcludingAnnotations
        {
            get
            {
                // Flattens the visible tree depth-first, so each visible item is followed directly
                // by its own visible descendants. The descendants of a hidden item are left out
                // with it.
                var result = new List<IViewableItem>();
                foreach (var item in FilteredViewableElementsExcludingAnnotations)
                {
                    result.Add(item);
                    result.AddRange(item.DeepFilteredViewableElementsExcludingAnnotations);
                }
                return result;
            }
        }

        public IEnumerable<IViewableItem> DeepFilteredViewableElementsIncludingAnnotations
        {
            get
            {
                // Same walk, except that every level puts its annotations before its filtered
                // sub-items.
                var result = new List<IViewableItem>(ViewableAnnotations);
                foreach (var item in FilteredViewableElementsExcludingAnnotations)
                {
                    result.Add(item);
                    result.AddRange(item.DeepFilteredViewableElementsIncludingAnnotations);
                }
                return result;
            }
        }

        /// <summary>
        /// Stores nothing; it only tells bindings to read the computed lists and HasSubItemsOrTasks
        /// again.
        /// </summary>
        public void RefreshFilterNow()
        {
            OnPropertyChanged("FilteredViewableElementsExcludingAnnotations");
            OnPropertyChanged("FilteredViewableElementsIncludingAnnotations");
            OnPropertyChanged("DeepFilteredViewableElementsIncludingAnnotations");
            OnPropertyChanged("DeepFilteredViewableElementsExcludingAnnotations");
            OnPropertyChanged("HasSubItemsOrTasks");
        }

        #endregion

        #region Selection, tasks and authorisation

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // The notice is raised only when the value actually changes.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public void ClearAllSelections()
        {
            // Clears the selection of this item and its whole subtree.
            IsSelected = false;
            foreach (var subItem in SubItems)
            {
                subItem.ClearAllSelections();
            }
        }

        public ViewableItemTaskCollection Tasks
        {
            get { return tasks; }
        }

        public IViewableItemTask AddTask(string key, string displayText)
        {
            var task = new ViewableItemTask { Key = key, DisplayText = displayText };
            tasks.Add(task);
            // Tasks count toward HasSubItemsOrTasks, so adding one announces that property.
            OnPropertyChanged("HasSubItemsOrTasks");
            return task;
        }

        public IViewableItemTask GetTask(string key)
        {
            // Returns the first task with the key, or null; keys are not checked for uniqueness
            // when tasks are added.
            return tasks.FirstOrDefault(x => x.Key == key);
        }

        /// <summary>
        /// The authoriser of this item, or else of its parent.
        /// </summary>
        public IOBAuth Authoriser
        {
            // Walks up through the parents until one has its own authoriser; reaching the root
            // without one yields null.
            get { return authoriser ?? (ParentItem != null ? ParentItem.Authoriser : null); }
            set { authoriser = value; }
        }

        public bool UserIsAuthorisedTo(string permission)
        {
            var auth = Authoriser;
            // If no authoriser is found in the chain, every permission is refused.
            return auth != null && auth.IsAuthorisedTo(permission);
        }

        #endregion

        public override string ToString()
        {
            return Header;
        }

        /// <summary>
        /// The sub-item list: keeps the owner's Guid index and ParentItem links in step, holds back
        /// change notifications while the owner suppresses them and otherwise has the owner's
        /// filtered lists read again.
        /// </summary>
        private class ViewableItemCollection : ObservableCollection<IViewableItem>
        {
            private readonly ViewableItem owner;
            /// <summary>
            /// Set when a change arrives while Suppress is on, so that several changes lead to a
            /// single reset.
            /// </summary>
            private bool pending;

            public ViewableItemCollection(ViewableItem owner)
            {
                this.owner = owner;
            }

            public bool Suppress { get; set; }

            public bool ProcessPending()
            {
                if (!pending)
                    return false;
                pending = false;
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return true;
            }

            protected override void InsertItem(int index, IViewableItem item)
            {
                // ParentItem and the index entry are set before the base insert raises its notice,
                // so listeners already see them. A second item with the same ItemGUID replaces the
                // first in the index, but both stay in the list.
                item.ParentItem = owner;
                owner.SubItemsKeyed[item.ItemGUID] = item;
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, IViewableItem item)
            {
                // The replaced item's Guid is removed from the index first; if another item shares
                // that Guid, its index entry goes too.
                owner.SubItemsKeyed.Remove(this[index].ItemGUID);
                item.ParentItem = owner;
                owner.SubItemsKeyed[item.ItemGUID] = item;
                base.SetItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                IViewableItem keyed;
                var item = this[index];
                // The index entry is removed only if it points to this very item, so a sibling
                // with the same Guid stays indexed.
                if (owner.SubItemsKeyed.TryGetValue(item.ItemGUID, out keyed) && keyed == item)
                    owner.SubItemsKeyed.Remove(item.ItemGUID);
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                // The cleared items keep whatever ParentItem they had.
                owner.SubItemsKeyed.Clear();
                base.ClearItems();
            }

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                // While notices are suppressed, the list itself still changes at once, but no
                // notice is raised and the owner's lists are not refreshed.
                if (Suppress)
                {
                    pending = true;
                }
                else
                {
                    base.OnCollectionChanged(e);
                    // Every change that is not suppressed makes the owner announce its filtered
                    // lists again.
                    owner.RefreshFilterNow();
                }
            }
        }
    }

    /// <summary>
    /// An entry in a viewable item's task list or context menu.
    /// </summary>
    public class ViewableItemTask : IViewableItemTask
    {
        /// <summary>
        /// New tasks start out enabled.
        /// </summary>
        public ViewableItemTask()
        {
            IsEnabled = true;
        }

        public object AssociatedData { get; set; }
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public object ExplicitDisplayContent { get; set; }
        public ImageSource ImageBefore { get; set; }
        public ImageSource ImageAfter { get; set; }
        public bool IsEnabled { get; set; }
        public string TooltipText { get; set; }

        public bool HasDisplayText
        {
            get { return !string.IsNullOrEmpty(DisplayText); }
        }

        public bool HasExplicitDisplayContent
        {
            get { return ExplicitDisplayContent != null; }
        }

        public bool HasImageBefore
        {
            get { return ImageBefore != null; }
        }

        public bool HasImageAfter
        {
            get { return ImageAfter != null; }
        }

        public object DisplayContent
        {
            // Explicit content, when present, takes precedence over the display text.
            get { return HasExplicitDisplayContent ? ExplicitDisplayContent : DisplayText; }
        }

        public event EventHandler<EventArgs> Clicked;
    }
}
