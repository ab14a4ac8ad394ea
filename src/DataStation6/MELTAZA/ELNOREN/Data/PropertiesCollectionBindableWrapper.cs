/*
 * Lets a binding read any property by name without first checking that it exists. The indexer's
 * getter creates a missing entry with a null value through SetValue and returns it. The setter
 * copies the given property's Value into the collection and announces "Item[]", the name WPF
 * bindings use for indexers, so every indexed binding reads again; Refresh sends the same notice
 * on demand.
 */
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Gives bindings indexed access to the properties of a collection; a property that does not
    /// exist yet is created empty when first asked for.
    /// </summary>
    public class PropertiesCollectionBindableWrapper : IPropertiesCollectionBindableWrapper, INotifyPropertyChanged
    {
        public PropertiesCollectionBindableWrapper(IPropertiesCollection propertiesCollection)
        {
            PropertiesCollection = propertiesCollection;
        }

        public IPropertiesCollection PropertiesCollection { get; set; }

        public IItemProperty this[string propertyName]
        {
            get
            {
                IItemProperty property;
                if (!PropertiesCollection.Properties.TryGetValue(propertyName, out property))
                {
                    // Because the entry is created through SetValue, this read throws on a
                    // read-only collection without ForceWritable; on a writable one it raises
                    // change notices.
                    PropertiesCollection.SetValue(propertyName, null);
                    property = PropertiesCollection.Properties[propertyName];
                }
                return property;
            }
            set
            {
                // Only the Value of the passed property is used, and a null property stores null.
                PropertiesCollection.SetValue(propertyName, value == null ? null : value.Value);
                OnPropertyChanged("Item[]");
            }
        }

        public virtual void Refresh()
        {
            OnPropertyChanged("Item[]");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
