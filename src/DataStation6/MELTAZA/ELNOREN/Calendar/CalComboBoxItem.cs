/*
 * Combo box entry for a reminder lead time: it shows the count in one unit followed by the unit
 * text, and keeps the matching interval and unit for callers to read.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace MELTAZA.ELNOREN.Calendar
{
    public class CalComboBoxItem : ComboBoxItem
    {
        private readonly TimeSpan reminderInterval;

        public CalComboBoxItem(TimeSpan reminder, string text)
        {
            EnterReminderDate = false;

            // Stays zero, with Content and the unit left unset, when no branch matches, for
            // example a negative hour count with zero days.
            reminderInterval = TimeSpan.Zero;
            ReminderUnitText = text;

            // Picks the largest nonzero unit and drops the smaller ones; for example, 1 day 6
            // hours gives Content "1 " plus the text, a one-day interval and ReminderUnit.Day.
            if (reminder.Days == 0 && reminder.Hours == 0)
            {
                Content = reminder.Minutes.ToString(CultureInfo.CurrentCulture) + " " + text;

                // One minute is 600,000,000 ticks of 100 ns, so 15 minutes gives 9,000,000,000
                // ticks.
                long ticks = reminder.Minutes*600000000L;
                reminderInterval = new TimeSpan(ticks);

                ReminderUnitValue = ReminderUnit.Minute;
            }

            else if (reminder.Days == 0 && reminder.Hours > 0)
            {
                Content = reminder.Hours.ToString(CultureInfo.CurrentCulture) + " " + text;

                // One hour is 36,000,000,000 ticks.
                long ticks = reminder.Hours*36000000000L;
                reminderInterval = new TimeSpan(ticks);

                ReminderUnitValue = ReminderUnit.Hour;
            }

            else if (reminder.Days > 0)
            {
                Content = reminder.Days.ToString(CultureInfo.CurrentCulture) + " " + text;

                // One day is 864,000,000,000 ticks.
                long ticks = reminder.Days*864000000000L;
                reminderInterval = new TimeSpan(ticks);

                ReminderUnitValue = ReminderUnit.Day;
            }
        }

        /// <summary>
        /// Set to false by the constructor; nothing in this class reads it.
        /// </summary>
        public bool EnterReminderDate { get; set; }

        public TimeSpan ReminderInterval
        {
            get { return reminderInterval; }
        }

        public string ReminderUnitText { get; set; }

        public ReminderUnit ReminderUnitValue { get; set; }
    }
}
