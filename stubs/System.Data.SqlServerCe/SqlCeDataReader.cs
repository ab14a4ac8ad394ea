// Stand-in for System.Data.SqlServerCe.SqlCeDataReader: reads SQLite rows and gives each value the
// .NET type of its SQL Server Compact column type (uniqueidentifier -> Guid, bit -> bool, ...).
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Buffers every result set from a SQLite reader at construction and types each column from its
    /// declared Compact type, or as SQLite reports it with long turned into int. The cursor members
    /// then walk the buffered rows of the current set, and the typed getters convert the stored
    /// values.
    /// </summary>
    public class SqlCeDataReader : DbDataReader
    {
        /// <summary>One result set, read whole when the command runs.</summary>
        private sealed class ResultSet
        {
            public string[] Names;
            public Type[] Types;
            public string[] DeclaredTypes;
            public DataTable Schema;
            public List<object[]> Rows = new List<object[]>();
        }

        private readonly List<ResultSet> results = new List<ResultSet>();
        private readonly SqlCeConnection connection;
        private readonly CommandBehavior behavior;
        private readonly int recordsAffected;
        private int current, row = -1;
        private bool closed;

        /// <summary>
        /// Reads every row at once and ends the SQLite statement, so that a reader left open holds
        /// no read transaction: other sessions' writes stay visible, as with SQL Server Compact.
        /// </summary>
        internal SqlCeDataReader(SqliteDataReader inner, SqlCeConnection connection, CommandBehavior behavior, SqliteCommand command)
        {
            this.connection = connection;
            this.behavior = behavior;
            try
            {
                do
                {
                    var set = new ResultSet { Names = new string[inner.FieldCount], Types = new Type[inner.FieldCount], DeclaredTypes = new string[inner.FieldCount] };
                    for (int i = 0; i < inner.FieldCount; i++)
                    {
                        set.Names[i] = inner.GetName(i);
                        set.DeclaredTypes[i] = SQLitePCL.raw.sqlite3_column_decltype(inner.Handle, i).utf8_to_string();
                        Type t = CeTypes.ClrType(set.DeclaredTypes[i]);
                        if (t == null)
                        {
                            t = inner.GetFieldType(i);
                            t = t == typeof(long) ? typeof(int) : t;
                        }
                        set.Types[i] = t;
                    }
                    if ((behavior & (CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly)) != 0)
                        set.Schema = inner.GetSchemaTable();
                    if ((behavior & CommandBehavior.SchemaOnly) == 0)
                    {
                        while (inner.Read())
                        {
                            var values = new object[inner.FieldCount];
                            for (int i = 0; i < values.Length; i++)
                                values[i] = CeTypes.FromStorage(inner.GetValue(i), CeTypes.ClrType(set.DeclaredTypes[i]));
                            set.Rows.Add(values);
                        }
                    }
                    results.Add(set);
                }
                while (inner.NextResult());
                recordsAffected = inner.RecordsAffected;
            }
            finally
            {
                inner.Dispose();
                command.Dispose();
            }
        }

        private ResultSet Set { get { return results[current]; } }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return Set.Names.Length; } }
        public override bool HasRows { get { return Set.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed || connection == null || connection.State != ConnectionState.Open; } }
        public override int RecordsAffected { get { return recordsAffected; } }

        /// <summary>
        /// Returns false once the reader is closed, whereas the library's reader throws
        /// InvalidOperationException when Read is called on a closed reader.
        /// </summary>
        public override bool Read() { return !IsClosed && ++row < Set.Rows.Count; }

        public override bool NextResult()
        {
            if (current + 1 >= results.Count)
                return false;
            current++;
            row = -1;
            return true;
        }

        public override void Close()
        {
            closed = true;
            if ((behavior & CommandBehavior.CloseConnection) != 0 && connection != null)
                connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        public override string GetName(int ordinal) { return Set.Names[ordinal]; }

        public override int GetOrdinal(string name)
        {
            int i = Array.FindIndex(Set.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                throw new IndexOutOfRangeException(name);
            return i;
        }

        public override string GetDataTypeName(int ordinal) { return Set.DeclaredTypes[ordinal] ?? Set.Types[ordinal].Name; }

        public override Type GetFieldType(int ordinal) { return Set.Types[ordinal]; }

        public override object GetValue(int ordinal)
        {
            if (row < 0 || row >= Set.Rows.Count)
                throw new InvalidOperationException("No data exists for the row/column.");
            return Set.Rows[row][ordinal];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }
        /// <summary>
        /// These getters convert the stored value with Convert, so GetInt32 on a bigint column
        /// works here, while the library's reader throws InvalidCastException when the column's
        /// type differs.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return (Guid)CeTypes.FromStorage(GetValue(ordinal), typeof(Guid)); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return (string)CeTypes.FromStorage(GetValue(ordinal), typeof(string)); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])CeTypes.FromStorage(GetValue(ordinal), typeof(byte[]));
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
            // Null unless the command ran with KeyInfo or SchemaOnly, because only then did the
            // constructor keep SQLite's schema table; the library's reader gives a schema table
            // after any command.
            DataTable schema = Set.Schema;
            if (schema == null)
                return null;
            foreach (string name in new[] { "IsRowVersion", "IsReadOnly", "IsHidden" })
                if (!schema.Columns.Contains(name))
                    schema.Columns.Add(name, typeof(bool));
            foreach (DataColumn c in schema.Columns)
                c.ReadOnly = false;
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                DataRow r = schema.Rows[i];
                string decl = Set.DeclaredTypes[i] ?? string.Empty;
                bool rowVersion = decl.Equals("rowversion", StringComparison.OrdinalIgnoreCase) || decl.Equals("timestamp", StringComparison.OrdinalIgnoreCase);
                r["DataType"] = GetFieldType(i);
                r["IsRowVersion"] = rowVersion;
                r["IsReadOnly"] = rowVersion || (r["IsAutoIncrement"] is bool auto && auto);
                r["IsHidden"] = false;
            }
            return schema;
        }
    }
}
