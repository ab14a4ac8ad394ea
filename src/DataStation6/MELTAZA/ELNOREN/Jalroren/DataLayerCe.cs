/*
 * Stores and loads information items in a SQL Server Compact database by overriding the base data
 * layer's hooks. It covers creating the database file, item rows, parent links, typed property
 * values, item types, and signable sets with their signatures. Most operations build a
 * SqlCeCommand and pass it to the shared DataAdapter, which supplies the connection and leaves any
 * failure text in LastError. Keyed lookups instead open TableDirect commands on the raw
 * SqlCeConnection and restrict them to one GUID through an index range. Property values live one
 * row per value in per-type tables such as dt_int or dt_datetime, keyed by InformationItemGUID and
 * Name; the table names come from the DataTypes table and are cached on first use. Saving an item
 * writes its InformationItem row first, then ContinueSave handles the timestamp, users, signable
 * sets and parent link, and the idxItemGUID indexes the TableDirect seeks depend on are created by
 * DataBaseMaintenance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren.Properties;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Many of the TableDirect-based members work only when DataAdapter.Connection is an
    /// SQLServerCEConn; with any other connection they skip the query and return false, null or
    /// their input unchanged.
    /// </summary>
    public class DataLayerCe : DataLayer
    {
        /// <summary>
        /// Fixed password used by the two-argument constructor when it initialises the adapter and
        /// by CreateDB when it creates a new file, so a database created here matches that
        /// constructor.
        /// </summary>
        private const string MY_CE_CENNECTION_PW = "<ce-database-password>";
        /// <summary>
        /// Cache of property table names filled by QuickAccessData from DataTypes; null means not
        /// yet read, and once filled it is not re-read for the life of this instance.
        /// </summary>
        private List<string> dataTypesTableNames = null;

        /// <summary>
        /// Does no adapter setup beyond the base constructor; the other two constructors chain here
        /// and then initialise the adapter for the sqlce system.
        /// </summary>
        public DataLayerCe() : base()
        {
        }

        public DataLayerCe(string serverName, string databaseName)
            : this()
        {
            // Configures the adapter for the sqlce system with the class password, which suits
            // database files produced by CreateDB.
            this.DataAdapter.InitObDataAdapter(DbmsSys.sqlce.ToString(), serverName, databaseName, string.Empty, MY_CE_CENNECTION_PW);
        }

        public DataLayerCe(string serverName, string databaseName, string pwd)
            : this()
        {
            // Same as the two-argument form, except that the caller's password is passed to the
            // adapter instead of the class password.
            this.DataAdapter.InitObDataAdapter(DbmsSys.sqlce.ToString(), serverName, databaseName, string.Empty, pwd);
        }

        public override bool CreateDB()
        {
            var scc = new SqlCeCreate();
            // The file path is the adapter's DbSource joined to DbName by Path.Combine, e.g.
            // "C:\data" and "store.sdf" give "C:\data\store.sdf".
            var dbName = Path.Combine(this.DataAdapter.DbSource, this.DataAdapter.DbName);
            // The class password is used here even when the instance was constructed with a
            // caller-supplied password.
            return scc.NewDatabase(dbName, MY_CE_CENNECTION_PW, true);
        }

        /// <summary>
        /// Ensures that the item GUID indexes exist on the data tables
        /// </summary>
        public override void DataBaseMaintenance()
        {
            // Maintenance here consists only of creating any missing item and parent GUID indexes.
            this.CheckTableIndex();
        }

        public double DatabaseVersion()
        {
            // -1 is returned when there is no connection or the connection is not an
            // SQLServerCEConn, so callers can tell "unknown" from a real version.
            double result = -1;
            if (this.DataAdapter.Connection != null && this.DataAdapter.Connection is SQLServerCEConn ceConn)
            {
                result = ceConn.DatabaseVersion();
            }
            return result;
        }

        public override int GetLogRowCount()
        {
            // The row-count query text lives in the Queries resource; ExecuteScalar<int> converts
            // its single result to an int.
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            var queryString = Queries.GetLogDataRowCount;
            sqlCmd.CommandText = queryString;
            return DataAdapter.ExecuteScalar<int>(sqlCmd);
        }

        public override IInformationItem InformationItemByGuid(Guid itemIdentifier, bool populateProperties, int populationDepth)
        {
            // The information manager is initialised before loading, and populationDepth is passed
            // straight through to the base-class RetrieveItemFromDatabase.
            this.InitInformationManager();
            var item = this.RetrieveItemFromDatabase(itemIdentifier, populationDepth);
            // Properties are filled only when requested and only when the item was found; an
            // unknown GUID returns null with nothing populated.
            if (populateProperties && item != null)
                this.PopulatePropertiesOnly(item);
            return item;
        }

        protected override void DataTypeTableView()
        {
            // Built once per instance from every DataTypes row; later calls reuse the cached view
            // and do not see new rows in DataTypes.
            if (dataTypeView == null)
            {
                SqlCeCommand sqlCmd = new SqlCeCommand { CommandText = "select * from DataTypes", CommandType = CommandType.Text };
                DataTable dt = DataAdapter.QueryDT(sqlCmd, true);
                dataTypeView = new DataView(dt);
                // Sorting on DataTypeName lets the view be searched by type name with
                // DataView.Find; the guard keeps a table without that column from throwing on
                // Sort.
                if (dt.Columns.Contains("DataTypeName"))
                    dataTypeView.Sort = "DataTypeName";
            }
        }

        protected override int DeleteInformationItem(IInformationItem infoItem)
        {
            // LastError is cleared first so that the check after the delete reports only this
            // command's failure.
            DataAdapter.LastError = string.Empty;
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            // Only the InformationItem row is removed; parent links and property rows are deleted
            // by the separate overrides below.
            string sqlString = "DELETE FROM InformationItem WHERE InformationItemGUID = @InformationItemGUID";

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", infoItem.Guid);
            sqlCmd.CommandText = sqlString;
            // cnt is the number of rows deleted, so 0 means no row had that GUID.
            int cnt = DataAdapter.ExecuteNonQuery(sqlCmd);
            if (! string.IsNullOrEmpty(DataAdapter.LastError))
                OBLogger.WriteOBLog(@"CE DataLayer DeleteInformationItem", DataAdapter.LastError, 0);
            return cnt;
        }

        protected override int DeleteInformationItemParentInformation(IInformationItem infoItem)
        {
            DataAdapter.LastError = string.Empty;
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            string sqlString = @"DELETE FROM InformationItemParents WHERE InformationItemGUID = @InformationItemGUID";

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", infoItem.Guid);
            sqlCmd.CommandText = sqlString;
            int cnt = DataAdapter.ExecuteNonQuery(sqlCmd);
            if (! string.IsNullOrEmpty(DataAdapter.LastError))
                OBLogger.WriteOBLog(@"CE DataLayer DeleteInformationItem", DataAdapter.LastError, 0);
            return cnt;
        }

        protected override int DeleteInformationItemProperties(IInformationItem infoItem)
        {
            int cnt = 0;
            // dataTypeView must already have been built by DataTypeTableView; enumerating a null
            // view throws.
            foreach (DataRowView rView in this.dataTypeView)
            {
                DataAdapter.LastError = string.Empty;
                var tblName = rView["TableName"].ToString();
                SqlCeCommand sqlCmd = new SqlCeCommand();
                // The table name is concatenated into the SQL because parameters cannot name a
                // table; it comes from the TableName column of DataTypes.
                var sqlString= "DELETE FROM " + tblName + @" WHERE InformationItemGUID=@InformationItemGUID";

                sqlCmd.Parameters.Clear();
                DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", infoItem.Guid);
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = sqlString;
                // Counts add up across tables, e.g. two rows in dt_int and one in dt_xml give a
                // return value of 3.
                cnt += DataAdapter.ExecuteNonQuery(sqlCmd);
                if (! string.IsNullOrEmpty(DataAdapter.LastError))
                    OBLogger.WriteOBLog(@"CE DataLayer DeleteInformationItemProperties", DataAdapter.LastError, 0);
            }
            return cnt;
        }

        /// <summary>
        /// Returns the number of child rows the database holds for item, not the number missing;
        /// e.g. three stored children with two already loaded returns 3 and appends one GUID to
        /// missingItemsList.
        /// </summary>
        protected override int FindMissingSubItemsGuid(IInformationItem item, List<Guid> missingItemsList)
        {
            int subItemCount = 0;
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            string sqlString = Queries.ItemChildren;

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentGUID", item.Guid);
            sqlCmd.CommandText = sqlString;
            var dtSub = DataAdapter.QueryDT(sqlCmd, true);
            if (dtSub != null && dtSub.Rows.Count > 0)
            {
                foreach (DataRow rwSub in dtSub.Rows)
                {
                    subItemCount++;
                    Guid subGuid = ObjectToType<Guid>(rwSub["InformationItemGUID"]);
                    // SubItemExists compares against the item's in-memory children, so only
                    // children not yet loaded are collected.
                    if (! DataLayer.SubItemExists(subGuid, item))
                    {
                        missingItemsList.Add(subGuid);
                    }
                }
            }
            return subItemCount;
        }

        protected override Guid GetItemParentGuid(Guid itemGuid)
        {
            var result = Guid.Empty;
            var cmd = new SqlCeCommand {CommandType = CommandType.Text, CommandText = Queries.ItemParent};
            DataLayerTools.AddUniqueidentifierParameter(cmd, "@InformationItemGUID", itemGuid);
            // An already open connection is reused and left open; otherwise the connection is
            // opened for this query and closed afterwards, and if Open fails Guid.Empty is
            // returned.
            if (this.DataAdapter.IsConnectionOpen())
                result = this.GetItemParentGuid(cmd);
            else if (this.DataAdapter.Open())
            {
                result = this.GetItemParentGuid(cmd);
                this.DataAdapter.Close();
            }
            return result;
        }

        protected override bool InformationItemIsInDatabase(IInformationItem item)
        {
            var itemExists = false;
            // A null item or an empty GUID returns false without touching the database.
            if (item != null && item.Guid != Guid.Empty)
            {
                if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
                {
                    SqlCeCommand sqlCeCmd = ceConn.Connection.CreateCommand();
                    sqlCeCmd.CommandType = CommandType.TableDirect;
                    sqlCeCmd.CommandText = "InformationItem";
                    sqlCeCmd.IndexName = "PK_InformationItem";
                    // Using the same value for the start and end with InclusiveEnd limits the seek
                    // on the primary key index to rows with exactly this GUID.
                    sqlCeCmd.SetRange(DbRangeOptions.InclusiveEnd, new object[] { item.Guid }, new object[] { item.Guid });
                    var reader = sqlCeCmd.ExecuteReader();
                    int ticker = 1;
                    // Any row read means the item exists; the loop simply consumes the range.
                    while (reader.Read())
                    {
                        itemExists = true;
                        ticker++;
                    }
                    reader.Close();
                }
            }
            return itemExists;
        }

        /// <summary>
        /// Returns true when a stored parent row links the item to its current in-memory Parent;
        /// the out flag is set when a row links it to some other parent, and both can be true at
        /// once.
        /// </summary>
        protected override bool InformationItemParentInfoAvailable(IInformationItem infoItem, out bool anotherParentExistsForItem)
        {
            var infoAvailable = false;
            anotherParentExistsForItem = false;
            // With no Parent in memory there is nothing to compare, so both results stay false and
            // no query runs.
            if (infoItem.Parent != null)
            {
                if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
                {
                    SqlCeCommand sqlCeCmd = ceConn.Connection.CreateCommand();
                    sqlCeCmd.CommandText = "InformationItemParents";
                    sqlCeCmd.CommandType = CommandType.TableDirect;
                    // This seek relies on the idxItemGUID index on InformationItemParents that
                    // CheckTableIndex creates.
                    sqlCeCmd.IndexName = "idxItemGUID";
                    sqlCeCmd.SetRange(DbRangeOptions.InclusiveEnd, new object[] { infoItem.Guid }, new object[] { infoItem.Guid });
                    SqlCeDataReader reader = sqlCeCmd.ExecuteReader();
                    if (! reader.IsClosed)
                    {
                        int ticker = 1;
                        while (reader.Read())
                        {
                            // The direct cast assumes InformationItemParentGUID is a non-null
                            // uniqueidentifier column.
                            if ((Guid) reader["InformationItemParentGUID"] == infoItem.Parent.Guid)
                            {
                                infoAvailable = true;
                            }
                            else
                            {
                                // Another item also references the subitem with it's parent, therefore cannot delete when changing
                                anotherParentExistsForItem = true;
                            }
                            ticker++;
                        }
                        reader.Close();
                    }
                }
            }
            return infoAvailable;
        }
        
        protected override int InformationItemProperties(IInformationItem infoItem, string tableName)
        {
            // Loads properties from one named table only, by wrapping it in a one-element list.
            var tableNames = new List<string>() {tableName};
            return this.LoadInformationItemProperties(infoItem, tableNames);
        }

        protected override int InformationItemProperties(IInformationItem infoItem)
        {
            // Loads properties from every table listed in DataTypes, using the cached name list.
            var tableNames = QuickAccessData();
            return this.LoadInformationItemProperties(infoItem, tableNames);
        }

        protected override IInformationItem LoadInformationItemByGUIDWithType(Guid itemIdentifier)
        {
            // wasOpen records whether the connection was open before this call and is handed back
            // to CloseConnection after the query.
            var wasOpen = OpenConnection();

            IInformationItem result;
            var sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            // With no type filters the stored query runs as is; otherwise
            // BuildCommandTextWithTypes rewrites it using the included or excluded types, and both
            // paths bind the same GUID parameter.
            if (this.excludedTypes == null && this.includedTypes == null)
            {
                sqlCmd.CommandText = Queries.LoadInformationItemByGUIDWithType;
                sqlCmd.Parameters.AddWithValue("@InformationItemGUID", itemIdentifier);
                result = ExecuteReaderAndCreateInformationItem(sqlCmd, itemIdentifier);
            }
            else
            {
                sqlCmd.CommandText = BuildCommandTextWithTypes(Queries.LoadInformationItemByGUIDWithType);
                sqlCmd.Parameters.AddWithValue("@InformationItemGUID", itemIdentifier);
                result = ExecuteReaderAndCreateInformationItem(sqlCmd, itemIdentifier);
            }
            CloseConnection(wasOpen);
            return result;
        }

        protected override void LoadInformationItemID(IInformationItem item)
        {
            // The ID is refreshed only for items whose properties have not been populated yet.
            if (!item.PropertiesPopulated)
            {
                var cmd = new SqlCeCommand{CommandType = CommandType.Text, CommandText = "select InformationItemID from InformationItem where InformationItemGUID = @InformationItemGUID"};
                cmd.Parameters.AddWithValue("@InformationItemGUID", item.Guid);
                DataTable dt = DataAdapter.QueryDT(cmd, true);
                // Exactly one row is required, so a missing GUID or duplicate rows leave item.ID
                // unchanged.
                if (dt != null && dt.Rows.Count == 1)
                {
                    var infoID = dt.Rows[0]["InformationItemID"].ToString();
                    // The assignment is skipped when the stored ID already matches under StrEq.
                    if (!item.ID.StrEq(infoID))
                        item.ID = infoID;
                }
            }
        }

        protected override ItemProperty LoadInformationItemProperty(IInformationItem infoItem, string tableName, string propertyName)
        {
            ItemProperty result = null;
            // In BatchSave mode no lookup is done and null is returned, so
            // SaveInformationItemProperties treats every dirty property as new and inserts it.
            if (!this.BatchSave)
            {
                if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
                {
                    SqlCeCommand sqlCeCmd = ceConn.Connection.CreateCommand();
                    sqlCeCmd.CommandType = CommandType.TableDirect;
                    sqlCeCmd.CommandText = tableName;
                    sqlCeCmd.IndexName = "idxItemGUID";
                    // Seeks through idxItemGUID on the given property table to read only this
                    // item's rows.
                    sqlCeCmd.SetRange(DbRangeOptions.InclusiveEnd, new object[] { infoItem.Guid }, new object[] { infoItem.Guid });

                    SqlCeResultSet rs = sqlCeCmd.ExecuteResultSet(ResultSetOptions.Scrollable);
                    if (rs.ResultSetView.Count > 0)
                    {
                        foreach (RowView row in rs.ResultSetView)
                        {
                            var pName = row.UpdatableRecord["Name"] as string;
                            // Names are matched ignoring case; if several rows match, the last one
                            // read wins.
                            if (string.Compare(propertyName, pName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result = new ItemProperty
                                             {
                                                 Value = row.UpdatableRecord["myValue"],
                                                 Name = propertyName
                                             };
                            }
                        }
                    }
                    rs.Close();
                    rs.Dispose();
                }
            }
            return result;
        }

        protected override bool LoadInformationItemSignableSets(IInformationItem item)
        {
            // Returns true only when at least one set not already attached to the item was loaded
            // and added.
            var result = false;

            // Loads all versions of a signable set
            SqlCeCommand sqlCmd = new SqlCeCommand
                                      {
                                          CommandType = CommandType.Text,
                                          CommandText = @"SELECT SignableSetGUID FROM SignableSet WHERE (SignableSetOwner = @SignableSetOwner) ORDER BY SignableSetID, SignableSetVersion"
                                  };
            // Rows come ordered by SignableSetID and then version, so the versions of each set are
            // attached in ascending order.
            sqlCmd.Parameters.AddWithValue("@SignableSetOwner", item.Guid);
            DataTable dt = this.DataAdapter.QueryDT(sqlCmd, true);
            if (dt != null)
            {
                foreach (DataRow irw in dt.Rows)
                {
                    // The direct cast assumes SignableSetGUID is never null in these rows.
                    var signableSetGuid = (Guid)irw["SignableSetGUID"];
                    // A set already present on the item is not reloaded; only its signature is
                    // refreshed.
                    if (!SignableSetLoaded(signableSetGuid, item))
                    {
                        var signableSet = LoadSignableSetWithInformationItems(signableSetGuid);
                        if (signableSet != null)
                        {
                            item.SignableSets.Add(signableSet);
                            result = true;
                        }
                    }
                    else
                    {
                        UpdateSignableSetSignature(signableSetGuid, item);
                    }
                }
            }
            return result;
        }

        protected override InformationItemType LoadInformationItemType(IInformationItemType itemType)
        {
            InformationItemType result = null;
            // An empty type GUID returns null without querying.
            if (itemType.Guid != Guid.Empty)
            {
                if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
                {
                    SqlCeCommand sqlceCmd = ceConn.Connection.CreateCommand();
                    sqlceCmd.CommandType = CommandType.TableDirect;
                    sqlceCmd.CommandText = "InformationItemType";
                    sqlceCmd.IndexName = "PK_InformationItemType";
                    sqlceCmd.SetRange(DbRangeOptions.InclusiveEnd, new object[] { itemType.Guid }, new object[] { itemType.Guid });

                    // A scrollable result set over the primary key range yields at most the row
                    // for this GUID; its name and timestamp are copied into a new
                    // InformationItemType.
                    SqlCeResultSet rs = sqlceCmd.ExecuteResultSet(ResultSetOptions.Scrollable);
                    if (rs.ResultSetView.Count > 0)
                    {
                        foreach (RowView row in rs.ResultSetView)
                        {
                            result = new InformationItemType(ObjectToType<Guid>(row.UpdatableRecord["InformationItemTypeGUID"]), row.UpdatableRecord["InformationItemTypeName"] as string)
                            {
                                TimeStamp = row.UpdatableRecord["InformationItemTypeTimeStamp"] as byte[]
                            };
                        }
                    }
                    rs.Close();
                    rs.Dispose();
                }
            }
            return result;
        }

        protected override void LoadSignableSetProperties(ISignableSet signableSet, List<PropertyInfo> properties)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };

            // One command is reused for every property; DefineSelectPropertyCmd clears its
            // parameters before each use.
            foreach (PropertyInfo pi in properties)
            {
                // Only properties allowed by PropertySaveAttribute and having a setter are loaded.
                if (PropertySaveAttribute.IsSaveAllowed(pi) && pi.CanWrite)
                {
                    var tableName = this.DataTableName(pi);
                    // An empty table name means the property's type has no storage table, so the
                    // property is skipped.
                    if (tableName.Length > 0)
                    {
                        this.DefineSelectPropertyCmd(sqlCmd, pi.Name, tableName, signableSet.Guid);
                        var piVal = this.DataAdapter.ExecuteScalar<object>(sqlCmd);
                        // The stored value is written onto the signable set through reflection.
                        pi.SetValue(signableSet, piVal, null);
                        if (! string.IsNullOrEmpty(DataAdapter.LastError))
                            Console.WriteLine(DataAdapter.LastError);
                    }
                }
            }
        }

        protected override ISignature LoadSignature(ISignableSet signableSet)
        {
            ISignature result = null;
            SqlCeCommand sqlCmd = new SqlCeCommand
                                      {
                                          CommandType = CommandType.Text,
                                          CommandText = @"SELECT UserName, SignatureTime FROM SignableSetSignature WHERE (SignableSetGUID = @SignableSetGUID)"
                                      };
            sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
            DataTable dt = this.DataAdapter.QueryDT(sqlCmd, true);
            // A signature is built only when the first row's SignatureTime is a DateTime, so a
            // DBNull time gives a null result.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["SignatureTime"] is DateTime)
            {
                var userName = dt.Rows[0]["UserName"].ToString();
                var time = (DateTime)dt.Rows[0]["SignatureTime"];
                // UserName holds what SaveSignature stored (the user's SID); an unknown name gets
                // a newly created user rather than null.
                var user = informationManager.GetStoredUserDetails(userName);
                if (user == null)
                    user = informationManager.CreateUser(userName);
                result = new Signature(user, time);
            }
            return result;
        }

        protected override Guid QueryClientGuid(Guid clientGuid)
        {
            // Local database supports only one client guid without client field, because there is only one client
            var clientItemGuid = Guid.Parse("{4AE742FF-6444-48AD-A9C2-FC310327F815}");
            if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
            {
                SqlCeCommand cmd = new SqlCeCommand{CommandType = CommandType.Text, CommandText = "select myValue from dt_guid where dt_PK = @itemPK", Connection = ceConn.Connection};
                cmd.Parameters.AddWithValue("@itemPK", clientItemGuid);
                // ExecuteScalar yields null when no row matches, which is not a Guid and so leads
                // to the insert branch.
                object val = cmd.ExecuteScalar();
                // Once stored, the stored GUID is returned and the argument is ignored; only the
                // first call stores the caller's GUID.
                if (val is Guid)
                    clientGuid = (Guid)val;
                else
                {
                    cmd.CommandText = "Insert into dt_guid (dt_PK, myValue, Name, InformationItemGUID) values (@itemPK, @clientGuid, 'ClientGuid', @itemPK)";
                    cmd.Parameters["@itemPK"].Value = clientItemGuid ;
                    // The command is reused for the insert, so only the new value parameter has to
                    // be added.
                    cmd.Parameters.AddWithValue("@clientGuid", clientGuid);
                    cmd.ExecuteNonQuery();
                }
            }
            return clientGuid;
        }

        protected override ISignableSet ReadSignableSet(Guid signableSetGuid)
        {
            ISignableSet signableSet = null;
            // The existence check runs first so an unknown GUID returns null without building the
            // full query.
            var exists = this.SignableSetExists(signableSetGuid);
            if (exists)
            {
                SqlCeCommand sqlCmd = new SqlCeCommand
                                          {
                                              CommandType = CommandType.Text,
                                              CommandText = @"SELECT * FROM SignableSet WHERE (SignableSetGUID=@SignableSetGUID) ORDER BY SignableSetVersion DESC"
                                          };
                // The parameter is typed as UniqueIdentifier explicitly before its value is set.
                sqlCmd.Parameters.Add("@SignableSetGUID", System.Data.SqlDbType.UniqueIdentifier);
                sqlCmd.Parameters["@SignableSetGUID"].Value = signableSetGuid;
                DataTable dt = this.DataAdapter.QueryDT(sqlCmd, true);
                // Exactly one row is required, so a GUID stored under several versions returns
                // null even though the query sorts by version.
                if (dt != null && dt.Rows.Count == 1)
                {
                    DataRow rw = dt.Rows[0];
                    signableSet = new SignableSet(signableSetGuid)
                                      {
                                          ID = rw["SignableSetID"].ToString(),
                                          Version = (int)rw["SignableSetVersion"]
                                      };
                    // The same command and GUID parameter are reused, because version remarks are
                    // stored in dt_nvarCharMax under the set's own GUID.
                    sqlCmd.CommandText = @"select myValue from dt_nvarCharMax WHERE (InformationItemGUID=@SignableSetGUID) AND (Name='VersionRemarks')";
                    signableSet.VersionRemarks = this.DataAdapter.ExecuteScalar<string>(sqlCmd);
                }
                if (! string.IsNullOrEmpty(this.DataAdapter.LastError))
                    Console.WriteLine(this.DataAdapter.LastError);
            }
            return signableSet;
        }

        protected override DataTable RetrieveSubItemsFromDatabase(IInformationItem item)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            string sqlString = Queries.FindSubItems;

            // Matches rows whose parent GUID is this item's GUID; the query text comes from the
            // Queries resource.
            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentGUID", item.Guid);
            sqlCmd.CommandText = sqlString;

            return DataAdapter.QueryDT(sqlCmd, true);
        }

        protected override DataTable RootItemChildren(IInformationItem rootItem, IOBDataAdapter da)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand{CommandText = Queries.LoadInformationItem, CommandType = CommandType.Text};
            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentGUID", rootItem.Guid);
            // Runs on the adapter passed in, not on this.DataAdapter, so the caller chooses the
            // connection.
            return da.QueryDT(sqlCmd, true);
        }

        protected override void SaveInformationItem(IInformationItem infoItem, bool locallyOnly)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand();
            // safeSave lets a locallyOnly save proceed when the item is only locally dirty, e.g.
            // IsDirty false but IsLocallyDirty true still writes.
            bool safeSave = locallyOnly && infoItem.IsLocallyDirty;
            if (infoItem.IsDirty || safeSave)
            {
                // Add to permanent database
                if (this.InformationItemIsInDatabase(infoItem) && ! BatchSave)
                {
                    sqlCmd.CommandType = CommandType.Text;
                    // Update 
                    sqlCmd.CommandText = Queries.UpdateInformationItem;
                    sqlCmd.Parameters.AddWithValue("@ID", infoItem.ID);
                    sqlCmd.Parameters.AddWithValue("@TypeGUID", infoItem.ItemType.Guid);
                    sqlCmd.Parameters.AddWithValue("@ItemGUID", infoItem.Guid);
                    // SessionID is always Guid.Empty in this backend.
                    sqlCmd.Parameters.AddWithValue("@SessionID", Guid.Empty);
                    int cnt = this.DataAdapter.ExecuteNonQuery(sqlCmd);
                    // Follow-up saves run only when the row write affected at least one row, so a
                    // failed write leaves timestamp, users, sets and parent link untouched.
                    if (cnt > 0)
                        this.ContinueSave(infoItem, locallyOnly);
                }
                else
                {
                    // Insert
                    sqlCmd.CommandText = Queries.InsertInformationItem;
                    sqlCmd.Parameters.AddWithValue("@GUID", infoItem.Guid);
                    sqlCmd.Parameters.AddWithValue("@ID", infoItem.ID);
                    sqlCmd.Parameters.AddWithValue("@TypeGUID", infoItem.ItemType.Guid);
                    sqlCmd.Parameters.AddWithValue("@SessionID", Guid.Empty);
                    int cnt = this.DataAdapter.ExecuteNonQuery(sqlCmd);
                    if (cnt > 0)
                        this.ContinueSave(infoItem, locallyOnly);
                }
            }
        }

        protected override void SaveInformationItemParent(IInformationItem infoItem)
        {
            bool parentInfoExistsForAnotherItem;
            // Nothing is written when a row already links the item to its current parent.
            if (! this.InformationItemParentInfoAvailable(infoItem, out parentInfoExistsForAnotherItem))
            {
                // Items without a parent, or belonging to a signable set, get no parent row here.
                if (infoItem.Parent != null && infoItem.SignableSetBelongedTo == null)
                {
                    // Add it
                    if (parentInfoExistsForAnotherItem)
                    {
                        SqlCeCommand sqlCmd = new SqlCeCommand
                                                  {
                                                      CommandType = CommandType.Text,
                                                      CommandText = Queries.UpdateInformationItemParent
                                                  };
                        DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", infoItem.Guid);

                        DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentGUID", infoItem.Parent.Guid);
                        this.DataAdapter.ExecuteNonQuery(sqlCmd);
                    }
                    else
                    {
                        SqlCeCommand sqlCmd = new SqlCeCommand
                                                  {
                                                      CommandType = CommandType.Text,
                                                      CommandText = Queries.InsertInformationItemParentCE
                                                  };

                        DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", infoItem.Guid);
                        DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentGUID", infoItem.Parent.Guid);
                        // The insert gets a freshly generated primary key for the new link row.
                        DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemParentsPK", Guid.NewGuid());
                        this.DataAdapter.ExecuteNonQuery(sqlCmd);
                    }
                }
            }
        }

        protected override int SaveInformationItemProperties(IInformationItem infoItem)
        {
            int rowsAffected = 0;
            IList<string> deletedPropertyNames = new List<string>();
            // The return value is the row count of the most recently executed update or delete;
            // inserts are not counted.
            foreach (KeyValuePair<string, IItemProperty> kv in infoItem.Properties)
            {
                DataAdapter.LastError = string.Empty;
                IItemProperty prop = kv.Value;
                // Only persisted, dirty properties with a known value type are written, since the
                // value type picks the storage table.
                if (prop.Persist && prop.IsDirty && prop.ValueType != null)
                {
                    string tableName = this.PropertyTableName(prop.ValueType);

                    // BCE-3109: if the property is in wrong datetime type and pointed to by infoItem, the save will failed due to SQL ce cannot mapping sqlce.datetime to System.datetime.
                    if (this.CheckDateTimeValue(tableName, prop))
                    {
                        // The existing row is looked up by name to choose between insert and
                        // update; in BatchSave mode this lookup always returns null.
                        if (LoadInformationItemProperty(infoItem, tableName, prop.Name) == null)
                        {
                            // property is new since last save
                            if (prop.Value != null)
                                this.InsertPropertyTableDirectCmd(infoItem, prop, tableName);
                            
                        }
                        else
                        {
                            // Exists
                            SqlCeCommand sqlCmd;
                            // An existing property that is marked deleted or now holds null has
                            // its row removed; otherwise its value is updated.
                            if (kv.Value.IsDeleted || prop.Value == null)
                                sqlCmd = DeletePropertyCmd(infoItem, prop, tableName);
                            else
                                sqlCmd = UpdatePropertyCmd(infoItem, prop, tableName);

                            if (sqlCmd != null)
                            {
                                sqlCmd.CommandType = CommandType.Text;
                                rowsAffected = this.DataAdapter.ExecuteNonQuery(sqlCmd);
                            }
                        }
                        // Deleted names are collected so that they can be removed from the
                        // collection after the loop has finished enumerating it.
                        if (kv.Value.IsDeleted)
                            deletedPropertyNames.Add(prop.Name);
                        prop.AcceptLocalChanges();
                    }
                    else // bad datetime, just delete
                    {
                        // For a bad datetime the row is removed, but AcceptLocalChanges is not
                        // called, so the property stays dirty.
                        SqlCeCommand sqlCmd = DeletePropertyCmd(infoItem, prop, tableName);
                        if (sqlCmd != null)
                        {
                            sqlCmd.CommandType = CommandType.Text;
                            this.DataAdapter.ExecuteNonQuery(sqlCmd);
                        }
                    }
                }
            }
            // Removing entries here instead of inside the foreach avoids changing the dictionary
            // while it is being enumerated.
            foreach (string deletedName in deletedPropertyNames)
            {
                infoItem.Properties.Remove(deletedName);
            }
            return rowsAffected;
        }

        protected override void SaveItemType(IInformationItemType itemType)
        {
            // Clean types are skipped; for dirty ones the stored row decides between insert,
            // rename or nothing.
            if (itemType.IsDirty)
            {
                SqlCeCommand sqlCmd = null;

                var existingType = LoadInformationItemType(itemType);
                if (existingType == null)
                {
                    sqlCmd = new SqlCeCommand { CommandText = "INSERT INTO InformationItemType (InformationItemTypeGUID, InformationItemTypeName) values (@GUID, @Name)" };
                    DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@GUID", itemType.Guid);
                    sqlCmd.Parameters.AddWithValue("@Name", itemType.Name);
                }
                else if (!itemType.Name.StrEq(existingType.Name))
                {
                    sqlCmd = new SqlCeCommand { CommandText = "UPDATE InformationItemType SET InformationItemTypeName = @Name WHERE InformationItemTypeGUID=@GUID" };
                    DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@GUID", itemType.Guid);
                    sqlCmd.Parameters.AddWithValue("@Name", itemType.Name);
                }

                if (sqlCmd != null)
                {
                    sqlCmd.CommandType = CommandType.Text;
                    var count = DataAdapter.ExecuteNonQuery(sqlCmd);
                    // After a successful write the row is read back so the type carries the
                    // database-generated TimeStamp.
                    if (count > 0)
                    {
                        existingType = LoadInformationItemType(itemType);
                        if (existingType != null)
                            ((IInformationItemType)itemType).TimeStamp = existingType.TimeStamp;
                    }
                }
            }
        }

        protected override int SaveSignableSetData(ISignableSet signableSet, IInformationItem infoItem)
        {
            int rowsAffected;
            var sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            this.DataAdapter.LastError = string.Empty;
            // An existing set is not rewritten, and 1 is returned so callers treat it as saved.
            if (!SignableSetExists(signableSet.Guid))
            {
                // With an owning item the owner GUID is stored, which
                // LoadInformationItemSignableSets later queries on; without one the owner column
                // is left out.
                if (infoItem != null)
                {
                    sqlCmd.CommandText = "INSERT INTO SignableSet (SignableSetPK, SignableSetGUID, SignableSetID, SignableSetVersion, SignableSetOwner) VALUES (@SignableSetPK, @SignableSetGUID, @SignableSetID, @SignableSetVersion, @SignableSetOwner)";
                    // Each new row gets a fresh primary key separate from the set's own GUID.
                    sqlCmd.Parameters.AddWithValue("@SignableSetPK", Guid.NewGuid());
                    sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
                    sqlCmd.Parameters.AddWithValue("@SignableSetID", signableSet.ID);
                    sqlCmd.Parameters.AddWithValue("@SignableSetVersion", signableSet.Version);
                    sqlCmd.Parameters.AddWithValue("@SignableSetOwner", infoItem.Guid);
                }
                else
                {
                    sqlCmd.CommandText = "INSERT INTO SignableSet (SignableSetPK, SignableSetGUID, SignableSetID, SignableSetVersion) VALUES (@SignableSetPK, @SignableSetGUID, @SignableSetID, @SignableSetVersion)";
                    sqlCmd.Parameters.AddWithValue("@SignableSetPK", Guid.NewGuid());
                    sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSet.Guid);
                    sqlCmd.Parameters.AddWithValue("@SignableSetID", signableSet.ID);
                    sqlCmd.Parameters.AddWithValue("@SignableSetVersion", signableSet.Version);
                }
                rowsAffected = this.DataAdapter.ExecuteNonQuery(sqlCmd);
                if (! string.IsNullOrEmpty(DataAdapter.LastError))
                    Console.WriteLine(DataAdapter.LastError);
            }
            else
                rowsAffected = 1;
            return rowsAffected;
        }

        protected override void SaveSignableSetProperties(ISignableSet signableSet, List<PropertyInfo> properties)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand { CommandType = CommandType.Text };
            // One command is reused; SavePropertyCmd clears its parameters and replaces its text
            // for each property.
            foreach (var pi in properties)
            {
                DataAdapter.LastError = string.Empty;

                // A property must allow saving and have both a getter and a setter to be stored.
                if (PropertySaveAttribute.IsSaveAllowed(pi) && pi.CanWrite && pi.CanRead)
                {
                    string tableName = this.DataTableName(pi);
                    // SavePropertyCmd returns false for null values, so those properties are
                    // skipped; existing rows are never updated, since each save inserts a new row.
                    if (tableName.Length > 0 && this.SavePropertyCmd(sqlCmd, tableName, signableSet, pi))
                    {
                        this.DataAdapter.ExecuteNonQuery(sqlCmd);
                        if (! string.IsNullOrEmpty(DataAdapter.LastError))
                            Console.WriteLine(DataAdapter.LastError);
                    }
                }
            }
        }

        protected override void SaveSignature(ISignableSet signableSet)
        {
            DataAdapter.LastError = string.Empty;
            SqlCeCommand sqlCmd = new SqlCeCommand
                                      {
                                          CommandType = CommandType.Text,
                                          CommandText = "INSERT INTO SignableSetSignature (SSignableSetSignaturePK, SignableSetGUID, UserName, SignatureTime) VALUES (@SSignableSetSignaturePK, @SignableSetGUID, @UserName, @SignatureTime)"
                                      };

            // Each signature row gets a freshly generated primary key.
            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@SSignableSetSignaturePK", Guid.NewGuid());

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@SignableSetGUID", signableSet.Guid);

            // The user's SID is stored in the UserName column; LoadSignature passes it back to
            // GetStoredUserDetails.
            sqlCmd.Parameters.AddWithValue("@UserName", signableSet.Signature.User.SID);
            sqlCmd.Parameters.AddWithValue("@SignatureTime", signableSet.Signature.Timestamp);
            DataAdapter.ExecuteNonQuery(sqlCmd);
            if(! string.IsNullOrEmpty(DataAdapter.LastError))
                Console.WriteLine(DataAdapter.LastError);
        }

        protected override DataTable SignableSetInformationItemRelationGet(Guid signableSetGuid, IOBDataAdapter da)
        {
            var sqlCmd = new SqlCeCommand { CommandType = CommandType.Text, CommandText = "SELECT InformationItemGUID FROM SignableSetItems WHERE (SignableSetGUID = @SignableSetGUID)" };
            // Runs on the adapter passed in, which lets the caller choose the connection.
            sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);

            return da.QueryDT(sqlCmd, true);
        }

        protected override int SignableSetInformationItemsRelationAdd(Guid informationItemGuid, Guid signableSetGuid)
        {
            SqlCeCommand sqlCmd = new SqlCeCommand
                                      {
                                          CommandType = CommandType.Text,
                                          CommandText = "INSERT INTO SignableSetItems (SignableSetItemsPK, SignableSetGUID, InformationItemGUID) VALUES (@SignableSetItemsPK, @SignableSetGUID, @InformationItemGUID)"
                                      };

            // Each link row gets a new primary key, so calling this twice for the same pair stores
            // two rows.
            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@SignableSetItemsPK", Guid.NewGuid());

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@SignableSetGUID", signableSetGuid);

            DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@InformationItemGUID", informationItemGuid);

            int count = DataAdapter.ExecuteNonQuery(sqlCmd);
            if (! string.IsNullOrEmpty(DataAdapter.LastError))
                Console.WriteLine(DataAdapter.LastError);
            return count;
        }

        protected override bool SignableSetInformationItemsRelationExists(Guid informationItemGuid, Guid signableSetGuid)
        {
            var exists = false;
            SqlCeCommand sqlCmd = new SqlCeCommand {CommandType = CommandType.Text, CommandText = @"SELECT SignableSetGUID FROM SignableSetItems WHERE (SignableSetGUID = @SignableSetGUID) AND (InformationItemGUID = @InformationItemGUID)"};
            sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);
            sqlCmd.Parameters.AddWithValue("@InformationItemGUID", informationItemGuid);
            // A non-empty GUID returned from the query counts as an existing link.
            var val = DataAdapter.ExecuteScalar<Guid>(sqlCmd);
            if (val != Guid.Empty)
                exists = true;
            if (! string.IsNullOrEmpty(DataAdapter.LastError))
                Console.WriteLine(DataAdapter.LastError);
            return exists;
        }

        private static SqlCeCommand DeletePropertyCmd(IInformationItem infoItem, IItemProperty prop, string tableName)
        {
            SqlCeCommand sqlCmd = null;
            // Returns null unless the property is deleted or its value is null, and callers skip
            // execution when null comes back.
            if (prop.IsDeleted || prop.Value == null)
            {
                sqlCmd = new SqlCeCommand
                             {
                                 CommandText = "DELETE FROM " + tableName + " WHERE (InformationItemGUID = @ItemGUID) AND (Name = @Name)"
                             };
                sqlCmd.Parameters.AddWithValue("@Name", prop.Name);
                DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@ItemGUID", infoItem.Guid);
            }
            return sqlCmd;
        }

        private static byte[] ReaderGetBytes(SqlCeDataReader rdr, int index)
        {
            byte[] result = null;
            // Returns null when the index is beyond the reader's field count or the field is
            // DBNull.
            if (index < rdr.FieldCount && !rdr.IsDBNull(index))
            {
                // GetBytes with a null buffer returns the field's length, which sizes the array.
                result = new byte[rdr.GetBytes(index, 0, null, 0, 0)];
                rdr.GetBytes(index, 0, result, 0, 8);
            }
            return result;
        }

        private static SqlCeCommand UpdatePropertyCmd(IInformationItem infoItem, IItemProperty prop, string tableName)
        {
            SqlCeCommand sqlCmd = null;
            // Returns null for a deleted property, so the caller runs nothing.
            if (!prop.IsDeleted)
            {
                sqlCmd = new SqlCeCommand
                             {
                                 CommandText =
                                     "UPDATE " + tableName +
                                     " SET myValue = @myValue " +
                                     " WHERE (InformationItemGUID = @ItemGUID) AND (Name = @Name)"
                             };
                // XmlDocument values are stored as their string form from XmlString; other values
                // are bound as they are.
                if (prop.Value is XmlDocument)
                    sqlCmd.Parameters.AddWithValue("@myValue", DataLayer.XmlString(prop.Value as XmlDocument));
                else
                    sqlCmd.Parameters.AddWithValue("@myValue", prop.Value);
                sqlCmd.Parameters.AddWithValue("@Name", prop.Name);
                DataLayerTools.AddUniqueidentifierParameter(sqlCmd, "@ItemGUID", infoItem.Guid);
            }
            return sqlCmd;
        }

        /// <summary>
        /// A helper function to check the property that are tagged with datetime.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        private bool CheckDateTimeValue(string tableName, IItemProperty prop)
        {
            // Tables other than dt_datetime always pass; for dt_datetime the value must be a
            // DateTime strictly after 1 Jan 1753, the lowest value of SQL Server's datetime type,
            // so null, a string or exactly 1753-01-01 00:00 fail.
            bool result = true;
            if (string.Compare(tableName, "dt_datetime", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // initialize the result first.
                result = false;
                if (prop.Value is DateTime)
                {
                    // set the constraint of datetime
                    DateTime limit = new DateTime(1753, 1, 1);
                    if ((DateTime)prop.Value > limit)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        private void CheckTableIndex()
        {
            // These tables are all searched through idxItemGUID by the TableDirect lookups in this
            // class.
            var tableList = new List<string>{ "dt_bigint", "dt_bit", "dt_datetime", "dt_float", "dt_guid", "dt_int", "dt_nvarCharMax", "dt_real", "dt_tinyint", "dt_varbinaryMax", "dt_xml", "InformationItemParents" };
            // Nothing is created unless the adapter reports an open connection.
            if (DataAdapter.IsConnectionOpen())
            {
                if (DataAdapter.Connection is SQLServerCEConn ceConn)
                {
                    foreach (var tableName in tableList)
                    {
                        if (! IndexExists("idxItemGUID", tableName))
                        {
                            if (ceConn.Connection.State != ConnectionState.Open)
                                ceConn.Connection.Open();
                            System.Data.Common.DbCommand dbc = ceConn.Connection.CreateCommand();
                            dbc.CommandType = CommandType.Text;
                            // The table name comes from the fixed list above and is concatenated
                            // because index DDL cannot take parameters.
                            dbc.CommandText = "CREATE INDEX idxItemGUID ON " + tableName + "(InformationItemGUID)";
                            dbc.ExecuteNonQuery();
                        }
                    }
                    // The second index on InformationItemParents is created only when its name is
                    // not already listed in INFORMATION_SCHEMA.
                    if (!IndexExists("idxParentItemGUID", "InformationItemParents"))
                    {
                        if (ceConn.Connection.State != ConnectionState.Open)
                            ceConn.Connection.Open();
                        System.Data.Common.DbCommand dbc = ceConn.Connection.CreateCommand();
                        dbc.CommandType = CommandType.Text;
                        dbc.CommandText = "CREATE INDEX idxParentItemGUID ON InformationItemParents(InformationItemGUID)";
                        dbc.ExecuteNonQuery();
                    }
                }
            }
        }

        private void ContinueSave(IInformationItem infoItem, bool locallyOnly)
        {
            // The timestamp is read back first, after the InformationItem row was written, and the
            // parent link is saved last.
            this.SetInformationItemTimestamp(infoItem);
            this.SaveInformationItemUsers(infoItem);
            this.SaveSignableSetsOfInformationItem(infoItem, locallyOnly);
            this.SaveInformationItemParent(infoItem);
        }

        private void DefineSelectPropertyCmd(SqlCeCommand sqlCmd, string propertyName, string tableName, Guid itemGuid)
        {
            // Clearing first keeps a reused command from collecting duplicate parameters across
            // loop iterations.
            sqlCmd.Parameters.Clear();
            sqlCmd.CommandText = "SELECT myValue FROM " + tableName + " WHERE (InformationItemGUID = @InformationItemGUID) AND (Name = @Name)";
            sqlCmd.Parameters.AddWithValue("@InformationItemGUID", itemGuid);
            sqlCmd.Parameters.AddWithValue("@Name", propertyName);
        }

        private IInformationItem ExecuteReaderAndCreateInformationItem(SqlCeCommand cmd, Guid itemIdentifier)
        {
            IInformationItem result = null;
            // If the reader yields several rows the last one wins; no rows gives null.
            SqlCeDataReader reader = DataAdapter.ExecuteReader(cmd);
            if (reader != null && !reader.IsClosed)
            {
                while (reader.Read())
                {
                    var itemTypeId = (Guid)reader["InformationItemTypeGUID"];
                    var itemTypeName = reader["InformationItemTypeName"] as string;
                    var itemType = DataLayer.CreateInformationItemType(itemTypeId, itemTypeName);
                    var itemId = reader["InformationItemID"] as string;
                    result = new InformationItem(itemIdentifier, itemId, itemType)
                                 {
                                     TimeStamp = ReaderGetBytes(reader, 4),
                                     PropertiesPopulated = false,
                                     SubItemsPopulated = false
                                 };
                }
                reader.Close();
            }
            return result;
        }

        private Guid GetItemParentGuid(SqlCeCommand cmd)
        {
            var result = Guid.Empty;
            var dt = this.DataAdapter.QueryDT(cmd, true);
            // Returns the first column of the first row when it is a Guid; no row or DBNull gives
            // Guid.Empty.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] is Guid)
                result = (Guid) dt.Rows[0][0];
            return result;
        }

        private bool IndexExists(string indexName, string tableName)
        {
            bool result = false;
            if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
            {
                if (ceConn.Connection is SqlCeConnection conn)
                {
                    // A closed connection is opened here and left open afterwards.
                    if (conn.State != ConnectionState.Open)
                        conn.Open();
                    SqlCeCommand dbc = conn.CreateCommand();
                    dbc.CommandType = CommandType.Text;
                    // Looks up the index by name and table in the schema view; any matching row
                    // counts as existing.
                    dbc.CommandText = "SELECT INDEX_NAME FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_Name = @indexName AND TABLE_NAME = @tableName";
                    dbc.Parameters.AddWithValue("@indexName", indexName);
                    dbc.Parameters.AddWithValue("@tableName", tableName);
                    var reader = dbc.ExecuteReader(CommandBehavior.Default);
                    int ticker = 1;
                    while (reader.Read())
                    {
                        var tblIndexName = reader["INDEX_NAME"] as string;
                        if (! string.IsNullOrEmpty(tblIndexName) && tblIndexName == indexName)
                        {
                            result = true;
                            break;
                        }
                        ticker++;
                    }
                }
            }
            return result;
        }

        private void InsertPropertyTableDirectCmd(IInformationItem infoItem, IItemProperty prop, string tableName)
        {
            bool skipInsert = false;
            if (this.DataAdapter.Connection is SQLServerCEConn ceConn)
            {
                // An updatable TableDirect result set over the whole property table is used to add
                // one row.
                var tblCmd = new SqlCeCommand {Connection = ceConn.Connection, CommandType = CommandType.TableDirect, CommandText = tableName};
                SqlCeResultSet rs = tblCmd.ExecuteResultSet(ResultSetOptions.Updatable);
                SqlCeUpdatableRecord updatableRecord = rs.CreateRecord();
                // Each property row gets a newly generated dt_PK.
                updatableRecord["dt_PK"] = Guid.NewGuid();
                updatableRecord["Name"] = prop.Name;
                updatableRecord["InformationItemGUID"] = infoItem.Guid;
                if (prop.Value is XmlDocument)
                    updatableRecord["myValue"] = XmlString(prop.Value as XmlDocument);
                else if (prop.Value is DateTime)
                    updatableRecord["myValue"] = SqlServerTime((DateTime)prop.Value);
                else
                {
                    // If the column rejects the value, the message goes to the console and the row
                    // is not inserted.
                    try
                    {
                        updatableRecord["myValue"] = prop.Value;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        skipInsert = true;
                    }
                }

                if (! skipInsert)
                    rs.Insert(updatableRecord);
                rs.Close();
                rs.Dispose();
            }
        }

        private int LoadInformationItemProperties(IInformationItem infoItem, List<string> tablenames)
        {
            // The adapter's connection is passed on as an SQLServerCEConn for the table-by-table
            // load.
            return this.LoadInformationItemPropertiesTask(infoItem, tablenames, this.DataAdapter.Connection as SQLServerCEConn);
        }

        /// <summary>
        /// Returns how many property rows were read across all tables, e.g. two rows in dt_int and
        /// one in dt_xml give 3.
        /// </summary>
        private int LoadInformationItemPropertiesTask(IInformationItem infoItem, List<String> tablenames, SQLServerCEConn conn)
        {
            int rowCount = 0;

            if (tablenames.Count > 0)
            {

                foreach (string tableName in tablenames)
                {
                    SqlCeCommand sqlCeCmd = conn.Connection.CreateCommand();
                    sqlCeCmd.CommandType = CommandType.TableDirect;
                    sqlCeCmd.CommandText = tableName;
                    sqlCeCmd.IndexName = "idxItemGUID";
                    // Each table is read through its idxItemGUID index, restricted to rows of this
                    // item.
                    sqlCeCmd.SetRange(DbRangeOptions.InclusiveEnd, new object[] { infoItem.Guid }, new object[] { infoItem.Guid });

                    SqlCeResultSet rs = sqlCeCmd.ExecuteResultSet(ResultSetOptions.Scrollable);
                    if (rs.ResultSetView.Count > 0)
                    {
                        // Tables without both Name and myValue columns are skipped, and only a
                        // console message is written.
                        if (rs.ResultSetView.Columns.Contains("Name") && rs.ResultSetView.Columns.Contains("myValue"))
                        {
                            foreach (RowView row in rs.ResultSetView)
                            {
                                string pName = row.UpdatableRecord["Name"] as string;
                                object val = row.UpdatableRecord["myValue"];

                                // dt_xml values are converted to XmlDocument, and a failed
                                // conversion sets nothing but the row is still counted.
                                if (tableName.StrEq("dt_xml"))
                                {
                                    XmlDocument xmlDoc = DataLayer.ConvertToXmlDocument(val);
                                    if (xmlDoc != null)
                                        ((IPropertiesCollection) infoItem).SetValue(pName, xmlDoc);
                                }
                                else
                                    ((IPropertiesCollection) infoItem).SetValue(pName, val);
                                rowCount++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("error");
                        }
                    }
                    rs.Close();
                    sqlCeCmd.Dispose();
                }
            }
            return rowCount;
        }

        private List<string> QuickAccessData()
        {
            // DataTypes is read only on the first call; later calls return the same list instance.
            if (this.dataTypesTableNames == null)
            {
                this.dataTypesTableNames = new List<string>();

                SqlCeCommand sqlCmd = new SqlCeCommand {CommandType = CommandType.Text, CommandText = "SELECT TableName FROM DataTypes"};
                SqlCeDataReader reader = this.DataAdapter.ExecuteReader(sqlCmd);
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        while (reader.Read())
                        {
                            var tableName = reader.GetString(0);
                            this.dataTypesTableNames.Add(tableName);
                        }
                    }
                    if (!reader.IsClosed)
                        reader.Close();
                }
            }
            return this.dataTypesTableNames;
        }

        private bool SavePropertyCmd(SqlCeCommand ceCmd, string tableName, ISignableSet signableSet, PropertyInfo pi)
        {
            bool result = false;
            object val = pi.GetValue(signableSet, null);
            // A null value leaves the command unchanged and returns false, and callers rely on
            // that to skip execution.
            if (val != null)
            {
                ceCmd.Parameters.Clear();
                // The signable set's GUID goes into InformationItemGUID, which is how its
                // properties are read back later.
                ceCmd.CommandText = "INSERT INTO " + tableName + " (dt_PK, myValue, Name, InformationItemGUID) VALUES (@PK, @myValue, @Name, @InformationItemGUID)";
                ceCmd.Parameters.AddWithValue("@PK", Guid.NewGuid());
                ceCmd.Parameters.AddWithValue("@myValue", val);
                ceCmd.Parameters.AddWithValue("@Name", pi.Name);
                ceCmd.Parameters.AddWithValue("@InformationItemGUID", signableSet.Guid);
                result = true;
            }
            return result;
        }

        private void SetInformationItemTimestamp(IInformationItem infoItem)
        {
            // Reads back the row's timestamp after a write, so the in-memory item carries the
            // value the database assigned.
            var cmd = new SqlCeCommand { CommandText = "SELECT InformationItemTimeStamp FROM [InformationItem] WHERE (InformationItemGUID LIKE @GUID)" };
            var parameter = new SqlCeParameter("@GUID", System.Data.SqlDbType.UniqueIdentifier) { Value = infoItem.Guid };
            cmd.Parameters.Add(parameter);
            var reader = this.DataAdapter.ExecuteReader(cmd);
            if (reader != null && ! reader.IsClosed)
            {
                while (reader.Read())
                {
                    // If several rows come back, the last one's timestamp is kept.
                    infoItem.TimeStamp = DataLayerCe.ReaderGetBytes(reader, 0);
                }
                reader.Close();
            }
        }

        private bool SignableSetExists(Guid signableSetGuid)
        {
            bool result = false;
            var sqlCmd = new SqlCeCommand{CommandType = CommandType.Text, CommandText = @"SELECT SignableSetGUID FROM SignableSet WHERE (SignableSetGUID=@SignableSetGUID)"};
            sqlCmd.Parameters.AddWithValue("@SignableSetGUID", signableSetGuid);
            var val = this.DataAdapter.ExecuteScalar<Guid>(sqlCmd);
            // Only an exact match with the requested GUID counts as existing.
            if (val == signableSetGuid)
                result = true;
            return result;
        }
    }
}
