using System;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Describes an activator of document in the Task Pane.
    /// </summary>
    public interface IOBActivator
    {
        /// <summary>
        /// Occurs when the document should be activated.
        /// </summary>
        event EventHandler<ActivationEventArgs> Activate;

        /// <summary>
        /// Gets the target control which the activation is binded to.
        /// </summary>
        Control TargetControl { get; }

        /// <summary>
        /// Gets the type of the activation.
        /// </summary>
        ActivationType ActivationType { get; }

        /// <summary>
        /// Activates the document as per Task Pane context settings, programattically.
        /// </summary>
        void ActivateExplicitly();

        /// <summary>
        /// Detaches the events binded by this instance.
        /// </summary>
        void DetachEvents();
    }
}
