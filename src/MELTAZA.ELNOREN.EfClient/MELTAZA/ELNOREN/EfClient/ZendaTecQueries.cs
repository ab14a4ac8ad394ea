/*
 * Wraps one Entity Framework object context (ClientModelContainer) for client-side reads and
 * writes of typed value rows, information items, item types, parent and user links, signable sets,
 * data types and per-table sync anchors. Each AddTo method looks a row up by its key in the store,
 * then deletes it when changeOperation is "D", overwrites its columns otherwise, or adds a new
 * object when no row matches. These methods and StoreSyncDetails and DeleteDataTypes only stage
 * changes in the shared context; SaveChanges commits them, and RetrieveClientGuid saves on its
 * own. Client is set by the ZendaTec constructor and cleared by Dispose, after which the
 * null-checking members return empty results.
 */
using System;
using System.Linq;
using System.Data.Objects;
using System.Data.Objects.DataClasses;

namespace MELTAZA.ELNOREN.EfClient
{
    /// <summary>
    /// Contains dynamic queries used on the client side of the application.
    /// </summary>
    public class ZendaTecQueries : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Set by the first Dispose so that a second Dispose call does nothing.
        /// </summary>
        private bool disposed = false;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Leaves Client null: members that check it return null, Guid.Empty or an empty string,
        /// and SaveChanges does nothing. The AddTo methods and TableSyncAnchor use Client without a
        /// check, so they need the ZendaTec constructor.
        /// </summary>
        public ZendaTecQueries()
        {

        }

