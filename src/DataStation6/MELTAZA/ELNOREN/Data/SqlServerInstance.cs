using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Wraps one row of the data source table returned by SqlDataSourceEnumerator. Built with no
    /// row, every property returns an empty string.
    /// </summary>
    public class SqlServerInstance
    {
        // Used in async operation.
        private System.ComponentModel.BackgroundWorker myWorker;

        /// <summary>
        /// May be null. RowValue then returns empty strings rather than throwing.
        /// </summary>
        private DataRow row;

        /// <summary>
        /// Event raised when the asynchronous work is completed.
        /// </summary>
        /// <remarks>
        /// The argument object will return a <see cref="WorkCompletedEventArgs"/> object.
        /// </remarks>
        public event System.EventHandler<WorkCompletedEventArgs> WorkerCompleted;

        public SqlServerInstance()
        {
        }

        public SqlServerInstance(DataRow row)
        {
            this.row = row;
        }

        /// <summary>
        /// Determines whether asynchronous operation is running or not.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                bool itIs = false;
                // The worker is only created on the first async load, so before that the instance
                // reports not busy.
                if (myWorker != null)
                {
                    itIs = myWorker.IsBusy;
                }
                return itIs;
            }
        }

        /// <summary>
        /// Returns the display name of the server. This will include it's instance name,
        /// if there is one, or the name of the machine it lives on.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string name = ServerName;
                // InstanceName is empty for a default instance, so only the server name is shown.
                // For example "DBHOST" plus "SQLEXPRESS" gives "DBHOST\SQLEXPRESS".
                if (!string.IsNullOrEmpty(InstanceName))
                {
                    name = ServerName + @"\" + InstanceName;
                }
                return name;
            }
        }

        /// <summary>
        /// Gets the name of the machine the server lives on. If the server is clustered, this
        /// will return the name of the virtual server.
        /// </summary>
        public string ServerName 
        { 
            get 
            {
                return RowValue(row, "ServerName");
            }
        }

        /// <summary>
        /// Gets the server instance name.  The ServerName and InstanceName together
        /// comprise the instance name that uniquely identifies an instance of a server that
        /// contains multiple SQL Server instances.
        /// </summary>
        public string InstanceName 
        { 
            get 
            { 
                return RowValue(row, "InstanceName"); 
            } 
        }

        /// <summary>
        /// Gets whether an instance of SQL Server that is displayed is part of a cluster (clustered = "yes") 
        /// or not (clustered = "no").
        /// </summary>
        public string IsClustered 
        { 
            get 
            { 
                return RowValue(row, "IsClustered"); 
            } 
        }

        /// <summary>
        /// Gets the version of SQL Server that the instance is running.
        /// </summary>
        public string Version 
        { 
            get 
            { 
                return RowValue(row, "Version"); 
            } 
        }


        /// <summary>
        /// Asynchronously loads information about available SQL Server instances.
        /// </summary>
        public void LoadServerInformationAsync()
        {
            // Reuses the same worker on repeat calls, so event handlers are attached only once.
            InitializeBackgroundWorker();

            // If the background worker isn't running, then start it off.
            if (myWorker != null && !myWorker.IsBusy)
            {
                myWorker.RunWorkerAsync();
            }
        }

        public static void FilterServerInformationList(List<SqlServerInstance> list, string serverName)
        {
            if (list != null)
            {
                // Sets the filter on the default view shared by every control bound to this list,
                // so all of them are filtered together.
                ICollectionView view = CollectionViewSource.GetDefaultView(list);
                view.Filter = item =>
                {
                    SqlServerInstance instance = item as SqlServerInstance;

                    // A null or empty filter string shows every item.
                    if (!string.IsNullOrEmpty(serverName))
                    {
                        // The match is case-insensitive and matches any part of the server name.
                        // For example "host" matches "DBHOST01".
                        if (instance.ServerName.ToUpper().Contains(serverName.ToUpper()))
                            return true;
                        else
                            return false;
                    }
                    else
                        return true;
                };
            }
        }

        /// <summary>
        /// Loads a list of available SQL Server instances.
        /// </summary>
        /// <returns>List of available SQL Server instances.</returns>
        public static List<SqlServerInstance> LoadServerInformation()
        {
            var instanceList = new List<SqlServerInstance>();

            // Get an instance of the SQL Server Enumerator.  
            // Then, ask that instance to get data for all available SQL Servers.
            DataTable sqlSources = SqlDataSourceEnumerator.Instance.GetDataSources();
            if (sqlSources != null)
            {
                foreach (DataRow row in sqlSources.Rows)
                {
                    SqlServerInstance info = new SqlServerInstance(row);
                    instanceList.Add(info);
                }
                //  Sort it. :)
                instanceList.Sort(SortByServerName);
            }
            return instanceList;
        }

        private void InitializeBackgroundWorker()
        {
            if (myWorker == null)
            {
                myWorker = new System.ComponentModel.BackgroundWorker();
                myWorker.DoWork += new DoWorkEventHandler(myWorker_DoWork);
                myWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(myWorker_RunWorkerCompleted);
            }
        }

        /// <summary>
        /// Runs on a thread pool thread. Any exception thrown here is caught by the worker and
        /// passed to the completed handler.
        /// </summary>
        private void myWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = LoadServerInformation();
        }

        private void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If a WorkerCompleted event was sent, then raise it.  Pass along
            // the return value.
            if (WorkerCompleted != null)
            {
                // The completed event comes back on the thread that started the worker, which is
                // the UI thread when called from WPF. If DoWork threw, the event is raised with a
                // null list.
                WorkerCompleted(this, new WorkCompletedEventArgs(e.Error == null && !e.Cancelled ? e.Result : null));
            }
        }

        /// <summary>
        /// A null server name sorts before any non-null name. The comparison is culture-sensitive.
        /// </summary>
        private static int SortByServerName(SqlServerInstance i1, SqlServerInstance i2)
        {
            if (i1.ServerName == null)
            {
                if (i2.ServerName == null)
                    return 0;
                else
                    return -1;
            }
            else if (i2.ServerName == null)
            {
                return 1;
            }

            return i1.ServerName.CompareTo(i2.ServerName);
        }

        private static string RowValue(DataRow row, string field)
        {
            string value = string.Empty;
            // A column missing from the table gives an empty string. A DBNull value also becomes
            // an empty string through ToString.
            if (row != null && row.Table.Columns.Contains(field))
                value = row[field].ToString();

            return value;
        }
    }

    public class WorkCompletedEventArgs : System.EventArgs
    {
        public WorkCompletedEventArgs() : base()
        { }

        public WorkCompletedEventArgs(object instances) : this()
        {
            // Any result that is not a list of instances becomes a null list.
            ServerInstancesList = instances as List<SqlServerInstance>;
        }

        public List<SqlServerInstance> ServerInstancesList { get; private set; }
    }
}
