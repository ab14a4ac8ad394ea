using System.Collections.Generic;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Represents the Manager for the Task Pane.
    /// </summary>
    public interface IOBTaskPaneManager
    {
        /// <summary>
        /// Gets the dictionary of the known contexts.
        /// </summary>
        IDictionary<string, IOBTaskPaneContext> Contexts { get; }

        /// <summary>
        /// Adds a new context or replaces the existing one.
        /// </summary>
        /// <param name="context">The context.</param>
        void AddContext(IOBTaskPaneContext context);

        /// <summary>
        /// Creates a new context and... that's about it :/ . Better do use the other AddContext method.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        IOBTaskPaneContext AddContext(string contextKey);

        /// <summary>
        /// Sets the current context at the given key.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        IOBTaskPaneContext SetCurrent(string contextKey);

        /// <summary>
        /// Gets the context of the given key.
        /// Throws KeyNotFoundException if there is no such context in the dictionary/cache.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        IOBTaskPaneContext GetContext(string contextKey);

        /// <summary>
        /// Sets the current context.
        /// </summary>
        /// <param name="context">The context.</param>
        void SetCurrent(IOBTaskPaneContext context);

        /// <summary>
        /// Refreshes the current context. The same as if you just called SetCurrent method with the same context, again.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Gets the current context that is being displayed to the user.
        /// </summary>
        IOBTaskPaneContext CurrentContext { get; }

        /// <summary>
        /// Gets the main UI control of the current task pane. If anyone wants to integate this guy into another window, the control can be inserted as child.
        /// </summary>
        Control TaskPaneControl { get; }

        /// <summary>
        /// Gets or sets the default target container where to include the activated document.
        /// </summary>
        Panel DefaultTargetContainer { get; set; }

        /// <summary>
        /// Removes the context
        /// </summary>
        void RemoveContext(IOBTaskPaneContext associatedTaskPaneContext);

        /// <summary>
        /// Activates the current context, if appropriate.
        /// </summary>
        void ActivateCurrentContext();
    }
}
