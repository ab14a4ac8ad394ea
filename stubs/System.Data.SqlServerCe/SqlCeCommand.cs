// Stand-in for System.Data.SqlServerCe.SqlCeCommand: runs SQL Server Compact SQL on SQLite (see
// CeSql), and table-direct reads over an index range (IndexName, SetRange) as Compact does.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike SqlCeCommand on the Compact engine, each execute creates a SQLite command on the
    /// connection's inner connection. It runs in the connection's newest transaction, and the
    /// Transaction property is not read for this. The text is rewritten through CeSql, and the
    /// statements CeSql queues run after it. A table-direct read becomes a SELECT ordered by the
    /// index's columns.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private string commandText = string.Empty;
        private DbRangeOptions rangeOptions;
        private object[] rangeStart, rangeEnd;

        public SqlCeCommand() { }

        public SqlCeCommand(string commandText) { CommandText = commandText; }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this(commandText) { Connection = connection; }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction) : this(commandText, connection) { Transaction = transaction; }

        public override string CommandText { get { return commandText; } set { commandText = value ?? string.Empty; } }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

        /// <summary>The index a table-direct command reads through.</summary>
        public string IndexName { get; set; }

        public new SqlCeConnection Connection { get { return connection; } set { connection = value; } }

        protected override DbConnection DbConnection { get { return connection; } set { connection = (SqlCeConnection)value; } }

        public new SqlCeTransaction Transaction { get { return transaction; } set { transaction = value; } }

        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (SqlCeTransaction)value; } }

        public new SqlCeParameterCollection Parameters { get { return parameters; } }

        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        /// <summary>Limits a table-direct read to the index keys from start to end.</summary>
        public void SetRange(DbRangeOptions dbRangeOptions, object[] startData, object[] endData)
        {
            rangeOptions = dbRangeOptions;
            rangeStart = startData;
            rangeEnd = endData;
        }

        public override void Cancel() { }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() { return CreateParameter(); }

        public new SqlCeParameter CreateParameter() { return new SqlCeParameter(); }

        public override int ExecuteNonQuery()
        {
            return Run(cmd => cmd.ExecuteNonQuery(), true);
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
                return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
        }

        public new SqlCeDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(cmd => new SqlCeDataReader(cmd.ExecuteReader(behavior & ~CommandBehavior.CloseConnection), connection, behavior, cmd), false);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        /// <summary>Reads the rows into a result set; an updatable one also takes new rows (table-direct only).</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            using (var reader = ExecuteReader())
                return new SqlCeResultSet(reader, connection, CommandType == CommandType.TableDirect ? CommandText : null, options);
        }

        /// <summary>Runs the command on SQLite; a reader keeps its SQLite command until it closes.</summary>
        private T Run<T>(Func<SqliteCommand, T> action, bool dispose)
        {
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is Closed.");
            var after = new List<string>();
            var cmd = connection.Inner.CreateCommand();
            try
            {
                var tran = connection.CurrentTransaction;
                if (tran != null)
                    cmd.Transaction = tran.Active;
                cmd.CommandText = CommandType == CommandType.TableDirect ? TableDirectSql(cmd) : CeSql.Translate(CommandText, after);
                foreach (SqlCeParameter p in parameters)
                {
                    string name = p.ParameterName ?? string.Empty;
                    if (!name.StartsWith("@", StringComparison.Ordinal))
                        name = "@" + name;
                    if (!cmd.Parameters.Contains(name))
                        cmd.Parameters.AddWithValue(name, p.StorageValue());
                }
                try
                {
                    T result = action(cmd);
                    foreach (string sql in after)
                    {
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                    }
                    return result;
                }
                catch (SqliteException e)
                {
                    dispose = true;
                    throw new SqlCeException(e.Message + " [ " + CommandText + " ]", e);
                }
            }
            finally
            {
                if (dispose)
                    cmd.Dispose();
            }
        }

        private string TableDirectSql(SqliteCommand cmd)
        {
            var sql = new StringBuilder("SELECT * FROM [" + CommandText + "]");
            if (string.IsNullOrEmpty(IndexName))
                return sql.ToString();
            var columns = new List<string>();
            using (var info = connection.Inner.CreateCommand())
            {
                info.Transaction = cmd.Transaction;
                info.CommandText = "SELECT name FROM pragma_index_info(@index) ORDER BY seqno";
                info.Parameters.AddWithValue("@index", CeSql.IndexName(CommandText, IndexName).Trim('[', ']'));
                using (var r = info.ExecuteReader())
                    while (r.Read())
                        columns.Add(r.GetString(0));
            }
            if (columns.Count == 0)
                throw new SqlCeException("The specified index does not exist. [ " + IndexName + " ]", 25060);
            var where = new List<string>();
            // The range here bounds each index column on its own, with all bounds joined by AND,
            // and DbRangeOptions flags other than ExclusiveStart and ExclusiveEnd are ignored.
            // Compact seeks by the whole key in index order instead. For example, a start of {1,
            // 5} drops the key (2, 1) here, because 1 < 5, while Compact includes it. A null entry
            // leaves its column unbounded.
            for (int i = 0; i < columns.Count; i++)
            {
                if (rangeStart != null && i < rangeStart.Length && rangeStart[i] != null)
                {
                    where.Add("[" + columns[i] + "] " + ((rangeOptions & DbRangeOptions.ExclusiveStart) != 0 ? ">" : ">=") + " @__start" + i);
                    cmd.Parameters.AddWithValue("@__start" + i, new SqlCeParameter("s", rangeStart[i]).StorageValue());
                }
                if (rangeEnd != null && i < rangeEnd.Length && rangeEnd[i] != null)
                {
                    where.Add("[" + columns[i] + "] " + ((rangeOptions & DbRangeOptions.ExclusiveEnd) != 0 ? "<" : "<=") + " @__end" + i);
                    cmd.Parameters.AddWithValue("@__end" + i, new SqlCeParameter("e", rangeEnd[i]).StorageValue());
                }
            }
            if (where.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", where));
            sql.Append(" ORDER BY ").Append("[" + string.Join("], [", columns) + "]");
            return sql.ToString();
        }
    }
}
