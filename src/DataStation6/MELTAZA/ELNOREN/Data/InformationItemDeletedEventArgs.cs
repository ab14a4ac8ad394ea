using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Event args that are passed to event subscribers when the InformationItemDeleted event is raised.
    /// </summary>
    public class InformationItemDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the item that was deleted. The reference is stored as given, and null is not
        /// rejected.
        /// </summary>
        public InformationItemDeletedEventArgs(IInformationItem deletedItem)
        {
            this.DeletedItem = deletedItem;
        }

        public IInformationItem DeletedItem { get; private set; }
    }
}
