/*
 * WPF binding converter that negates a boolean in both directions, so converting twice returns the
 * original value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Invert a boolean value
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-Boolean value throws.
            return !(Boolean)value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return !(Boolean)value;
        }
    }
}
