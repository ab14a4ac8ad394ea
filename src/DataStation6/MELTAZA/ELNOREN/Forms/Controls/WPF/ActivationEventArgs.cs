using System;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Describes the event of activating a document in the Task Pane.
    /// </summary>
    public class ActivationEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set only by the constructor and have no setters, so the arguments stay
        /// fixed for the life of the instance; a null target control is stored as given.
        /// </summary>
        private ActivationType activationType;
        private Control targetControl;

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="targetControl">The target control.</param>
        /// <param name="activationType">Type of the activation.</param>
        public ActivationEventArgs(Control targetControl, ActivationType activationType)
        {
            // The constructor does not check its arguments, so consumers of TargetControl must
            // allow for null.
            this.targetControl=targetControl;
            this.activationType=activationType;
        }

        /// <summary>
        /// Gets the target control.
        /// </summary>
        public Control TargetControl
        {
            get { return targetControl; }
        }

        /// <summary>
        /// Gets the type of the activation.
        /// </summary>
        public ActivationType ActivationType
        {
            get { return activationType; }
        }
    }
}
