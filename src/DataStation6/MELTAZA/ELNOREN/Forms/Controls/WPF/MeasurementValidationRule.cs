using System;
using System.Globalization;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Checks a measurement: present when RequiresValue is true, a number, and within Minimum and
    /// Maximum where they are set.
    /// </summary>
    public class MeasurementValidationRule : ValidationRule
    {
        public int? Minimum { get; set; }
        public int? Maximum { get; set; }
        public bool? RequiresValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null and whitespace count as empty. Empty passes unless RequiresValue is true; a
            // null RequiresValue means not required.
            string text = value == null ? null : Convert.ToString(value, cultureInfo);
            if (string.IsNullOrWhiteSpace(text))
            {
                if (RequiresValue == true)
                    return new ValidationResult(false, "Requires a value");
                return ValidationResult.ValidResult;
            }

            double number;
            // Parsed with the binding's culture, so the decimal separator follows it. Thousands
            // separators are rejected because NumberStyles.Float leaves them out.
            if (!double.TryParse(text, NumberStyles.Float, cultureInfo, out number))
                return new ValidationResult(false, "Not a number");
            // Bounds are inclusive. For example, with Minimum 10, the value 9.5 fails and 10
            // passes.
            if ((Minimum.HasValue && number < Minimum.Value) || (Maximum.HasValue && number > Maximum.Value))
                return new ValidationResult(false, "Out of range");
            return ValidationResult.ValidResult;
        }
    }

    /// <summary>A text that must not be empty.</summary>
    public class SimpleValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Values that are not strings count as empty.
            if (string.IsNullOrWhiteSpace(value as string))
                return new ValidationResult(false, "Requires a value");
            return ValidationResult.ValidResult;
        }
    }

    /// <summary>A side that must be chosen (left or right).</summary>
    public class SideValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null and values of other types fail, as does unknown.
            if (!(value is MELTAZA.ELNOREN.Side) || (MELTAZA.ELNOREN.Side)value == MELTAZA.ELNOREN.Side.unknown)
                return new ValidationResult(false, "Requires a side");
            return ValidationResult.ValidResult;
        }
    }
}
