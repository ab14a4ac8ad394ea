/*
 * WPF IValueConverter whose Convert and ConvertBack both throw NotImplementedException, so a
 * binding using it gets no value in either direction.
 */
using System;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Extensions
{
    public class ItemSelectedToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
