/*
 * Builds and shows a print preview of calendar appointments with MindFusion reporting. Preview
 * creates a Report over CalManager's schedule, PrepareReport defines six columns, styles, grouping
 * and the document name and hooks four report events back into this object, then PrintPreview
 * renders the chosen date range. While rendering, the report calls back: report_FilterItem keeps
 * only appointments involving the selected patient, report_QueryText formats dates and durations,
 * and report_QueryStyle can shade long durations. Column headers and titles go through the
 * RequestTranslation event, with built-in English defaults when nobody subscribes. Set StartDate,
 * EndDate, GroupBy and SelectedPatientItem before calling Preview, since they are read during
 * preparation and rendering.
 */
using System;
using System.Windows;
using System.Windows.Media;
//
using MELTAZA.ELNOREN.Extensions;
using MindFusion.Scheduling;
using MindFusion.Scheduling.Reporting;

namespace MELTAZA.ELNOREN.Calendar
{
    #region cal reporting
    //
    public class CalReporting
    {
        /// <summary>
        /// Supplies the schedule being reported; Preview does nothing while its MfSchedule is null.
        /// </summary>
        private readonly CalManager calMng;
        //
        public event EventHandler<CalTranslationEventArgs> RequestTranslation;
        /// <summary>
        /// Treated as the last day included; PrintPreview adds 24 hours, and it is only used when
        /// StartDate is also set.
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Converted to the report's grouping by GroupByDefinition when PrepareReport runs.
        /// </summary>
        public MindFusion.Scheduling.Wpf.GroupType GroupBy { get; set; }
        /// <summary>
        /// When true, report_QueryStyle shades Duration cells of appointments longer than four
        /// hours.
        /// </summary>
        private bool customPaintDuration;
        /// <summary>
        /// When set, the report keeps only appointments whose contacts include this item, and the
        /// document name mentions its FullName.
        /// </summary>
        public CalContactViewableItem SelectedPatientItem { get; set; }
        public DateTime? StartDate { get; set; }
        //
        public CalReporting(CalManager calMng)
        {
            this.calMng = calMng;
        }
        public void Preview()
        {
            if (calMng.MfSchedule != null)
            {
                // A fresh Report per call, so columns and handlers are attached once per report;
                // it must be prepared before PrintPreview renders it.
                report = new Report(calMng.MfSchedule);
                PrepareReport(report);
                PrintPreview(report);
            }
        }
        /// <summary>
        /// Any GroupBy value not listed, including contact grouping, falls back to
        /// ReportGroupType.Contacts.
        /// </summary>
        private ReportGroupType GroupByDefinition()
        {
            ReportGroupType reportGroupType = ReportGroupType.Contacts;
            switch (GroupBy)
            {
                case MindFusion.Scheduling.Wpf.GroupType.None:
                    reportGroupType = ReportGroupType.None;
                    break;
                case MindFusion.Scheduling.Wpf.GroupType.GroupByResources:
                    reportGroupType = ReportGroupType.Resources;
                    break;
                case MindFusion.Scheduling.Wpf.GroupType.GroupByLocations:
                    reportGroupType = ReportGroupType.Locations;
                    break;
                case MindFusion.Scheduling.Wpf.GroupType.GroupByTasks:
                    reportGroupType = ReportGroupType.Tasks;
                    break;
                default:
                    reportGroupType = ReportGroupType.Contacts;
                    break;
            }
            return reportGroupType;
        }
        /// <summary>
        /// Raises RequestTranslation with the text id and default and returns args.Text after the
        /// handlers run; with no subscribers the default comes back unchanged, so id 52 yields
        /// "From".
        /// </summary>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            string result = defaultText;
            if (RequestTranslation != null)
            {
                CalTranslationEventArgs args = new CalTranslationEventArgs(textId, defaultText);
                RequestTranslation(this, args);
                result = args.Text;
            }
            return result;
        }

