using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Linq;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// General DBMS systems/servers supported by this OBDataAdapter.
    /// </summary>
    public enum DbmsSys
    {
        /// <summary>
        /// Returned when the provider type cannot be matched to a supported system.
        /// </summary>
        unknown = -1,
        /// <summary>
        /// The numeric values may be stored or compared, so existing members should keep their
        /// numbers.
        /// </summary>
        jet = 0,
        sql = 1,
        sqlce = 2
    }

    /// <summary>
    /// sql execution enumaration
    /// </summary>
    public enum ExecuteCmd
    {
        /// <summary>
        /// Chooses which execution style a caller wants for a command.
        /// </summary>
        ExecuteNonQuery,
        ExecuteReader,
        ExecuteScalar
    }

    /// <summary>
    /// Provider level contract that each DBMS component implements; this name shadows
    /// System.Data.IDbConnection inside this namespace.
    /// </summary>
    interface IDbConnection
    {
        /// <summary>
        /// Raised for any row updated during a record update on the database.
        /// </summary>
        event EventHandler<RowUpdateEventArgs> RowUpdated;

        /// <summary>
        /// Raised to report the progress of a long running operation.
        /// </summary>
        event EventHandler<PercentCompleteArgs> PercentCompleted;

        /// <summary>
        /// Initialises the connection
        /// </summary>
        /// <param name="connectionString"></param>
        void Init(string connectionString);

        /// <summary>
        /// Builds the connection from server, database and login parts instead of a full connection
        /// string.
        /// </summary>
        void Init(string dbSource, string dbName, string userName, string passWord);

        /// <summary>
        /// True when the named table exists on the connected database.
        /// </summary>
        bool FindTable(string tableName);
        /// <summary>
        /// Opens the Database connection
        /// </summary>
        /// <returns>true if no database errors</returns>
        bool Open();
        /// <summary>
        /// Closes the Database connection
        /// </summary>
        /// <returns>true if no database errors</returns>
        bool Close();

        /// <summary>
        /// Reports whether the provider connection is currently open without opening it.
        /// </summary>
        bool ConnectionOpen();

        /// <summary>
        /// Executes an Insert,Update or Delete statement against the DBS
        /// </summary>
        /// <param name="cmdText">Query string</param>
        int ExecuteNonQuery(string cmdText);

        /// <summary>
        /// Executes an Insert,Update or Delete command against the DBS
        /// </summary>
        /// <param name="command">The command object either IDbCommand</param>
        int ExecuteNonQuery(Object command);

        /// <summary>
        /// Executes an Select query against the DBS
        /// </summary>
        /// <param name="query">Query string</param>
        object ExecuteScalar(string query);

        /// <summary>
        /// Executes an Select query against the DBS
        /// </summary>
        /// <param name="cmd">The command object either IDbCommand or string</param>
        object ExecuteScalar(Object cmd);

        /// <summary>
        /// Queries the DBS
        /// </summary>
        /// <param name="command">SQL or SQLCE command to execute</param>
        DataTable QueryDT(Object command, bool acceptChangesDuringFill);

        /// <summary>
        /// Queries the DBS using query string
        /// </summary>
        /// <param name="cmdText">SQL or SQLCE select statement to execute</param>
        DataTable QueryDT(string cmdText, bool acceptChangesDuringFill);

        /// <summary>
        /// Updates the database
        /// </summary>
        /// <param name="serverChanges">Source of data to update to the database</param>
        /// <param name="deleteCmd">Delete command to execute</param>
        /// <param name="updateCmd">Update command to execute</param>
        /// <param name="insertCmd">Insert command to execute</param>
        int UpdateDB(DataTable serverChanges, Object deleteCmd, Object updateCmd, Object insertCmd);

        /// <summary>
        /// Writes the changes of one named table in the dataset; with continueUpdateOnError true,
        /// failing rows are flagged and the rest still get written.
        /// </summary>
        void UpdateDB(DataSet ds, string tableName, bool continueUpdateOnError);

        /// <summary>
        /// Writes the changes held in the table; with continueUpdateOnError true, failing rows are
        /// flagged and the rest still get written.
        /// </summary>
        void UpdateDB(DataTable updTable, bool continueUpdateOnError);

        /// <summary>
        /// Automatically create a table which does not exist on the server. Stops the table from becoming abandoned on the server
        /// </summary>
        /// <param name="dt">The datatable which has is marked as creation required by the server</param>
        void AutoCreate(DataTable dt);

        /// <summary>
        /// Restores the named database from the given backup file; false signals failure, with
        /// details in LastError.
        /// </summary>
        bool RestoreDataBase(string databaseName, string fileName);
        /// <summary>
        /// Writes a backup of the named database to the given file; false signals failure, with
        /// details in LastError.
        /// </summary>
        bool BackupDatabase(string databaseName, string fileName);

        /// <summary>
        /// Resurns last error that occured in the DbAdapter - If none returns string.empty
        /// </summary>
        string LastError
        {
            // Cleared to an empty string when no error occurred, so callers should test for empty
            // rather than null.
            get;
            set;
        }

    }
}
