// Stand-in for System.Data.SqlServerCe.SqlCeParameter and SqlCeParameterCollection.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Infers SqlDbType from the first non-null value until a type is set, and converts values into
    /// SQLite storage form. The collection matches names case-insensitively and ignores a leading
    /// @, : or $.
    /// </summary>
    public sealed class SqlCeParameter : DbParameter
    {
        private SqlDbType sqlDbType = SqlDbType.NVarChar;
        private bool typeSet;
        private object value;

        public SqlCeParameter() { }

        public SqlCeParameter(string name, SqlDbType dataType)
        {
            ParameterName = name;
            SqlDbType = dataType;
        }

        public SqlCeParameter(string name, SqlDbType dataType, int size) : this(name, dataType) { Size = size; }

        public SqlCeParameter(string name, SqlDbType dataType, int size, string sourceColumn) : this(name, dataType, size) { SourceColumn = sourceColumn; }

        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public SqlDbType SqlDbType
        {
            get { return sqlDbType; }
            set { sqlDbType = value; typeSet = true; }
        }

        public override DbType DbType
        {
            // Always Object in this stub, whatever SqlDbType holds, while the library's parameter
            // reports the DbType matching its SqlDbType.
            get { return DbType.Object; }
            set { SqlDbType = ToSqlDbType(value); }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (!typeSet && value != null && !(value is DBNull))
                    sqlDbType = InferType(value);
            }
        }

        /// <summary>
        /// Only clears the flag, so the current type stays until Value is set again, unlike the
        /// library, where the type is inferred afresh from the current value.
        /// </summary>
        public override void ResetDbType() { typeSet = false; }

        /// <summary>The value as SQLite keeps it: GUIDs and dates as text that compares and sorts as SQL Server Compact does.</summary>
        internal object StorageValue()
        {
            object v = value;
            if (v == null || v is DBNull)
                return DBNull.Value;
            if (sqlDbType == SqlDbType.UniqueIdentifier && v is string s && Guid.TryParse(s, out Guid g))
                v = g;
            if (sqlDbType == SqlDbType.UniqueIdentifier && v is byte[] b && b.Length == 16)
                v = new Guid(b);
            switch (v)
            {
                case Guid guid: return guid.ToString("D").ToUpperInvariant();
                case DateTime dt: return dt.ToString(SqliteEngine.DateFormat, CultureInfo.InvariantCulture);
                case bool flag: return flag ? 1L : 0L;
                // Decimals are stored as double, so digits past double's precision are lost:
                // 12345678901234567.89 comes back rounded.
                case decimal d: return (double)d;
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case char c: return c.ToString();
            }
            return v;
        }

        private static SqlDbType InferType(object v)
        {
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.Boolean: return SqlDbType.Bit;
                case TypeCode.Byte: return SqlDbType.TinyInt;
                case TypeCode.Int16: return SqlDbType.SmallInt;
                case TypeCode.Int32: return SqlDbType.Int;
                case TypeCode.Int64: return SqlDbType.BigInt;
                case TypeCode.Single: return SqlDbType.Real;
                case TypeCode.Double: return SqlDbType.Float;
                case TypeCode.Decimal: return SqlDbType.Decimal;
                case TypeCode.DateTime: return SqlDbType.DateTime;
                case TypeCode.String: return SqlDbType.NVarChar;
            }
            if (v is Guid) return SqlDbType.UniqueIdentifier;
            if (v is byte[]) return SqlDbType.VarBinary;
            return SqlDbType.NVarChar;
        }

        /// <summary>
        /// Unlisted types fall back to NVarChar, so DbType.Int16 or DbType.Decimal become NVarChar
        /// here, where the library maps them to SmallInt and Decimal.
        /// </summary>
        private static SqlDbType ToSqlDbType(DbType t)
        {
            switch (t)
            {
                case DbType.Guid: return SqlDbType.UniqueIdentifier;
                case DbType.Boolean: return SqlDbType.Bit;
                case DbType.Int32: return SqlDbType.Int;
                case DbType.Int64: return SqlDbType.BigInt;
                case DbType.DateTime: return SqlDbType.DateTime;
                case DbType.Binary: return SqlDbType.VarBinary;
                case DbType.Double: return SqlDbType.Float;
                default: return SqlDbType.NVarChar;
            }
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public new SqlCeParameter this[int index] { get { return items[index]; } set { items[index] = value; } }

        public new SqlCeParameter this[string name]
        {
            get
            {
                int i = IndexOf(name);
                if (i < 0)
                    throw new IndexOutOfRangeException("A SqlCeParameter with ParameterName '" + name + "' is not contained by this SqlCeParameterCollection.");
                return items[i];
            }
            set { items[IndexOf(name)] = value; }
        }

        public SqlCeParameter Add(SqlCeParameter value) { items.Add(value); return value; }

        public SqlCeParameter Add(string name, SqlDbType type) { return Add(new SqlCeParameter(name, type)); }

        public SqlCeParameter Add(string name, SqlDbType type, int size) { return Add(new SqlCeParameter(name, type, size)); }

        public SqlCeParameter Add(string name, SqlDbType type, int size, string sourceColumn) { return Add(new SqlCeParameter(name, type, size, sourceColumn)); }

        public SqlCeParameter AddWithValue(string name, object value) { return Add(new SqlCeParameter(name, value)); }

        public override int Add(object value) { items.Add((SqlCeParameter)value); return items.Count - 1; }

        public override void AddRange(Array values) { foreach (object v in values) Add(v); }

        public override void Clear() { items.Clear(); }

        public override bool Contains(object value) { return items.Contains(value as SqlCeParameter); }

        public override bool Contains(string value) { return IndexOf(value) >= 0; }

        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }

        public override int Count { get { return items.Count; } }

        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        public override int IndexOf(object value) { return items.IndexOf(value as SqlCeParameter); }

        public override int IndexOf(string parameterName)
        {
            string bare = Bare(parameterName);
            return items.FindIndex(p => string.Equals(Bare(p.ParameterName), bare, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { items.Insert(index, (SqlCeParameter)value); }

        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override object SyncRoot { get { return items; } }

        public override void Remove(object value) { items.Remove(value as SqlCeParameter); }

        public override void RemoveAt(int index) { items.RemoveAt(index); }

        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }

        protected override DbParameter GetParameter(int index) { return items[index]; }

        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }

        protected override void SetParameter(int index, DbParameter value) { items[index] = (SqlCeParameter)value; }

        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (SqlCeParameter)value; }

        internal static string Bare(string name) { return (name ?? string.Empty).TrimStart('@', ':', '$'); }
    }
}
