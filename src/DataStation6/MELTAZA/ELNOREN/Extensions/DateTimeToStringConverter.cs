/*
 * One-way WPF converter that shows a DateTime as its short time string in the current culture and
 * ignores the culture argument. Any other value, null included, throws ArgumentException, and
 * ConvertBack always throws.
 */
using System;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Extensions
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
                return ((DateTime)value).ToShortTimeString();
            else
                throw new ArgumentException("Value should be DateTime type.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
