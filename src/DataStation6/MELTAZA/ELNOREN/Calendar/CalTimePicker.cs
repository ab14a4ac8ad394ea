/*
 * A time-of-day picker built on an editable WPF ComboBox whose list offers quarter-hour times.
 * Both a picked item and text typed before focus is lost go through TakeText, which parses the
 * text and sets SelectedTime. That setter rewrites the shown text and raises TimeChanged only when
 * the value differs. The updating flag keeps the text it writes from being parsed again.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// The time a CalTimePicker shows.
    /// </summary>
    public class CalTime : EventArgs
    {
        public CalTime(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; private set; }
    }

    /// <summary>
    /// Picks a time of day: an editable list of times in quarter-hour steps. SelectedTime keeps the
    /// date it was given; only its time of day changes.
    /// </summary>
    public class CalTimePicker : ComboBox
    {
        DateTime selectedTime = DateTime.Today;
        bool updating;

        public CalTimePicker()
        {
            IsEditable = true;
            // 96 entries, 00:00 to 23:45, in the current culture's short time format.
            for (int minutes = 0; minutes < 24 * 60; minutes += 15)
            {
                Items.Add(DateTime.Today.AddMinutes(minutes).ToString("t", CultureInfo.CurrentCulture));
            }
            SelectionChanged += (s, e) => TakeText(SelectedItem as string);
            LostFocus += (s, e) => TakeText(Text);
        }

        public event EventHandler<CalTime> TimeChanged;
        /// <summary>
        /// Hides ComboBox.DropDownClosed so listeners get the selected time; OnDropDownClosed
        /// raises it after the base handling.
        /// </summary>
        public new event EventHandler<CalTime> DropDownClosed;

        public DateTime SelectedTime
        {
            get { return selectedTime; }
            set
            {
                bool changed = selectedTime != value;
                selectedTime = value;
                updating = true;
                Text = value.ToString("t", CultureInfo.CurrentCulture);
                updating = false;
                if (changed && TimeChanged != null) TimeChanged(this, new CalTime(value));
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (DropDownClosed != null) DropDownClosed(this, new CalTime(selectedTime));
        }

        void TakeText(string text)
        {
            DateTime parsed;
            if (updating || string.IsNullOrEmpty(text)) return;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out parsed))
            {
                // Only the parsed time of day is used: a date at 09:00 with "14:30" typed becomes
                // the same date at 14:30; text that does not parse changes nothing.
                SelectedTime = selectedTime.Date + parsed.TimeOfDay;
            }
        }
    }
}
