/*
 * Exception for a database that could not be found. Its constructors take either a server plus
 * database name or a single compact database file path, and each can optionally wrap the
 * underlying error.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class DatabaseNotFoundException : ApplicationException
    {
        private string m_serverName;
        private string m_dbName;

        /// <summary>
        /// The message is fixed at construction in the form "Database not found: server:db". The
        /// file-path constructors omit the server part and leave m_serverName null.
        /// </summary>
        public DatabaseNotFoundException(string serverName, string dbName, Exception innerException) : 
            base("Database not found: " + serverName + ":" + dbName, innerException)
        {
            m_serverName = serverName;
            m_dbName = dbName;
        }

        public DatabaseNotFoundException(string serverName, string dbName) : 
            base("Database not found: " + serverName + ":" + dbName)
        {
            m_serverName = serverName;
            m_dbName = dbName;
        }

        /// <summary>
        /// Used when opening compact SQL database
        /// </summary>
        /// <param name="dbFileName"></param>
        public DatabaseNotFoundException(string dbFileName) : base("Database not found: " + dbFileName)
        {
            // The file path is kept in the database-name field.
            m_dbName = dbFileName;
        }

        /// <summary>
        /// Used when opening compact SQL database
        /// </summary>
        /// <param name="dbFileName"></param>
        /// <param name="innerException"></param>
        public DatabaseNotFoundException(string dbFileName, Exception innerException) : 
            base("Database not found: " + dbFileName, innerException)
        {
            m_dbName = dbFileName;
        }
    }
}
