// Stand-in for Microsoft Sync Framework (Microsoft.Synchronization): the agent that runs one session
// between the client (local) provider and the server (remote) provider. Per table: take both sides'
// new anchors, select both sides' changes since the stored anchors, find the rows changed on both
// sides to different values (a conflict, raised on the provider that would receive the change: the server's on upload,
// the client's on download; Continue leaves the row, RetryWithForceWrite writes it), upload, download,
// and store the anchors read after applying, so that applied rows do not travel back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;
using Microsoft.Synchronization.Data.SqlServerCe;

namespace Microsoft.Synchronization
{
    public class SyncAgent
    {
        public SyncAgent()
        {
            SyncTables = new List<SyncTable>();
            // Tables and parameters sit on the agent itself in this stub. In the library they are
            // reached through the agent's Configuration, as SyncTables and a
            // SyncParameterCollection of SyncParameter objects.
            SyncParameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public SqlCeClientSyncProvider LocalProvider { get; set; }
        public DbServerSyncProvider RemoteProvider { get; set; }
        public List<SyncTable> SyncTables { get; private set; }
        /// <summary>Values for the @names of the adapters' commands (filters).</summary>
        public Dictionary<string, object> SyncParameters { get; private set; }

        public event EventHandler<SessionProgressEventArgs> SessionProgress;

        public SyncStatistics Synchronize()
        {
            var statistics = new SyncStatistics();
            LocalProvider.Open();
            RemoteProvider.Open();
            try
            {
                for (int i = 0; i < SyncTables.Count; i++)
                {
                    SynchronizeTable(SyncTables[i], statistics);
                    SessionProgress?.Invoke(this, new SessionProgressEventArgs(SyncTables[i].TableName, (i + 1) * 100 / SyncTables.Count));
                }
            }
            finally
            {
                LocalProvider.Connection.Close();
                RemoteProvider.Connection.Close();
            }
            return statistics;
        }

        private void SynchronizeTable(SyncTable table, SyncStatistics statistics)
        {
            SyncAdapter client = LocalProvider.FindAdapter(table.TableName);
            SyncAdapter server = RemoteProvider.FindAdapter(table.TableName);
            if (client == null || server == null)
                throw new InvalidOperationException("No sync adapter on both sides for table " + table.TableName);

            LocalProvider.ReadAnchors(table.TableName, out object clientLast, out object serverLast);
            if (table.SyncDirection == SyncDirection.Snapshot)
                serverLast = DBNull.Value;
            Changes clientChanges = Select(LocalProvider, client, table.TableName, clientLast);
            Changes serverChanges = Select(RemoteProvider, server, table.TableName, serverLast);

            bool upload = table.SyncDirection == SyncDirection.Bidirectional || table.SyncDirection == SyncDirection.UploadOnly;
            bool download = table.SyncDirection != SyncDirection.UploadOnly;
            if (upload)
            {
                statistics.TotalChangesUploaded += clientChanges.Count;
                statistics.UploadChangesApplied += Apply(RemoteProvider, server, clientChanges, serverChanges, true);
            }
            if (download)
            {
                statistics.TotalChangesDownloaded += serverChanges.Count;
                statistics.DownloadChangesApplied += Apply(LocalProvider, client, serverChanges, clientChanges, false);
            }

            LocalProvider.WriteAnchors(table.TableName, LocalProvider.NewAnchor(SyncParameters), RemoteProvider.NewAnchor(SyncParameters));
        }

        private Changes Select(SyncProvider provider, SyncAdapter adapter, string tableName, object lastAnchor)
        {
            var values = new Dictionary<string, object>(SyncParameters, StringComparer.OrdinalIgnoreCase);
            values["sync_last_received_anchor"] = lastAnchor;
            values["sync_new_received_anchor"] = provider.NewAnchor(SyncParameters);
            var changes = new Changes(adapter);
            changes.Add(provider.SelectChanges(tableName, adapter.SelectIncrementalInsertsCommand, values), false);
            changes.Add(provider.SelectChanges(tableName, adapter.SelectIncrementalUpdatesCommand, values), false);
            changes.Add(provider.SelectChanges(tableName, adapter.SelectIncrementalDeletesCommand, values), true);
            return changes;
        }

        /// <summary>Applies the changes of one side to the other provider; gives the number written.</summary>
        private int Apply(SyncProvider target, SyncAdapter adapter, Changes changes, Changes otherSide, bool uploading)
        {
            int applied = 0;
            foreach (KeyValuePair<string, Change> pair in changes.Rows)
            {
                var values = new Dictionary<string, object>(SyncParameters, StringComparer.OrdinalIgnoreCase);
                values["sync_force_write"] = false;
                if (otherSide.Rows.TryGetValue(pair.Key, out Change other))
                {
                    if (pair.Value.Deleted == other.Deleted && (other.Deleted || SameValues(pair.Value.Row, other.Row)))
                    {
                        applied++;
                        continue;
                    }
                    Change clientChange = uploading ? pair.Value : other;
                    Change serverChange = uploading ? other : pair.Value;
                    var conflict = new SyncConflict(TypeOf(clientChange, serverChange), clientChange.AsTable(), serverChange.AsTable());
                    // Every action except RetryWithForceWrite skips the row, so RetryApplyingRow
                    // acts as Continue in this stub, while the library tries to apply the row
                    // again.
                    if (target.OnApplyChangeFailed(conflict) != ApplyAction.RetryWithForceWrite)
                        continue;
                    values["sync_force_write"] = true;
                }
                bool done = pair.Value.Deleted ? target.ApplyDelete(adapter, pair.Value.Row, values) : target.ApplyUpsert(adapter, pair.Value.Row, values);
                if (done)
                    applied++;
            }
            return applied;
        }

        /// <summary>Both sides hold the same row (a table without change tracking gives all its rows).</summary>
        private static bool SameValues(DataRow a, DataRow b)
        {
            foreach (DataColumn column in a.Table.Columns)
            {
                if (!b.Table.Columns.Contains(column.ColumnName))
                    continue;
                object x = a[column], y = b[column.ColumnName];
                bool same = x is byte[] bx && y is byte[] by ? bx.SequenceEqual(by) : Equals(x, y) || Convert.ToString(x) == Convert.ToString(y);
                if (!same)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts are selected with Deleted false, so a row inserted on both sides is reported
        /// here as ClientUpdateServerUpdate; the library has ClientInsertServerInsert for that
        /// case.
        /// </summary>
        private static ConflictType TypeOf(Change client, Change server)
        {
            if (client.Deleted)
                return ConflictType.ClientDeleteServerUpdate;
            return server.Deleted ? ConflictType.ClientUpdateServerDelete : ConflictType.ClientUpdateServerUpdate;
        }

        private class Change
        {
            public DataRow Row;
            public bool Deleted;

            public DataTable AsTable()
            {
                DataTable table = Row.Table.Clone();
                table.ImportRow(Row);
                return table;
            }
        }

        /// <summary>One side's changes of a table, by row key (the adapter's RowIdColumns).</summary>
        private class Changes
        {
            private readonly SyncAdapter adapter;

            public Changes(SyncAdapter adapter) { this.adapter = adapter; }

            public Dictionary<string, Change> Rows { get; } = new Dictionary<string, Change>(StringComparer.OrdinalIgnoreCase);

            public int Count { get { return Rows.Count; } }

            public void Add(DataTable table, bool deleted)
            {
                foreach (DataRow row in table.Rows)
                    Rows[string.Join("|", adapter.RowIdColumns.Select(c => Convert.ToString(row[c])))] = new Change { Row = row, Deleted = deleted };
            }
        }
    }
}
