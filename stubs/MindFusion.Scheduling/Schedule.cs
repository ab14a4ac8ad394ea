// Stand-in for the MindFusion.Scheduling Schedule (items, resources, range queries with recurrence,
// reminders, item classes), which no package registry serves. Own code written from the callers.
using System;
using System.Collections.Generic;

namespace MindFusion.Scheduling
{
    public class Schedule
    {
        static readonly Dictionary<Type, string> itemClasses = new Dictionary<Type, string>();
        readonly HashSet<string> remindersShown = new HashSet<string>();

        public Schedule()
        {
            Items = new ItemCollection(this);
            Resources = new ResourceCollection<Resource>();
            Contacts = new ResourceCollection<Contact>();
            Locations = new ResourceCollection<Location>();
            Tasks = new ResourceCollection<Task>();
        }

        public event EventHandler<ItemEventArgs> ItemReminderTriggered;

        public ItemCollection Items { get; private set; }
        public ResourceCollection<Resource> Resources { get; private set; }
        public ResourceCollection<Contact> Contacts { get; private set; }
        public ResourceCollection<Location> Locations { get; private set; }
        public ResourceCollection<Task> Tasks { get; private set; }

        /// <summary>Registers an item class under a name (with a format version) for saving.</summary>
        public static void RegisterItemClass(Type itemClass, string name, int version)
        {
            if (!typeof(Item).IsAssignableFrom(itemClass)) throw new ArgumentException("Not an item class: " + itemClass);
            itemClasses[itemClass] = name;
        }

        public static bool IsClassRegistered(Type itemClass)
        {
            return itemClasses.ContainsKey(itemClass);
        }

        public static void UnregisterClass(Type itemClass)
        {
            itemClasses.Remove(itemClass);
        }

        public void Clear()
        {
            Items.Clear();
            Resources.Clear();
            Contacts.Clear();
            Locations.Clear();
            Tasks.Clear();
            remindersShown.Clear();
        }

        /// <summary>Every item that lies in the range (see Item.Intersects): plain items and changed
        /// occurrences as they are, and each series by the occurrences that fall in the range.</summary>
        public ItemCollection GetAllItems(DateTime from, DateTime to)
        {
            ItemCollection result = new ItemCollection();
            foreach (Item item in Items)
            {
                if (item.Recurrence != null && item.RecurrenceState == RecurrenceState.Master)
                {
                    foreach (Item occurrence in item.Recurrence.GetOccurrences(from, to)) result.Add(occurrence);
                }
                else if (item.Intersects(from, to))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>Raises ItemReminderTriggered once for each item whose reminder came due after
        /// <paramref name="since"/> and no later than <paramref name="now"/>.</summary>
        public void CheckReminders(DateTime since, DateTime now)
        {
            foreach (Item item in GetAllItems(since, now + Reminder.MaxInterval))
            {
                if (item.Reminder == null) continue;
                DateTime? due = item.Reminder.GetDueTime(item);
                if (due == null || due.Value > now || due.Value <= since) continue;
                string key = item.Id + "|" + item.StartTime.Ticks;
                if (!remindersShown.Add(key)) continue;
                EventHandler<ItemEventArgs> handler = ItemReminderTriggered;
                if (handler != null) handler(this, new ItemEventArgs(item));
            }
        }
    }
}