        private void PrepareReport(Report prepareReport)
        {
            // create report columns and specify their sorting
            ReportColumn reportColumn;
            SolidColorBrush brush1;
            SolidColorBrush brush2;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "HeaderText";
            reportColumn.Header = OnRequestTranslation(49, "HeaderText");
            reportColumn.Width = 50;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "Contacts";
            reportColumn.Header = OnRequestTranslation(21, "Contact");
            reportColumn.Width = 50;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "Resources";
            reportColumn.Header = OnRequestTranslation(55, "Resources");
            reportColumn.Width = 50;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "StartTime";
            reportColumn.Header = OnRequestTranslation(52, "From");
            reportColumn.Width = 40;
            // StartTime and EndTime both sort ascending with the same priority.
            reportColumn.Sort = Sort.Ascending;
            reportColumn.SortPriority = 2;
            // Light lavender row backgrounds alternate between these two shades; each column gets
            // its own brush instances.
            brush1 = new SolidColorBrush(Color.FromArgb(255, 245, 245, 255));
            brush2 = new SolidColorBrush(Color.FromArgb(255, 230, 230, 255));
            reportColumn.ContentStyle.Background = brush1;
            reportColumn.AlternativeContentStyle.Background = brush2;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "EndTime";
            reportColumn.Header = OnRequestTranslation(53, "To");
            reportColumn.Width = 40;
            reportColumn.Sort = Sort.Ascending;
            reportColumn.SortPriority = 2;
            brush1 = new SolidColorBrush(Color.FromArgb(255, 245, 245, 255));
            brush2 = new SolidColorBrush(Color.FromArgb(255, 230, 230, 255));
            reportColumn.ContentStyle.Background = brush1;
            reportColumn.AlternativeContentStyle.Background = brush2;
            //
            reportColumn = prepareReport.CreateColumn();
            reportColumn.Property = "Duration";
            reportColumn.Header = OnRequestTranslation(41, "Duration");
            reportColumn.Width = 20;
            //
            prepareReport.QueryText += new EventHandler<ReportQueryTextEventArgs>(report_QueryText);
            prepareReport.QueryStyle += new EventHandler<ReportQueryStyleEventArgs>(report_QueryStyle);
            prepareReport.FilterItem += new EventHandler<ReportFilterItemEventArgs>(report_FilterItem);
            prepareReport.QueryHeaderText += new EventHandler<ReportQueryHeaderTextEventArgs>(report_QueryHeaderText);
            //
            prepareReport.Options.HeaderStyle.HorizontalContentAlignment = AlignmentX.Left;
            // Vertical gradient (90 degrees) from near-white at the top to silver at the bottom.
            LinearGradientBrush linearGradient = new LinearGradientBrush(
                new GradientStopCollection(new GradientStop[]
                {
                    new GradientStop(Color.FromArgb(255, 240, 240, 240), 0), 
                    new GradientStop(Color.FromArgb(255, 192, 192, 192), 1),
                }
                ), 90.0f);
            prepareReport.Options.HeaderStyle.Background = linearGradient;
            prepareReport.Options.HeaderStyle.TopBorderBrush = Brushes.WhiteSmoke;
            prepareReport.Options.HeaderStyle.TopBorderThickness = 1;
            prepareReport.Options.HeaderStyle.LeftBorderBrush = Brushes.WhiteSmoke;
            prepareReport.Options.HeaderStyle.LeftBorderThickness = 1;
            prepareReport.Options.HeaderStyle.BottomBorderBrush = Brushes.Gray;
            prepareReport.Options.HeaderStyle.BottomBorderThickness = 1;
            prepareReport.Options.HeaderStyle.RightBorderBrush = Brushes.Gray;
            prepareReport.Options.HeaderStyle.RightBorderThickness = 1;
            //
            prepareReport.Options.ContentStyle.LeftBorderBrush = Brushes.WhiteSmoke;
            prepareReport.Options.ContentStyle.LeftBorderThickness = 1;
            prepareReport.Options.ContentStyle.RightBorderBrush = Brushes.LightGray;
            prepareReport.Options.ContentStyle.RightBorderThickness = 1;

            // group header style and grouping
            prepareReport.Options.GroupHeaderStyle.Background = new SolidColorBrush(Colors.LightGray);
            prepareReport.Options.GroupHeaderStyle.HorizontalContentAlignment = AlignmentX.Center;
            prepareReport.Options.AbsoluteColumnWidth = false;
            prepareReport.Options.GroupType = GroupByDefinition();

            // give the report a document name specified in the print preview window
            if (SelectedPatientItem != null)
            {
                string filterString;
                filterString = OnRequestTranslation(10, "Appointment");
                filterString = filterString + " " + OnRequestTranslation(110, "for");
                filterString = filterString + " " + SelectedPatientItem.FullName;
                prepareReport.Options.DocumentName = filterString;
            }
            else
            {
                prepareReport.Options.DocumentName = OnRequestTranslation(10, "Appointment");
            }
            prepareReport.Options.HeaderSpacing = 5;
        }
        private void PrintPreview(Report prieviewReport)
        {
            if (prieviewReport != null)
            {
                // Both dates are required; if either is missing the preview falls back to today. A
                // StartDate and EndDate at midnight give a range ending at the midnight after
                // EndDate, so that last day is covered.
                if ((EndDate != null) && (StartDate != null))
                {
                    prieviewReport.PrintPreview(StartDate.Value, EndDate.Value.AddHours(24), OnRequestTranslation(112, "Preview"));
                }
                else
                {
                    // Today from midnight to the next midnight.
                    prieviewReport.PrintPreview(DateTime.Now.Date, DateTime.Now.Date.AddHours(24), OnRequestTranslation(112, "Preview"));
                }
            }
        }
        /// <summary>
        /// Setting Filter to true hides the item. An appointment is hidden first and shown again as
        /// soon as one of its contacts matches the selected patient by Guid; non-CalAppointment
        /// items and runs with no selected patient keep the report's default.
        /// </summary>
        private void report_FilterItem(object sender, ReportFilterItemEventArgs e)
        {
            if (SelectedPatientItem != null)
            {
                CalAppointment calAppointment;
                calAppointment = e.Item as CalAppointment;
                if (calAppointment != null)
                {
                    e.Filter = true;
                    foreach (Contact contact in calAppointment.Contacts)
                    {
                        CalContact calContact;
                        // The cast throws InvalidCastException if a contact is not a CalContact.
                        calContact = (CalContact)contact;
                        if (calContact.InformationItem.Guid == SelectedPatientItem.InformationItem.Guid)
                        {
                            e.Filter = false;
                            break;
                        }
                    }
                }
            }
        }
        private void report_QueryHeaderText(object sender, ReportQueryHeaderTextEventArgs e)
        {
        }
        private Report report;
        private void report_QueryStyle(object sender, ReportQueryStyleEventArgs e)
        {
            // Only Duration cells are restyled, and only when customPaintDuration is on.
            if (e.Column.Property == "Duration" && this.customPaintDuration)
            {
                TimeSpan timeSpan = e.Item.EndTime - e.Item.StartTime;
                if (timeSpan > TimeSpan.FromHours(4))
                {
                    // The new style replaces the default for that cell; alpha 100 makes the red
                    // translucent. A five-hour appointment is shaded, an exactly four-hour one is
                    // not.
                    e.Style = new ReportStyle();
                    e.Style.Background = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                }
            }
        }
        private void report_QueryText(object sender, ReportQueryTextEventArgs e)
        {
            // Items that are not CalAppointment are formatted as timed appointments.
            bool allDayEvent = false;
            CalAppointment calAppointment;
            calAppointment = e.Item as CalAppointment;
            if (calAppointment != null)
            {
                allDayEvent = calAppointment.AllDayEvent;
            }
            if (allDayEvent == false)
            {
                if (e.Column.Property == "Duration")
                {
                    TimeSpan timeSpan = e.Item.EndTime - e.Item.StartTime;
                    string tsText;
                    // Ninety minutes gives 1.5 total hours, shown as "1.50 hours" with the current
                    // culture's decimal separator.
                    tsText = timeSpan.TotalHours.ToString("#0.00", System.Globalization.CultureInfo.CurrentCulture);
                    e.Representation = tsText + " hours";
                }
                else if (e.Column.Property == "StartTime")
                {
                    // With other characters present "d" is the day of month, so the 7th of March
                    // at 14:05 prints "7, Mar at 14:05", month name per culture.
                    e.Representation = ((DateTime)e.Value).ToString("d, MMM 'at' H:mm", System.Globalization.CultureInfo.CurrentCulture);
                }
                else if (e.Column.Property == "EndTime")
                {
                    e.Representation = ((DateTime)e.Value).ToString("d, MMM 'at' H:mm", System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            else
            {
                // All-day events show dates without times and leave Duration blank.
                if (e.Column.Property == "StartTime")
                {
                    e.Representation = ((DateTime)e.Value).ToString("d, MMM", System.Globalization.CultureInfo.CurrentCulture);
                }
                else if (e.Column.Property == "Duration")
                {
                    e.Representation = string.Empty;
                }
                else if (e.Column.Property == "EndTime")
                {
                    // An all-day event's EndTime lies on the day after its last day, so one day is
                    // subtracted; an EndTime of midnight on the 9th displays the 8th.
                    DateTime startOnDate;
                    startOnDate = e.Item.EndTime.Date;
                    startOnDate = startOnDate.AddDays(-1);
                    e.Representation = startOnDate.ToString("d, MMM", System.Globalization.CultureInfo.CurrentCulture);
                }
            }
        }
    }
    #endregion
}
