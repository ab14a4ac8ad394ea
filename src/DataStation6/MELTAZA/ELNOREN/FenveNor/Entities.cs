/*
 * Entity Framework ObjectContext for the Entities container. It exposes one lazily created
 * ObjectSet per entity set, plus AddTo methods that queue new entities for insertion. Queries
 * start from a set property. New objects go in through an AddTo method and are written when the
 * base class's SaveChanges runs. Every constructor turns on lazy loading. Each set name string
 * must match the container's entity set name exactly, or CreateObjectSet and AddObject fail at run
 * time.
 */
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    public class Entities : ObjectContext
    {
        /// <summary>
        /// Backing fields for the set properties. Each stays null until its property is first read,
        /// and from then on holds the same ObjectSet for the life of this context.
        /// </summary>
        private ObjectSet<DataTypes> _DataTypes;
        private ObjectSet<dt_bigint> _dt_bigint;
        private ObjectSet<dt_bit> _dt_bit;
        private ObjectSet<dt_datetime> _dt_datetime;
        private ObjectSet<dt_float> _dt_float;
        private ObjectSet<dt_guid> _dt_guid;
        private ObjectSet<dt_int> _dt_int;
        private ObjectSet<dt_nvarCharMax> _dt_nvarCharMax;
        private ObjectSet<dt_real> _dt_real;
        private ObjectSet<dt_tinyint> _dt_tinyint;
        private ObjectSet<dt_varbinaryMax> _dt_varbinaryMax;
        private ObjectSet<dt_xml> _dt_xml;
        private ObjectSet<InformationItem> _InformationItem;
        private ObjectSet<InformationItemParents> _InformationItemParents;
        private ObjectSet<InformationItemType> _InformationItemType;
        private ObjectSet<InformationItemUsers> _InformationItemUsers;
        private ObjectSet<SignableSet> _SignableSet;
        private ObjectSet<SignableSetItems> _SignableSetItems;
        private ObjectSet<SignableSetSignature> _SignableSetSignature;
        private ObjectSet<ClientSyncVersion> _ClientSyncVersion;

        #region Constructors

        /// <summary>
        /// "name=Entities" makes Entity Framework read the connection string named Entities from
        /// the application configuration. The second argument names the entity container used to
        /// resolve set names.
        /// </summary>
        public Entities()
            : base("name=Entities", "Entities")
        {
            // With lazy loading on, related entities load the first time a navigation property is
            // read. That only works while this context has not been disposed.
            ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Takes a full entity connection string, with metadata, provider and provider connection
        /// string, instead of a configuration lookup.
        /// </summary>
        public Entities(string connectionString)
            : base(connectionString, "Entities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Reuses an existing EntityConnection. The container name is still Entities, so the
        /// connection's metadata must define that container.
        /// </summary>
        public Entities(EntityConnection connection)
            : base(connection, "Entities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion
    
        #region ObjectSet Properties

        public ObjectSet<DataTypes> DataTypes
        {
            // On the first read the field is null, so CreateObjectSet builds the set and the
            // assignment caches it. Later reads return the cached set. Example: two reads of
            // DataTypes on one context give the same ObjectSet, while a new Entities starts again
            // from null.
            get { return _DataTypes  ?? (_DataTypes = CreateObjectSet<DataTypes>("DataTypes")); }
        }

        public ObjectSet<dt_bigint> dt_bigint
        {
            get { return _dt_bigint  ?? (_dt_bigint = CreateObjectSet<dt_bigint>("dt_bigint")); }
        }

        public ObjectSet<dt_bit> dt_bit
        {
            get { return _dt_bit  ?? (_dt_bit = CreateObjectSet<dt_bit>("dt_bit")); }
        }

        public ObjectSet<dt_datetime> dt_datetime
        {
            get { return _dt_datetime  ?? (_dt_datetime = CreateObjectSet<dt_datetime>("dt_datetime")); }
        }

        public ObjectSet<dt_float> dt_float
        {
            get { return _dt_float  ?? (_dt_float = CreateObjectSet<dt_float>("dt_float")); }
        }

        public ObjectSet<dt_guid> dt_guid
        {
            get { return _dt_guid  ?? (_dt_guid = CreateObjectSet<dt_guid>("dt_guid")); }
        }

        public ObjectSet<dt_int> dt_int
        {
            get { return _dt_int  ?? (_dt_int = CreateObjectSet<dt_int>("dt_int")); }
        }

        public ObjectSet<dt_nvarCharMax> dt_nvarCharMax
        {
            get { return _dt_nvarCharMax  ?? (_dt_nvarCharMax = CreateObjectSet<dt_nvarCharMax>("dt_nvarCharMax")); }
        }

        public ObjectSet<dt_real> dt_real
        {
            get { return _dt_real  ?? (_dt_real = CreateObjectSet<dt_real>("dt_real")); }
        }

        public ObjectSet<dt_tinyint> dt_tinyint
        {
            get { return _dt_tinyint  ?? (_dt_tinyint = CreateObjectSet<dt_tinyint>("dt_tinyint")); }
        }

        public ObjectSet<dt_varbinaryMax> dt_varbinaryMax
        {
            get { return _dt_varbinaryMax  ?? (_dt_varbinaryMax = CreateObjectSet<dt_varbinaryMax>("dt_varbinaryMax")); }
        }

        public ObjectSet<dt_xml> dt_xml
        {
            get { return _dt_xml  ?? (_dt_xml = CreateObjectSet<dt_xml>("dt_xml")); }
        }

        /// <summary>
        /// The sets from here on are declared the same way as the dt_ sets: the name string passed
        /// to CreateObjectSet is what ties each property to its entity set in the container.
        /// </summary>
        public ObjectSet<InformationItem> InformationItem
        {
            get { return _InformationItem  ?? (_InformationItem = CreateObjectSet<InformationItem>("InformationItem")); }
        }

        public ObjectSet<InformationItemParents> InformationItemParents
        {
            get { return _InformationItemParents  ?? (_InformationItemParents = CreateObjectSet<InformationItemParents>("InformationItemParents")); }
        }

        public ObjectSet<InformationItemType> InformationItemType
        {
            get { return _InformationItemType  ?? (_InformationItemType = CreateObjectSet<InformationItemType>("InformationItemType")); }
        }

        public ObjectSet<InformationItemUsers> InformationItemUsers
        {
            get { return _InformationItemUsers  ?? (_InformationItemUsers = CreateObjectSet<InformationItemUsers>("InformationItemUsers")); }
        }

        public ObjectSet<SignableSet> SignableSet
        {
            get { return _SignableSet  ?? (_SignableSet = CreateObjectSet<SignableSet>("SignableSet")); }
        }

        public ObjectSet<SignableSetItems> SignableSetItems
        {
            get { return _SignableSetItems  ?? (_SignableSetItems = CreateObjectSet<SignableSetItems>("SignableSetItems")); }
        }

        public ObjectSet<SignableSetSignature> SignableSetSignature
        {
            get { return _SignableSetSignature  ?? (_SignableSetSignature = CreateObjectSet<SignableSetSignature>("SignableSetSignature")); }
        }

        public ObjectSet<ClientSyncVersion> ClientSyncVersion
        {
            get { return _ClientSyncVersion  ?? (_ClientSyncVersion = CreateObjectSet<ClientSyncVersion>("ClientSyncVersion")); }
        }

        #endregion

        #region AddTo Methods

        /// <summary>
        /// AddObject puts the entity in the Added state under the named set, and nothing reaches
        /// the database until SaveChanges. An object already tracked by another context cannot be
        /// added here; the base class throws.
        /// </summary>
        public void AddToDataTypes(DataTypes dataTypes)
        {
            base.AddObject("DataTypes", dataTypes);
        }

        public void AddTodt_bigint(dt_bigint dt_bigint)
        {
            base.AddObject("dt_bigint", dt_bigint);
        }

        public void AddTodt_bit(dt_bit dt_bit)
        {
            base.AddObject("dt_bit", dt_bit);
        }

        public void AddTodt_datetime(dt_datetime dt_datetime)
        {
            base.AddObject("dt_datetime", dt_datetime);
        }

        public void AddTodt_float(dt_float dt_float)
        {
            base.AddObject("dt_float", dt_float);
        }

        public void AddTodt_guid(dt_guid dt_guid)
        {
            base.AddObject("dt_guid", dt_guid);
        }

        public void AddTodt_int(dt_int dt_int)
        {
            base.AddObject("dt_int", dt_int);
        }

        public void AddTodt_nvarCharMax(dt_nvarCharMax dt_nvarCharMax)
        {
            base.AddObject("dt_nvarCharMax", dt_nvarCharMax);
        }

        public void AddTodt_real(dt_real dt_real)
        {
            base.AddObject("dt_real", dt_real);
        }

        public void AddTodt_tinyint(dt_tinyint dt_tinyint)
        {
            base.AddObject("dt_tinyint", dt_tinyint);
        }

        public void AddTodt_varbinaryMax(dt_varbinaryMax dt_varbinaryMax)
        {
            base.AddObject("dt_varbinaryMax", dt_varbinaryMax);
        }

        public void AddTodt_xml(dt_xml dt_xml)
        {
            base.AddObject("dt_xml", dt_xml);
        }

        /// <summary>
        /// These AddTo methods differ only in the set name they pass. If a set name is misspelled,
        /// the call still compiles but fails when it runs.
        /// </summary>
        public void AddToInformationItem(InformationItem informationItem)
        {
            base.AddObject("InformationItem", informationItem);
        }

        public void AddToInformationItemParents(InformationItemParents informationItemParents)
        {
            base.AddObject("InformationItemParents", informationItemParents);
        }

        public void AddToInformationItemType(InformationItemType informationItemType)
        {
            base.AddObject("InformationItemType", informationItemType);
        }

        public void AddToInformationItemUsers(InformationItemUsers informationItemUsers)
        {
            base.AddObject("InformationItemUsers", informationItemUsers);
        }

        public void AddToSignableSet(SignableSet signableSet)
        {
            base.AddObject("SignableSet", signableSet);
        }

        public void AddToSignableSetItems(SignableSetItems signableSetItems)
        {
            base.AddObject("SignableSetItems", signableSetItems);
        }

        public void AddToSignableSetSignature(SignableSetSignature signableSetSignature)
        {
            base.AddObject("SignableSetSignature", signableSetSignature);
        }

        /// <summary>
        /// Adding a ClientSyncVersion whose SyncClient key is already tracked here conflicts with
        /// the existing entry, so reuse the tracked object instead of adding a second one.
        /// </summary>
        public void AddToClientSyncVersion(ClientSyncVersion clientSyncVersion)
        {
            base.AddObject("ClientSyncVersion", clientSyncVersion);
        }

        #endregion
    }
}
