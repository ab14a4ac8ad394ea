/*
 * Lets the user pick a print date range. The caller reads StartDate and EndDate after DialogResult
 * comes back true.
 */
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for WinPrintDates.xaml
    /// </summary>
    public partial class WinPrintDates : Window
    {
        public WinPrintDates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These properties pass straight through to the date pickers. A null value means no date
        /// is selected.
        /// </summary>
        public DateTime? EndDate
        {
            get { return DatePickerEndDate.SelectedDate; }
            set { DatePickerEndDate.SelectedDate = value; }
        }

        public DateTime? StartDate
        {
            get { return DatePickerStartDate.SelectedDate; }
            set { DatePickerStartDate.SelectedDate = value; }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
