/*
 * Reads SQL Server change tracking data over one SqlConnection that the instance holds: the
 * minimum valid version of a table, the database's current version, and the rows of a table
 * changed since a given version. Each query method notes the connection state on entry, opens the
 * connection only if it was closed, and closes it again only in that case. A caller that opens
 * Connection first can therefore run several queries on one open connection. Dispose closes and
 * disposes the connection and sets Connection to null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace MELTAZA.ELNOREN.FenveNor
{
    public class ChangeTable : IDisposable
    {
        /// <summary>
        /// Set only on the disposing path of Dispose(bool), so any later call to Dispose does
        /// nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Uses the same server and catalog defaults as the parameterless ObServer constructor.
        /// </summary>
        public ChangeTable()
        {
            if (this.Connection == null)
            {
                string cs = ChangeTable.DefineServerConnection("(local)\\sqlexpress", "ds.dat");
                this.Connection = new SqlConnection(cs);
            }
        }

        public ChangeTable(string serverName, string databaseName)
        {
            if (this.Connection == null)
            {
                string cs = ChangeTable.DefineServerConnection(serverName, databaseName);
                this.Connection = new SqlConnection(cs);
            }
        }

        /// <summary>
        /// The setter is public, so a caller can swap in another connection, and Dispose then
        /// closes and disposes whichever connection is held at that time.
        /// </summary>
        public SqlConnection Connection { get; set; }

        /// <summary>
        /// Runs two statements on one command. OBJECT_ID turns the name into an object id, with the
        /// name passed as a parameter, and that id is then written into the
        /// CHANGE_TRACKING_MIN_VALID_VERSION call. Returns 0 without querying when Connection is
        /// null.
        /// </summary>
        public long ChangeTrackingMinValidVersion(string tableName)
        {
            long minValidVersion = 0;

            if (this.Connection != null)
            {

                // Only a connection opened here is closed at the end, so a connection the caller
                // had already opened stays open.
                ConnectionState stateWhenMethodStarted = this.Connection.State;
                if (stateWhenMethodStarted == ConnectionState.Closed)
                {
                    this.Connection.Open();
                }

                if (this.Connection.State == ConnectionState.Open)
                {
                    SqlCommand cmd = new SqlCommand()
                    {
                        Connection = this.Connection,
                        CommandText = "SELECT OBJECT_ID(@table_name)"
                    };
                    cmd.Parameters.AddWithValue("@table_name", (object)tableName ?? DBNull.Value);
                    // If the name resolves to no object, the scalar is DBNull and this cast
                    // throws.
                    int obectdId = (int)cmd.ExecuteScalar();

                    // Clearing the parameters lets the same command run the second statement,
                    // which has none. For example, an id of 245575913 gives "SELECT
                    // CHANGE_TRACKING_MIN_VALID_VERSION(245575913)".
                    cmd.Parameters.Clear();
                    cmd.Connection = this.Connection;
                    cmd.CommandText = @"SELECT CHANGE_TRACKING_MIN_VALID_VERSION(" + obectdId.ToString() + @")";
                    cmd.CommandType = CommandType.Text;
                    minValidVersion = (long)cmd.ExecuteScalar();

                    if (stateWhenMethodStarted == ConnectionState.Closed)
                    {
                        this.Connection.Close();
                    }
                }
            }
            return minValidVersion;
        }

        /// <summary>
        /// Returns the database-wide version rather than a per-table one. Connection is read
        /// without a null check, so this needs a non-null Connection.
        /// </summary>
        public long ChangeTrackingCurrentVersion()
        {
            long currentVersion = 0;

            ConnectionState stateWhenMethodStarted = this.Connection.State;
            if (stateWhenMethodStarted == ConnectionState.Closed)
            {
                this.Connection.Open();
            }

            if (this.Connection.State == ConnectionState.Open)
            {
                SqlCommand command = new SqlCommand()
                {
                    Connection = this.Connection,
                    CommandText = @"SELECT CHANGE_TRACKING_CURRENT_VERSION()",
                    CommandType = CommandType.Text
                };
                currentVersion = (long)command.ExecuteScalar();

                if (stateWhenMethodStarted == ConnectionState.Closed)
                {
                    this.Connection.Close();
                }
            }
                
            return currentVersion;
        }

        /// <summary>
        /// Returns null when Connection is null. Returns an empty table, named after tableName,
        /// when the name fails validation, which only writes to the console. An exception from the
        /// fill is written to the console and rethrown.
        /// </summary>
        public DataTable InformationItemChangedData(string tableName, long lastSynchronizationVersion)
        {
            DataTable data = null;

            if (this.Connection != null)
            {
                ConnectionState stateWhenMethodStarted = this.Connection.State;
                if (stateWhenMethodStarted == ConnectionState.Closed)
                {
                    this.Connection.Open();
                }

                if (this.Connection.State == ConnectionState.Open)
                {
                    // The result table takes the source table's name, including when validation
                    // fails and the table stays empty.
                    data = new DataTable(tableName);

                    // The table name is placed into the text because CHANGETABLE takes an object
                    // name there, not a variable. Only the version is passed as a parameter.
                    SqlCommand command = new SqlCommand()
                    {
                        Connection = this.Connection,
                        CommandText = @"SELECT * FROM CHANGETABLE(CHANGES " + tableName + ", @last_synchronization_version) AS CT",
                        CommandType = CommandType.Text
                    };
                    command.Parameters.AddWithValue("@last_synchronization_version", lastSynchronizationVersion);

                    // The adapter gets an already open connection, so the surrounding code decides
                    // when it is closed.
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                    try
                    {
                        // Validation runs before Fill, so the built command text only reaches the
                        // server when the name passes.
                        if (ChangeTable.IsValidTableName(tableName))
                        {
                            dataAdapter.Fill(data);
                        }
                        else
                        {
                            System.Console.WriteLine("Invalid table name.");
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        // A connection opened by this method is closed before the exception
                        // propagates.
                        if (stateWhenMethodStarted == ConnectionState.Closed)
                        {
                            this.Connection.Close();
                        }
                        throw;
                    }

                    if (stateWhenMethodStarted == ConnectionState.Closed)
                    {
                        this.Connection.Close();
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Accepts one or more letters, digits, underscores, dots or square brackets. "dbo.[Items]"
        /// passes, while "dbo.Items 2" fails because of the space, and null or "" fail before the
        /// regex runs.
        /// </summary>
        private static bool IsValidTableName(string tableName)
        {
            return !string.IsNullOrEmpty(tableName) && Regex.IsMatch(tableName, @"^[\w\.\[\]]+$");
        }

        /// <summary>
        /// Builds a plain ADO.NET string with integrated Windows authentication. For example,
        /// ("srv", "db") gives "data source=srv;initial catalog=db;integrated security=True".
        /// </summary>
        private static string DefineServerConnection(string serverName, string databaseName)
        {
            return string.Format("data source={0};initial catalog={1};integrated security=True", serverName, databaseName);
        }

        #region Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // Only the disposing path releases the connection and marks the instance disposed.
                if(disposing)
                {
                    // Dispose managed resources.
                    if (this.Connection != null)
                    {
                        // After this, Connection is null: ChangeTrackingMinValidVersion returns 0
                        // and InformationItemChangedData returns null.
                        if (this.Connection.State != ConnectionState.Closed)
                        {
                            this.Connection.Close();
                        }
                        this.Connection.Dispose();
                        this.Connection = null;
                    }

                    // Note disposing has been done.
                    this.disposed = true;
                }

            }
        }

        #endregion
    }
}
