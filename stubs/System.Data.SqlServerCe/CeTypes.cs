// Part of the SQL Server Compact stand-in: maps the column types SQL Server Compact knows to the
// .NET types it returns, and turns what SQLite keeps back into those values.
using System.Globalization;

namespace System.Data.SqlServerCe
{
    internal static class CeTypes
    {
        public static bool IsText(string type)
        {
            switch (Base(type))
            {
                case "nvarchar": case "nchar": case "ntext": case "varchar": case "char": case "text":
                case "uniqueidentifier": case "national": case "xml":
                    return true;
            }
            return false;
        }

        /// <summary>The .NET type of a declared column type; null for a value with no declared type.</summary>
        public static Type ClrType(string declared)
        {
            if (string.IsNullOrEmpty(declared))
                return null;
            switch (Base(declared))
            {
                case "uniqueidentifier": return typeof(Guid);
                case "datetime": case "datetime2": case "smalldatetime": case "date": return typeof(DateTime);
                case "bit": return typeof(bool);
                case "tinyint": return typeof(byte);
                case "smallint": return typeof(short);
                case "int": case "integer": return typeof(int);
                case "bigint": return typeof(long);
                case "float": case "double": return typeof(double);
                case "real": return declared == "REAL" ? typeof(double) : typeof(float);
                case "numeric": case "decimal": case "money": case "smallmoney": return typeof(decimal);
                case "varbinary": case "binary": case "image": case "rowversion": case "timestamp": case "blob": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        /// <summary>A stored value as the declared type gives it (GUID, date, bit, int ...).</summary>
        public static object FromStorage(object value, Type type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (type == null) // an expression such as COUNT(*): SQL Server Compact gives int
                return value is long l && l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : value;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return value is byte[] b && b.Length == 16 ? new Guid(b) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime))
                return value is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            if (type == typeof(byte[]))
                return value is string str ? System.Text.Encoding.Unicode.GetBytes(str) : value;
            if (type == typeof(string))
                return value is byte[] bytes ? System.Text.Encoding.Unicode.GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return value is string t ? t == "1" || string.Equals(t, "true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A value set into a column of this type, as SQL Server Compact would take it; throws when the
        /// column cannot hold it.
        /// </summary>
        public static object ToColumn(object value, Type type)
        {
            if (value == null || value is DBNull || type == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return Guid.Parse((string)value);
            if (type == typeof(byte[]))
                throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to varbinary.");
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static string Base(string type)
        {
            string t = type.Trim().ToLowerInvariant();
            int p = t.IndexOfAny(new[] { '(', ' ' });
            return p > 0 ? t.Substring(0, p) : t;
        }
    }
}
