/*
 * Exception raised when a database is locked for maintenance, carrying the server, database, lock
 * level and lock description for display and handling.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class DatabaseLockedForMaintenanceException : ApplicationException
    {
        private string serverName;
        private string dbName;
        private int lockLevel;
        private string lockDescription;

        public DatabaseLockedForMaintenanceException(string serverName, string dbName, int lockLevel, string lockDescription)
        {
            this.serverName = serverName;
            this.dbName = dbName;
            this.lockLevel = lockLevel;
            this.lockDescription = lockDescription;
        }

        /// <summary>
        /// The message is built on each read from the stored fields rather than passed to the base
        /// constructor, for example "Database locked for maintenance: srv:main - lock level 2
        /// (backup)".
        /// </summary>
        public override string Message
        {
            get
            {
                return "Database locked for maintenance: " + serverName + ":" + dbName + " - lock level " + lockLevel + " (" + lockDescription + ")";
            }
        }

        /// <summary>
        /// Gets a description of why the database is locked
        /// </summary>
        public string LockDescription
        {
            get { return lockDescription; }
        }

        /// <summary>
        /// Gets the database lock level
        /// </summary>
        public int LockLevel
        {
            get { return lockLevel; }
        }
    }
}
