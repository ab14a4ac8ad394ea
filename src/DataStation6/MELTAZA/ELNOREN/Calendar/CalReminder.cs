/*
 * Copies a scheduling Reminder's fields to and from six REM_-prefixed properties on an information
 * item. Update writes them, with TimeInterval as a tick count and Type as its enum name. Load
 * reverses this: it rebuilds the TimeSpan from the ticks and maps the name back to a ReminderType.
 * Remove deletes the same six keys, so the three key lists must stay in step.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using System;
    using MindFusion.Scheduling;
    using MELTAZA.ELNOREN.Data;
    using MELTAZA.ELNOREN.Tools;

    public static class CalReminder {

        /// <summary>
        /// Both arguments must be non-null. A missing or wrongly typed value becomes the type's
        /// default; for example, a missing REM_TimeInterval gives 0 ticks, so TimeSpan.Zero.
        /// </summary>
        public static void LoadReminderInformation(IInformationItem item, Reminder reminder) {
            reminder.Message = ConvertTo<string>(item.GetValue("REM_Message"));
            reminder.PlaySound = ConvertTo<bool>(item.GetValue("REM_PlaySound"));
            reminder.SoundFileName = ConvertTo<string>(item.GetValue("REM_SoundFileName"));
            reminder.Time = ConvertTo<DateTime>(item.GetValue("REM_Time"));
            reminder.TimeInterval = TimeSpan.FromTicks(ConvertTo<long>(item.GetValue("REM_TimeInterval")));
            reminder.Type = ConvertStringToReminderType(ConvertTo<string>(item.GetValue("REM_Type")));
        }

        public static void RemoveReminderInformationItem(IInformationItem appointmentItem) {
            if (appointmentItem != null) {
                appointmentItem.DeleteProperty("REM_Message");
                appointmentItem.DeleteProperty("REM_PlaySound");
                appointmentItem.DeleteProperty("REM_SoundFileName");
                appointmentItem.DeleteProperty("REM_Time");
                appointmentItem.DeleteProperty("REM_TimeInterval");
                appointmentItem.DeleteProperty("REM_Type");
            }
        }

        public static void UpdateReminderInformationItem(IInformationItem appointmentItem, Reminder reminder) {
            if (appointmentItem != null && reminder != null) {
                appointmentItem.SetValue("REM_Message", reminder.Message);
                appointmentItem.SetValue("REM_PlaySound", reminder.PlaySound);
                appointmentItem.SetValue("REM_SoundFileName", reminder.SoundFileName);
                appointmentItem.SetValue("REM_Time", reminder.Time);
                // Stored as ticks so Load can rebuild it with TimeSpan.FromTicks; for example, 15
                // minutes is stored as 9,000,000,000.
                appointmentItem.SetValue("REM_TimeInterval", reminder.TimeInterval.Ticks);
                // The enum name is written so that ConvertStringToReminderType can parse it back.
                appointmentItem.SetValue("REM_Type", reminder.Type.ToString());
            }
        }

        /// <summary>
        /// Only text that StringUtilities.StrEq matches to "Leading" gives Leading; null, empty or
        /// any other text falls back to Absolute.
        /// </summary>
        static ReminderType ConvertStringToReminderType(string value) {
            var result = ReminderType.Absolute;
            if (!string.IsNullOrEmpty(value) && StringUtilities.StrEq(value, "Leading"))
                result = ReminderType.Leading;
            return result;
        }

        /// <summary>
        /// Returns the value only when it already is a T, with no parsing or widening. A boxed int
        /// read as long, or the string "true" read as bool, yields default(T).
        /// </summary>
        static T ConvertTo<T>(object value) {
            var result = default(T);
            if (value is T)
                result = (T)value;
            return result;
        }
    }
}
