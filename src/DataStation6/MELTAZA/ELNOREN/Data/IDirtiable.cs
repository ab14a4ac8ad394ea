using System.Linq;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Any class that conforms to IDirtiable can be tracked for local and/or external
    /// modifications.
    /// </summary>
    public interface IDirtiable : global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// If the object has been modified, this flag is set to true
        /// </summary>
        bool IsChanged { get; set; }

        /// <summary>
        /// Set to true, if the object has been added. Added items will override any IsChanged settings.
        /// </summary>
        bool IsAdded { get; set; }

        /// <summary>
        /// Set to true, if the object has been marked for deletion
        /// </summary>
        bool IsDeleted { get; set; }

        /// <summary>
        /// Read-only. Indicates if the IDirtiable object has been modified, added or deleted since it was last saved or saved>=
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// IsLocallyDirty is true if the stored object differs from the value in the source context. This source context might be
        /// the underlying data store or another object in cache that does not reflect the same values.
        /// </summary>
        bool IsLocallyDirty { get; }

        /// <summary>
        /// Mark the item as unchanged
        /// </summary>
        void AcceptChanges();
        
        /// <summary>
        /// Mark the object as being no longer locally dirty. Does not accept changes.
        /// </summary>
        void AcceptLocalChanges();

        /// <summary>
        /// Revert pending changes to the last saved version
        /// </summary>
        void RejectChanges();

        /// <summary>
        /// Forget local changes. Reload from the source container.
        /// </summary>
        void RejectLocalChanges();
    }
}
