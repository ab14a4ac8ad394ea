#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Data;
using System.Data.SqlClient;

using MELTAZA.ELNOREN.Jalroren;

#endregion

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Represents a table index usage statistic
    /// </summary>
    public class IndexUsage
    {
        /// <summary>
        /// indexusage object with last known logged data
        /// </summary>
        public IndexUsage()
        {
        }

        /// <summary>
        /// current index usage data (from db)
        /// </summary>
        public DataRow CurrentRow { get; set; }

        /// <summary>
        /// read-only access to table name
        /// </summary>
        public string TableName
        {
            get
            {
                // Empty when no row is set.
                string result = String.Empty;
                if (CurrentRow != null)
                {
                    result = CurrentRow["name"].ToString();
                }
                return result;
            }
        }

        /// <summary>
        /// read-only access to table name internal id
        /// </summary>
        public int TableId
        {
            get
            {
                // 0 when no row is set or the row has no object_id column.
                int result = 0;
                if (CurrentRow != null && CurrentRow.Table.Columns.Contains("object_id"))
                {
                    // object_id is an int in SQL Server. The unboxing cast throws for any other
                    // stored type.
                    result = (int)CurrentRow["object_id"];
                }
                return result;
            }
        }

        /// <summary>
        /// Gets/Sets last known user seek
        /// </summary>
        public DateTime LastUserSeek { get; set; }
        /// <summary>
        /// Gets/Sets last known user scan
        /// </summary>
        public DateTime LastUserScan { get; set; }
        /// <summary>
        /// Gets/Sets last known user lookup
        /// </summary>
        public DateTime LastUserLookup { get; set; }
        /// <summary>
        /// Gets/Sets last known user update
        /// </summary>
        public DateTime LastUserUpdate { get; set; }

    }


    /// <summary>
    /// Observer that notifies for changes (inserts,updates, deletes) of
    /// Information Item archieve data
    /// </summary>
    public class ChangeNotification : IChangeNotification
    {
        #region Private members
        //Timer for change notification scan
        private System.Timers.Timer notificationTimer;

        //target database name and source (server)
        private string databaseName;
        private string serverName;

        //capture db table usage statistic
        private Dictionary<int, IndexUsage> indexUsageStats;

        //we hold only one single connection (obda)
        private MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da;

        //we need the last known timestamp to query changes from
        //tables (not in the case of sql server 2005)
        private byte[] timeStamp;
        #endregion

        #region Public interfaces
        /// <summary>
        /// Outbound event to push changes
        /// </summary>
        public event System.EventHandler<ChangeNotificationEventArgs> Notify;

        /// <summary>
        /// register for changes as new instance, stats are initialized
        /// </summary>
        public ChangeNotification()
        {
            // Uses the local SQL Express instance with database name "ds.dat".
            InitDataAdapter("(local)\\sqlexpress", "ds.dat");
            // The adapter must be set before this call, because the initial timestamp and usage
            // statistics are read through it.
            InitChangeNotification();
        }

        /// <summary>
        /// register for changes as new instance, stats are initialized
        /// </summary>
        public ChangeNotification(MELTAZA.ELNOREN.Jalroren.IOBDataAdapter obDataAdapter)
        {
            InitDataAdapter(obDataAdapter);
            InitChangeNotification();
        }

        /// <summary>
        /// register for changes as new instance, stats are initialized
        /// </summary>
        public ChangeNotification(string serverName, string databaseName)
        {
            InitDataAdapter(serverName, databaseName);
            InitChangeNotification();
        }

        /// <summary>
        /// set check interval in milliseconds, default is 5000, meaning 5 seconds
        /// </summary>
        public double NotificationInterval
        {
            // System.Timers.Timer rejects values that are zero, negative or above Int32.MaxValue
            // with an ArgumentException.
            get { return notificationTimer.Interval; }
            set { notificationTimer.Interval = value; }
        }

        /// <summary>
        /// trigger change check as soon as possible
        /// </summary>
        public void CheckNow()
        {
            // CheckAndNotify restarts the timer at its end, so this also starts observation if
            // StartTimer was never called.
            CheckAndNotify();
        }

        /// <summary>
        /// SessionID of our client
        /// </summary>
        public Guid SessionID { get; set; }

        /// <summary>
        /// IndexUsageStats current recorded for relevant tables, in case
        /// we query them with TableIndexUsageStats, they will get refreshed
        /// </summary>
        public Dictionary<int, IndexUsage> IndexUsageStats
        {
            get { return indexUsageStats; }
        }

        /// <summary>
        /// Gets the related OBDataAdapter which is used to interact
        /// with the database in question
        /// </summary>
        public MELTAZA.ELNOREN.Jalroren.IOBDataAdapter DataAdapter
        {
            get { return da; }
        }

        /// <summary>
        /// checks if we can connect to database with current retrieved
        /// database objects (sql or files on filesystem, and username/pw)
        /// </summary>
        public bool CanConnect
        {
            get
            {
                bool result = false;
                // When Open fails, Close is not called.
                if (da != null && da.Open())
                {
                    result = true;
                    da.Close();
                }
                return result;
            }

        }

        /// <summary>
        /// database name we are observing/interacting with
        /// </summary>
        public string DatabaseName
        {
            get { return databaseName; }
        }

        /// <summary>
        /// servername name we are observing/interacting with
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
        }

        /// <summary>
        /// start change observation
        /// </summary>
        public bool StartTimer()
        {
            notificationTimer.Enabled = true;
            // Returns the state after the change: true here and false from StopTimer.
            return notificationTimer.Enabled;
        }

        /// <summary>
        /// stop change observation
        /// </summary>
        public bool StopTimer()
        {
            notificationTimer.Enabled = false;
            return notificationTimer.Enabled;
        }

        /// <summary>
        /// get the current version of the table index usage statistic, used to
        /// check in a later ChangeCheck Query against index usage statistics
        /// if a change (timestamp) is different => means new query information
        /// available
        /// The statics gives information on the last seek, scans, lookups and
        /// updates for database tables
        /// </summary>
        public Dictionary<int, IndexUsage> TableIndexUsageStats(MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da)
        {
            Dictionary<int, IndexUsage> result = new Dictionary<int, IndexUsage>();

            // The connection is closed only on the path where usage rows were returned.
            if (da.Open())
            {
                //TableIds
                TableIds(da, result);

                //Usage of Tables
                DataTable dtIndexUsageStats = DbIndexUsageStats(result, DataAdapter);

                if (dtIndexUsageStats != null)
                {
                    foreach (DataRow row in dtIndexUsageStats.Rows)
                    {
                        // A result without object_id yields no updates, and every entry keeps
                        // DateTime.MinValue.
                        if (dtIndexUsageStats.Columns.Contains("object_id"))
                        {
                            int tableId = (int)row["object_id"];
                            if (result.ContainsKey(tableId))
                            {
                                IndexUsage us = result[tableId];
                                DateTime lastUserSeek = RowValue<DateTime>(row, "last_user_seek");
                                DateTime lastUserScan = RowValue<DateTime>(row, "last_user_scan");
                                DateTime lastUserLookup = RowValue<DateTime>(row, "last_user_lookup");
                                DateTime lastUserUpdate = RowValue<DateTime>(row, "last_user_update");

                                // The usage DMV holds NULL for actions that never happened.
                                // RowValue turns DBNull into DateTime.MinValue, and this guard
                                // then leaves the earlier value in place.
                                if (lastUserSeek > DateTime.MinValue)
                                {
                                    us.LastUserSeek = lastUserSeek;
                                }
                                if (lastUserScan > DateTime.MinValue)
                                {
                                    us.LastUserScan = lastUserScan;
                                }
                                if (lastUserLookup > DateTime.MinValue)
                                {
                                    us.LastUserLookup = lastUserLookup;
                                }
                                if (lastUserUpdate > us.LastUserUpdate)
                                {
                                    us.LastUserUpdate = lastUserUpdate;
                                }

                            }
                        }
                    }


                    da.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// gets an object value from a datarow and casts it to specified type
        /// </summary>
        public static T RowValue<T>(DataRow row, string columnName)
        {
            T result = default(T);

            if (row != null)
            {
                // A missing column gives default(T) instead of throwing.
                if (row.Table.Columns.Contains(columnName))
                {
                    result = CastTo<T>(row[columnName]);
                }
            }

            return result;
        }

        /// <summary>
        /// cast an object to specified type
        /// </summary>
        public static T CastTo<T>(object obj)
        {
            T result = default(T);

            if (obj != null)
            {
                // This is an exact type test, not a conversion. DBNull.Value asked for as DateTime
                // gives DateTime.MinValue, and a boxed int asked for as long gives 0.
                if (obj is T)
                {
                    result = (T)obj;
                }
            }

            return result;
        }

        /// <summary>
        /// Push new changes via outbound event
        /// </summary>
        private void OnNotify(List<DataTable> dtChanges, IList<Guid> changedInformationItemGuiDs, IList<Guid> informationItemsWithChangedSubItemsGuids)
        {
            if (Notify != null)
            {
                ChangeNotificationEventArgs e = new ChangeNotificationEventArgs(dtChanges, changedInformationItemGuiDs);
                e.InformationItemsWithChangedSubItemsGuids = informationItemsWithChangedSubItemsGuids;
                // The event args carry both GUID lists alongside the raw change tables.
                Notify(this, e);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Initialises the described change notification
        /// </summary>
        private void InitChangeNotification()
        {
            //Timer
            InitTimer();

            //database to observe
            timeStamp = CurrentTimeStampValue(da);

            //index usage current stats
            indexUsageStats = TableIndexUsageStats(da);
        }

        /// <summary>
        /// Query defined observed tables for index usage statistic
        /// </summary>
        private DataTable DbIndexUsageStats(Dictionary<int, IndexUsage> statistic, MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da)
        {
            DataTable result = null;

            // With no known tables no query is sent and null is returned, which the caller checks
            // for.
            if (statistic != null && statistic.Count > 0)
            {
                SqlCommand cmd = new SqlCommand();

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select object_id, last_user_update from sys.dm_db_index_usage_stats " +
                                  "where database_id = db_id( @databaseName )";
                // AddWithValue cannot carry a null, so a missing database name is sent as DBNull.
                cmd.Parameters.AddWithValue("@databaseName", (object)databaseName ?? DBNull.Value);

                StringBuilder whereObjectIdClause = new StringBuilder();
                int cnt = 0;
                foreach (KeyValuePair<int, IndexUsage> kvp in statistic)
                {
                    // With table ids 5 and 7 this builds "object_id=5 OR object_id=7". The ids are
                    // ints, so no quoting is needed.
                    if (cnt == 0)
                    {
                        whereObjectIdClause.Append("object_id=" + kvp.Value.TableId);
                    }
                    else
                    {
                        whereObjectIdClause.Append(" OR object_id=" + kvp.Value.TableId);
                    }
                    cnt++;
                }

                if (whereObjectIdClause.Length > 0)
                {
                    cmd.CommandText += " AND (" + whereObjectIdClause.ToString() + ")";
                }

                cmd.CommandText += " order by object_id";

                result = da.QueryDT(cmd, true);
                // The name lets consumers recognise the table among other DataTables.
                if (result != null)
                {
                    result.TableName = "sys.dm_db_index_usage_stats";
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the table IDs for information item relevant tables
        /// </summary>
        private void TableIds(MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da, Dictionary<int, IndexUsage> statistic)
        {
            if (statistic != null)
            {
                // Only a "sql" or "sqlce" adapter, matched case-sensitively, fills the dictionary.
                // Any other DbType leaves it empty, and then no table is ever observed.
                if (String.Compare(da.DbType, "sql") == 0 || String.Compare(da.DbType, DbmsSys.sqlce.ToString()) == 0)
                {
                    SqlCommand cmd = new SqlCommand();

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = Properties.Queries.SelectObjectId;

                    DataTable dtObjectIds = da.QueryDT(cmd, true);
                    if (dtObjectIds != null)
                    {
                        // In the LIKE patterns of SelectObjectId the underscore matches any one
                        // character, so the second pattern takes every table whose name contains
                        // "dt" followed by at least one more character.
                        dtObjectIds.TableName = "ObjectIds";
                        foreach (DataRow row in dtObjectIds.Rows)
                        {
                            IndexUsage us = new IndexUsage();
                            us.CurrentRow = row;
                            // Add throws on a duplicate key. A row without object_id gets key 0,
                            // so two such rows would collide.
                            statistic.Add(us.TableId, us);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// init attributes for the data adaptor with constructor
        /// </summary>
        private void InitDataAdapter(string serverName, string databaseName)
        {
            da = new OBDA();
            da.InitObDataAdapter("sql", serverName, databaseName, string.Empty, string.Empty);
            this.databaseName = databaseName;
            this.serverName = serverName;
        }

        /// <summary>
        /// init attributes for the data adaptor with constructor
        /// </summary>
        private void InitDataAdapter(MELTAZA.ELNOREN.Jalroren.IOBDataAdapter obDataAdapter)
        {
            da = obDataAdapter;
            databaseName = obDataAdapter.DbName;
            serverName = obDataAdapter.DbSource;
        }

        /// <summary>
        /// Initialise the timer
        /// </summary>
        private void InitTimer()
        {
            // Starts with a 5000 ms interval and stays disabled until StartTimer.
            notificationTimer = new System.Timers.Timer(5000);
            notificationTimer.Elapsed += new ElapsedEventHandler(notificationTimer_Elapsed);
            notificationTimer.Enabled = false;
        }

        /// <summary>
        /// handler for the timer
        /// </summary>
        private void notificationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread. CheckAndNotify stops the timer for the
            // duration of a check, so two checks from the timer do not overlap.
            CheckAndNotify();
        }

        /// <summary>
        /// Check for changes and notifiy
        /// </summary>
        private void CheckAndNotify()
        {
            //recursion :)
            notificationTimer.Stop();

            try
            {
                //check.now
                List<DataTable> dtChanges = CheckForChanges();
                // Both GUID lists are built from the same change tables, and an item can appear in
                // both.
                IList<Guid> changedInformationItemGuiDs = GetChangedInformationItemGUIDs(dtChanges);
                IList<Guid> informationItemsWithChangedSubItemsGuids = GetInformationItemsWithChangedSubItemsGUIDs(dtChanges);

                //if changes new, notify
                if (dtChanges.Count > 0)
                {
                    // Handlers run synchronously on the checking thread before the timer is restarted.
                    // The timer is restarted even when the check or a handler throws.
                    OnNotify(dtChanges, changedInformationItemGuiDs, informationItemsWithChangedSubItemsGuids);
                }
            }
            finally
            {
                //restart timer for next check
                notificationTimer.Start();
            }
        }

        /// <summary>
        /// returns the information item guids which have nested subelements changed ,e.g. refersTo,contains,.. 
        /// for the invokation of the searchTriggerButton
        /// </summary>
        private IList<Guid> GetInformationItemsWithChangedSubItemsGUIDs(List<DataTable> dtChanges)
        {
            // works like a set
            var sample = new HashSet<Guid>();

            foreach (var dataTable in dtChanges)
            {
                if (dataTable.TableName == "InformationItemParents")
                {
                    foreach (DataRow rowChange in dataTable.Rows)
                    {
                        // A NULL value in this column makes the Guid cast throw.
                        sample.Add((Guid)rowChange["InformationItemParentGuid"]);
                    }

                    continue;
                }

                if (dataTable.TableName == "SignableSet")
                {
                    foreach (DataRow rowChange in dataTable.Rows)
                    {
                        sample.Add((Guid)rowChange["SignableSetOwner"]);
                    }

                    continue;
                }

                if (dataTable.TableName == "InformationItemUsers")
                {
                    foreach (DataRow rowChange in dataTable.Rows)
                    {
                        sample.Add((Guid)rowChange["InformationItemGUID"]);
                    }
                }
            }
            // The HashSet removes items reported by several tables. The order of the returned list
            // is not defined.
            return sample.ToList();
        }

        /// <summary>
        /// returns the information item guids for the invokation of the searchTriggerButton
        /// </summary>
        /// <param name="dtChanges">List of data Tables where changes </param>
        /// <returns>List of information item guids</returns>
        private IList<Guid> GetChangedInformationItemGUIDs(List<DataTable> dtChanges)
        {
            // works like a set
            var sample = new HashSet<Guid>();

            foreach (var dataTable in dtChanges)
            {
                
                // handle InformationItemParents
                if (dataTable.TableName == "InformationItemParents")
                {
                    foreach (DataRow rowChange in dataTable.Rows)
                    {
                        sample.Add((Guid)rowChange["InformationItemParentGuid"]);
                    }

                    // Skips the generic column check below, so parent rows are counted by their
                    // parent GUID only.
                    continue;
                }
              
                // handle InformationItems with InformationItemGuid
                if (dataTable.Columns.Contains("InformationItemGuid"))
                {
                    // DataColumnCollection lookups ignore case, so this also picks up columns
                    // named InformationItemGUID, such as in InformationItemUsers.
                    foreach (DataRow rowChange in dataTable.Rows)
                    {
                        sample.Add((Guid)rowChange["InformationItemGuid"]);
                    }
                }
            }
            
            return sample.ToList();
        }
        
        /// <summary>
        /// check if there are changes by comparing index usage statistics (true changes in rows
        /// are not checked in particular)
        /// </summary>
        public List<DataTable> CheckForChanges()
        {
            List<DataTable> result = new List<DataTable>();

            byte[] nextTimeStamp = CurrentTimeStampValue(DataAdapter);
            Dictionary<int, IndexUsage> currentUsageStats = TableIndexUsageStats(DataAdapter);

            if (indexUsageStats != null && currentUsageStats != null)
            {
                foreach (KeyValuePair<int, IndexUsage> kvp in currentUsageStats)
                {
                    // This lookup requires that every table found now was also found at
                    // construction; the indexer throws for a new key.
                    IndexUsage current = indexUsageStats[kvp.Key];

                    // Only last_user_update drives change detection. The usage query selects no
                    // seek, scan or lookup columns, so those stay DateTime.MinValue.
                    if (kvp.Value.LastUserUpdate > current.LastUserUpdate)
                    {
                        DataTable dtChanges = LoadChanges(kvp.Value, DataAdapter);
                        if (dtChanges != null)
                        {
                            result.Add(dtChanges);
                        }

                        // The recorded time is advanced even when LoadChanges returned nothing,
                        // for example when only our own session wrote. Without this, the same
                        // update would trigger a reload on every tick.
                        current.LastUserUpdate = kvp.Value.LastUserUpdate;
                    }
                }
            }

            if (nextTimeStamp != null)
            {
                timeStamp = nextTimeStamp;
            }

            return result;
        }

        /// <summary>
        /// Load all changes from a table which were not triggered by ourselves (sessionid)
        /// and have specified timestamp or later
        /// </summary>
        private DataTable LoadChanges(IndexUsage ts, MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da)
        {
            DataTable result = null;

            string colName = GetTimestampColName(ts.TableName);
            // Tables with no mapped timestamp column are never queried, and the result stays null.
            if (colName != null)
            {
                if (da.Open())
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.Text;

                    // Only tables that GetTimestampColName maps reach this point, so the name
                    // joined into the SQL is always one of those fixed names. Rows written by this
                    // SessionID are left out, so a client is not told about its own writes.
                    cmd.CommandText =  "SELECT * from " + ts.TableName + " where " + colName + " >= @ts AND SessionID != @SessionID";

                    // timeStamp is advanced by CheckForChanges after each check, so a call
                    // returns the matching rows written since the previous check began.
                    cmd.Parameters.AddWithValue("@ts", timeStamp);
                    // If SessionID was never set it is Guid.Empty, and rows carrying Guid.Empty
                    // are excluded. Rows whose SessionID is NULL are also excluded, because NULL
                    // != x is never true in SQL.
                    cmd.Parameters.AddWithValue("@SessionID", SessionID);

                    DataTable dt = da.QueryDT(cmd, true);
                    if (dt != null)
                    {
                        dt.TableName = ts.TableName;
                    }

                    // An empty result is turned into null, so CheckForChanges lists no table whose
                    // new rows all came from this session.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        result = dt;
                    }

                    da.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// get the related timestamp column name for given table name
        /// </summary>
        private string GetTimestampColName(string tableName)
        {
            string result = null;
            // The match is exact and case-sensitive, so names must be spelled as sys.tables stores
            // them.
            switch (tableName)
            {
                case "InformationItem":
                    result = "InformationItemTimeStamp";
                    break;
                case "InformationItemType":
                    result = "InformationItemTypeTimeStamp";
                    break;
                case "SignableSet":
                    result = "SignableSetTimeStamp";
                    break;
                case "dt_bigint":
                case "dt_bit":
                case "dt_datetime":
                case "dt_float":
                case "dt_guid":
                case "dt_int":
                case "dt_nvarCharMax":
                case "dt_real":
                case "dt_tinyInt":
                case "dt_varBinaryMax":
                case "dt_xml":
                case "InformationItemParents":
                case "InformationItemUsers":
                    // All typed value tables and the two link tables share the generic column name
                    // TimeStamp.
                    result = "TimeStamp";
                    break;
            }


            return result;
        }

        /// <summary>
        /// Gets the current sqlserver timestamp value. This establishes a
        /// base for querying rows which are changed since last execution of
        /// program
        /// </summary>
        private byte[] CurrentTimeStampValue(MELTAZA.ELNOREN.Jalroren.IOBDataAdapter da)
        {
            byte[] result = null;

            if (da.Open())
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT @@DBTS";

                // @@DBTS is the last rowversion value used in the current database. Rows changed
                // after this point carry a larger TimeStamp column value, which LoadChanges
                // compares with >=.
                result = da.ExecuteScalar<byte[]>(cmd);
                da.Close();
            }

            return result;
        }

        #endregion
    }
}
