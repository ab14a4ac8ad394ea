/*
 * Formats dates for display and parses edited text back into dates, using the current culture in
 * both directions.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string convertedValue = null;
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // DateTime.MinValue counts as no date and yields null, so an unset date shows as
                // blank. ToShortDateString uses the thread culture, not the culture parameter.
                if (date > DateTime.MinValue)
                {
                    convertedValue = date.ToShortDateString();
                }
            }
            else
            {
                // Strings pass through unchanged; any other type yields null.
                if (value is string)
                {
                    convertedValue = value as string;
                }
            }
            return convertedValue;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dvalue = value as string;
            if (dvalue != null)
            {
                var result = DateTime.MinValue;
                if (DateTime.TryParse(dvalue, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
                {
                    return result;
                }

                // Text that cannot be parsed goes back to the source unchanged rather than as a
                // date, and non-string input yields null.
                return dvalue;
            }

            return dvalue;
        }
    }
}
