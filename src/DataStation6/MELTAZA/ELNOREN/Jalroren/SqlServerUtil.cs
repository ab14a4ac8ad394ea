using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace MELTAZA.ELNOREN.Jalroren
{
    #region

    public delegate void OnServersFound(DataTable visibleServers);

    /// <summary>
    ///     Needed for EventHandler to get Percent away to the UI
    /// </summary>
    public class PercentCompleteArgs : EventArgs
    {
        private int percent;

        public PercentCompleteArgs(int percent)
        {
            // Percent as reported by SMO, 0 to 100.
            this.percent = percent;
        }

        public PercentCompleteArgs()
        {
            // Starts at 0 before any progress is known.
            percent = 0;
        }

        public int Percent
        {
            get { return percent; }

            set { percent = value; }
        }
    }

    #endregion

    public class SqlServerUtil : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Current open connection to the server
        /// </summary>
        private SqlConnection conn;

        private string lastErrorMessage;

        public SqlServerUtil()
        {
            lastErrorMessage = string.Empty;
            conn = null;
            disposed = false;
        }

        /// <summary>
        /// Raised during database backup and database recovery.
        /// </summary>
        public event EventHandler<PercentCompleteArgs> PercentCompleted;

        /// <summary>
        ///  lets the GUI layer know that a new set of Server addresses found,
        /// always overwrites any existsing ones.
        /// 
        /// Used internally to comminicate to the GUI
        /// </summary>
        public event OnServersFound ServersFound;

        #region Add Database and Logins

        /// <summary>
        /// Add a windows or SQL login to a particular database. We always add as
        /// dbowner of the database. Has the effect of deleting the user if it already exists
        /// </summary>
        /// <param name="serverConnection">An open server connection</param>
        /// <param name="loginName">Login name</param>
        /// <param name="userName">Name of user to be added to the database</param>
        /// <param name="databaseName">database name</param>
        /// <returns>true if successful otherwise false.</returns>
        public static bool AddDatabaseUser(SqlConnection serverConnection, string loginName, string userName,
                                           string databaseName)
        {
            var bSuccess = false;
            // Builds a separate SMO connection from the data source name alone, not from the
            // passed connection or its credentials.
            var srv = new Server(serverConnection.DataSource);
            var db = srv.Databases[databaseName];
            // if the user already exists we delete it and readd it

            if (db.Users.Contains(userName))
            {
                db.Users[userName].Drop();
            }

            // add the user and SQL and Windows logins
            if (!db.Users.Contains(userName))
            {
                var newUser = new User(db, userName) { Login = loginName };

                try
                {
                    newUser.Create();
                    // Every user added here gets full db_owner rights in that database.
                    newUser.AddToRole("db_owner");
                    bSuccess = true;
                }
                catch (FailedOperationException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Add a windows or SQL login to a particular server
        /// </summary>
        /// <param name="serverConnection">An open server connection</param>
        /// <param name="loginName">Login name</param>
        /// <param name="loginPwd">SQL Server password</param>
        /// <param name="defaultDatabase">Default database for the login</param>
        /// <returns></returns>
        public static bool AddServerLogin(SqlConnection serverConnection, string loginName, string loginPwd,
                                          string defaultDatabase)
        {
            var success = false; 
            // We use the server defined in the connection
            var serverSmo = new Server(new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(serverConnection.ConnectionString)));

            // An existing login is left untouched and the method returns false, the same as a
            // failed create.
            if (!serverSmo.Logins.Contains(loginName))
            {
                var login = new Login(serverSmo, loginName);
                // Only SQL logins are created here, so a password is always needed.
                login.LoginType = LoginType.SqlLogin;
                login.DefaultDatabase = defaultDatabase;

                try
                {
                    login.Create(loginPwd);
                    success = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return false;
                }
            }

            return success;
        }

        /// <summary>
        /// get the current data files of the default file group for the database.
        /// </summary>
        public static System.Collections.Generic.List<string> DataBasesFiles
            (Server srv, string databaseName)
        {
            // Null means the database was not found; an empty list means it was found with no
            // files in the default file group.
            System.Collections.Generic.List<string> ListOfPaths = null;

            if (srv.Databases.Contains(databaseName))
            {
                ListOfPaths = new System.Collections.Generic.List<string>();

                var dbase = srv.Databases[databaseName];

                var fileGroupName = dbase.DefaultFileGroup;
                // The default file group is looked up by the name the database reports.
                var fileGroup = dbase.FileGroups[fileGroupName];

                foreach (DataFile dataFile in fileGroup.Files)
                {
                    ListOfPaths.Add(dataFile.FileName);
                }
            }

            return ListOfPaths;
        }

        /// <summary>
        /// get the current log file for the database.
        /// </summary>
        public static System.Collections.Generic.List<string> DataBasesLogFiles
            (Server srv, string databaseName)
        {
            // Null for an unknown database, otherwise one path per log file.
            System.Collections.Generic.List<string> ListOfPaths = null;

            if (srv.Databases.Contains(databaseName))
            {
                ListOfPaths = new System.Collections.Generic.List<string>();
                foreach (LogFile dataFile in srv.Databases[databaseName].LogFiles)
                {
                    ListOfPaths.Add(dataFile.FileName);
                }
            }

            return ListOfPaths;
        }

        /// <summary>
        /// get the current file path for the Primary database file
        /// </summary>
        public static string DataBasesPrimaryFilePath(Server srv, string databaseName)
        {
            var primaryFilePath = string.Empty;

            // Empty string when the database does not exist.
            if (srv.Databases.Contains(databaseName)) primaryFilePath = srv.Databases[databaseName].PrimaryFilePath;

            return primaryFilePath;
        }

        /// <summary>
        /// remove a user from a particular database
        /// </summary>
        /// <param name="serverConnection">An open server connection</param>
        /// <param name="userName">Name of user to be removed from the database</param>
        /// <param name="databaseName">database name</param>
        /// <returns></returns>
        public static bool DeleteDatabaseUser(SqlConnection serverConnection, string userName, string databaseName)
        {
            var bSuccess = false;

            var srv = new Server(serverConnection.DataSource);

            if (srv.Databases.Contains(databaseName))
            {
                var db = srv.Databases[databaseName];

                if (db.Users.Contains(userName))
                {
                    try
                    {
                        db.Users[userName].Drop();
                        bSuccess = true;
                    }
                    catch (FailedOperationException ex)
                    {
                        Console.WriteLine(ex.Message);
                        return false;
                    }
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Drop the database. This can be for example before restoring from the backup
        /// </summary>
        /// <param name="srv"></param>
        /// <param name="databaseName"></param>
        private static bool DropDatabase(Server srv, string databaseName)
        {
            var bSuccess = false;
            try
            {
                // A null server gives false without throwing.
                if (srv != null)
                {
                    if (srv.Databases.Contains(databaseName))
                    {
                        srv.Databases[databaseName].Drop();
                    }

                    // True also when there was nothing to drop.
                    bSuccess = true;
                }
            }
            catch (FailedOperationException ex)
            {
                Console.WriteLine(ex.Message);
            }

            return bSuccess;
        }

        /// <summary>
        /// Get all the processes related to the database that can be used to terminiate the Database for example during restore
        /// </summary>
        /// <param name="conn">SQLServer connection (loggedin as sysadmin)</param>
        /// <returns>Datatable contiaing DbName, LoginName, HostName</returns>
        public static DataTable GetDataBaseConnections(SqlConnection conn)
        {
            if (conn != null)
            {
                var cmd = new SqlCommand
                {
                    Connection = conn,
                    CommandType = CommandType.Text,
                    CommandText = @"SELECT DB_NAME(dbid) AS DbName, RTRIM(loginame) AS LoginName, RTRIM(hostname) as HostName FROM master.dbo.sysprocesses where dbid > 0 Group by dbid, loginame, hostname"
                };

                var da = new SqlDataAdapter(cmd);
                var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
                da.Fill(ds);

                // Null when the query returns no result table, or when no connection was passed.
                if (ds.Tables.Count > 0)
                    return ds.Tables[0];

            }

            return null;
        }

        /// <summary>
        /// Do we have open connections to this database?
        /// </summary>
        /// <param name="srv"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public static int GetOpenConnections(Server srv, string databaseName)
        {
            var openDatabaseConnections = 0;
            // 0 both for an unknown database and for one with no connections.
            if (srv.Databases.Contains(databaseName))
                openDatabaseConnections = srv.Databases[databaseName].ActiveConnections;

            return openDatabaseConnections;
        }

        /// <summary>
        /// Get list of logins for server
        /// </summary>
        /// <param name="serverConnection">An open server connection</param>
        /// <returns>List of logins or null</returns>
        public static System.Collections.Generic.List<string> GetServerLogins(SqlConnection serverConnection)
        {
            // We use the server defined in the connection
            var serverSmo = new Server(new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(serverConnection.ConnectionString)));
            LoginCollection logins = serverSmo.Logins;

            // Null, not an empty list, when the server reports no logins.
            if (logins.Count > 0)
            {
                var listOfLogins = new System.Collections.Generic.List<string>();

                foreach (Login login in logins)
                {
                    listOfLogins.Add(login.Name);
                }

                return listOfLogins;
            }

            return null;
        }

        /// <summary>
        /// Connect to SQLServers on network in the background BackgroundWorker. If completed
        /// will that fire our own event using the result and the Datatable
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // We rturn a datatable. we can then just bind that to the ui
            e.Result = SqlServerUtil.GetServerInfo();
        }

        /// <summary>
        /// Called when the background worker is complete. Extract the Datatable
        /// and the add it to the Networkservers list
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error and Cancelled are tested before Result because reading Result after a failed
            // or cancelled run throws.
            if (e.Error == null && !e.Cancelled && (e.Result is DataTable))
            {
                var servers = (DataTable)e.Result;

                if (ServersFound != null) ServersFound(servers);
            }
        }

        #endregion

        #region Event handling from SMO
        /// <summary>
        /// Raised during database restore. Allows us to update progress in the calling GUI 
        /// </summary>
        private void restDb_PercentComplete(object sender, Microsoft.SqlServer.Management.Smo.PercentCompleteEventArgs e)
        {
            // Shared by backup and restore; the SMO sender is passed on unchanged and only the
            // percent is copied.
            if (PercentCompleted != null)
            {
                var perc = new PercentCompleteArgs(e.Percent);
                PercentCompleted(sender, perc);
            }
        }
        #endregion event

        #region Kill Connections
        /// <summary>
        /// Kill all processes related tp a Database
        /// </summary>
        private bool SqlServerKillProcesses(Server srv, string databaseName)
        {
            var ok = false;

            try
            {
                // May throw exception if connection not open
                srv.KillAllProcesses(databaseName);
                ok = true;
            }
            catch (Exception ex)
            {
                // SMO usually wraps the server's own error as the inner exception, so both
                // messages are kept, one per line.
                lastErrorMessage = ex.Source + ": " + ex.Message;

                if (ex.InnerException != null)
                    lastErrorMessage = lastErrorMessage + Environment.NewLine + ex.InnerException.Message;

            }

            return ok;
        }
        #endregion Kill Connections

        #region BackupDatabase
        /// <summary>
        /// Backup a database using SMO.SQLBackup
        /// </summary>
        /// <returns>true if successful</returns>
        public bool BackupDatabase(string databaseName, string fileName, Server srv)
        {
            var success = false;

            var bkpDb = new Backup { Action = BackupActionType.Database };

            bkpDb.BackupSetDescription = "Full backup of " + databaseName;

            bkpDb.BackupSetName = databaseName;
            bkpDb.Database = databaseName;

            var device = new BackupDeviceItem(fileName, DeviceType.File);
            bkpDb.Devices.Add(device);
            // Not incremental: this writes a full backup, not a differential one.
            bkpDb.Incremental = false;
            // Truncate lets the log be truncated as part of this full backup.
            bkpDb.LogTruncation = BackupTruncateLogType.Truncate;

            bkpDb.PercentComplete += restDb_PercentComplete;

            try
            {
                bkpDb.SqlBackup(srv);

                success = true;
            }
            catch (Exception ex)
            {
                
                Console.WriteLine(ex.Message);
            }
            finally
            {
              
                // Removed in finally so the Backup object releases the file whether or not the
                // backup succeeded.
                bkpDb.Devices.Remove(device);
            }


            return success;
        }
        #endregion Backup & Restore Database

        #region Backup
        /// <summary>
        /// Dispose of the connection
        /// </summary>
        public void CloseConnection()
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Current identity value of an SQL Server table
        /// </summary>
        /// <param name="tableName">name of the table</param>
        /// <returns>the current identity or -1</returns>
        public int CurrentIdentity(string tableName)
        {
            // -1 stands for no value: no open connection, no identity, or an error.
            var ident = -1;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                var cmd = new SqlCommand();
                cmd.CommandText = "Select IDENT_CURRENT(@TableName)";
                cmd.Parameters.Add("@TableName", SqlDbType.NVarChar).Value = tableName;
                cmd.Connection = conn;

                try
                {
                    var res = cmd.ExecuteScalar();

                    // IDENT_CURRENT returns a decimal, or NULL for an unknown table or one without
                    // an identity, which leaves -1. A value past the int range makes Convert
                    // throw, which is caught and also gives -1.
                    if (res != DBNull.Value && res is decimal)
                        ident = Convert.ToInt32(res, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // Only the message is kept here, without the inner exception.
                    lastErrorMessage = ex.Message;
                }
            }

            return ident;
        }

        #endregion Backup

        #region Check database state
        /// <summary>
        /// Does database exist. Uses the databases in the Schema
        /// </summary>
        /// <param name="databaseName">name of db wew ant to find</param>
        /// <returns></returns>
        public bool DataBaseExists(string databaseName)
        {
            var success = false;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                DataTable dt = conn.GetSchema("Databases");

                var vw = new DataView(dt);
                // DataView.Find needs the sort key set first; it returns the row index, or -1 when
                // no database has that name.
                vw.Sort = "database_name";

                if (vw.Find(databaseName) >= 0)
                    success = true;
            }

            return success;
        }

        /// <summary>
        /// All Databases currently on server (includings system ones
        /// </summary>
        /// <returns>A temporary DataTable with the list of Databases if available otherwise null</returns>
        public DataTable DataBaseList()
        {
            DataTable dt = null;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                // Includes system databases; null when the connection is not open.
                dt = conn.GetSchema("Databases");
            }

            return dt;
        }


        /// <summary>
        /// Does database table exist. Uses the tabes in the Schema
        /// </summary>
        /// <param name="tableName">name of table we want to find</param>
        /// <returns></returns>
        public bool DataBaseTableExists(string tableName)
        {
            var success = false;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                DataTable dt = conn.GetSchema("Tables");

                var vw = new DataView(dt);
                vw.Sort = "TABLE_NAME";
                // Matches on table name only, so the same name in any schema of the current
                // catalog counts as existing.
                if (vw.Find(tableName) >= 0)
                    success = true;
            }

            return success;
        }

        /// <summary>
        /// All Tables currently on server (excluding system)
        /// </summary>
        /// <returns>A temporary DataTable with the list of Tables if available otherwise null</returns>
        public DataTable DataBaseTables()
        {
            DataTable dt = null;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                // Null when the connection is not open.
                dt = conn.GetSchema("Tables");
            }

            return dt;
        }
      #endregion Check database state

        #region Dispose
        /// <summary>
        /// Dispose of the object. Closes connection is open.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the object. Closes connection is open.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Protect against being called multiple times.
            if (!disposed)
            {
                if (disposing)
                {
                    // Only a connection that is not closed is dropped; an already closed one stays
                    // referenced.
                    if (conn != null && conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                        conn = null;
                    }
                }

                // Set after the first call so later calls do nothing.
                disposed = true;
            }
        }

        #endregion Dispose

        #region Get Columns
        /// <summary>
        /// Get columns of the given table
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="sort">ORdering</param>
        /// <returns>DataView of all columns related to the table or null</returns>
        public DataView GetColumns(string sort, string tableName)
        {
            DataView view = null;
            if (conn != null && conn.State == ConnectionState.Open)
            {
                // Columns
                var restrictions = new string[3];
                // Restrictions go in the order catalog, owner, table; null leaves that part
                // unfiltered, so tables of that name in every schema are returned.
                restrictions[0] = null; // catalog 
                restrictions[1] = null; // owner 
                restrictions[2] = tableName; // table name
                DataTable columns = conn.GetSchema("Columns", restrictions);

                if (columns != null)
                {
                    view = new DataView(columns);
                    // The sort string follows DataView syntax, e.g. "COLUMN_NAME ASC".
                    view.Sort = sort;
                }
            }

            return view;
        }
        #endregion Get Columns

        #region Server Info
        /// <summary>
        /// Get a datatable of SQL Servers that we can connect to.
        /// Should not be run on UI thread as this can take a little time.
        /// </summary>
        /// <returns>A temporary DataTable of all the servers we can connect to, if none found the datatable is empty</returns>
        public static DataTable GetServerInfo()
        {
            // false asks for servers across the network, not only local instances; an empty table
            // means none answered.
            return SmoApplication.EnumAvailableSqlServers(false);
        }

        /// <summary>
        /// Connect to BackgroundWorker to call the GetServerInfo method.
        /// Raises the ServersFound event with the datatable
        /// </summary>
        public void GetServerInfoAsync()
        {
            // BackgroundWorker captures the caller's synchronization context, so when started from
            // the UI thread, RunWorkerCompleted and ServersFound run back on that thread.
            var bw = new BackgroundWorker();
            bw.DoWork += bw_DoWork;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bw.RunWorkerAsync();
        }

        #endregion Server Info

        #region Connection
        /// <summary>
        /// Initialise All server data and logingin info including database name.
        /// Does not connect.
        /// </summary>
        /// <param name="serverName"> name of the server we want to connect to. Can be local</param>
        /// <param name="initialCatalog">name of the catalot we want to populate as. If empty no balue is set</param>
        /// <param name="userName">user to login with. If empty we use Integrated security</param>
        /// <param name="passWord">password to login with.</param>
        public void InitConnection(string serverName, string initialCatalog, string userName, string passWord)
        {
            var sBuilder = new SqlConnectionStringBuilder();
            sBuilder["Data Source"] = serverName;

            // An empty user name switches to Windows integrated security and the password is not
            // used; a null name throws here.
            if (userName.Length == 0)
            {
                sBuilder["integrated Security"] = true;
            }
            else
            {
                sBuilder["integrated Security"] = false;
                sBuilder["User ID"] = userName;
                sBuilder["Password"] = passWord;
            }

            // With no catalog the login's default database is used.
            if (initialCatalog.Length > 0)
                sBuilder["Initial Catalog"] = initialCatalog;

            // Replaces any earlier connection without closing it; nothing is opened until
            // OpenConnection.
            conn = new SqlConnection();
            conn.ConnectionString = sBuilder.ConnectionString;
        }

        /// <summary>
        /// Open or reopen the connection. If is is already open this just returns.
        /// The Connection must be initialised before calling this method
        /// </summary>
        /// <returns>Returns true if connection is open otherwise false</returns>
        public bool OpenConnection()
        {
            var success = false;

            if (conn != null)
            {
                try
                {
                    // Any failure returns false; the exception text is not stored in LastError.
                    conn.Open();

                    if (conn.State == ConnectionState.Open)
                    {
                        success = true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        #endregion Connection
        
        /// <summary>
        ///  is the current connection open
        /// </summary>
        public bool ConnectionOpen
        {
            get
            {
                var open = false;
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    open = true;
                }
                return open;
            }
        }

        /// <summary>
        ///  allow access to the connection eg for SQLDataAdapter etc
        /// </summary>
        public SqlConnection ServerConnection
        {
            get { return conn; }
            // Setting replaces the held connection without closing the previous one; Dispose
            // closes whichever one is held at that time.
            set { conn = value; }
        }

        #region Restore
        /// <summary>
        /// Resets an identity so the next row added starts at a particular value.
        /// </summary>
        /// <returns>true if successful</returns>
        public bool ResetIdentity(string tableName)
        {
            var success = false;

            if (conn != null && conn.State == ConnectionState.Open)
            {
                var cmd = new SqlCommand();
                // Reseeds to 0: a table that has never held rows, or was truncated, gives its next
                // row 0; otherwise the next row gets 0 plus the increment, e.g. 1 for an increment
                // of 1.
                cmd.CommandText = "DBCC CHECKIDENT (@TableName, RESEED, 0)";
                cmd.Parameters.Add("@TableName", SqlDbType.NVarChar).Value = tableName;
                cmd.Connection = conn;

                try
                {
                    if (cmd.ExecuteNonQuery() >= 0)
                        success = true;
                }
                catch (Exception ex)
                {
                    lastErrorMessage = ex.Message;
                }
            }

            return success;
        }

        /// <summary>
        /// Restore a database by dropping its contents and reapplying fromn the backup file
        /// </summary>
        /// <returns>true if successful</returns>
        public bool RestoreDatabase(string databaseName, string fileName, Server srv)
        {
            // Cleared first so a later check of LastError reflects this restore only.
            lastErrorMessage = string.Empty;
            var success = false;

            // Processes are killed first because the drop below fails while sessions still use the
            // database; a failed kill stops here and leaves the reason in LastError.
            if (SqlServerKillProcesses(srv, databaseName))
            {
                // only continue once all processes are killed. Cause exceptions
                // unfortunately this doesn't always succeed
                if (DropDatabase(srv, databaseName))
                {
                    // set up to restore.
                    var restDb = new Restore { NoRecovery = false, Action = RestoreActionType.Database };

                    var device = new BackupDeviceItem(fileName, DeviceType.File);
                    restDb.Devices.Add(device);

                    restDb.Database = databaseName;

                    // Progress is reported every 5 percent, so a full restore raises about 20
                    // PercentCompleted events.
                    restDb.PercentCompleteNotification = 5;
                    // ReplaceDatabase lets the backup overwrite an existing database of the same
                    // name, even if it was made from a different database.
                    restDb.ReplaceDatabase = true;
                    restDb.PercentComplete += restDb_PercentComplete;

                    // Does the actual restore.
                    success = SqlServerRestoreDatabase(restDb, srv);

                    // Clearing the device after the restore leaves the Restore object holding no
                    // file reference; SqlServerRestoreDatabase catches every exception, so this
                    // line is always reached.
                    restDb.Devices.Remove(device);
                }
            }

            return success;
        }

        /// <summary>
        /// Actually restores a database
        /// </summary>
        private bool SqlServerRestoreDatabase(Restore restDb, Server srv)
        {
            var ok = false;

            try
            {
                // The restore progress handler is subscribed here as well.
                restDb.PercentComplete += restDb_PercentComplete;
                restDb.SqlRestore(srv);
                ok = true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Source + ": " + ex.Message;
                if (ex.InnerException != null)
                    lastErrorMessage = lastErrorMessage + Environment.NewLine + ex.InnerException.Message;
            }

            return ok;
        }
        #endregion Restore from backup

        #region Errors
        public string LastError
        {
            get { return lastErrorMessage; }
            set { lastErrorMessage = value; }
        }

        #endregion
        /// <summary>
        /// query the data source information of the open connection
        /// </summary>
        /// <returns>the Datatable of the DataSourceInformation schema or null</returns>
        public DataTable ServerNetName()
        {
            DataTable dt = null;
            if (conn != null && conn.State == ConnectionState.Open)
            {
                // table of machine/server names
                dt = conn.GetSchema("DataSourceInformation");
            }

            return dt;
        }

        /// <summary>
        /// shrink a database
        /// <param name="database">the name of the database</param>
        /// <param name="percent">free space in percent to leave after shrink</param>
        /// <returns>true if action succeeded</returns>
        /// </summary>
        /// 
        public bool ShrinkDatabase(string database, int percent)
        {
            // Cleared first so LastError only ever describes this call.
            lastErrorMessage = string.Empty;
            var success = false;

            // Uses the held connection, so it must already be initialised.
            var serverSmo = new Server(new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(conn.ConnectionString)));
            // An unknown name gives a null database; the Shrink call then fails inside the try and
            // the method returns false with the message set.
            var dbSmo = serverSmo.Databases[database];

            try
            {
                // Default moves pages toward the front of each file and then releases the unused
                // space at the end.
                dbSmo.Shrink(percent, ShrinkMethod.Default);
                success = true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;

                if (ex.InnerException != null)
                    lastErrorMessage = lastErrorMessage + Environment.NewLine + ex.InnerException.Message;
            }

            return success;
        }
    }
}