        /// <summary>
        /// Takes the context from the given ZendaTec, and Dispose disposes it from then on. client
        /// must not be null.
        /// </summary>
        public ZendaTecQueries(ZendaTec client)
        {
            Client = client.ClientEntities;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Assigned only by the constructor and set to null by Dispose. Every query and staged
        /// change in this class goes through this one context, so its change tracker holds all
        /// pending work until SaveChanges runs.
        /// </summary>
        public ClientModelContainer Client { get; private set; }

        /// <summary>
        /// Runs the DataTypes query at once and returns the materialized rows, or null when there
        /// is no context. With MergeOption.AppendOnly, rows not yet tracked are attached, but a
        /// DataTypes entity already tracked keeps its current values, so pending edits made by
        /// AddToDataTypes are not overwritten. An ObjectResult can be enumerated only once, so read
        /// the property again to get a fresh result.
        /// </summary>
        public ObjectResult<DataTypes> AllDataTypes
        {
            get
            {
                ObjectResult<DataTypes> returnValue = null;

                if (Client != null)
                {
                    returnValue = Client.DataTypes.Execute(MergeOption.AppendOnly);
                }

                return returnValue;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the identifier kept in dt_guid under one fixed key and creates it on first use.
        /// When no row has that key, a new random Guid is stored with Name "ClientGuid" and saved
        /// at once, so later calls return the same value. Without a context the result is
        /// Guid.Empty.
        /// </summary>
        public Guid RetrieveClientGuid()
        {
            var returnValue = Guid.Empty;
            var itemPK = Guid.Parse("{4AE742FF-6444-48AD-A9C2-FC310327F815}");

            if (Client != null)
            {
                var query = from v in Client.dt_guid
                            where v.dt_PK == itemPK
                            select v.myValue;

                // Count and First each send their own query to the store; query itself is never
                // null at this point.
                if (query != null && query.Count() > 0)
                {
                    returnValue = query.First();
                }
                else
                {
                    returnValue = Guid.NewGuid();
                    dt_guid dt = new dt_guid
                                {
                                    dt_PK = itemPK,
                                    InformationItemGUID = itemPK,
                                    Name = "ClientGuid",
                                    myValue = returnValue
                                };

                    Client.dt_guid.AddObject(dt);
                    // This saves the whole shared context, so any changes staged earlier by the
                    // AddTo methods or StoreSyncDetails are committed together with this row.
                    Client.SaveChanges();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Joins InformationItem to InformationItemType on the type GUID and keeps the item with
        /// this GUID whose type name is "user". It returns that item's InformationItemID, or an
        /// empty string when nothing matches or there is no context.
        /// </summary>
        public string FindUserSIDWithGuid(Guid guid)
        {
            var returnValue = String.Empty;

            if (Client != null)
            {
                var query = from v in Client.InformationItem
                            join s in Client.InformationItemType on v.InformationItemTypeGUID equals s.InformationItemTypeGUID
                            where s.InformationItemTypeName == "user" && v.InformationItemGUID == guid 
                            select v.InformationItemID;

                if (query != null && query.Count() > 0)
                {
                    returnValue = query.First();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Upserts a DataTypes row keyed by dataTypeID. A found row is deleted when changeOperation
        /// is "D", and otherwise its TableName, DataTypeName and size are overwritten. When no row
        /// is found, a new one is added. changeOperation is read only when a row exists. All
        /// changes are staged and are written by SaveChanges.
        /// </summary>
        public void AddToDataTypes(string changeOperation, int dataTypeID, string tableName, string dataTypeName, int? size)
        {
            // FirstOrDefault queries the store, not the change tracker. A row added by an earlier
            // call must therefore be saved before a later call with the same ID can find it.
            var dataType = (from s in Client.DataTypes
                            where s.DataTypeID == dataTypeID
                            select s).FirstOrDefault();

            if (dataType != null)
            {
                // This is the delete branch for "D" in either case. Any other value, including
                // null, takes the update branch.
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(dataType);
                }
                else
                {
                    dataType.TableName = tableName;
                    dataType.DataTypeName = dataTypeName;
                    dataType.size = size;
                }
            }
            else
            {
                dataType = new DataTypes
                {
                    DataTypeID = dataTypeID,
                    TableName = tableName,
                    DataTypeName = dataTypeName,
                    size = size
                };

                Client.AddToDataTypes(dataType);
            }
        }

        /// <summary>
        /// Applies the same upsert to dt_bigint, keyed by pk. On the update and insert paths,
        /// informationItemGUID must have a value, because .Value throws InvalidOperationException
        /// when it is null. The delete path never reads it.
        /// </summary>
        public void AddToBigInt(string changeOperation, Guid pk, long myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_bigint
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_bigint
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_bigint(value);
            }
        }

        /// <summary>
        /// dt_bit version of AddToBigInt, storing a bool in myValue.
        /// </summary>
        public void AddToBit(string changeOperation, Guid pk, bool myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_bit
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_bit
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_bit(value);
            }
        }
        /// <summary>
        /// dt_datetime version; myvalue is assigned as given, with no time-zone conversion here.
        /// </summary>
        public void AddToDateTime(string changeOperation, Guid pk, DateTime myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_datetime
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_datetime
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_datetime(value);
            }
        }

        /// <summary>
        /// dt_float version, taking a double; AddToReal takes a float and writes dt_real instead.
        /// </summary>
        public void AddToFloat(string changeOperation, Guid pk, double myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_float
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_float
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_float(value);
            }
        }
        /// <summary>
        /// dt_guid version. Called with the fixed key used by RetrieveClientGuid, it overwrites or
        /// deletes the stored client identifier.
        /// </summary>
        public void AddToGuid(string changeOperation, Guid pk, Guid myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_guid
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_guid
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_guid(value);
            }
        }

        /// <summary>
        /// dt_int version of the same upsert.
        /// </summary>
        public void AddToInt(string changeOperation, Guid pk, int myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_int
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_int
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_int(value);
            }
        }

        /// <summary>
        /// dt_nvarCharMax version storing a string; AddToXML also takes a string but writes dt_xml.
        /// </summary>
        public void AddToNvarCharMax(string changeOperation, Guid pk, string myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_nvarCharMax
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_nvarCharMax
                {
                    dt_PK = pk,

                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_nvarCharMax(value);
            }
        }

        /// <summary>
        /// dt_real version, taking a float.
        /// </summary>
        public void AddToReal(string changeOperation, Guid pk, float myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_real
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_real
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_real(value);
            }
        }
        /// <summary>
        /// dt_tinyint version; the byte parameter limits values to 0 through 255.
        /// </summary>
        public void AddToTinyint(string changeOperation, Guid pk, byte myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_tinyint
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_tinyint
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_tinyint(value);
            }
        }

