/*
 * Builds a Microsoft Sync Framework server SyncAdapter for the DataTypes table, attaching insert,
 * update and delete commands from three private helpers during construction.
 */
using System.Data.SqlClient;
using Microsoft.Synchronization.Data.Server;

namespace MELTAZA.ELNOREN.SolvoLor
{
    public class DataTypesTableSyncAdapter
    {
        /// <summary>
        /// Leaves DataTypesSyncAdapter null, because only the connection constructor assigns it.
        /// </summary>
        public DataTypesTableSyncAdapter()
        {
        }

        public DataTypesTableSyncAdapter(SqlConnection connection)
        {
            DataTypesSyncAdapter = new SyncAdapter("DataTypes");
            DataTypesSyncAdapter.InsertCommand = Inserts(connection);
            DataTypesSyncAdapter.UpdateCommand = Updates(connection);
            DataTypesSyncAdapter.DeleteCommand = Deletes(connection);
        }

        /// <summary>
        /// The private setter means the adapter is fixed once constructed.
        /// </summary>
        public SyncAdapter DataTypesSyncAdapter { get; private set; }

        private SqlCommand Inserts(SqlConnection connection) { return new SqlCommand(); }
        private SqlCommand Updates(SqlConnection connection) { return new SqlCommand(); }
        private SqlCommand Deletes(SqlConnection connection) { return new SqlCommand(); }
    }
}
