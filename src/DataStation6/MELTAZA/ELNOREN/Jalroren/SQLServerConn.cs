/*
 * Wraps one SqlConnection to a SQL Server database and offers several services on it: query and
 * non-query helpers that open the connection when needed and close it afterwards, schema
 * generation from DataSet and DataTable definitions, server administration through SMO and
 * SqlServerUtil, and saving of DataTable changes. An Init overload must run first, because it
 * builds the connection string and creates the connection. The four-argument form also stores
 * server, user, password and database, which the administrative methods use to open separate
 * connections of their own. Most helpers report failure by returning null, -1, 0 or false and
 * putting the message in LastError or on the console.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Globalization;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

#endregion Using Directives
namespace MELTAZA.ELNOREN.Jalroren
{
    #region SQLServerConn class

    public class SQLServerConn :IDisposable, IDbConnection
    {
        #region Private members

        /// <summary>
        /// Seconds written into the Connect Timeout entry of the string built by the four-argument
        /// Init. It starts at 30 in the constructor and takes effect only if set before that Init
        /// call, because the string is built then.
        /// </summary>
        private int connectionTimeout;
        // Track whether Dispose has been called
        private bool disposed = false;
        SqlCommand cmdGetIdentity;
        /// <summary>
        /// Connection string as last built by an Init overload. The connection itself is created
        /// from it only the first time, so later Init calls change this field but not dbConnection.
        /// </summary>
        private string mConnection = String.Empty;
        /// <summary>
        /// Server, login, password and database given to the four-argument Init. The administrative
        /// methods pass them to SqlServerUtil or SMO to open connections of their own. The other
        /// Init overloads leave them as they were, which is empty on a new instance.
        /// </summary>
        private string mServer = String.Empty;
        private string mUser = String.Empty;
        private string mPassword = String.Empty;
        private string mDatabase = String.Empty;
        /// <summary>
        /// Message of the most recent caught failure. Successful calls do not reset it, so a caller
        /// that needs to know whether one particular call failed clears it through LastError first.
        /// </summary>
        private string lastError = String.Empty;
        /// <summary>
        /// Counters carried in RowUpdateEventArgs. rowsDone grows by one for each insert that
        /// returned an identity, and only while RowUpdated has subscribers.
        /// </summary>
        private int rowsTodo;
        private int rowsDone;
        /// <summary>
        /// Single command reused by the string overload of ExecuteNonQuery. Its text and connection
        /// are overwritten on each call, so calls on one instance must not overlap.
        /// </summary>
        private SqlCommand sqlCmd = null;
        /// <summary>
        /// The one connection shared by the query, non-query and update helpers. It is null until
        /// an Init overload runs and is disposed by Dispose.
        /// </summary>
        private SqlConnection dbConnection = null;
        /// <summary>
        /// Exposed through Transaction and released in Dispose.
        /// </summary>
        private SqlTransaction transaction = null;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public SQLServerConn()
        {
            // Thirty seconds. It is read only when the four-argument Init builds its connection
            // string.
            this.connectionTimeout = 30;
            // Both commands exist from construction, so Dispose and the helpers can use them
            // without a null check. Neither has a connection until one is assigned.
            sqlCmd = new SqlCommand();
            cmdGetIdentity = new SqlCommand();
            transaction = null;
            lastError = String.Empty;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        public SqlConnection Connection
        {
            // Null until an Init overload runs. ConnectionOpen reads the connection state through
            // this property.
            get { return dbConnection; }
        }

        /// <summary>
        /// Gets the transaction.
        /// </summary>
        /// <value>The transaction.</value>
        public SqlTransaction Transaction
        {
            get { return transaction; }
        }

        /// <summary>
        /// Gets or sets the connection timeout.
        /// </summary>
        /// <value>The connection timeout.</value>
        public int ConnectionTimeout
        {
            // Changing this after the four-argument Init has run does not alter the existing
            // connection, whose string is already fixed.
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the last error.
        /// </summary>
        /// <value>The last error.</value>
        public string LastError
        {
            // Set by the caught exceptions in Open, the non-query helpers, FillDataSet,
            // FillDataTable, DataAdapterUpdate and RestoreDataBase.
            get { return lastError; }
            set { lastError = value; }
        }

        #endregion Public Properties

        #region Public Methods
        #region Public Events

        /// <summary>
        /// BackupDatabase and RestoreDataBase copy the handlers into their SqlServerUtil at the
        /// moment of the call, so only subscribers present then receive progress.
        /// </summary>
        public event System.EventHandler<PercentCompleteArgs> PercentCompleted;

        /// <summary>
        /// Occurs when [row updated] .
        /// </summary>
        public event EventHandler<RowUpdateEventArgs> RowUpdated;

        #endregion
        #region Build StructureMethods
        /// <summary>
        /// Builds the SQL command.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns></returns>
        /// <remarks>[Revised 02/08/2013]</remarks>
        static private string BuildSQLCommand(DataTable dt)
        {
            // Builds one CREATE TABLE statement from a DataTable. Example: table T with Id (Int32,
            // not null, auto-increment seed 1 step 1, sole key) and Name (String, MaxLength 50,
            // nulls allowed) gives roughly CREATE TABLE [T] ( [Id] Int NOT NULL IDENTITY(1,1)
            // PRIMARY KEY , [Name] NVarChar(50) NULL ). A table with no columns gives an empty
            // string, which callers treat as nothing to create.
            string createQuery;
            string sqlType;
            string columnName = String.Empty;
            DataColumn[] primaryKeys = dt.PrimaryKey;
            createQuery = "CREATE TABLE [" + dt.TableName + "] ";
            foreach (DataColumn col in dt.Columns)
            {
                // The comma goes in front of every column after the first, so the list never
                // starts or ends with one.
                if (columnName.Length > 0)
                {
                    columnName += ",";
                }
                // GetDataType marks a column PRIMARY KEY inline only when the key has a single
                // column, which is why a composite key is handled after the loop.
                sqlType = GetDataType(col, primaryKeys);
                {
                    columnName += " [" + col.ColumnName + "] " + sqlType + " ";
                }
            }
            if (columnName.Length > 0)
            {
                // With key columns A and B this appends ", PRIMARY KEY ([A],[B])" as a table
                // constraint. A one-column key is already marked inline, and a table with no key
                // adds nothing.
                if (primaryKeys.Length > 1)
                {
                    string keyNames = string.Empty;
                    foreach (DataColumn key in primaryKeys)
                    {
                        if (keyNames.Length > 0)
                        {
                            keyNames += ",";
                        }
                        keyNames += "[" + key.ColumnName + "]";
                    }
                    columnName += ", PRIMARY KEY (" + keyNames + ")";
                }
                createQuery += " (" + columnName + ")";
            }
            else
            {
                // An empty result means there is no statement to run. BuildDBStructure counts it
                // as a success without executing anything.
                createQuery = string.Empty;
            }
            return createQuery;
        }

        /// <summary>
        /// Connects to server.
        /// </summary>
        /// <returns></returns>
        private Server ConnectToServer()
        {
            // Returns null when no server name is stored, which is the case unless the
            // four-argument Init ran. DataBasePrimaryFolder and ServerInfo check for that null.
            Server server = null;
            if (mServer.Length > 0)
            {
                ServerConnection conn = new ServerConnection();
                conn.ServerInstance = mServer;
                //if there is user name assumes log in not windows authentication
                if (mUser.Length > 0)
                {
                    // SQL Server authentication with the stored login. The database name is set
                    // only on this branch.
                    conn.LoginSecure = false;
                    conn.Login = mUser;
                    conn.Password = mPassword;
                    conn.DatabaseName = mDatabase;
                }
                else
                {
                    // An empty user name selects Windows authentication as the identity of the
                    // running process.
                    conn.LoginSecure = true;
                }

                try
                {
                    // Constructing the SMO Server does not itself log in. Connection failures
                    // normally appear on first use, such as the property reads inside ServerInfo's
                    // try block.
                    server = new Server(conn);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                }
            }
            return server;
        }

        /// <summary>
        /// Creates the field.
        /// </summary>
        /// <param name="col">The col.</param>
        /// <param name="dt">The dt.</param>
        /// <param name="serv">The serv.</param>
        /// <returns></returns>
        static private bool CreateField(DataColumn col, DataTable dt, SqlServerUtil serv)
        {
            // Adds one column to an existing table over the SqlServerUtil connection. Example: a
            // String column Notes with no MaxLength on table T gives ALTER TABLE [T] ADD [Notes]
            // NText NULL. Returns true only when the statement ran; errors are printed to the
            // console and give false.
            bool res = false;
            DataColumn[] pk = dt.PrimaryKey;
            // Uses the same type text as CREATE TABLE, so a column added by AutoCreate matches one
            // made by BuildDBStructure. SQL Server refuses a NOT NULL column without a default on
            // a table that already has rows, and that lands in the catch below.
            string cmdText = GetDataType(col, pk);
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "ALTER TABLE [" + dt.TableName +
                "] ADD [" + col.ColumnName +
                "] "
                + cmdText;

            cmd.Connection = serv.ServerConnection;
            try
            {
                cmd.ExecuteNonQuery();
                res = true;
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc.Message);
            }
            // The command is disposed on both paths, because the exception is caught above.
            cmd.Dispose();
            return res;
        }


        /// <summary>
        /// Dispose method implements IDisposable Interface, Garbage collector calls it when needed.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the members, and SuppressFinalize then tells the runtime that
            // no finalization is needed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method implements IDisposable Interface, Garbage collector calls it when needed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Only the explicit path releases managed objects. The disposed flag makes a second
            // Dispose call do nothing.
            if (disposing)
            {
                if (!this.disposed)
                {
                    if (cmdGetIdentity != null)
                    {
                        this.cmdGetIdentity.Dispose();
                        this.cmdGetIdentity = null;
                    }
                    if (this.sqlCmd != null)
                    {
                        this.sqlCmd.Dispose();
                        this.sqlCmd = null;
                    }
                    // Disposing the SqlConnection closes it if it is open, so a reader from
                    // QueryDR or ExecuteReader can no longer be used.
                    if (this.dbConnection != null)
                    {
                        this.dbConnection.Dispose();
                        this.dbConnection = null;
                    }

                    if (this.transaction != null)
                    {
                        this.transaction.Dispose();
                        this.transaction = null;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Fires the <see cref="RowUpdated"/> if not null 
        /// </summary>
        private void RaiseActionProgressEvent()
        {
            // With no subscriber the counter is not advanced either, so rowsDone counts only
            // inserts seen while someone listens.
            if (RowUpdated != null)
            {
                this.rowsDone++;
                RowUpdateEventArgs rowUp = new RowUpdateEventArgs(rowsDone, rowsTodo);
                RowUpdated(this, rowUp);
            }
        }

        /// <summary>
        /// Maps a DataColumn to a SQL Server column definition: the type, then NULL or NOT NULL,
        /// then IDENTITY(seed,step) for an auto-increment column, then PRIMARY KEY when the column
        /// is the only key column. BuildSQLCommand and CreateField both use it, so changes here
        /// affect new tables and added columns alike.
        /// </summary>
        static private string GetDataType(DataColumn col, DataColumn[] priKey)
        {
            string cmdText = string.Empty;
            string primary = string.Empty;
            string identity = string.Empty;
            // Nullability comes from AllowDBNull, which is true for a new DataColumn, so columns
            // are NULL unless the DataTable says otherwise.
            string nullSpring = " NULL ";
            if (!col.AllowDBNull)
            {
                nullSpring = " NOT NULL ";
            }
            foreach (DataColumn dc in priKey)
            {
                // The length test makes the loop do nothing for composite keys: with a two-column
                // key neither column gets the inline clause.
                if (priKey.Length == 1 && dc.ColumnName == col.ColumnName)
                {
                    primary = " PRIMARY KEY ";
                    break;
                }
            }
            // Seed and step are written with the invariant culture, so a negative seed keeps a
            // plain minus sign in any culture. Example: seed 100 and step 10 give
            // IDENTITY(100,10).
            if (col.AutoIncrement)
            {
                identity = " IDENTITY(" + col.AutoIncrementSeed.ToString(CultureInfo.InvariantCulture)
                            + "," + col.AutoIncrementStep.ToString(CultureInfo.InvariantCulture) + ") ";
            }

            // The switch keys on the full CLR type name, for example "System.Int32". The SqlDbType
            // names it emits, such as Int, NVarChar and Image, double as SQL Server type names.
            switch (col.DataType.ToString())
            {
                case "System.String":
                    cmdText = StringDef(col);
                    break;
                case "System.Int16":
                    cmdText = SqlDbType.SmallInt.ToString();
                    break;

                case "System.Int32":
                    cmdText = SqlDbType.Int.ToString();
                    break;
                case "System.Int64":
                    cmdText = SqlDbType.BigInt.ToString();
                    break;
                case "System.Byte[]":
                    cmdText = SqlDbType.Image.ToString();
                    break;
                case "System.Boolean":
                    cmdText = SqlDbType.Bit.ToString();
                    break;
                case "System.Char[]":
                    // Example: MaxLength 10 gives NChar(10). A MaxLength of 0, the default -1, or
                    // 5000 gives NText.
                    if (col.MaxLength > 0 && col.MaxLength <= 4000)
                    {
                        cmdText = SqlDbType.NChar.ToString() + "(" + col.MaxLength.ToString(CultureInfo.InvariantCulture) + ")";
                    }
                    else
                    {
                        cmdText = SqlDbType.NText.ToString();
                    }

                    break;
                case "System.DateTime":
                    cmdText = SqlDbType.DateTime.ToString();
                    break;
                case "System.Decimal":
                    // A bare Decimal is Decimal(18,0) and would drop the fraction. 38 digits with 10
                    // after the point keep 28 before it, close to the range of System.Decimal.
                    cmdText = SqlDbType.Decimal.ToString() + "(38,10)";
                    break;
                case "System.Single":
                    cmdText = SqlDbType.Real.ToString();
                    break;
                case "System.Object":
                    // SqlDbType.Variant would print Variant, which is not a SQL Server type name,
                    // so the type name is written out.
                    cmdText = "sql_variant";
                    break;
                case "System.Byte":
                    cmdText = SqlDbType.TinyInt.ToString();
                    break;
                case "System.Guid":
                    cmdText = SqlDbType.UniqueIdentifier.ToString();
                    break;
                case "System.Double":
                    cmdText = SqlDbType.Float.ToString();
                    break;
                // Any other type, for example System.UInt32 or System.TimeSpan, falls back to
                // Image.
                default:
                    cmdText = SqlDbType.Image.ToString();
                    break;
            }
            // Example: a non-null, auto-increment Int32 key column gives "Int NOT NULL
            // IDENTITY(1,1)  PRIMARY KEY ". Only a single-column key gets a PRIMARY KEY clause here;
            // a multi-column key is declared once by BuildSQLCommand.
            return cmdText + nullSpring + identity + primary;
        }

        private void da_RowUpdated(object sender, System.Data.SqlClient.SqlRowUpdatedEventArgs e)
        {
            if (e.Status == System.Data.UpdateStatus.Continue && e.StatementType == StatementType.Insert)
            {
                object id = cmdGetIdentity.ExecuteScalar();
                if (id != DBNull.Value)
                {
                    // @@IDENTITY comes back as a decimal. Convert.ToInt32 throws OverflowException
                    // for a value beyond the Int32 range.
                    e.Row[0] = Convert.ToInt32(id, CultureInfo.InvariantCulture);
                    e.Row.AcceptChanges();
                    RaiseActionProgressEvent();
                }
            }
        }

        /// <summary>
        /// Checks that mDatabase exists by opening a server-level SqlServerUtil connection with an
        /// empty database name, so the check can run even when the database is missing. Returns
        /// false if that connection does not open.
        /// </summary>
        private bool DbExist()
        {
            SqlServerUtil dbUtils;
            bool res = false;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, string.Empty, mUser, mPassword);
            if (dbUtils.OpenConnection() && dbUtils.DataBaseExists(mDatabase))
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Builds the type for a String column from MaxLength and appends a DEFAULT clause when the
        /// column has one. Example: MaxLength 50 gives NVarChar(50). MaxLength 4000 or more, 0, or
        /// the DataColumn default of -1 gives NText.
        /// </summary>
        private static string StringDef(DataColumn col)
        {
            string cmdText = string.Empty;
            int textLimit = 4000;
            int maxLength = col.MaxLength; // 0 = unlimited
            if (maxLength > 0) //limited size
            {
                // The test is strictly less than 4000, so MaxLength 3999 gives NVarChar(3999) but
                // 4000 gives NText.
                if (maxLength < textLimit)
                {   //string
                    cmdText = SqlDbType.NVarChar.ToString() + "(" + maxLength.ToString(CultureInfo.InvariantCulture) + ")";
                }
                else
                {
                    //nvarchar size limit is exceeded then it goes to ntext
                    cmdText = SqlDbType.NText.ToString();
                }
            }
            else //no limit , unlimited size 
            {
                cmdText = SqlDbType.NText.ToString();
            }
            //if there is a dafault value for that column
            if (!(col.DefaultValue is DBNull))
            {
                // A DefaultValue of abc gives, for example, NVarChar(50) DEFAULT 'abc'. The cast
                // expects a string, which is what a String column holds.
                cmdText += " DEFAULT '" + (string)col.DefaultValue + "'";
            }
            return cmdText;
        }

        /// <summary>
        /// Executes the reader.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <returns></returns>
        public SqlDataReader ExecuteReader(SqlCommand cmd)
        {
            // Runs a caller's command on this connection without opening it, so the connection
            // must already be open. Returns null when cmd is null or execution fails, and the
            // message goes to the console. The caller owns the reader and must close it before the
            // connection runs another command, unless the connection string enables multiple
            // active result sets.
            SqlDataReader drd = null;
            string cmdText = string.Empty;
            if (cmd != null)
            {
                cmdText = cmd.CommandText;
                cmd.Connection = this.Connection;
                try
                {
                    drd = cmd.ExecuteReader();
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                }
            }
            return drd;
        }

        #endregion Build Structure Methods

        #region Database Management related methods

        /// <summary>
        /// Adds a database user for a server login
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="userName"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public bool AddDataBaseUser(string loginName, string userName, string databaseName)
        {
            // SqlServerUtil does the work on the live connection and returns its success flag.
            return SqlServerUtil.AddDatabaseUser(this.dbConnection, loginName, userName, databaseName);
        }

        /// <summary>
        /// Builds the table relations from the relations of a DataSet
        /// ( An XmlDoc can be parsed directly to a DataSet and all its relations)
        /// </summary>
        /// <param name="structure">The DataSet holding the relations.</param>
        /// <returns></returns>
        public bool AddRelations(System.Data.DataSet structure)
        {
            // For each DataRelation this emits ALTER TABLE child ADD CONSTRAINT ... FOREIGN KEY,
            // so the tables must already exist; run BuildDBStructure first. Init must have run,
            // since CreateCommand needs the connection. Each relation needs a ChildKeyConstraint;
            // one created without constraints has none, and reading its rules throws. Statements
            // run only while the connection is open. SQL errors are not caught.
            bool res = false;
            SqlCommand cmd = dbConnection.CreateCommand();

            foreach (DataRelation dtRel in structure.Relations)
            {
                DataTable parent = dtRel.ParentTable;
                DataTable child = dtRel.ChildTable;
                DataColumn[] parentCol = dtRel.ParentColumns;
                DataColumn[] childCol = dtRel.ChildColumns;
                System.Data.Rule delRule = dtRel.ChildKeyConstraint.DeleteRule;
                System.Data.Rule updRule = dtRel.ChildKeyConstraint.UpdateRule;
                string columns = string.Empty;
                string fKeys = string.Empty;
                // Example: child Orders with column CustomerId and parent Customers with column Id
                // give constraint [OrdersCustomers] and FOREIGN KEY ([CustomerId] ) REFERENCES
                // [Customers] ([Id]) when neither table has a DisplayExpression. The child and
                // parent columns pair up by position, in the order DataRelation keeps them.
                foreach (DataColumn col in childCol)
                {
                    if (columns.Length > 0)
                    {
                        columns += ", ";
                    }
                    columns += "[" + col.ColumnName + "]";
                }

                foreach (DataColumn col in parentCol)
                {
                    if (fKeys.Length > 0)
                    {
                        fKeys += ", ";
                    }
                    fKeys += "[" + col.ColumnName + "]";
                }

                // The constraint name joins the child and parent tables' string forms. The delete
                // and update rules are mapped to their SQL actions.
                string cmdText = "ALTER TABLE  [" + child.TableName +
                "]  ADD CONSTRAINT [" + child + parent +
                "] FOREIGN KEY (" + columns +
                " ) REFERENCES [" + parent.TableName + "] (" +
                fKeys + ") ON UPDATE " + RuleToSql(updRule)
                + " ON DELETE " + RuleToSql(delRule);

                //Execution part
                if (dbConnection.State == ConnectionState.Open)
                {
                    cmd.CommandText = cmdText;
                    cmd.ExecuteNonQuery();
                }
            }
            return res;
        }

        /// <summary>
        /// Rule.None and any other value fall through to NO ACTION, the SQL Server default
        /// referential action.
        /// </summary>
        private static string RuleToSql(System.Data.Rule rule)
        {
            switch (rule)
            {
                case System.Data.Rule.Cascade:
                    return "CASCADE";
                case System.Data.Rule.SetNull:
                    return "SET NULL";
                case System.Data.Rule.SetDefault:
                    return "SET DEFAULT";
                default:
                    return "NO ACTION";
            }
        }

        /// <summary>
        /// Creates a login for a user so it can connect to the server
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="loginPwd"></param>
        /// <param name="defaultDatabase"></param>
        /// <returns></returns>
        public bool AddServerLogin(string loginName, string loginPwd, string defaultDatabase)
        {
            // SqlServerUtil does the work on the live connection and returns its success flag.
            return SqlServerUtil.AddServerLogin(dbConnection, loginName, loginPwd, defaultDatabase);
        }

        /// <summary>
        /// Automatics the creation for Missing Table and fields.
        /// </summary>
        public void AutoCreate(DataTable dt)
        {
            // Opens its own connection from the stored server, database and credentials and adds
            // only the columns the existing table lacks. It never creates the table or changes
            // existing columns. If the connection, the database or the table is missing, nothing
            // happens. CreateField failures are printed and skipped, so later columns are still
            // tried.
            SqlServerUtil dbUtils;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, mDatabase, mUser, mPassword);

            if (dbUtils.OpenConnection())
            {
                if (dbUtils.DataBaseExists(mDatabase))
                {
                    if (dbUtils.DataBaseTableExists(dt.TableName))
                    {
                        DataView existingFields = dbUtils.GetColumns("COLUMN_NAME", dt.TableName);
                        foreach (DataColumn col in dt.Columns)
                        {
                            //If the field is not available in the table , create It
                            if (existingFields.Find(col.ColumnName) < 0)
                            {
                                CreateField(col, dt, dbUtils);
                            }
                        }
                    }
                }
            }

            // Reached on every path, including when the connection failed to open.
            dbUtils.Dispose();
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="fileName">Name of the file.</param>
        public bool BackupDatabase(string dbName, string fileName)
        {
            // The SMO server is built from the stored server and credentials and is null when none
            // are stored. The result is SqlServerUtil's success flag.
            bool res = false;
            Server Serv = ConnectToServer();
            SqlServerUtil Util = new SqlServerUtil();
            // Adding the delegate copies this instance's handler list as it stands now; a null
            // event adds nothing.
            Util.PercentCompleted += this.PercentCompleted;
            res = Util.BackupDatabase(dbName, fileName, Serv);
            return res;
        }

        /// <summary>
        /// Builds the database structure based on a DataSet 
        /// </summary>
        /// <param name="structure">The structure.</param>
        /// <returns></returns>
        public bool BuildDBStructure(DataSet structure)
        {
            // Creates one table per DataTable on the already open connection; relations are not
            // made here. Returns false when structure is null or the connection is missing or
            // closed; otherwise the result comes from the last table handled. The first failing
            // CREATE throws an Exception whose message carries the SQL error, the table name and
            // the statement text. Tables created before it stay in place.
            bool res = false;
            if (structure != null && dbConnection != null && dbConnection.State == System.Data.ConnectionState.Open)
            {
                SqlCommand cmd = dbConnection.CreateCommand();
                //Tables 1st as relations are based on this

                foreach (DataTable dt in structure.Tables)
                {
                    string cmdText = BuildSQLCommand(dt);
                    if (cmdText.Length > 0)
                    {
                        //Execution part 
                        //create tables

                        cmd.CommandText = cmdText;
                        try
                        {
                            cmd.ExecuteNonQuery();
                            res = true;
                        }
                        catch (Exception exc)
                        {
                            res = false;
                            // The original exception is kept as InnerException, so the SQL error
                            // details remain available to the caller.
                            throw new Exception(exc.Message + Environment.NewLine + dt.TableName + Environment.NewLine + cmdText, exc);
                        }
                    }
                    else
                    {
                        res = true;
                    }
                }//create tables

            }
            return res;
        }

        /// <summary>
        /// Closes System DataBase Connection if open and returns the status of the connection 
        /// </summary>
        /// <returns>true if connected to the database</returns>
        public bool Close()
        {

            // Only an open connection is closed. The return value is the state afterwards, so
            // false means the connection is closed or was never created.
            if (dbConnection != null && dbConnection.State == ConnectionState.Open)
            {
                try
                {
                    dbConnection.Close();
                }
                catch
                {
                    throw;
                }
            }
            return ConnectionOpen();
        }

        /// <summary>
        /// Returns the status for connection
        /// </summary>
        /// <returns></returns>
        public bool ConnectionOpen()
        {
            bool open = false;
            // Any state other than Open, including Connecting or Broken, counts as not open.
            if (Connection != null && Connection.State == ConnectionState.Open)
            {
                open = true;
            }
            return open;
        }

        /// <summary>
        /// Creates a database , using the default , primary sql server data directory
        /// </summary>
        /// <returns></returns>
        public bool CreateDatabase()
        {
            // Connects at server level with an empty database name, so it can run before the
            // target exists. Returns false when the connection fails or the database already
            // exists. After CREATE DATABASE it looks in sys.master_files for files whose logical
            // name equals the trimmed database name. It returns true only if one is found,
            // printing the name, the size in 8 KB pages and the size in megabytes.
            SqlServerUtil dbUtils;
            SqlCommand cmd;
            SqlDataReader drd;
            bool res = false;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, string.Empty, mUser, mPassword);
            if (dbUtils.OpenConnection())
            {
                if (!dbUtils.DataBaseExists(mDatabase.Trim()))
                {
                    cmd = new SqlCommand();
                    cmd.CommandType = CommandType.Text;
                    // Doubling ] keeps the name a single bracketed identifier: My]Db becomes
                    // [My]]Db].
                    cmd.CommandText = "create database [" + mDatabase.Trim().Replace("]", "]]") + "]";
                    cmd.Connection = dbUtils.ServerConnection;
                    cmd.ExecuteNonQuery();
                    // size counts 8 KB pages, so dividing by 128 gives megabytes; 1024 pages give
                    // 8.0.
                    cmd.CommandText = "SELECT name, size, size*1.0/128 AS [Size in MBs] ";
                    cmd.CommandText = cmd.CommandText + "FROM sys.master_files WHERE name = @name";
                    cmd.Parameters.AddWithValue("@name", mDatabase.Trim());
                    drd = cmd.ExecuteReader();
                    while (drd.Read())
                    {
                        res = true;
                        Console.WriteLine(String.Format("{0}, {1}, {2}", drd[0], drd[1], drd[2]));
                    }
                }
            }
            dbUtils.Dispose();
            return res;
        }

        /// <summary>
        /// Databases the primary folder.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns></returns>
        public string DataBasePrimaryFolder(string databaseName)
        {
            // Returns an empty string when no server is stored, otherwise SqlServerUtil's answer
            // for the named database.
            string res = string.Empty;
            Server Serv = ConnectToServer();
            if (Serv != null)
            {
                res = SqlServerUtil.DataBasesPrimaryFilePath(Serv, databaseName);
            }

            return res;
        }

        /// <summary>
        /// Databases the data file.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <returns></returns>
        public string DataBaseDataFile(string dataBaseName, string fileType)
        {
            // fileType chooses log files for .ldf and data files for .mdf, compared without case.
            // Any other text gives an empty string. Only the first file of the list is returned,
            // and a null or empty list also gives an empty string.
            string file = string.Empty;
            if (StrEq(fileType, ".ldf"))
            {
                List<string> files;
                // A new SMO server is built from the stored settings on every call.
                files = SqlServerUtil.DataBasesLogFiles(ConnectToServer(), dataBaseName);
                if (files != null && files.Count > 0)
                {
                    file = files[0];
                }
            }
            else
            {
                if (StrEq(fileType, ".mdf"))
                {
                    List<string> files;
                    files = SqlServerUtil.DataBasesFiles(ConnectToServer(), dataBaseName);
                    if (files != null && files.Count > 0)
                    {
                        file = files[0];
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// Finds the name of the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public bool FindTable(string tableName)
        {
            // Opens its own connection from the stored settings. Returns true only when the
            // connection opens, the database exists and the table is found.
            bool exists = false;
            SqlServerUtil dbUtils;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, mDatabase, mUser, mPassword);

            if (dbUtils.OpenConnection())
            {
                if (dbUtils.DataBaseExists(mDatabase))
                {
                    if (dbUtils.DataBaseTableExists(tableName))
                    {
                        exists = true;
                    }
                }
            }

            dbUtils.Dispose();
            return exists;
        }

        /// <summary>
        /// Strings the eq.
        /// </summary>
        /// <param name="s1">The s1.</param>
        /// <param name="s2">The s2.</param>
        /// <returns></returns>
        private bool StrEq(string s1, string s2)
        {
            // Ordinal comparison that ignores case, so ".MDF" equals ".mdf". Two nulls compare
            // equal; a null and a string do not.
            bool res = false;
            if (string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Deletes a user from a database
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public bool DeleteDataBaseUser(string userName, string databaseName)
        {
            // SqlServerUtil does the work on the live connection and returns its success flag.
            return SqlServerUtil.DeleteDatabaseUser(this.dbConnection, userName, databaseName);
        }

        /// <summary>
        /// Execs the non query command.
        /// </summary>
        /// <param name="cmdText">The CMD text.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string cmdText)
        {
            // Returns the rows affected or -1. Empty text gives -1, and null text throws on
            // Length. A connection that is already open stays open; otherwise it is opened for
            // this call and closed afterwards, and -1 comes back when opening fails. SqlCommand
            // also returns -1 for statements such as CREATE TABLE, so LastError is what shows a
            // failure.
            int rowsAffected = -1;

            if (cmdText.Length > 0)
            {
                if (ConnectionOpen())
                {
                    rowsAffected = CmdExecuteNonQuery(cmdText);
                }
                else
                {
                    if (Open())
                    {
                        rowsAffected = CmdExecuteNonQuery(cmdText);
                        Close();
                    }
                }
            }
            return rowsAffected;
        }

        private int CmdExecuteNonQuery(string cmdText)
        {
            // Runs on the shared sqlCmd. An exception is kept in lastError, and -1 is returned.
            int rowsAffected = -1;

            sqlCmd.CommandText = cmdText;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Connection = dbConnection;
            try
            {
                rowsAffected = sqlCmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                lastError = exc.Message;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Exec a Non Query Command , used for deletions, updates and inserts.
        /// </summary>
        /// <param name="cmd">The SqlCommand instance object.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(object cmd)
        {
            // Accepts any object but acts only on a SqlCommand. Other objects, null and a failed
            // open give 0. The command is rebound to this connection, replacing any connection it
            // had.
            int res = 0;
            SqlCommand sqlCommand = cmd as SqlCommand;
            if (sqlCommand != null)
            {
                if (ConnectionOpen())
                {
                    res = CmdExecuteNonQuery(sqlCommand);

                }
                else
                {
                    if (Open())
                    {
                        res = CmdExecuteNonQuery(sqlCommand);
                        Close();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// A failure stores the message in lastError, writes the command text and message to
        /// OBLogger, and returns 0.
        /// </summary>
        private int CmdExecuteNonQuery(SqlCommand sqlCommand)
        {
            int res = 0;
            try
            {
                sqlCommand.Connection = dbConnection;
                res = sqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                lastError = exc.Message;
                MELTAZA.ELNOREN.Tools.OBLogger.WriteOBLog
(sqlCommand.CommandText, exc.Message, 0);
            }

            return res;
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <returns></returns>
        public object ExecuteScalar(object cmd)
        {
            // Returns the first column of the first row, or null when nothing ran. SqlCommand
            // gives null for an empty result and DBNull.Value for a NULL cell. Exceptions from the
            // query are not caught here and reach the caller.
            object res = null;
            // This local hides the shared field, so this call does not disturb the command used by
            // ExecuteNonQuery(string).
            SqlCommand sqlCmd = cmd as SqlCommand;
            if (sqlCmd != null)
            {
                if (ConnectionOpen())
                {
                    sqlCmd.Connection = Connection;
                    res = sqlCmd.ExecuteScalar();
                }
                else
                {
                    if (Open())
                    {
                        sqlCmd.Connection = Connection;
                        res = sqlCmd.ExecuteScalar();
                        Close();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public object ExecuteScalar(string query)
        {
            // When the connection is closed, this opens it and calls itself with the same text.
            // The inner call finds the connection open and runs a new command through
            // ExecuteScalar(object), and the outer call then closes the connection.
            object res = null;
            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.CommandText = query;
            sqlCmd.CommandType = CommandType.Text;
            if (ConnectionOpen())
            {
                res = ExecuteScalar(sqlCmd);
            }
            else
            {
                if (Open())
                {
                    res = ExecuteScalar(query);
                    Close();
                }
            }
            return res;
        }

        /// <summary>
        /// Executes a procedure and fills a given Dataset.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <returns></returns>
        public DataSet ExecuteStoredProcedure(SqlCommand cmd)
        {
            // FillDataSet rebinds the command to this connection and disposes it, so the caller
            // cannot reuse it. On failure it returns null, with the message in LastError.
            DataSet spds = null;
            try
            {
                spds = FillDataSet(cmd, true);
            }
            catch
            {
                throw;
            }
            return spds;
        }

        /// <summary>
        /// Executes a procedure and fills a given Dataset.
        /// This method does not close the connection automatically, closing it must be managed by the User logic.
        /// </summary>
        /// <param name="parameters">Arguments that the procedure takes. Each argument must be declared as a new instance<br/>
        /// of SqlParameter (e.g., new SqlParameter("id",id);).</param>
        /// <param name="procedure">The name of the procedure to call in the db.</param>
        /// <returns>The procedure result dataset.</returns>
        public DataSet ExecuteStoredProcedure(object[] parameters, string procedure)
        {
            // Entries that are not SqlParameter, including nulls, are skipped without notice. A
            // SqlParameter that already belongs to another command's collection makes Add throw,
            // so pass new parameter objects for each call. SqlDataAdapter.Fill opens a closed
            // connection and closes it again, so the connection ends in the state it started in.
            DataSet spds = null;
            SqlCommand cmd = new SqlCommand(procedure, dbConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            try
            {
                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        SqlParameter param = parameters[i] as SqlParameter;
                        if (param != null)
                        {
                            cmd.Parameters.Add(param);
                        }
                    }
                }
                spds = FillDataSet(cmd, true);
            }
            catch
            {
                throw;
            }
            return spds;
        }

        /// <summary>
        /// Gets Data base connection information
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataBaseConnections()
        {
            // SqlServerUtil reads the information over the live connection.
            return SqlServerUtil.GetDataBaseConnections(dbConnection);
        }

        /// <summary>
        /// Gets information about all SQL Server Instances currently in the Network
        /// </summary>
        /// <returns></returns>
        public static List<SQLServer> GetServerInfo()
        {
            // Asks SqlDataSourceEnumerator for the instances that answer on the local network.
            // This can take several seconds, and instances that do not answer in time are left
            // out. Returns an empty list when nothing answers.
            DataTable dt;
            List<SQLServer> info;
            dt = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();
            info = new List<SQLServer>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    SQLServer serv = new SQLServer();
                    // The columns are read by position as server name, instance name, IsClustered
                    // and version. A DBNull cell becomes null through the as cast.
                    serv.Name = row.ItemArray[0] as string;
                    serv.InstanceName = row.ItemArray[1] as string;
                    serv.IsClustered = row.ItemArray[2] as string;
                    serv.Version = row.ItemArray[3] as string;

                    info.Add(serv);
                }
            }
            return info;
        }

        /// <summary>
        /// Gets the server logins .
        /// </summary>
        /// <returns></returns>
        public List<string> GetServerLogins()
        {
            // SqlServerUtil reads the logins over the live connection.
            return SqlServerUtil.GetServerLogins(dbConnection);
        }
        /// <summary>
        /// Queries the machine name of the server
        /// </summary>
        /// <returns></returns>
        public string GetServerName()
        {
            // Requires Init. A closed connection is opened directly, so an open failure throws
            // rather than going to LastError, and it is closed again afterwards. The CONVERT to
            // char(128) pads the name with spaces, which the final Trim removes. The result is the
            // first cell of the first row.
            string res = string.Empty;
            string sqlCmd = "SELECT CONVERT(char(128), SERVERPROPERTY('MachineName'))";
            DataTable dt = null;
            if (!ConnectionOpen())
            {
                dbConnection.Open();
                dt = this.QueryDT(sqlCmd, true);
                dbConnection.Close();
            }
            else
            {
                dt = this.QueryDT(sqlCmd, true);
            }

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    foreach (DataColumn col in dt.Columns)
                    {
                        res += row[col.ColumnName].ToString() + " ";
                    }
                    res += Environment.NewLine;
                }
                res = dt.Rows[0][0].ToString();
            }
            return res.Trim();
        }

        #endregion

        #region Router related Methods
        /// <summary>
        /// Wraps a value in double quotes and doubles any embedded ones. Example: ab"c;d becomes
        /// "ab""c;d", so the semicolon stays inside one value.
        /// </summary>
        private static string QuoteConnValue(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Initializes the connection.
        /// </summary>
        public void Init(string dataSource, string dataDirectory, string dataFile)
        {
            // Builds a string that attaches the file dataDirectory\dataFile to a SQL Server
            // Express user instance with Windows authentication. The stored server, user and
            // database fields are left as they were, so the administrative methods do not see this
            // target.
            mConnection = string.Empty;
            string dbName = Path.Combine(dataDirectory, dataFile);
            mConnection = "Data Source=" + dataSource + ";AttachDbFilename=" + dbName +
                ";Integrated Security=True; User Instance=True";

            if (dbConnection == null)
            {
                // SqlConnectionStringBuilder rejects unknown keywords and malformed text with an
                // ArgumentException before any connection exists, and it normalises the keyword
                // names.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(mConnection);
                dbConnection = new SqlConnection();
                dbConnection.ConnectionString = builder.ConnectionString;
            }
        }

        /// <summary>
        /// Initializes the connection.
        /// </summary>
        public void Init(string dbSource, string dbName, string userName, string passWord)
        {
            // Stores the four values for the administrative methods, then builds either a SQL
            // authentication or a Windows authentication string. A null user name or password
            // throws on Length.
            mUser = userName;
            mPassword = passWord;
            mServer = dbSource;
            mDatabase = dbName;

            string hostName = System.Environment.MachineName;
            // A non-empty user or a non-empty password selects SQL authentication. Example: user
            // app and password x;y give User ID="app";Password="x;y", so the semicolon stays part
            // of the password. The server and database names are inserted as given, without
            // quoting.
            if (userName.Length > 0 || passWord.Length > 0)
            {
                //Try SQL authentication to obtain database state information
                mConnection = "workstation id=" + hostName +
                    ";packet size=4096;Trusted_Connection=no;User ID=" + QuoteConnValue(mUser) + ";Password=" + QuoteConnValue(mPassword) +
              ";Connect Timeout=" + this.ConnectionTimeout.ToString() + ";data source=" + mServer +
                    ";persist security info=no;Pooling=true;initial catalog=" + mDatabase;
            }
            else
            {
                // Integrated security uses the Windows identity of the process; under SSPI the
                // empty Password entry is ignored.
                mConnection = "Password=; Persist Security Info=True;integrated security=SSPI;workstation id=" + hostName + ";Initial Catalog=" + mDatabase +
                ";Connect Timeout=" + this.ConnectionTimeout.ToString() +
                ";Pooling=true;Data Source=" + mServer;
            }

            // As in the other overloads, an existing connection keeps its old string.
            if (dbConnection == null)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(mConnection);
                dbConnection = new SqlConnection();
                dbConnection.ConnectionString = builder.ConnectionString;
            }
        }

        /// <summary>
        /// Initializes the connection.
        /// </summary>
        public void Init(string connectionString)
        {
            // Takes a complete connection string as given. The stored server and credentials stay
            // as they were, so on a new instance ConnectToServer returns null and the
            // SqlServerUtil helpers get no server name.
            mConnection = connectionString;
            if (dbConnection == null)
            {
                dbConnection = new SqlConnection();
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(mConnection);
                dbConnection.ConnectionString = builder.ConnectionString;
            }
        }

        /// <summary>
        /// Lists all database of server.
        /// </summary>
        /// <returns></returns>
        public ArrayList ListAllDatabaseOfServer()
        {
            // Uses a server-level connection with an empty database name. Returns the names sorted
            // ascending, or an empty list when the connection fails or no table comes back.
            SqlServerUtil dbUtils;
            ArrayList list = new ArrayList();
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, string.Empty, mUser, mPassword);

            if (dbUtils.OpenConnection())
            {
                DataTable dt = dbUtils.DataBaseList();
                if (dt != null)
                {
                    DataView dv = new DataView(dt);
                    dv.Sort = "database_name  ASC";
                    foreach (DataRowView drow in dv)
                    {
                        list.Add(drow["database_name"].ToString());
                    }
                }
            }
            dbUtils.Dispose();
            return list;
        }

        /// <summary>
        /// Lists all registered servers.
        /// </summary>
        /// <returns></returns>
        public static ArrayList ListAllRegisteredServers()
        {
            // Unlike GetServerInfo, this returns null rather than an empty list when no instance
            // answers.
            ArrayList serverList = null;
            SqlServerUtil dbUtils = new SqlServerUtil();
            List<SQLServer> info = GetServerInfo();
            if (info != null && info.Count > 0)
            {
                serverList = new ArrayList();
                foreach (SQLServer serv in info)
                {
                    // A named instance becomes server\instance and a default instance the server
                    // name alone, the form a Data Source entry takes.
                    if (!string.IsNullOrEmpty(serv.InstanceName))
                    {
                        serverList.Add(serv.Name + "\\" + serv.InstanceName);
                    }
                    else
                    {
                        serverList.Add(serv.Name);
                    }
                }
            }
            return serverList;
        }

        /// <summary>
        /// Lists all registered servers.
        /// </summary>
        /// <returns></returns>
        public static ArrayList ListAllServers()
        {
            // Returns exactly what ListAllRegisteredServers returns, including null.
            ArrayList serverList = new ArrayList();
            return ListAllRegisteredServers();
        }

        /// <summary>
        /// Opens a database connection , 
        /// if connection can't be open
        /// sets the last error and connection string 
        /// used for error tracking
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Only a Closed connection is opened; states such as Connecting or Broken are left
            // alone. An open failure goes to lastError and the method returns false instead of
            // throwing. Without Init the connection is null and the result is false.
            if (dbConnection != null)
            {
                if (dbConnection.State == ConnectionState.Closed)
                {
                    try
                    {
                        dbConnection.Open();
                    }
                    catch (Exception exc)
                    {
                        lastError = exc.Message;
                    }
                }
            }
            return ConnectionOpen();
        }

        /// <summary>
        /// Executes the service command and return a DataReader , must be done carefully
        /// as conexions objects ( stream objects ) should be closed before completing 
        /// the data exchange cycle.
        /// </summary>
        /// <param name="cmdText"></param>
        /// <returns></returns>
        public SqlDataReader QueryDR(string cmdText)
        {
            // Never opens the connection: Init must have run and the connection must be open,
            // otherwise the result is null. Errors are printed to the console and give null. The
            // caller owns the reader and must close it; while it is open the connection cannot run
            // other commands unless the connection string enables multiple active result sets.
            SqlDataReader drd = null;
            if (cmdText.Length > 0
                && dbConnection.State == ConnectionState.Open)
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandText = cmdText;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Connection = dbConnection;
                try
                {
                    drd = sqlCmd.ExecuteReader();
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine(exc.Message);

                }
            }
            return drd;
        }

        /// <summary>
        /// Fill a Datatable with the results of the query for the SqlCommand 
        /// </summary>
        /// <param name="command"></param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        public DataTable QueryDT(object command, bool acceptChangesDuringFill)
        {
            // Returns null for a non-SqlCommand, empty command text or a failed open.
            // FillDataTable disposes the command, so the caller cannot reuse it.
            DataTable dt = null;
            SqlCommand sqlCmd = command as SqlCommand;
            if (sqlCmd != null)
            {
                if (sqlCmd.CommandText.Length > 0)
                {
                    if (ConnectionOpen())
                    {
                        dt = FillDataTable(sqlCmd, acceptChangesDuringFill);
                    }
                    else
                    {
                        if (Open())
                        {
                            dt = FillDataTable(sqlCmd, acceptChangesDuringFill);
                            Close();
                        }
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Runs a system stored procedure and fills the database structure changes
        /// into a typed DataSet
        /// </summary>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        private DataSet FillDataSet(SqlCommand cmd, bool acceptChangesDuringFill)
        {
            // The adapter names the tables Table, Table1 and so on, one per result set. With
            // acceptChangesDuringFill true the rows are Unchanged; with false they stay Added, so
            // a later Update would insert them again. The command and adapter are disposed on both
            // paths.
            DataSet ds = null;
            cmd.Connection = dbConnection;
            SqlDataAdapter da = new SqlDataAdapter();
            da.AcceptChangesDuringFill = acceptChangesDuringFill;
            da.SelectCommand = cmd;
            try
            {
                ds = new System.Data.DataSet("Result");
                ds.Locale = CultureInfo.InvariantCulture;
                da.Fill(ds);
            }
            catch (Exception exc)
            {
                // The error is kept in lastError, and the caller gets null.
                lastError = exc.Message;
                ds = null;
            }
            finally
            {
                cmd.Dispose();
                da.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// Runs a system stored procedure and fills the database structure changes
        /// into a typed DataSet
        /// </summary>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        private DataTable FillDataTable(SqlCommand cmd, bool acceptChangesDuringFill)
        {
            // The first result set goes into one table named Result with the invariant culture.
            // The command and adapter are disposed on every path.
            DataTable dt = null;
            cmd.Connection = dbConnection;
            SqlDataAdapter da = new SqlDataAdapter();
            da.AcceptChangesDuringFill = acceptChangesDuringFill;
            da.SelectCommand = cmd;
            try
            {
                string text = cmd.CommandText;
                dt = new DataTable("Result");
                dt.Locale = CultureInfo.InvariantCulture;
                da.Fill(dt);
            }
            catch (Exception exc)
            {
                // As in FillDataSet, the error is kept in LastError, but an empty or partly filled
                // table is still returned.
                this.LastError = exc.Message;
            }
            finally
            {
                cmd.Dispose();
                da.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Executes the service command 
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <returns></returns>
        public DataTable QueryDT(string cmdText, bool acceptChangesDuringFill)
        {
            // Null means that no query ran, because the text was empty or the connection would not
            // open.
            DataTable dt = null;
            if (cmdText.Length > 0)
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandText = cmdText;
                sqlCmd.CommandType = CommandType.Text;
                if (ConnectionOpen())
                {
                    dt = FillDataTable(sqlCmd, acceptChangesDuringFill);
                }
                else
                {
                    if (Open())
                    {
                        dt = FillDataTable(sqlCmd, acceptChangesDuringFill);
                        Close();
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Restores the data base.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="fileName">Name of the file.</param>
        public bool RestoreDataBase(string dbName, string fileName)
        {
            // Same server and progress setup as BackupDatabase. The helper's LastError is copied
            // here whether or not the restore succeeded.
            Server Serv = ConnectToServer();
            SqlServerUtil Util = new SqlServerUtil();
            Util.PercentCompleted += this.PercentCompleted;
            bool res = Util.RestoreDatabase(dbName, fileName, Serv);
            this.lastError = Util.LastError;
            return res;
        }

        /// <summary>
        /// Runs the maintenance on the database
        /// Restart all identity fields to 1
        /// </summary>
        /// <returns></returns>
        public bool RunMaintenance()
        {
            // Runs ResetIdentity for every table that DataBaseTables lists. res holds only the
            // last table's result: three tables returning true, false and true give true. No
            // tables, or a failed connection, give false.
            bool res = false;
            SqlServerUtil dbUtils;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, mDatabase, mUser, mPassword);
            if (dbUtils.OpenConnection())
            {
                DataTable dt = dbUtils.DataBaseTables();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string tableName = dr["TABLE_NAME"].ToString();
                        res = dbUtils.ResetIdentity(tableName);
                    }
                }
            }
            dbUtils.Dispose();
            return res;
        }

        /// <summary>
        /// Servers the info.
        /// </summary>
        public ArrayList ServerInfo()
        {
            // Returns name and value pairs as two-element string arrays for NetName, Platform,
            // Version and LoginMode, plus InstanceName for a named instance. The list is empty
            // when no server is stored.
            ArrayList ret = new ArrayList();
            Server server = ConnectToServer();
            if (server != null)
            {
                string[] pair = new string[2];
                try
                {
                    Microsoft.SqlServer.Management.Smo.Information inf = server.Information;

                    pair[0] = "NetName";
                    pair[1] = inf.NetName;
                    ret.Add(pair);
                    // A new array for each pair is needed because ArrayList stores references;
                    // refilling one array would make every entry show the last pair.
                    pair = new string[2];
                    pair[0] = "Platform";
                    pair[1] = inf.Platform;
                    ret.Add(pair);
                    pair = new string[2];
                    pair[0] = "Version";
                    pair[1] = inf.VersionString;
                    ret.Add(pair);
                    Server parent = inf.Parent;
                    if (parent.InstanceName.Length > 0)
                    {
                        pair = new string[2];
                        pair[0] = "InstanceName";
                        pair[1] = parent.InstanceName;
                        ret.Add(pair);

                    }

                    pair = new string[2];
                    pair[0] = "LoginMode";
                    pair[1] = parent.Settings.LoginMode.ToString();
                    ret.Add(pair);
                }
                catch (Exception exc)
                {
                    // The error is written into the current array, which has not been added yet.
                    // The pairs collected before the failure stay in the list, followed by the
                    // error entry.
                    pair[0] = "Error: ";
                    pair[1] = exc.Message;
                    ret.Add(pair);
                }
            }
            return ret;
        }

        /// <summary>
        /// Shrink the database to a certain percentage of remaining of free space after reclamation
        /// </summary>
        public bool ShrinkDatabase(string dataBaseName, int freeSpaceInPercent)
        {
            // Uses a server-level connection. The percentage goes to SqlServerUtil unchanged; the
            // result is false if the connection fails.
            bool res = false;
            SqlServerUtil dbUtils;
            dbUtils = new SqlServerUtil();
            dbUtils.InitConnection(mServer, string.Empty, mUser, mPassword);
            if (dbUtils.OpenConnection())
            {
                res = dbUtils.ShrinkDatabase(dataBaseName, freeSpaceInPercent);
            }
            dbUtils.Dispose();
            return res;
        }

        /// <summary>
        /// Updates the DB.
        /// </summary>
        /// <param name="serverChanges">The server changes.</param>
        /// <param name="deleteCmd">The delete CMD.</param>
        /// <param name="updateCmd">The update CMD.</param>
        /// <param name="insertCmd">The insert CMD.</param>
        /// <returns></returns>
        public int UpdateDB(DataTable serverChanges, object deleteCmd, object updateCmd, object insertCmd)
        {
            // Saves changed rows through a new SqlDataAdapter and returns the number of rows
            // saved. A null or empty table, or a failed open, gives 0. Each command is used only
            // if it is a SqlCommand. A row that needs a command the adapter lacks makes Update
            // throw, and DataAdapterUpdate records that in lastError.
            int updated = 0;
            if (serverChanges != null)
            {
                if (serverChanges.Rows.Count > 0)
                {
                    // @@IDENTITY is per session, so this must share the connection with the
                    // inserts. It also reports identities created by triggers on other tables.
                    cmdGetIdentity = new SqlCommand("SELECT @@IDENTITY", dbConnection);
                    SqlDataAdapter da = new SqlDataAdapter();

                    SqlCommand sqlDeleteCmd = deleteCmd as SqlCommand;
                    if (sqlDeleteCmd != null)
                    {
                        sqlDeleteCmd.Connection = dbConnection;
                        da.DeleteCommand = sqlDeleteCmd;
                    }
                    SqlCommand sqlUpdateCmd = updateCmd as SqlCommand;
                    if (sqlUpdateCmd != null)
                    {
                        sqlUpdateCmd.Connection = dbConnection;
                        da.UpdateCommand = sqlUpdateCmd;
                    }
                    SqlCommand sqlInsertCmd = insertCmd as SqlCommand;
                    if (sqlInsertCmd != null)
                    {
                        sqlInsertCmd.Connection = dbConnection;
                        da.InsertCommand = sqlInsertCmd;
                    }
                    if (ConnectionOpen())
                    {
                        updated = DataAdapterUpdate(da, serverChanges);
                    }
                    else
                    {
                        if (Open())
                        {
                            updated = DataAdapterUpdate(da, serverChanges);
                            Close();
                        }
                    }
                }
            }
            return updated;
        }

        /// <summary>
        /// Sends deletes, then modifications, then inserts as separate batches and adds up the rows
        /// affected. Example: 2 deleted, 1 modified and 3 added rows, all successful, give 6.
        /// Deleting first lets an added row reuse a key value that a deleted row held. The first
        /// failing row stops the adapter, later batches do not run, and earlier batch counts stay
        /// in the result.
        /// </summary>
        private int DataAdapterUpdate(SqlDataAdapter da, DataTable serverChanges)
        {
            int updated = 0;

            // Each UpdateDB call creates a new adapter, so the handler is attached once per
            // adapter.
            da.RowUpdated += new SqlRowUpdatedEventHandler(da_RowUpdated);
            try
            {
                //Maintains the proper sequence of updates
                DataRow[] rows;
                rows = serverChanges.Select(null, null, DataViewRowState.Deleted);

                if (rows.Length > 0)
                {
                    updated += da.Update(rows);
                }
                // ModifiedCurrent selects rows in the Modified state, using their current values.
                rows = serverChanges.Select(null, null, DataViewRowState.ModifiedCurrent);
                if (rows.Length > 0)
                {
                    updated += da.Update(rows);
                }
                rows = serverChanges.Select(null, null, DataViewRowState.Added);
                if (rows.Length > 0)
                {
                    updated += da.Update(rows);
                }
            }
            catch (Exception exc)
            {
                lastError = exc.Message;
            }
            return updated;
        }

        /// <summary>
        /// Actualiza la base de datos
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="tableName"></param>
        /// <param name="continueUpdateOnError">Si es false all encontrar un error en la actualizacion se aborta toda la operacion</param>
        public void UpdateDB(DataSet ds, string tableName, bool continueUpdateOnError)
        {
            // Hands the work to DbUpdate on this connection in the order open, execute, commit.
            // Any exception leads to RollbackTransaction and is rethrown with its original stack
            // trace. DbUpdate is disposed on every path.
            DbUpdate dbu = new DbUpdate();
            dbu.Connection = dbConnection; 
            try
            {
                dbu.OpenConnection();
                dbu.ExecuteUpdate(ds, tableName, continueUpdateOnError);
                dbu.CommitTransaction();
            }
            catch
            {
                dbu.RollbackTransaction();
                throw;
            }
            finally
            {
                dbu.Dispose();
            }
        }

        /// <summary>
        /// Actualiza la base de datos
        /// </summary>
        /// <param name="updTable"></param>
        /// <param name="continueUpdateOnError">Si es false all encontrar un error en la actualizacion se aborta toda la operacion</param>
        public void UpdateDB(DataTable updTable, bool continueUpdateOnError)
        {
            // Same open, execute and commit sequence as the DataSet overload, for a single table.
            DbUpdate dbu = new DbUpdate();
            dbu.Connection = dbConnection;
            try
            {
                dbu.OpenConnection();
                dbu.ExecuteUpdate(updTable, continueUpdateOnError);
                dbu.CommitTransaction();
            }
            catch
            {
                dbu.RollbackTransaction();
                throw;
            }
            finally
            {
                dbu.Dispose();
            }
        }
        #endregion

        #endregion Public methods
    }

    #endregion
}
