using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using MELTAZA.ELNOREN.Tools;
namespace MELTAZA.ELNOREN.Jalroren
{
    public class SQLServerCEConn : OBDataAdapterBase, IDisposable, IDbConnection
    {
        private string lastError;

        private SqlCeCommand getIdentity;
        private SqlCeConnection dbConnection;
        /// <summary>
        /// Get the SqlCeConnection object
        /// </summary>
        public SqlCeConnection Connection
        {
            get { return dbConnection; }
        }

        /// <summary>
        /// The last database error message
        /// </summary>
        public string LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }

        #region Events

        public event EventHandler<PercentCompleteArgs> PercentCompleted;
        new public event EventHandler<RowUpdateEventArgs> RowUpdated;
        #endregion

        #region Public Methods
        /// <summary>
        /// Null or DBNull gives -1. Any other value is converted to Int32.
        /// </summary>
        private static int ConvertToInt(object obj)
        {
            int id = -1;
            if (obj != null && obj != DBNull.Value)
            {
                id = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
            }
            return id;
        }
      
        /// <summary>
        /// Only State Open counts. Closed, Broken, Connecting or any busy state returns false.
        /// </summary>
        private static bool IsConnectionOpen(SqlCeConnection conn)
        {
            bool isOpen = false;
            if (conn != null)
            {
                if (conn.State == ConnectionState.Open)
                {
                    isOpen = true;
                }
            }
            return isOpen;
        }
        private void da_RowUpdated(object sender, SqlCeRowUpdatedEventArgs e)
        {
            if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
            {
                // A null or DBNull result gives -1, and the row keeps its client-side
                // key.
                int insertID = ConvertToInt(getIdentity.ExecuteScalar());
                if (insertID >= 0)
                {
                    e.Row[0] = insertID;
                    e.Row.AcceptChanges();
                }
            }
        }
        private DataTable DataAdapterFill(SqlCeCommand cmd, bool acceptChangesDuringFill)
        {
            return this.DataAdapterFillTask(cmd, acceptChangesDuringFill, this.dbConnection);
        }
        /// <summary>
        /// Fills inside a transaction that is committed after the fill, into a table with the
        /// invariant culture so sorting and filtering do not depend on machine settings. Errors are
        /// not rethrown. If the transaction cannot begin the result is null. If the fill fails the
        /// transaction is rolled back, and the table returned may be partly filled.
        /// </summary>
        private DataTable DataAdapterFillTask(SqlCeCommand cmd, bool acceptChangesDuringFill, SqlCeConnection dbConn)
        {
            DataTable table = null;
            var da = new SqlCeDataAdapter
            {
                AcceptChangesDuringFill = acceptChangesDuringFill,
            };
            SqlCeTransaction tran = null;
            try
            {
                tran = dbConn.BeginTransaction();
                cmd.Transaction = tran;

                //We need to set the connection property or else it may use an existing cmd.Connection object and change it
                cmd.Connection = dbConn;
                da.SelectCommand = cmd;

                //We add the name to prevent a warning
                table = new DataTable("Result")
                {
                    Locale = CultureInfo.InvariantCulture
                };
                da.Fill(table);
                tran.Commit();
            }
            catch
            {
                if (tran != null)
                {
                    tran.Rollback();
                }
            }
            finally
            {
                da.Dispose();
            }
            return table;
        }

        private SqlCeCommand GetIdentityCmd(SqlCeConnection conn)
        {
            if (getIdentity == null)
            {
                getIdentity = new SqlCeCommand("SELECT @@IDENTITY", conn);
            }
            return getIdentity;
        }

        private SqlCeCommand NewCommand(string cmdText)
        {
            return new SqlCeCommand
            {
                CommandText = cmdText,
                CommandType = CommandType.Text,
                Connection = dbConnection
            };
        }

        /// <summary>
        /// Copies the name, value, size, source column and source version of each parameter, with
        /// Text mapped to NText. Direction is not copied, so every parameter keeps the default
        /// Input direction. The new command has no connection until the caller sets one.
        /// </summary>
        private SqlCeCommand SqlToSqlCECommand(SqlCommand cmd)
        {
            SqlCeCommand command = new SqlCeCommand
            {
                CommandText = cmd.CommandText,
                CommandType = cmd.CommandType
            };
            foreach (SqlParameter parm in cmd.Parameters)
            {
                SqlCeParameter cepm = new SqlCeParameter(parm.ParameterName, ConvertToSqlCeType(parm.SqlDbType))
                {
                    Value = parm.Value,
                    SourceColumn = parm.SourceColumn,
                    Size = parm.Size,
                    SourceVersion = parm.SourceVersion
                };
                command.Parameters.Add(cepm);
            }
            return command;
        }

