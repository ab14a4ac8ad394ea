using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;
using Microsoft.Synchronization.Data.SqlServerCe;
using MELTAZA.ELNOREN.OBSyncTools;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace MELTAZA.ELNOREN.ObDataSync
{
    /// <summary>
    /// Runs a sync session between the client's SQL Server Compact file and the server database
    /// with the settings of ObSyncMng: one adapter a side for each table of SyncTables, the
    /// direction and conflict rule of the settings. A RemoteDatabase that names an .sdf file is a
    /// Compact database; any other is a catalog on the SQL Server RemoteServer.
    /// </summary>
    public class DoSyncBackgroundWork : INotifyPropertyChanged
    {
        /// <summary>
        /// This table is left out of the session unless IncludeAttachments is set.
        /// </summary>
        private const string AttachmentTable = "dt_varbinaryMax";
        private BackgroundWorker worker;
        private string statistics;

        public event EventHandler<TranslationEventArgs> RequestTranslation;
        public event EventHandler<SessionProgressEventArgs> SessionProgressEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        public SolvoLorSettings Settings { get; set; }

        public bool IsBusy
        {
            get { return worker != null && worker.IsBusy; }
        }

        /// <summary>The counts of the last session as text (bound by ObSyncControl).</summary>
        public string Statistics
        {
            get
            {
                return statistics;
            }
            private set
            {
                statistics = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Statistics"));
            }
        }

        /// <summary>
        /// Each call makes a new worker, and IsBusy reflects the last one. The statistics list from
        /// DoWorkSync is dropped; an error shows up only as the Statistics text.
        /// </summary>
        public void DoWork()
        {
            worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => DoWorkSync();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                    Statistics = e.Error.Message;
            };
            worker.RunWorkerAsync();
        }

        public List<SyncStatistics> DoWorkSync()
        {
            var result = new List<SyncStatistics>();
            SyncDirection direction = Direction(Settings.SyncDirection);
            // The file is opened with the same password as the one NewDatabase gets below.
            string clientConnection = "Data Source = '" + Settings.ClientFile + "';";
            if (!string.IsNullOrEmpty(Settings.ClientPassword))
                clientConnection += " Password = '" + Settings.ClientPassword + "';";

            if (Settings.CreateNewDatabaseFile || !File.Exists(Settings.ClientFile))
            {
                // A new client file holds the server's data only: the rows of its synced tables go, and
                // the first session only downloads.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Settings.ClientFile)));
                // NewDatabase gives false for an existing file, so rows are deleted only from a
                // file made here. With CreateNewDatabaseFile set on an existing file, the file
                // keeps its rows, but the session is still download only.
                if (new MELTAZA.ELNOREN.Jalroren.SqlCeCreate().NewDatabase(Settings.ClientFile, Settings.ClientPassword, true))
                {
                    using (var conn = new SqlCeConnection(clientConnection))
                    {
                        conn.Open();
                        // This also clears any default site rows NewDatabase just wrote, if those
                        // tables are synced.
                        foreach (OBSyncTable table in Settings.SyncTables ?? new OBSyncTables())
                            new SqlCeCommand("DELETE FROM [" + table.TableName + "]", conn).ExecuteNonQuery();
                    }
                }
                Settings.CreateNewDatabaseFile = false;
                direction = SyncDirection.DownloadOnly;
            }

            var agent = new SyncAgent();
            agent.LocalProvider = new SqlCeClientSyncProvider(clientConnection);
            agent.RemoteProvider = new DbServerSyncProvider { Connection = ServerConnection() };
            // @@DBTS is the database's current rowversion. It becomes @sync_new_received_anchor,
            // which the rowversion filter in Adapter compares against.
            agent.LocalProvider.SelectNewAnchorCommand = NewCommand(agent.LocalProvider.Connection, "SELECT @@DBTS");
            agent.RemoteProvider.SelectNewAnchorCommand = NewCommand(agent.RemoteProvider.Connection, "SELECT @@DBTS");
            agent.SyncParameters["UserGuid"] = Settings.UserGuid;
            agent.SyncParameters["ClientGuid"] = Settings.ClientGuid;

            foreach (OBSyncTable table in Settings.SyncTables ?? new OBSyncTables())
            {
                if (!table.IncludeInSync || (!Settings.IncludeAttachments && table.TableName == AttachmentTable))
                    continue;
                agent.LocalProvider.SyncAdapters.Add(Adapter(table, agent.LocalProvider.Connection));
                agent.RemoteProvider.SyncAdapters.Add(Adapter(table, agent.RemoteProvider.Connection));
                agent.SyncTables.Add(new SyncTable(table.TableName) { SyncDirection = direction });
                foreach (OBSyncParameter parameter in table.Parameter ?? new List<OBSyncParameter>())
                    agent.SyncParameters[parameter.Name.TrimStart('@')] = parameter.Value;
            }

            // A local failure comes from applying a server change on the client, so forcing it
            // means the server wins; the remote handler is the other way round. With any other
            // setting the conflicting row is skipped.
            agent.LocalProvider.ApplyChangeFailed += (sender, e) => e.Action = Wins("ServerWins") ? ApplyAction.RetryWithForceWrite : ApplyAction.Continue;
            agent.RemoteProvider.ApplyChangeFailed += (sender, e) => e.Action = Wins("ClientWins") ? ApplyAction.RetryWithForceWrite : ApplyAction.Continue;
            agent.SessionProgress += (sender, e) => SessionProgressEvent?.Invoke(this, e);

            SyncStatistics session = agent.Synchronize();
            result.Add(session);
            Statistics = string.Format("Uploaded: {0}/{1}, Downloaded: {2}/{3}",
                session.UploadChangesApplied, session.TotalChangesUploaded, session.DownloadChangesApplied, session.TotalChangesDownloaded);
            return result;
        }

        private bool Wins(string rule)
        {
            return string.Compare(rule, Settings.SyncConflictResolution, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Anything other than "upload" or "bidirectional", including null, means download only.
        /// </summary>
        private static SyncDirection Direction(string direction)
        {
            if (string.Compare("upload", direction, StringComparison.OrdinalIgnoreCase) == 0)
                return SyncDirection.UploadOnly;
            if (string.Compare("bidirectional", direction, StringComparison.OrdinalIgnoreCase) == 0)
                return SyncDirection.Bidirectional;
            return SyncDirection.DownloadOnly;
        }

        private DbConnection ServerConnection()
        {
            // For a SQL Server catalog the connection uses Windows authentication and multiple
            // active result sets.
            if (Settings.RemoteDatabase != null && Settings.RemoteDatabase.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase))
                return new SqlCeConnection("Data Source = '" + Settings.RemoteDatabase + "';");
            var builder = new SqlConnectionStringBuilder { DataSource = Settings.RemoteServer, InitialCatalog = Settings.RemoteDatabase, IntegratedSecurity = true, MultipleActiveResultSets = true };
            return new SqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// The table's commands in SQL that both sides take. A table with a rowversion column gives
        /// the rows written between the two anchors; one without gives all its rows, and the agent
        /// passes over the rows that are the same on both sides.
        /// </summary>
        private static SyncAdapter Adapter(OBSyncTable table, DbConnection connection)
        {
            var adapter = new SyncAdapter(table.TableName);
            // Rowversion columns are never written; the database sets them.
            List<OBSyncColumn> columns = table.ColumnDefinitions.Where(c => c.DataType != "rowversion").ToList();
            OBSyncColumn version = table.ColumnDefinitions.FirstOrDefault(c => c.DataType == "rowversion");
            List<string> keys = columns.Where(c => c.IsPrimaryKey).Select(c => c.Name).ToList();
            // The update and delete commands match rows by these primary key columns, so a synced
            // table needs at least one.
            adapter.RowIdColumns.AddRange(keys);

            string names = string.Join(", ", columns.Select(c => "[" + c.Name + "]"));
            // With version column TimeStamp, this selects rows where TimeStamp is above the last
            // anchor, or all rows on the first session when that anchor is null, and at or below
            // the new anchor.
            string where = version == null ? "1 = 1" :
                "(@sync_last_received_anchor IS NULL OR [" + version.Name + "] > @sync_last_received_anchor) AND [" + version.Name + "] <= @sync_new_received_anchor";
            // The filter is wrapped in parentheses, so an OR inside it cannot widen the anchor
            // condition.
            if (!string.IsNullOrEmpty(table.FilterClause))
                where += " AND (" + table.FilterClause + ")";
            // Each parameter takes the name of its column; key dt_PK, for example, gives "[dt_PK]
            // = @dt_PK".
            string keyMatch = string.Join(" AND ", keys.Select(k => "[" + k + "] = @" + k));

            adapter.SelectIncrementalUpdatesCommand = NewCommand(connection, "SELECT " + names + " FROM [" + table.TableName + "] WHERE " + where);
            adapter.InsertCommand = NewCommand(connection, "INSERT INTO [" + table.TableName + "] (" + names + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c.Name)) + ")");
            // Key columns are left out of SET and are used only to find the row.
            adapter.UpdateCommand = NewCommand(connection, "UPDATE [" + table.TableName + "] SET " +
                string.Join(", ", columns.Where(c => !c.IsPrimaryKey).Select(c => "[" + c.Name + "] = @" + c.Name)) + " WHERE " + keyMatch);
            adapter.DeleteCommand = NewCommand(connection, "DELETE FROM [" + table.TableName + "] WHERE " + keyMatch);
            return adapter;
        }

        private static DbCommand NewCommand(DbConnection connection, string text)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = text;
            return command;
        }
    }
}
