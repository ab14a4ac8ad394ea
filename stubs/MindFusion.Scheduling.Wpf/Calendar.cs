// Stand-in for the MindFusion.Scheduling.Wpf Calendar view (no package registry serves it): a plain
// WPF control with the members the calendar parts (010 CalAppointmentPresenter, 015 CalUICtrl) use.
// It lists the items of the shown range, raises the item events for clicks and keys, and checks
// reminders on a timer; the drawing of the vendor's day, week, month and resource views is left out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MindFusion.Scheduling.Wpf
{
    public enum CalendarView { SingleMonth, Month, MonthRange, WeekRange, Timetable, ResourceView, List }

    public enum TimeUnit { Second, Minute, Hour, Day, Week, Month, Year }

    public enum Orientation { Horizontal, Vertical }

    /// <summary>How a view groups its items. The calendar names the resource and contact groupings
    /// both with and without the "GroupBy" prefix.</summary>
    public enum GroupType
    {
        None,
        GroupByResources,
        GroupByContacts,
        GroupByLocations,
        GroupByTasks,
        Resources = GroupByResources,
        Contacts = GroupByContacts
    }

    public class Calendar : Control
    {
        readonly ListBox list = new ListBox();
        readonly DispatcherTimer reminderTimer = new DispatcherTimer();
        DateTime lastReminderCheck = DateTime.Now;
        Schedule schedule = new Schedule();
        DateTime date = DateTime.Today;
        CalendarView currentView = CalendarView.Timetable;
        int clicks;

        public Calendar()
        {
            ItemResources = new ObservableCollection<Resource>();
            ItemContacts = new ObservableCollection<Contact>();
            ItemSelection = new ObservableCollection<Item>();
            Selection = new Selection();
            DateTimeFormat = (DateTimeFormatInfo)CultureInfo.CurrentCulture.DateTimeFormat.Clone();
            Culture = CultureInfo.CurrentCulture;
            FirstWeekendDay = DayOfWeek.Saturday;
            TimetableSettings = new TimetableSettings();
            ResourceViewSettings = new ResourceViewSettings();
            MonthSettings = new MonthSettings();
            ItemSettings = new ItemSettings();
            AllowInplaceCreate = true;
            AllowInplaceEdit = true;
            RemindersCheckInterval = TimeSpan.FromMinutes(1);
            list.SelectionChanged += List_SelectionChanged;
            list.PreviewMouseLeftButtonDown += List_MouseDown;
            list.KeyDown += List_KeyDown;
            AddVisualChild(list);
            reminderTimer.Tick += (s, e) => CheckReminders();
            Loaded += (s, e) => { Refresh(); if (!DisableReminders) reminderTimer.Start(); };
            Unloaded += (s, e) => reminderTimer.Stop();
            Schedule = schedule;
        }

        public event EventHandler<ResourceDateEventArgs> DateClick;
        public event EventHandler<ItemMouseEventArgs> ItemClick;
        public event EventHandler<ItemConfirmEventArgs> ItemCreating;
        public event EventHandler<ItemEventArgs> ItemCreated;
        public event EventHandler<ItemEventArgs> ItemDeleted;
        public event EventHandler<ItemConfirmEventArgs> ItemDeleting;
        public event EventHandler<ItemModifyConfirmEventArgs> ItemModifying;
        public event EventHandler<ItemModifiedEventArgs> ItemModified;
        public event EventHandler ItemSelectionComplete;
        public event EventHandler<ItemConfirmEventArgs> ItemInplaceEditStarting;
        public event EventHandler<ItemEditConfirmEventArgs> ItemInplaceEditEnding;
        public event EventHandler<ItemEventArgs> ItemInplaceEdited;

        public Schedule Schedule
        {
            get { return schedule; }
            set
            {
                schedule.Items.ItemAdded -= Items_Changed;
                schedule.Items.ItemRemoved -= Items_Changed;
                schedule = value ?? new Schedule();
                schedule.Items.ItemAdded += Items_Changed;
                schedule.Items.ItemRemoved += Items_Changed;
                Refresh();
            }
        }

        public DateTime Date { get { return date; } set { date = value; Refresh(); } }
        public DateTime EndDate { get; set; }
        public CalendarView CurrentView { get { return currentView; } set { currentView = value; Refresh(); } }
        public GroupType GroupType { get; set; }
        public bool AllowInplaceCreate { get; set; }
        public bool AllowInplaceEdit { get; set; }
        public bool DisableReminders { get; set; }
        public TimeSpan RemindersCheckInterval { get { return reminderTimer.Interval; } set { reminderTimer.Interval = value; } }
        public Type InteractiveItemType { get; set; }
        public CultureInfo Culture { get; set; }
        public DateTimeFormatInfo DateTimeFormat { get; set; }
        public DayOfWeek FirstWeekendDay { get; set; }
        public double VScrollPos { get; set; }
        public double HScrollPos { get; set; }
        public Selection Selection { get; set; }
        public ObservableCollection<Item> ItemSelection { get; private set; }
        /// <summary>The resources and contacts that the resource view shows as rows.</summary>
        public ObservableCollection<Resource> ItemResources { get; private set; }
        public ObservableCollection<Contact> ItemContacts { get; private set; }
        public TimetableSettings TimetableSettings { get; private set; }
        public ResourceViewSettings ResourceViewSettings { get; set; }
        public MonthSettings MonthSettings { get; private set; }
        public ItemSettings ItemSettings { get; private set; }

        readonly Dictionary<Item, CalendarStyle> itemStyles = new Dictionary<Item, CalendarStyle>();

        public void SetItemStyle(Item item, CalendarStyle style)
        {
            itemStyles[item] = style;
        }

        public void ResetDrag()
        {
            clicks = 0;
        }

        /// <summary>The first and last moment the current view shows.</summary>
        public void GetVisibleRange(out DateTime from, out DateTime to)
        {
            from = Date.Date;
            switch (CurrentView)
            {
                case CalendarView.Timetable:
                    if (TimetableSettings.Dates.Count > 0)
                    {
                        from = TimetableSettings.Dates[0].Date;
                        to = TimetableSettings.Dates[TimetableSettings.Dates.Count - 1].Date.AddDays(1);
                        return;
                    }
                    to = from.AddDays(1);
                    return;
                case CalendarView.Month:
                case CalendarView.SingleMonth:
                    from = new DateTime(from.Year, from.Month, 1);
                    to = from.AddMonths(1);
                    return;
                default:
                    to = EndDate > from ? EndDate : from.AddDays(7);
                    return;
            }
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return list;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            list.Measure(constraint);
            return list.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            list.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        void Refresh()
        {
            DateTime from, to;
            GetVisibleRange(out from, out to);
            List<Item> items = new List<Item>(Schedule.GetAllItems(from, to));
            items.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            list.ItemsSource = items;
        }

        void Items_Changed(object sender, ItemEventArgs e)
        {
            Refresh();
        }

        void CheckReminders()
        {
            DateTime now = DateTime.Now;
            if (!DisableReminders) Schedule.CheckReminders(lastReminderCheck, now);
            lastReminderCheck = now;
        }

        void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ItemSelection.Clear();
            foreach (Item item in list.SelectedItems) ItemSelection.Add(item);
            if (ItemSelectionComplete != null) ItemSelectionComplete(this, EventArgs.Empty);
        }

        void List_MouseDown(object sender, MouseButtonEventArgs e)
        {
            clicks = e.ClickCount;
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            Item item = source != null ? source.DataContext as Item : null;
            if (item != null)
            {
                if (ItemClick != null) ItemClick(this, new ItemMouseEventArgs(item, clicks, e.LeftButton));
            }
            else if (DateClick != null)
            {
                DateClick(this, new ResourceDateEventArgs(Date, null, clicks, e.LeftButton));
            }
        }

        /// <summary>Delete removes the selected items after ItemDeleting allows it.</summary>
        void List_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete) return;
            foreach (Item item in new List<Item>(ItemSelection))
            {
                ItemConfirmEventArgs confirm = new ItemConfirmEventArgs(item);
                if (ItemDeleting != null) ItemDeleting(this, confirm);
                if (!confirm.Confirm) continue;
                Item master = item.Recurrence != null ? item.Recurrence.Master : item;
                if (item.RecurrenceState == RecurrenceState.Occurrence) item.Recurrence.MarkException(item, true);
                else Schedule.Items.Remove(master);
                if (ItemDeleted != null) ItemDeleted(this, new ItemEventArgs(item));
            }
            Refresh();
        }

        /// <summary>Creates an item of InteractiveItemType in the given time, as a drag in the view
        /// would, and raises ItemCreating and ItemCreated.</summary>
        public Item CreateItem(DateTime start, DateTime end)
        {
            Item item = (Item)Activator.CreateInstance(InteractiveItemType ?? typeof(Appointment));
            item.StartTime = start;
            item.EndTime = end;
            ItemConfirmEventArgs confirm = new ItemConfirmEventArgs(item);
            if (ItemCreating != null) ItemCreating(this, confirm);
            if (!confirm.Confirm) return null;
            Schedule.Items.Add(item);
            if (ItemCreated != null) ItemCreated(this, new ItemEventArgs(item));
            return item;
        }

        /// <summary>Moves an item, as a drag in the view would, and raises ItemModifying and
        /// ItemModified.</summary>
        public bool MoveItem(Item item, DateTime newStart)
        {
            ItemModifyConfirmEventArgs confirm = new ItemModifyConfirmEventArgs(item, newStart, newStart + item.Duration);
            if (ItemModifying != null) ItemModifying(this, confirm);
            if (!confirm.Confirm) return false;
            DateTime oldStart = item.StartTime, oldEnd = item.EndTime;
            TimeSpan duration = item.Duration;
            item.StartTime = newStart;
            item.EndTime = newStart + duration;
            if (item.RecurrenceState == RecurrenceState.Occurrence) item.Recurrence.MarkException(item, false);
            if (ItemModified != null) ItemModified(this, new ItemModifiedEventArgs(item, oldStart, oldEnd));
            Refresh();
            return true;
        }
    }

    /// <summary>The selected cells of a view.</summary>
    public class Selection
    {
        public Selection()
        {
            Ranges = new List<DateTime>();
        }

        /// <summary>The start times of the selected cells, in order.</summary>
        public List<DateTime> Ranges { get; private set; }
        /// <summary>The resource or contact row the cells belong to in the resource view.</summary>
        public Resource Resource { get; set; }
        public Contact Contact { get; set; }
        public bool IsEmpty { get { return Ranges.Count == 0; } }

        public void Reset()
        {
            Ranges.Clear();
            Resource = null;
            Contact = null;
        }
    }

    public class ItemConfirmEventArgs : ItemEventArgs
    {
        public ItemConfirmEventArgs(Item item) : base(item) { Confirm = true; }
        public bool Confirm { get; set; }
    }

    public class ItemEditConfirmEventArgs : ItemConfirmEventArgs
    {
        public ItemEditConfirmEventArgs(Item item, string newText) : base(item) { NewText = newText; }
        public string NewText { get; set; }
    }

    public class ItemModifyConfirmEventArgs : ItemConfirmEventArgs
    {
        public ItemModifyConfirmEventArgs(Item item, DateTime newStartTime, DateTime newEndTime) : base(item)
        {
            NewStartTime = newStartTime;
            NewEndTime = newEndTime;
        }
        public DateTime NewStartTime { get; private set; }
        public DateTime NewEndTime { get; private set; }
    }

    public class ItemModifiedEventArgs : ItemEventArgs
    {
        public ItemModifiedEventArgs(Item item, DateTime oldStartTime, DateTime oldEndTime) : base(item)
        {
            OldStartTime = oldStartTime;
            OldEndTime = oldEndTime;
        }
        public DateTime OldStartTime { get; private set; }
        public DateTime OldEndTime { get; private set; }
    }

    public class ItemMouseEventArgs : ItemEventArgs
    {
        public ItemMouseEventArgs(Item item, int clicks, MouseButtonState leftButton) : base(item)
        {
            Clicks = clicks;
            LeftButton = leftButton;
        }
        public int Clicks { get; private set; }
        public MouseButtonState LeftButton { get; private set; }
    }

    public class ResourceDateEventArgs : EventArgs
    {
        public ResourceDateEventArgs(DateTime date, Resource resource, int clicks, MouseButtonState leftButton)
        {
            Date = date;
            Resource = resource;
            Clicks = clicks;
            LeftButton = leftButton;
        }
        public DateTime Date { get; private set; }
        public Resource Resource { get; private set; }
        public int Clicks { get; private set; }
        public MouseButtonState LeftButton { get; private set; }
    }
}