        /// <summary>
        /// SQL Server Compact stores character data only as Unicode, so Text becomes NText. All
        /// other types pass through unchanged.
        /// </summary>
        private static SqlDbType ConvertToSqlCeType(SqlDbType dbType)
        {
            SqlDbType newType = dbType;
            if (dbType == SqlDbType.Text)
            {
                newType = SqlDbType.NText;
            }
            return newType;
        }
        /// <summary>
        /// Executes a SqlCe command on the open connection and 
        /// returns a SqlCeDataReader object
        /// </summary>
        /// <param name="cmd">A valid SqlCE Command object</param>
        public SqlCeDataReader ExecuteReader(SqlCeCommand cmd)
        {
            SqlCeDataReader dr = null;

            try
            {
                if (cmd != null)
                {
                    if (ConnectionOpen())
                    {
                        cmd.Connection = Connection;
                        dr = cmd.ExecuteReader();
                    }
                    else
                    {
                        if (Open())
                        {
                            cmd.Connection = Connection;
                            dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dr;
        }
        /// <summary>
        /// Executes a SqlCe command on the open connection and returns a
        /// SqlCeDataReader object
        /// </summary>
        /// <param name="cmdObj">A valid SqlCommand or SqlCeCommand</param>
        /// <returns></returns>
        public SqlCeDataReader ExecuteReader(object cmdObj)
        {
            SqlCeDataReader dr = null;

            SqlCeCommand localCmd = ConvertToSqlCeCommand(cmdObj);
            if (localCmd != null)
            {
                try
                {
                    dr = ExecuteReader(localCmd);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            return dr;

        }
    
        /// <summary>
        /// Returns database infomation for the open connection
        /// </summary>
        /// <returns></returns>
        public ArrayList ServerInfo()
        {
            ArrayList info = new ArrayList();
            if (dbConnection != null)
            {
                string[] sArray = new string[2];
                try
                {
                    sArray = new string[2];
                    sArray[0] = "Database";
                    sArray[1] = dbConnection.Database;
                    info.Add(sArray);

                    sArray = new string[2];
                    sArray[0] = "DatabaseIdentifier";
                    sArray[1] = dbConnection.DatabaseIdentifier;
                    info.Add(sArray);

                    sArray = new string[2];
                    sArray[0] = "ServerVersion";
                    sArray[1] = dbConnection.ServerVersion;
                    info.Add(sArray);

                    Dictionary<string, string> dbinfo = dbConnection.GetDatabaseInfo();
                    foreach (KeyValuePair<string, string> kvp in dbinfo)
                    {
                        if (kvp.Value.Length > 0)
                        {
                            sArray = new string[2];
                            sArray[0] = kvp.Key;
                            sArray[1] = kvp.Value;
                            info.Add(sArray);
                        }
                    }
                }
                catch (Exception e)
                {
                    sArray[0] = "Error: ";
                    sArray[1] = e.Message;
                    info.Add(sArray);
                }
            }
            return info;
        }
        /// <summary>
        /// Automatically creates tables that do not exists in the database.
        /// The tables columns are modeled after the passed in DataTable
        /// </summary>
        /// <param name="dt"></param>
        public void AutoCreate(DataTable dt)
        {
        }

        /// <summary>
        /// Backups up a database file to a given file path
        /// </summary>
        public bool BackupDatabase(string dbName, string fileName)
        {
            var bak = false;
            if (File.Exists(dbName))
            {
                var toPath = Path.GetDirectoryName(fileName);
                if (toPath != null && Directory.Exists(toPath))
                {
                    try
                    {
                        File.Copy(dbName, fileName, true);
                        bak = true;
                    }
                    catch (Exception e)
                    {
                        LastError = e.Message;
                    }
                }
            }
            return bak;
        }

        /// <summary>
        /// close the open database connection
        /// </summary>
        public bool Close()
        {
            if (dbConnection != null)
            {
                if (dbConnection.State != ConnectionState.Closed)
                {
                    dbConnection.Close();
                }
            }
            return IsConnectionOpen(dbConnection);
        }
        /// <summary>
        /// Checks is the passed in connection is open
        /// </summary>
        /// <returns></returns>
        public bool ConnectionOpen(SqlCeConnection connection)
        {
            var open = false;
            if (connection != null)
            {
                if (connection.State == ConnectionState.Open)
                {
                    open = true;
                }
            }
            return open;
        }

        /// <summary>
        /// Checks if the open connection is valid for this class
        /// </summary>
        /// <returns></returns>
        public bool ConnectionOpen()
        {
            return IsConnectionOpen(dbConnection);
        }
        /// <summary>
        /// Executes a non query statement
        /// </summary>
        /// <returns>The number of scalar values affected</returns>
        public int ExecuteNonQuery(string cmdText)
        {
            int retVal = -1;
            if (cmdText.Length > 0)
            {
                var cmd = NewCommand(cmdText);
                if (ConnectionOpen())
                {
                    try
                    {
                        retVal = cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                }
                else
                {
                    if (Open())
                    {
                        retVal = cmd.ExecuteNonQuery();
                        Close();
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Executes a non query against the database
        /// </summary>
        /// <param name="cmd"></param>
        private int ExecuteNonQuery(SqlCeCommand cmd)
        {
            var nRows = 0;
            if (cmd != null)
            {
                cmd.Connection = dbConnection;
                if (ConnectionOpen(cmd.Connection))
                {
                    nRows = cmd.ExecuteNonQuery();
                }
                else
                {
                    if (Open())
                    {
                        nRows = cmd.ExecuteNonQuery();
                        Close();
                    }
                }
            }
            return nRows;
        }

        /// <summary>
        /// Executes a non query against the database
        /// </summary>
        /// <param name="cmdObj">A valid SqlCommand or SqlCeCommand</param>
        public int ExecuteNonQuery(object cmdObj)
        {
            var nRows = 0;
            SqlCeCommand localCmd = ConvertToSqlCeCommand(cmdObj);
            if (localCmd != null)
            {
                try
                {
                    // Cleared first, so after the call LastError is empty on success and holds the
                    // message on failure.
                    lastError = string.Empty;
                    nRows = ExecuteNonQuery(localCmd);
                }
                catch (Exception e)
                {
                    lastError = e.Message;
                }
            }

            return nRows;
        }
        /// <summary>
        /// Execucable that returns a single value
        /// </summary>
        /// <param name="obj">A valid SqlCeCommand</param>
        /// <returns>A single database value</returns>
        public object ExecuteScalar(object obj)
        {
            object retVal = null;

            var cmd = ConvertToSqlCeCommand(obj);
            if (cmd != null)
            {
                cmd.Connection = dbConnection;
                if (ConnectionOpen())
                {
                    retVal = cmd.ExecuteScalar();
                }
                else
                {
                    if (Open())
                    {
                        retVal = cmd.ExecuteScalar();
                        Close();
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs only on a connection that is already open. Otherwise it returns null without
        /// opening it.
        /// </summary>
        public object ExecuteScalar(string cmdText)
        {
            object retVal = null;
            if (IsConnectionOpen(dbConnection))
            {
                var cmd = NewCommand(cmdText);
                retVal = cmd.ExecuteScalar();
            }
            return retVal;
        }

        /// <summary>
        /// Utility method for converting SqlCommad & string commands to SqlCeCommands.
        /// </summary>
        private SqlCeCommand ConvertToSqlCeCommand(object cmdObj)
        {
            var ceCmd = cmdObj as SqlCeCommand;
            if (ceCmd != null)
            {
                return ceCmd;
            }

            var sqlCmd = cmdObj as SqlCommand;
            if (sqlCmd != null)
            {
                return SqlToSqlCECommand(sqlCmd);
            }

            var cmdText = cmdObj as string;
            if (cmdText != null)
            {
                return new SqlCeCommand
                {
                    CommandType = CommandType.Text,
                    CommandText = cmdText
                };
            }

            return null;
        }
        /// <summary>
        /// Finds a table of a given name in the open database
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        /// <returns></returns>
        public bool FindTable(string tableName)
        {
            bool isTablePresent = false;
            try
            {
                var tableNameCmd = new SqlCeCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME=@tableName", this.Connection);
                tableNameCmd.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                var da = new SqlCeDataAdapter(tableNameCmd);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    isTablePresent = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return isTablePresent;
        }

        /// <summary>
        /// Gets an list of all tables in the database
        /// </summary>
        /// <returns></returns>
        public List<string> AllTables()
        {
            List<string> tables = new List<string>();
            var cmdText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
            var da = new SqlCeDataAdapter(cmdText, this.Connection);
            var dt = new DataTable();
            da.Fill(dt);
            foreach (DataRow r in dt.Rows)
            {
                tables.Add(r["TABLE_NAME"] as string);
            }
            return tables;
        }

        /// <summary>
        /// Reads the database version.
        /// </summary>
        /// <returns></returns>
        public double DatabaseVersion()
        {
            double dbVersion = -1;
            if (FindTable("Config"))
            {
                string cmdText = "SELECT Version FROM Config";
                var cmd = new SqlCeCommand
                {
                    CommandText = cmdText,
                    CommandType = CommandType.Text
                };
                object ver = ExecuteScalar(cmd);
                if (ver is double)
                {
                    dbVersion = (double)ver;
                }
            }
            return dbVersion;
        }
        /// <summary>
        /// Initializes the database conncetion string from the given parameters.
        /// The Initalize method must be called before saving the class object
        /// to disk
        /// </summary>
        /// <param name="dbSource"></param>
        /// <param name="dbName"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        public void Init(string dbSource, string dbName, string userName, string passWord)
        {
            if (Directory.Exists(dbSource))
            {
                string dbPath = Path.Combine(dbSource, dbName);
                if (File.Exists(dbPath))
                {
                    String strConnection = "Persist Security Info = False;";
                    strConnection += " Data Source = '" + dbPath + "';";
                    strConnection += " mode='Read Write';";
                    // Max Database Size and Temp File Max Size are in megabytes, Max Buffer Size
                    // in kilobytes.
                    strConnection += " Max Database Size = 4000;";
                    strConnection += " Max Buffer Size = 2048;";
                    strConnection += " temp file max size = 4000;";

                    // An empty password leaves the Password key out.
                    if (passWord.Length > 0)
                    {
                        strConnection += "Password = '" + passWord + "';";
                    }
                    dbConnection = new SqlCeConnection { ConnectionString = strConnection };
                }
            }
        }
        /// <summary>
        /// Reuses an existing connection object, so getIdentity, which is bound to that object,
        /// keeps working after the string changes.
        /// </summary>
        public void Init(string connectionString)
        {
            if (dbConnection == null)
            {
                dbConnection = new SqlCeConnection();
            }
            dbConnection.ConnectionString = connectionString;
        }
        /// <summary>
        /// Returns true if already open and false when no connection object exists. Exceptions from
        /// opening reach the caller.
        /// </summary>
        public bool Open()
        {
            bool conOpen = false;
            if (dbConnection != null)
            {
                if (!IsConnectionOpen(dbConnection))
                {
                    dbConnection.Open();
                    conOpen = IsConnectionOpen(dbConnection);
                }
                else
                {
                    conOpen = true;
                }
            }
            return conOpen;
        }

        /// <summary>
        /// Executes a database command and returns a SqlCeDataReader object
        /// </summary>
        /// <param name="cmdText">SQL string command</param>
        /// <returns></returns>
        public SqlCeDataReader QueryDR(string cmdText)
        {
            SqlCeDataReader r = null;
            if (cmdText.Length > 0)
            {
                if (IsConnectionOpen(dbConnection))
                {
                    var cmd = NewCommand(cmdText);
                    try
                    {
                        r = cmd.ExecuteReader();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            return r;
        }


        /// <summary>
        /// Executes a database query and returns a DataTable object
        /// </summary>
        /// <param name="cmd">SqlCeCommand object</param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        public DataTable QueryDT(SqlCeCommand cmd, bool acceptChangesDuringFill)
        {
            DataTable t = null;
            if (cmd != null)
            {
                if (cmd.CommandText.Length > 0)
                {

                    if (ConnectionOpen())
                    {
                        t = DataAdapterFill(cmd, acceptChangesDuringFill);
                    }
                    else
                    {
                        if (Open())
                        {
                            t = DataAdapterFill(cmd, acceptChangesDuringFill);
                            Close();
                        }
                    }
                }

            }
            return t;
        }

        /// <summary>
        /// Executes a database query and returns a DataTable object
        /// </summary>
        /// <param name="cmdText">SQL text string command</param>
        /// <returns></returns>
        public DataTable QueryDT(string cmdText, bool acceptChangesDuringFill)
        {
            DataTable t = null;
            if (cmdText.Length > 0)
            {
                var cmd = NewCommand(cmdText);
                if (ConnectionOpen())
                {
                    t = QueryDT(cmd, acceptChangesDuringFill);
                }
                else
                {
                    if (Open())
                    {
                        t = QueryDT(cmd, acceptChangesDuringFill);
                        Close();
                    }
                }
            }
            return t;

        }

        /// <summary>
        /// Util
        /// </summary>
        /// <param name="command"></param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        public DataTable QueryDT(object command, bool acceptChangesDuringFill)
        {
            var ceCmd = command as SqlCeCommand;
            if (ceCmd != null)
            {
                var cmd = ceCmd;
                return QueryDT(cmd, acceptChangesDuringFill);
            }

            var sqlCmd = command as SqlCommand;
            if (sqlCmd != null)
            {
                var cmd = SqlToSqlCECommand(sqlCmd);
                return QueryDT(cmd, acceptChangesDuringFill);
            }

            return null;
        }

        /// <summary>
        /// Restores a database to a given file path
        /// </summary>
        public bool RestoreDataBase(string dbName, string fileName)
        {

            return false;
        }
        /// <summary>
        /// DB Engine based, create an optimized version of the db
        /// </summary>
        public bool RunMaintenance()
        {
            return false;
        }

        /// <summary>
        /// Deletes are applied first, then updates, then inserts.
        /// Ordering the SqlServerCe updates is too complex , unless update are called sequentially based on parent/child relationships
        /// </summary>
        public int UpdateDB(DataTable serverChanges, object deleteCmd, object updateCmd, object insertCmd)
        {
            var nRows = 0;
            // Creates and caches the identity command before any insert runs, because
            // da_RowUpdated calls it without a null check. It stays bound to the connection object
            // passed on first use.
            GetIdentityCmd(dbConnection);
            var da = new SqlCeDataAdapter();
            var dCmd = ConvertToSqlCeCommand(deleteCmd);
            if (dCmd != null)
            {
                dCmd.Connection = dbConnection;
                da.DeleteCommand = dCmd;
            }
            var uCmd = ConvertToSqlCeCommand(updateCmd);
            if (uCmd != null)
            {
                uCmd.Connection = dbConnection;
                da.UpdateCommand = uCmd;
            }
            var iCmd = ConvertToSqlCeCommand(insertCmd);
            if (iCmd != null)
            {
                iCmd.Connection = dbConnection;
                da.InsertCommand = iCmd;
            }
            // Nothing is sent, and 0 is returned, unless the connection is already open. This
            // overload never opens it.
            if (IsConnectionOpen(dbConnection))
            {
                da.RowUpdated += da_RowUpdated;
                try
                {
                    // Each row state is selected and sent as its own batch, so deletes reach the
                    // database before updates and updates before inserts. A single Update on the
                    // whole table would send rows in table order.
                    DataRow[] deleteRows = serverChanges.Select(null, null, DataViewRowState.Deleted);
                    if (deleteRows.Length != 0)
                        nRows += da.Update(deleteRows);
                    deleteRows = serverChanges.Select(null, null, DataViewRowState.ModifiedCurrent);
                    if (deleteRows.Length != 0)
                        nRows += da.Update(deleteRows);
                    deleteRows = serverChanges.Select(null, null, DataViewRowState.Added);
                    if (deleteRows.Length != 0)
                        nRows += da.Update(deleteRows);

                    // insert and updates deal with lookup lists - a child in this model may not exists if the parent row order is not inserted before it
                    // -- simplier to do all deletes first
                }
                catch (Exception e)
                {
                    // The count returned covers only the batches completed before the exception.
                    Console.WriteLine(e.Message);
                }
            }
            return nRows;
        }
        /// <summary>
        /// A missing table is ignored without error.
        /// </summary>
        public void UpdateDB(DataSet ds, string tableName, bool continueUpdateOnError)
        {
            if (ds.Tables.Contains(tableName))
            {
                UpdateDB(ds.Tables[tableName], continueUpdateOnError);
            }
        }

        /// <summary>
        /// Any exception from opening, updating or committing triggers RollbackTransaction and is
        /// rethrown. The helper is disposed either way.
        /// </summary>
        public void UpdateDB(DataTable updTable, bool continueUpdateOnError)
        {
            var dbUtility = new DbUpdateCE(dbConnection);
            try
            {
                dbUtility.OpenConnection();
                dbUtility.ExecuteUpdate(updTable, continueUpdateOnError);
                dbUtility.CommitTransaction();
            }
            catch 
            {
                dbUtility.RollbackTransaction();
                throw;
            }
            finally
            {
                dbUtility.Dispose();
            }
        }
        #endregion
  
        
        #region Dispose()
       
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, nothing is released.
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Check to see if Dispose has already been called.
                if (!disposed)
                {
                    // The identity command is released before the connection it is bound to, and
                    // the connection is closed before it is disposed. A second call does nothing.
                    if (getIdentity != null)
                    {
                        getIdentity.Dispose();
                        getIdentity = null;
                    }
                    if (dbConnection != null)
                    {
                        Close();
                        dbConnection.Dispose();
                        dbConnection = null;
                    }
                }
                disposed = true;
            }
        }

        //Indicates whether this instance has been disposed
        private bool disposed = false;
        #endregion
    }
}
