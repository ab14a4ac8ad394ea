/*
 * Keeps an item's named properties in a dictionary and tracks whether the collection needs saving.
 * SetValue creates, revives or updates an entry. DeleteProperty drops entries that were only added
 * and marks the rest deleted, so ValueExists and GetValue treat deleted entries as absent. Value
 * changes made through SetValue, and those a property announces with its own PropertyChanged event
 * for "Value", go through HandlePropertyValueChanged. That method stamps LastAccess and raises
 * notices for the property and the dirty flags. AcceptLocalChanges and RejectLocalChanges settle
 * pending additions and deletions, then pass the call on to each property and to the base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A named set of item properties with change tracking; the base of information items and
    /// item types.
    /// </summary>
    public class PropertiesCollection : Dirtiable, IPropertiesCollection
    {
        /// <summary>
        /// Keyed by property name. Each entry is subscribed to property_PropertyChanged while it is
        /// in the dictionary, and every removal in this class unsubscribes it first.
        /// </summary>
        private Dictionary<string, IItemProperty> properties = new Dictionary<string, IItemProperty>();
        /// <summary>
        /// Tick count of the last value change, starting at construction time;
        /// Environment.TickCount wraps around after about 24.9 days of uptime.
        /// </summary>
        private int lastAccess = Environment.TickCount;

        public Dictionary<string, IItemProperty> Properties
        {
            get { return properties; }
            // Replacing the dictionary subscribes each of its properties. Unsubscribing before
            // subscribing keeps an already subscribed property from calling the handler twice.
            protected set
            {
                properties = value;
                foreach (var property in properties.Values)
                {
                    property.PropertyChanged -= property_PropertyChanged;
                    property.PropertyChanged += property_PropertyChanged;
                }
            }
        }

        public virtual int LastAccess
        {
            get { return lastAccess; }
            set { lastAccess = value; }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// When set, SetValue writes even though IsReadOnly is true, and lends the flag to the
        /// property for that one write.
        /// </summary>
        public bool ForceWritable { get; set; }

        /// <summary>
        /// When false, a newly added collection that holds no properties does not count as locally
        /// dirty on that account.
        /// </summary>
        private bool canBeDirtyWhenAddedWithNoProperties = true;
        public bool CanBeDirtyWhenAddedWithNoProperties
        {
            get { return canBeDirtyWhenAddedWithNoProperties; }
            set { canBeDirtyWhenAddedWithNoProperties = value; }
        }

        public override bool IsLocallyDirty
        {
            get
            {
                // Example: an added collection with zero properties and this flag false falls
                // through to the property check, which finds nothing and returns false.
                if (IsChanged || IsDeleted || (IsAdded && (CanBeDirtyWhenAddedWithNoProperties || properties.Count > 0)))
                    return true;
                // Otherwise the collection is dirty only if some property is both persisted and
                // dirty itself.
                return properties.Values.Any(x => x.Persist && x.IsDirty);
            }
        }

        /// <summary>
        /// Returns true when something changed. A deleted entry is revived and rewritten even if
        /// its value is equal. A live entry with an equal value is left alone and returns false.
        /// </summary>
        public virtual bool SetValue(string propertyName, object value)
        {
            if (IsReadOnly && !ForceWritable)
            {
                throw new CannotModifyReadOnlyPropertyException("Cannot set '" + propertyName + "' on a read-only item.", this);
            }

            IItemProperty property;
            if (properties.TryGetValue(propertyName, out property))
            {
                if (property.IsDeleted)
                {
                    property.IsDeleted = false;
                }
                else if (Equals(property.Value, value))
                {
                    return false;
                }
                // ForceWritable is passed to the property for this write only and reset to false
                // afterwards. Any Value change event the property raises reaches
                // HandlePropertyValueChanged through the subscription.
                property.ForceWritable = ForceWritable;
                property.Value = value;
                property.ForceWritable = false;
            }
            else
            {
                // A new entry is created, subscribed and stored, and its change is announced
                // directly here.
                property = new ItemProperty(propertyName, value);
                property.PropertyChanged += property_PropertyChanged;
                properties[propertyName] = property;
                HandlePropertyValueChanged(property);
            }
            return true;
        }

        void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var property = sender as IItemProperty;
            // Only changes to a property's Value count; other notices from the entry are ignored.
            if (e.PropertyName == "Value" && property != null)
            {
                HandlePropertyValueChanged(property);
            }
        }

        /// <summary>
        /// Raises the property's own name plus both dirty flags so that bindings on IsDirty and
        /// IsLocallyDirty read them again; subclasses can extend this.
        /// </summary>
        protected virtual void HandlePropertyValueChanged(IItemProperty itemProperty)
        {
            LastAccess = Environment.TickCount;
            OnPropertyChanged(itemProperty.Name);
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("IsLocallyDirty");
        }

        public virtual bool ValueExists(string propertyName)
        {
            IItemProperty property;
            // A deleted entry still in the dictionary counts as absent.
            return properties.TryGetValue(propertyName, out property) && !property.IsDeleted;
        }

        public virtual object GetValue(string propertyName)
        {
            return GetValue(propertyName, null);
        }

        public virtual object GetValue(string propertyName, object defaultValue)
        {
            IItemProperty property;
            // A stored null is treated like a missing value, so the default is returned for it
            // too.
            if (properties.TryGetValue(propertyName, out property) && !property.IsDeleted && property.Value != null)
            {
                return property.Value;
            }
            return defaultValue;
        }

        public string GetValueAsString(string propertyName)
        {
            return GetValueAsString(propertyName, null);
        }

        public string GetValueAsString(string propertyName, string defaultValue)
        {
            var value = GetValue(propertyName);
            // The invariant culture gives the same text on every machine; for example, 1.5 becomes
            // "1.5" and never "1,5".
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetValueAsInt(string propertyName, int defaultValue = 0)
        {
            return GetConverted(propertyName, defaultValue, v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        }

        public DateTime GetValueAsDateTime(string propertyName, DateTime defaultValue = default(DateTime))
        {
            return GetConverted(propertyName, defaultValue, v => Convert.ToDateTime(v, CultureInfo.InvariantCulture));
        }

        public double GetValueAsDouble(string propertyName, double defaultValue)
        {
            return GetConverted(propertyName, defaultValue, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        }

        public bool GetValueAsBool(string propertyName, bool defaultValue = false)
        {
            return GetConverted(propertyName, defaultValue, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture));
        }

        public Guid GetValueAsGuid(string propertyName, Guid defaultValue = default(Guid))
        {
            // A stored Guid is returned as it is. Anything else is parsed from its text, and text
            // that does not parse throws FormatException, which GetConverted turns into the
            // default.
            return GetConverted(propertyName, defaultValue, v => v is Guid ? (Guid)v : new Guid(v.ToString()));
        }

        /// <summary>
        /// Shared by the typed getters. Missing, deleted or null values give the default, and so
        /// does a conversion that throws FormatException or InvalidCastException. Other exceptions
        /// reach the caller. Example: "abc" read as int returns the default, while "99999999999"
        /// throws OverflowException out of Convert.ToInt32.
        /// </summary>
        private T GetConverted<T>(string propertyName, T defaultValue, Func<object, T> convert)
        {
            var value = GetValue(propertyName);
            if (value == null)
                return defaultValue;
            try
            {
                return convert(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Marks each property present now as read-only; properties added later are not affected.
        /// </summary>
        public virtual void MakeAllPropertiesReadOnly()
        {
            foreach (var property in properties.Values)
            {
                property.IsReadOnly = true;
            }
        }

        /// <summary>
        /// An entry that was only added is removed outright along with its subscription. An entry
        /// that already existed is kept but marked deleted, so the deletion can later be accepted
        /// or rejected. Either way the change is announced, and an unknown name does nothing.
        /// </summary>
        public void DeleteProperty(string propertyName)
        {
            IItemProperty property;
            if (properties.TryGetValue(propertyName, out property))
            {
                if (property.IsAdded)
                {
                    property.PropertyChanged -= property_PropertyChanged;
                    properties.Remove(propertyName);
                }
                else
                {
                    property.IsDeleted = true;
                }
                HandlePropertyValueChanged(property);
            }
        }

        public void DeleteAllProperties()
        {
            // The keys are copied first because DeleteProperty can remove entries while the loop
            // runs.
            foreach (var name in properties.Keys.ToList())
            {
                DeleteProperty(name);
            }
        }

        public IPropertiesCollectionBindableWrapper GetBindableWrapper()
        {
            // Each call returns a new wrapper over this collection.
            return new PropertiesCollectionBindableWrapper(this);
        }

        public override void AcceptLocalChanges()
        {
            // Deleted entries are removed for good first; they are copied to a list so the
            // dictionary is not changed during enumeration. Only after that do the remaining
            // properties accept their changes.
            foreach (var deleted in properties.Where(x => x.Value.IsDeleted).ToList())
            {
                deleted.Value.PropertyChanged -= property_PropertyChanged;
                properties.Remove(deleted.Key);
            }
            foreach (var property in properties.Values)
            {
                property.AcceptChanges();
            }
            base.AcceptLocalChanges();
        }

        public override void RejectLocalChanges()
        {
            // Entries that were only added are removed. The remaining properties, including those
            // marked deleted, are then asked to reject their changes.
            foreach (var added in properties.Where(x => x.Value.IsAdded).ToList())
            {
                added.Value.PropertyChanged -= property_PropertyChanged;
                properties.Remove(added.Key);
            }
            foreach (var property in properties.Values)
            {
                property.RejectChanges();
            }
            base.RejectLocalChanges();
        }
    }
}
