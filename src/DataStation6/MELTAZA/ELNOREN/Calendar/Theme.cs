/*
 * Defines the contract for a theme as a set of read-only WPF Style objects. Each covers one part
 * of the list, month, month-range, resource, timetable or week-range views, plus item pointed and
 * selected states. Concrete themes derive from Theme and override every style. EvvoDor is one such
 * subclass, and PredefinedTheme's static field creates the instance that Theme.EvvoDor hands out.
 * Code that reads styles through a Theme reference works with any subclass instance unchanged.
 */
namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Theme holds no instance state, so a theme is nothing but its overrides, and EvvoDor is its
    /// only static member.
    /// </summary>
    public abstract class Theme
    {
        /// <summary>
        /// Returns the shared instance held in PredefinedTheme, so every caller gets the same
        /// object, not a new theme. Reading it first triggers PredefinedTheme's static field
        /// initializer, which constructs EvvoDor. That is safe because Theme has no static state
        /// of its own for that construction to depend on.
        /// </summary>
        public static Theme EvvoDor => PredefinedTheme.EvvoDor;

        /// <summary>
        /// Protected and empty, so only subclasses can create a theme, and each builds its styles
        /// as it needs.
        /// </summary>
        protected Theme()
        {
        }

        /// <summary>
        /// Item group: a base style plus pointed, pointed-selected and selected variants. A getter
        /// runs on every read, so whether the same Style object comes back each time depends on the
        /// subclass.
        /// </summary>
        public abstract System.Windows.Style Item { get; }

        public abstract System.Windows.Style ItemPointedItemStyle { get; }

        public abstract System.Windows.Style ItemPointedSelectedItemStyle { get; }

        public abstract System.Windows.Style ItemSelectedItemStyle { get; }

        public abstract System.Windows.Style ItemStyle { get; }

        /// <summary>
        /// In the ListView, Month and WeekRange groups, a member ending in Settings pairs with a
        /// SettingsStyle and a SettingsHeaderStyle of the same prefix.
        /// </summary>
        public abstract System.Windows.Style ListView { get; }

        public abstract System.Windows.Style ListViewCellSettings { get; }

        public abstract System.Windows.Style ListViewCellSettingsHeaderStyle { get; }

        public abstract System.Windows.Style ListViewCellSettingsStyle { get; }

        public abstract System.Windows.Style ListViewGroupHeaderStyle { get; }

        public abstract System.Windows.Style ListViewHeaderStyle { get; }

        public abstract System.Windows.Style ListViewSelectedElementsHeaderStyle { get; }

        public abstract System.Windows.Style ListViewSelectedElementsStyle { get; }

        public abstract System.Windows.Style ListViewStyle { get; }

        public abstract System.Windows.Style ListViewSubHeaderStyle { get; }

        /// <summary>
        /// Month group; the padding days get their own header and body styles, separate from
        /// MonthHeaderStyle and MonthStyle.
        /// </summary>
        public abstract System.Windows.Style Month { get; }

        public abstract System.Windows.Style MonthDaySettings { get; }

        public abstract System.Windows.Style MonthDaySettingsHeaderStyle { get; }

        public abstract System.Windows.Style MonthDaySettingsStyle { get; }

        public abstract System.Windows.Style MonthHeaderStyle { get; }

        public abstract System.Windows.Style MonthPaddingDaysHeaderStyle { get; }

        public abstract System.Windows.Style MonthPaddingDaysStyle { get; }

        /// <summary>
        /// Members are in alphabetical order, so the MonthRange trio sits inside the Month run,
        /// which resumes at MonthSelectedElementsHeaderStyle.
        /// </summary>
        public abstract System.Windows.Style MonthRange { get; }

        public abstract System.Windows.Style MonthRangeHeaderStyle { get; }

        public abstract System.Windows.Style MonthRangeStyle { get; }

        public abstract System.Windows.Style MonthSelectedElementsHeaderStyle { get; }

        public abstract System.Windows.Style MonthSelectedElementsStyle { get; }

        public abstract System.Windows.Style MonthStyle { get; }

        public abstract System.Windows.Style MonthSubHeaderStyle { get; }

        /// <summary>
        /// ResourceView has Bottom, Middle and Top timeline levels, each a Settings and Style pair
        /// with no header style, plus a separate weekend style.
        /// </summary>
        public abstract System.Windows.Style ResourceView { get; }

        public abstract System.Windows.Style ResourceViewBottomTimelineSettings { get; }

        public abstract System.Windows.Style ResourceViewBottomTimelineSettingsStyle { get; }

        public abstract System.Windows.Style ResourceViewCalendarStyle { get; }

        public abstract System.Windows.Style ResourceViewCellStyle { get; }

        public abstract System.Windows.Style ResourceViewHeaderStyle { get; }

        public abstract System.Windows.Style ResourceViewMiddleTimelineSettings { get; }

        public abstract System.Windows.Style ResourceViewMiddleTimelineSettingsStyle { get; }

        public abstract System.Windows.Style ResourceViewSelectedElementsStyle { get; }

        public abstract System.Windows.Style ResourceViewTopTimelineSettings { get; }

        public abstract System.Windows.Style ResourceViewTopTimelineSettingsStyle { get; }

        public abstract System.Windows.Style ResourceViewWeekendStyle { get; }

        /// <summary>
        /// Timetable has no Settings members, and its work-time cells get their own style beside
        /// TimetableCellStyle.
        /// </summary>
        public abstract System.Windows.Style Timetable { get; }

        public abstract System.Windows.Style TimetableCellStyle { get; }

        public abstract System.Windows.Style TimetableHeaderStyle { get; }

        public abstract System.Windows.Style TimetableSelectedElementsStyle { get; }

        public abstract System.Windows.Style TimetableStyle { get; }

        public abstract System.Windows.Style TimetableSubHeaderStyle { get; }

        public abstract System.Windows.Style TimetableTimelineStyle { get; }

        public abstract System.Windows.Style TimetableWorkTimeCellStyle { get; }

        /// <summary>
        /// WeekRange mirrors ListView's cell-settings triple and selected-elements pair. Any member
        /// added to Theme must be overridden by every non-abstract subclass, or that subclass stops
        /// compiling.
        /// </summary>
        public abstract System.Windows.Style WeekRange { get; }

        public abstract System.Windows.Style WeekRangeCellSettings { get; }

        public abstract System.Windows.Style WeekRangeCellSettingsHeaderStyle { get; }

        public abstract System.Windows.Style WeekRangeCellSettingsStyle { get; }

        public abstract System.Windows.Style WeekRangeHeaderStyle { get; }

        public abstract System.Windows.Style WeekRangeSelectedElementsHeaderStyle { get; }

        public abstract System.Windows.Style WeekRangeSelectedElementsStyle { get; }

        public abstract System.Windows.Style WeekRangeStyle { get; }

        public abstract System.Windows.Style WeekRangeSubHeaderStyle { get; }
    }
}
