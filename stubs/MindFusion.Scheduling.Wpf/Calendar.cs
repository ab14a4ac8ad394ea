// Stand-in for the MindFusion.Scheduling.Wpf Calendar view (no package registry serves it): a plain
// WPF control with the members the calendar parts (010 CalAppointmentPresenter, 015 CalUICtrl) use.
// It lists the days of the shown range, each followed by its items, selects a clicked day, raises the
// item and date events for clicks and keys, and checks reminders on a timer; the drawing of the
// vendor's day, week, month and resource views is left out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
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
            list.ItemStringFormat = "D";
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
        /// <summary>
        /// ItemCreating, ItemCreated, ItemModifying, ItemModified and the three in-place edit
        /// events are declared but never raised in this stub, because the list offers no creating,
        /// moving, resizing or in-place editing; the library raises them when the user does these
        /// things in a view.
        /// </summary>
        public event EventHandler<ItemConfirmEventArgs> ItemCreating;
        public event EventHandler<ItemEventArgs> ItemCreated;
        public event EventHandler<ItemEventArgs> ItemDeleted;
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
        /// <summary>
        /// Setting EndDate does not refresh the list in this stub, so a new range shows only after
        /// Date, CurrentView or Schedule is set, the control loads, or the items change; the
        /// library redraws the view.
        /// </summary>
        public DateTime EndDate { get; set; }
        public CalendarView CurrentView { get { return currentView; } set { currentView = value; Refresh(); } }
        /// <summary>
        /// GroupType is only stored in this stub, and the list never groups by resources or
        /// contacts, whereas in the library it sets how the views group their items.
        /// </summary>
        public GroupType GroupType { get; set; }
        public bool AllowInplaceCreate { get; set; }
        public bool AllowInplaceEdit { get; set; }
        public bool DisableReminders { get; set; }
        public TimeSpan RemindersCheckInterval { get { return reminderTimer.Interval; } set { reminderTimer.Interval = value; } }
        public Type InteractiveItemType { get; set; }
        public CultureInfo Culture { get; set; }
        public DateTimeFormatInfo DateTimeFormat { get; set; }
        public DayOfWeek FirstWeekendDay { get; set; }
        /// <summary>
        /// VScrollPos and HScrollPos are only stored in this stub and do not scroll the list, while
        /// in the library they set the view's scroll positions.
        /// </summary>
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

        /// <summary>Lists each shown day (a DateTime row) followed by the items that start on it.</summary>
        void Refresh()
        {
            DateTime from, to;
            GetVisibleRange(out from, out to);
            List<Item> items = new List<Item>(Schedule.GetAllItems(from, to));
            items.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            List<object> rows = new List<object>();
            for (DateTime day = from; day < to; day = day.AddDays(1))
            {
                rows.Add(day);
                rows.AddRange(items.FindAll(i => i.StartTime.Date == day || (day == from && i.StartTime < from)));
            }
            list.ItemsSource = rows;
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
            foreach (Item item in list.SelectedItems.OfType<Item>()) ItemSelection.Add(item);
            if (ItemSelectionComplete != null) ItemSelectionComplete(this, EventArgs.Empty);
        }

        /// <summary>A click on an item raises ItemClick; a click on a day selects the day, as a click on
        /// a cell of the vendor's views selects the cell, and raises DateClick.</summary>
        void List_MouseDown(object sender, MouseButtonEventArgs e)
        {
            clicks = e.ClickCount;
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            object row = source != null ? source.DataContext : null;
            Selection.Reset();
            if (row is Item)
            {
                if (ItemClick != null) ItemClick(this, new ItemMouseEventArgs((Item)row, clicks, e.LeftButton));
            }
            else if (row is DateTime)
            {
                Selection.Ranges.Add((DateTime)row);
                // The resource is always null in this stub, since the list has no resource rows;
                // in the library's resource view, DateClick carries the resource of the clicked
                // row.
                if (DateClick != null) DateClick(this, new ResourceDateEventArgs((DateTime)row, null, clicks, e.LeftButton));
            }
        }

        /// <summary>Delete removes the selected items.</summary>
        void List_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete) return;
            foreach (Item item in new List<Item>(ItemSelection))
            {
                Item master = item.Recurrence != null ? item.Recurrence.Master : item;
                if (item.RecurrenceState == RecurrenceState.Occurrence) item.Recurrence.MarkException(item, true);
                else Schedule.Items.Remove(master);
                if (ItemDeleted != null) ItemDeleted(this, new ItemEventArgs(item));
            }
            Refresh();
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
