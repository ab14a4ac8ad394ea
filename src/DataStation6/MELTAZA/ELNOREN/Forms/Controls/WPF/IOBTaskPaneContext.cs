using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Represents a component which is (generally) responsible for handling of the Task Pane context, including the items and document activation.
    /// </summary>
    public interface IOBTaskPaneContext
    {
        /// <summary>
        /// Gets or sets the key which is used for locating the context.
        /// </summary>
        /// <example>"Worksheet-Insets"</example>
        string Key { get; set; }

        /// <summary>
        /// Gets the root item of the tree hierarchy.
        /// </summary>
        IOBTaskPaneItem RootItem { get; }

        /// <summary>
        /// Gets or sets the target container where to include the activated document.
        /// If <see langword="null" />, the <see cref="P:IOBTaskPaneManager.DefaultTargetContainer"/> will be used.
        /// </summary>
        Panel TargetContainer { get; set; }

        /// <summary>
        /// Gets the list of the added activators.
        /// </summary>
        IList<IOBActivator> Activators { get; }

        /// <summary>
        /// Adds an activator for the specified control.
        /// </summary>
        /// <param name="targetControl">The target control.</param>
        /// <param name="activationType">Type of the activation.</param>
        IOBActivator AddActivator(Control targetControl, ActivationType activationType);

        /// <summary>
        /// Occurs after the document had been activated in Task Pane.
        /// </summary>
        event EventHandler<ActivationEventArgs> Activate;

        /// <summary>
        /// Occurs just before the document is being activated in Task Pane.
        /// </summary>
        event EventHandler<ActivationEventArgs> PrepareToActivate;

        /// <summary>
        /// Removes all the activators from the context.
        /// </summary>
        void ClearActivators();

        /// <summary>
        /// Activates the document immediatelly.
        /// Activation via this method will raise the <see cref="Activate"/> event.
        /// </summary>
        void ActivateNow();
    }
}
