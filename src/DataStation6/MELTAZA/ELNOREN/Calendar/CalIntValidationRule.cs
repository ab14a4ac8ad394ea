using System;
using System.Windows.Controls;
using System.Globalization;

namespace MELTAZA.ELNOREN.Calendar
{
    /**
     * Validation rule that ensure a user entered value for a calendar setting is a whole number.
     */
    public class CalIntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            String text = value as String;
            if (!string.IsNullOrEmpty(text))
            {
                int n;
                // Values outside the int range fail to parse and are rejected. Parsing uses the
                // current thread culture, not cultureInfo.
                if (int.TryParse(text, out n))
                {
                    return new ValidationResult(true, null);
                }

                return new ValidationResult(false, "This is not a valid time.");
            }

            // A value that is not a string, even a boxed int, is also rejected.
            return new ValidationResult(false, "This is not a valid time.");
        }
    }
}
