using System;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Interface that facilitates binding to a collection of information item properties
    /// </summary>
    public interface IPropertiesCollectionBindableWrapper
    {
        /// <summary>
        /// PropertiesCollection this wrapper is tied to
        /// </summary>
        IPropertiesCollection PropertiesCollection { get; set; }

        /// <summary>
        /// Pull out a property with a given name from the collection that the wrapper is binded to.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <returns>A property corresponing to the name requested</returns>
        IItemProperty this[String propertyName] { get; set; }

        /// <summary>
        /// Force a refresh of all data from the wrapped object
        /// </summary>
        void Refresh();
    }
}
