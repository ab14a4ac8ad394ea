// Stand-in for Microsoft Sync Framework: the provider side of one database. It runs the adapters'
// own commands on its connection (select the changes between two anchors, apply an insert, update or
// delete) and raises ApplyChangeFailed when the agent finds a conflict. Every @name in a command's
// text gets a parameter: the row's column of that name, sync_last_received_anchor,
// sync_new_received_anchor, sync_force_write, or a session parameter of the agent.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Synchronization.Data.Server;

namespace Microsoft.Synchronization.Data
{
    public abstract class SyncProvider
    {
        private static readonly Regex ParameterName = new Regex(@"@(\w+)");

        protected SyncProvider()
        {
            SyncAdapters = new List<SyncAdapter>();
        }

        public DbConnection Connection { get; set; }
        public List<SyncAdapter> SyncAdapters { get; private set; }
        /// <summary>Gives the anchor of the database's current state (e.g. SELECT @@DBTS).</summary>
        public DbCommand SelectNewAnchorCommand { get; set; }

        public event EventHandler<ApplyChangeFailedEventArgs> ApplyChangeFailed;

        internal SyncAdapter FindAdapter(string tableName)
        {
            return SyncAdapters.Find(a => string.Equals(a.TableName, tableName, StringComparison.OrdinalIgnoreCase));
        }

        internal void Open()
        {
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
        }

        internal object NewAnchor(IDictionary<string, object> values)
        {
            object anchor = Run(SelectNewAnchorCommand, values, c => c.ExecuteScalar());
            return anchor ?? DBNull.Value;
        }

        internal DataTable SelectChanges(string tableName, DbCommand command, IDictionary<string, object> values)
        {
            var table = new DataTable(tableName);
            if (command != null)
                Run<object>(command, values, c => { using (var reader = c.ExecuteReader()) table.Load(reader); return null; });
            return table;
        }

        /// <summary>Applies an inserted or updated row: the update first, the insert when it touched no row.</summary>
        internal bool ApplyUpsert(SyncAdapter adapter, DataRow row, IDictionary<string, object> values)
        {
            int affected = 0;
            if (adapter.UpdateCommand != null)
                affected = Run(adapter.UpdateCommand, Values(row, values), c => c.ExecuteNonQuery());
            if (affected <= 0 && adapter.InsertCommand != null)
                affected = Run(adapter.InsertCommand, Values(row, values), c => c.ExecuteNonQuery());
            return affected > 0;
        }

        internal bool ApplyDelete(SyncAdapter adapter, DataRow row, IDictionary<string, object> values)
        {
            return adapter.DeleteCommand != null && Run(adapter.DeleteCommand, Values(row, values), c => c.ExecuteNonQuery()) > 0;
        }

        internal ApplyAction OnApplyChangeFailed(SyncConflict conflict)
        {
            var args = new ApplyChangeFailedEventArgs(conflict);
            ApplyChangeFailed?.Invoke(this, args);
            return args.Action;
        }

        private static IDictionary<string, object> Values(DataRow row, IDictionary<string, object> values)
        {
            var all = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn column in row.Table.Columns)
                all[column.ColumnName] = row[column];
            return all;
        }

        private T Run<T>(DbCommand command, IDictionary<string, object> values, Func<DbCommand, T> run)
        {
            command.Connection = Connection;
            var lookup = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
            foreach (Match m in ParameterName.Matches(command.CommandText))
            {
                string name = m.Groups[1].Value;
                if (name.StartsWith("@") || !lookup.ContainsKey(name))
                    continue;
                DbParameter parameter = command.Parameters.Contains("@" + name) ? command.Parameters["@" + name] : null;
                if (parameter == null)
                {
                    parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + name;
                    command.Parameters.Add(parameter);
                }
                parameter.Value = lookup[name] ?? DBNull.Value;
            }
            return run(command);
        }
    }
}
