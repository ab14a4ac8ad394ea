/*
 * Abstract base for import classes. It holds a DS5DataAdapter (exposed as Obda), a current DataRow
 * and a database name, plus static helpers to read typed row values and to compare and trim
 * strings.
 */
#region Using Directives

using System;
using System.Data;

#endregion

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Base class for Data import
    /// </summary>
    public abstract class DS5ImportBase
    {
        protected DS5DataAdapter Da;
        protected DataRow Row;

        public string DataBase { get; set; }

        /// <summary>
        /// Returns default(T) when the row is null, the column is absent, or the value is not
        /// exactly of type T. No conversion is tried, so DBNull read as int gives 0, and a stored
        /// long read as int also gives 0.
        /// </summary>
        public static T RowValue<T>(DataRow row, string columnName)
        {
            object value = default(T);
            if ((row != null) && row.Table.Columns.Contains(columnName))
            {
                if (row[columnName] is T)
                {
                    value = row[columnName];
                }
            }

            return (T)(value);
        }

        /// <summary>
        /// Ordinal and case-insensitive. Two nulls compare equal, but null and "" do not.
        /// </summary>
        public static bool StrEq(string s1, string s2)
        {
            return string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// A value that is "%%" after trimming becomes empty. Anything else is returned trimmed,
        /// and null stays null.
        /// </summary>
        public static String TrimString(String str)
        {
            string s = str;
            if (!string.IsNullOrEmpty(str))
            {
                string s1 = str.Trim();
                s = s1;
                if (StrEq("%%", s1))
                {
                    s = string.Empty;
                }
            }

            return s;
        }

        public DS5DataAdapter Obda
        {
            get
            {
                return Da;
            }
            set
            {
                this.Da = value;
            }
        }
    }
}
