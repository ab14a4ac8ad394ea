using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Abstracted version of IInformationItem for databinding that has no dirty, changing or filtering
    /// capability.
    /// </summary>
    public interface IInformationItemBindableWrapper : IPropertiesCollectionBindableWrapper
    {
        /// <summary>
        /// Signable sets in the informationitem, bindable version
        /// </summary>
        ICollectionView SignableSets { get; }

        /// <summary>
        /// Get the currently active signableset
        /// </summary>
        ISignableSet CurrentlyActiveSignableSet { get; }

        /// <summary>
        /// Apply a filter to signable sets. This controls which unsigned sets will be exposed if 
        /// there is more than one unsigned version.
        /// </summary>
        string SignableSetFilter { get; set; }

        /// <summary>
        /// Informationitem that the bindable wrapper applies to.
        /// </summary>
        IInformationItem InformationItem
        {
            // The item whose data this wrapper exposes. Replacing it points the bindings at
            // another item.
            get;
            set;
        }

    }
}
