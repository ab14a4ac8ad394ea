using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// A text box for a number: Value is the number the text holds (null when empty or not a
    /// number), and typing takes only what can be part of a number. Fieldname names the data field
    /// the control shows, FixedOffset a constant added for display.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(NumericTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool updating;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Fieldname { get; set; }

        public double FixedOffset { get; set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox box = (NumericTextBox)d;
            if (!box.updating)
            {
                box.updating = true;
                box.Text = e.NewValue == null ? string.Empty : Convert.ToString(e.NewValue, CultureInfo.CurrentCulture);
                box.updating = false;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!updating)
            {
                updating = true;
                double number;
                Value = double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? (object)number : null;
                updating = false;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c) && format.NumberDecimalSeparator.IndexOf(c) < 0 && format.NegativeSign.IndexOf(c) < 0)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
