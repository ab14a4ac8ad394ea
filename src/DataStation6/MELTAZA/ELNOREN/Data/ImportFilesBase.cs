/*
 * Helpers for import classes that turn loosely typed values into typed ones, mostly through
 * invariant-culture conversion. Bad or missing input generally falls back to a default instead of
 * failing, except in the object overload of StringToObj, where a failed conversion propagates. The
 * helpers hold no shared state and are independent of each other.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    internal class ImportFilesBase
    {
        public ImportFilesBase()
        {
        }

        // converts the value of the specified formated string to its equivalent double-precision floating-point number, single-precision floating-point number,  decimal-number, Integer number or Boolean value.
        protected static T StringToObj<T>(object obj)
        {
            // Any non-string input, including null, leaves default(T), for example 0 for int.
            var temp = default(T);

            if (obj is string)
            {
                var value = (string)obj;

                var temp2 = TypeDescriptor.GetConverter(typeof(T));
                // Unlike the string overload, a failed conversion here is not caught, so the
                // converter's exception reaches the caller.
                temp = (T)temp2.ConvertFromInvariantString(value);
            }

            return temp;
        }

        protected static object GetValue(string objectName, string fieldName, DataView dv)
        {
            object temp = null;

            // DataView.Find matches these keys against the view's sort columns in order, so the
            // view must be sorted on exactly two columns, object name first and field name second.
            object[] findValues = { objectName, fieldName };
            int findIndex = dv.Find(findValues);
            if (findIndex >= 0)
            {
                // The row found must have a "Value" column; when no row matches, null is returned.
                temp = dv[findIndex]["Value"];
            }

            return temp;
        }

        // converts the value of the specified date formated string to its equivalent Date value.
        protected static DateTime ConvertToDateTime(object obj, DateTime defaultValue)
        {
            var temp = defaultValue;
            if (obj is string)
            {
                var value = (string)obj;

                try
                {
                    // Parsing uses the invariant culture, so an ISO-style or US-style date string
                    // parses the same way on every machine.
                    temp = DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // A string that does not parse only writes a console message, and the caller's
                    // default value is returned.
                    Console.WriteLine(ex.Message);
                }
            }

            return temp;
        }

        // converts the value of specified object to its equivalent string representation.
        protected static string ObjToString(object o)
        {
            // Null becomes an empty string rather than null.
            var temp = string.Empty;
            if (o != null)
            {
                var converter = TypeDescriptor.GetConverter(o);
                temp = converter.ConvertToInvariantString(o);
            }

            return temp;
        }

        // converts the value of the specified formated string to its equivalent double-precision floating-point number, single-precision floating-point number,  decimal-number, Integer number or Boolean value.
        protected static T StringToObj<T>(string s)
        {
            var temp = default(T);

            var converter = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                // For example, StringToObj<int>("12") returns 12, while "abc" returns 0 after the
                // message is written.
                temp = (T)converter.ConvertFromInvariantString(s);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return temp;
        }

        protected static string ConvertJobType(string oldJobType)
        {
            var jobType = oldJobType;

            // Matching ignores case, so "tfsocket" also becomes "TF"; any other value, including
            // null, is returned unchanged.
            if (string.Compare("TFSocket", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            { jobType = "TF"; }
            else if (string.Compare("TTSocket", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            { jobType = "TT"; }
            else if (string.Compare("EasySelect", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            { jobType = "ES"; }

            return jobType;
        }

        protected static DeliverablesType ConvertDeliverables(string v)
        {
            var deliverablesType = DeliverablesType.Unspecified;

            // Null, empty or unrecognised text all give Unspecified.
            if (!string.IsNullOrEmpty(v))
            {
                if (StringUtilities.StrEq(v, "custom"))
                {
                    deliverablesType = DeliverablesType.Custom;
                }
                else if (StringUtilities.StrEq(v, "offTheShelf"))
                {
                    deliverablesType = DeliverablesType.OffTheShelf;
                }
            }

            return deliverablesType;
        }

        protected Guid ParseGuidStr(string guidStr)
        {
            var g = Guid.Empty;
            // Null, empty or malformed text gives Guid.Empty, so callers cannot tell a missing
            // value from an invalid one.
            if ((!string.IsNullOrEmpty(guidStr)) && (Guid.TryParse(guidStr, out var p)))
            {
                g = p;
            }

            return g;
        }
    }
}
