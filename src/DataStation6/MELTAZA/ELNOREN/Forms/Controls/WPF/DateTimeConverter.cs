/*
 * Converts a DateTime to its full ToString text in the current culture, and parses text back.
 * Parse failures and non-string input yield null.
 */
using System;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string convertedValue = null;
            if (value is DateTime)
            {
                // Unlike DateConverter, DateTime.MinValue is formatted here too rather than shown
                // as blank.
                convertedValue = ((DateTime)value).ToString();
            }
            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dvalue = value as string;
            if (dvalue != null)
            {
                var result = DateTime.MinValue;
                if (DateTime.TryParse(dvalue, out result))
                {
                    return result;
                }
                return null;
            }
            return null;
        }
    }
}
