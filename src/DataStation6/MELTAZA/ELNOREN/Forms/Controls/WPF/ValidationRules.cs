using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// What a failed validation found: the kind of fault, its text and the validity it gives.
    /// </summary>
    public class OBValidationErrorInfo
    {
        public bool NoValueProvided { get; set; }

        public bool OutOfRange { get; set; }

        public bool InvalidValue { get; set; }

        public string ErrorDescription { get; set; }

        public ValidityStatus ValidityStatus { get; set; }

        public override string ToString()
        {
            return ErrorDescription;
        }
    }

    /// <summary>
    /// A date: empty only when no value is required; text that is no date gives
    /// StatusIfInvalidDate.
    /// </summary>
    public class DateValidationRule : ValidationRule
    {
        public DateValidationRule()
        {
            StatusIfInvalidDate = ValidityStatus.Invalid;
        }

        public bool? RequiresValue { get; set; }

        public ValidityStatus StatusIfInvalidDate { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;
            if (value == null || (text != null && text.Trim().Length == 0))
            {
                return RequiresValue == true
                    ? new ValidationResult(false, new OBValidationErrorInfo { NoValueProvided = true, ErrorDescription = "Requires a value", ValidityStatus = ValidityStatus.Invalid })
                    : ValidationResult.ValidResult;
            }
            DateTime date;
            if (value is DateTime || (text != null && DateTime.TryParse(text, cultureInfo, DateTimeStyles.None, out date)))
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, new OBValidationErrorInfo { InvalidValue = true, ErrorDescription = "Not a date", ValidityStatus = StatusIfInvalidDate });
        }
    }

    /// <summary>
    /// Shows a stored number with a fixed offset (the converter parameter) added, and takes it off
    /// again on the way back.
    /// </summary>
    public class FixedOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            return value != null && double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out number)
                ? (object)(number + System.Convert.ToDouble(parameter, culture)) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            return value != null && double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out number)
                ? (object)(number - System.Convert.ToDouble(parameter, culture)) : value;
        }
    }
}
