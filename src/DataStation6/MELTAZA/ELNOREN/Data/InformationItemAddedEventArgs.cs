using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Event args that are passed to event subscribers when the InformationItemAdded event is raised.
    /// </summary>
    public class InformationItemAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the item that was added. The reference is stored as given and may be null.
        /// </summary>
        public InformationItemAddedEventArgs(IInformationItem addedItem)
        {
            this.AddedItem = addedItem;
        }

        public IInformationItem AddedItem { get; private set; }
    }
}
