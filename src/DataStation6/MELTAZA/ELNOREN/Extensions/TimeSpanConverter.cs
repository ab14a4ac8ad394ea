/*
 * WPF converter that shows a TimeSpan as hh:mm and anything else as empty text, and parses text
 * back with TimeSpan.Parse, which throws on bad input. Days are dropped: 25 hours displays as
 * 01:00.
 */
using System;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Extensions
{
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is TimeSpan))
                return string.Empty;

            var dt = (TimeSpan)value;
            return string.Format("{0:hh\\:mm}", dt);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return TimeSpan.Parse(value.ToString());
        }
    }
}
