// Stand-in for the settings and style holders of MindFusion.Scheduling.Wpf (the typed parts the
// calendar reads and writes; Settings.Generated.cs holds the properties its theme sets). Each holder
// is a FrameworkElement only so that a Style can target it. Written from the callers.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace MindFusion.Scheduling.Wpf
{
    /// <summary>The look of one part of a view.</summary>
    public partial class CalendarStyle : FrameworkElement
    {
        public System.Windows.Media.Brush Background { get { return (System.Windows.Media.Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
    }

    public partial class CellSettings : FrameworkElement
    {
        public CellSettings() { CalendarStyle = new CalendarStyle(); }
        public CalendarStyle CalendarStyle { get; private set; }
    }

    public partial class ItemSettings : FrameworkElement
    {
        public ItemSettings() { CalendarStyle = new CalendarStyle(); }
        public CalendarStyle CalendarStyle { get; private set; }
    }

    public partial class ListViewSettings : FrameworkElement
    {
    }

    public partial class MonthRangeSettings : FrameworkElement
    {
    }

    public partial class WeekRangeSettings : FrameworkElement
    {
    }

    public partial class MonthSettings : FrameworkElement
    {
        public MonthSettings()
        {
            CalendarStyle = new CalendarStyle();
            HeaderStyle = new CalendarStyle();
            DaySettings = new CellSettings();
        }
        public CalendarStyle CalendarStyle { get; private set; }
        public CalendarStyle HeaderStyle { get; private set; }
        public CellSettings DaySettings { get; private set; }
    }

    public partial class TimelineSettings : FrameworkElement
    {
        public System.Windows.Media.Brush NowFillBrush { get { return (System.Windows.Media.Brush)GetValue(NowFillBrushProperty); } set { SetValue(NowFillBrushProperty, value); } }
    }

    public partial class TimetableSettings : FrameworkElement
    {
        public TimetableSettings()
        {
            CalendarStyle = new CalendarStyle();
            Dates = new ObservableCollection<DateTime>();
            WorkTimeStartHour = 8;
            WorkTimeEndHour = 17;
            CellTime = TimeSpan.FromMinutes(30);
        }
        public CalendarStyle CalendarStyle { get; private set; }
        /// <summary>The days the timetable shows, in order.</summary>
        public ObservableCollection<DateTime> Dates { get; private set; }
    }

    public enum ResourceViewStyle { Flat }

    public partial class ResourceViewSettings : FrameworkElement
    {
        public ResourceViewSettings()
        {
            CalendarStyle = new CalendarStyle();
            CellStyle = new CalendarStyle();
            TopTimelineSettings = new TimelineSettings { Unit = TimeUnit.Month, UnitCount = 1 };
            MiddleTimelineSettings = new TimelineSettings { Unit = TimeUnit.Week, UnitCount = 1 };
            BottomTimelineSettings = new TimelineSettings { Unit = TimeUnit.Day, UnitCount = 1 };
            Timelines = 1;
        }
        public CalendarStyle CalendarStyle { get; private set; }
        public CalendarStyle CellStyle { get; private set; }
        public TimelineSettings TopTimelineSettings { get; private set; }
        public TimelineSettings MiddleTimelineSettings { get; private set; }
        public TimelineSettings BottomTimelineSettings { get; private set; }
        /// <summary>How many of the timelines (bottom, middle, top) show.</summary>
        public int Timelines { get { return (int)GetValue(TimelinesProperty); } set { SetValue(TimelinesProperty, value); } }
        public bool GroupRowHeader { get; set; }
        public ResourceViewStyle ViewStyle { get { return (ResourceViewStyle)GetValue(ViewStyleProperty); } set { SetValue(ViewStyleProperty, value); } }
    }
}
