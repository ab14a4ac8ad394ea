using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A class to make data binding simpler when the source object is not
    /// a DependencyObject (or doesn't implement INotifyPropertyChanged).
    /// When using code such as this:
    ///    <ListBox ItemSource="{Binding Path=AvailableItems, Source=AvailabilityChecker}} />
    /// it forced AvailableItems to be an INotifyPropertyChanged.  This class takes values as 
    /// a dictionary-like indexed property and fires OnPropertyChanged always to force the property
    /// to refresh.
    /// </summary>
    public class AvailabilityBindingWrapper<T> : System.ComponentModel.INotifyPropertyChanged
    {
        private IList<T> availableItems;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public IList<T> AvailableItems
        {
            get { return availableItems; }
            set 
            {
                // Only a new list instance refreshes the screen; changing the current list in
                // place raises nothing.
                if (value != availableItems) 
                {
                    availableItems = value;
                    // An empty name marks every property as changed, so WPF re-reads each indexer
                    // binding at once; naming only AvailableItems would leave them stale.
                    OnPropertyChanged("");
                }
            }
        }


        public bool this[T item]
        {
            // A null list reports every item as unavailable.
            get { return AvailableItems != null && AvailableItems.Contains(item); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
