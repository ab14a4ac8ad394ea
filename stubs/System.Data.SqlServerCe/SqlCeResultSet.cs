// Stand-in for System.Data.SqlServerCe.SqlCeResultSet, SqlCeUpdatableRecord, ResultSetView and
// RowView: the rows a command read, and (for a table-direct command) inserts of new records.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike the library class, which derives from SqlCeDataReader and reads rows as it moves
    /// through them, this stub copies every row of the reader into memory when it is built and has
    /// no reader members of its own.
    /// </summary>
    public sealed class SqlCeResultSet : IDisposable
    {
        private readonly SqlCeConnection connection;
        private readonly string tableName;
        private readonly ResultSetOptions options;
        private readonly string[] names;
        private readonly Type[] types;
        private readonly List<SqlCeUpdatableRecord> rows = new List<SqlCeUpdatableRecord>();

        internal SqlCeResultSet(SqlCeDataReader reader, SqlCeConnection connection, string tableName, ResultSetOptions options)
        {
            this.connection = connection;
            this.tableName = tableName;
            this.options = options;
            names = new string[reader.FieldCount];
            types = new Type[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = reader.GetName(i);
                types[i] = reader.GetFieldType(i);
            }
            while (reader.Read())
            {
                var values = new object[names.Length];
                reader.GetValues(values);
                rows.Add(new SqlCeUpdatableRecord(names, types, values));
            }
            ResultSetView = new ResultSetView(rows, names);
        }

        public ResultSetView ResultSetView { get; private set; }

        public bool IsClosed { get; private set; }

        public SqlCeUpdatableRecord CreateRecord() { return new SqlCeUpdatableRecord(names, types, new object[names.Length]); }

        /// <summary>Adds the record to the table; columns left unset take their defaults.</summary>
        public void Insert(SqlCeUpdatableRecord record)
        {
            if ((options & ResultSetOptions.Updatable) == 0 || tableName == null)
                throw new InvalidOperationException("The result set is not updatable.");
            var cols = new List<string>();
            var cmd = new SqlCeCommand { Connection = connection, Transaction = connection.CurrentTransaction };
            for (int i = 0; i < names.Length; i++)
            {
                if (!record.IsSet(i))
                    continue;
                cols.Add(names[i]);
                cmd.Parameters.AddWithValue("@c" + i, record[i] ?? DBNull.Value);
            }
            var sql = new StringBuilder("INSERT INTO [" + tableName + "] ([" + string.Join("], [", cols) + "]) VALUES (");
            sql.Append(string.Join(", ", cmd.Parameters.Cast<SqlCeParameter>().Select(p => p.ParameterName))).Append(")");
            cmd.CommandText = sql.ToString();
            cmd.ExecuteNonQuery();
            rows.Add(record);
        }

        /// <summary>
        /// Close here only sets IsClosed, and nothing else checks that flag, so Insert and the view
        /// keep working afterwards; the library class allows no further reads or inserts once it is
        /// closed.
        /// </summary>
        public void Close() { IsClosed = true; }

        public void Dispose() { Close(); }
    }

    public sealed class SqlCeUpdatableRecord
    {
        private readonly string[] names;
        private readonly Type[] types;
        private readonly object[] values;
        private readonly bool[] set;

        internal SqlCeUpdatableRecord(string[] names, Type[] types, object[] values)
        {
            this.names = names;
            this.types = types;
            this.values = values;
            set = new bool[names.Length];
        }

        public int FieldCount { get { return names.Length; } }

        public string GetName(int ordinal) { return names[ordinal]; }

        public int GetOrdinal(string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                throw new IndexOutOfRangeException(name);
            return i;
        }

        /// <summary>A value; setting one the column's type cannot hold throws, as in SQL Server Compact.</summary>
        public object this[int ordinal]
        {
            get { return values[ordinal]; }
            set
            {
                values[ordinal] = CeTypes.ToColumn(value, types[ordinal]);
                set[ordinal] = true;
            }
        }

        public object this[string name] { get { return this[GetOrdinal(name)]; } set { this[GetOrdinal(name)] = value; } }

        internal bool IsSet(int ordinal) { return set[ordinal]; }
    }

    public sealed class ResultSetView : IEnumerable
    {
        private readonly List<SqlCeUpdatableRecord> rows;

        internal ResultSetView(List<SqlCeUpdatableRecord> rows, string[] columns)
        {
            this.rows = rows;
            Columns = new List<string>(columns);
        }

        public List<string> Columns { get; private set; }

        public int Count { get { return rows.Count; } }

        public IEnumerator GetEnumerator() { return rows.Select(r => new RowView(r)).ToList().GetEnumerator(); }
    }

    public sealed class RowView
    {
        internal RowView(SqlCeUpdatableRecord record) { UpdatableRecord = record; }

        public SqlCeUpdatableRecord UpdatableRecord { get; private set; }
    }
}
