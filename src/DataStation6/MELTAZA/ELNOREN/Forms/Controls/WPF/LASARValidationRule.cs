/*
 * Validates and formats text typed as LASAR values. After spaces are removed and letters are
 * upper-cased, only digits, L, R and hyphens are allowed, and a value with any digit must start
 * with a single L or a single R and not mix the two. Validate reports failures as
 * OBValidationErrorInfo objects carrying the configured ValidityStatus. FormatLASARContent runs
 * the same check before inserting a space after the first character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class LASARValidationRule : ValidationRule
    {
        /// <summary>
        /// Null skips the required-value check, and only true lets a missing value fail.
        /// </summary>
        public bool? RequiresValue { get; set; }

        public ValidityStatus StatusStringInvalid { get; set; }

        public ValidityStatus StatusIfNoValue { get; set; }

        public LASARValidationRule()
        {
            // Both failure kinds report DataSourceMismatch until a caller or binding sets them.
            this.StatusIfNoValue = ValidityStatus.DataSourceMismatch;
            this.StatusStringInvalid = ValidityStatus.DataSourceMismatch;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null here, so it counts as missing, and
            // otherwise the content check accepts it.
            string boxValue = value as string;

            if (RequiresValue != null)
            {
                // An empty string is not null, so it passes this check, and the content check also
                // accepts it.
                if (RequiresValue == true && boxValue == null)
                {
                    OBValidationErrorInfo info = new OBValidationErrorInfo()
                    {
                        NoValueProvided = true,
                        ErrorDescription = "Requires a value",
                        ValidityStatus = this.StatusIfNoValue
                    };

                    return new ValidationResult(false, info);
                }
            }

            if (!CheckLASARContent(boxValue))
                return new ValidationResult(false, new OBValidationErrorInfo()
                {
                    OutOfRange = true,
                    ErrorDescription = "String is Invalid for LASAR",
                    ValidityStatus = this.StatusStringInvalid
                });


            return new ValidationResult(true, null);
        }

        private static bool CheckLASARContent(string boxValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(boxValue))
                {
                    boxValue = boxValue.Replace(" ", "");

                    // A value made only of spaces ends up empty here and is accepted.
                    if (boxValue.ToCharArray().Count() == 0)
                        return true;

                    boxValue = boxValue.ToUpper();
                    List<string> possChar = new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "L", "R", "-" };

                    // Strings with no digit, such as "LR" or "--", skip all the L/R rules below
                    // and are accepted.
                    Boolean numExists = false;
                    for (int i = 0; i < (boxValue.ToCharArray().Count()); i++)
                    {
                        char c = boxValue.ToCharArray()[i];
                        if (!possChar.Contains(c.ToString()))
                        {
                            return false;
                        }
                        else
                        {
                            if (!numExists)
                                if (Char.IsNumber(c))
                                    numExists = true;
                        }
                    }

                    // Example: "r 12" becomes "R12", which has R but no L, starts with R and has
                    // one R, so it passes. "12" has neither letter and fails, "L1R" has both and
                    // fails, and "1R" fails because R is not first.
                    if (numExists)
                    {
                        if (boxValue.Contains("R") && !boxValue.Contains("L"))
                        {
                            if (boxValue.ToCharArray()[0].ToString() != "R")
                                return false;

                            if (boxValue.Count(f => f == 'R') > 1)
                                return false;
                        }
                        if (boxValue.Contains("L") && !boxValue.Contains("R"))
                        {
                            if (boxValue.ToCharArray()[0].ToString() != "L")
                                return false;

                            if (boxValue.Count(f => f == 'L') > 1)
                                return false;
                        }
                        else
                        {
                            if (boxValue.Contains("R") && boxValue.Contains("L"))
                                return false;

                            if (!boxValue.Contains("R") && !boxValue.Contains("L"))
                                return false;
                        }

                        return true;
                    }
                    return true;
                }
                return true;
            }
            catch
            {
                // Any exception during the check is reported as invalid content.
                return false;
            }
        }

        public static string FormatLASARContent(string boxValue)
        {
            // Only non-blank values that pass the content check are rewritten. All others come
            // back unchanged, with their original spaces and case.
            if (!string.IsNullOrEmpty(boxValue) && boxValue.Replace(" ", "").Length > 0 && CheckLASARContent(boxValue))
            {
                boxValue = boxValue.Replace(" ", "");
                boxValue = boxValue.ToUpper();
                // Example: "l -5" becomes "L-5" and then "L -5".
                boxValue = boxValue.Insert(1, " ");
                return boxValue;
            }
            else
            {
                return boxValue;
            }
        }

    }
}
