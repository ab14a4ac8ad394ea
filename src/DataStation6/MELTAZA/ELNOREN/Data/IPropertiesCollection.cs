using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A collection of properties
    /// </summary>
    public interface IPropertiesCollection : IAccessTrackable
    {
        /// <summary>
        /// An object represents a structural item that can have properties added to it
        /// </summary>
        Dictionary<String, IItemProperty> Properties { get; }

        /// <summary>
        /// A convenience method to set a property.
        /// 
        /// Starts a transaction by default
        /// </summary>
        /// <param name="propertyName">Name of the property to set</param>
        /// <param name="value">Value to set the property value to</param>
        /// <returns>True if the value was updated, false if it is not changed because a new read only property was requested, or the 
        /// value held is already the same as the propertyValue</returns>
        bool SetValue(String propertyName, Object value);

        /// <summary>
        /// A convenience method to determine whether a property with the specified name exists
        /// </summary>
        /// <param name="propertyName">Name of the property to check for</param>
        /// <returns>True if the property exists in the property name dictionary. False if not. If the property does not exist, updating the property value will create it automatically (unless the IsReadOnly property is set to true).</returns>
        bool ValueExists(String propertyName);

        /// <summary>
        /// A convenience method to retrieve a property value
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <returns>Value of the property</returns>
        Object GetValue(String propertyName);

        /// <summary>
        /// A convenience method to retrieve a property value, with a default value supplied in the event that
        /// no value exists in the parent properties collection for this property, or the value is NULL.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found</param>
        /// <returns>Value of the property.</returns>
        Object GetValue(String propertyName, Object defaultValue);

        /// <summary>
        /// A convenience method to retrieve a property as an string. If no property is found, 
        /// null will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <returns>Value of the property</returns>
        String GetValueAsString(String propertyName);

        /// <summary>
        /// A convenience method to retrieve a property as an string. If no property is found,
        /// default Value will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found</param>
        /// <returns>Value of the property as a string.</returns>
        String GetValueAsString(String propertyName, String defaultValue);

        /// <summary>
        /// A convenience method to retrieve a property as an int. If no property is found,
        /// default Value will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found</param>
        /// <returns>Value of the property as an int.</returns>
        int GetValueAsInt(String propertyName, int defaultValue = 0);

        /// <summary>
        /// A convenience method to retrieve a property as an DateTime. If no property is found,
        /// default Value will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found</param>
        /// <returns>Value of the property as an string.</returns>
        DateTime GetValueAsDateTime(string propertyName, DateTime defaultValue = default(DateTime));

        /// <summary>
        /// A convenience method to retrieve a property as an double. If no property is found, the
        /// default value passed will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found or be convertible</param>
        /// <returns>Value of the property as a double.</returns>
        double GetValueAsDouble(string propertyName, double defaultValue);

        /// <summary>
        /// A convenience method to retrieve a property as an bool. If no property is found, the
        /// default value passed will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found or be convertible</param>
        /// <returns>Value of the property as a bool.</returns>
        bool GetValueAsBool(string propertyName, bool defaultValue = false);

        /// <summary>
        /// A convenience method to retrieve a property as a Guid. If no property is found, the
        /// default value passed will be returned.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve</param>
        /// <param name="defaultValue">Default value should the actual value not be found or be convertible</param>
        /// <returns>Value of the property as a Guid.</returns>
        Guid GetValueAsGuid(string propertyName, Guid defaultValue = default(Guid));

        /// <summary>
        /// Mark whether this property collection is writable. If it is writable, it will create
        /// new properties on the fly in response to requests to gets or set values. When read-only,
        /// only specific properties can be set and the collection will never grow.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Force the propertiesCollection to be writable at all times. An exception will not be thrown
        /// when an attempt is made to modify a readonly propertiesCollection.
        /// </summary>
        bool ForceWritable { get; set; }

        /// <summary>
        /// Make all properties within this properties collection readonly
        /// </summary>
        void MakeAllPropertiesReadOnly();

        /// <summary>
        /// Delete a specific information property and all its behaviours
        /// </summary>
        /// <param name="propertyName"></param>
        void DeleteProperty(String propertyName);

        /// <summary>
        /// Delete all information property
        /// </summary>
        void DeleteAllProperties();


        /// <summary>
        /// Gets a wrapper that can bind to a collection more readily than the default dictionary
        /// </summary>
        /// <returns>Bindable collection wrapper</returns>
        IPropertiesCollectionBindableWrapper GetBindableWrapper();
        
        /// <summary>
        /// Determines whether an item that is newly added and doesn't have any properties is
        /// considered dirty. Set to true when you want to persist a new item with no properties,
        /// i.e. when creating a container reference
        /// </summary>
        bool CanBeDirtyWhenAddedWithNoProperties { get; set; }
    }
}
