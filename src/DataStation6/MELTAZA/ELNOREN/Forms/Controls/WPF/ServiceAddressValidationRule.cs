/*
 * Accepts text whose end looks like "name:port" and rejects null, empty and non-string values.
 */
namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;

    public class ServiceAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;
            if (!string.IsNullOrEmpty(text))
            {
                // The pattern is not anchored at the start, so only the tail is checked.
                // "MyServer:10300" passes, "my server:80" passes on its "server:80" tail, and
                // "MyServer:" fails.
                if (Regex.IsMatch(text, @"([A-Za-z0-9\(\)]+):(\d+)$"))
                {
                    return new ValidationResult(true, null);
                }
            }
            return new ValidationResult(false, "Please enter a valid service address, e.g. MyServer:10300");
        }
    }
}
