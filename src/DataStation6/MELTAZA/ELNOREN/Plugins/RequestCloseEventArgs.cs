using MELTAZA.ELNOREN.Data;
using System;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Eventargs for an event, that signals a closing request.
    /// </summary>
    public abstract class RequestCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Successful is publicly writable so a handler can report the outcome back to the sender;
        /// it defaults to false.
        /// </summary>
        private bool successful;
        private bool discardChanges;

        /// <summary>
        /// Getter and Setter for successful property
        /// </summary>
        public bool Successful
        {
            set { this.successful = value; }
            get { return this.successful; }
        }

        /// <summary>
        /// Getter and Setter for discardChanges property
        /// </summary>
        public bool DiscardChanges
        {
            // Only subclasses may set DiscardChanges, which they do in their constructors, so it
            // is fixed per request.
            protected set { this.discardChanges = value; }
            get { return this.discardChanges; }
        }
    }
}
