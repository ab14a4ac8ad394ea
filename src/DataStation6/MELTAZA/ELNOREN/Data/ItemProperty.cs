/*
 * Holds one named value of an item together with a baseline copy, so the value can be accepted or
 * rolled back. Writes go through the Value setter, which checks read-only state, ignores equal
 * values, records the runtime type, marks the property changed and raises notifications.
 * AcceptLocalChanges moves the current value into the baseline, and RejectLocalChanges puts the
 * baseline back; each then hands on to the base class.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A single named value of an information item, with its own change tracking.
    /// </summary>
    public class ItemProperty : Dirtiable, IItemProperty
    {
        private object value;
        private object originalValue;
        /// <summary>
        /// Type of the last non-null value. Setting null keeps the previous type, and a property
        /// never given a non-null value keeps null.
        /// </summary>
        private Type valueType;
        private bool isReadOnly;

        public ItemProperty()
        {
            Persist = true;
        }

        public ItemProperty(string name, object value) : this()
        {
            Name = name;
            this.value = value;
            originalValue = value;
            if (value != null)
                valueType = value.GetType();
        }

        public string Name { get; set; }

        public object Value
        {
            get { return value; }
            set
            {
                if (IsReadOnly && !ForceWritable)
                {
                    throw new InvalidOperationException("Property '" + Name + "' is read-only.");
                }
                // Static Equals handles nulls and boxed values: writing null over null, or a boxed
                // 5 over another boxed 5, changes nothing and raises no events.
                if (!Equals(this.value, value))
                {
                    this.value = value;
                    if (value != null)
                        valueType = value.GetType();
                    // A property still marked added is not also marked changed.
                    if (!IsAdded)
                        IsChanged = true;
                    OnPropertyChanged("Value");
                    OnPropertyChanged("HasValue");
                }
            }
        }

        public Type ValueType
        {
            get { return valueType; }
        }

        public bool Persist { get; set; }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; OnPropertyChanged("IsReadOnly"); OnPropertyChanged("IsWritable"); }
        }

        public bool IsWritable
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        public bool HasValue
        {
            get { return value != null; }
        }

        public bool HasNonEmptyValue
        {
            get { return value != null && value.ToString().Length > 0; }
        }

        public bool ForceWritable { get; set; }

        public int LastAccess { get; set; }

        public override void AcceptLocalChanges()
        {
            originalValue = value;
            base.AcceptLocalChanges();
        }

        public override void RejectLocalChanges()
        {
            // Restores the field directly, bypassing the setter, so no read-only check or
            // notification happens and ValueType is left as it was.
            value = originalValue;
            base.RejectLocalChanges();
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Name + "=" + value;
        }
    }
}
