using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Describes item of the Task Pane.
    /// </summary>
    public interface IOBTaskPaneItem
    {
        /// <summary>
        /// Occurs when clicked, if the <see cref="DisplayType"/> property was set to <see cref="TaskPaneItemDisplayType.SimpleTextItem"/>.
        /// </summary>
        event EventHandler<EventArgs> Clicked;

        /// <summary>
        /// Gets or sets the item widget ID of the item, relevant for automated testing.
        /// </summary>
        string AutoID { get; set; }

        /// <summary>
        /// Gets or sets the key (identifier) of the item on its given level.
        /// As this item can have its own tree-hierarchy settings, the same key can be used for child items.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets the collection of its child items.
        /// </summary>
        TaskPaneItemsList Items { get; }

        /// <summary>
        /// Initializes a new sub-item of the specified parent.
        /// </summary>
        IOBTaskPaneItem Add(string itemKey);

        /// <summary>
        /// Initializes a new sub-item of the specified parent.
        /// </summary>
        IOBTaskPaneItem Add(string itemKey, TaskPaneItemDisplayType displayType);

        /// <summary>
        /// Initializes a new sub-item of the specified parent.
        /// </summary>
        IOBTaskPaneItem Add(string itemKey, TaskPaneItemDisplayType displayType, string displayText);

        /// <summary>
        /// Initializes a new sub-item of the specified parent.
        /// </summary>
        /// <param name="item">The existing item to be added.</param>
        void Add(IOBTaskPaneItem item);

        /// <summary>
        /// Gets or sets the display content (see the <see cref="DisplayType"/> property).
        /// Also see the <see cref="DisplayContent"/> property - to get the value which
        /// is being displayed on the go.
        /// </summary>
        string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets the content of display.
        /// Assigned in case of <see cref="TaskPaneItemDisplayType.SimpleCustomItem"/>.
        /// Alternatively, use DisplayText for <see cref="TaskPaneItemDisplayType.SimpleTextItem"/>.
        /// </summary>
        object ExplicitDisplayContent { get; set; }

        /// <summary>
        /// Gets the actual content (object) being displayed.
        /// </summary>
        object DisplayContent { get; }

        /// <summary>
        /// Gets or sets whether the item is expanded.
        /// Applicable for <see cref="TaskPaneItemDisplayType.Group"/> type.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the display type which specifies the look of the item.
        /// </summary>
        TaskPaneItemDisplayType DisplayType { get; set; }

        /// <summary>
        /// Gets or sets the flag determining the visibility of the item.
        /// </summary>
        Visibility Visibility { get; set; }

        /// <summary>
        /// Gets or sets a referenece to the parent item.
        /// </summary>
        IOBTaskPaneItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the associated data, if needed.
        /// </summary>
        object AssociatedData { get; set; }

        /// <summary>
        /// Gets an item which has the desired key (recursively).
        /// If this instance has the desired key, it will be returned.
        /// </summary>
        IOBTaskPaneItem GetItem(string key);

        /// <summary>
        /// Removes a tree-item from current tree.
        /// </summary>
        void Remove(IOBTaskPaneItem taskPaneItem);

        /// <summary>
        /// Removes a tree-item and all the subtree from current tree.
        /// </summary>
        void Remove(string key);
    }
}
