// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact): a connection to a
// database file, kept by SQLite through Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike SqlCeConnection, which opens the file through the Compact engine, Open opens the file
    /// with SQLite and checks the password there. Transactions sit on a stack whose top is the one
    /// commands run in, and Close only clears that stack. ServerVersion reports a fixed Compact
    /// version with the SQLite version added.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString = string.Empty;
        private SqliteConnection inner;
        internal readonly Stack<SqlCeTransaction> Transactions = new Stack<SqlCeTransaction>();

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? string.Empty; }
        }

        public override string Database { get { return DataSource; } }

        /// <summary>The file named by "Data Source" in the connection string.</summary>
        public override string DataSource { get { return CeConnectionString.Get(connectionString, "data source"); } }

        public override string ServerVersion { get { return "4.0.8876.1 (SQLite " + (inner != null ? inner.ServerVersion : "") + ")"; } }

        public string DatabaseIdentifier { get { return Path.GetFileNameWithoutExtension(DataSource); } }

        public override ConnectionState State
        {
            get { return inner != null && inner.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed; }
        }

        internal SqliteConnection Inner { get { return inner; } }

        internal SqlCeTransaction CurrentTransaction { get { return Transactions.Count > 0 ? Transactions.Peek() : null; } }

        public override void Open()
        {
            if (State == ConnectionState.Open)
                throw new InvalidOperationException("The connection is already open.");
            string file = DataSource;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + file + " ]", 25046);
            inner = SqliteEngine.OpenFile(file, false);
            try
            {
                if (!SqliteEngine.PasswordMatches(inner, CeConnectionString.Get(connectionString, "password")))
                    throw new SqlCeException("The specified password does not match the database password. [ Data Source = " + file + " ]", 25028);
            }
            catch
            {
                inner.Dispose();
                inner = null;
                throw;
            }
        }

        public override void Close()
        {
            if (inner != null)
            {
                Transactions.Clear();
                inner.Dispose();
                inner = null;
            }
        }

        public new SqlCeTransaction BeginTransaction() { return BeginTransaction(IsolationLevel.ReadCommitted); }

        public new SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return (SqlCeTransaction)BeginDbTransaction(isolationLevel);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            var tran = new SqlCeTransaction(this, isolationLevel, Transactions.Count);
            Transactions.Push(tran);
            return tran;
        }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        public new SqlCeCommand CreateCommand() { return new SqlCeCommand { Connection = this }; }

        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        /// <summary>Facts about the open database: locale, encryption and sizes.</summary>
        public Dictionary<string, string> GetDatabaseInfo()
        {
            // Locale, encryption mode and case sensitivity are fixed values here, whatever the
            // database was created with, unlike Compact, which reads them from the file.
            var info = new Dictionary<string, string>();
            info["Locale Identifier"] = "1033";
            info["Encryption Mode"] = string.Empty;
            info["Case Sensitive"] = "False";
            string file = DataSource;
            info["Database Size"] = File.Exists(file) ? new FileInfo(file).Length.ToString() : "0";
            return info;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads keys out of a SQL Server Compact connection string ("Data Source = 'x'; Password = y").</summary>
    internal static class CeConnectionString
    {
        public static string Get(string connectionString, string key)
        {
            foreach (string part in (connectionString ?? string.Empty).Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                string name = part.Substring(0, eq).Trim().ToLowerInvariant();
                if (name == key || (key == "data source" && name == "datasource"))
                    return part.Substring(eq + 1).Trim().Trim('\'', '"');
            }
            return string.Empty;
        }
    }
}
