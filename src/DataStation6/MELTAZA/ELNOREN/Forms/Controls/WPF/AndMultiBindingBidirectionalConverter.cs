/*
 * Combines several bound values into one boolean AND, and on the way back sends the edited value
 * to the first binding only.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class AndMultiBindingBidirectionalConverter : IMultiValueConverter
    {
        /// <summary>
        /// Values that are not bool are skipped, so {true, "x", false} gives false and an empty
        /// array gives true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool val = true;
            foreach (var value in values)
            {
                if (value is bool)
                {
                    val &= (bool)value;
                }
            }

            return val;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                    CultureInfo culture)
        {
            // Every slot after the first stays null. The array needs at least one target type, or
            // the assignment to index 0 fails.
            object[] values = new object[targetTypes.Count()];
            values[0] = value;
            return values;
        }
    }
}
