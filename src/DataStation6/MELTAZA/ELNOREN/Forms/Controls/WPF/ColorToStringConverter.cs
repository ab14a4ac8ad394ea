/*
 * Turns a colour string into a WPF Color for display and turns a Color back into a string. Null,
 * non-string, empty or unparseable input all yield white, so a bad value still shows a colour.
 */
namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    [ValueConversion(typeof(Color), typeof(string))]
    public class ColorToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ColorConverter col = new ColorConverter();
            if (value == null || !(value is string))
            {
                return Colors.White;
            }
            if (string.IsNullOrEmpty((string)value))
            {
                return Colors.White;
            }

            try
            {
                // For example, "#FF0000" gives opaque red. Any exception thrown while parsing is
                // caught below and also gives white.
                return col.ConvertFrom(value);
            }
            catch (Exception)
            {
                return Colors.White;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ColorConverter col = new ColorConverter();
            // Produces the ARGB hex form, so Colors.Red comes back as "#FFFF0000" rather than as
            // the shorter input.
            return col.ConvertToString(value);
        }

        #endregion
    }
}
