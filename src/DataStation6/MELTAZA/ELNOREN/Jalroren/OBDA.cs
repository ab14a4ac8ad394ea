/*
 * Wraps one database connection object, for SQL Server or SQL Server Compact, behind the
 * IOBDataAdapter members and passes most calls on to it. An InitObDataAdapter overload has to run
 * first: it stores the connection settings and creates the connection held in oDb. After that,
 * each member tests oDb's type and acts only on a match, otherwise returning false, null, -1 or an
 * empty string. Depending on the member, failures either propagate as exceptions or are copied
 * into LastError. RowUpdated events from the connection are relayed to this adapter's subscribers,
 * and DataSet updates go through SortTables so parent tables are written before their child
 * tables.
 */
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;

namespace MELTAZA.ELNOREN.Jalroren
{
    public class OBDA : OBDataAdapterBase, IOBDataAdapter, IDisposable
    {
        /// <summary>
        /// Only read when the five-argument InitObDataAdapter creates a new SQLServerConn, so
        /// changing it later does not affect a connection that already exists.
        /// </summary>
        private int connectionTimeout;
        /// <summary>
        /// Stored in lower case by the five-argument InitObDataAdapter; Dispose, DataBasesOfServer,
        /// ListAllDatabaseOfServer and ShrinkDatabase compare it against "sql", and BuildSQLCommand
        /// passes it to the query builder.
        /// </summary>
        private string dbType;
        private string dbName;
        private string userName;
        private string passWord;
        private string dbSource;
        private string lastError;

        private bool disposed;
        /// <summary>
        /// Holds a SQLServerConn or a SQLServerCEConn, or stays null until an InitObDataAdapter
        /// overload recognises the database type; every member decides what to do by testing its
        /// runtime type.
        /// </summary>
        private object oDb;               // Local Database Software Modul
        /// <summary>
        /// Created on the first AddStoredProcedure call made while a SQL Server connection is set.
        /// </summary>
        private StoredProcedures storedProcedures;
        /// <summary>
        /// Holds the same list reference that was passed to TablesNoAutoIncrement, not a copy.
        /// </summary>
        private ArrayList tableNoAutoIncrement;

        public OBDA()
        {
            connectionTimeout = 30;
            disposed = false;

            storedProcedures = null;
            dbType = string.Empty;
            dbName = string.Empty;
            userName = string.Empty;
            passWord = string.Empty;
            lastError = string.Empty;
            dbSource = string.Empty;
            oDb = null;
        }

        public object Connection
        {
            get { return oDb; }
        }

