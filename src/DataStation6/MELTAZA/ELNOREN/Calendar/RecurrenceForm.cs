/*
 * A code-built dialog for editing an appointment's recurrence. Each input sits in a horizontal
 * row, and the rows are stacked in one vertical panel. The caller passes in the times and any
 * existing pattern through SetRecurrence or SetDates, then shows the dialog. On OK, TakeInput
 * parses the text fields and replaces Recurrence with a newly built object. Captions and the error
 * message go through Translate, which raises RequestTranslation.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MindFusion.Scheduling;
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Edits the recurrence of an appointment: the pattern (every n days, weeks on chosen days,
    /// months or years), how the series ends, and the times of the appointment. OK gives true with
    /// Recurrence, StartTime and EndTime set; Remove and Cancel give false.
    /// </summary>
    public class RecurrenceForm : Window
    {
        readonly ComboBox cboPattern = new ComboBox();
        readonly TextBox textInterval = new TextBox { Width = 50 };
        /// <summary>
        /// Box d stands for bit 1 &lt;&lt; d of DaysOfWeek and for day d of DayOfWeek, where 0 is
        /// Sunday.
        /// </summary>
        readonly CheckBox[] checkDays = new CheckBox[7];
        readonly RadioButton radioNever = new RadioButton { GroupName = "end", IsChecked = true };
        readonly RadioButton radioCount = new RadioButton { GroupName = "end" };
        readonly RadioButton radioDate = new RadioButton { GroupName = "end" };
        readonly TextBox textCount = new TextBox { Width = 50, Text = "10" };
        readonly DatePicker endDatePicker = new DatePicker();
        readonly DatePicker startDatePicker = new DatePicker();
        readonly TextBox textStart = new TextBox { Width = 80 };
        readonly TextBox textEnd = new TextBox { Width = 80 };
        readonly Button buttonOk = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(4) };
        readonly Button buttonCancel = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(4) };
        readonly Button buttonRemove = new Button { Content = "Remove", Width = 80, Margin = new Thickness(4) };
        readonly Label labelPattern = new Label { Content = "Recurs" };
        readonly Label labelInterval = new Label { Content = "Every" };
        readonly Label labelEnd = new Label { Content = "End" };
        readonly Label labelTime = new Label { Content = "Time" };

        public RecurrenceForm()
        {
            Title = "Recurrence";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            // The standard short-time pattern. SetDates reads it, so it must be set before
            // SetDates runs.
            TimeFormat = "t";
            foreach (RecurrencePattern pattern in Enum.GetValues(typeof(RecurrencePattern))) cboPattern.Items.Add(pattern);
            // Index 1 is the second enum value, which a new recurrence starts with.
            cboPattern.SelectedIndex = 1;

            StackPanel days = new StackPanel { Orientation = Orientation.Horizontal };
            for (int d = 0; d < 7; d++)
            {
                // AbbreviatedDayNames begins with Sunday, like DayOfWeek, so SetDates can tick box
                // (int)start.DayOfWeek.
                checkDays[d] = new CheckBox { Content = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[d], Margin = new Thickness(2) };
                days.Children.Add(checkDays[d]);
            }
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(Row(labelTime, startDatePicker, textStart, new Label { Content = "-" }, textEnd));
            panel.Children.Add(Row(labelPattern, cboPattern, labelInterval, textInterval));
            panel.Children.Add(days);
            panel.Children.Add(Row(labelEnd, radioNever, radioCount, textCount, radioDate, endDatePicker));
            panel.Children.Add(Row(buttonOk, buttonCancel, buttonRemove));
            radioNever.Content = "Never";
            radioCount.Content = "After";
            radioDate.Content = "By";
            Content = panel;

            // When input fails to parse, DialogResult stays unset and the window remains open for
            // correction.
            buttonOk.Click += (s, e) => { if (TakeInput()) DialogResult = true; };
            // Cancel leaves Recurrence as SetRecurrence stored it, while Remove clears it. A
            // caller can tell the two apart after a false result by checking whether Recurrence is
            // null.
            buttonRemove.Click += (s, e) => { Recurrence = null; DialogResult = false; };
        }

        /// <summary>
        /// A handler may set args.Text. With no handler, or an empty text, the default English text
        /// is used.
        /// </summary>
        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        public Recurrence Recurrence { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        /// <summary>Format of the times shown, as for DateTime.ToString.</summary>
        public string TimeFormat { get; set; }

        /// <summary>
        /// Shows the given pattern (a copy is edited) and the appointment's times.
        /// </summary>
        public void SetRecurrence(Recurrence recurrence, DateTime start, DateTime end)
        {
            SetDates(start, end);
            if (recurrence == null) return;
            Recurrence = (Recurrence)recurrence.Clone();
            cboPattern.SelectedItem = recurrence.Pattern;
            // Keeps the shown interval at 1 or more, matching the check in TakeInput. For example,
            // a stored 0 is shown as 1.
            textInterval.Text = Math.Max(1, recurrence.Interval).ToString(CultureInfo.CurrentCulture);
            // Example: a mask of 34 (bits 1 and 5) ticks the boxes for Monday and Friday.
            for (int d = 0; d < 7; d++) checkDays[d].IsChecked = ((int)recurrence.DaysOfWeek & (1 << d)) != 0;
            radioCount.IsChecked = recurrence.RecurrenceEnd == RecurrenceEnd.NumOccurrences;
            radioDate.IsChecked = recurrence.RecurrenceEnd == RecurrenceEnd.EndDate;
            radioNever.IsChecked = recurrence.RecurrenceEnd == RecurrenceEnd.Never;
            textCount.Text = recurrence.Occurrences.ToString(CultureInfo.CurrentCulture);
            // For other ends the date picker keeps whatever it showed before.
            if (recurrence.RecurrenceEnd == RecurrenceEnd.EndDate) endDatePicker.SelectedDate = recurrence.EndDate;
        }

        public void SetDates(DateTime start, DateTime end)
        {
            StartTime = start;
            EndTime = end;
            startDatePicker.SelectedDate = start.Date;
            textStart.Text = start.ToString(TimeFormat, CultureInfo.CurrentCulture);
            textEnd.Text = end.ToString(TimeFormat, CultureInfo.CurrentCulture);
            // Gives a new series an interval of 1, without overwriting a value already entered.
            if (string.IsNullOrEmpty(textInterval.Text)) textInterval.Text = "1";
            // With no pattern loaded yet, the appointment's own weekday is the default.
            if (Recurrence == null) checkDays[(int)start.DayOfWeek].IsChecked = true;
        }

        public void EnableRemoveButton(bool enable)
        {
            buttonRemove.IsEnabled = enable;
        }

        public void SetTranslations()
        {
            // Every text is sent with ID -1, so handlers can only match on the default text passed
            // in.
            Title = Translate(-1, Title);
            labelPattern.Content = Translate(-1, (string)labelPattern.Content);
            labelInterval.Content = Translate(-1, (string)labelInterval.Content);
            labelEnd.Content = Translate(-1, (string)labelEnd.Content);
            labelTime.Content = Translate(-1, (string)labelTime.Content);
            buttonCancel.Content = Translate(-1, (string)buttonCancel.Content);
            buttonRemove.Content = Translate(-1, (string)buttonRemove.Content);
        }

        /// <summary>
        /// Reads the input into Recurrence and the times; false, with a message, when a value does
        /// not read.
        /// </summary>
        private bool TakeInput()
        {
            int interval, count = 0;
            DateTime startTime, endTime;
            // If no date is picked, the day of the stored StartTime is used instead.
            DateTime day = startDatePicker.SelectedDate ?? StartTime.Date;
            // The count is checked only when "After" is chosen. With NoCurrentDateDefault, a
            // time-only entry parses onto the date 1/1/0001, and only its TimeOfDay is used below.
            if (!int.TryParse(textInterval.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out interval) || interval < 1 ||
                (radioCount.IsChecked == true && (!int.TryParse(textCount.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out count) || count < 1)) ||
                !DateTime.TryParse(textStart.Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out startTime) ||
                !DateTime.TryParse(textEnd.Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out endTime))
            {
                MessageBox.Show(this, Translate(-1, "Please check the values."), Title);
                return false;
            }
            StartTime = day + startTime.TimeOfDay;
            EndTime = day + endTime.TimeOfDay;
            // An end earlier than the start is taken to cross midnight. For example, 22:00 to
            // 01:00 ends at 01:00 on the next day.
            if (EndTime < StartTime) EndTime = EndTime.AddDays(1);

            Recurrence recurrence = new Recurrence();
            recurrence.Pattern = (RecurrencePattern)cboPattern.SelectedItem;
            recurrence.Interval = interval;
            DaysOfWeek days = DaysOfWeek.None;
            for (int d = 0; d < 7; d++) if (checkDays[d].IsChecked == true) days |= (DaysOfWeek)(1 << d);
            recurrence.DaysOfWeek = days;
            // Monthly and yearly patterns take their day and month from the start. For example, a
            // start on 15 March gives DayOfMonth 15 and MonthOfYear 3.
            recurrence.DayOfMonth = StartTime.Day;
            recurrence.MonthOfYear = StartTime.Month;
            // If "By" is chosen without a date, the end falls back to Never.
            recurrence.RecurrenceEnd = radioCount.IsChecked == true ? RecurrenceEnd.NumOccurrences
                : radioDate.IsChecked == true && endDatePicker.SelectedDate != null ? RecurrenceEnd.EndDate : RecurrenceEnd.Never;
            // The count stays 0 unless "After" was chosen and parsed.
            recurrence.Occurrences = count;
            if (recurrence.RecurrenceEnd == RecurrenceEnd.EndDate) recurrence.EndDate = endDatePicker.SelectedDate.Value;
            Recurrence = recurrence;
            return true;
        }

        private string Translate(int textId, string defaultText)
        {
            CalTranslationEventArgs args = new CalTranslationEventArgs(textId, defaultText);
            if (RequestTranslation != null) RequestTranslation(this, args);
            // An empty reply from a handler counts as no translation.
            return string.IsNullOrEmpty(args.Text) ? defaultText : args.Text;
        }

        /// <summary>
        /// Lays the given elements out left to right, in the order given, with a small vertical gap
        /// between rows.
        /// </summary>
        private static StackPanel Row(params UIElement[] children)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            foreach (UIElement child in children) row.Children.Add(child);
            return row;
        }
    }
}
