// Stand-in for the settings and style classes of MindFusion.Scheduling.Wpf: the dependency
// properties the calendar theme (013 PredefinedTheme) sets in its styles. Plain holders: the
// stand-in view keeps the values but draws none of them. Written from the callers.
using System;
using System.Windows;

namespace MindFusion.Scheduling.Wpf
{
    public partial class CalendarStyle
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(System.Windows.Media.Brush), typeof(CalendarStyle));
        /// <summary>
        /// Most properties in this file are registered as object with no default value, so any
        /// value is accepted and nothing is converted. This is unlike the library, whose settings
        /// have their own value types.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty BottomBorderBrushProperty = DependencyProperty.Register("BottomBorderBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Register("Effect", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register("FillBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty ForegroundEffectProperty = DependencyProperty.Register("ForegroundEffect", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty LeftBorderBrushProperty = DependencyProperty.Register("LeftBorderBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register("LineBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty RightBorderBrushProperty = DependencyProperty.Register("RightBorderBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty TopBorderBrushProperty = DependencyProperty.Register("TopBorderBrush", typeof(object), typeof(CalendarStyle));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(object), typeof(CalendarStyle));
    }

    public partial class CellSettings
    {
        public static readonly DependencyProperty FirstDayOfMonthFormatProperty = DependencyProperty.Register("FirstDayOfMonthFormat", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty FirstDayOfYearFormatProperty = DependencyProperty.Register("FirstDayOfYearFormat", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty GeneralFormatProperty = DependencyProperty.Register("GeneralFormat", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty HeaderPositionProperty = DependencyProperty.Register("HeaderPosition", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty HeaderSizeProperty = DependencyProperty.Register("HeaderSize", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty RotateHeaderProperty = DependencyProperty.Register("RotateHeader", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty ShowTodayProperty = DependencyProperty.Register("ShowToday", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty TodayBrushProperty = DependencyProperty.Register("TodayBrush", typeof(object), typeof(CellSettings));
        public static readonly DependencyProperty TodayFillBrushProperty = DependencyProperty.Register("TodayFillBrush", typeof(object), typeof(CellSettings));
    }

    public partial class ItemSettings
    {
        public static readonly DependencyProperty CapIncompleteSegmentsProperty = DependencyProperty.Register("CapIncompleteSegments", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty HeaderSizeProperty = DependencyProperty.Register("HeaderSize", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ItemsVisibleProperty = DependencyProperty.Register("ItemsVisible", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty MoveBandSizeProperty = DependencyProperty.Register("MoveBandSize", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ResizeBandSizeProperty = DependencyProperty.Register("ResizeBandSize", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ShowContinuationArrowsProperty = DependencyProperty.Register("ShowContinuationArrows", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ShowItemEffectProperty = DependencyProperty.Register("ShowItemEffect", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ShowRecurrenceExceptionIconsProperty = DependencyProperty.Register("ShowRecurrenceExceptionIcons", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ShowRecurrenceIconsProperty = DependencyProperty.Register("ShowRecurrenceIcons", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty ShowReminderIconsProperty = DependencyProperty.Register("ShowReminderIcons", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(object), typeof(ItemSettings));
        public static readonly DependencyProperty UseExtendedStylesProperty = DependencyProperty.Register("UseExtendedStyles", typeof(object), typeof(ItemSettings));
    }

    public partial class ListViewSettings
    {
        public static readonly DependencyProperty CellUnitsProperty = DependencyProperty.Register("CellUnits", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty EnableSnappingProperty = DependencyProperty.Register("EnableSnapping", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty EnableVirtualItemSpaceProperty = DependencyProperty.Register("EnableVirtualItemSpace", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty EvenWeeksBrushProperty = DependencyProperty.Register("EvenWeeksBrush", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty FreeDragProperty = DependencyProperty.Register("FreeDrag", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty GroupHeaderSizeProperty = DependencyProperty.Register("GroupHeaderSize", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty HeaderSizeProperty = DependencyProperty.Register("HeaderSize", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty HeaderStylesProperty = DependencyProperty.Register("HeaderStyles", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty ItemOrientationProperty = DependencyProperty.Register("ItemOrientation", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty NumberOfCellsProperty = DependencyProperty.Register("NumberOfCells", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty OddWeeksBrushProperty = DependencyProperty.Register("OddWeeksBrush", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty RotateHeaderTextsProperty = DependencyProperty.Register("RotateHeaderTexts", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty ScrollStepProperty = DependencyProperty.Register("ScrollStep", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty ShowGroupHeaderProperty = DependencyProperty.Register("ShowGroupHeader", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty ShowNavigationButtonsProperty = DependencyProperty.Register("ShowNavigationButtons", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty SnapUnitProperty = DependencyProperty.Register("SnapUnit", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty SnapUnitCountProperty = DependencyProperty.Register("SnapUnitCount", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty SubHeaderDivisionsProperty = DependencyProperty.Register("SubHeaderDivisions", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty SubHeaderSizeProperty = DependencyProperty.Register("SubHeaderSize", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty SubTitleFormatProperty = DependencyProperty.Register("SubTitleFormat", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty TitleFormatProperty = DependencyProperty.Register("TitleFormat", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty TotalLaneCountProperty = DependencyProperty.Register("TotalLaneCount", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty VisibleCellsProperty = DependencyProperty.Register("VisibleCells", typeof(object), typeof(ListViewSettings));
        public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register("VisibleColumns", typeof(object), typeof(ListViewSettings));
    }

    public partial class MonthRangeSettings
    {
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register("HeaderHeight", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty HeaderStylesProperty = DependencyProperty.Register("HeaderStyles", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty MonthSpacingProperty = DependencyProperty.Register("MonthSpacing", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty MonthsPerRowProperty = DependencyProperty.Register("MonthsPerRow", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty NumberOfMonthsProperty = DependencyProperty.Register("NumberOfMonths", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty ScrollIntervalProperty = DependencyProperty.Register("ScrollInterval", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty TitleFormatProperty = DependencyProperty.Register("TitleFormat", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty TitleSeparatorProperty = DependencyProperty.Register("TitleSeparator", typeof(object), typeof(MonthRangeSettings));
        public static readonly DependencyProperty VisibleRowsProperty = DependencyProperty.Register("VisibleRows", typeof(object), typeof(MonthRangeSettings));
    }

    public partial class MonthSettings
    {
        public static readonly DependencyProperty CellLayoutProperty = DependencyProperty.Register("CellLayout", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty DayOfWeekFormatProperty = DependencyProperty.Register("DayOfWeekFormat", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty HeaderStylesProperty = DependencyProperty.Register("HeaderStyles", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty LeadingWeekCountProperty = DependencyProperty.Register("LeadingWeekCount", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty MainHeaderHeightProperty = DependencyProperty.Register("MainHeaderHeight", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty RotateWeekHeaderTextsProperty = DependencyProperty.Register("RotateWeekHeaderTexts", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty ShowDayOfWeekProperty = DependencyProperty.Register("ShowDayOfWeek", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty ShowPaddingDaysProperty = DependencyProperty.Register("ShowPaddingDays", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty SubHeaderHeightProperty = DependencyProperty.Register("SubHeaderHeight", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty TitleFormatProperty = DependencyProperty.Register("TitleFormat", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty TrailingWeekCountProperty = DependencyProperty.Register("TrailingWeekCount", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty WeekHeaderFormatProperty = DependencyProperty.Register("WeekHeaderFormat", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty WeekHeaderStyleProperty = DependencyProperty.Register("WeekHeaderStyle", typeof(object), typeof(MonthSettings));
        public static readonly DependencyProperty WeekNumbersHeaderWidthProperty = DependencyProperty.Register("WeekNumbersHeaderWidth", typeof(object), typeof(MonthSettings));
    }

    public partial class ResourceViewSettings
    {
        public static readonly DependencyProperty CellSizeProperty = DependencyProperty.Register("CellSize", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty EnableSnappingProperty = DependencyProperty.Register("EnableSnapping", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty ExpandActiveItemOnProperty = DependencyProperty.Register("ExpandActiveItemOn", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty ExpandableRowsProperty = DependencyProperty.Register("ExpandableRows", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty GroupRowHeaderProperty = DependencyProperty.Register("GroupRowHeader", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty LaneSizeProperty = DependencyProperty.Register("LaneSize", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty MinItemSizeProperty = DependencyProperty.Register("MinItemSize", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty RowHeaderSizeProperty = DependencyProperty.Register("RowHeaderSize", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty RowSizeProperty = DependencyProperty.Register("RowSize", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty ShowPaddingProperty = DependencyProperty.Register("ShowPadding", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty SnapUnitProperty = DependencyProperty.Register("SnapUnit", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty SnapUnitCountProperty = DependencyProperty.Register("SnapUnitCount", typeof(object), typeof(ResourceViewSettings));
        public static readonly DependencyProperty TimelinesProperty = DependencyProperty.Register("Timelines", typeof(int), typeof(ResourceViewSettings));
        public static readonly DependencyProperty ViewStyleProperty = DependencyProperty.Register("ViewStyle", typeof(ResourceViewStyle), typeof(ResourceViewSettings));
    }

    public partial class TimelineSettings
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(TimelineSettings));
        public static readonly DependencyProperty NowBrushProperty = DependencyProperty.Register("NowBrush", typeof(object), typeof(TimelineSettings));
        public static readonly DependencyProperty NowFillBrushProperty = DependencyProperty.Register("NowFillBrush", typeof(System.Windows.Media.Brush), typeof(TimelineSettings));
        public static readonly DependencyProperty ShowCurrentTimeProperty = DependencyProperty.Register("ShowCurrentTime", typeof(object), typeof(TimelineSettings));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(object), typeof(TimelineSettings));
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(TimeUnit), typeof(TimelineSettings));
        public static readonly DependencyProperty UnitCountProperty = DependencyProperty.Register("UnitCount", typeof(int), typeof(TimelineSettings));
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public TimeUnit Unit { get { return (TimeUnit)GetValue(UnitProperty); } set { SetValue(UnitProperty, value); } }
        public int UnitCount { get { return (int)GetValue(UnitCountProperty); } set { SetValue(UnitCountProperty, value); } }
    }

    public partial class TimetableSettings
    {
        public static readonly DependencyProperty CellSizeProperty = DependencyProperty.Register("CellSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty CellTimeProperty = DependencyProperty.Register("CellTime", typeof(TimeSpan), typeof(TimetableSettings));
        public static readonly DependencyProperty ColumnBandSizeProperty = DependencyProperty.Register("ColumnBandSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty DayHeaderMinSizeProperty = DependencyProperty.Register("DayHeaderMinSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty EnableCollisionsProperty = DependencyProperty.Register("EnableCollisions", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty EnableDayItemsProperty = DependencyProperty.Register("EnableDayItems", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty EnableSnappingProperty = DependencyProperty.Register("EnableSnapping", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ExpandActiveItemOnProperty = DependencyProperty.Register("ExpandActiveItemOn", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty GeneralFormatProperty = DependencyProperty.Register("GeneralFormat", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty GroupHoursProperty = DependencyProperty.Register("GroupHours", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty HeaderDateFormatProperty = DependencyProperty.Register("HeaderDateFormat", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ItemOffsetProperty = DependencyProperty.Register("ItemOffset", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty MainHeaderSizeProperty = DependencyProperty.Register("MainHeaderSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty MaxAllDayItemsProperty = DependencyProperty.Register("MaxAllDayItems", typeof(int), typeof(TimetableSettings));
        public static readonly DependencyProperty MinColumnSizeProperty = DependencyProperty.Register("MinColumnSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty MinItemSizeProperty = DependencyProperty.Register("MinItemSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty MinuteFormatProperty = DependencyProperty.Register("MinuteFormat", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty NowBrushProperty = DependencyProperty.Register("NowBrush", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty NowFillBrushProperty = DependencyProperty.Register("NowFillBrush", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty RotateHeaderTextsProperty = DependencyProperty.Register("RotateHeaderTexts", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty RotateTimelineTextsProperty = DependencyProperty.Register("RotateTimelineTexts", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ScrollStepProperty = DependencyProperty.Register("ScrollStep", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty SecondTimelineOffsetProperty = DependencyProperty.Register("SecondTimelineOffset", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty SelectWholeDayOnHeaderClickProperty = DependencyProperty.Register("SelectWholeDayOnHeaderClick", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowAMProperty = DependencyProperty.Register("ShowAM", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowCurrentTimeProperty = DependencyProperty.Register("ShowCurrentTime", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowDayHeaderProperty = DependencyProperty.Register("ShowDayHeader", typeof(bool), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowItemSpansProperty = DependencyProperty.Register("ShowItemSpans", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowMinutesInHourHeadersProperty = DependencyProperty.Register("ShowMinutesInHourHeaders", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowNavigationButtonsProperty = DependencyProperty.Register("ShowNavigationButtons", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowPaddingProperty = DependencyProperty.Register("ShowPadding", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty ShowWorkTimeProperty = DependencyProperty.Register("ShowWorkTime", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty SnapUnitProperty = DependencyProperty.Register("SnapUnit", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty SnapUnitCountProperty = DependencyProperty.Register("SnapUnitCount", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(int), typeof(TimetableSettings));
        public static readonly DependencyProperty SubHeaderSizeProperty = DependencyProperty.Register("SubHeaderSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty TimelineSizeProperty = DependencyProperty.Register("TimelineSize", typeof(object), typeof(TimetableSettings));
        public static readonly DependencyProperty TwelveHourFormatProperty = DependencyProperty.Register("TwelveHourFormat", typeof(bool), typeof(TimetableSettings));
        public static readonly DependencyProperty WorkTimeEndHourProperty = DependencyProperty.Register("WorkTimeEndHour", typeof(int), typeof(TimetableSettings));
        public static readonly DependencyProperty WorkTimeStartHourProperty = DependencyProperty.Register("WorkTimeStartHour", typeof(int), typeof(TimetableSettings));
        public TimeSpan CellTime { get { return (TimeSpan)GetValue(CellTimeProperty); } set { SetValue(CellTimeProperty, value); } }
        public int MaxAllDayItems { get { return (int)GetValue(MaxAllDayItemsProperty); } set { SetValue(MaxAllDayItemsProperty, value); } }
        public bool ShowDayHeader { get { return (bool)GetValue(ShowDayHeaderProperty); } set { SetValue(ShowDayHeaderProperty, value); } }
        public int StartTime { get { return (int)GetValue(StartTimeProperty); } set { SetValue(StartTimeProperty, value); } }
        public bool TwelveHourFormat { get { return (bool)GetValue(TwelveHourFormatProperty); } set { SetValue(TwelveHourFormatProperty, value); } }
        public int WorkTimeEndHour { get { return (int)GetValue(WorkTimeEndHourProperty); } set { SetValue(WorkTimeEndHourProperty, value); } }
        public int WorkTimeStartHour { get { return (int)GetValue(WorkTimeStartHourProperty); } set { SetValue(WorkTimeStartHourProperty, value); } }
    }

    public partial class WeekRangeSettings
    {
        public static readonly DependencyProperty DayNamesHeaderHeightProperty = DependencyProperty.Register("DayNamesHeaderHeight", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty DayOfWeekFormatProperty = DependencyProperty.Register("DayOfWeekFormat", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty EvenMonthsBrushProperty = DependencyProperty.Register("EvenMonthsBrush", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty GroupWeekendsProperty = DependencyProperty.Register("GroupWeekends", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty GroupWeekendsTitleSeparatorProperty = DependencyProperty.Register("GroupWeekendsTitleSeparator", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty OddMonthsBrushProperty = DependencyProperty.Register("OddMonthsBrush", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty ReferenceHeaderHeightProperty = DependencyProperty.Register("ReferenceHeaderHeight", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty ShowDayOfWeekProperty = DependencyProperty.Register("ShowDayOfWeek", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty TimePeriodHeaderHeightProperty = DependencyProperty.Register("TimePeriodHeaderHeight", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty TitleFormatProperty = DependencyProperty.Register("TitleFormat", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty TitleSeparatorProperty = DependencyProperty.Register("TitleSeparator", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty ViewStyleProperty = DependencyProperty.Register("ViewStyle", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register("VisibleColumns", typeof(object), typeof(WeekRangeSettings));
        public static readonly DependencyProperty VisibleRowsProperty = DependencyProperty.Register("VisibleRows", typeof(object), typeof(WeekRangeSettings));
    }

    /// <summary>
    /// In this stub these enums have no members, so only a cast can give a value of them. The
    /// library's enums of these names have named members.
    /// </summary>
    public enum DayOfWeekFormat { }
    public enum ItemAction { }
    public enum ListViewHeaderStyles { }
    public enum MinuteFormat { }
    public enum MonthCellLayout { }
    public enum MonthHeaderStyles { }
    public enum MonthRangeHeaderStyles { }
    public enum MonthWeekHeaderStyle { }
    public enum Position { }
    public enum WeekRangeViewStyle { }
}
