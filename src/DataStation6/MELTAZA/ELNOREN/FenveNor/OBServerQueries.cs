using System.Linq;
using System;
using System.Linq.Expressions;
using System.Data;
using System.Data.Objects;
using System.Data.SqlClient;

namespace MELTAZA.ELNOREN.FenveNor
{
    /// <summary>
    /// Query layer over Remote.ServerEntities. Every member checks Remote first, and when it is
    /// null returns null, 0 or Guid.Empty instead of throwing, so a missing server looks the same
    /// as an empty result. This instance owns Remote and disposes it in Dispose.
    /// </summary>
    public class OBServerQueries : IDisposable
    {

        /// <summary>
        /// class instance default constructor
        /// </summary>
        public OBServerQueries()
        {
        }

        /// <summary>
        /// class instance constructor with server instance
        /// </summary>
        /// <param name="remote">Server class instance to use for querying</param>
        public OBServerQueries(ObServer remote)
        {
            // The given server is owned from here on. Dispose disposes it, so it must not be
            // shared with code that keeps using it afterwards.
            Remote = remote;
        }

        /// <summary>
        /// Server instance property
        /// </summary>
        public ObServer Remote { get; set; }

        #region iQueryable Remote Properties

        /// <summary>
        /// All DataTypes with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<DataTypes> AllDataTypes
        {
            // Each read of this and the other All* properties runs a new query on the server;
            // nothing is cached. AppendOnly keeps entities the context already tracks as they are,
            // including unsaved edits, and only attaches rows it does not track yet. An
            // ObjectResult can be enumerated only once, so copy it, for example with ToList, if it
            // is needed twice.
            get
            {
                ObjectResult<DataTypes> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.DataTypes.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All BigInt with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_bigint> AllBigInt
        {
            get
            {
                ObjectResult<dt_bigint> retVal = null;        
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_bigint.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All Bit with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_bit> AllBit
        {
            get
            {
                ObjectResult<dt_bit> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_bit.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All DateTime with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_datetime> AllDateTime
        {
            get
            {
                ObjectResult<dt_datetime> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_datetime.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All Float with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_float> AllFloat
        {
            get
            {
                ObjectResult<dt_float> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_float.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All Guid with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_guid> AllGuid
        {
            get
            {
                ObjectResult<dt_guid> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_guid.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All Int with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_int> AllInt
        {
            get
            {
                ObjectResult<dt_int> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_int.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All NVarCharMax with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_nvarCharMax> AllNvarCharMax
        {
            get
            {
                ObjectResult<dt_nvarCharMax> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_nvarCharMax.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All Real with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_real> AllReal
        {
            get
            {
                ObjectResult<dt_real> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_real.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All TinyInt with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_tinyint> AllTinyInt
        {
            get
            {
                ObjectResult<dt_tinyint> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_tinyint.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All VarBinaryMax with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_varbinaryMax> AllVarBinaryMax
        {
            get
            {
                ObjectResult<dt_varbinaryMax> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_varbinaryMax.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All DT_XML with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<dt_xml> AllXml
        {
            get
            {
                ObjectResult<dt_xml> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.dt_xml.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All InformationItem with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<InformationItem> AllInformationItem
        {
            get
            {
                ObjectResult<InformationItem> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.InformationItem.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All InformationItemParents with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<InformationItemParents> AllInformationItemParents
        {
            get
            {
                ObjectResult<InformationItemParents> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.InformationItemParents.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All InformationItemType with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<InformationItemType> AllInformationItemType
        {
            get
            {
                ObjectResult<InformationItemType> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.InformationItemType.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All InformationItemUsers with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<InformationItemUsers> AllInformationItemUsers
        {
            get
            {
                ObjectResult<InformationItemUsers> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.InformationItemUsers.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All SignableSet with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<SignableSet> AllSignableSet
        {
            get
            {
                ObjectResult<SignableSet> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.SignableSet.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All SignableSetItems with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<SignableSetItems> AllSignableSetItems
        {
            get
            {
                ObjectResult<SignableSetItems> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.SignableSetItems.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        /// <summary>
        /// All SignableSetSignature with merge AppendOnly Option.
        /// </summary>
        public ObjectResult<SignableSetSignature> AllSignableSetSignature
        {
            get
            {
                ObjectResult<SignableSetSignature> retVal = null;
                if (Remote != null)
                    retVal = Remote.ServerEntities.SignableSetSignature.Execute(MergeOption.AppendOnly);
                return retVal;
            }
        }

        #endregion

        #region SaveChanges Method

        /// <summary>
        /// Persists all updates made in the context to the underling database
        /// using the given save options.
        /// </summary>
        /// <param name="options">options</param>
        /// <returns>returns number of entities affected</returns>
        public int SaveChanges(SaveOptions options)
        {
            // Stays 0 when there is no server, which looks the same as a save with nothing to
            // write.
            var retVal = 0;
            if (Remote != null)
                retVal = Remote.ServerEntities.SaveChanges(options);
            return retVal;
        }

        /// <summary>
        /// Retrieve ClientSyncVersion based on syncClient guid
        /// </summary>
        /// <param name="syncClient">sync client guid used to get record</param>
        /// <returns>retrieved ClientSyncVersion</returns>
        public ClientSyncVersion RetrieveSyncDetails(Guid syncClient)
        {
            // Null both when no row has this SyncClient and when there is no server. With several
            // matching rows, the one returned is whichever the database yields first.
            ClientSyncVersion retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.ClientSyncVersion.Where(v => v.SyncClient == syncClient).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Store sync clients current sync version.
        /// </summary>
        /// <param name="syncVersion">current sync version</param>
        /// <param name="syncClient">sync client guid</param>
        /// <param name="syncDate">current sync date</param>
        /// <param name="syncUser">current sync user</param>
        public void StoreSyncDetails(long syncVersion, Guid syncClient, DateTime syncDate, Guid syncUser)
        {
            // Insert-or-update keyed on SyncClient. Nothing is written here; the new or changed
            // row stays pending in the context until SaveChanges is called.
            if (Remote != null)
            {
                // This query goes to the database, so an object added by an earlier call but not
                // yet saved is not found. Two calls for a new client before SaveChanges therefore
                // add two objects.
                ClientSyncVersion syncDetails = Remote.ServerEntities.ClientSyncVersion.Where(v => v.SyncClient == syncClient).FirstOrDefault();
                if (syncDetails != null)
                {
                    // Only the first matching row is updated, and its SyncClient is left as it is.
                    syncDetails.SyncVersion = syncVersion;
                    syncDetails.SyncDate = syncDate;
                    syncDetails.SyncUser = syncUser;
                }
                else
                {
                    syncDetails = new ClientSyncVersion { SyncVersion = syncVersion, SyncClient = syncClient, SyncDate = syncDate, SyncUser = syncUser };
                    // The string must name the context's ClientSyncVersion entity set for
                    // AddObject to accept the object.
                    Remote.ServerEntities.AddObject("ClientSyncVersion", syncDetails);
                }
            }
        }
        #endregion

        #region Primary Key Object Queries

        /// <summary>
        /// Unboxes v only when it already is a T; nothing is parsed or converted. Null, the text
        /// form of a Guid, or a boxed long passed for an int all give default(T), that is
        /// Guid.Empty or 0, and the From* lookups still run their query with that default key.
        /// </summary>
        private static T PrimaryKey<T>(object v)
        {
            T t = default(T);
            if (v is T) 
                t = (T)v;
            return t;
        }

        /// <summary>
        /// Get NVarCharMax from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found NVarCharMax</returns>
        public dt_nvarCharMax FromNvarCharMax(object primaryKey)
        {
            // A primaryKey that is not a boxed Guid becomes the default Guid, and the query below
            // runs with that key.
            Guid pk = PrimaryKey<Guid>(primaryKey);

            dt_nvarCharMax retVal = null;
            
            // Null both when no row has the key and when there is no server.
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_nvarCharMax.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;        
        }

        /// <summary>
        /// Get DataTypes from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type int</param>
        /// <returns>found DataTypes</returns>
        public DataTypes FromDataTypes(object primaryKey)
        {
            DataTypes retVal = null;
            // This table is keyed by int, not Guid. A boxed long or short fails the type check and
            // becomes 0 rather than being converted.
            int pk = PrimaryKey<int>(primaryKey);
            if (Remote != null)
                retVal = Remote.ServerEntities.DataTypes.Where(v => v.DataTypeID == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get BigInt from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found BigInt</returns>
        public dt_bigint FromBigInt(object primaryKey)
        {
            dt_bigint retVal = null;
            Guid pk = PrimaryKey<Guid>(primaryKey);         
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_bigint.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get Bit from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found Bit</returns>
        public dt_bit FromBit(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_bit retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_bit.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get DateTime from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found DateTime</returns>
        public dt_datetime FromDateTime(object primaryKey)
        {
            dt_datetime retVal = null;
            Guid pk = PrimaryKey<Guid>(primaryKey);
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_datetime.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get Float from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found Float</returns>
        public dt_float FromFloat(object primaryKey)
        {
            dt_float retVal = null;
            Guid pk = PrimaryKey<Guid>(primaryKey);
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_float.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get Guid from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found Guid</returns>
        public dt_guid FromGuid(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_guid retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_guid.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get Int from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found Int</returns>
        public dt_int FromInt(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_int retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_int.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get Real from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found Real</returns>
        public dt_real FromReal(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_real retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_real.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get TinyInt from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found TinyInt</returns>
        public dt_tinyint FromTinyint(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_tinyint retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_tinyint.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get VarBinaryMax from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found VarBinaryMax</returns>
        public dt_varbinaryMax FromVarbinaryMax(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_varbinaryMax retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_varbinaryMax.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get DT_XML from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found DT_XML</returns>
        public dt_xml FromXml(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            dt_xml retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.dt_xml.Where(v => v.dt_PK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get InformationItem from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found InformationItem</returns>
        public InformationItem FromInformationItem(object primaryKey)
        {
            // InformationItem is keyed by InformationItemGUID; a key that is not a boxed Guid
            // falls back as in the other lookups.
            Guid pk = PrimaryKey<Guid>(primaryKey);
            InformationItem retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.InformationItem.Where(v => v.InformationItemGUID == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get InformationItemParents from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found InformationItemParents</returns>
        public InformationItemParents FromInformationItemParents(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            InformationItemParents retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.InformationItemParents.Where(v => v.InformationItemParentsPK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get InformationItemType from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found InformationItemType</returns>
        public InformationItemType FromInformationItemType(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            InformationItemType retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.InformationItemType.Where(v => v.InformationItemTypeGUID == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get InformationItemUsers from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found InformationItemUsers</returns>
        public InformationItemUsers FromInformationItemUsers(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            InformationItemUsers retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.InformationItemUsers.Where(v => v.InformationItemUsersPK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get SignableSet from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found SignableSet</returns>
        public SignableSet FromSignableSet(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            SignableSet retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.SignableSet.Where(v => v.SignableSetPK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get SignableSetSignature from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found SignableSetSignature</returns>
        public SignableSetSignature FromSignableSetSignature(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            SignableSetSignature retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.SignableSetSignature.Where(v => v.SSignableSetSignaturePK == pk).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Get SignableSetItems from primary key
        /// </summary>
        /// <param name="primaryKey">object that should be of type Guid</param>
        /// <returns>found SignableSetItems</returns>
        public SignableSetItems FromSignableSetItems(object primaryKey)
        {
            Guid pk = PrimaryKey<Guid>(primaryKey);
            SignableSetItems retVal = null;
            if (Remote != null)
                retVal = Remote.ServerEntities.SignableSetItems.Where(v => v.SignableSetItemsPK == pk).FirstOrDefault();
            return retVal;
        }

        #endregion

        #region Fields of Information Item Query

        /// <summary>
        /// Get NvarCharMax with information item guid
        /// </summary>
        /// <param name="informationItemGuid">Information item guid that is a local property of the NvarCharMax entity</param>
        /// <returns>found NvarCharMax</returns>
        public IQueryable<dt_nvarCharMax> FromNvarCharMaxWithInformationItemGuid(Guid informationItemGuid)
        {
            // Returns a deferred query that runs on Remote's context each time it is enumerated,
            // so it must be consumed before this object is disposed. When there is no server the
            // result is null, not an empty query.
            if (Remote != null)
                return Remote.ServerEntities.dt_nvarCharMax.Where(v => v.InformationItemGUID == informationItemGuid);
            return null;
        }

        #endregion

        #region Query Values that are included in InformationItemUsers record

        /// <summary>
        /// Get found InformationItemUsers where AssociatedUserGUID property matches input parameter "associatedUserGuid"
        /// </summary>
        /// <param name="associatedUserGuid"> a Guid used to search for an InformationItem</param>
        /// <returns>found InformationItemUsers</returns>
        public IQueryable<InformationItemUsers> FromInformationItemUsersWithUserGuid(Guid associatedUserGuid)
        {
            // Deferred like FromNvarCharMaxWithInformationItemGuid: it runs only when enumerated,
            // and must be consumed before Dispose. Null when there is no server.
            if (Remote != null)
                return Remote.ServerEntities.InformationItemUsers.Where(v => v.AssociatedUserGUID == associatedUserGuid);
            return null;
        }

        /// <summary>
        /// Get the guid of the user InformationItem whose InformationItemGUID matches input parameter "guid"
        /// </summary>
        /// <param name="guid"> a Guid used to search for a user InformationItem</param>
        /// <returns>found user guid, or Guid.Empty</returns>
        public Guid FindUserGuidWithGuid(Guid guid)
        {
            Guid retVal = Guid.Empty;
            if (Remote != null)
            {
                // Joins each item to its type and keeps only items whose type name is "user".
                // Because the guid being selected is the one being matched, the result is the
                // input guid itself when that item is a user.
                var result = from v in Remote.ServerEntities.InformationItem join s in Remote.ServerEntities.InformationItemType on v.InformationItemTypeGUID 
                             equals s.InformationItemTypeGUID where s.InformationItemTypeName == "user" && v.InformationItemGUID == guid select v.InformationItemGUID;
                // Count and First each send the query to the server, so a hit costs two round
                // trips. Any item that is missing or not of type "user" leaves Guid.Empty.
                if ((result != null) && (result.Count() > 0))
                    retVal = result.First();
            }
            return retVal;
        }

        /// <summary>
        /// Get the guid of the user InformationItem whose InformationItemID matches input parameter "userSid"
        /// </summary>
        /// <param name="userSid"> a user SID used to search for a user InformationItem</param>
        /// <returns>found user guid, or Guid.Empty</returns>
        public Guid FindUserGuidWithSID(string userSid)
        {
            Guid retVal = Guid.Empty;
            if (Remote != null)
            {
                // Same join as FindUserGuidWithGuid, but matching InformationItemID against the
                // SID text. With no ordering, if several user items share that ID, which guid
                // comes back depends on the database.
                var result = from v in Remote.ServerEntities.InformationItem join s in Remote.ServerEntities.InformationItemType on v.InformationItemTypeGUID
                             equals s.InformationItemTypeGUID where s.InformationItemTypeName == "user" && v.InformationItemID == userSid select v.InformationItemGUID;
                if ((result != null) && (result.Count() > 0))
                    retVal = result.First();
            }
            return retVal;
        }

        #endregion

        #region IDisposable Memeber

        private bool disposed;

        /// <summary>
        /// Disposes of the underlying server instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing. Remote is cleared so later members
            // return null, 0 or Guid.Empty instead of touching a disposed context. A Remote
            // assigned after disposal is never disposed by this class, because the flag stays set.
            if (disposing && !disposed)
            {
                if (Remote != null)
                {
                    Remote.Dispose();
                    Remote = null;
                }

                disposed = true;
            }
        }
        #endregion

    }
}
