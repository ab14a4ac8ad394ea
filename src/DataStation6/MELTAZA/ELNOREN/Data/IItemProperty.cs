using System;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An item property, that can be stored on a IInformationItem or IInformationManagerItemType property
    /// </summary>
    public interface IItemProperty : ICloneable, IDirtiable, IAccessTrackable
    {
        /// <summary>
        /// Name of the property. Used to retrieve a property from the IInformationManagerItemProperty dictionary
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Any value that can be stored in a property
        /// </summary>
        Object Value { get; set; }

        /// <summary>
        /// The type of the property's value. Used to automatically convert the 
        /// </summary>
        Type ValueType { get; }

        /// <summary>
        /// Whether the property value should be persisted
        /// </summary>
        bool Persist { get; set; }

        /// <summary>
        /// Whether the property can be changed, or has been marked as readonly
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Wheher the property can be changed - is a boolean that is strictly oppossite to isReadonly
        /// </summary>
        bool IsWritable { get; set; }

        /// <summary>
        /// Check whether any value exists
        /// </summary>
        bool HasValue { get; }

        /// <summary>
        /// Check whether the value exists and is not an empty string
        /// </summary>
        bool HasNonEmptyValue { get; }

        /// <summary>
        /// Force the property to be set to writable, regardless of IsReadOnly
        /// </summary>
        bool ForceWritable { get; set; }

    }
}
