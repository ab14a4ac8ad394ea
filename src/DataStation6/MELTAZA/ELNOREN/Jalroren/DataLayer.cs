using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Linq;
using System.Threading;
using System.Security.Principal;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;
using System.Data.SqlClient;
using System.Data.Common;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Summary description for DataLayer.
    /// </summary>
    public class DataLayer : IDisposable, IDataLayer, IDataLayerUnitTest, IDataLayerX
    {
        /// <summary>
        /// dt_varbinaryMax values longer than this many bytes are left out when an item does not
        /// allow large property population. A 1000-byte value loads; a 1001-byte value does not.
        /// </summary>
        private const int LargePropertyThresholdBytes = 1000;

        /// <summary>
        /// The logging object.
        /// </summary>
        protected IInformationManager informationManager;
        /// <summary>
        /// Stands in for a negative depth. Nothing in this class assigns it, so it keeps its
        /// default of 0.
        /// </summary>
        private static int defaultPopulationDepth;

        /// <summary>
        /// Determines whether the class has been disposed of.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Maintains a local copy of the table types for the current connection.
        /// </summary>
        protected DataView dataTypeView = null;

        /// <summary>
        /// Local instance of data adapter.
        /// </summary>
        private IOBDataAdapter da;

        /// <summary>
        /// True from SetInformationManagerProperties until ResetInformationManagerProperties. It
        /// keeps a nested set from saving the overridden values as the originals.
        /// </summary>
        private bool informationManagerPropertiesSet;

        /// <summary>
        /// Use to reset after self population.  (preserves state).
        /// </summary>
        private bool searchForGuidsDirectlyStatus;

        /// <summary>
        /// Use to reset after self population.  (preserves state).
        /// </summary>
        private bool suppressPopulationRequestsStatus;

        /// <summary>
        /// System-wide lock for starting and ending building data sets.
        /// Database access only appears to be safe to one thread at a time.
        /// </summary>
        protected object LockObject = new object();

        /// <summary>
        /// Holds session id generated initially.
        /// </summary>
        private Guid sessionID;

        /// <summary>
        /// Gets a list of types to exclude.
        /// </summary>
        protected IInformationItemType[] excludedTypes;

        /// <summary>
        /// Gets the types to include.
        /// </summary>
        protected IInformationItemType[] includedTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLayer"/> class.
        /// </summary>
        public DataLayer()
        {
            // A new session Guid for each instance. ClientSessionGuid starts equal to it but can
            // be changed on its own.
            sessionID = Guid.NewGuid();
            ClientSessionGuid = sessionID;
            BatchSave = false;
            RequestPopulationCounter = 0;

            informationManager = null;
            NotificationInterval = 0;
            da = new OBDA();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLayer"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="databaseName">Name of the database.</param>
        public DataLayer(string serverName, string databaseName)
            : this()
        {
            // Every constructor first runs the parameterless one, so the session Guid and adapter
            // exist before InitObDataAdapter is called.
            da.InitObDataAdapter("sql", serverName, databaseName, string.Empty, string.Empty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLayer"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="passWord">The pass word.</param>
        public DataLayer(string serverName, string databaseName, string userName, string passWord)
            : this()
        {
            da.InitObDataAdapter("sql", serverName, databaseName, userName, passWord);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataLayer(string dbType, string serverName, string databaseName)
            : this()
        {
            da.InitObDataAdapter(dbType, serverName, databaseName, "OBDSUser", "PASSWORD_PLACEHOLDER");
        }

        /// <summary>
        /// Request population counter.
        /// </summary>
        public int RequestPopulationCounter { get; set; }

        /// <summary>
        /// Loads the items of a type found in the database.
        /// </summary>
        /// <param name="itemTypeName">Name of the item type.</param>
        /// <returns>Data ilstings</returns>
        public DataView LoadAllItemsOfType(string itemTypeName)
        {
            // The lock belongs to this instance. Monitor locks are re-entrant for the same thread,
            // so a RequestPopulation raised during a load on this thread can take the lock again.
            lock (LockObject)
            {
                DataView itemList = null;
                InitInformationManager();
                bool closeWhenfinished = OpenConnection();
                SetInformationManagerProperties();
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = Jalroren.Properties.Queries.LoadAllItemsOfType;
                cmd.Parameters.AddWithValue("@InformationItemTypeName", itemTypeName);
                // A null result gives a null view, not an empty one.
                DataTable result = da.QueryDT(cmd, true);
                if (null != result)
                {
                    itemList = new DataView(result);
                    // Sorted by parent Guid, so callers can use Find or FindRows on the parent.
                    itemList.Sort = "InformationItemParentGUID";
                }

                ResetInformationManagerProperties();
                CloseConnection(closeWhenfinished);
                return itemList;
            }
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <param name="infoItem">The parent item to save, all children will be saved too.</param>
        /// <param name="rootItemIdentifier">The root item identifier.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        /// <returns>
        ///   <c>true</c> if successful, else <c>false</c>.
        /// </returns>
        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier, bool locallyOnly)
        {
            lock (LockObject)
            {
                bool closeWhenfinished = OpenConnection();

                InitInformationManager();

                // When the root itself is passed in, only its children are written, and only for a
                // full save. The root row is never written by this branch, and a local-only save
                // of the root writes nothing before accepting changes.
                if (infoItem.Guid == rootItemIdentifier)
                {
                    if (locallyOnly == false)
                    {
                        foreach (var child in infoItem.SubItems)
                        {
                            SaveDataCheck(child.Value, locallyOnly);
                        }
                    }
                }
                else
                {
                    // Go up to the root item, saving all dirty parents because the child gets saved automatically
                    IList<IInformationItem> dirtyParents = FindDirtyParents(infoItem, rootItemIdentifier);
                    // The dirty parents come nearest-first, so they are written from the item
                    // upwards. The root itself is never in the list.
                    if (dirtyParents != null)
                    {
                        foreach (var dirtyParent in dirtyParents)
                        {
                            // Parents are saved with locallyOnly true, so SaveItem does not walk
                            // into their children. Otherwise the target item and its siblings
                            // would be written once for each dirty parent.
                            SaveDataCheck(dirtyParent, true);
                            dirtyParent.AcceptLocalChanges();
                        }
                    }

                    SaveDataCheck(infoItem, locallyOnly);
                }

                // A full save accepts all changes. A local save only clears the local dirty state,
                // so the item stays dirty for a later full save.
                if (locallyOnly == false)
                {
                    infoItem.AcceptChanges();
                }
                else
                {
                    infoItem.AcceptLocalChanges();
                }

                CloseConnection(closeWhenfinished);

                return true;
            }
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <param name="infoItem">The parent item to save, all children will be saved too.</param>
        /// <param name="rootItemIdentifier">The root item identifier.</param>
        /// <returns>
        ///   <c>true</c> if successful, else <c>false</c>.
        /// </returns>
        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier)
        {
            return SaveData(infoItem, rootItemIdentifier, false);
        }

        /// <summary>
        /// Loads the sites.
        /// </summary>
        /// <param name="siteRootItem">The site root item.</param>
        public void LoadSites(IInformationItem siteRootItem)
        {
            lock (LockObject)
            {
                bool closeWhenfinished = OpenConnection();
                // The manager is set up through InitInformationManager, so events are subscribed
                // and the notifier is started as for any other first load.
                InitInformationManager();

                // For site items only the dt_nvarCharMax properties are read.
                PopulateSiteItems(siteRootItem);
                CloseConnection(closeWhenfinished);
            }
        }

        /// <summary>
        /// Loads the data of item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="populationDepth">The population depth.</param>
        /// <param name="excludedTypes">The excluded types.</param>
        /// <param name="includedTypes">The included types.</param>
        public void LoadDataOfItem(IInformationItem item, int populationDepth, IInformationItemType[] excludedTypes,
            IInformationItemType[] includedTypes)
        {
            lock (LockObject)
            {
                this.excludedTypes = excludedTypes;
                this.includedTypes = includedTypes;
                bool closeWhenfinished = OpenConnection();
                InitInformationManager();

                SetInformationManagerProperties();
                PopulateItem(item, populationDepth);
                ResetInformationManagerProperties();

                CloseConnection(closeWhenfinished);
                this.excludedTypes = null;
                this.includedTypes = null;
            }
        }

        /// <summary>
        /// Database maintenance.
        /// </summary>
        public virtual void DataBaseMaintenance()
        {
            // The flag is kept as a site setting, so the column is added only once per database.
            // If the settings item cannot be found, SetSetting stores nothing and this step runs
            // again next time.
            if (GetSetting<bool>("SessionIdAdded", false) == false)
            {
                if (da.IsConnectionOpen())
                {
                    // The connection is closed afterwards only when it was opened here.
                    SqlServerMaintenance.AddSessionIDColumn(da);
                }
                else
                {
                    if (da.Open())
                    {
                        SqlServerMaintenance.AddSessionIDColumn(da);
                        da.Close();
                    }
                }
                SetSetting("SessionIdAdded", true);
            }
        }

        /// <summary>
        /// Creates a new database for which this class can be a provider.
        /// This method can implement importing data from an outside source.
        /// It should check the configuration in the database to keep track of when the last import was.
        /// </summary>
        /// <returns>true if the database was generated</returns>
        public virtual bool CreateDB()
        {
            throw new NotImplementedException("Cannot create new database of this type");
        }

        /// <summary>
        /// Logs the specified access type.
        /// </summary>
        /// <param name="accessType">Type of the access.</param>
        /// <param name="itemAccessed">The item accessed.</param>
        /// <param name="reason">The reason.</param>
        /// <returns>
        /// True indicates successful.
        /// </returns>
        public virtual bool Log(string accessType, IInformationItem itemAccessed, string reason)
        {
            // Uses the current thread principal's name and the local time.
            return Log(accessType, itemAccessed, reason, ClientSessionGuid, Thread.CurrentPrincipal.Identity.Name,
                DateTime.Now);
        }

        /// <summary>
        /// Logs the specified access type (does not write to the database).
        /// </summary>
        /// <param name="accessType">Access type.</param>
        /// <param name="itemAccessed">IInformationItem Object related to the access.</param>
        /// <param name="reason">Human-readable reason the item accessed.</param>
        /// <returns>True indicates successful.</returns>
        public virtual bool Log(string accessType, ILoggableItem itemAccessed, string reason)
        {
            return Log(accessType, itemAccessed, reason, ClientSessionGuid, Thread.CurrentPrincipal.Identity.Name,
                DateTime.Now);
        }

        /// <summary>
        /// Logs the specified item.
        /// </summary>
        /// <param name="accessType">Access Type for this event e.g. R for read, W for write.</param>
        /// <param name="itemAccessed">A minimal object used to pass event data.</param>
        /// <param name="reason">The reason.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="accessDate">The access date.</param>
        /// <returns>
        /// True indicates saved successfully.
        /// </returns>
        protected virtual bool Log(string accessType, ILoggableItem itemAccessed, string reason, Guid sessionID,
            string userName, DateTime accessDate)
        {
            // With logging off nothing is written, and the call still reports success.
            if (LogAccesses == true)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = Jalroren.Properties.Queries.InsertLogEntry;

                // Required
                cmd.Parameters.AddWithValue("@SessionGUID", ClientSessionGuid);
                cmd.Parameters.AddWithValue("@AccessDate", accessDate);
                cmd.Parameters.AddWithValue("@AccessType", accessType);
                cmd.Parameters.AddWithValue("@Reason", reason);
                cmd.Parameters.AddWithValue("@UserName", userName);

                // optional
                if (null != itemAccessed)
                {
                    // optional
                    if (itemAccessed.ItemTypeGuid != Guid.Empty)
                    {
                        // An empty type Guid is stored as NULL, not as an all-zero Guid.
                        cmd.Parameters.AddWithValue("@ItemTypeGUID", itemAccessed.ItemTypeGuid);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ItemTypeGUID", DBNull.Value);
                    }

                    // Required
                    cmd.Parameters.AddWithValue("@ItemGUID", itemAccessed.Guid);

                    // optional
                    cmd.Parameters.AddWithValue("@Added", itemAccessed.IsAdded);

                    // optional
                    cmd.Parameters.AddWithValue("@Deleted", itemAccessed.IsDeleted);

                    // optional
                    cmd.Parameters.AddWithValue("@Modified", itemAccessed.IsChanged);

                    // optional
                    cmd.Parameters.AddWithValue("@LocallyDirty", itemAccessed.IsLocallyDirty);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@ItemTypeGUID", DBNull.Value);
                    cmd.Parameters.AddWithValue("@ItemGUID", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Added", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Deleted", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Modified", DBNull.Value);
                    cmd.Parameters.AddWithValue("@LocallyDirty", DBNull.Value);
                }

                // Succeeds only when exactly one log row was inserted.
                if (da.ExecuteNonQuery(cmd) == 1)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the specified access type.
        /// </summary>
        /// <param name="accessType">Access Type for this event e.g. R for read, W for write</param>
        /// <param name="itemAccessed">A full iInformationItem used to pass event data</param>
        /// <param name="reason">Human-readable reason the item accessed</param>
        /// <param name="sessionID"></param>
        /// <param name="userName"></param>
        /// <param name="accessDate"></param>
        /// <returns>True indicates successful.</returns>
        protected virtual bool Log(string accessType, IInformationItem itemAccessed, string reason, Guid sessionID,
            string userName, DateTime accessDate)
        {
            if (LogAccesses == true)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = Jalroren.Properties.Queries.InsertLogEntry;

                // Required
                cmd.Parameters.AddWithValue("@SessionGUID", sessionID);
                cmd.Parameters.AddWithValue("@AccessDate", accessDate);
                cmd.Parameters.AddWithValue("@AccessType", accessType);
                cmd.Parameters.AddWithValue("@Reason", reason);
                cmd.Parameters.AddWithValue("@UserName", userName);

                // optional
                if (null != itemAccessed)
                {
                    // optional
                    if (itemAccessed.ItemTypeGuid != Guid.Empty)
                    {
                        cmd.Parameters.AddWithValue("@ItemTypeGUID", itemAccessed.ItemTypeGuid);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ItemTypeGUID", DBNull.Value);
                    }

                    // Required
                    cmd.Parameters.AddWithValue("@ItemGUID", itemAccessed.Guid);

                    // optional
                    cmd.Parameters.AddWithValue("@Added", itemAccessed.IsAdded);

                    // optional
                    cmd.Parameters.AddWithValue("@Deleted", itemAccessed.IsDeleted);

                    // optional
                    cmd.Parameters.AddWithValue("@Modified", itemAccessed.IsChanged);

                    // optional
                    cmd.Parameters.AddWithValue("@LocallyDirty", itemAccessed.IsLocallyDirty);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@ItemTypeGUID", DBNull.Value);
                    cmd.Parameters.AddWithValue("@ItemGUID", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Added", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Deleted", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Modified", DBNull.Value);
                    cmd.Parameters.AddWithValue("@LocallyDirty", DBNull.Value);
                }

                if (da.ExecuteNonQuery(cmd) == 1)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the client session Guid.
        /// </summary>
        /// <value>The client session GUID.</value>
        public Guid ClientSessionGuid { get; set; }

        /// <summary>
        /// Gets the log data.
        /// </summary>
        /// <param name="numberOfRows">The number of rows.</param>
        /// <returns>A data table</returns>
        public DataTable GetLogData(int numberOfRows)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            string query;
            // A positive count is put into the query text in place of %NumberOfRows%; for example,
            // 50 returns that many rows. Zero or less returns the whole log.
            if (numberOfRows > 0)
            {
                query = Jalroren.Properties.Queries.GetLogData;
                query = query.Replace("%NumberOfRows%", numberOfRows.ToString());
            }
            else
            {
                query = Jalroren.Properties.Queries.GetAllLogData;
            }

            cmd.CommandText = query;
            return da.QueryDT(query, true);
        }

        /// <summary>
        /// Gets the count of rows in the access log.
        /// </summary>
        /// <returns>A count of rows</returns>
        public virtual int GetLogRowCount()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            string query = Jalroren.Properties.Queries.GetLogDataRowCount;
            cmd.CommandText = query;
            return da.ExecuteScalar<int>(cmd);
        }

        /// <summary>
        /// Saves this instance state in the config section of the database.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool SaveConfig()
        {
            bool returnCode = false;
            SqlCommand cmdCheck = new SqlCommand();
            cmdCheck.CommandType = CommandType.Text;
            string checkQuery = Jalroren.Properties.Queries.GetConfig;
            cmdCheck.CommandText = checkQuery;

            // Updates when a config row exists, otherwise inserts. Succeeds only when exactly one
            // row changed.
            if (da.QueryDT(checkQuery, true).Rows.Count > 0)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = Jalroren.Properties.Queries.UpdateConfig;
                cmd.Parameters.AddWithValue("@Logging", LogAccesses);

                if (da.ExecuteNonQuery(cmd) == 1)
                {
                    returnCode = true;
                }
            }
            else
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = Jalroren.Properties.Queries.InsertConfig;
                cmd.Parameters.AddWithValue("@Logging", LogAccesses);

                if (da.ExecuteNonQuery(cmd) == 1)
                {
                    returnCode = true;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Initialises the instance state from the config section of the database.
        /// </summary>
        public void InitialiseConfig()
        {
            SqlCommand cmdCheck = new SqlCommand();
            cmdCheck.CommandType = CommandType.Text;
            string checkQuery = Jalroren.Properties.Queries.GetConfig;
            cmdCheck.CommandText = checkQuery;
            DataTable queryDT = da.QueryDT(checkQuery, true);
            if (queryDT != null && queryDT.Rows.Count > 0)
            {
                object cValue = queryDT.Rows[0]["Logging"];
                // Only a bool stored value changes LogAccesses; a missing row, NULL or any other
                // type keeps the current setting.
                if (cValue != null && cValue != DBNull.Value && cValue is bool)
                {
                    LogAccesses = (bool)cValue;
                }
            }
        }

        /// <summary>
        /// Clears the log data.
        /// </summary>
        /// <param name="dateToClearBefore">The date to clear before.</param>
        /// <returns>A count of rows cleared</returns>
        public int ClearLogData(DateTime dateToClearBefore)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = Jalroren.Properties.Queries.ClearLogData;
            cmd.Parameters.AddWithValue("@DeleteBeforeDate", dateToClearBefore);
            int rowCount = da.ExecuteNonQuery(cmd);

            // ensure this transaction is logged.
            bool wasLogging = LogAccesses;
            // Logging is switched on just long enough to record the clear, then put back as it
            // was. The entry is written after the delete, so it is not removed by it.
            if (wasLogging == false)
            {
                LogAccesses = true;
            }

            // The null is cast so the IInformationItem overload is chosen; null alone would match
            // both overloads.
            Log("CLEARLOG", (IInformationItem)null,
                "Access log cleared.  All data prior to " + dateToClearBefore.ToShortDateString() + " - " + rowCount +
                " rows deleted.");

            if (wasLogging == false)
            {
                LogAccesses = false;
            }

            return rowCount;
        }

        /// <summary>
        /// Determines whether [a view] [with the specified view name] [exists].
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>True if the view exists.</returns>
        public bool CheckViewExists(string viewName)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "IF EXISTS(select * FROM sys.views where name = @viewName) Select 1 else Select 0";
            cmd.Parameters.AddWithValue("@viewName", (object)viewName ?? DBNull.Value);
            // The query returns 1 or 0, which becomes true or false.
            return Convert.ToBoolean(da.ExecuteScalar<int>(cmd));
        }

        /// <summary>
        /// Logs the save item.
        /// </summary>
        /// <param name="infoItem">The information item.</param>
        private bool LogSaveItem(IInformationItem infoItem)
        {
            if (LogAccesses == true)
            {
                if (null != infoItem)
                {
                    {
                        string infoItemTypeName = infoItem.ItemType.Name;
                        // Metadata items are never logged.
                        if (infoItemTypeName == "Metadata")
                        {
                            return true;
                        }
                        else if (infoItem.IsDeleted)
                        {
                            // Deletes are logged with the item's ID; saves only with the type
                            // name.
                            return Log("W", infoItem, "Deleting " + infoItem.ItemType.Name + ":" + infoItem.ID);
                        }

                        return Log("W", infoItem, "Saving " + infoItem.ItemType.Name);
                    }
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Load data of item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="populationDepth">
        /// The population depth.
        /// </param>
        public void LoadDataOfItem(IInformationItem item, int populationDepth)
        {
            this.LoadDataOfItem(item, populationDepth, null, null);
        }

        /// <summary>
        /// Begin the process of loading the dataset.
        /// </summary>
        /// <param name="rootItem">The root item.</param>
        /// <returns>The count of entries loaded.</returns>
        public int LoadData(IInformationItem rootItem)
        {
            lock (LockObject)
            {
                InitInformationManager();
                bool closeWhenfinished = OpenConnection();

                SetInformationManagerProperties();
                int loadCount = LoadDataComplete(informationManager, rootItem, 0);
                ResetInformationManagerProperties();

                CloseConnection(closeWhenfinished);
                return loadCount;
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <returns>True if connection opened OK.</returns>
        public bool Open()
        {
            lock (LockObject)
            {
                bool returnCode = false;
                if (null != da)
                {
                    returnCode = da.Open();
                }

                return returnCode;
            }
        }

        /// <summary>
        /// Gets basic information on the database connection
        /// </summary>
        /// <returns>A string description of the connection for display in logs</returns>
        public string GetDBConnectionInfo()
        {
            string info = "";
            if (null != da)
            {
                info = da.DbSource + ":" + da.DbName;
            }

            return info;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        /// <returns>True if closed</returns>
        public bool Close()
        {
            bool returnCode = false;
            lock (LockObject)
            {
                if (null != da)
                {
                    da.Close();
                    returnCode = da.IsConnectionOpen();
                }
            }

            return returnCode;
        }


        /// <summary>
        /// Clients the unique identifier.
        /// </summary>
        /// <param name="clientGuid">The client unique identifier.</param>
        /// <returns>The server-side client Guid mapped from the client Guid supplied.</returns>
        public Guid ClientGuid(Guid clientGuid)
        {
            // The connection is closed afterwards only when it was opened here.
            if (null != DataAdapter)
            {
                if (DataAdapter.IsConnectionOpen())
                {
                    clientGuid = QueryClientGuid(clientGuid);
                }
                else
                {
                    if (DataAdapter.Open())
                    {
                        clientGuid = QueryClientGuid(clientGuid);
                        DataAdapter.Close();
                    }
                }
            }

            return clientGuid;
        }

        /// <summary>
        /// Gets the session unique identifier.
        /// </summary>
        /// <value>The session unique identifier.</value>
        public Guid SessionID { get { return sessionID; } }


        /// <summary>
        /// IOBDataAdapter interface provides access to the database.
        /// </summary>
        /// <value>The data adapter object.</value>
        public IOBDataAdapter DataAdapter
        {
            get { return da; }
        }

        /// <summary>
        /// Gets the last error recorded.
        /// </summary>
        /// <value>The last error recorded.</value>
        public string LastError
        {
            get
            {
                if (null != da)
                {
                    return da.LastError;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [batch save].
        /// </summary>
        /// <value><c>true</c> if [batch save]; otherwise, <c>false</c>.</value>
        public bool BatchSave { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether [log accesses].
        /// </summary>
        /// <value><c>true</c> if [log accesses]; otherwise, <c>false</c>.</value>
        public bool LogAccesses { get; set; }

        /// <summary>
        /// Loads the signable set with information items related.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>Loaded signable set</returns>
        protected ISignableSet LoadSignableSetWithInformationItems(Guid signableSetGuid)
        {
            bool closeWhenFinished = OpenConnection();

            // Optimisation
            DataTypeTableView();

            var result = LoadSignableSet(signableSetGuid);

            if (result != null)
            {
                foreach (var informationItem in RelatedInformationItems(signableSetGuid))
                {
                    result.AddItem(informationItem);
                }

                result.AcceptChanges();
            }

            CloseConnection(closeWhenFinished);

            return result;
        }

        /// <summary>
        /// Relateds the information items.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>A list of related infomation items</returns>
        private List<IInformationItem> RelatedInformationItems(Guid signableSetGuid)
        {
            List<IInformationItem> result = new List<IInformationItem>();

            var infomationItemRelation = SignableSetInformationItemRelationGet(signableSetGuid, da);

            if (infomationItemRelation != null)
            {
                foreach (DataRow row in infomationItemRelation.Rows)
                {
                    Guid informationItemGuid = (Guid)row["InformationItemGUID"];
                    IInformationItem informationItem =
                        LoadInformationItemByGUIDWithType(informationItemGuid);
                    // Items that cannot be loaded, including those filtered out by the current
                    // type lists, are left out of the set.
                    if (informationItem != null)
                    {
                        result.Add(informationItem);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Load the InformationItemID
        /// </summary>
        /// <param name="item">Information item object</param>
        protected virtual void LoadInformationItemID(IInformationItem item)
        {
            // The ID is read only before properties are populated. It is set only when exactly one
            // row matches and the stored ID differs.
            if (item.PropertiesPopulated == false)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select InformationItemID from InformationItem where InformationItemGUID = @InformationItemGUID";
                cmd.Parameters.AddWithValue("@InformationItemGUID", item.Guid);
                DataTable queryDT = da.QueryDT(cmd, true);
                if (queryDT != null && queryDT.Rows.Count == 1)
                {
                    string id = queryDT.Rows[0]["InformationItemID"].ToString();
                    // Assigns only when the value differs, so an unchanged ID is not written
                    // again.
                    if (StringUtilities.StrEq(item.ID, id) == false)
                    {
                        item.ID = id;
                    }
                }
            }
        }

        /// <summary>
        /// Load the associated users.
        /// </summary>
        /// <param name="item">Information item object</param>
        private void LoadInformationItemAssociatedUsers(IInformationItem item)
        {
            DataLayerAssociatedUser.LoadInformationItemAssociatedUsers(item, da);
        }

        /// <summary>
        /// Load signable sets
        /// </summary>
        /// <param name="item">Information item object</param>
        /// <returns>Days work</returns>
        protected virtual bool LoadSignableSetBelongedTo(IInformationItem item)
        {
            bool result = false;

            if (item != null)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "SELECT SignableSetGUID FROM SignableSetItems WHERE (InformationItemGUID = @InformationItem) ";
                cmd.Parameters.AddWithValue("@InformationItem", item.Guid);

                DataTable signableSetGuids = da.QueryDT(cmd, true);

                if (signableSetGuids != null)
                {
                    foreach (DataRow signableSetRow in signableSetGuids.Rows)
                    {
                        Guid signableSetGuid = (Guid)signableSetRow["SignableSetGUID"];

                        // Skips a set already in the item's SignableSets.
                        if (!SignableSetLoaded(signableSetGuid, item))
                        {
                            ISignableSet signableSet = LoadSignableSetWithInformationItems(signableSetGuid);

                            if (signableSet != null)
                            {
                                // If the item belongs to several sets, each load replaces this
                                // value, so the last set read is kept.
                                item.SignableSetBelongedTo = signableSet;
                                result = true;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the information item signable sets.
        /// </summary>
        /// <param name="item">Information item object</param>
        /// <returns>Days work</returns>
        protected virtual bool LoadInformationItemSignableSets(IInformationItem item)
        {
            bool result = false;

            if (item != null)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                // Sets are added in ID then version order, so SignableSets keeps that order.
                cmd.CommandText =
                    "SELECT SignableSetGUID FROM SignableSet WHERE (SignableSetOwner = @SignableSetOwner) ORDER BY SignableSetID, SignableSetVersion";
                cmd.Parameters.AddWithValue("@SignableSetOwner", item.Guid);

                DataTable signableSetGuids = da.QueryDT(cmd, true);

                if (signableSetGuids != null)
                {
                    foreach (DataRow signableSetRow in signableSetGuids.Rows)
                    {
                        Guid signableSetGuid = (Guid)signableSetRow["SignableSetGUID"];

                        if (!SignableSetLoaded(signableSetGuid, item))
                        {
                            ISignableSet signableSet = LoadSignableSetWithInformationItems(signableSetGuid);

                            if (signableSet != null)
                            {
                                item.SignableSets.Add(signableSet);
                                result = true;
                            }
                        }
                        else
                        {
                            // Update SignableSet Signature (in case another user has signed since I loaded it)
                            UpdateSignableSetSignature(signableSetGuid, item);
                        }
                    }
                }
            }

            // Taken after the sets are loaded, so it reflects the signatures just read.
            item.WasSignedAtLastPersist = item.IsSigned;
            return result;
        }

        /// <summary>
        /// Updates the signable set signature.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <param name="item">Information item object</param>
        protected void UpdateSignableSetSignature(Guid signableSetGuid, IInformationItem item)
        {
            if (item != null && null != item.SignableSets)
            {
                ISignableSet matchingSignableSet =
                    item.SignableSets.FirstOrDefault(x => x.Guid == signableSetGuid);

                // Only unsigned sets are refreshed. A signature that is already loaded is never
                // replaced.
                if (matchingSignableSet != null && !matchingSignableSet.IsSigned)
                {
                    ISignature signature = LoadSignature(matchingSignableSet);
                    if (null != signature)
                    {
                        matchingSignableSet.Sign(signature.User, signature.Timestamp);
                    }

                    // Accepted even when no signature was found, so the refresh leaves the set
                    // clean.
                    matchingSignableSet.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Determines whether [the signable set] [the specified signable set unique identifier] [for the specified item] is loaded.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <param name="item">Information item object</param>
        /// <returns><c>true</c> if [signable set loaded] [the specified signable set unique identifier] [for the specified item]; otherwise, <c>false</c>.</returns>
        protected static bool SignableSetLoaded(Guid signableSetGuid, IInformationItem item)
        {
            bool result = false;

            if (item.SignableSets != null && item.SignableSets.Count > 0)
            {
                foreach (ISignableSet signableSet in item.SignableSets)
                {
                    if (signableSet != null && signableSet.Guid == signableSetGuid)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the signable set.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>A loaded signable set</returns>
        private ISignableSet LoadSignableSet(Guid signableSetGuid)
        {
            // DataTableName relies on dataTypeView, so the view is filled before the properties
            // are read.
            DataTypeTableView();
            ISignableSet signableSet = ReadSignableSet(signableSetGuid);

            if (signableSet != null)
            {
                List<PropertyInfo> propertiesList = signableSet.ListProperties();
                LoadSignableSetProperties(signableSet, propertiesList);

                ISignature signature = LoadSignature(signableSet);
                if (null != signature)
                {
                    signableSet.Sign(signature.User, signature.Timestamp);
                }

                // The signature is applied before AcceptChanges, so a freshly loaded set is not
                // dirty.
                signableSet.AcceptChanges();
            }

            return signableSet;
        }

        /// <summary>
        /// Saves the signable sets of information item.
        /// </summary>
        /// <param name="infoItem">The information item.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        protected void SaveSignableSetsOfInformationItem(IInformationItem infoItem, bool locallyOnly)
        {
            if (infoItem.SignableSets != null)
            {
                foreach (ISignableSet signableSet in infoItem.SignableSets)
                {
                    SaveSignableSet(signableSet, infoItem, locallyOnly);
                }
            }
        }

        /// <summary>
        /// Saves the signable set.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="infoItem">The information item.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        private void SaveSignableSet(ISignableSet signableSet, IInformationItem infoItem, bool locallyOnly)
        {
            // Optimisation
            DataTypeTableView();

            bool closeWhenFinished = OpenConnection();
            ISignature signature = null;

            // The stored signature is looked up only for a set that is signed in memory; an
            // unsigned set always goes on to be written.
            if (signableSet.IsSigned)
            {
                signature = LoadSignature(signableSet);
            }

            // A set that is signed in memory and already has a stored signature is left as stored;
            // nothing is written for it. An unsigned set, or one just signed, is written.
            if (null == signature)
            {
                List<PropertyInfo> propertiesList = signableSet.ListProperties();

                // SaveSignableSetData reports 1 for a set that already exists, so its properties,
                // new signature and item links are still written.
                if (SaveSignableSetData(signableSet, infoItem) > 0)
                {
                    SaveSignableSetProperties(signableSet, propertiesList);

                    // The signature is inserted only after the set row and its properties exist.
                    if (signableSet.IsSigned)
                    {
                        SaveSignature(signableSet);
                    }

                    SaveSignableSetInformationItemsRelation(signableSet, locallyOnly);
                }
            }

            CloseConnection(closeWhenFinished);
            // Accepted even when nothing was written because the stored set was already signed.
            signableSet.AcceptChanges();
        }

        /// <summary>
        /// Saves the signable set information item relations.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        private void SaveSignableSetInformationItemsRelation(ISignableSet signableSet, bool locallyOnly)
        {
            if (null != signableSet.SubItems)
            {
                foreach (var subItem in signableSet.SubItems)
                {
                    IInformationItem infoItem = subItem.Value;

                    // A link is added only when missing, so saving the same set twice does not
                    // duplicate it.
                    if (!SignableSetInformationItemsRelationExists(infoItem.Guid, signableSet.Guid))
                    {
                        SignableSetInformationItemsRelationAdd(infoItem.Guid, signableSet.Guid);
                    }

                    // Linked items are written only in a full save; a local save writes just the
                    // links.
                    if (!locallyOnly)
                    {
                        SaveItem(infoItem, locallyOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Signable Set to an InformationItem.
        /// </summary>
        /// <param name="informationItemGuid">The information item unique identifier.</param>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>Days work</returns>
        protected virtual int SignableSetInformationItemsRelationAdd(Guid informationItemGuid, Guid signableSetGuid)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "INSERT INTO SignableSetItems (SignableSetGUID, InformationItemGUID, SessionID) VALUES (@SignableSetGUID, @InformationItemGUID, @SessionID)";
            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);
            cmd.Parameters.AddWithValue("@InformationItemGUID", informationItemGuid);
            cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
            return da.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the signableset and informationItem relation.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <param name="da">The data adapter.</param>
        /// <returns>the relation group matching the signable set id</returns>
        protected virtual DataTable SignableSetInformationItemRelationGet(Guid signableSetGuid, IOBDataAdapter da)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "SELECT InformationItemGUID FROM SignableSetItems WHERE (SignableSetGUID = @SignableSetGUID)";
            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);

            return da.QueryDT(cmd, true);
        }

        /// <summary>
        /// Checks to see if there is data in relation.
        /// </summary>
        /// <param name="informationItemGuid">The information item unique identifier.</param>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>Days work</returns>
        protected virtual bool SignableSetInformationItemsRelationExists(Guid informationItemGuid, Guid signableSetGuid)
        {
            bool result = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "SELECT SignableSetGUID, InformationItemGUID FROM SignableSetItems WHERE (SignableSetGUID = @SignableSetGUID) AND (InformationItemGUID = @InformationItemGUID)";
            cmd.Parameters.AddWithValue("@InformationItemGUID", informationItemGuid);
            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);
            // The first column is the set Guid, so Guid.Empty is taken to mean no matching row.
            Guid buff = da.ExecuteScalar<Guid>(cmd);
            if (buff != Guid.Empty)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Saves the data of the signable set.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="infoItem">The information item.</param>
        /// <returns>Days work</returns>
        protected virtual int SaveSignableSetData(ISignableSet signableSet, IInformationItem infoItem)
        {
            int returnCode = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;

            if (!SignableSetExists(signableSet.Guid))
            {
                // The owner column is written only when an owning item is given.
                if (infoItem != null)
                {
                    cmd.CommandText =
                        "INSERT INTO SignableSet (SignableSetGUID, SignableSetID, SignableSetVersion, SignableSetOwner, SessionID) " +
                        "VALUES (@SignableSetGUID, @SignableSetID, @SignableSetVersion, @SignableSetOwner, @SessionID)";
                    cmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
                    cmd.Parameters.AddWithValue("@SignableSetID", signableSet.ID);
                    cmd.Parameters.AddWithValue("@SignableSetVersion", signableSet.Version);
                    cmd.Parameters.AddWithValue("@SignableSetOwner", infoItem.Guid);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                }
                else
                {
                    cmd.CommandText =
                        "INSERT INTO SignableSet (SignableSetGUID, SignableSetID, SignableSetVersion, SessionID) " +
                        "VALUES (@SignableSetGUID, @SignableSetID, @SignableSetVersion, @SessionID)";
                    cmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
                    cmd.Parameters.AddWithValue("@SignableSetID", signableSet.ID);
                    cmd.Parameters.AddWithValue("@SignableSetVersion", signableSet.Version);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                }

                returnCode = da.ExecuteNonQuery(cmd);
            }
            else
            {
                returnCode = 1;
            }

            return returnCode;
        }

        /// <summary>
        /// Checks to see if the signable set exits.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>True if the signable set exists</returns>
        private bool SignableSetExists(Guid signableSetGuid)
        {
            bool result = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT SignableSetGUID FROM SignableSet WHERE (SignableSetGUID=@SignableSetGUID)";
            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);

            // Exists only when the returned Guid equals the one asked for.
            if (DataAdapter.ExecuteScalar<Guid>(cmd) == signableSetGuid)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Saves the signature of the signable set.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        protected virtual void SaveSignature(ISignableSet signableSet)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "INSERT INTO SignableSetSignature (SignableSetGUID, UserName, SignatureTime, SessionID) " +
                "VALUES (@SignableSetGUID, @UserName, @SignatureTime, @SessionID)";

            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
            // The signer's SID is stored in the UserName column.
            cmd.Parameters.AddWithValue("@UserName", signableSet.Signature.User.SID);
            cmd.Parameters.AddWithValue("@SignatureTime", signableSet.Signature.Timestamp);
            cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
            da.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Loads signature of the signable set.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <returns>A loaded signature</returns>
        protected virtual ISignature LoadSignature(ISignableSet signableSet)
        {
            ISignature result = null;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "SELECT UserName, SignatureTime FROM SignableSetSignature WHERE (SignableSetGUID = @SignableSetGUID)";

            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
            DataTable dataTable = da.QueryDT(cmd, true);

            // Only the first row is used, and only when its time is a DateTime; otherwise the set
            // is treated as unsigned.
            if (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Rows[0]["SignatureTime"] is DateTime)
            {
                string userName = dataTable.Rows[0]["UserName"].ToString();
                DateTime signatureTime = (DateTime)dataTable.Rows[0]["SignatureTime"];

                // A user not known to the manager is created from the stored name, so a signature
                // is never dropped for an unknown user.
                IOBUser user = informationManager.GetStoredUserDetails(userName);

                if (user == null)
                {
                    user = informationManager.CreateUser(userName);
                }

                result = new Signature(user, signatureTime);
            }

            return result;
        }

        /// <summary>
        /// Saves the signable set properties.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="properties">The properties.</param>
        protected virtual void SaveSignableSetProperties(ISignableSet signableSet, List<PropertyInfo> properties)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            foreach (PropertyInfo pi in properties)
            {
                if (PropertySaveAttribute.IsSaveAllowed(pi))
                {
                    if (pi.CanWrite && pi.CanRead)
                    {
                        string tableName = DataTableName(pi);
                        if (tableName.Length > 0)
                        {
                            if (SavePropertyCmd(cmd, tableName, signableSet, pi, this.SessionID) == true)
                            {
                                da.ExecuteNonQuery(cmd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the property command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="pi">The pi.</param>
        /// <param name="sessionID">The session unique identifier.</param>
        /// <returns>True if it is OK to save</returns>
        private bool SavePropertyCmd(DbCommand cmd, string tableName, ISignableSet signableSet, PropertyInfo pi,
            Guid sessionID)
        {
            bool returnCode = false;
            if (cmd is SqlCommand)
            {
                SqlCommand sqlCmd = cmd as SqlCommand;
                // The same command is reused for every property, so the old parameters must be
                // cleared first.
                sqlCmd.Parameters.Clear();
                sqlCmd.CommandText =
                    "INSERT INTO " + tableName +
                    " (myValue, Name, InformationItemGUID, SessionID) VALUES " +
                    "(@myValue, @Name, @InformationItemGUID, @SessionID)";
                
                var value = pi.GetValue(signableSet, null);

                // A null value builds no command, and false makes the caller skip the execute.
                if (value != null)
                {
                    sqlCmd.Parameters.AddWithValue("@myValue", value);
                    sqlCmd.Parameters.AddWithValue("@Name", pi.Name);
                    sqlCmd.Parameters.AddWithValue("@InformationItemGUID", signableSet.Guid);
                    sqlCmd.Parameters.AddWithValue("@SessionID", sessionID);
                    returnCode = true;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Reads the signable set.
        /// </summary>
        /// <param name="signableSetGuid">The signable set unique identifier.</param>
        /// <returns>A signable set</returns>
        protected virtual ISignableSet ReadSignableSet(Guid signableSetGuid)
        {
            ISignableSet signableSet = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "SELECT dt_nvarCharMax.myValue as VersionRemarks, SignableSet.SignableSetID, SignableSet.SignableSetVersion, SignableSet.SignableSetTimeStamp " +
                " FROM SignableSet LEFT OUTER JOIN dt_nvarCharMax ON SignableSet.SignableSetGUID = dt_nvarCharMax.InformationItemGUID " +
                "WHERE (SignableSetGUID=@SignableSetGUID) " +
                "ORDER BY SignableSetVersion DESC";

            cmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);
            DataTable dataTable = da.QueryDT(cmd, true);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // Rows are ordered by version descending, so the first row holds the highest
                // version.
                DataRow dataRow = dataTable.Rows[0];
                signableSet = new SignableSet(signableSetGuid);
                signableSet.ID = dataRow["SignableSetID"].ToString();
                signableSet.Version = (int)dataRow["SignableSetVersion"];
                // Taken from a dt_nvarCharMax row keyed by the set's Guid; null when there is
                // none.
                signableSet.VersionRemarks = ObjectToType<string>(dataRow["VersionRemarks"]);
            }

            return signableSet;
        }

        /// <summary>
        /// Loads the signable set properties.
        /// </summary>
        /// <param name="signableSet">The signable set.</param>
        /// <param name="properties">The properties.</param>
        protected virtual void LoadSignableSetProperties(ISignableSet signableSet, List<PropertyInfo> properties)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            foreach (PropertyInfo pi in properties)
            {
                if (PropertySaveAttribute.IsSaveAllowed(pi))
                {
                    if (pi.CanWrite)
                    {
                        string tableName = DataTableName(pi);
                        // Properties whose type has no DataTypes row get an empty table name and
                        // are skipped.
                        if (tableName.Length > 0)
                        {
                            // SelectPropertyCmd clears and rewrites the shared command for each
                            // property.
                            SelectPropertyCmd(cmd, tableName, signableSet.Guid);
                            DataTable table = da.QueryDT(cmd, true);
                            if (null != table && table.Rows.Count > 0)
                            {
                                pi.SetValue(signableSet, table.Rows[0]["myValue"], null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Datas the name of the table.
        /// </summary>
        /// <param name="pi">The property info.</param>
        /// <returns>Datas name of the table</returns>
        protected string DataTableName(PropertyInfo pi)
        {
            string tableName = string.Empty;
            // Find searches the view's sort column, so DataTypeTableView must already have run and
            // set Sort to DataTypeName.
            int foundRow = dataTypeView.Find(pi.PropertyType.FullName);

            if (foundRow >= 0)
            {
                // An empty name means the type is not mapped, and callers skip the property.
                tableName = dataTypeView[foundRow]["TableName"].ToString();
            }

            return tableName;
        }

        /// <summary>
        /// Queries the client unique identifier.
        /// </summary>
        /// <param name="clientGuid">Client unique identifier.</param>
        /// <returns>A returned client Guid</returns>
        protected virtual Guid QueryClientGuid(Guid clientGuid)
        {
            // dt_guid needs the dt_PK column before the fixed-key lookup below can work.
            if (!ColumnExists("dt_guid", "dt_PK"))
            {
                AddPrimaryKeyToTable("dt_guid");
            }

            // A fixed row key used both as dt_PK and as InformationItemGUID for the stored client
            // Guid.
            Guid clientGuidTable = Guid.Parse("{4AE742FF-6444-48AD-A9C2-FC310327F815}");

            SQLServerConn thisDB = DataAdapter.Connection as SQLServerConn;

            // Without a SQL Server connection object, the Guid passed in is returned unchanged.
            if (thisDB != null)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select myValue from dt_guid where dt_PK = @itemPK";
                cmd.Connection = thisDB.Connection;
                cmd.Parameters.AddWithValue("@itemPK", clientGuidTable);
                // The first caller's Guid is stored and every later caller gets that stored value
                // back. For example, a first call with A stores A; a later call with B returns A.
                object result = cmd.ExecuteScalar();
                if (result is Guid)
                {
                    clientGuid = (Guid)result;
                }
                else
                {
                    cmd.CommandText =
                        "Insert into dt_guid (dt_PK, myValue, Name, InformationItemGUID) values (@itemPK, @clientGuid, 'ClientGuid', @itemPK)";
                    cmd.Parameters["@itemPK"].Value = clientGuidTable;
                    cmd.Parameters.AddWithValue("@clientGuid", clientGuid);
                    cmd.ExecuteNonQuery();
                }
            }

            return clientGuid;
        }

        /// <summary>
        /// Adds the primary key to table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        private void AddPrimaryKeyToTable(string tableName)
        {
            SQLServerConn thisDB = DataAdapter.Connection as SQLServerConn;

            // Does nothing unless a SQL Server connection is already open. ClientGuid opens one
            // before calling QueryClientGuid.
            if ((thisDB != null) && thisDB.ConnectionOpen())
            {
                try
                {
                    SqlCommand cmd = thisDB.Connection.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    // The existing primary key constraint is dropped before dt_PK is added as the
                    // new key. Both statements share one try block, so if the drop fails, the add
                    // is not attempted. Either failure is only logged.
                    cmd.CommandText = "ALTER TABLE dbo." + tableName + " DROP CONSTRAINT PK_" + tableName;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "ALTER TABLE dbo." + tableName +
                                      " ADD [dt_PK] UNIQUEIDENTIFIER DEFAULT NEWSEQUENTIALID() PRIMARY KEY";
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Add primary key to table", e.Message, 0);
                }
            }
        }

        /// <summary>
        /// Determines whether [a column] [with the specified table name] [and column name] exists.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>
        ///   <c>true</c> if [column exists] [the specified table name] [and column name]; otherwise, <c>false</c>.
        /// </returns>
        private bool ColumnExists(string tableName, string columnName)
        {
            bool returnCode = false;

            SQLServerConn thisDB = DataAdapter.Connection as SQLServerConn;

            if ((thisDB != null) && (thisDB.ConnectionOpen()))
            {
                SqlCommand cmd = thisDB.Connection.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "select column_name from INFORMATION_SCHEMA.columns where table_name = @tableName and column_name = @columnName";
                cmd.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@columnName", (object)columnName ?? DBNull.Value);
                string result = cmd.ExecuteScalar() as string;
                if (!string.IsNullOrEmpty(result))
                {
                    returnCode = true;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Sets the setting.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        private void SetSetting(string propertyName, Object value)
        {
            IInformationManager infoManager = InformationManager.GetInstance();

            // With no site root or no settings item, nothing is stored and no error is raised.
            if (infoManager.SiteRootItem != null)
            {
                IInformationItem settings = infoManager.SiteRootItem.GetItemByPath(
                    "SiteLocalisationSettings:SiteSettings\\" +
                    "SiteLocalisationSettings:Preferences\\" +
                    "SiteLocalisationSettings:General", false);

                if (settings != null)
                {
                    settings.SetValue(propertyName, value);

                    if (da.IsConnectionOpen())
                    {
                        // Saved locally only, so just the settings item is written and its
                        // children are not.
                        SaveItem(settings, true);
                    }
                    else
                    {
                        if (da.Open())
                        {
                            SaveItem(settings, true);
                            da.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <typeparam name="T">Date type</typeparam>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>A setting</returns>
        private T GetSetting<T>(string settingName, T defaultValue)
        {
            T returnResult = defaultValue;
            IInformationManager infoManager = InformationManager.GetInstance();

            if (infoManager.SiteRootItem != null)
            {
                IInformationItem settings = infoManager.SiteRootItem.GetItemByPath(
                    "SiteLocalisationSettings:SiteSettings\\" +
                    "SiteLocalisationSettings:Preferences\\" +
                    "SiteLocalisationSettings:General", false);

                if (settings != null)
                {
                    object propertyValue = settings.GetValue(settingName);
                    // A value of any other type, or a missing value, gives defaultValue. For
                    // example, a stored string "true" read as bool gives the default.
                    if (propertyValue is T)
                    {
                        returnResult = (T)propertyValue;
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Handles the RequestPopulation event of the informationManager control.
        /// </summary>
        /// <param name="e">The <see cref="RequestPopulationEventArgs"/> instance containing the event data.</param>
        public void LoadDataOfItemFromPopulationRequest(RequestPopulationEventArgs e)
        {
            lock (LockObject)
            {
                this.excludedTypes = null;
                this.includedTypes = null;
                bool closeWhenfinished = OpenConnection();

                InitInformationManager();

                SetInformationManagerProperties();
                PopulatePropertiesOfItem(e);
                ResetInformationManagerProperties();

                CloseConnection(closeWhenfinished);
            }
        }

        /// <summary>
        /// Populates the properties of item.
        /// </summary>
        /// <param name="e">The Population Request event args.</param>
        private void PopulatePropertiesOfItem(RequestPopulationEventArgs e)
        {
            IInformationItem item = e.TargetItem;
            bool populateProperties = e.PopulateProperties;
            int populationDepth = PopulationDepth(e.PopulationDepth);
            bool populateSubItems = e.PopulateSubitems;
            bool populateSubItemProperties = e.PopulateSubItemProperties;

            ItemPopulateProperties(populateProperties, item);

            // Signable sets and users are loaded only with sub-items, and the sub-item walk starts
            // at level 0 from this item.
            if (populateSubItems)
            {
                LoadInformationItemSignableSets(item);
                LoadInformationItemAssociatedUsers(item);
                Dictionary<Guid, IInformationItem> subItemList = new Dictionary<Guid, IInformationItem>();
                FindSubItems(item, subItemList);
                ItemPopulateSubitems(subItemList, item, 0, populationDepth, populateSubItemProperties);
                item.SubItemsPopulated = true;
            }

            // Local changes from loading are accepted so the item does not look edited.
            item.AcceptLocalChanges();
        }

        /// <summary>
        /// Build the information items.
        /// </summary>
        /// <param name="parentItem">The information item object.</param>
        /// <param name="itemsList">The information items list.</param>
        /// <param name="list">The list.</param>
        /// <param name="allowLargePropertiesByDefault">if set to <c>true</c> [allow large properties by default].</param>
        private static void BuildInformationItems(IInformationItem parentItem, DataTable itemsList,
            Dictionary<Guid, IInformationItem> list, bool allowLargePropertiesByDefault)
        {
            if (itemsList != null)
            {
                foreach (DataRow row in itemsList.Rows)
                {
                    InformationItem newInformationItem = BuildInformationItem(row, allowLargePropertiesByDefault);
                    if (newInformationItem != null)
                    {
                        // The first entry for a Guid is kept and later duplicates are dropped.
                        // This is why existing sub-items must be added before the database rows.
                        if (!list.ContainsKey(newInformationItem.Guid))
                        {
                            list.Add(newInformationItem.Guid, newInformationItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Build the information item.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="allowLargePropertiesByDefault">if set to <c>true</c> [allow large properties by default].</param>
        /// <returns>A built information item</returns>
        private static InformationItem BuildInformationItem(DataRow dataRow, bool allowLargePropertiesByDefault)
        {
            // A DBNull type name gives null, and a DBNull type Guid gives Guid.Empty.
            string currentInformationItemTypeName = ObjectToType<string>(dataRow["InformationItemTypeName"]);

            InformationItemType informationItemType = CreateInformationItemType(
                ObjectToType<Guid>(dataRow["InformationItemTypeGUID"]), currentInformationItemTypeName);
            InformationItem newInformationItem = CreateInformationItem(dataRow, informationItemType,
                allowLargePropertiesByDefault);
            newInformationItem.SubItemsPopulated = false;
            newInformationItem.PropertiesPopulated = false;
            return newInformationItem;
        }

        /// <summary>
        /// Converts an object to a specified type
        /// </summary>
        /// <typeparam name="T">The required type</typeparam>
        /// <param name="o">The object</param>
        /// <returns></returns>
        protected static T ObjectToType<T>(object o)
        {
            // An exact type match is needed. DBNull gives default(T): null for string, Guid.Empty
            // for Guid. A boxed int read as long gives 0.
            if (o is T)
            {
                return (T)o;
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Types the is excluded.
        /// </summary>
        /// <param name="informationItemTypeGUID">The information item type unique identifier.</param>
        /// <returns>True if a type is excluded</returns>
        private bool TypeIsExcluded(Guid informationItemTypeGUID)
        {
            bool result = false;

            if (excludedTypes != null)
            {
                for (int i = 0; i < excludedTypes.Length; i++)
                {
                    IInformationItemType informationItemType = excludedTypes[i];
                    if (informationItemTypeGUID == informationItemType.Guid)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Find the sub items.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <param name="subItemList">The sub item list.</param>
        private void FindSubItems(IInformationItem item, Dictionary<Guid, IInformationItem> subItemList)
        {
            // The in-memory sub-items go into the list before the database rows.
            // BuildInformationItems keeps the first entry for each Guid, so an already loaded
            // instance wins over a freshly built copy.
            AddCurrentItemsToSubitemsList(item, subItemList);

            DataTable itemsList = RetrieveSubItemsFromDatabase(item);
            if (itemsList != null && itemsList.Rows.Count > 0)
            {
                BuildInformationItems(item, itemsList, subItemList,
                    informationManager.AllowLargePropertyPopulationByDefault);
            }
        }

        /// <summary>
        /// Add current items to the subitems list.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <param name="subItemList">The sub item list.</param>
        private void AddCurrentItemsToSubitemsList(IInformationItem item, Dictionary<Guid, IInformationItem> subItemList)
        {
            if (item.SubItems.Count > 0)
            {
                foreach (KeyValuePair<Guid, IInformationItem> kvp in item.SubItems)
                {
                    if (!subItemList.ContainsKey(kvp.Key))
                    {
                        subItemList.Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the missing sub items unique identifier.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <param name="missingItemsList">The missing items list.</param>
        /// <returns>Missing sub items unique identifier</returns>
        protected virtual int FindMissingSubItemsGuid(IInformationItem item, List<Guid> missingItemsList)
        {
            int count = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = Jalroren.Properties.Queries.ItemChildren;
            cmd.Parameters.AddWithValue("@InformationItemParentGUID", item.Guid);
            DataTable queryDT = da.QueryDT(cmd, true);

            if (queryDT != null && queryDT.Rows.Count > 0)
            {
                foreach (DataRow dataRow in queryDT.Rows)
                {
                    // Counts every child row in the database, not only the missing ones. For
                    // example, 5 children with 3 already loaded returns 5 and adds 2 Guids.
                    count++;
                    Guid item1Guid = ObjectToType<Guid>(dataRow["InformationItemGUID"]);

                    if (!SubItemExists(item1Guid, item))
                    {
                        missingItemsList.Add(item1Guid);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Determines whether [the specified unique identifier] [the sub item] exists.
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <param name="item">The information item object.</param>
        /// <returns><c>true</c> if [sub item exists] [the specified unique identifier]; otherwise, <c>false</c>.</returns>
        protected static bool SubItemExists(Guid guid, IInformationItem item)
        {
            bool result = false;

            if (item.SubItems.ContainsKey(guid))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Retrieves the sub items from database.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <returns>Days work</returns>
        protected virtual DataTable RetrieveSubItemsFromDatabase(IInformationItem item)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = Jalroren.Properties.Queries.FindSubItemsWithView;
            cmd.Parameters.AddWithValue("@InformationItemParentGUID", item.Guid);
            return da.QueryDT(cmd, true);
        }

        /// <summary>
        /// Sets the Information Manager's properties.
        /// </summary>
        private void SetInformationManagerProperties()
        {
            // The originals are saved only on the first set. A nested set would otherwise record
            // the already-overridden values (false and true) as the originals, and the reset would
            // then leave them overridden.
            if (informationManagerPropertiesSet == false)
            {
                searchForGuidsDirectlyStatus = informationManager.SearchForGuidsDirectly;
                informationManager.SearchForGuidsDirectly = false;
                suppressPopulationRequestsStatus = informationManager.RootItem.SuppressPopulationRequests;
                informationManager.RootItem.SuppressPopulationRequests = true;
            }

            informationManagerPropertiesSet = true;
        }

        /// <summary>
        /// Resets the Information Manager's properties.
        /// </summary>
        private void ResetInformationManagerProperties()
        {
            informationManager.SearchForGuidsDirectly = searchForGuidsDirectlyStatus;
            informationManager.RootItem.SuppressPopulationRequests = suppressPopulationRequestsStatus;
            informationManagerPropertiesSet = false;
        }

        /// <summary>
        /// Finds the sites.
        /// </summary>
        /// <param name="siteRootItem">The site root item.</param>
        private void PopulateSiteItems(IInformationItem siteRootItem)
        {
            Dictionary<Guid, IInformationItem> subItemList = new Dictionary<Guid, IInformationItem>();
            FindSubItems(siteRootItem, subItemList);

            foreach (KeyValuePair<Guid, IInformationItem> kvp in subItemList)
            {
                IInformationItem subItem = kvp.Value;
                IInformationItem item = CheckInformationManagerForItem(informationManager, siteRootItem, subItem);

                // Only the dt_nvarCharMax table is read, and PropertiesPopulated is not set, so a
                // later full population still reads the other tables.
                InformationItemProperties(item, "dt_nvarCharMax");
            }

            siteRootItem.AcceptLocalChanges();
        }

        /// <summary>
        /// Populates the item.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <param name="populationDepth">The population depth.</param>
        private void PopulateItem(IInformationItem item, int populationDepth)
        {
            bool populateProperties = true;
            // Only -1 is mapped to the default depth here. Any other negative value fails the
            // level test in PopulateSubItems at once, so no sub-items are searched and no
            // properties are loaded.
            if (populationDepth == -1)
            {
                populationDepth = defaultPopulationDepth;
            }

            PopulateSubItems(item, 0, populationDepth, populateProperties);
        }

        /// <summary>
        /// Loads item by guid.
        /// </summary>
        /// <param name="itemIdentifier">The item identifier unique identifier.</param>
        /// <param name="populationDepth">The population depth.</param>
        /// <returns>A loaded item by</returns>
        private IInformationItem LoadItemByGuid(Guid itemIdentifier, int populationDepth)
        {
            InitInformationManager();
            bool closeWhenfinished = OpenConnection();
            IInformationItem itemToPopulate = null;

            SetInformationManagerProperties();

            // An item the manager already holds is populated where it is. Otherwise its parent
            // chain is read from the database.
            IInformationItem item = informationManager.GetItem(itemIdentifier);

            if (null != item)
            {
                itemToPopulate = item;
                PopulateItem(itemToPopulate, populationDepth);
            }
            else
            {
                itemToPopulate = RetrieveItemFromDatabase(itemIdentifier, populationDepth);
            }

            ResetInformationManagerProperties();
            CloseConnection(closeWhenfinished);
            return itemToPopulate;
        }

        /// <summary>
        /// Retrieves the item from database.
        /// </summary>
        /// <param name="itemIdentifier">The item identifier unique identifier.</param>
        /// <param name="populationDepth">The population depth.</param>
        /// <returns>The retrieved item</returns>
        protected IInformationItem RetrieveItemFromDatabase(Guid itemIdentifier, int populationDepth)
        {
            IInformationItem itemToPopulate = null;
            populationDepth = PopulationDepth(populationDepth);
            List<Guid> parentGuidList = GetItemParents(itemIdentifier);
            IInformationItem parentItem = LoadInformationItemIfNecessary(informationManager, parentGuidList);

            // The last item from the chain must be the requested one. If any link could not be
            // loaded, the result is null and not a partial chain.
            if (null != parentItem && parentItem.Guid == itemIdentifier)
            {
                itemToPopulate = parentItem;
                // Properties are not loaded here; InformationItemByGuid loads them separately when
                // asked.
                PopulateSubItems(itemToPopulate, 0, populationDepth, false);
            }
            else
            {
                itemToPopulate = null;
            }

            return itemToPopulate;
        }

        /// <summary>
        /// Calculates the population depth.
        /// </summary>
        /// <param name="currentDepth">The current depth.</param>
        /// <returns>The calculated population depth</returns>
        private static int PopulationDepth(int currentDepth)
        {
            // Every negative depth maps to the default, unlike PopulateItem, which maps only -1.
            if (currentDepth < 0)
            {
                currentDepth = defaultPopulationDepth;
            }

            return currentDepth;
        }

        /// <summary>
        /// Gets or sets the notification interval.
        /// </summary>
        /// <value>The notification interval.</value>
        public double NotificationInterval { get; set; }

        /// <summary>
        /// Initializes the information manager.
        /// </summary>
        protected void InitInformationManager()
        {
            // The events are subscribed and the notifier started only on the first call.
            // NotificationInterval must therefore be set before the first load or save; later
            // changes are not picked up.
            if (informationManager == null)
            {
                informationManager = InformationManager.GetInstance();
                informationManager.RequestPopulation += informationManager_RequestPopulation;
                informationManager.RequestLogAccess += informationManager_RequestLogAccess;
                if (NotificationInterval > 0)
                {
                    // The notifier is given da.Clone(), not da itself.
                    IChangeNotification notifier = new ChangeNotification(this.da.Clone());
                    notifier.SessionID = this.SessionID;
                    notifier.NotificationInterval = this.NotificationInterval;
                    notifier.StartTimer();
                    informationManager.ChangeNotifier = notifier;
                }
            }
        }

        /// <summary>
        /// Handles the RequestLogAccess event of the informationManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestLogAccessEventArgs"/> instance containing the event data.</param>
        private void informationManager_RequestLogAccess(object sender, RequestLogAccessEventArgs e)
        {
            e.Success = Log(e.AccessType, e.AccessedItem, e.Reason);
        }

        /// <summary>
        /// Handles the RequestPopulation event of the informationManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestPopulationEventArgs"/> instance containing the event data.</param>
        private void informationManager_RequestPopulation(object sender, RequestPopulationEventArgs e)
        {
            // This handler can run inside another locked load on the same thread; the re-entrant
            // lock allows it.
            lock (LockObject)
            {
                OpenConnection();
                // With no target item, the item is found by Guid and handed back through
                // e.TargetItem. It may be null when it cannot be loaded.
                if (null == e.TargetItem)
                {
                    e.TargetItem = LoadItemByGuid(e.TargetItemGuid, e.PopulationDepth);
                }
                else
                {
                    LoadDataOfItemFromPopulationRequest(e);
                }

                // Counts every population request handled, whichever branch ran.
                RequestPopulationCounter++;
            }
        }

        /// <summary>
        /// Loads the parents.
        /// </summary>
        /// <param name="im">The information manager.</param>
        /// <param name="parentGuidList">The parent unique identifier list.</param>
        /// <returns>User requesting population of all loaded parents</returns>
        private IInformationItem LoadInformationItemIfNecessary(IInformationManager im, List<Guid> parentGuidList)
        {
            IInformationItem parent = null;
            IInformationItem lastParent = null;

            // This walks the chain from the topmost ancestor down to the requested item, which is
            // the last one handled. For example, [C, B, A] handles A, then loads B and adds it
            // under A, then loads C and adds it under B, and returns C. An item already held by
            // the manager is reused and not reloaded.
            for (int i = parentGuidList.Count - 1; i >= 0; i--)
            {
                parent = im.GetItem(parentGuidList[i]);

                if (parent == null)
                {
                    parent = LoadInformationItemByGUIDWithType(parentGuidList[i]);

                    if (parent != null)
                    {
                        LoadInformationItemProperties((InformationItem)parent);
                        LoadSignableSetBelongedTo((InformationItem)parent);

                        if (lastParent != null)
                        {
                            lastParent.AddItem(parent);
                        }
                    }
                }

                // If an ancestor could not be found or loaded, lastParent becomes null here, and
                // the next item down is not attached to anything.
                lastParent = parent;
            }

            return lastParent;
        }

        /// <summary>
        /// Gets the item parents.
        /// </summary>
        /// <param name="itemGuid">The item unique identifier.</param>
        /// <returns>Item parents</returns>
        private List<Guid> GetItemParents(Guid itemGuid)
        {
            List<Guid> result = new List<Guid>();

            result.Add(itemGuid);

            // The list starts with the item and then adds parent, grandparent and so on, until no
            // parent row is found (Guid.Empty). For example, C under B under A gives [C, B, A].
            for (Guid lastParent = GetItemParentGuid(itemGuid); lastParent != Guid.Empty; lastParent = GetItemParentGuid(lastParent))
            {
                result.Add(lastParent);
            }

            return result;
        }

        /// <summary>
        /// Gets the item parent unique identifier.
        /// </summary>
        /// <param name="itemGuid">The item unique identifier.</param>
        /// <returns>A items corresponding unique identifier</returns>
        protected virtual Guid GetItemParentGuid(Guid itemGuid)
        {
            Guid result = Guid.Empty;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = Jalroren.Properties.Queries.ItemParent;
            cmd.Parameters.AddWithValue("@InformationItemGUID", itemGuid);

            // Opens and closes around this lookup only when no connection is open yet. The whole
            // chain walk may therefore open a connection once per level.
            if (da.IsConnectionOpen())
            {
                result = GetItemParentGuid(cmd);
            }
            else
            {
                if (da.Open())
                {
                    result = GetItemParentGuid(cmd);
                    da.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the parent unique identifier.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <returns>A specific parent unique identifier</returns>
        private Guid GetItemParentGuid(SqlCommand cmd)
        {
            Guid result = Guid.Empty;
            SqlDataReader reader = da.ExecuteReader(cmd);

            if (null != reader)
            {
                if (!reader.IsClosed)
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // If several parent rows match, the last one read is returned.
                            result = reader.GetGuid(0);
                        }
                    }

                    reader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the information item by unique identifier with type.
        /// </summary>
        /// <param name="itemIdentifier">The item identifier unique identifier.</param>
        /// <returns>A loaded information item by</returns>
        protected virtual IInformationItem LoadInformationItemByGUIDWithType(Guid itemIdentifier)
        {
            bool closeWhenFinished = OpenConnection();
            IInformationItem retItem = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;

            // With no type filters the stored query runs as it is; otherwise the filters are added
            // to its end.
            if (excludedTypes == null && includedTypes == null)
            {
                retItem =
                    LoadInformationItemByGUIDWithType(itemIdentifier, Jalroren.Properties.Queries.LoadInformationItemByGUIDWithType);
            }
            else
            {
                string commandText = BuildCommandTextWithTypes(Jalroren.Properties.Queries.LoadInformationItemByGUIDWithType);
                retItem = LoadInformationItemByGUIDWithType(itemIdentifier, commandText);
            }

            CloseConnection(closeWhenFinished);

            return retItem;
        }

        /// <summary>
        /// Loads the information item by unique identifier with type.
        /// </summary>
        /// <param name="itemIdentifier">The item identifier unique identifier.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>A loaded information item by</returns>
        private IInformationItem LoadInformationItemByGUIDWithType(Guid itemIdentifier, string commandText)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = commandText;
            cmd.Parameters.AddWithValue("@InformationItemGUID", itemIdentifier);
            return ExecuteReaderAndCreateInformationItem(cmd, itemIdentifier);
        }

        /// <summary>
        /// Build the command text with types.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <returns>A commmand text with type</returns>
        protected string BuildCommandTextWithTypes(string commandText)
        {
            string newCommandText = commandText;

            string includedWhere = IncludedTypesWhere();

            if (!string.IsNullOrEmpty(includedWhere))
            {
                // Filters are appended with AND. The included types are ORed together, and the
                // excluded types are each ANDed as NOT. For example, included {A, B} and excluded
                // {C} gives "... AND ((name = N'A') OR (name = N'B')) AND ((NOT(name = N'C')))".
                newCommandText = newCommandText + " AND " + includedWhere;
            }

            string exWhere = ExcludedTypesWhere();

            if (!string.IsNullOrEmpty(exWhere))
            {
                newCommandText = newCommandText + " AND " + exWhere;
            }

            return newCommandText;
        }

        /// <summary>
        /// Excludeds the types where.
        /// </summary>
        /// <returns>days work (SQL)</returns>
        private string ExcludedTypesWhere()
        {
            string excludedWhere = string.Empty;

            if (excludedTypes != null)
            {
                for (int i = 0; i < excludedTypes.Length; i++)
                {
                    if (null != excludedTypes[i])
                    {
                        // Single quotes are doubled so the name stays inside the N'...' literal;
                        // for example, Nurse's Note becomes N'Nurse''s Note'. A null name becomes
                        // an empty one.
                        string excludedTypeName = (excludedTypes[i].Name ?? string.Empty).Replace("'", "''");

                        if (excludedWhere.Length == 0)
                        {
                            excludedWhere = "(NOT(InformationItemType.InformationItemTypeName = N'" +
                                            excludedTypeName + "'))";
                        }
                        else
                        {
                            excludedWhere = excludedWhere + " AND " +
                                            "(NOT(InformationItemType.InformationItemTypeName = N'" +
                                            excludedTypeName + "'))";
                        }
                    }
                }

                if (excludedWhere.Length > 0)
                {
                    // Wrapped in brackets only when at least one non-null type was listed, so an
                    // all-null array adds nothing.
                    excludedWhere = " (" + excludedWhere + ") ";
                }
            }

            return excludedWhere;
        }

        /// <summary>
        /// INcludeds the types where.
        /// </summary>
        /// <returns>days work</returns>
        private string IncludedTypesWhere()
        {
            string whereClause = string.Empty;

            if (includedTypes != null)
            {
                for (int i = 0; i < includedTypes.Length; i++)
                {
                    if (null != includedTypes[i])
                    {
                        string includedTypeName = (includedTypes[i].Name ?? string.Empty).Replace("'", "''");

                        if (whereClause.Length == 0)
                        {
                            whereClause = "(InformationItemType.InformationItemTypeName = N'" + includedTypeName + "')";
                        }
                        else
                        {
                            whereClause = whereClause + " OR " + "(InformationItemType.InformationItemTypeName = N'" +
                                          includedTypeName + "')";
                        }
                    }
                }

                if (whereClause.Length > 0)
                {
                    // Wrapped in brackets only when at least one non-null type was listed, so an
                    // all-null array adds nothing.
                    whereClause = " (" + whereClause + ") ";
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Execute the reader and create an information item object.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="itemIdentifier">The item identifier unique identifier.</param>
        /// <returns>A executed reader and created information item</returns>
        private IInformationItem ExecuteReaderAndCreateInformationItem(SqlCommand cmd, Guid itemIdentifier)
        {
            IInformationItem result = null;
            SqlDataReader reader = da.ExecuteReader(cmd);
            if (!reader.IsClosed)
            {
                if (reader.HasRows)
                {
                    // Only the last row read is kept.
                    while (reader.Read())
                    {
                        InformationItemType informationItemType =
                            CreateInformationItemType(reader.GetGuid(1), reader.GetString(3));
                        // Column order expected from the query: 0 item ID, 1 type Guid, 3 type
                        // name, 4 timestamp. If several rows come back, the last one wins.
                        result = new InformationItem(itemIdentifier, reader.GetString(0), informationItemType);
                        result.TimeStamp = ReaderGetBytes(reader, 4);
                        result.PropertiesPopulated = false;
                        result.SubItemsPopulated = false;
                    }
                }

                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Populate the sub items of an information item
        /// </summary>
        /// <param name="item">
        /// The information item.
        /// </param>
        /// <param name="populationDepthCounter">
        /// The population depth counter.
        /// </param>
        /// <param name="populationDepth">
        /// The population depth.
        /// </param>
        /// <param name="populateProperties">
        /// The populate properties.
        /// </param>
        private void PopulateSubItems(
            IInformationItem item, int populationDepthCounter, int populationDepth, bool populateProperties)
        {
            // The counter is raised before the test below, so a call that starts at 0 treats the
            // start item as level 1.
            populationDepthCounter++;
            bool setsLoaded = LoadInformationItemSignableSets(item);
            LoadInformationItemAssociatedUsers(item);

            // Each level is searched one step past populationDepth, so the caller can tell whether
            // there is more below. For example, with depth 1, the start item and its children get
            // properties. The grandchildren are attached with their signable sets and users, but
            // get no properties and no sub-item search. With depth 0, only the start item gets
            // properties and its children are attached bare.
            if (populationDepthCounter <= (populationDepth + 1))
            {
                // Populate one level too many, so that it is possible to know that there is more to add.
                Dictionary<Guid, IInformationItem> subItemList = new Dictionary<Guid, IInformationItem>();

                FindSubItems(item, subItemList);

                ItemPopulateProperties(populateProperties, item);
                ItemPopulateSubitems(subItemList, item, populationDepthCounter, populationDepth, populateProperties);
            }

            ItemChangeAllSetVersionsToMostRecent(setsLoaded, item);

            item.AcceptLocalChanges();
        }

        /// <summary>
        /// Populates the sub items of an item.
        /// </summary>
        /// <param name="subItemList">The sub item list.</param>
        /// <param name="item">The information item object.</param>
        /// <param name="populationDepthCounter">The population depth counter.</param>
        /// <param name="populationDepth">The population depth.</param>
        /// <param name="populateProperties">if set to <c>true</c> [populate properties].</param>
        private void ItemPopulateSubitems(Dictionary<Guid, IInformationItem> subItemList, IInformationItem item,
            int populationDepthCounter, int populationDepth, bool populateProperties)
        {
            int count = 0;
            foreach (KeyValuePair<Guid, IInformationItem> kvp in subItemList)
            {
                IInformationItem subItem = kvp.Value;
                IInformationItem subitemFromInformationManager = CheckInformationManagerForItem(informationManager, item, subItem);

                PopulateSubItems(subitemFromInformationManager, populationDepthCounter, populationDepth, populateProperties);
                count++;
            }

            item.SubItemsPopulated = true;
            item.AcceptLocalChanges();
        }

        /// <summary>
        /// Item populate properties.
        /// </summary>
        /// <param name="populateProperties">if set to <c>true</c> [populate properties].</param>
        /// <param name="item">The information item object.</param>
        private void ItemPopulateProperties(bool populateProperties, IInformationItem item)
        {
            if (populateProperties && !item.PropertiesPopulated)
            {
                int r = LoadInformationItemProperties(item);
                // An item only counts as populated when loading did not return -1. Root, excluded
                // and non-InformationItem items stay unpopulated and are tried again next time.
                if (r >= 0)
                {
                    item.PropertiesPopulated = true;
                }
            }
        }

        /// <summary>
        /// Item change all the set versions to the most recent.
        /// </summary>
        /// <param name="setsLoaded">if set to <c>true</c> [sets loaded].</param>
        /// <param name="item">The information item object.</param>
        private void ItemChangeAllSetVersionsToMostRecent(bool setsLoaded, IInformationItem item)
        {
            // Set versions are switched to the most recent only when this pass loaded a new
            // signable set.
            if (setsLoaded)
            {
                item.ChangeAllSetVersionsToMostRecent(false);
            }
        }

        /// <summary>
        /// Populates the item properties only.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <returns>True if the properties are population only</returns>
        protected bool PopulatePropertiesOnly(IInformationItem item)
        {
            bool returnCode = false;
            int r = LoadInformationItemProperties(item);
            if (r >= 0)
            {
                returnCode = true;
            }
            else
            {
                returnCode = false;
            }

            return returnCode;
        }

        /// <summary>
        /// Sets the item population status.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        private static void ItemPopulationStatus(IInformationItem item, bool status)
        {
            item.SubItemsPopulated = status;
            item.PropertiesPopulated = status;
        }

        /// <summary>
        /// Checks the information manager for an item.
        /// </summary>
        /// <param name="infoManager">The information manager object.</param>
        /// <param name="item">The information item object.</param>
        /// <param name="subItem">The sub item object.</param>
        /// <returns>Days work</returns>
        private static IInformationItem CheckInformationManagerForItem(IInformationManager infoManager,
            IInformationItem item, IInformationItem subItem)
        {
            // Without a manager, the sub-item is added directly. Otherwise the manager adds it
            // only when the parent has no child with that Guid yet. The instance passed in is
            // always returned.
            if (infoManager == null)
            {
                item.AddItem(subItem);
            }
            else
            {
                IInformationItem result = null;
                if (item.SubItems.Count > 0)
                {
                    result = item.GetItem(subItem.Guid, false);
                }

                if (null == result)
                {
                    infoManager.AddItem(item, subItem);
                }
            }

            return subItem;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        /// <param name="closeWhenfinished">if set to <c>true</c> [close whenfinished].</param>
        protected void CloseConnection(bool closeWhenfinished)
        {
            // Only closes a connection this caller opened. This lets nested calls share an outer
            // caller's connection without closing it early.
            if (closeWhenfinished)
            {
                da.Close();
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <returns>True if a connection was opened.</returns>
        protected bool OpenConnection()
        {
            bool returnCode = false;
            // Returns true only when this call did the opening. The caller passes that result to
            // CloseConnection so that only the opener closes the connection.
            if (!da.IsConnectionOpen())
            {
                if (da.Open())
                {
                    returnCode = true;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Finds the dirty parents.
        /// </summary>
        /// <param name="infoItem">The root information item.</param>
        /// <param name="rootItemGuid">The root item unique identifier.</param>
        /// <returns>A list of dirty parents</returns>
        private IList<IInformationItem> FindDirtyParents(IInformationItem infoItem, Guid rootItemGuid)
        {
            IList<IInformationItem> dirtyParents = new List<IInformationItem>();

            AddDirtyParentsToList(infoItem, dirtyParents, rootItemGuid);

            return dirtyParents;
        }

        /// <summary>
        /// Adds the dirty parents to a list.
        /// </summary>
        /// <param name="infoItem">The information item.</param>
        /// <param name="dirtyParents">The dirty parents.</param>
        /// <param name="rootItemGuid">The root item unique identifier.</param>
        /// <returns>A list of dirty parents</returns>
        private bool AddDirtyParentsToList(IInformationItem infoItem, IList<IInformationItem> dirtyParents,
            Guid rootItemGuid)
        {
            bool result = false;

            if (infoItem != null && infoItem.Parent != null && infoItem.Parent.Guid != rootItemGuid)
            {
                if (infoItem.Parent.IsLocallyDirty)
                {
                    result = true;
                    dirtyParents.Add(infoItem.Parent);
                }

                // This recurses until the parent is the root or there is no parent, so the root is
                // never added. Clean parents are passed over, but the walk still continues above
                // them.
                result |= AddDirtyParentsToList(infoItem.Parent, dirtyParents, rootItemGuid);
            }

            return result;
        }

        /// <summary>
        /// Saves the data check.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        private void SaveDataCheck(IInformationItem infoItem, bool locallyOnly)
        {
            // Items with Persist false are neither saved nor deleted, and their children are not
            // visited either.
            if (infoItem.Persist)
            {
                if (infoItem.IsDeleted == false)
                {
                    SaveItem(infoItem, locallyOnly);
                }
                else
                {
                    DeleteItem(infoItem, locallyOnly);
                }
            }
        }

        /// <summary>
        /// Saves the item.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        private void SaveItem(IInformationItem infoItem, bool locallyOnly)
        {
            if (null != infoItem)
            {
                // The item's type is written first so the item row can refer to it.
                SaveItemType(infoItem.ItemType);
                SaveInformationItem(infoItem, locallyOnly);
                SaveInformationItemProperties(infoItem);
                // Records the signed state as persisted; the next property save uses it to decide
                // whether inserts are still allowed.
                infoItem.WasSignedAtLastPersist = infoItem.IsSigned;

                // Children are visited only in a full save.
                if (locallyOnly == false)
                {
                    foreach (var child in infoItem.SubItems)
                    {
                        IInformationItem childItem = child.Value;
                        SaveDataCheck(childItem, locallyOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        private void DeleteItem(IInformationItem infoItem, bool locallyOnly)
        {
            // Logged before any row is removed.
            LogSaveItem(infoItem);
            // Properties are populated while their rows still exist.
            infoItem.EnsurePropertiesArePopulated();
            int noOfRowsAffected = DeleteInformationItem(infoItem);
            noOfRowsAffected += DeleteInformationItemParentInformation(infoItem);
            DeleteInformationItemProperties(infoItem);
            // Children are removed only in a full delete; a local delete leaves their rows.
            if (locallyOnly == false)
            {
                foreach (KeyValuePair<Guid, IInformationItem> child in infoItem.SubItems)
                {
                    IInformationItem childItem = child.Value;
                    DeleteItem(childItem, locallyOnly);
                }
            }
        }

        /// <summary>
        /// Roots the item children.
        /// </summary>
        /// <param name="rootItem">The root item.</param>
        /// <param name="da">The data adapter.</param>
        /// <returns>Days work</returns>
        protected virtual DataTable RootItemChildren(IInformationItem rootItem, IOBDataAdapter da)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = Jalroren.Properties.Queries.LoadInformationItem;
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@InformationItemParentGUID", rootItem.Guid);
            return da.QueryDT(cmd, true);
        }

        /// <summary>
        /// Items the children.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="da">The data adapter.</param>
        /// <returns>Days work</returns>
        protected static DataTable ItemChildren(IInformationItem parent, IOBDataAdapter da)
        {
            DataTable result = null;
            if ((null != parent) && (parent.Guid != Guid.Empty))
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText =
                    "SELECT InformationItemGUID " +
                    "FROM InformationItemParents " +
                    "WHERE (InformationItemParentGUID=@InformationItemParentGUID)";
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@InformationItemParentGUID", parent.Guid);
                result = da.QueryDT(cmd, true);
            }

            return result;
        }

        /// <summary>
        /// Items the details.
        /// </summary>
        /// <param name="itemGuid">The item unique identifier.</param>
        /// <param name="da">The data adapter.</param>
        /// <returns>Days work</returns>
        protected static DataTable ItemDetails(Guid itemGuid, IOBDataAdapter da)
        {
            DataTable result = null;
            if (itemGuid != Guid.Empty)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText =
                    "SELECT InformationItem.*, InformationItemType.InformationItemTypeName " +
                    "FROM " +
                    "InformationItem INNER JOIN " +
                    "InformationItemType ON InformationItem.InformationItemTypeGUID = InformationItemType.InformationItemTypeGUID " +
                    "WHERE " +
                    "(InformationItem.InformationItemGUID = @InformationItemGUID)";
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@InformationItemGUID", itemGuid);
                result = da.QueryDT(cmd, true);
            }

            return result;
        }

        /// <summary>
        /// Loads the data complete.
        /// </summary>
        /// <param name="informationManager">The information manager.</param>
        /// <param name="rootItem">The root information item.</param>
        /// <param name="counter">The counter.</param>
        /// <returns>Days work</returns>
        private int LoadDataComplete(IInformationManager informationManager, IInformationItem rootItem, int counter)
        {
            int ourCounter = counter;
            if (rootItem != null)
            {
                // Reads the whole tree below rootItem. Each child's properties and signable sets
                // are loaded before going deeper.
                DataTable childTable = ItemChildren(rootItem, da);

                if (childTable != null && childTable.Rows.Count > 0)
                {
                    foreach (DataRow rowChild in childTable.Rows)
                    {
                        // Counts every child row found, even one whose details are missing. For
                        // example, a root with 2 children that each have 1 child returns 4.
                        ourCounter++;
                        DataTable detailsTable =
                            ItemDetails((Guid)rowChild["InformationItemGUID"], da);

                        if (detailsTable != null && detailsTable.Rows.Count > 0)
                        {
                            DataRow rowChildDetails = detailsTable.Rows[0];
                            InformationItemType informationItemType = CreateInformationItemType(rowChildDetails);
                            InformationItem newInformationItem = CreateInformationItem(rowChildDetails,
                                informationItemType, informationManager.AllowLargePropertyPopulationByDefault);
                            LoadInformationItemProperties(newInformationItem);
                            LoadInformationItemSignableSets(newInformationItem);
                            ((InformationItem)newInformationItem).ChangeAllSetVersionsToMostRecent(false);
                            ((InformationItem)newInformationItem).AcceptChanges();
                            ourCounter = LoadDataComplete(informationManager, newInformationItem, ourCounter);
                        }
                    }
                }
            }

            return ourCounter;
        }

        /// <summary>
        /// Loads the information item properties.
        /// </summary>
        /// <param name="item">The information item.</param>
        /// <returns>Days work</returns>
        private int LoadInformationItemProperties(IInformationItem item)
        {
            int propertiesPopulated = -1;
            // Returns -1 for the manager's root item, for an excluded type and for an item that is
            // not an InformationItem. Returns 0 when properties are already populated, and
            // otherwise the number of rows read.
            if (!ItemIsRootItem(item))
            {
                if (item.PropertiesPopulated)
                {
                    propertiesPopulated = 0;
                }
                else if (!TypeIsExcluded(item.ItemType.Guid))
                {
                    InformationItem infoItem = item as InformationItem;

                    if (infoItem != null)
                    {
                        bool forceWritable = infoItem.ForceWritable;
                        // ForceWritable is on while the stored values are set, so properties that
                        // are read-only can still be filled. The earlier value is put back
                        // afterwards.
                        infoItem.ForceWritable = true;
                        DataTypeTableView();

                        LoadInformationItemID(infoItem);

                        propertiesPopulated = InformationItemProperties(infoItem);

                        // A signed item's properties are made read-only only after all values are
                        // loaded.
                        if (infoItem.IsSigned == true)
                        {
                            infoItem.MakeAllPropertiesReadOnly();
                        }

                        // The loaded values are accepted so they do not count as local edits.
                        infoItem.AcceptLocalChanges();
                        infoItem.ForceWritable = forceWritable;
                    }
                }
            }

            return propertiesPopulated;
        }

        /// <summary>
        /// Check if the item is a parent item.
        /// </summary>
        /// <param name="item">The information item.</param>
        /// <returns>True if the item is a parent item or not</returns>
        private bool ItemIsRootItem(IInformationItem item)
        {
            bool result = false;
            if (informationManager != null && item != null)
            {
                if (informationManager.RootItem != null)
                {
                    if (informationManager.RootItem.Guid == item.Guid)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a list of properties associated with the infomation item.
        /// </summary>
        /// <param name="infoItem">The information item.</param>
        /// <returns>setof properties</returns>
        protected virtual int InformationItemProperties(IInformationItem infoItem)
        {
            int propertiesPopulated = 0;
            List<string> tablenames = QuickAccessData(infoItem);
            // Only the tables that QuickAccess lists for this item are queried. An item with no
            // stored values makes no further queries and returns 0.
            if (tablenames.Count > 0)
            {
                if (da.IsConnectionOpen())
                {
                    InformationItemPropertiesReader(tablenames, infoItem, ref propertiesPopulated);
                }
                else
                {
                    if (da.Open())
                    {
                        InformationItemPropertiesReader(tablenames, infoItem, ref propertiesPopulated);
                        da.Close();
                    }
                }
            }

            return propertiesPopulated;
        }

        /// <summary>
        /// Loads all information item properties on an Information item.
        /// </summary>
        /// <param name="infoItem">The information item.</param>
        /// <param name="tableName">List of table names from which to source the properties.</param>
        /// <returns>Loaded informaiton properties</returns>
        protected virtual int InformationItemProperties(IInformationItem infoItem, string tableName)
        {
            int propertiesPopulated = 0;
            List<string> tablenames = new List<string>();
            tablenames.Add(tableName);
            if (tablenames.Count > 0)
            {
                if (da.IsConnectionOpen())
                {
                    InformationItemPropertiesReader(tablenames, infoItem, ref propertiesPopulated);
                }
                else
                {
                    if (da.Open())
                    {
                        InformationItemPropertiesReader(tablenames, infoItem, ref propertiesPopulated);
                        da.Close();
                    }
                }
            }

            return propertiesPopulated;
        }

        /// <summary>
        /// Infomation item properties reader.
        /// </summary>
        /// <param name="tablenames">List of table names.</param>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="propertiesPopulated">The properties populated count.</param>
        private void InformationItemPropertiesReader(List<string> tablenames, IInformationItem infoItem,
            ref int propertiesPopulated)
        {
            foreach (string tablename in tablenames)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                SelectPropertyCmd(cmd, tablename, infoItem.Guid);
                DataTable queryDT = da.QueryDT(cmd, true);
                if (null != queryDT)
                {
                    foreach (DataRow dataRow in queryDT.Rows)
                    {
                        // This counts rows read, not values set. Skipped large values and XML that
                        // is not a string still count.
                        propertiesPopulated++;
                        // XML is stored as text and turned back into an XmlDocument here. A
                        // non-string value gives null and is not set.
                        if (StringUtilities.StrEq(tablename, "dt_xml"))
                        {
                            XmlDocument actualValue = ConvertToXmlDocument(dataRow["myValue"]);
                            if (actualValue != null)
                            {
                                infoItem.SetValue(dataRow["Name"].ToString(), actualValue);
                            }
                        }
                        else
                        {
                            if (infoItem.AllowLargePropertyPopulation)
                            {
                                infoItem.SetValue(dataRow["Name"].ToString(), dataRow["myValue"]);
                            }
                            else
                            {
                                // This size check applies only to dt_varbinaryMax. Values from
                                // every other table load whatever their size.
                                if (StringUtilities.StrEq(tablename, "dt_varbinaryMax"))
                                {
                                    // Null and DBNull pass, as does a byte array of at most
                                    // LargePropertyThresholdBytes. For example, 1000 bytes is set
                                    // and 1001 bytes is skipped. A skipped value still adds to
                                    // propertiesPopulated.
                                    if (dataRow["myValue"] == null || dataRow["myValue"] == DBNull.Value ||
                                        ((byte[])dataRow["myValue"]).Length <= LargePropertyThresholdBytes)
                                    {
                                        infoItem.SetValue(dataRow["Name"].ToString(), dataRow["myValue"]);
                                    }
                                }
                                else
                                {
                                    infoItem.SetValue(dataRow["Name"].ToString(), dataRow["myValue"]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Quick access data.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <returns>Days wok</returns>
        private List<string> QuickAccessData(IInformationItem infoItem)
        {
            List<string> list = new List<string>();

            if (infoItem.Guid != Guid.Empty)
            {
                SqlCommand cmdQuick = new SqlCommand();
                cmdQuick.CommandType = CommandType.Text;
                cmdQuick.CommandText =
                    "select DISTINCT TableName from [QuickAccess] where InformationItemGUID=@InformationItemGUID";
                cmdQuick.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);

                if (da.IsConnectionOpen())
                {
                    QuickAccessDataReader(list, cmdQuick, da);
                }
                else
                {
                    if (da.Open())
                    {
                        QuickAccessDataReader(list, cmdQuick, da);
                        da.Close();
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Quick access data reader.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="cmdQuick">The command quick.</param>
        /// <param name="da">The data adapter.</param>
        private static void QuickAccessDataReader(List<string> list,SqlCommand cmdQuick, IOBDataAdapter da)
        {
            SqlDataReader queryResults = da.ExecuteReader(cmdQuick);
            if (queryResults != null)
            {
                if (!queryResults.IsClosed && queryResults.HasRows)
                {
                    while (queryResults.Read())
                    {
                        string tableName = queryResults.GetString(0);
                        list.Add(tableName);
                    }
                }

                // The reader is closed here whether or not it returned rows.
                if (!queryResults.IsClosed)
                {
                    queryResults.Close();
                }
            }
        }

        /// <summary>
        /// Selects the property command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="itemGuid">The item unique identifier.</param>
        protected virtual void SelectPropertyCmd(DbCommand cmd, string tableName, Guid itemGuid)
        {
            if (cmd is SqlCommand)
            {
                SqlCommand sqlCmd = cmd as SqlCommand;
                // Parameters are cleared so the same command can be reused for each table. A
                // command that is not a SqlCommand is left unchanged.
                sqlCmd.Parameters.Clear();
                sqlCmd.CommandText =
                    "SELECT id, myValue, Name" +
                    " FROM " + tableName +
                    " WHERE (InformationItemGUID = @InformationItemGUID)";
                sqlCmd.Parameters.AddWithValue("@InformationItemGUID", itemGuid);
            }
        }

        /// <summary>
        /// Converts to XmlDocument.
        /// </summary>
        /// <param name="o">The object to convert.</param>
        /// <returns>NYD</returns>
        protected static XmlDocument ConvertToXmlDocument(object o)
        {
            // Only a string input produces a document. If LoadXml fails, the message goes to the
            // console and the empty document is still returned, not null.
            XmlDocument doc = null;
            string xml = o as string;
            if (xml != null)
            {
                doc = new XmlDocument();
                try
                {
                    doc.LoadXml(xml);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            return doc;
        }

        /// <summary>
        /// Creates information item.
        /// </summary>
        /// <param name="row">The data row.</param>
        /// <param name="tmpItemType">Type of the temp item.</param>
        /// <param name="allowLargePropertiesByDefault">if set to <c>true</c> [allow large properties by default].</param>
        /// <returns>A created information item</returns>
        private static InformationItem CreateInformationItem(DataRow row, InformationItemType tmpItemType,
            bool allowLargePropertiesByDefault)
        {
            Guid informationItemGuid = (Guid)row["InformationItemGUID"];
            // "as" casts: a DBNull ID or timestamp becomes null instead of throwing.
            string informationItemId = row["InformationItemID"] as string;
            byte[] informationItemTimeStamp = row["InformationItemTimeStamp"] as byte[];

            return new InformationItem(informationItemGuid, informationItemId, tmpItemType)
                       {
                           TimeStamp = informationItemTimeStamp,
                           PropertiesPopulated = false,
                           SubItemsPopulated = false,
                           AllowLargePropertyPopulation = allowLargePropertiesByDefault
                       };
        }

        /// <summary>
        /// Creates an information item type.
        /// </summary>
        /// <param name="informationItemTypeGUID">The information item type unique identifier.</param>
        /// <param name="informationItemTypeName">Name of the information item type.</param>
        /// <returns>A created information item type</returns>
        protected static InformationItemType CreateInformationItemType(Guid informationItemTypeGUID, string informationItemTypeName)
        {
            IInformationManager item = InformationManager.GetInstance();

            InformationItemType newInformationItemType = null;
            if (null != item)
            {
                // A type the provider already knows is reused, and the name read from the database
                // is ignored. An unknown Guid is added to the provider.
                newInformationItemType =
                    item.InformationTypeProvider.GetInformationItemType(informationItemTypeGUID) as
                    InformationItemType;
                if (null == newInformationItemType)
                {
                    newInformationItemType = new InformationItemType(informationItemTypeGUID, informationItemTypeName);
                    item.InformationTypeProvider.AddInformationItemType(newInformationItemType);
                    newInformationItemType.AcceptChanges();
                }
            }
            else
            {
                newInformationItemType = new InformationItemType(informationItemTypeGUID, informationItemTypeName);
            }

            return newInformationItemType;
        }

        /// <summary>
        /// Creates an information item type.
        /// </summary>
        /// <param name="row">The data row.</param>
        /// <returns>A created information item type</returns>
        private static InformationItemType CreateInformationItemType(DataRow row)
        {
            Guid informationItemTypeGUID = (Guid)row["InformationItemTypeGUID"];
            // Direct casts: a DBNull in either column throws InvalidCastException.
            string informationItemTypeName = (string)row["InformationItemTypeName"];
            InformationItemType newInformationItemType =
                CreateInformationItemType(informationItemTypeGUID, informationItemTypeName);
            newInformationItemType.AcceptChanges();

            return newInformationItemType;
        }

        /// <summary>
        /// Infomation item is in database.
        /// </summary>
        /// <param name="item">The information item object.</param>
        /// <returns>True if the information item belongs to the database</returns>
        protected virtual bool InformationItemIsInDatabase(IInformationItem item)
        {
            bool returnCode = false;
            SqlDataReader reader = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = Jalroren.Properties.Queries.LoadInformationItemByGUID; 
            cmd.Parameters.AddWithValue("@InformationItemGUID", item.Guid);

            // The item is in the database when the query returns any row. The connection is closed
            // afterwards only when it was opened here.
            if (da.IsConnectionOpen())
            {
                reader = da.ExecuteReader(cmd);
                if (null != reader)
                {
                    if (!reader.IsClosed)
                    {
                        if (reader.HasRows)
                        {
                            returnCode = true;
                        }

                        reader.Close();
                    }
                }
            }
            else
            {
                if (da.Open())
                {
                    reader = da.ExecuteReader(cmd);
                    if (null != reader)
                    {
                        if (!reader.IsClosed)
                        {
                            if (reader.HasRows)
                            {
                                returnCode = true;
                            }

                            reader.Close();
                        }
                    }

                    da.Close();
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Loads the information item type.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <returns>A loaed information item type</returns>
        protected virtual InformationItemType LoadInformationItemType(IInformationItemType itemType)
        {
            InformationItemType returnType = null;
            if (itemType.Guid != Guid.Empty)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = Jalroren.Properties.Queries.LoadInformationItemType;
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@InformationItemTypeGUID", itemType.Guid);
                SqlDataReader reader = da.ExecuteReader(cmd);

                if (null != reader)
                {
                    if (!reader.IsClosed)
                    {
                        // When several rows match, the last one read is returned; an empty type
                        // Guid gives null without a query.
                        while (reader.Read())
                        {
                            returnType = new InformationItemType(
                                reader.GetGuid(0),
                                reader.GetString(1));
                            returnType.TimeStamp = ReaderGetBytes(reader, 2);
                        }

                        reader.Close();
                    }
                }
            }

            return returnType;
        }

        /// <summary>
        /// Deletes the information item properties.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <returns>Days work (property deleting)</returns>
        protected virtual int DeleteInformationItemProperties(IInformationItem infoItem)
        {
            int rowsDeleted = 0;
            SqlCommand cmd = null;

            // Deletes from every table that QuickAccess lists for the item.
            List<string> tableList = QuickAccessData(infoItem);
            if (tableList != null)
            {
                foreach (string table in tableList)
                {
                    cmd = new SqlCommand();
                    cmd.CommandText = "DELETE FROM " + table + " WHERE InformationItemGUID=@InformationItemGUID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
                    cmd.CommandType = CommandType.Text;
                    rowsDeleted += da.ExecuteNonQuery(cmd);
                }
            }

            return rowsDeleted;
        }

        /// <summary>
        /// Saves the information item properties.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <returns>Days work (property saving)</returns>
        protected virtual int SaveInformationItemProperties(IInformationItem infoItem)
        {
            int noOfRowsAffected = 0;

            SqlCommand cmd = null;
            IList<string> itemsToRemove = new List<string>();

            foreach (KeyValuePair<string, IItemProperty> kvp in infoItem.Properties)
            {
                IItemProperty prop = kvp.Value;
                if (prop.Persist)
                {
                    if (prop.IsDirty && (prop.ValueType != null))
                    {
                        string tableName = PropertyTableName(prop.ValueType);
                        cmd = null;

                        // see if this property currently exists in the database
                        ItemProperty itemProperty = LoadInformationItemProperty(infoItem, tableName, prop.Name);

                        // No stored row exists for this property, so this is an insert. An item
                        // that is signed now and was signed at its last persist gets no new
                        // properties; one that has just been signed still gets them. A null value
                        // is never inserted.
                        if (itemProperty == null)
                        {
                            // insert
                            if (infoItem.IsSigned && infoItem.WasSignedAtLastPersist)
                            {
                                // Do not allow a property insertion on a signed item (except if the item was unsigned at last save)
                                if (OBLogger.LogSeverityLevel < 1)
                                {
                                    OBLogger.WriteOBLog("DataLayer cannot create property for signed item",
                                        "New property: " + prop.Name + "=" + prop.Value, 0);
                                }
                            }
                            else if (prop.Value != null)
                            {
                                cmd = InsertPropertyCmd(infoItem, prop, tableName, this.SessionID);
                            }
                        }
                        else
                        {
                            // update
                            if (itemProperty.IsReadOnly == true)
                            {
                                // A stored property is read-only whenever the item is signed,
                                // because LoadInformationItemProperty copies IsSigned into
                                // IsReadOnly. Such a property is neither updated nor deleted; the
                                // attempt is only logged, and only below severity level 1.
                                if (OBLogger.LogSeverityLevel < 1)
                                {
                                    // Do not allow a property update on a signed item
                                    if (prop.IsDeleted || prop.Value == null)
                                    {
                                        OBLogger.WriteOBLog("DataLayer cannot delete readonly property",
                                            "Existing property: " + itemProperty.Name + "=" + itemProperty.Value +
                                            " - cannot be deleted", 0);
                                    }
                                    else
                                    {
                                        OBLogger.WriteOBLog("DataLayer cannot save readonly property",
                                            "Existing property: " + itemProperty.Name + "=" + itemProperty.Value +
                                            " - cannot overwrite with: " + prop.Name + "=" + prop.Value, 0);
                                    }
                                }
                            }
                            else
                            {
                                // The stored property is writable, so a deleted or null value
                                // removes the row, and any other value overwrites it.
                                if (prop.IsDeleted || prop.Value == null)
                                {
                                    cmd = DeletePropertyCmd(infoItem, prop, tableName);
                                }
                                else
                                {
                                    cmd = UpdatePropertyCmd(infoItem, prop, tableName, this.SessionID);
                                }
                            }
                        }

                        if (null != cmd)
                        {
                            cmd.CommandType = CommandType.Text;
                            noOfRowsAffected = da.ExecuteNonQuery(cmd);
                        }

                        if (prop.IsDeleted)
                        {
                            // Remove item from properties collection
                            itemsToRemove.Add(prop.Name);
                        }

                        // The property is accepted even when no command ran, for example when a
                        // signed item blocked the write. The blocked change is not kept dirty.
                        prop.AcceptChanges();
                    }
                }
            }

            // Deleted properties are removed only after the loop, because removing from
            // infoItem.Properties while enumerating it would throw.
            foreach (string itemName in itemsToRemove)
            {
                infoItem.Properties.Remove(itemName);
            }

            return noOfRowsAffected;
        }

        /// <summary>
        /// Updates the property command.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="prop">The property.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sessionID">The session unique identifier.</param>
        /// <returns>A updated property command</returns>
        private static SqlCommand UpdatePropertyCmd(IInformationItem infoItem, IItemProperty prop, string tableName, Guid sessionID)
        {
            SqlCommand updatePropertyCmd = null;
            // A deleted property yields null, so nothing runs.
            if (!prop.IsDeleted)
            {
                updatePropertyCmd = new SqlCommand();
                updatePropertyCmd.CommandText =
                    "UPDATE " + tableName + " SET myValue = @myValue, SessionID=@SessionID " +
                    " WHERE (InformationItemGUID = @ItemGUID) AND (Name = @Name)";

                // XmlDocument values are stored as their serialised text.
                if (prop.Value is XmlDocument)
                {
                    updatePropertyCmd.Parameters.AddWithValue("@myValue", XmlString(prop.Value as XmlDocument));
                }
                else
                {
                    updatePropertyCmd.Parameters.AddWithValue("@myValue", prop.Value);
                }

                updatePropertyCmd.Parameters.AddWithValue("@Name", prop.Name);
                updatePropertyCmd.Parameters.AddWithValue("@ItemGUID", infoItem.Guid);
                updatePropertyCmd.Parameters.AddWithValue("@SessionID", sessionID);
            }

            return updatePropertyCmd;
        }

        /// <summary>
        /// Deletes the property command.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="prop">The property.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>A deleted property command</returns>
        private static SqlCommand DeletePropertyCmd(IInformationItem infoItem, IItemProperty prop, string tableName)
        {
            SqlCommand deletePropertyCmd = null;
            // A command is built only for a deleted property or a null value.
            if (prop.IsDeleted || null == prop.Value)
            {
                deletePropertyCmd = new SqlCommand();
                deletePropertyCmd.CommandText =
                    "DELETE FROM " + tableName +
                    " WHERE (InformationItemGUID = @ItemGUID) AND (Name = @Name)";
                deletePropertyCmd.Parameters.AddWithValue("@Name", prop.Name);
                deletePropertyCmd.Parameters.AddWithValue("@ItemGUID", infoItem.Guid);
            }

            return deletePropertyCmd;
        }

        /// <summary>
        /// Inserts the property command.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="prop">The property.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sessionID">The session unique identifier.</param>
        /// <returns>A inserted property command</returns>
        private static SqlCommand InsertPropertyCmd(IInformationItem infoItem, IItemProperty prop, string tableName, Guid sessionID)
        {
            SqlCommand insertPropertyCmd = null;
            if (!prop.IsDeleted)
            {
                insertPropertyCmd = new SqlCommand();
                insertPropertyCmd.CommandType = CommandType.Text;
                insertPropertyCmd.CommandText =
                    "insert into " + tableName +
                    " (myValue, Name, InformationItemGUID, SessionID) values " +
                    "(@myValue, @Name, @ItemGUID, @SessionID)";
                insertPropertyCmd.Parameters.Clear();

                if (prop.Value is XmlDocument)
                {
                    insertPropertyCmd.Parameters.AddWithValue("@myValue", XmlString(prop.Value as XmlDocument));
                }
                else if (prop.Value is DateTime)
                {
                    // DateTime values are clamped here; UpdatePropertyCmd passes them on
                    // unchanged.
                    insertPropertyCmd.Parameters.AddWithValue("@myValue", SqlServerTime((DateTime)prop.Value));
                }
                else
                {
                    insertPropertyCmd.Parameters.AddWithValue("@myValue", prop.Value);
                }

                insertPropertyCmd.Parameters.AddWithValue("@Name", prop.Name);
                insertPropertyCmd.Parameters.AddWithValue("@ItemGUID", infoItem.Guid);
                insertPropertyCmd.Parameters.AddWithValue("@SessionID", sessionID);
            }

            return insertPropertyCmd;
        }

        /// <summary>
        /// Calculates the server time.
        /// </summary>
        /// <param name="anyTime">Any current specified time.</param>
        /// <returns>A calculated SQL server time</returns>
        protected static DateTime SqlServerTime(DateTime anyTime)
        {
            // These bounds match the SQL Server datetime range of years 1753 to 9999. For example,
            // DateTime.MinValue becomes 1753-01-01 12:00:00, and 9999-12-31 23:00 becomes
            // 9999-12-31 11:59:59.
            DateTime sqlMinDateTime = new DateTime(1753, 01, 01, 12, 00, 00);
            DateTime sqlMaxDateTime = new DateTime(9999, 12, 31, 11, 59, 59);
            if (anyTime < sqlMinDateTime)
            {
                anyTime = sqlMinDateTime;
            }
            else if (anyTime > sqlMaxDateTime)
            {
                anyTime = sqlMaxDateTime;
            }

            return anyTime;
        }

        /// <summary>
        /// Gets the XML string.
        /// </summary>
        /// <param name="doc">The XML document.</param>
        /// <returns>A XML string</returns>
        protected static string XmlString(XmlDocument doc)
        {
            string returnResult = string.Empty;
            if (doc != null)
            {
                MemoryStream xmlStream = new MemoryStream();
                doc.Save(xmlStream);
                // Save leaves the stream at its end, so it is rewound before reading. A null
                // document gives an empty string.
                xmlStream.Position = 0;
                StreamReader xmlReader = new StreamReader(xmlStream);
                returnResult = xmlReader.ReadToEnd();
                xmlReader.Close();
            }

            return returnResult;
        }

        /// <summary>
        /// Loads the infomation item property.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>A loaded infomation item property</returns>
        protected virtual ItemProperty LoadInformationItemProperty(IInformationItem infoItem, string tableName, string propertyName)
        {
            ItemProperty returnProperty = null;
            // Under BatchSave no lookup is made and null is returned, so every dirty property
            // becomes an insert.
            if (!BatchSave)
            {
                bool infoItemIsSigned = infoItem.IsSigned;
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "SELECT id, myValue, Name, InformationItemGUID, TimeStamp" +
                    " FROM " + tableName +
                    " WHERE (InformationItemGUID = @InformationItemGUID) AND (Name = @Name)";
                cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
                cmd.Parameters.AddWithValue("@Name", propertyName);
                SqlDataReader queryResults = da.ExecuteReader(cmd);

                if (queryResults != null)
                {
                    if (!queryResults.IsClosed)
                    {
                        if (queryResults.HasRows)
                        {
                            // When several rows match, the last one read is returned.
                            while (queryResults.Read())
                            {
                                returnProperty = new ItemProperty();
                                returnProperty.Value = queryResults.GetValue(1);
                                returnProperty.Name = queryResults.GetString(2);
                                // Read-only follows the item's current signed state, not anything
                                // stored with the row.
                                returnProperty.IsReadOnly = infoItemIsSigned;
                            }
                        }

                        queryResults.Close();
                    }
                }
            }

            return returnProperty;
        }

        /// <summary>
        /// Deletes the information item.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <returns>Days work</returns>
        protected virtual int DeleteInformationItem(IInformationItem infoItem)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "DELETE FROM InformationItem WHERE InformationItemGUID = @InformationItemGUID";
            cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
            return da.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Deletes the information item parent information.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <returns>Days work</returns>
        protected virtual int DeleteInformationItemParentInformation(IInformationItem infoItem)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText =
                "DELETE FROM InformationItemParents WHERE InformationItemGUID = @InformationItemGUID";
            cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
            return da.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Saves the information item.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="locallyOnly">if set to <c>true</c> [locally only].</param>
        protected virtual void SaveInformationItem(IInformationItem infoItem, bool locallyOnly)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;

            // A local save also writes items that are only locally dirty; a full save writes only
            // items marked dirty.
            bool locallyDirty = locallyOnly && infoItem.IsLocallyDirty;
            if (infoItem.IsDirty || locallyDirty)
            {
                // The save or delete is logged before the row is written.
                LogSaveItem(infoItem);
                // BatchSave always inserts, without checking whether the row already exists.
                if (InformationItemIsInDatabase(infoItem) && !BatchSave)
                {
                    cmd.CommandText =
                        Jalroren.Properties.Queries.UpdateInformationItem;
                    cmd.Parameters.AddWithValue("@ID", infoItem.ID);
                    cmd.Parameters.AddWithValue("@TypeGUID", infoItem.ItemType.Guid);
                    cmd.Parameters.AddWithValue("@ItemGUID", infoItem.Guid);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                }
                else
                {
                    cmd.CommandText =
                        Jalroren.Properties.Queries.InsertInformationItem;
                    cmd.Parameters.AddWithValue("@GUID", infoItem.Guid);
                    cmd.Parameters.AddWithValue("@ID", infoItem.ID);
                    cmd.Parameters.AddWithValue("@TypeGUID", infoItem.ItemType.Guid);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                }

                // Timestamp, users, signable sets and parent link are written only when the item
                // row itself changed. A zero row count skips all four.
                if (da.ExecuteNonQuery(cmd) > 0)
                {
                    // The timestamp is read back after the write so the item holds the stored row
                    // version.
                    SetInformationItemTimestamp(infoItem);
                    SaveInformationItemUsers(infoItem);
                    SaveSignableSetsOfInformationItem(infoItem, locallyOnly);
                    SaveInformationItemParent(infoItem);
                }
            }
        }

        /// <summary>
        /// Sets the information item timestamp.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        private void SetInformationItemTimestamp(IInformationItem infoItem)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SELECT InformationItemTimeStamp FROM " + "InformationItem WHERE " +
                              "(InformationItemGUID LIKE @GUID)";
            cmd.Parameters.AddWithValue("@GUID", infoItem.Guid);

            if (da.IsConnectionOpen())
            {
                TimeStampAsByteArray(cmd, infoItem);
            }
            else
            {
                if (da.Open())
                {
                    TimeStampAsByteArray(cmd, infoItem);
                    da.Close();
                }
            }
        }

        /// <summary>
        /// Times the stamp as a byte array.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="infoItem">The information item object.</param>
        private void TimeStampAsByteArray(SqlCommand cmd, IInformationItem infoItem)
        {
            SqlDataReader reader = da.ExecuteReader(cmd);
            if (!reader.IsClosed)
            {
                while (reader.Read())
                {
                    infoItem.TimeStamp = ReaderGetBytes(reader, 0);
                }

                reader.Close();
            }
        }

        /// <summary>
        /// Saves the information item users.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        protected void SaveInformationItemUsers(IInformationItem infoItem)
        {
            // The session id is set on the shared helper before the user lists are compared and
            // written.
            DataLayerAssociatedUser.SessionID = this.SessionID;

            // calculate delta between instance lists on items and the db 
            var deleteItems = DataLayerAssociatedUser.DeletedUsers(infoItem.AssociatedUsersList);
            // Removed users are deleted before new ones are added.
            var addItems = DataLayerAssociatedUser.AddedUsers(infoItem.AssociatedUsersList);

            // delete
            DataLayerAssociatedUser.DeleteUsers(infoItem, deleteItems, da);

            // add
            DataLayerAssociatedUser.AddUsers(infoItem, addItems, da);
        }

        /// <summary>
        /// Saves the information item parent object.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        protected virtual void SaveInformationItemParent(IInformationItem infoItem)
        {
            bool anotherParentExistsForItem;
            // A parent link is written only when the item has a parent, does not belong to a
            // signable set, and has no row linking it to its current parent yet.
            if (!InformationItemParentInfoAvailable(infoItem, out anotherParentExistsForItem) && null != infoItem.Parent && null == infoItem.SignableSetBelongedTo)
            {
                // If the item has a link to a different parent, that link is updated, which moves
                // the item; otherwise a new link is inserted.
                if (anotherParentExistsForItem)
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = Jalroren.Properties.Queries.UpdateInformationItemParent;
                    cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
                    cmd.Parameters.AddWithValue("@InformationItemParentGUID", infoItem.Parent.Guid);
                    da.ExecuteNonQuery(cmd);
                }
                else
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = Jalroren.Properties.Queries.InsertInformationItemParent;
                    cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
                    cmd.Parameters.AddWithValue("@InformationItemParentGUID", infoItem.Parent.Guid);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                    da.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Infomation item parent the info available.
        /// </summary>
        /// <param name="infoItem">The information item object.</param>
        /// <param name="anotherParentExistsForItem">if set to <c>true</c> [another parent exists for item].</param>
        /// <returns>True if an informaiton item parent object is available</returns>
        protected virtual bool InformationItemParentInfoAvailable(IInformationItem infoItem,
            out bool anotherParentExistsForItem)
        {
            bool returnCode = false;
            anotherParentExistsForItem = false;
            if (null != infoItem.Parent)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = Jalroren.Properties.Queries.InformationItemParentInfo;
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@InformationItemGUID", infoItem.Guid);
                cmd.Parameters.AddWithValue("@InformationItemParentGUID", infoItem.Parent.Guid);
                SqlDataReader reader = da.ExecuteReader(cmd);
                if (null != reader)
                {
                    if (!reader.IsClosed)
                    {
                        while (reader.Read())
                        {
                            // A row for the current parent sets the return value. Any other parent
                            // row sets the out flag instead. Both can be true when there are
                            // several rows.
                            if (((Guid)reader["InformationItemParentGUID"]) == infoItem.Parent.Guid)
                            {
                                returnCode = true;
                            }
                            else
                            {
                                anotherParentExistsForItem = true;
                            }
                        }

                        reader.Close();
                    }
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Converts the data of a specified field range to an array
        /// </summary>
        /// <param name="rdr">The data source.</param>
        /// <param name="index">The item index</param>
        /// <returns>NYD</returns>
        private static byte[] ReaderGetBytes(SqlDataReader rdr, int index)
        {
            byte[] returnArray = null;
            // An index past the last column, or a DBNull value, returns null without reading.
            if ((index >= rdr.FieldCount) || (rdr.IsDBNull(index)))
            {
                // null.  early.
            }
            else
            {
                // The first GetBytes with a null buffer only returns the length, which sizes the
                // array. Read errors are logged and do not throw.
                try
                {
                    // Determine the size of the BLOB.  Note the value
                    // there is no actual data being transferred here.
                    long size = rdr.GetBytes(index, 0, null, 0, 0);

                    // Create the array to hold the BLOB.  NOTE: this is
                    // why using SqlClient may NOT be suitable.  Large
                    // BLOBs will use large amounts of memory.
                    returnArray = new byte[size];

                    // Read the entire BLOB into our array.
                    rdr.GetBytes(index, 0, returnArray, 0, returnArray.Length);
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("DataLayer - ReaderGetBytes", e.Message, -2);
                }
            }

            return returnArray;
        }

        /// <summary>
        /// Saves the type of the item.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        protected virtual void SaveItemType(IInformationItemType itemType)
        {
            if (itemType.IsDirty)
            {
                SqlCommand cmd = null;
                InformationItemType existingType = LoadInformationItemType(itemType);

                // An unknown type is inserted. A known type whose name differs (by StrEq) is
                // renamed, and a known type with the same name needs no write.
                if (existingType == null)
                {
                    cmd = new SqlCommand();
                    cmd.CommandText =
                        "INSERT INTO InformationItemType (InformationItemTypeGUID, InformationItemTypeName, SessionID) values (@GUID, @Name, @SessionID)";
                    cmd.Parameters.AddWithValue("@GUID", itemType.Guid);
                    cmd.Parameters.AddWithValue("@Name", itemType.Name);
                    cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                }
                else
                {
                    if (!StringUtilities.StrEq(itemType.Name, existingType.Name))
                    {
                        cmd = new SqlCommand();
                        cmd.CommandText =
                            "UPDATE InformationItemType SET InformationItemTypeName = @Name, SessionID=@SessionID WHERE InformationItemTypeGUID=@GUID";
                        cmd.Parameters.AddWithValue("@GUID", itemType.Guid);
                        cmd.Parameters.AddWithValue("@Name", itemType.Name);
                        cmd.Parameters.AddWithValue("@SessionID", this.SessionID);
                    }
                }

                if (null != cmd)
                {
                    cmd.CommandType = CommandType.Text;
                    // After a write, the type's timestamp is read back from the stored row.
                    if (da.ExecuteNonQuery(cmd) > 0)
                    {
                        existingType = LoadInformationItemType(itemType);
                        if (null != existingType)
                        {
                            itemType.TimeStamp = existingType.TimeStamp;
                        }
                    }
                }
                else
                {
                    // Nothing needed writing, so only the local dirty state is cleared.
                    itemType.AcceptLocalChanges();
                }
            }
        }

        /// <summary>
        /// Names of the table.
        /// </summary>
        /// <param name="t">The object.</param>
        /// <returns>Name of the tables</returns>
        protected string PropertyTableName(System.Type t)
        {
            // Used when the type is null or has no DataTypes row. In the unmapped case the type's
            // full name is also written to the console.
            string returnValue = "dt_nvarCharMax";
            DataTypeTableView();
            if (t != null)
            {
                // FindRows searches the DataTypeName sort set in DataTypeTableView.
                DataRowView[] row = dataTypeView.FindRows(t.FullName);
                if (row.Length == 0)
                {
                    Console.WriteLine(t.FullName);
                }
                else
                {
                    returnValue = row[0]["TableName"].ToString();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Datases the types table view.
        /// </summary>
        protected virtual void DataTypeTableView()
        {
            // The DataTypes table is read once per instance and kept until Dispose.
            if (null == dataTypeView)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "select * from DataTypes";
                cmd.CommandType = CommandType.Text;
                DataTable dataTypeTable = da.QueryDT(cmd, true);
                dataTypeView = new DataView(dataTypeTable);
                // Sort is set only when the column exists; Find and FindRows need it.
                if (dataTypeTable.Columns.Contains("DataTypeName"))
                {
                    dataTypeView.Sort = "DataTypeName";
                }
            }
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!this.disposed)
                {
                    if (null != da)
                    {
                        ((OBDA)da).Dispose();
                        da = null;
                    }

                    if (dataTypeView != null)
                    {
                        dataTypeView.Dispose();
                        dataTypeView = null;
                    }
                }

                // Marked disposed even on a repeat call; the cleanup above runs only once.
                disposed = true;
            }
        }

        /// <summary>
        /// Gets the information item by unique identifier.
        /// </summary>
        /// <param name="itemIdentifier">The item identifier Unique identifier.</param>
        /// <param name="populateProperties">True if all properties are to be populated.</param>
        /// <param name="populationDepth">The population depth.</param>
        /// <returns>Item requested or null if no matching item on the specified path.</returns>
        public virtual IInformationItem InformationItemByGuid(Guid itemIdentifier, bool populateProperties,
            int populationDepth)
        {
            lock (LockObject)
            {
                IInformationItem tmpitem = null;
                InitInformationManager();
                tmpitem = RetrieveItemFromDatabase(itemIdentifier, populationDepth);

                // Properties are loaded after the item has been placed in the tree.
                if (populateProperties && tmpitem != null)
                {
                    PopulatePropertiesOnly(tmpitem);
                }

                return tmpitem;
            }
        }
    }
}
