/*
 * Binding converter that hands values through unchanged in both directions, so the target and
 * source see the same object.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Data
{
    public class ObTaskListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