        public string DbType
        {
            get { return dbType.ToLower(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Only a SQL Server connection exposes a transaction; with no connection or a Compact
        /// connection this returns null.
        /// </summary>
        public object Transaction
        {
            get
            {
                object oTransaction = null;

                if (oDb != null)
                {
                    SQLServerConn conn = oDb as SQLServerConn;
                    if (conn != null)
                    {
                        oTransaction = conn.Transaction;
                    }
                }

                return oTransaction;
            }
        }


        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        public string DbSource
        {
            get { return dbSource; }
            set { dbSource = value; }
        }

        public string DbName
        {
            get { return dbName; }
            set { dbName = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string PassWord
        {
            get { return passWord; }
            set { passWord = value; }
        }

        public string LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }

        public event EventHandler<PercentCompleteArgs> PercentCompleted;

        public event EventHandler<RowUpdateEventArgs> RowUpdated;

        /// <summary>
        /// A type test, so a null db gives false.
        /// </summary>
        private static bool IsSqlServer(object db)
        {
            bool bReturn = false;
            if (db is SQLServerConn)
                bReturn = true;
            return bReturn;
        }

        private static bool IsSqlServerCE(object db)
        {
            bool bReturn = false;
            if (db is SQLServerCEConn)
                bReturn = true;
            return bReturn;
        }

        /// <summary>
        /// Relays the connection's RowUpdated to this adapter's subscribers. Because the event
        /// field is read at raise time, handlers added after initialisation are still reached.
        /// </summary>
        private void sql_RowUpdated(object sender, RowUpdateEventArgs e)
        {
            if (RowUpdated != null)
            {
                RowUpdated(sender, e);
            }
        }

        /// <summary>
        /// Orders the tables so that every table comes after all of its parent tables. Each pass
        /// over ds.Tables adds the tables whose parents are already placed, and passes repeat until
        /// every table is in the list. Example: with ds.Tables = [Lines, Orders] and a relation
        /// from Orders to Lines, the first pass skips Lines and adds Orders, and the second pass
        /// adds Lines, giving [Orders, Lines].
        /// </summary>
        private static ArrayList SortTables(DataSet ds)
        {
            // Keyed by table name; used only for the "already placed" lookup, while originalTables
            // keeps the order.
            Hashtable sortedTables = new Hashtable();
            ArrayList originalTables = new ArrayList(ds.Tables.Count);
            while (originalTables.Count < ds.Tables.Count)
            {
                foreach (DataTable table in ds.Tables)
                {
                    if (!sortedTables.ContainsKey(table.TableName))
                    {
                        bool allParentsSorted = true;
                        foreach (DataRelation rel in table.ParentRelations)
                        {
                            if (!sortedTables.ContainsKey(rel.ParentTable.TableName))
                            {
                                allParentsSorted = false;
                                break;
                            }
                        }
                        if (allParentsSorted)
                        {
                            sortedTables.Add(table.TableName, table);
                            originalTables.Add(table);
                        }
                    }
                }
            }

            return originalTables;
        }

        /// <summary>
        /// The query builder receives the stored lower-case dbType, so the SQL text follows the
        /// dialect chosen at initialisation.
        /// </summary>
        private string BuildSQLCommand(OBDAQuery query)
        {
            return query.BuildSqlQuery(dbType);
        }


        /// <summary>
        /// Callers check IsSqlServer first, so the cast holds. Steps run in order: create the
        /// database, open it, build the tables, and add the relations only if the tables were
        /// built. The result is true only when all of these succeed; the connection is closed after
        /// the build attempt either way, and exceptions propagate to the caller.
        /// </summary>
        private bool CreateSQLServerDatabase(DataSet structure)
        {
            SQLServerConn conn;

            bool result = false;
            conn = (SQLServerConn)oDb;
            lastError = "";
            try
            {
                if (conn.CreateDatabase())
                {
                    try
                    {
                        if (conn.Open())
                        {
                            if (conn.BuildDBStructure(structure))
                            {
                                conn.AddRelations(structure);
                                result = true;
                            }
                            conn.Close();
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        #region IDisposable Members

        /// <summary>
        /// Closes a SQL Server connection or disposes a Compact one, chosen by the stored dbType,
        /// and then drops the reference. disposed is set even when disposing is false, so later
        /// calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (oDb != null)
                    {
                        if (dbType == "sql")
                        {
                            SQLServerConn conn = (SQLServerConn)oDb;
                            conn.Close();
                        }
                        else if (dbType == DbmsSys.sqlce.ToString())
                        {
                            var sqlServerCeConn = oDb as SQLServerCEConn;
                            sqlServerCeConn?.Dispose();
                        }
                        oDb = null;
                    }
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Renames dbSource\dbName to the same path with a .bak extension, deleting any existing
        /// .bak first because File.Move fails when the target exists. On failure it records the
        /// message and rethrows.
        /// </summary>
        private bool MoveFile(string dbSource, string dbName)
        {
            bool bRet = false;
            string originalFile = System.IO.Path.Combine(dbSource, dbName);
            string newFile = System.IO.Path.ChangeExtension(originalFile, ".bak");

            try
            {
                if (System.IO.File.Exists(newFile))
                {
                    System.IO.File.Delete(newFile);
                }

                System.IO.File.Move(originalFile, newFile);
                bRet = true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                throw;
            }
            return bRet;
        }

        /// <summary>
        /// Opens the SQL Server connection and runs RESTORE DATABASE with the stored dbName and the
        /// given file. It returns true only if the command completes, and closes the connection in
        /// finally whether or not the restore succeeded.
        /// </summary>
        private bool RestoreSQLBackup(string sourceLocation)
        {
            bool bRet = false;
            if (oDb != null)
            {
                SQLServerConn conn = (SQLServerConn)oDb;
                if (conn.Open())
                {
                    SqlCommand cmd = conn.Connection.CreateCommand();
                    cmd.CommandText = "RESTORE DATABASE @dbName FROM DISK = @sourceLocation";
                    cmd.Parameters.AddWithValue("@dbName", dbName);
                    cmd.Parameters.AddWithValue("@sourceLocation", sourceLocation);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        bRet = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            return bRet;
        }

        #endregion

        #region IOBDataAdapter Members

        /// <summary>
        /// Ignored unless a SQL Server connection is set. Each call registers the procedure name
        /// and then adds one parameter to it.
        /// </summary>
        public void AddStoredProcedure(string nameOfStoredProcedure
            , string parameter, object type, int size, object parameterValue)
        {
            if (IsSqlServer(oDb))
            {
                if (storedProcedures == null)
                {
                    storedProcedures = new StoredProcedures();
                }
                storedProcedures.CreateNewCommand(nameOfStoredProcedure);
                storedProcedures.AddParameter(
                    nameOfStoredProcedure,
                    parameter,
                    type,
                    size,
                    parameterValue
                    );
            }
        }


        /// <summary>
        /// Requires the target folder to exist. Path.GetDirectoryName of a bare name such as
        /// "backup.bak" is empty, and Directory.Exists of that is false, so such a name returns
        /// false without trying.
        /// </summary>
        public bool BackupDatabase(string databaseName, string fileName)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if ((db != null) && (System.IO.Directory.Exists(
                    System.IO.Path.GetDirectoryName(fileName))))
            {
                // Attaches the handlers subscribed to this adapter at the moment of the call;
                // handlers added afterwards are not attached to the connection.
                db.PercentCompleted += this.PercentCompleted;
                bReturn = db.BackupDatabase(databaseName, fileName);
            }
            return bReturn;
        }

        /// <summary>
        /// Declared with new, so it hides the base class member; a call made through an
        /// OBDataAdapterBase reference reaches the base version instead. Exceptions are caught and
        /// their message stored in LastError, giving false.
        /// </summary>
        public new bool Close()
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                try
                {
                    bReturn = db.Close();
                }
                catch (Exception exc)
                {
                    lastError = exc.Message;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Only SQL Server is handled; any other connection returns false.
        /// </summary>
        public bool CreateDatabase(DataSet structure)
        {
            bool bReturn = false;
            if (IsSqlServer(oDb))
            {
                bReturn = CreateSQLServerDatabase(structure);
            }

            return bReturn;
        }


        public bool CreateOBDSUser(string sqlLogin, string sqlUser, string database)
        {
            bool bReturn = false;

            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                bReturn = db.AddDataBaseUser(sqlLogin, sqlUser, database);
            }
            return bReturn;
        }

        /// <summary>
        /// The timeout is copied before initialisation so the new SQLServerConn is created with it.
        /// Initialising from the stored settings gives the copy its own separate connection object.
        /// </summary>
        public IOBDataAdapter Clone()
        {
            OBDA newDataAdapter = new OBDA { connectionTimeout = connectionTimeout };
            newDataAdapter.InitObDataAdapter(dbType, dbSource, dbName, userName, passWord);
            return newDataAdapter;
        }


        /// <summary>
        /// The database user is added, with the same name as the login, only after the server login
        /// has been created; either step failing gives false.
        /// </summary>
        public bool CreateOBDSUserLogin(string sqlLogin, string sqlLoginPwd, string database)
        {
            bool bReturn = false;

            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                if (db.AddServerLogin(sqlLogin, sqlLoginPwd, database))
                {
                    bReturn = db.AddDataBaseUser(sqlLogin, sqlLogin, database);
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Same lookup as DataBaseLogFile, but for the ".mdf" data file. Returns empty when no SQL
        /// Server connection is set.
        /// </summary>
        public string DataBaseDataFile(string dataBaseName)
        {
            string strFile = string.Empty;
            SQLServerConn conn = oDb as SQLServerConn;
            if (conn != null)
            {
                try
                {
                    strFile = conn.DataBaseDataFile(dataBaseName, ".mdf");
                }
                catch
                {
                    throw;
                }
            }
            return strFile;
        }

        /// <summary>
        /// Works on either connection state and leaves it as it found it: an open connection is
        /// used directly, a closed one is opened, queried and closed again. If Open returns false
        /// the result stays empty.
        /// </summary>
        public string DataBasePrimaryFolder(string dataBaseName)
        {
            string returnVal = string.Empty;
            SQLServerConn conn = oDb as SQLServerConn;
            if (conn != null)
            {
                try
                {
                    if (conn.ConnectionOpen())
                    {
                        returnVal = conn.DataBasePrimaryFolder(dataBaseName);
                    }
                    else
                    {
                        if (conn.Open())
                        {
                            returnVal = conn.DataBasePrimaryFolder(dataBaseName);
                            conn.Close();
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Same lookup as DataBaseDataFile, but for the ".ldf" log file.
        /// </summary>
        public string DataBaseLogFile(string dataBaseName)
        {
            string strFile = string.Empty;
            SQLServerConn conn = oDb as SQLServerConn;
            if (conn != null)
            {
                try
                {
                    strFile = conn.DataBaseDataFile(dataBaseName, ".ldf");
                }
                catch
                {
                    throw;
                }
            }
            return strFile;
        }

        /// <summary>
        /// Requires dbType "sql", which only the five-argument InitObDataAdapter stores; otherwise
        /// returns null.
        /// </summary>
        public ArrayList DataBasesOfServer()
        {
            if ((oDb != null) && (dbType == "sql"))
            {
                SQLServerConn db = (SQLServerConn)oDb;
                try
                {
                    return db.ListAllDatabaseOfServer();
                }
                catch
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// For SQL Server, the server info list gets one extra two-element entry {"Database",
        /// current database name}. A Compact connection returns its info unchanged, and no
        /// connection gives null.
        /// </summary>
        public ArrayList DBMSInfo()
        {
            ArrayList a = null;
            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                a = db.ServerInfo();
                string[] s = new string[2];
                s[0] = "Database";
                s[1] = db.Connection.Database;
                a.Add(s);
                return a;
            }
            SQLServerCEConn dbce = oDb as SQLServerCEConn;
            if (dbce != null)
            {
                a = dbce.ServerInfo();
                return a;
            }
            return a;
        }

        /// <summary>
        /// Returns null unless the SQL Server connection is already open, so Open has to be called
        /// first.
        /// </summary>
        public SqlDataReader ExecuteReader(SqlCommand cmd)
        {
            SqlDataReader sqlDataReader = null;
            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                if (db.ConnectionOpen())
                {
                    sqlDataReader = db.ExecuteReader(cmd);
                }
            }
            return sqlDataReader;
        }

        public SqlCeDataReader ExecuteReader(SqlCeCommand cmd)
        {
            SqlCeDataReader sqlCeDataReader = null;
            SQLServerCEConn db = oDb as SQLServerCEConn;
            if (db != null)
            {
                sqlCeDataReader = db.ExecuteReader(cmd);
            }
            return sqlCeDataReader;
        }

        /// <summary>
        /// Takes a SqlCommand but runs it through the Compact connection; it returns null when the
        /// connection is SQL Server.
        /// </summary>
        public SqlCeDataReader ExecuteCeReader(SqlCommand cmd)
        {
            SqlCeDataReader sqlCeDataReader = null;
            SQLServerCEConn db = oDb as SQLServerCEConn;
            if (db != null)
            {
                sqlCeDataReader = db.ExecuteReader(cmd);
            }
            return sqlCeDataReader;
        }

        /// <summary>
        /// Returns -1 when no connection is set. This overload copies the connection's LastError,
        /// whereas the string overload leaves LastError as it was.
        /// </summary>
        public int ExecuteNonQuery(object cmd)
        {
            int returnVal = -1;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                returnVal = db.ExecuteNonQuery(cmd);
                lastError = db.LastError;
            }
            return returnVal;
        }

        public int ExecuteNonQuery(string sqlQuery)
        {
            int returnVal = -1;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                returnVal = db.ExecuteNonQuery(sqlQuery);
            }
            return returnVal;
        }

        /// <summary>
        /// A missing connection, a null result, DBNull or a caught exception all yield default(T);
        /// an exception's message goes to LastError. Otherwise the value is cast directly, so T
        /// must match the returned type exactly.
        /// </summary>
        public T ExecuteScalar<T>(object cmd)
        {
            object oReturn = null;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                try
                {
                    oReturn = db.ExecuteScalar(cmd);
                }
                catch (Exception exc)
                {
                    LastError = exc.Message;
                }
            }
            if (oReturn == null)
            {
                return default(T);
            }
            if (oReturn == DBNull.Value)
            {
                return default(T);
            }
            return (T)oReturn;
        }

        /// <summary>
        /// An empty query or a missing connection leaves the result null before the cast.
        /// </summary>
        public T ExecuteScalarSQL<T>(string query)
        {
            object oReturn = null;
            if (query.Length > 0)
            {
                IDbConnection db = oDb as IDbConnection;
                if (db != null)
                {
                    oReturn = db.ExecuteScalar(query);
                }
            }
            return (T)oReturn;
        }

        public DataSet ExecuteStoredProcedure(SqlCommand cmd)
        {
            DataSet returnVal = null;
            if (cmd != null)
            {
                SQLServerConn db = oDb as SQLServerConn;
                if (db != null)
                {
                    returnVal = db.ExecuteStoredProcedure(cmd);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Restores the connection state afterwards: when the connection was closed it is opened
        /// for the call and closed again; when it was already open it stays open.
        /// </summary>
        public DataSet ExecuteStoredProcedure(object[] parameters, string procedure)
        {
            DataSet returnVal = null;

            if (IsSqlServer(oDb))
            {
                SQLServerConn db = oDb as SQLServerConn;
                if (db != null)
                {
                    if (!db.ConnectionOpen())
                    {
                        Open();
                        returnVal = db.ExecuteStoredProcedure(parameters, procedure);
                        Close();
                    }
                    else
                    {
                        returnVal = db.ExecuteStoredProcedure(parameters, procedure);
                    }
                }
            }
            return returnVal;
        }

        public bool FindTable(string tableName)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                bReturn = db.FindTable(tableName);
            }
            return bReturn;
        }

        public DataTable GetColumnInfo(string tableName)
        {
            if (IsSqlServer(oDb))
            {
            }
            else if (IsSqlServerCE(oDb))
            {
            }
            return null;
        }

        public DataTable GetDataBaseConnections()
        {
            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                return db.GetDataBaseConnections();
            }
            return null;
        }

        public string GetDBVersionInfo()
        {
            string strInfo = string.Empty;
            if (IsSqlServer(oDb))
            {
                SQLServerConn sqlDb = oDb as SQLServerConn;
                if (sqlDb != null)
                {
                    // @@VERSION yields a single row, so the loop keeps that row's only column.
                    SqlDataReader info = sqlDb.QueryDR("SELECT @@VERSION AS 'SQL Server Version'");
                    if (info != null)
                    {
                        while (info.Read())
                        {
                            strInfo = info[0].ToString();
                        }
                        info.Close();
                    }
                }
            }
            return strInfo;
        }

        public string GetSqlServerHostName()
        {
            string strInfo = string.Empty;
            if (IsSqlServer(oDb))
            {
                SQLServerConn sqlDb = oDb as SQLServerConn;
                if (sqlDb != null) strInfo = sqlDb.GetServerName();
            }
            return strInfo;
        }

        /// <summary>
        /// When a connection already exists it is re-initialised with the connection string and
        /// subscribed again. Otherwise only "sql" creates a new SQLServerConn, without applying
        /// connectionTimeout, and this overload leaves dbType and the other stored settings
        /// unchanged.
        /// </summary>
        public void InitObDataAdapter(string dbType, string connectionString)
        {
            string dbTypeToLower = dbType.ToUpper(CultureInfo.InvariantCulture);

            IDbConnection conn = oDb as IDbConnection;
            if (conn != null)
            {
                conn.Init(connectionString);
                conn.RowUpdated += sql_RowUpdated;
            }
            else if (StrEq(dbTypeToLower, "sql"))
            {
                var sqlDbConn = new SQLServerConn();
                oDb = sqlDbConn;
                sqlDbConn.Init(connectionString);
                sqlDbConn.RowUpdated += sql_RowUpdated;
            }
        }

        /// <summary>
        /// Only re-initialises an existing SQL Server connection from a data source, directory and
        /// file; with no connection set it does nothing.
        /// </summary>
        public void InitObDataAdapter(string dbType, string dataSource
            , string dataDirectory, string dataFile)
        {
            if (IsSqlServer(oDb))
            {
                SQLServerConn db = oDb as SQLServerConn;
                if (db != null)
                {
                    db.Init(dataSource, dataDirectory, dataFile);
                    db.RowUpdated += sql_RowUpdated;
                }
            }
        }

        /// <summary>
        /// Stores the settings first, so Clone and the dbType checks in other members see them even
        /// if no connection gets created. It reuses an existing connection, or else creates a SQL
        /// Server connection for "sql" or a Compact one for the sqlce name. Any other type leaves
        /// oDb null, and every other member then falls back to its default result.
        /// </summary>
        public void InitObDataAdapter(
            string dbType
            , string dbSource
            , string dbName
            , string userName
            , string passWord
            )
        {

            this.dbSource = dbSource;
            this.dbType = dbType.ToLower(CultureInfo.InvariantCulture);
            this.dbName = dbName;
            this.userName = userName;
            this.passWord = passWord;


            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                db.Init(this.dbSource, this.dbName, this.userName, this.passWord);
                db.RowUpdated += sql_RowUpdated;
            }
            else if (StrEq(dbType, "sql"))
            {
                var sqlDbConn = new SQLServerConn();
                oDb = sqlDbConn;
                sqlDbConn.ConnectionTimeout = connectionTimeout;
                sqlDbConn.Init(this.dbSource, this.dbName, this.userName, this.passWord);
                sqlDbConn.RowUpdated += sql_RowUpdated;
            }
            else if (StrEq(dbType, DbmsSys.sqlce.ToString()))
            {
                var dbConn = new SQLServerCEConn();
                oDb = dbConn;
                dbConn.Init(this.dbSource, this.dbName, this.userName, this.passWord);
                dbConn.RowUpdated += sql_RowUpdated;
            }
        }

        public bool IsConnectionOpen()
        {
            bool bReturn = false;

            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                bReturn = db.ConnectionOpen();
            }
            return bReturn;
        }

        public ArrayList ListAllDatabaseOfServer()
        {
            if ((oDb != null) && (dbType == "sql"))
            {
                SQLServerConn db = (SQLServerConn)oDb;
                try
                {
                    return db.ListAllDatabaseOfServer();
                }
                catch
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists servers through a static call, so the current connection is used only to confirm
        /// that the adapter is SQL Server.
        /// </summary>
        public ArrayList ListAllRegisteredServers()
        {
            if (oDb is SQLServerConn)
            {
                try
                {
                    return SQLServerConn.ListAllRegisteredServers();
                }
                catch
                {
                    throw;
                }
            }
            return null;
        }


        /// <summary>
        /// Each entry is the server name, with "\" and the instance name appended when there is an
        /// instance, for example "SRV01\INST1". Without a SQL Server connection the list is empty,
        /// not null.
        /// </summary>
        public ArrayList ListAllSQLServers()
        {
            ArrayList alServer = new ArrayList();
            if (oDb is SQLServerConn)
            {
                var sqlServer = SQLServerConn.GetServerInfo();
                if (sqlServer != null)
                {
                    foreach (var server in sqlServer)
                    {
                        var oServerName = server.Name;
                        if ((server.InstanceName != null) && (server.InstanceName.Length > 0))
                            oServerName += "\\" + server.InstanceName;

                        alServer.Add(oServerName);
                    }
                }
            }
            return alServer;
        }

        /// <summary>
        /// Hides the base Open the same way Close does. An already open connection counts as
        /// success and clears LastError; otherwise the connection's own LastError is copied, and an
        /// exception's message is stored with false returned.
        /// </summary>
        public new bool Open()
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                try
                {
                    if (!db.ConnectionOpen())
                    {
                        bReturn = db.Open();
                        lastError = db.LastError;
                    }
                    else
                    {
                        bReturn = true;
                        lastError = string.Empty;
                    }
                }
                catch (Exception exc)
                {
                    lastError = exc.Message;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Only this overload copies the connection's LastError after the query.
        /// </summary>
        public DataTable QueryDT(object cmd, bool acceptChangesDuringFill)
        {
            DataTable returnTable = null;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                returnTable = db.QueryDT(cmd, acceptChangesDuringFill);
                LastError = db.LastError;
            }
            return returnTable;
        }

        public DataTable QueryDT(string sqlQuery, bool acceptChangesDuringFill)
        {
            DataTable returnTable = null;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                returnTable = db.QueryDT(sqlQuery, acceptChangesDuringFill);
            }
            return returnTable;
        }

        public DataTable QueryDT(OBDAQuery query, bool acceptChangesDuringFill)
        {
            DataTable returnTable = null;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                string sqlQuery = BuildSQLCommand(query);
                returnTable = db.QueryDT(sqlQuery, acceptChangesDuringFill);
            }
            return returnTable;
        }

        /// <summary>
        /// Requires the backup file to exist. Progress handlers are attached as in BackupDatabase,
        /// and the connection's LastError is copied afterwards.
        /// </summary>
        public bool RestoreDatabase(string databaseName, string fileName)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if ((db != null) && (System.IO.File.Exists(fileName)))
            {
                db.PercentCompleted += this.PercentCompleted;
                bReturn = db.RestoreDataBase(databaseName, fileName);
                lastError = db.LastError;
            }
            return bReturn;
        }

        public bool RunMaintenance()
        {
            bool bReturn = false;
            SQLServerConn db = oDb as SQLServerConn;
            if (db != null)
            {
                return db.RunMaintenance();
            }
            return bReturn;
        }

        /// <summary>
        /// Requires dbType "sql"; exceptions are turned into false with the message in LastError.
        /// </summary>
        public bool ShrinkDatabase(string dataBaseName, int freeSpaceInPercent)
        {
            bool bRet = false;
            if ((oDb != null) && (dbType == "sql"))
            {
                SQLServerConn db = (SQLServerConn)oDb;
                try
                {
                    bRet = db.ShrinkDatabase(dataBaseName, freeSpaceInPercent);
                }
                catch (Exception e)
                {
                    lastError = e.Message;
                }
            }
            return bRet;
        }

        public void TablesNoAutoIncrement(ArrayList tableList)
        {
            tableNoAutoIncrement = tableList;
        }

        /// <summary>
        /// Returns true whenever a connection exists, since UpdateDB's outcome is not checked;
        /// exceptions from it propagate.
        /// </summary>
        public bool Update(DataTable data, object deleteCmd, object updateCmd, object insertCmd)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                db.UpdateDB(data, deleteCmd, updateCmd, insertCmd);
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// With autoCreation, AutoCreate runs before the rows are written, so the table can be
        /// created first.
        /// </summary>
        public bool Update(DataTable data, bool autoCreation)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                if (autoCreation)
                {
                    db.AutoCreate(data);
                }
                db.UpdateDB(data, false);
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Writes the tables in the order from SortTables, so parent rows are stored before the
        /// child rows that refer to them. Each table is auto-created, when requested, just before
        /// its own update.
        /// </summary>
        public bool Update(DataSet data, bool autoCreation)
        {
            bool bReturn = false;
            IDbConnection db = oDb as IDbConnection;
            if (db != null)
            {
                var tables = SortTables(data);
                foreach (object t in tables)
                {
                    DataTable t1 = t as DataTable;
                    if (t1 != null)
                    {
                        if (autoCreation)
                            db.AutoCreate(t1);
                        db.UpdateDB(data, t1.TableName, false);
                    }
                }
                bReturn = true;
            }
            return bReturn;
        }

        #endregion
    }
}
