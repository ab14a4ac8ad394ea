// Stand-in for System.Data.SqlServerCe.SqlCeTransaction. SQL Server Compact nests transactions;
// the outermost one is an SQLite transaction, inner ones are savepoints inside it.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;
        private readonly IsolationLevel isolationLevel;
        private readonly string savepoint;
        private bool done;

        internal SqlCeTransaction(SqlCeConnection connection, IsolationLevel isolationLevel, int depth)
        {
            this.connection = connection;
            // The isolation level is only kept to be reported back, and the SQLite transaction is
            // begun without it, whereas the library class runs the transaction at that level.
            this.isolationLevel = isolationLevel;
            if (depth == 0)
                Inner = connection.Inner.BeginTransaction();
            else
            {
                savepoint = "ce_nested_" + depth;
                Outermost.Inner.Save(savepoint);
            }
        }

        internal SqliteTransaction Inner { get; private set; }

        private SqlCeTransaction Outermost
        {
            get
            {
                SqlCeTransaction last = null;
                foreach (var t in connection.Transactions)
                    last = t;
                return last;
            }
        }

        public override IsolationLevel IsolationLevel { get { return isolationLevel; } }

        protected override DbConnection DbConnection { get { return connection; } }

        public new SqlCeConnection Connection { get { return connection; } }

        /// <summary>The transaction that commands on this connection run in (the outermost one).</summary>
        internal SqliteTransaction Active { get { return Outermost.Inner; } }

        public override void Commit() { Finish(true); }

        public override void Rollback() { Finish(false); }

        private void Finish(bool commit)
        {
            if (done && !commit)
                return; // rolling back after a failed commit: nothing is left to undo
            if (done)
                throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
            // inner transactions still open above this one end with it
            while (connection.Transactions.Count > 0 && connection.Transactions.Peek() != this)
                connection.Transactions.Peek().Finish(commit);
            done = true;
            if (connection.Transactions.Count > 0)
                connection.Transactions.Pop();
            if (Inner != null)
            {
                try
                {
                    if (commit) Inner.Commit(); else Inner.Rollback();
                }
                finally
                {
                    Inner.Dispose();
                }
            }
            else if (connection.Transactions.Count > 0)
            {
                var outer = Outermost.Inner;
                if (commit) outer.Release(savepoint); else outer.Rollback(savepoint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !done && connection.State == ConnectionState.Open)
                Rollback();
            base.Dispose(disposing);
        }
    }
}
