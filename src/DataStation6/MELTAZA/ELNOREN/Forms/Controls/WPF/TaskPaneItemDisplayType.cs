namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Specifies the type of the Task Pane item, which sets the rendering style of the item.
    /// </summary>
    public enum TaskPaneItemDisplayType
    {
        /// <summary>
        /// The item will be displayed as group item (Expander control).
        /// </summary>
        Group,

        /// <summary>
        /// The item will be displayed as Menu item.
        /// </summary>
        SimpleItem,

        /// <summary>
        /// The item will be displayed as TextBlock with additional information (icon/image included).
        /// </summary>
        SimpleInformationItem,

        /// <summary>
        /// The item will render custom content coded explicitly.
        /// </summary>
        SimpleCustomItem,

        /// <summary>
        /// The item will display a header.
        /// </summary>
        Header,

        /// <summary>
        /// The item will display a simple TextBlock.
        /// Explicit activator for the item might have been already added (to avoid the automated double-click handling).
        /// </summary>
        SimpleTextItem,

        /// <summary>
        /// The item will display a section with its sub items (as Group).
        /// </summary>
        Parent,

        /// <summary>
        /// The item will display a clickable task.
        /// </summary>
        Task,

        /// <summary>
        /// The item will display its content as a clickable link.
        /// </summary>
        ClickableContent,

        /// <summary>
        /// The item will display its content only.
        /// </summary>
        PureDisplay,

        /// <summary>
        /// The item will display its content only, wrapping text.
        /// </summary>
        WordWrappingPureDisplay
    }
}
