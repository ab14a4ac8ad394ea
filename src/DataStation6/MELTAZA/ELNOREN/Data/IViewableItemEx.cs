using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Tools;
using System.Drawing;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using System.Collections.ObjectModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Observable so that viewer controls bound to a record's Tasks see tasks added or removed
    /// after binding without being rebuilt.
    /// </summary>
    public class ViewableItemTaskCollection : ObservableCollection<IViewableItemTask>
    {

    }

    /// <summary>
    /// A record shown in the viewer and selection lists; SubItems and ParentItem make records a
    /// tree that filtering, searching and selection walk.
    /// </summary>
    public interface IViewableItem
    {
        /// <summary>
        /// A short field to be displayed as the first line of the full form of this record in viwer and selection lists
        /// </summary>
        string Header { get; }

        /// <summary>
        /// A longer field for additional identifying information to be used in viwer and selection lists
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Returns True if the derived class has multiple different viewable formats, e.g. database rows with documents attached,
        /// which should have their mutiple formats displayed in viewing and selection controls
        /// </summary>
        bool HasMultipleDocuments { get; }

        /// <summary>
        /// A unique ID that identifies the source of the information to a user - suitable for display to a user
        /// </summary>
        string ItemID { get; }

        /// <summary>
        /// A unique ID that identifies the source of the information - to be used to retrieve data from a server
        /// </summary>
        Guid ItemGUID { get; }

        /// <summary>
        /// Collection of extension tasks relevant to this inormation item
        /// The collection will include entries in the Viewer finformation tab (standard tasks) and context menu (extension tasks and context menu tasks - same tasks by default)
        /// </summary>
        ViewableItemTaskCollection Tasks { get; }

        /// <summary>
        /// Reference to the underlying IInformationItem used to populate this ViewableItem
        /// </summary>
        IInformationItem InformationItem { get; }

        /// <summary>
        /// A set of icons to display for this ViewableItem
        /// Usually only one icon, but items can have more, e.g. for the item being OK, some details typed but not saved etc. 
        /// </summary>
        IList<Image> Icons { get; }

        /// <summary>
        /// List of lower-level viewable items, e.g. documents under a row in a database
        /// </summary>
        IList<IViewableItem> SubItems { get; }

        /// <summary>
        /// A subset of the SubItems collection, but filtered for display, use this to restrict the number of documents, entities or other retult fileds when they are derived from highly-cross-referenced information
        /// If the filter has not changed, this will just return the list previously computed
        /// </summary>
        IEnumerable<IViewableItem> FilteredViewableElementsExcludingAnnotations { get; }

        /// <summary>
        /// A subset of the SubItems collection, but filtered for display, including annotaitons, which are items with database name "{annotation}"
        /// </summary>
        IEnumerable<IViewableItem> FilteredViewableElementsIncludingAnnotations { get; }

        /// <summary>
        /// All the sub-items that are annotations
        /// </summary>
        IEnumerable<IViewableItem> ViewableAnnotations { get; }

        /// <summary>
        /// A recursive function that shows filtered sub nodes recursively as well as in straight hierachy
        /// </summary>
        IEnumerable<IViewableItem> DeepFilteredViewableElementsIncludingAnnotations { get; }

        /// <summary>
        /// A recursive function that shows filtered sub nodes recursively as well as in straight hierachy
        /// </summary>
        IEnumerable<IViewableItem> DeepFilteredViewableElementsExcludingAnnotations { get; }

        string SimpleFilter { get; set; }

        /// <summary>
        /// Reference to the ViewableItem that is the one-level hierachial parent of this node
        /// </summary>
        IViewableItem ParentItem { get; set; }

        void PopulateSubItemsFromSource();

        /// <summary>
        /// When includeIfSubItemsMatchFilter is true, a record that does not match itself is still
        /// kept if any sub-item matches, so the path down to a matching sub-item stays visible.
        /// </summary>
        bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter);
        /// <summary>
        /// Same rule as the simple filter, applied to a list of advanced filter entries;
        /// UseAdvancedFilter chooses which of the two applies.
        /// </summary>
        bool IncludeInAdvancedFilter(IList<IFlexibleFilterItem> advancedFilters, bool includeIfSubItemsMatchFilter);

        /// <summary>
        /// The filtered element lists return the previously computed result while the filter is
        /// unchanged, so this forces them to be computed again.
        /// </summary>
        void RefreshFilterNow();
        /// <summary>
        /// When true, the record stays in filtered lists whatever the simple, advanced or date
        /// filter holds.
        /// </summary>
        bool AlwaysIncludeInFilter { get; }

        /// <summary>
        /// Returns True if is associated with an record created at or after the date provided
        /// </summary>
        bool ItemCreatedAfterDate( DateTime date );

        /// <summary>
        /// Settable so tree controls bound to the record can read and write expansion state through
        /// binding.
        /// </summary>
        bool IsExpanded { get; set; }
        
        bool IsSelected { get; set; }

        /// <summary>
        /// Returns a new task with the given key and display text, and appends it to the extension task display area of the viewer
        /// </summary>
        IViewableItemTask AddTask(string key, string displayText);

        /// <summary>
        /// Returns the task associated with the ViewableItem and the Key passed
        /// </summary>
        /// <returns>Null if there is no such task</returns>
        IViewableItemTask GetTask(string key);

        /// <summary>
        /// True when the record has sub-items or tasks to show.
        /// </summary>
        bool HasSubItemsOrTasks { get; }

        /// <summary>
        /// Looks for a record by ItemGUID, the server-side identity, rather than by the display
        /// ItemID.
        /// </summary>
        IViewableItem FindItem(Guid itemGuid);

        System.Windows.Controls.ContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Records the filter compares against, through ItemCreatedAfterDate, when date filtering
        /// applies.
        /// </summary>
        DateTime DateFilter { get; set; }
        /// <summary>
        /// Clears IsSelected on this record and across its sub-items, so one selection call leaves
        /// no stale selection below it.
        /// </summary>
        void ClearAllSelections();

        bool IsClosed { get; }

        bool UseAdvancedFilter { get; set; }
        /// <summary>
        /// Used only while UseAdvancedFilter is true; otherwise SimpleFilter applies.
        /// </summary>
        IList<IFlexibleFilterItem> AdvancedFilter { get; set; }

        /// <summary>
        /// For the subitems that are data documents, allows you to set a display image that overrides the file tyoe icon normally used
        /// </summary>
        System.Windows.Media.ImageSource CustomIcon { get; set; }
        /// <summary>
        /// When true, CustomIcon is shown in place of the file type icon.
        /// </summary>
        bool HasCustomIcon { get; }

        /// <summary>
        /// Ensures that the Subitems exisit for items that are maintained as collections only when required
        /// </summary>
        void EnsureSubItemsPopulated();

        /// <summary>
        /// Disables the notifications on CollectionChanged events when the list is being rebuilt
        /// </summary>
        bool SuppressCollectionChangedEvents { get; set;}

        /// <summary>
        /// The OBAuth authoriser derived from the iınformationItem (usually the informationItem's source connections's auhoriser
        /// </summary>
        IOBAuth Authoriser { get; set; }
        /// <summary>
        /// Checks the named permission against Authoriser, so a null Authoriser leaves nothing to
        /// check against.
        /// </summary>
        bool UserIsAuthorisedTo( string permission );
    }
    
    /// <summary>
    /// Interface items that can be added to the Viewer's Extensions Tasks areas and will be commands to launch when clicked
    /// </summary>
    public interface IViewableItemTask
    {
        /// <summary>
        /// An object associated with the task that can hold information to be provided to the command, e.g. an Entity that is being examined or the condition of a rule invovling that entity
        /// </summary>
        object AssociatedData {get; set; }

        /// <summary>
        /// An key value for users to differentiate between different tasks that have the same associated data, e.g. "Create Case", "View Case", "Test Rule" when AssociatedData = a TransactionEntity
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// The text to be displayed for the task, e.g. "Create Case", "View Case", "Test Rule" when AssociatedData = a TransactionEntity
        /// </summary>
        string DisplayText {get; set;}

        /// <summary>
        /// Content for the task button used in place of DisplayText; HasExplicitDisplayContent
        /// tells callers whether it is set.
        /// </summary>
        object ExplicitDisplayContent {get; set;}
            
        bool HasDisplayText {get;}
        bool HasExplicitDisplayContent {get;}

        /// <summary>
        /// An optional image to be displayed to the left of the main display button for the task
        /// </summary>
        System.Windows.Media.ImageSource ImageBefore {get; set;}
        
        /// <summary>
        /// An optional image to be displayed to the right of the main display button for the task
        /// </summary>
        System.Windows.Media.ImageSource ImageAfter {get; set;}
        
        bool HasImageBefore {get;}
        bool HasImageAfter {get;}
        /// <summary>
        /// The content the task button actually shows, derived from ExplicitDisplayContent or
        /// DisplayText.
        /// </summary>
        object DisplayContent {get;}

        /// <summary>
        /// A disabled task is still listed but its button cannot be clicked, so Clicked is not
        /// raised.
        /// </summary>
        bool IsEnabled {get;set;}

        string TooltipText {get;set;}

        /// <summary>
        /// Raised when the user clicks the task in the information panel or context menu; handlers
        /// read AssociatedData and Key to decide what to run.
        /// </summary>
        event EventHandler<EventArgs> Clicked;
    }


}