        /// <summary>
        /// dt_varbinaryMax version. The array reference is assigned to the entity, so changing the
        /// array before SaveChanges changes what gets saved.
        /// </summary>
        public void AddToVarBinaryMax(string changeOperation, Guid pk, byte[] myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_varbinaryMax
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_varbinaryMax
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_varbinaryMax(value);
            }
        }

        /// <summary>
        /// dt_xml version; the string is stored with no XML parsing or validation in this method.
        /// </summary>
        public void AddToXML(string changeOperation, Guid pk, string myvalue, string name, Guid? informationItemGUID)
        {
            var value = (from s in Client.dt_xml
                         where s.dt_PK == pk
                         select s).FirstOrDefault();

            if (value != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(value);
                }
                else
                {
                    value.myValue = myvalue;
                    value.Name = name;
                    value.InformationItemGUID = informationItemGUID.Value;
                }
            }
            else
            {
                value = new dt_xml
                {
                    dt_PK = pk,
                    myValue = myvalue,
                    Name = name,
                    InformationItemGUID = informationItemGUID.Value
                };

                Client.AddTodt_xml(value);
            }
        }

        /// <summary>
        /// Upserts an InformationItem keyed by its GUID. typeGuid must have a value on the update
        /// and insert paths, or .Value throws. timeStamp is stored exactly as passed in.
        /// </summary>
        public void AddToInformationItem(string changeOperation, Guid informationItemGUID, string itemID, Guid? typeGuid, byte[] timeStamp)
        {
            var data = (from s in Client.InformationItem
                        where s.InformationItemGUID == informationItemGUID
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.InformationItemID = itemID;
                    data.InformationItemTypeGUID = typeGuid.Value;
                    data.InformationItemTimeStamp = timeStamp;
                }
            }
            else
            {
                data = new InformationItem
                {
                    InformationItemGUID = informationItemGUID,
                    InformationItemID = itemID,
                    InformationItemTypeGUID = typeGuid.Value,
                    InformationItemTimeStamp = timeStamp
                };

                Client.AddToInformationItem(data);
            }
        }

        /// <summary>
        /// Upserts a parent link keyed by informationItemParentsPK. Both nullable GUIDs are
        /// assigned exactly as given, null included.
        /// </summary>
        public void AddToInformationItemParents(string changeOperation, Guid informationItemParentsPK, Guid? informationItemGUID, Guid? informationItemParentGUID)
        {
            var data = (from s in Client.InformationItemParents
                        where s.InformationItemParentsPK == informationItemParentsPK
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.InformationItemGUID = informationItemGUID;
                    data.InformationItemParentGUID = informationItemParentGUID;
                }
            }
            else
            {
                data = new InformationItemParents
                {
                    InformationItemParentsPK = informationItemParentsPK,
                    InformationItemParentGUID = informationItemParentGUID,
                    InformationItemGUID = informationItemGUID
                };

                Client.AddToInformationItemParents(data);
            }
        }

        /// <summary>
        /// Upserts an InformationItemType keyed by its GUID. The name set here is the one
        /// FindUserSIDWithGuid compares with "user".
        /// </summary>
        public void AddToInformationItemType(string changeOperation, Guid informationItemTypeGUID, string InformationItemTypeName, byte[] informationItemTypeTimeStamp)
        {
            var data = (from s in Client.InformationItemType
                        where s.InformationItemTypeGUID == informationItemTypeGUID
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.InformationItemTypeName = InformationItemTypeName;
                    data.InformationItemTypeTimeStamp = informationItemTypeTimeStamp;
                }
            }
            else
            {
                data = new InformationItemType
                {
                    InformationItemTypeName = InformationItemTypeName,
                    InformationItemTypeTimeStamp = informationItemTypeTimeStamp,
                    InformationItemTypeGUID = informationItemTypeGUID
                };

                Client.AddToInformationItemType(data);
            }
        }

        /// <summary>
        /// Upserts a user link keyed by informationItemUsersPK and assigns both nullable GUIDs
        /// exactly as given.
        /// </summary>
        public void AddToInformationItemUsers(string changeOperation, Guid informationItemUsersPK, Guid? informationItemGUID, Guid? associatedUserGUID)
        {
            var data = (from s in Client.InformationItemUsers
                        where s.InformationItemUsersPK == informationItemUsersPK
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.InformationItemGUID = informationItemGUID;
                    data.AssociatedUserGUID = associatedUserGUID;
                }
            }
            else
            {
                data = new InformationItemUsers
                {
                    InformationItemUsersPK = informationItemUsersPK,
                    InformationItemGUID = informationItemGUID,
                    AssociatedUserGUID = associatedUserGUID
                };

                Client.AddToInformationItemUsers(data);
            }
        }

        /// <summary>
        /// Upserts a SignableSet keyed by signableSetPk, which is separate from the nullable
        /// signableSetGUID. An update overwrites all five other columns, including with nulls.
        /// </summary>
        public void AddToSignableSet(string changeOperation, Guid signableSetPk, Guid? signableSetGUID, string signableSetID, byte[] signableSetTimeStamp, int? signableSetVersion, Guid? signableSetOwner)
        {
            var data = (from s in Client.SignableSet
                        where s.SignableSetPK == signableSetPk
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.SignableSetGUID = signableSetGUID;
                    data.SignableSetID = signableSetID;
                    data.SignableSetTimeStamp = signableSetTimeStamp;
                    data.SignableSetVersion = signableSetVersion;
                    data.SignableSetOwner = signableSetOwner;
                }
            }
            else
            {
                data = new SignableSet
                {
                    SignableSetPK = signableSetPk,
                    SignableSetGUID = signableSetGUID,
                    SignableSetID = signableSetID,
                    SignableSetTimeStamp = signableSetTimeStamp,
                    SignableSetVersion = signableSetVersion,
                    SignableSetOwner = signableSetOwner
                };

                Client.AddToSignableSet(data);
            }
        }

        /// <summary>
        /// Upserts a SignableSetItems link, keyed by signableSetItemsPK, between a signable set
        /// GUID and an information item GUID.
        /// </summary>
        public void AddToSignableSetItems(string changeOperation, Guid signableSetItemsPK, Guid? signableSetGUID, Guid? informationItemGUID)
        {
            var data = (from s in Client.SignableSetItems
                        where s.SignableSetItemsPK == signableSetItemsPK
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.SignableSetGUID = signableSetGUID;
                    data.InformationItemGUID = informationItemGUID;
                }
            }
            else
            {
                data = new SignableSetItems
                {
                    SignableSetItemsPK = signableSetItemsPK,
                    SignableSetGUID = signableSetGUID,
                    InformationItemGUID = informationItemGUID
                };

                Client.AddToSignableSetItems(data);
            }
        }

        /// <summary>
        /// Upserts a SignableSetSignature keyed by its SSignableSetSignaturePK column. userName and
        /// signatureTime are stored as given.
        /// </summary>
        public void AddToSignableSetSignature(string changeOperation, Guid signableSetSignaturePK, Guid? signableSetGUID, string userName, DateTime? signatureTime)
        {
            var data = (from s in Client.SignableSetSignature
                        where s.SSignableSetSignaturePK == signableSetSignaturePK
                        select s).FirstOrDefault();

            if (data != null)
            {
                if (ChangeOperationDelete(changeOperation))
                {
                    Client.DeleteObject(data);
                }
                else
                {
                    data.SignableSetGUID = signableSetGUID;
                    data.UserName = userName;
                    data.SignatureTime = signatureTime;
                }
            }
            else
            {
                data = new SignableSetSignature
                {
                    SSignableSetSignaturePK = signableSetSignaturePK,
                    SignableSetGUID = signableSetGUID,
                    UserName = userName,
                    SignatureTime = signatureTime
                };

                Client.AddToSignableSetSignature(data);
            }
        }


        /// <summary>
        /// Returns the SentAnchor stored for tableName by StoreSyncDetails, or 0 when the table has
        /// no syncTables row. The value is read from the store, so an anchor that is staged but not
        /// yet saved is not seen. Needs Client to be set.
        /// </summary>
        public long TableSyncAnchor(string tableName)
        {
            long returnValue = 0;

            var data = (from s in Client.syncTables
                        where s.TableName == tableName
                        select s).FirstOrDefault();

            if (data != null)
            {
                returnValue = data.SentAnchor;
            }

            return returnValue;
        }

        /// <summary>
        /// Commits every insert, update and delete staged in the shared context and passes options
        /// through to the context's SaveChanges. Without a context it does nothing.
        /// </summary>
        public int SaveChanges(SaveOptions options)
        {
            int returnValue = 0;

            if (Client != null)
            {
                Client.SaveChanges(options);
            }
            return returnValue;
        }

        /// <summary>
        /// Records currentAnchor and clientId for tableName, which serves as the lookup key. It
        /// updates the existing syncTables row or adds a new one. Nothing is written until
        /// SaveChanges, and without a context the call does nothing.
        /// </summary>
        public void StoreSyncDetails(string tableName, long currentAnchor, Guid clientId)
        {
            if (Client != null)
            {
                var data = (from s in Client.syncTables
                            where s.TableName == tableName
                            select s).FirstOrDefault();

                if (data != null)
                {
                    data.SentAnchor = currentAnchor;
                    data.ClientID = clientId;
                }
                else
                {
                    data = new syncTables
                    {
                        TableName = tableName,
                        SentAnchor = currentAnchor,
                        ClientID = clientId
                    };

                    // AddObject names the entity set as a string, so this text must match the
                    // container's set name.
                    Client.AddObject("syncTables", data);
                }
            }
        }

        /// <summary>
        /// Marks every DataTypes row returned by AllDataTypes for deletion. The rows leave the
        /// store only when SaveChanges runs.
        /// </summary>
        public void DeleteDataTypes()
        {
            if (Client != null)
            {
                foreach (var item in AllDataTypes)
                {
                    // Rows from AllDataTypes are attached to this context, which DeleteObject
                    // requires.
                    Client.DeleteObject(item);
                }
            }
        }

        /// <summary>
        /// Returns the InformationItemParents row whose InformationItemGUID equals the item's GUID,
        /// or null when none exists or there is no context. item must not be null when a context
        /// exists. If an item has several parent rows, no ordering decides which one FirstOrDefault
        /// returns.
        /// </summary>
        public InformationItemParents FromInformationItemParents(InformationItem item)
        {
            InformationItemParents returnValue = null;

            if (Client != null)
            {
                returnValue = (from v in Client.InformationItemParents
                               where v.InformationItemGUID == item.InformationItemGUID
                               select v).FirstOrDefault();
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the dt_bigint row with this key, or returns null when it is absent or there is no
        /// context.
        /// </summary>
        public dt_bigint FromBigInt(Guid primaryKey)
        {
            dt_bigint returnValue = null;

            if (Client != null)
            {
                returnValue = (from v in Client.dt_bigint
                               where v.dt_PK == primaryKey
                               select v).FirstOrDefault();
            }

            return returnValue;
        }

        /// <summary>
        /// Same as FromBigInt, for dt_bit.
        /// </summary>
        public dt_bit FromBit(Guid primaryKey)
        {
            dt_bit returnValue = null;

            if (Client != null)
            {
                returnValue = (from v in Client.dt_bit
                               where v.dt_PK == primaryKey
                               select v).FirstOrDefault();
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true only for "D" or "d", using an ordinal case-insensitive comparison. Null,
        /// empty and any other string, such as "U" or "Delete", give false.
        /// </summary>
        private bool ChangeOperationDelete(string changeOperation)
        {
            bool returnValue = false;

            if (!String.IsNullOrEmpty(changeOperation) &&
                String.Compare("D", changeOperation, StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = true;
            }

            return returnValue;
        }
        #endregion Methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes Client only on the first call from Dispose(); the disposed flag turns any later
        /// call into a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                if (Client != null)
                {
                    Client.Dispose();
                    // Once Client is null, the null-checking members return their empty results
                    // instead of using a disposed context.
                    Client = null;
                }
                disposed = true;
            }
        }
        #endregion
    }
}
