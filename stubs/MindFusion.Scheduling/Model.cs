// Stand-in for the MindFusion.Scheduling model (Item, Appointment, resources, contacts, locations,
// reminders and their collections), which no package registry serves. Own code written from what
// the calendar parts (004, 008-015) call; the model does real work: items notify their changes,
// collections keep their owner, and reminders compute when they are due.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MindFusion.Scheduling
{
    /// <summary>The place of an item in a recurrence. The calendar names the state of an item that
    /// is no occurrence of a series both NotRecurring and NotOccurrence.</summary>
    public enum RecurrenceState
    {
        NotRecurring = 0,
        NotOccurrence = NotRecurring,
        Master,
        Occurrence,
        Exception
    }

    /// <summary>Base class of everything a schedule holds.</summary>
    public class Item : INotifyPropertyChanged
    {
        string id = Guid.NewGuid().ToString("N");
        string headerText = string.Empty;
        string descriptionText = string.Empty;
        string details = string.Empty;
        DateTime startTime;
        DateTime endTime;
        bool allDayEvent;
        bool allowChangeStart = true;
        bool allowChangeEnd = true;
        bool allowMove = true;
        bool locked;
        bool visible = true;
        int priority;
        object tag;
        Task task;
        Location location;
        Reminder reminder;
        Recurrence recurrence;
        internal Recurrence occurrenceOf;
        internal bool isException;
        internal DateTime occurrenceDate;

        public Item()
        {
            Resources = new ResourceCollection<Resource>();
            Contacts = new ResourceCollection<Contact>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Schedule Schedule { get; internal set; }
        public ResourceCollection<Resource> Resources { get; private set; }
        public ResourceCollection<Contact> Contacts { get; private set; }

        public string Id { get { return id; } set { Set(ref id, value, "Id"); } }
        public string HeaderText { get { return headerText; } set { Set(ref headerText, value, "HeaderText"); } }
        /// <summary>The subject of an item is its header text.</summary>
        public string Subject { get { return HeaderText; } set { HeaderText = value; } }
        public string DescriptionText { get { return descriptionText; } set { Set(ref descriptionText, value, "DescriptionText"); } }
        public string Details { get { return details; } set { Set(ref details, value, "Details"); } }
        public virtual DateTime StartTime { get { return startTime; } set { Set(ref startTime, value, "StartTime"); } }
        public virtual DateTime EndTime { get { return endTime; } set { Set(ref endTime, value, "EndTime"); } }
        public TimeSpan Duration { get { return EndTime - StartTime; } }
        public bool AllDayEvent { get { return allDayEvent; } set { Set(ref allDayEvent, value, "AllDayEvent"); } }
        public bool AllowChangeStart { get { return allowChangeStart; } set { Set(ref allowChangeStart, value, "AllowChangeStart"); } }
        public bool AllowChangeEnd { get { return allowChangeEnd; } set { Set(ref allowChangeEnd, value, "AllowChangeEnd"); } }
        public bool AllowMove { get { return allowMove; } set { Set(ref allowMove, value, "AllowMove"); } }
        public bool Locked { get { return locked; } set { Set(ref locked, value, "Locked"); } }
        public bool Visible { get { return visible; } set { Set(ref visible, value, "Visible"); } }
        public int Priority { get { return priority; } set { Set(ref priority, value, "Priority"); } }
        public object Tag { get { return tag; } set { Set(ref tag, value, "Tag"); } }
        public Task Task { get { return task; } set { Set(ref task, value, "Task"); } }
        public Location Location { get { return location; } set { Set(ref location, value, "Location"); } }
        public Reminder Reminder { get { return reminder; } set { Set(ref reminder, value, "Reminder"); } }

        /// <summary>The series this item belongs to: the own one of a master, the master's one of an
        /// occurrence or exception. Setting it makes this item the master of the pattern; set on an
        /// occurrence, it is set on the master.</summary>
        public Recurrence Recurrence
        {
            get { return occurrenceOf ?? recurrence; }
            set
            {
                if (occurrenceOf != null)
                {
                    if (occurrenceOf.Master != null) occurrenceOf.Master.Recurrence = value;
                    return;
                }
                if (recurrence != null && recurrence != value) recurrence.Master = null;
                if (value != null) value.Master = this;
                Set(ref recurrence, value, "Recurrence");
            }
        }

        public RecurrenceState RecurrenceState
        {
            get
            {
                if (occurrenceOf != null) return isException ? RecurrenceState.Exception : RecurrenceState.Occurrence;
                return recurrence != null ? RecurrenceState.Master : RecurrenceState.NotRecurring;
            }
        }

        /// <summary>The start the occurrence had in the series before it was changed.</summary>
        public DateTime OccurrenceDate { get { return occurrenceOf != null ? occurrenceDate : StartTime; } }

        /// <summary>A member-wise copy: resources and contacts are shared, the recurrence is not.</summary>
        public virtual object Clone()
        {
            Item copy = (Item)Activator.CreateInstance(GetType());
            copy.CopyFrom(this, false);
            copy.id = Guid.NewGuid().ToString("N");
            return copy;
        }

        /// <summary>Copies the values without change notification.</summary>
        internal void CopyFrom(Item source, bool keepId)
        {
            if (keepId) id = source.id;
            headerText = source.headerText; descriptionText = source.descriptionText; details = source.details;
            startTime = source.startTime; endTime = source.endTime; allDayEvent = source.allDayEvent;
            allowChangeStart = source.allowChangeStart; allowChangeEnd = source.allowChangeEnd; allowMove = source.allowMove;
            locked = source.locked; visible = source.visible; priority = source.priority; tag = source.tag;
            task = source.task; location = source.location; reminder = source.reminder;
            Resources.Clear();
            foreach (Resource r in source.Resources) Resources.Add(r);
            Contacts.Clear();
            foreach (Contact c in source.Contacts) Contacts.Add(c);
        }

        internal void SetTimes(DateTime start, DateTime end)
        {
            startTime = start;
            endTime = end;
        }

        internal void SetTexts(string header, string description)
        {
            headerText = header;
            descriptionText = description;
        }

        /// <summary>True when the item lies in the range: it starts no later than the range ends and
        /// ends after the range starts.</summary>
        public bool Intersects(DateTime from, DateTime to)
        {
            return StartTime <= to && EndTime > from;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            NotifyPropertyChanged(name);
        }

        public override string ToString()
        {
            return HeaderText;
        }
    }

    public class Appointment : Item
    {
    }

    /// <summary>Something an item uses or takes place with: a room, a car, a person.</summary>
    public class Resource : INotifyPropertyChanged
    {
        string name = string.Empty;
        string id = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get { return name; } set { if (name != value) { name = value; Changed("Name"); } } }
        public string Id { get { return id; } set { if (id != value) { id = value; Changed("Id"); } } }
        public object Tag { get; set; }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A person taking part in an item.</summary>
    public class Contact : Resource
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(FirstName) ? LastName : LastName + ", " + FirstName;
        }
    }

    public class Location : Resource
    {
        public string Address { get; set; }
    }

    public class Task : Resource
    {
    }

    /// <summary>An ordered list of resources that tells of each change.</summary>
    public class ResourceCollection<T> : ObservableCollection<T> where T : Resource
    {
        public T this[string id]
        {
            get
            {
                foreach (T resource in this)
                {
                    if (resource.Id == id) return resource;
                }
                return null;
            }
        }
    }

    /// <summary>The items of a schedule; adding an item makes the schedule its owner.</summary>
    public class ItemCollection : Collection<Item>
    {
        readonly Schedule owner;

        public ItemCollection() { }

        internal ItemCollection(Schedule owner)
        {
            this.owner = owner;
        }

        public event EventHandler<ItemEventArgs> ItemAdded;
        public event EventHandler<ItemEventArgs> ItemRemoved;

        protected override void InsertItem(int index, Item item)
        {
            if (item == null) throw new ArgumentNullException("item");
            base.InsertItem(index, item);
            if (owner != null) item.Schedule = owner;
            if (ItemAdded != null) ItemAdded(this, new ItemEventArgs(item));
        }

        protected override void RemoveItem(int index)
        {
            Item item = this[index];
            base.RemoveItem(index);
            if (owner != null && item.Schedule == owner) item.Schedule = null;
            if (ItemRemoved != null) ItemRemoved(this, new ItemEventArgs(item));
        }

        protected override void ClearItems()
        {
            List<Item> removed = new List<Item>(this);
            base.ClearItems();
            foreach (Item item in removed)
            {
                if (owner != null && item.Schedule == owner) item.Schedule = null;
                if (ItemRemoved != null) ItemRemoved(this, new ItemEventArgs(item));
            }
        }
    }

    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(Item item)
        {
            Item = item;
        }

        public Item Item { get; private set; }
    }

    /// <summary>What a reminder does and from which time it counts.</summary>
    public enum ReminderType
    {
        NoReminder,
        DisplayMessage,
        Leading,
        Absolute
    }

    /// <summary>A reminder of an item. Absolute counts back from Time; the others from the start of
    /// the item; NoReminder never comes due.</summary>
    public class Reminder
    {
        /// <summary>The longest time a reminder may come before its item.</summary>
        public static readonly TimeSpan MaxInterval = TimeSpan.FromDays(14);

        public Reminder()
        {
            Type = ReminderType.Leading;
            TimeInterval = TimeSpan.FromMinutes(15);
        }

        public string Message { get; set; }
        public bool PlaySound { get; set; }
        public string SoundFileName { get; set; }
        public DateTime Time { get; set; }
        public TimeSpan TimeInterval { get; set; }
        public ReminderType Type { get; set; }

        /// <summary>When the reminder of the item comes due, or null when it never does.</summary>
        public DateTime? GetDueTime(Item item)
        {
            switch (Type)
            {
                case ReminderType.NoReminder:
                    return null;
                case ReminderType.Absolute:
                    return Time - TimeInterval;
                default:
                    return item.StartTime - TimeInterval;
            }
        }
    }
}
