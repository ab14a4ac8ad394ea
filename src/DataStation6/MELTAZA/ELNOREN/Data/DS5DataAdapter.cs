/*
 * Wraps one of three ADO.NET connections (SQL Server, SQL Server Compact, or Jet through OLE DB)
 * and runs SqlCommand queries against whichever one has been set. Each Init method builds a
 * connection string and creates its connection object, but does not open it. Open, Close,
 * IsConnectionOpen and QueryDT all check Connection, then CeConnection, then JetConnection, and
 * act only on the first one that is not null. QueryDT copies the SqlCommand into a Compact or OLE
 * DB command when needed. If it had to open the connection itself, it closes it again after the
 * query.
 */
using System.Data.SqlClient;
using System.Data;
using System;
using System.IO;

namespace MELTAZA.ELNOREN.Data
{
    public class DS5DataAdapter
    {
        /// <summary>
        /// Holds the last password passed to an Init method; it is only read while building
        /// connection strings and has no property.
        /// </summary>
        private string passWord;

        /// <summary>
        /// All three connections keep their default null here, so no backend is chosen until one of
        /// the Init methods runs.
        /// </summary>
        public DS5DataAdapter()
        {
            // Contains database server name
            this.ServerName = string.Empty;
            // Contains database name
            this.Databasename = string.Empty;
            // Contains database user name
            this.UserName = string.Empty;
            this.passWord = string.Empty;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the Jet connection.
        /// </summary>
        public System.Data.OleDb.OleDbConnection JetConnection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SQL Server Compact connection.
        /// </summary>
        public System.Data.SqlServerCe.SqlCeConnection CeConnection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SQL Server connection.
        /// </summary>
        public System.Data.SqlClient.SqlConnection Connection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the server name.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the database name.
        /// </summary>
        public string Databasename { get; set; }

        /// <summary>
        /// Gets or sets the database user name.
        /// </summary>
        public string UserName { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// A null or empty connection string skips the script entirely. Otherwise the embedded
        /// CreateIndex script is split on "GO", and RemoveEmptyEntries drops empty pieces, such as
        /// the one a trailing GO would leave.
        /// </summary>
        public void AddIndex(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                string[] delimter = { "GO" };
                ELNOREN.DrariBex.SqlCe35Create.RunScripts(Properties.DbScripts.CreateIndex.Split(delimter, StringSplitOptions.RemoveEmptyEntries),
                    connectionString);
            }
        }

        /// <summary>
        /// The four values are stored even when Connection already exists, but a new connection is
        /// built only while Connection is null. userName and password must not be null, because
        /// their Length is read below.
        /// </summary>
        public void InitObDataAdapter(string serverName, string databaseName, string userName, string password)
        {
            string connectionString = string.Empty;
            this.ServerName = serverName;
            this.Databasename = databaseName;
            this.UserName = userName;
            this.passWord = password;
            if (this.Connection == null)
            {
                // A non-empty user name or password selects SQL Server authentication; when both
                // are empty, Windows integrated security (SSPI) is used instead.
                if (this.UserName.Length > 0 || this.passWord.Length > 0)
                {
                    connectionString = "workstation id=" + Environment.MachineName + ";packet size=4096;" +
                                       "Trusted_Connection=no;User ID=" + this.UserName + ";Password=" + this.passWord + ";" +
                                       "Connect Timeout=15;data source=" + this.ServerName + ";" +
                                       "persist security info=no;Pooling=true;initial catalog=" + this.Databasename;
                }
                else
                {
                    connectionString = "Password=; Persist Security Info=True;" +
                                       "integrated security=SSPI;" +
                                       "workstation id=" + Environment.MachineName + ";" +
                                       "Initial Catalog=" + this.Databasename + ";" +
                                       "Connect Timeout=15;Pooling=true;" +
                                       "Data Source=" + this.ServerName;
                }

                // Parsing through SqlConnectionStringBuilder throws on an unknown keyword, and the
                // connection receives the builder's normalized form of the string.
                SqlConnectionStringBuilder sqlConBuilder = new SqlConnectionStringBuilder(connectionString);
                this.Connection = new SqlConnection();
                this.Connection.ConnectionString = sqlConBuilder.ConnectionString;
            }
        }

        /// <summary>
        /// serverName is treated as a folder and databaseName as a file inside it. Unlike the SQL
        /// Server method, the values are stored only while CeConnection is null.
        /// </summary>
        public void InitObDataAdapterCe(string serverName, string databaseName, string password)
        {
            if (this.CeConnection == null)
            {
                String connectionString = string.Empty;
                this.ServerName = serverName;
                this.Databasename = databaseName;
                this.passWord = password;

                // If the folder or the file is missing, CeConnection stays null and nothing
                // reports it, so later calls find no Compact connection.
                if (Directory.Exists(this.ServerName))
                {
                    string fileName = Path.Combine(this.ServerName, this.Databasename);
                    if (File.Exists(fileName))
                    {
                        connectionString = "Persist Security Info = False; Data Source = '" + fileName + "'; mode='Read Write'; ";
                        connectionString += "Max Database Size = 4000; Max Buffer Size = 2048; temp file max size = 4000;";
                        if (this.passWord.Length > 0)
                        {
                            connectionString += "Password = '" + this.passWord + "';";
                        }

                        this.CeConnection = new System.Data.SqlServerCe.SqlCeConnection();
                        this.CeConnection.ConnectionString = connectionString;
                        // The index script runs once, right after the connection object is
                        // created, using the same connection string.
                        AddIndex(this.CeConnection.ConnectionString);
                    }
                }
            }
        }

        /// <summary>
        /// The full path is split into ServerName and Databasename. For example, "C:\data\db.mdb"
        /// gives "C:\data" and "db.mdb". A bare "db.mdb" gives an empty folder, Directory.Exists
        /// returns false, and no connection is made.
        /// </summary>
        public void InitObDataAdapterJet(string fileName, string password)
        {
            if (this.JetConnection == null)
            {
                String connectionString = string.Empty;
                this.ServerName = Path.GetDirectoryName(fileName);
                this.Databasename = Path.GetFileName(fileName);
                this.passWord = password;

                if (Directory.Exists(this.ServerName) && File.Exists(fileName))
                {
                    connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";";
                    if (this.passWord.Length > 0)
                    {
                        connectionString += "Jet OLEDB:Database Password=" + this.passWord + ";";
                    }

                    this.JetConnection = new System.Data.OleDb.OleDbConnection();
                    this.JetConnection.ConnectionString = connectionString;
                }
            }
        }

        /// <summary>
        /// Returns null when cmd is null, when no connection is set, or when Open returns false. An
        /// already-open connection is left open. An exception from Query propagates, and the Close
        /// after it does not run.
        /// </summary>
        public DataTable QueryDT(SqlCommand cmd)
        {
            DataTable dt = null;

            if (cmd != null)
            {
                if (this.Connection != null)
                {
                    if (IsConnectionOpen())
                    {
                        dt = Query(cmd);
                    }
                    else if (Open())
                    {
                        dt = Query(cmd);
                        Close();
                    }
                }
                else if (this.CeConnection != null)
                {
                    // A SqlCommand cannot run on a Compact connection, so its type, text and each
                    // parameter name and value are copied into a new SqlCeCommand.
                    System.Data.SqlServerCe.SqlCeCommand cmdCe = new System.Data.SqlServerCe.SqlCeCommand();
                    cmdCe.CommandType = cmd.CommandType;
                    cmdCe.CommandText = cmd.CommandText;
                    foreach (System.Data.SqlClient.SqlParameter para in cmd.Parameters)
                    {
                        cmdCe.Parameters.AddWithValue(para.ParameterName, para.Value);
                    }

                    if (IsConnectionOpen())
                    {
                        dt = Query(cmdCe);
                    }
                    else if (Open())
                    {
                        dt = Query(cmdCe);
                        Close();
                    }
                }
                else if (this.JetConnection != null)
                {
                    // OLE DB binds Jet parameters by position with "?" markers. Each parameter
                    // name found in the text is therefore replaced by "?", and the parameters must
                    // appear in the collection in the same order as in the text. For example,
                    // "WHERE A=@a AND B=@b" becomes "WHERE A=? AND B=?".
                    System.Data.OleDb.OleDbCommand cmdJet = new System.Data.OleDb.OleDbCommand();
                    cmdJet.CommandType = cmd.CommandType;
                    string command = cmd.CommandText;
                    foreach (System.Data.SqlClient.SqlParameter para in cmd.Parameters)
                    {
                        cmdJet.Parameters.AddWithValue(para.ParameterName, para.Value);
                        if (command.Contains(para.ParameterName))
                        {
                            command = command.Replace(para.ParameterName, "?");
                        }
                    }

                    cmdJet.CommandText = command;
                    if (IsConnectionOpen())
                    {
                        dt = Query(cmdJet);
                    }
                    else if (Open())
                    {
                        dt = Query(cmdJet);
                        Close();
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Opens only the first connection that is set, and only if it is not already open. It
        /// returns false when no connection is set. Exceptions from the provider's Open propagate
        /// to the caller.
        /// </summary>
        public bool Open()
        {
            if (this.Connection != null)
            {
                if (this.Connection.State != ConnectionState.Open)
                {
                    this.Connection.Open();
                }
            }
            else if (this.CeConnection != null)
            {
                if (this.CeConnection.State != ConnectionState.Open)
                {
                    this.CeConnection.Open();
                }
            }
            else if (this.JetConnection != null)
            {
                if (this.JetConnection.State != ConnectionState.Open)
                {
                    this.JetConnection.Open();
                }
            }

            return IsConnectionOpen();
        }

        /// <summary>
        /// Close the opened connection
        /// </summary>
        /// <returns>True for closed</returns>
        public bool Close()
        {
            // Stays false when no connection is set or the selected one was already closed, so
            // false does not mean the connection is open.
            bool isClosed = false;
            if (this.Connection != null)
            {
                if (this.Connection.State != ConnectionState.Closed)
                {
                    this.Connection.Close();
                    if (this.Connection.State == ConnectionState.Closed)
                    {
                        isClosed = true;
                    }
                }
            }
            else if (this.CeConnection != null)
            {
                if (this.CeConnection.State != ConnectionState.Closed)
                {
                    this.CeConnection.Close();
                    if (this.CeConnection.State == ConnectionState.Closed)
                    {
                        isClosed = true;
                    }
                }
            }
            else if (this.JetConnection != null)
            {
                if (this.JetConnection.State != ConnectionState.Closed)
                {
                    this.JetConnection.Close();
                    if (this.JetConnection.State == ConnectionState.Closed)
                    {
                        isClosed = true;
                    }
                }
            }

            return isClosed;
        }

        /// <summary>
        /// Reports only the first connection that is set, in the same order as Open. States such as
        /// Connecting or Broken count as not open.
        /// </summary>
        public bool IsConnectionOpen()
        {
            bool IsOpen = false;
            if (this.Connection != null)
            {
                if (this.Connection.State == ConnectionState.Open)
                {
                    IsOpen = true;
                }
            }
            else if (this.CeConnection != null)
            {
                if (this.CeConnection.State == ConnectionState.Open)
                {
                    IsOpen = true;
                }
            }
            else if (this.JetConnection != null)
            {
                if (this.JetConnection.State == ConnectionState.Open)
                {
                    IsOpen = true;
                }
            }

            return IsOpen;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each Query overload sets the command's Connection to the matching property, replacing
        /// any connection the command already had, and fills a new table named "QueryResult".
        /// </summary>
        private DataTable Query(SqlCommand cmd)
        {
            DataTable dt = new DataTable("QueryResult");
            cmd.Connection = this.Connection;
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(dt);
            }

            return dt;
        }

        private DataTable Query(System.Data.OleDb.OleDbCommand cmd)
        {
            DataTable dt = new DataTable("QueryResult");
            cmd.Connection = this.JetConnection;
            using (System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(cmd))
            {
                da.Fill(dt);
            }

            return dt;
        }

        private DataTable Query(System.Data.SqlServerCe.SqlCeCommand cmd)
        {
            DataTable dt = new DataTable("QueryResult");
            cmd.Connection = this.CeConnection;
            using (System.Data.SqlServerCe.SqlCeDataAdapter da = new System.Data.SqlServerCe.SqlCeDataAdapter(cmd))
            {
                da.Fill(dt);
            }

            return dt;
        }
        #endregion
    }
}
