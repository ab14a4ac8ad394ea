/*
 * WPF value converter that turns text using '&' access-key markers into WPF's '_' form, keeping
 * "&&" as a literal ampersand; a null value becomes an empty string.
 */
using System;
using System.Windows.Data;


namespace MELTAZA.ELNOREN.Data
{
    public class MenuItemAmpersandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retval = "";
            if (value != null)
            {
                retval = value.ToString();
                // The doubled ampersand is swapped for a placeholder first so the single-'&'
                // replacement cannot touch it. Example: "Save && &Exit" becomes "Save & _Exit".
                retval = retval.Replace("&&", "#DOUBLEAMP#");
                retval = retval.Replace("&", "_");
                retval = retval.Replace("#DOUBLEAMP#", "&");
            }
            return retval;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the value unchanged and does not undo the conversion.
            return value;
        }
    }
}
