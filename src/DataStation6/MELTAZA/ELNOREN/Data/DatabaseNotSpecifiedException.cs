/*
 * Exception for missing database location settings, covering either a compact database path or a
 * server and database name pair, with ToString describing which part is missing.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class DatabaseNotSpecifiedException : ApplicationException
    {
        private string m_serverName;
        private string m_dbName;
        private bool m_isCompact = false;

        /// <summary>
        /// Null names are replaced with empty strings so that ToString can test lengths without
        /// null checks.
        /// </summary>
        public DatabaseNotSpecifiedException(string serverName, string dbName)
        {
            m_serverName = serverName ?? "";
            m_dbName = dbName ?? "";
        }

        /// <summary>
        /// Both names are set empty here. ToString checks the compact flag first, so the names only
        /// matter when isCompact is false, and then both are reported as not specified.
        /// </summary>
        public DatabaseNotSpecifiedException(bool isCompact)
        {
            m_serverName = "";
            m_dbName = "";
            m_isCompact = isCompact;

        }

        public override string ToString()
        {
            if (m_isCompact)
            {
                return "Database path is not specified";
            }
            else
            {
                // A null server or database name from the two-string constructor is stored as empty
                // and reported as not specified.
                if (m_serverName.Length == 0 && m_dbName.Length == 0)
                    return "Server name and database name not specified.";
                else if (m_serverName.Length == 0)
                    return "Server name not specified.  DB Name = " + m_dbName;
                else if (m_dbName.Length == 0)
                    return "Database name not specified.  Server = " + m_serverName;
                else
                    return "Error with server/database names";
            }
        }
    }
}
