using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A property of an item held in an ObservableNotifiableCollection changed.
    /// </summary>
    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ItemPropertyChangedEventArgs(object item, string propertyName)
            : base(propertyName)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    /// <summary>
    /// An ObservableCollection that also tells when a property of one of its items changes, for
    /// items that implement INotifyPropertyChanged.
    /// </summary>
    public class ObservableNotifiableCollection<T> : ObservableCollection<T>
    {
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset does not list the old items, so every handler is detached and the
                // remaining items get one again.
                foreach (T item in this) Detach(item);
                foreach (T item in this) Attach(item);
            }
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems) Detach(item);
            }
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems) Attach(item);
            }
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (T item in this) Detach(item);
            base.ClearItems();
        }

        void Attach(object item)
        {
            INotifyPropertyChanged notifying = item as INotifyPropertyChanged;
            if (notifying != null)
            {
                notifying.PropertyChanged -= Item_PropertyChanged;
                notifying.PropertyChanged += Item_PropertyChanged;
            }
        }

        void Detach(object item)
        {
            INotifyPropertyChanged notifying = item as INotifyPropertyChanged;
            if (notifying != null) notifying.PropertyChanged -= Item_PropertyChanged;
        }

        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EventHandler<ItemPropertyChangedEventArgs> handler = ItemPropertyChanged;
            if (handler != null) handler(this, new ItemPropertyChangedEventArgs(sender, e.PropertyName));
        }
    }
}
