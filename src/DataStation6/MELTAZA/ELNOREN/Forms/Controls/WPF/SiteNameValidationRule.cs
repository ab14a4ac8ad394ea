/*
 * Accepts a site name only when it is a non-empty string made entirely of ASCII letters and
 * digits.
 */
namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Globalization;

    public class SiteNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;
            if (!string.IsNullOrEmpty(text))
            {
                // Anchored at both ends: "Site1" passes, while "Site-1" and "Site 1" fail. Null,
                // empty and non-string input fail with the same message.
                if (Regex.IsMatch(text, @"^[a-zA-Z0-9]+$"))
                {
                    return new ValidationResult(true, null);
                }
            }
            return new ValidationResult(false, "Please enter a valid site name.");
        }
    }
}
