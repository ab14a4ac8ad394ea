using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Interface for items that can be identified via Guid and ItemType and that are IDirtiable.
    /// ILoggableItem is used as a communication interface between DBSync and IAccess to determine
    /// which items should be tracked for security and changes. Note that this doesn't mean that the
    /// item will be synced or that changes will be communicated back to the user interface, only that 
    /// it will be logged when accessed.
    /// </summary>
    public interface ILoggableItem
    {
        /// <summary>
        /// Guid identifying the item
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Guid identifying the item's type 
        /// </summary>
        Guid ItemTypeGuid { get; }

        /// <summary>
        /// Type of item 
        /// </summary>
        String ItemTypeName { get; }


        /// <summary>
        /// Item has been added
        /// </summary>
        bool IsAdded { get; }

        /// <summary>
        /// Item has been deleted
        /// </summary>
        bool IsDeleted { get; }

        /// <summary>
        /// Item has been changed
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// Item has been changed locally, but not reported back to the master source.
        /// </summary>
        bool IsLocallyDirty { get; }
    }
}
