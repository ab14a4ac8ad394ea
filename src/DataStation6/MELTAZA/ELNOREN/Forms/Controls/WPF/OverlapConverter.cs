/*
 * Converts a bound width into a right margin that is negative by however far the width exceeds a
 * reference width passed as the converter parameter. ConvertBack returns the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF {
	public class OverlapConverter : IValueConverter {

		/// <summary>
		/// The parameter must be a string parsed with the invariant culture, and the value must be
		/// a boxed double. Example: parameter "17" and width 25 give Thickness(0,0,-8,0); a width
		/// of 17 or less gives a zero margin.
		/// </summary>
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var defaultScrollBarWidth = Double.Parse((string)parameter, CultureInfo.InvariantCulture);
			var actualWidth = (double)value;
			var overlap = 0.0;
			if (actualWidth> defaultScrollBarWidth) {
				overlap = actualWidth - defaultScrollBarWidth;
				overlap = -overlap;
			}
			return new System.Windows.Thickness(0, 0, overlap, 0);
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return value;
		}
	}
}
