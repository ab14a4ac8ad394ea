// Stand-in for System.Data.SqlServerCe.SqlCeDataReader: reads SQLite rows and gives each value the
// .NET type of its SQL Server Compact column type (uniqueidentifier -> Guid, bit -> bool, ...).
using System.Collections;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        private readonly SqliteCommand command;
        private readonly SqlCeConnection connection;
        private readonly CommandBehavior behavior;
        private Type[] types;

        internal SqlCeDataReader(SqliteDataReader inner, SqlCeConnection connection, CommandBehavior behavior, SqliteCommand command)
        {
            this.inner = inner;
            this.connection = connection;
            this.behavior = behavior;
            this.command = command;
        }

        /// <summary>The declared type of each column (null for an expression), read from SQLite.</summary>
        private Type[] Types
        {
            get
            {
                if (types == null)
                {
                    types = new Type[inner.FieldCount];
                    for (int i = 0; i < types.Length; i++)
                    {
                        string decl = SQLitePCL.raw.sqlite3_column_decltype(inner.Handle, i).utf8_to_string();
                        types[i] = CeTypes.ClrType(decl);
                    }
                }
                return types;
            }
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed || connection == null || connection.State != ConnectionState.Open; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }

        public override bool Read() { return !IsClosed && inner.Read(); }

        public override bool NextResult() { types = null; return inner.NextResult(); }

        public override void Close()
        {
            if (!inner.IsClosed)
                inner.Close();
            command.Dispose();
            if ((behavior & CommandBehavior.CloseConnection) != 0 && connection != null)
                connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }

        public override Type GetFieldType(int ordinal)
        {
            Type t = Types[ordinal];
            if (t != null)
                return t;
            t = inner.GetFieldType(ordinal);
            return t == typeof(long) ? typeof(int) : t;
        }

        public override object GetValue(int ordinal) { return CeTypes.FromStorage(inner.GetValue(ordinal), Types[ordinal]); }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return (Guid)CeTypes.FromStorage(inner.GetValue(ordinal), typeof(Guid)); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return (string)CeTypes.FromStorage(inner.GetValue(ordinal), typeof(string)); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])CeTypes.FromStorage(inner.GetValue(ordinal), typeof(byte[]));
            if (buffer == null)
                return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(ordinal);
            if (buffer == null)
                return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this, (behavior & CommandBehavior.CloseConnection) != 0); }

        /// <summary>SQLite's schema rows with the Compact column types, and rowversion columns marked as such.</summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = inner.GetSchemaTable();
            foreach (string name in new[] { "IsRowVersion", "IsReadOnly", "IsHidden" })
                if (!schema.Columns.Contains(name))
                    schema.Columns.Add(name, typeof(bool));
            foreach (DataColumn c in schema.Columns)
                c.ReadOnly = false;
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                DataRow row = schema.Rows[i];
                string decl = SQLitePCL.raw.sqlite3_column_decltype(inner.Handle, i).utf8_to_string() ?? string.Empty;
                bool rowVersion = decl.Equals("rowversion", StringComparison.OrdinalIgnoreCase) || decl.Equals("timestamp", StringComparison.OrdinalIgnoreCase);
                row["DataType"] = GetFieldType(i);
                row["IsRowVersion"] = rowVersion;
                row["IsReadOnly"] = rowVersion || (row["IsAutoIncrement"] is bool auto && auto);
                row["IsHidden"] = false;
            }
            return schema;
        }
    }
}
