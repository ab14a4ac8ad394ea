using System;
using System.Windows.Controls;
using System.Globalization;

namespace MELTAZA.ELNOREN.Calendar
{
    /**
     * Validates a user-entered time value in a calendar setting page to ensure is is valid before it is saved.
     */
    public class CalTimeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            String text = value as String;
            if (!string.IsNullOrEmpty(text))
            {
                TimeSpan someTime;
                if (! TimeSpan.TryParse(text, out someTime))
                {
                    return new ValidationResult(false, "This is not a valid time.");
                }

                // A bare number such as "5" parses as five days, so this check rejects it as well
                // as inputs like "1.02:00".
                if (someTime.Days > 0)  // Ensure time is within the same day.
                {
                    return new ValidationResult(false, "This is not a valid time.");
                }

                return new ValidationResult(true, null);
            }

            // A null or non-string value makes text null, so it is rejected here.
            return new ValidationResult(false, "This is not a valid time.");
        }
    }
}
