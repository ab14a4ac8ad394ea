// Stand-in for Microsoft Sync Framework (Microsoft.Synchronization.Data.Server): a table's commands
// and the provider of the server database.
using System.Collections.Generic;
using System.Data.Common;

namespace Microsoft.Synchronization.Data.Server
{
    /// <summary>
    /// The commands of one table. The select commands give the rows changed after
    /// @sync_last_received_anchor up to @sync_new_received_anchor (deletes: the key columns); the
    /// apply commands take the row's columns as @ColumnName.
    /// </summary>
    public class SyncAdapter
    {
        public SyncAdapter() { RowIdColumns = new List<string>(); }

        public SyncAdapter(string tableName) : this() { TableName = tableName; }

        public string TableName { get; set; }
        /// <summary>The columns that name a row on both sides (the primary key).</summary>
        public List<string> RowIdColumns { get; private set; }
        public DbCommand SelectIncrementalInsertsCommand { get; set; }
        public DbCommand SelectIncrementalUpdatesCommand { get; set; }
        public DbCommand SelectIncrementalDeletesCommand { get; set; }
        public DbCommand InsertCommand { get; set; }
        public DbCommand UpdateCommand { get; set; }
        public DbCommand DeleteCommand { get; set; }
    }

    public class DbServerSyncProvider : SyncProvider
    {
    }
}
