// Stand-in for Microsoft Sync Framework (Microsoft.Synchronization.Data.SqlServerCe): the provider of
// the client's SQL Server Compact database. It also keeps each table's anchors (the client's last
// sent, the server's last received) in the client database, table __syncAnchors.
using System;
using System.Data.SqlServerCe;

namespace Microsoft.Synchronization.Data.SqlServerCe
{
    public class SqlCeClientSyncProvider : SyncProvider
    {
        public SqlCeClientSyncProvider(string connectionString)
        {
            Connection = new SqlCeConnection(connectionString);
        }

        internal void ReadAnchors(string tableName, out object sent, out object received)
        {
            EnsureAnchorTable();
            sent = received = DBNull.Value;
            var select = new SqlCeCommand("SELECT SentAnchor, ReceivedAnchor FROM __syncAnchors WHERE TableName = @TableName", (SqlCeConnection)Connection);
            select.Parameters.AddWithValue("@TableName", tableName);
            using (var reader = select.ExecuteReader())
            {
                if (reader.Read())
                {
                    sent = reader.GetValue(0);
                    received = reader.GetValue(1);
                }
            }
        }

        internal void WriteAnchors(string tableName, object sent, object received)
        {
            var delete = new SqlCeCommand("DELETE FROM __syncAnchors WHERE TableName = @TableName", (SqlCeConnection)Connection);
            delete.Parameters.AddWithValue("@TableName", tableName);
            delete.ExecuteNonQuery();
            var insert = new SqlCeCommand("INSERT INTO __syncAnchors (TableName, SentAnchor, ReceivedAnchor) VALUES (@TableName, @SentAnchor, @ReceivedAnchor)", (SqlCeConnection)Connection);
            insert.Parameters.AddWithValue("@TableName", tableName);
            insert.Parameters.AddWithValue("@SentAnchor", sent);
            insert.Parameters.AddWithValue("@ReceivedAnchor", received);
            insert.ExecuteNonQuery();
        }

        private void EnsureAnchorTable()
        {
            var find = new SqlCeCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TableName", (SqlCeConnection)Connection);
            find.Parameters.AddWithValue("@TableName", "__syncAnchors");
            if (find.ExecuteScalar() == null)
                new SqlCeCommand("CREATE TABLE __syncAnchors (TableName nvarchar(128) NOT NULL PRIMARY KEY, SentAnchor varbinary(8) NULL, ReceivedAnchor varbinary(8) NULL)", (SqlCeConnection)Connection).ExecuteNonQuery();
        }
    }
}
