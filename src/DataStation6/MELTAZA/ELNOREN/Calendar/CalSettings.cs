/*
 * Keeps the calendar's view settings in one dictionary keyed by setting name, whose constructor
 * defaults also fix each setting's type. The typed properties read and write that dictionary; a
 * real change raises PropertyChanged and, while SaveSettingsContinuously is set, goes out through
 * SetSetting. LoadSettings and OnRequestUserSetting put the current or default value into a
 * SettingEventArgs, raise RequestSetting so a handler can replace it, and convert what comes back
 * to the expected type. ToStored and TryFromStored are the shared pair that turns enumerations,
 * time spans and Guids into text and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MindFusion.Scheduling.Wpf;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// The calendar's view settings. They are kept by the host: LoadSettings asks for each one
    /// through RequestSetting, and each change is handed on through SetSetting (at once while
    /// SaveSettingsContinuously is set, else by SaveAllSettings). Enumerations and time spans
    /// travel as text.
    /// </summary>
    public class CalSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the current value of each setting; a key must exist here before its property can
        /// be read or set.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public CalSettings()
        {
            SettingSource = SettingSource.User;
            SaveSettingsContinuously = true;
            values["CurrentView"] = CalendarView.Timetable;
            values["CalendarDateRange"] = DateRange.Week;
            values["CalendarGroupType"] = GroupType.None;
            values["DisableReminders"] = false;
            values["FirstDayOfWeek"] = DayOfWeek.Monday;
            values["FirstWeekendDay"] = DayOfWeek.Saturday;
            values["MaxAllDayItems"] = 4;
            values["RemindersCheckInterval"] = TimeSpan.FromMinutes(1);
            // Today is taken when the object is built, not when the value is read.
            values["SelectedDate"] = DateTime.Today;
            values["WeekDate"] = DateTime.Today;
            values["TwelveHourFormat"] = false;
            values["WorktimeStartHour"] = TimeSpan.FromHours(8);
            values["WorktimeEndHour"] = TimeSpan.FromHours(17);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<SettingEventArgs> RequestSetting;
        public event EventHandler<SettingEventArgs> SetSetting;

        public SettingSource SettingSource { get; set; }
        public bool SaveSettingsContinuously { get; set; }

        public CalendarView CurrentView { get { return Get<CalendarView>("CurrentView"); } set { Set("CurrentView", value); } }
        public DateRange CalendarDateRange { get { return Get<DateRange>("CalendarDateRange"); } set { Set("CalendarDateRange", value); } }
        public GroupType CalendarGroupType { get { return Get<GroupType>("CalendarGroupType"); } set { Set("CalendarGroupType", value); } }
        public bool DisableReminders { get { return Get<bool>("DisableReminders"); } set { Set("DisableReminders", value); } }
        public DayOfWeek FirstDayOfWeek { get { return Get<DayOfWeek>("FirstDayOfWeek"); } set { Set("FirstDayOfWeek", value); } }
        public DayOfWeek FirstWeekendDay { get { return Get<DayOfWeek>("FirstWeekendDay"); } set { Set("FirstWeekendDay", value); } }
        public int MaxAllDayItems { get { return Get<int>("MaxAllDayItems"); } set { Set("MaxAllDayItems", value); } }
        public TimeSpan RemindersCheckInterval { get { return Get<TimeSpan>("RemindersCheckInterval"); } set { Set("RemindersCheckInterval", value); } }
        public DateTime SelectedDate { get { return Get<DateTime>("SelectedDate"); } set { Set("SelectedDate", value); } }
        public DateTime WeekDate { get { return Get<DateTime>("WeekDate"); } set { Set("WeekDate", value); } }
        public bool TwelveHourFormat { get { return Get<bool>("TwelveHourFormat"); } set { Set("TwelveHourFormat", value); } }
        public TimeSpan WorktimeStartHour { get { return Get<TimeSpan>("WorktimeStartHour"); } set { Set("WorktimeStartHour", value); } }
        public TimeSpan WorktimeEndHour { get { return Get<TimeSpan>("WorktimeEndHour"); } set { Set("WorktimeEndHour", value); } }

        /// <summary>
        /// Reads every setting from the host; a setting the host does not hold keeps its value.
        /// </summary>
        public void LoadSettings()
        {
            // Walks a copy of the keys, since values[name] is rewritten inside the loop.
            foreach (string name in new List<string>(values.Keys))
            {
                object current = values[name];
                // The host sees the name with a Cal prefix and the current value as ToStored gives
                // it, e.g. CurrentView goes out as "CalCurrentView" with the text "Timetable".
                SettingEventArgs e = new SettingEventArgs("Cal" + name, ToStored(current), SettingSource);
                if (RequestSetting != null) RequestSetting(this, e);
                object loaded;
                // The target type is the runtime type of the current value; when the returned
                // value is null or cannot be converted, the setting keeps what it had.
                if (TryFromStored(e.SettingValue, current.GetType(), out loaded)) values[name] = loaded;
                // Raised for every setting, changed or not.
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Sends every setting whatever SaveSettingsContinuously says, under the same Cal-prefixed
        /// names.
        /// </summary>
        public void SaveAllSettings()
        {
            foreach (KeyValuePair<string, object> setting in values)
            {
                if (SetSetting != null) SetSetting(this, new SettingEventArgs("Cal" + setting.Key, ToStored(setting.Value), SettingSource));
            }
        }

        /// <summary>
        /// Stores a value among the user's settings at once.
        /// </summary>
        public void OnSetUserSetting(string settingName, object value)
        {
            // The name goes out as given, without the Cal prefix, and the source is always User
            // instead of SettingSource.
            if (SetSetting != null) SetSetting(this, new SettingEventArgs(settingName, ToStored(value), SettingSource.User));
        }

        /// <summary>
        /// Reads a value from the user's settings; the default when there is none of type T.
        /// </summary>
        public T OnRequestUserSetting<T>(string settingName, T defaultValue)
        {
            SettingEventArgs e = new SettingEventArgs(settingName, ToStored(defaultValue), SettingSource.User);
            if (RequestSetting != null) RequestSetting(this, e);
            object value;
            return TryFromStored(e.SettingValue, typeof(T), out value) ? (T)value : defaultValue;
        }

        T Get<T>(string name)
        {
            return (T)values[name];
        }

        void Set(string name, object value)
        {
            // Equals compares the boxed values, so assigning the value already held raises nothing
            // and saves nothing.
            if (Equals(values[name], value)) return;
            values[name] = value;
            OnPropertyChanged(name);
            // With continuous saving off, the change lives only here until SaveAllSettings sends
            // it.
            if (SaveSettingsContinuously && SetSetting != null)
            {
                SetSetting(this, new SettingEventArgs("Cal" + name, ToStored(value), SettingSource));
            }
        }

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        static object ToStored(object value)
        {
            // Enum names and TimeSpan and Guid text do not depend on culture, e.g.
            // TimeSpan.FromHours(8) becomes "08:00:00"; bool, int and DateTime go out as objects.
            return value is Enum || value is TimeSpan || value is Guid ? value.ToString() : value;
        }

        static bool TryFromStored(object stored, Type type, out object value)
        {
            value = null;
            if (stored == null) return false;
            // A value already of the wanted type, such as a DateTime handed back as is, is taken
            // without conversion.
            if (type.IsInstanceOfType(stored))
            {
                value = stored;
                return true;
            }
            string text = stored as string;
            if (text == null) return false;
            try
            {
                // Text is parsed with the type's converter in the invariant culture: "08:00:00"
                // gives eight hours and "Monday" gives DayOfWeek.Monday; a parse error is caught
                // and reported as false.
                value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                return value != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
