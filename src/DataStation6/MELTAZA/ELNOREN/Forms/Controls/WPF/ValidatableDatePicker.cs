/*
 * Adds two bindable properties to the standard date picker, a nullable date Value and a Fieldname
 * string. Both bind two-way by default, so a plain binding writes changes back to its source.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class ValidatableDatePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty FieldnameProperty;

        static ValidatableDatePicker()
        {
            // Value defaults to null and Fieldname to an empty string. This class does not tie
            // Value to the inherited SelectedDate.
            ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(ValidatableDatePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            FieldnameProperty = DependencyProperty.Register("Fieldname", typeof(string), typeof(ValidatableDatePicker), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Fieldname
        {
            get { return (string)GetValue(FieldnameProperty); }
            set { SetValue(FieldnameProperty, value); }
        }
    }
}
