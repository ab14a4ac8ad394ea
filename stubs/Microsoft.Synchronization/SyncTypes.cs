// Stand-in for Microsoft Sync Framework (Microsoft.Synchronization.Data): the session values that the
// sync parts read (statistics, progress, the conflict and its chosen action).
using System;
using System.Data;

namespace Microsoft.Synchronization.Data
{
    /// <summary>Which way a table's changes go in a session.</summary>
    public enum SyncDirection { DownloadOnly, UploadOnly, Bidirectional, Snapshot }

    public enum ConflictType { Unknown, ClientInsertServerInsert, ClientUpdateServerUpdate, ClientUpdateServerDelete, ClientDeleteServerUpdate, ErrorsOccurred }

    /// <summary>Continue skips the change; RetryWithForceWrite writes it over the other side's row.</summary>
    public enum ApplyAction { Continue, RetryApplyingRow, RetryWithForceWrite }

    /// <summary>The same row changed on both sides: each side's row in a table named after the synced table.</summary>
    public class SyncConflict
    {
        public SyncConflict(ConflictType conflictType, DataTable clientChange, DataTable serverChange)
        {
            ConflictType = conflictType;
            ClientChange = clientChange;
            ServerChange = serverChange;
        }

        public ConflictType ConflictType { get; private set; }
        public DataTable ClientChange { get; private set; }
        public DataTable ServerChange { get; private set; }
    }

    public class ApplyChangeFailedEventArgs : EventArgs
    {
        public ApplyChangeFailedEventArgs(SyncConflict conflict)
        {
            Conflict = conflict;
            Action = ApplyAction.Continue;
        }

        public SyncConflict Conflict { get; private set; }
        public ApplyAction Action { get; set; }
    }

    public class SessionProgressEventArgs : EventArgs
    {
        public SessionProgressEventArgs(string tableName, int percentCompleted)
        {
            TableName = tableName;
            PercentCompleted = percentCompleted;
        }

        public string TableName { get; private set; }
        public int PercentCompleted { get; private set; }
    }

    /// <summary>Counts of one session: changes selected on each side and applied.</summary>
    public class SyncStatistics
    {
        public int TotalChangesUploaded { get; internal set; }
        public int UploadChangesApplied { get; internal set; }
        public int TotalChangesDownloaded { get; internal set; }
        public int DownloadChangesApplied { get; internal set; }
    }

    /// <summary>A table taking part in a session.</summary>
    public class SyncTable
    {
        public SyncTable(string tableName) { TableName = tableName; SyncDirection = SyncDirection.Bidirectional; }

        public string TableName { get; private set; }
        public SyncDirection SyncDirection { get; set; }
    }
}
