using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Linq;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// The MELTAZA Data Adapter Interface is used by applications to connect to different dbms providers using different
    /// native access methodologies e.g. SQL Server, SQL Server Compact Edition, Access etc. The implementation
    /// for any DBMS provider is handled as a component. The Jalroren Data Adapter routes all method calls
    /// to the correct dbms component.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IOBDataAdapter
    {
        /// <summary>
        /// Governs the connection time out before a connection attempt is aborted.
        /// </summary>
        int ConnectionTimeout { get; set; }

        /// <summary>
        /// Returns the list of available connections using the current provider.
        /// </summary>
        DataTable GetDataBaseConnections();

        /// <summary>
        /// The username to use in connecting to the database
        /// </summary>
        string UserName { get; set; }
        /// <summary>
        /// The password to use when connecting to the database
        /// </summary>
        string PassWord { get; set; }
        /// <summary>
        /// The Database name to connect to on the server
        /// </summary>
        string DbName { get; set; }
        /// <summary>
        /// The type of database
        /// </summary>
        string DbType { get; }
        /// <summary>
        /// The Server Name to connect to
        /// </summary>
        string DbSource { get; set; }

        /// <summary>
        /// Create a database based on the structure defined by the dataset
        /// </summary>
        bool CreateDatabase(DataSet structure);


        /// <summary>
        /// True when the underlying provider connection is currently open.
        /// </summary>
        bool IsConnectionOpen();
        /// <summary>
        /// Open the database connection
        /// </summary>
        bool Open();

        /// <summary>
        /// Close the database connection
        /// </summary>
        bool Close();

        /// <summary>
        /// Execute a non query an update,delete or insert query which return no query.
        /// </summary>
        int ExecuteNonQuery(string sqlQuery);
        /// <summary>
        /// Returns a single value of the specified type from a query.
        /// </summary>
        T ExecuteScalar<T>(object cmd);

        /// <summary>
        /// Runs a SQL text statement and converts its single result value to T.
        /// </summary>
        T ExecuteScalarSQL<T>(string query);
        /// <summary>
        /// Executre a prepared SqlCommand or SqlCeCommand object which returns no values
        /// </summary>
        int ExecuteNonQuery(object cmd);
        /// <summary>
        /// Execute a SQL SELECT prepared SqlCommand.
        /// </summary>
        SqlDataReader ExecuteReader(SqlCommand cmd);
        /// <summary>
        /// Execute a  SQL SELECT prepared SQLCE command
        /// </summary>
        SqlCeDataReader ExecuteReader(SqlCeCommand cmd);
        /// <summary>
        /// Execute a SQL Select prepared SqlCommand on SqlServerCE
        /// </summary>
        SqlCeDataReader ExecuteCeReader(SqlCommand cmd);
        /// <summary>
        /// Execute a stored procedure
        /// </summary>
        DataSet ExecuteStoredProcedure(Object[] parameters, string procedure);
        /// <summary>
        /// Execute a stored procedure which has already been prepared as a SqlCommand
        /// </summary>
        DataSet ExecuteStoredProcedure(SqlCommand cmd);
        /// <summary>
        /// Query the database to return a datatable.
        /// </summary>
        DataTable QueryDT(OBDAQuery query, bool acceptChangesDuringFill);
        /// <summary>
        /// Query the database to return a datatable using a sql statement.
        /// </summary>
        DataTable QueryDT(string sqlQuery, bool acceptChangesDuringFill);
        /// <summary>
        /// Query the database to return a datatable where a command is already prepared.
        /// </summary>
        DataTable QueryDT(Object cmd, bool acceptChangesDuringFill);


        /// <summary>
        /// Update data on the data source.
        /// </summary>
        bool Update(DataSet data, bool autoCreation);
        /// <summary>
        /// Main interface to update a set of data in both SQL CE and SQL server.
        /// </summary>
        bool Update(DataTable serverChanges, object deleteCmd, object updateCmd, object insertCmd);
        /// <summary>
        /// Main interface to update a set of data in both SQL CE and SQL server.
        /// </summary>
        bool Update(DataTable data, bool autoCreation);

        /// <summary>
        /// Backup the current database as a .bak file
        /// </summary>
        bool BackupDatabase(string databaseName, string fileName);

        /// <summary>
        /// Restore a database given a .bak file
        /// </summary>
        bool RestoreDatabase(string databaseName, string fileName);

        /// <summary>
        /// Run maintenance related tasks for the current database type.
        /// </summary>
        bool RunMaintenance();

        /// <summary>
        /// Called in order to indicate which tables do not require auto ident columns to be droppped=
        /// </summary>
        void TablesNoAutoIncrement(ArrayList tableList);

        //============================================
        // FUNCTIONS FOR STANDALONE DBADAPTER.DLL USE
        //============================================
        /// <summary>
        /// Initialises the OB Data Adapter for a server, database and login
        /// </summary>
        void InitObDataAdapter(string dbType, string dbSource, string dbName, string userName, string passWord);
        /// <summary>
        /// Initialises the data adapter for a localdb given the name and data directory
        /// </summary>
        void InitObDataAdapter(string dbType, string dataSource, string dataDirectory, string dataFile);
        /// <summary>
        /// Initialises the OB Data Adapter to use a full customized connection string
        /// </summary>
        void InitObDataAdapter(string dbType, string connectionString);

        /// <summary>
        /// Returns the version of the database server used
        /// </summary>
        string GetDBVersionInfo();

        /// <summary>
        /// Returns the current hostname of the sql server
        /// </summary>
        string GetSqlServerHostName();

        /// <summary>
        /// Returns information about the database management system.
        /// </summary>
        ArrayList DBMSInfo();

        /// <summary>
        /// Returns column details for the named table as a DataTable.
        /// </summary>
        DataTable GetColumnInfo(string tableName);

        /// <summary>
        /// Returns the last error produced by any db operation
        /// </summary>
        string LastError
        {
            // An empty string means no error has been recorded.
            get;
            set;
        }

        /// <summary>
        /// True when the named table exists in the current database.
        /// </summary>
        bool FindTable(string tableName);

        /// <summary>
        /// Returns all sql servers running on a network
        /// </summary>
        ArrayList ListAllSQLServers();
        /// <summary>
        /// Returns all databases ocntained within the server
        /// </summary>
        ArrayList ListAllDatabaseOfServer();
        /// <summary>
        /// Returns a clean transaction object which can be used in the commit operation for the current dbms implementation
        /// </summary>
        object Transaction { get; }

        /// <summary>
        /// Event handler for any row updated during a record update on the database. 
        /// </summary>
        event EventHandler<RowUpdateEventArgs> RowUpdated;

        /// <summary>
        /// Creates a server login with the given password for use with the named database.
        /// </summary>
        bool CreateOBDSUserLogin(string sqlLogin, string sqlLoginPwd, string database);

        /// <summary>
        /// Maps an existing server login to a database user in the named database.
        /// </summary>
        bool CreateOBDSUser(string sqlLogin, string sqlUser, string database);

        /// <summary>
        /// Create a clone of the current object
        /// </summary>
        IOBDataAdapter Clone();
        /// <summary>
        /// Returns the current database connection
        /// </summary>
        object Connection { get; }

        //==================================
        // END FUNCTIONS FOR STANDALONE DBADAPTER.DLL USE
        //==================================
    }
}
