/*
 * Supplies one ready-made calendar theme for the MindFusion WPF scheduling controls: a single
 * PredefinedTheme instance, reached through the static EvvoDor property, whose read-only overrides
 * return Style objects for items, the list view, month, month range, resource view, timetable and
 * week range parts of the calendar. The static constructor calls InitializeThemeEvvoDor once,
 * before any static member is first used, and the private constructor stops other code from
 * creating more instances. Each style lives in a private field that its override returns as is, so
 * every caller shares the same Style objects. The private helpers at the end build solid and
 * linear gradient brushes from colors, points and offsets, freezing most of them so they cannot be
 * changed afterward.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MindFusion.Scheduling.Wpf;


namespace MELTAZA.ELNOREN.Calendar
    {
    internal sealed partial class PredefinedTheme:Theme
        {
        /// <summary>
        /// Holds the one shared instance that EvvoDor returns; because it is static, every caller
        /// gets the same object and therefore the same Style objects inside it.
        /// </summary>
        private static PredefinedTheme evvoDorTheme;

        /// <summary>
        /// Each Style field below backs the override of the same name and is private with no
        /// setter, so only code inside this class can fill it; a field left unassigned makes its
        /// property return null.
        /// </summary>
        private Style item;
        private Style itemPointedItemStyle;
        private Style itemPointedSelectedItemStyle;
        private Style itemSelectedItemStyle;
        private Style itemStyle;
        private Style listView;
        private Style listViewCellSettings;
        private Style listViewCellSettingsHeaderStyle;
        private Style listViewCellSettingsStyle;
        private Style listViewGroupHeaderStyle;
        private Style listViewHeaderStyle;
        private Style listViewSelectedElementsHeaderStyle;
        private Style listViewSelectedElementsStyle;
        private Style listViewStyle;
        private Style listViewSubHeaderStyle;
        private Style month;
        private Style monthDaySettings;
        private Style monthDaySettingsHeaderStyle;
        private Style monthDaySettingsStyle;
        private Style monthHeaderStyle;
        private Style monthPaddingDaysHeaderStyle;
        private Style monthPaddingDaysStyle;
        private Style monthRange;
        private Style monthRangeHeaderStyle;
        private Style monthRangeStyle;
        private Style monthSelectedElementsHeaderStyle;
        private Style monthSelectedElementsStyle;
        private Style monthStyle;
        private Style monthSubHeaderStyle;
        private Style resourceView;
        private Style resourceViewBottomTimelineSettings;
        private Style resourceViewBottomTimelineSettingsStyle;
        private Style resourceViewCalendarStyle;
        private Style resourceViewCellStyle;
        private Style resourceViewHeaderStyle;
        private Style resourceViewMiddleTimelineSettings;
        private Style resourceViewMiddleTimelineSettingsStyle;
        private Style resourceViewSelectedElementsStyle;
        private Style resourceViewTopTimelineSettings;
        private Style resourceViewTopTimelineSettingsStyle;
        private Style resourceViewWeekendStyle;
        private Style timetable;
        private Style timetableCellStyle;
        private Style timetableHeaderStyle;
        private Style timetableSelectedElementsStyle;
        private Style timetableStyle;
        private Style timetableSubHeaderStyle;
        private Style timetableTimelineStyle;
        private Style timetableWorkTimeCellStyle;
        private Style weekRange;
        private Style weekRangeCellSettings;
        private Style weekRangeCellSettingsHeaderStyle;
        private Style weekRangeCellSettingsStyle;
        private Style weekRangeHeaderStyle;
        private Style weekRangeSelectedElementsHeaderStyle;
        private Style weekRangeSelectedElementsStyle;
        private Style weekRangeStyle;
        private Style weekRangeSubHeaderStyle;


        /// <summary>
        /// The single instance is built once, when the type is first used, so EvvoDor is set
        /// before any caller can read it.
        /// </summary>
        static PredefinedTheme()
            {
            // Runs once per app domain, before the first access to EvvoDor or any other static
            // member; if it throws, the runtime wraps the error in a TypeInitializationException
            // and every later use of this type throws again, so a failure here disables the whole
            // theme.
            InitializeThemeEvvoDor();
            }

        // Hides default constructor of this class
        private PredefinedTheme()
            {
            }

        /// <summary>
        /// Every override from here down only returns its backing field, so reading a property has
        /// no side effects and repeated reads give the very same Style object.
        /// </summary>
        public override Style Item
            {
            get { return item; }
            }

        public override Style ItemPointedItemStyle
            {
            get { return itemPointedItemStyle; }
            }

        public override Style ItemPointedSelectedItemStyle
            {
            get { return itemPointedSelectedItemStyle; }
            }

        public override Style ItemSelectedItemStyle
            {
            get { return itemSelectedItemStyle; }
            }

        public override Style ItemStyle
            {
            get { return itemStyle; }
            }

        public override Style ListView
            {
            get { return listView; }
            }

        public override Style ListViewCellSettings
            {
            get { return listViewCellSettings; }
            }

        public override Style ListViewCellSettingsHeaderStyle
            {
            get { return listViewCellSettingsHeaderStyle; }
            }

        public override Style ListViewCellSettingsStyle
            {
            get { return listViewCellSettingsStyle; }
            }

        public override Style ListViewGroupHeaderStyle
            {
            get { return listViewGroupHeaderStyle; }
            }

        public override Style ListViewHeaderStyle
            {
            get { return listViewHeaderStyle; }
            }

        public override Style ListViewSelectedElementsHeaderStyle
            {
            get { return listViewSelectedElementsHeaderStyle; }
            }

        public override Style ListViewSelectedElementsStyle
            {
            get { return listViewSelectedElementsStyle; }
            }

        public override Style ListViewStyle
            {
            get { return listViewStyle; }
            }

        public override Style ListViewSubHeaderStyle
            {
            get { return listViewSubHeaderStyle; }
            }

        public override Style Month
            {
            get { return month; }
            }

        public override Style MonthDaySettings
            {
            get { return monthDaySettings; }
            }

        public override Style MonthDaySettingsHeaderStyle
            {
            get { return monthDaySettingsHeaderStyle; }
            }

        public override Style MonthDaySettingsStyle
            {
            get { return monthDaySettingsStyle; }
            }

        public override Style MonthHeaderStyle
            {
            get { return monthHeaderStyle; }
            }

        public override Style MonthPaddingDaysHeaderStyle
            {
            get { return monthPaddingDaysHeaderStyle; }
            }

        public override Style MonthPaddingDaysStyle
            {
            get { return monthPaddingDaysStyle; }
            }

        public override Style MonthRange
            {
            get { return monthRange; }
            }

        public override Style MonthRangeHeaderStyle
            {
            get { return monthRangeHeaderStyle; }
            }

        public override Style MonthRangeStyle
            {
            get { return monthRangeStyle; }
            }

        public override Style MonthSelectedElementsHeaderStyle
            {
            get { return monthSelectedElementsHeaderStyle; }
            }

        public override Style MonthSelectedElementsStyle
            {
            get { return monthSelectedElementsStyle; }
            }

        public override Style MonthStyle
            {
            get { return monthStyle; }
            }

        public override Style MonthSubHeaderStyle
            {
            get { return monthSubHeaderStyle; }
            }

        /// <summary>
        /// Static, unlike its neighbours, and typed as the base Theme, so callers see only Theme
        /// members; it returns whatever the static constructor stored in evvoDorTheme.
        /// </summary>
        public static Theme EvvoDor
            {
            get { return evvoDorTheme; }
            }

        public override Style ResourceView
            {
            get { return resourceView; }
            }

        public override Style ResourceViewBottomTimelineSettings
            {
            get { return resourceViewBottomTimelineSettings; }
            }

        public override Style ResourceViewBottomTimelineSettingsStyle
            {
            get { return resourceViewBottomTimelineSettingsStyle; }
            }

        public override Style ResourceViewCalendarStyle
            {
            get { return resourceViewCalendarStyle; }
            }

        public override Style ResourceViewCellStyle
            {
            get { return resourceViewCellStyle; }
            }

        public override Style ResourceViewHeaderStyle
            {
            get { return resourceViewHeaderStyle; }
            }

        public override Style ResourceViewMiddleTimelineSettings
            {
            get { return resourceViewMiddleTimelineSettings; }
            }

        public override Style ResourceViewMiddleTimelineSettingsStyle
            {
            get { return resourceViewMiddleTimelineSettingsStyle; }
            }

        public override Style ResourceViewSelectedElementsStyle
            {
            get { return resourceViewSelectedElementsStyle; }
            }

        public override Style ResourceViewTopTimelineSettings
            {
            get { return resourceViewTopTimelineSettings; }
            }

        public override Style ResourceViewTopTimelineSettingsStyle
            {
            get { return resourceViewTopTimelineSettingsStyle; }
            }

        public override Style ResourceViewWeekendStyle
            {
            get { return resourceViewWeekendStyle; }
            }

        public override Style Timetable
            {
            get { return timetable; }
            }

        public override Style TimetableCellStyle
            {
            get { return timetableCellStyle; }
            }

        public override Style TimetableHeaderStyle
            {
            get { return timetableHeaderStyle; }
            }

        public override Style TimetableSelectedElementsStyle
            {
            get { return timetableSelectedElementsStyle; }
            }

        public override Style TimetableStyle
            {
            get { return timetableStyle; }
            }

        public override Style TimetableSubHeaderStyle
            {
            get { return timetableSubHeaderStyle; }
            }

        public override Style TimetableTimelineStyle
            {
            get { return timetableTimelineStyle; }
            }

        public override Style TimetableWorkTimeCellStyle
            {
            get { return timetableWorkTimeCellStyle; }
            }

        public override Style WeekRange
            {
            get { return weekRange; }
            }

        public override Style WeekRangeCellSettings
            {
            get { return weekRangeCellSettings; }
            }

        public override Style WeekRangeCellSettingsHeaderStyle
            {
            get { return weekRangeCellSettingsHeaderStyle; }
            }

        public override Style WeekRangeCellSettingsStyle
            {
            get { return weekRangeCellSettingsStyle; }
            }

        public override Style WeekRangeHeaderStyle
            {
            get { return weekRangeHeaderStyle; }
            }

        public override Style WeekRangeSelectedElementsHeaderStyle
            {
            get { return weekRangeSelectedElementsHeaderStyle; }
            }

        public override Style WeekRangeSelectedElementsStyle
            {
            get { return weekRangeSelectedElementsStyle; }
            }

        public override Style WeekRangeStyle
            {
            get { return weekRangeStyle; }
            }

        public override Style WeekRangeSubHeaderStyle
            {
            get { return weekRangeSubHeaderStyle; }
            }

        #region Utility methods for creating the gradient brushes for the theme

        /// <summary>
        /// Builds a two-stop gradient from start at offset 0 to end at offset 1, its direction set
        /// by angle in degrees, where 0 runs left to right and 90 top to bottom. Unlike the params
        /// overloads below, it leaves the brush unfrozen, so the caller may still change it.
        /// </summary>
        private static LinearGradientBrush CreateLinearGradientBrush(Color start, Color end, double angle)
            {
            return new LinearGradientBrush(
                new GradientStopCollection
                    {
                        new GradientStop {Color = start, Offset = 0.0},
                        new GradientStop {Color = end, Offset = 1.0}
                    }, angle);
            }

        /// <summary>
        /// Wraps a ready stop collection in a brush whose StartPoint and EndPoint set the
        /// direction; under WPF's default relative mapping, (0,0) to (0,1) runs top to bottom
        /// across the painted area. It does not freeze the brush; the callers below do that.
        /// </summary>
        private static LinearGradientBrush CreateLinearGradientBrush(GradientStopCollection gradient,
                                                                     Point start, Point end)
            {
            return new LinearGradientBrush {GradientStops = gradient, StartPoint = start, EndPoint = end};
            }

        /// <summary>
        /// Spaces the given colors evenly from offset 0 to 1: with three colors the step is
        /// 1.0/(3-1) = 0.5, giving stops at 0, 0.5 and 1.
        /// </summary>
        private static Brush CreateLinearGradientBrush(Point start, Point end, params object[] colors)
            {
            var gradientStops = new GradientStopCollection();

            // With one color the divisor colors.Length - 1 would be 0, so 1.0/0 is infinity and 0
            // times it is NaN; this branch instead gives a single stop at 0, which paints the
            // whole area in that color. An empty array reaches colors[0] and throws
            // IndexOutOfRangeException.
            if (colors.Length > 1)
                {
                int index = 0;
                // The foreach casts each object to Color, so every argument must be a boxed Color;
                // anything else throws InvalidCastException, as does the cast in the single-color
                // branch.
                foreach (Color color in colors)
                    {
                    gradientStops.Add(new GradientStop
                        {Color = color, Offset = index*(1.0/(colors.Length - 1))});
                    index++;
                    }
                }
            else
                gradientStops.Add(new GradientStop {Color = (Color) colors[0], Offset = 0.0});

            var brush = CreateLinearGradientBrush(gradientStops, start, end);
            // Freezing makes the brush read-only, lets it be used from any thread and spares WPF
            // from tracking changes to it; any later attempt to modify it throws
            // InvalidOperationException.
            brush.Freeze();

            return brush;
            }

        /// <summary>
        /// Returns a frozen single-color brush, so the same instance can be held by several styles
        /// and threads at once.
        /// </summary>
        private static Brush CreateSolidBrush(Color color)
            {
            var brush = new SolidColorBrush(color);
            brush.Freeze();

            return brush;
            }

        /// <summary>
        /// Takes colors and offsets in alternating pairs, so stops need not be evenly spaced:
        /// (Colors.White, 0.0, Colors.Gray, 0.3, Colors.Black, 1.0) gives stops at 0, 0.3 and 1.
        /// Each offset must be a boxed double; a boxed int such as 1 fails the unboxing cast with
        /// InvalidCastException, so write 1.0.
        /// </summary>
        private static Brush CreateUnevenGradient(Point start, Point end, params object[] colors)
            {
            var mergedGradient = new GradientStopCollection();

            // A lone argument is taken as one color at offset 0; with an odd count above one the
            // last color has no offset, and colors[i + 1] throws IndexOutOfRangeException.
            if (colors.Length > 1)
                {
                // Stepping by two keeps colors[i] as the color and colors[i + 1] as its offset;
                // stops are added in argument order with offsets exactly as passed.
                for (int i = 0; i < colors.Length; i += 2)
                    {
                    mergedGradient.Add(new GradientStop
                        {Color = (Color) colors[i], Offset = (double) colors[i + 1]});
                    }
                }
            else
                mergedGradient.Add(new GradientStop {Color = (Color) colors[0], Offset = 0.0});

            var gradient = CreateLinearGradientBrush(mergedGradient, start, end);
            // Frozen like the evenly spaced version, so the returned brush cannot be edited
            // afterward and may be shared freely.
            gradient.Freeze();

            return gradient;
            }

        #endregion
        }
    }
