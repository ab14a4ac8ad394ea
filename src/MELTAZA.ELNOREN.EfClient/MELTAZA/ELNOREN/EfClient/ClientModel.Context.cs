/*
 * Provides one Entity Framework ObjectContext over the ClientModel container. Each constructor
 * picks where the connection comes from and turns lazy loading on. Each read-only property hands
 * out a cached ObjectSet for one entity set, and each AddTo method queues a new entity for
 * insertion into the set of the same name. Because the property and its AddTo method use the same
 * set-name string, an entity added through AddToX is tracked in set X and is written on the next
 * SaveChanges of this same context. The ObjectSet fields are the shared state: they start null,
 * are filled on first property access, and are then reused for the life of the context.
 */
namespace MELTAZA.ELNOREN.EfClient
{
    using System.Data.Objects;

    /// <summary>
    /// Derives from ObjectContext, so each instance owns its own object state manager: entities
    /// read through its sets or added through its AddTo methods are tracked and saved per instance.
    /// </summary>
    public class ClientModelContainer : ObjectContext
    {
        /// <summary>
        /// Backing field for the DataTypes property; it stays null until that property is first
        /// read, and every other ObjectSet field below follows the same rule.
        /// </summary>
        private ObjectSet<DataTypes> _DataTypes;
        /// <summary>
        /// The "name=" form makes the base class look up the connection string called
        /// ClientModelContainer in the application configuration. The second argument sets
        /// ClientModelContainer as the default container, which is what lets the bare entity set
        /// names used below resolve.
        /// </summary>
        public ClientModelContainer() : base("name=ClientModelContainer", "ClientModelContainer")
        {
            // With lazy loading on, reading a navigation property such as InformationItem on a
            // tracked entity loads the related row on demand instead of leaving it unloaded; all
            // three constructors set this, so behaviour does not depend on which one was used.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        /// <summary>
        /// Accepts either a full entity connection string or a "name=..." reference; the default
        /// container name is fixed exactly as in the parameterless constructor.
        /// </summary>
        public ClientModelContainer(string connectionString) : base(connectionString, "ClientModelContainer")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        /// <summary>
        /// Runs on a connection the caller has already built, so the caller chooses the metadata
        /// and store connection instead of the configuration file.
        /// </summary>
        public ClientModelContainer(System.Data.EntityClient.EntityConnection connection) : base(connection, "ClientModelContainer")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// One field per entity set from here on, each null until its matching property first runs.
        /// </summary>
        private ObjectSet<InformationItem> _InformationItem;

        private ObjectSet<InformationItemParents> _InformationItemParents;

        private ObjectSet<InformationItemType> _InformationItemType;

        private ObjectSet<InformationItemUsers> _InformationItemUsers;

        private ObjectSet<SignableSet> _SignableSet;

        private ObjectSet<SignableSetItems> _SignableSetItems;

        private ObjectSet<SignableSetSignature> _SignableSetSignature;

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

        private ObjectSet<syncTables> _syncTables;

        /// <summary>
        /// Creates the ObjectSet on first read and returns that same instance afterwards, so
        /// callers can keep it or re-read the property without a new set being built each time.
        /// </summary>
        public ObjectSet<DataTypes> DataTypes
        {
            get
            {
                // This null check is what makes the caching work; without it every read would call
                // CreateObjectSet again.
                if ((this._DataTypes == null))
                {
                    // The string must name an entity set of type DataTypes in the model's default
                    // container, otherwise CreateObjectSet cannot resolve it and throws.
                    this._DataTypes = base.CreateObjectSet<DataTypes>("DataTypes");
                }
                return this._DataTypes;
            }
        }

        public ObjectSet<InformationItem> InformationItem
        {
            get
            {
                if ((this._InformationItem == null))
                {
                    this._InformationItem = base.CreateObjectSet<InformationItem>("InformationItem");
                }
                return this._InformationItem;
            }
        }

        public ObjectSet<InformationItemParents> InformationItemParents
        {
            get
            {
                if ((this._InformationItemParents == null))
                {
                    this._InformationItemParents = base.CreateObjectSet<InformationItemParents>("InformationItemParents");
                }
                return this._InformationItemParents;
            }
        }

        public ObjectSet<InformationItemType> InformationItemType
        {
            get
            {
                if ((this._InformationItemType == null))
                {
                    this._InformationItemType = base.CreateObjectSet<InformationItemType>("InformationItemType");
                }
                return this._InformationItemType;
            }
        }

        public ObjectSet<InformationItemUsers> InformationItemUsers
        {
            get
            {
                if ((this._InformationItemUsers == null))
                {
                    this._InformationItemUsers = base.CreateObjectSet<InformationItemUsers>("InformationItemUsers");
                }
                return this._InformationItemUsers;
            }
        }

        public ObjectSet<SignableSet> SignableSet
        {
            get
            {
                if ((this._SignableSet == null))
                {
                    this._SignableSet = base.CreateObjectSet<SignableSet>("SignableSet");
                }
                return this._SignableSet;
            }
        }

        public ObjectSet<SignableSetItems> SignableSetItems
        {
            get
            {
                if ((this._SignableSetItems == null))
                {
                    this._SignableSetItems = base.CreateObjectSet<SignableSetItems>("SignableSetItems");
                }
                return this._SignableSetItems;
            }
        }

        public ObjectSet<SignableSetSignature> SignableSetSignature
        {
            get
            {
                if ((this._SignableSetSignature == null))
                {
                    this._SignableSetSignature = base.CreateObjectSet<SignableSetSignature>("SignableSetSignature");
                }
                return this._SignableSetSignature;
            }
        }

        /// <summary>
        /// The dt_ sets come next; the dt_bigint, dt_bit, dt_datetime and dt_float classes each
        /// carry a Guid dt_PK key and a reference to one InformationItem.
        /// </summary>
        public ObjectSet<dt_bigint> dt_bigint
        {
            get
            {
                if ((this._dt_bigint == null))
                {
                    this._dt_bigint = base.CreateObjectSet<dt_bigint>("dt_bigint");
                }
                return this._dt_bigint;
            }
        }

        public ObjectSet<dt_bit> dt_bit
        {
            get
            {
                if ((this._dt_bit == null))
                {
                    this._dt_bit = base.CreateObjectSet<dt_bit>("dt_bit");
                }
                return this._dt_bit;
            }
        }

        public ObjectSet<dt_datetime> dt_datetime
        {
            get
            {
                if ((this._dt_datetime == null))
                {
                    this._dt_datetime = base.CreateObjectSet<dt_datetime>("dt_datetime");
                }
                return this._dt_datetime;
            }
        }

        public ObjectSet<dt_float> dt_float
        {
            get
            {
                if ((this._dt_float == null))
                {
                    this._dt_float = base.CreateObjectSet<dt_float>("dt_float");
                }
                return this._dt_float;
            }
        }

        public ObjectSet<dt_guid> dt_guid
        {
            get
            {
                if ((this._dt_guid == null))
                {
                    this._dt_guid = base.CreateObjectSet<dt_guid>("dt_guid");
                }
                return this._dt_guid;
            }
        }

        public ObjectSet<dt_int> dt_int
        {
            get
            {
                if ((this._dt_int == null))
                {
                    this._dt_int = base.CreateObjectSet<dt_int>("dt_int");
                }
                return this._dt_int;
            }
        }

        public ObjectSet<dt_nvarCharMax> dt_nvarCharMax
        {
            get
            {
                if ((this._dt_nvarCharMax == null))
                {
                    this._dt_nvarCharMax = base.CreateObjectSet<dt_nvarCharMax>("dt_nvarCharMax");
                }
                return this._dt_nvarCharMax;
            }
        }

        public ObjectSet<dt_real> dt_real
        {
            get
            {
                if ((this._dt_real == null))
                {
                    this._dt_real = base.CreateObjectSet<dt_real>("dt_real");
                }
                return this._dt_real;
            }
        }

        public ObjectSet<dt_tinyint> dt_tinyint
        {
            get
            {
                if ((this._dt_tinyint == null))
                {
                    this._dt_tinyint = base.CreateObjectSet<dt_tinyint>("dt_tinyint");
                }
                return this._dt_tinyint;
            }
        }

        public ObjectSet<dt_varbinaryMax> dt_varbinaryMax
        {
            get
            {
                if ((this._dt_varbinaryMax == null))
                {
                    this._dt_varbinaryMax = base.CreateObjectSet<dt_varbinaryMax>("dt_varbinaryMax");
                }
                return this._dt_varbinaryMax;
            }
        }

        public ObjectSet<dt_xml> dt_xml
        {
            get
            {
                if ((this._dt_xml == null))
                {
                    this._dt_xml = base.CreateObjectSet<dt_xml>("dt_xml");
                }
                return this._dt_xml;
            }
        }

        /// <summary>
        /// Same create-once pattern as the sets above, for the syncTables entity set.
        /// </summary>
        public ObjectSet<syncTables> syncTables
        {
            get
            {
                if ((this._syncTables == null))
                {
                    this._syncTables = base.CreateObjectSet<syncTables>("syncTables");
                }
                return this._syncTables;
            }
        }

        /// <summary>
        /// Puts the entity into the Added state under the DataTypes set; nothing reaches the store
        /// until SaveChanges runs on this context. A null entity, or one already tracked by another
        /// context, makes AddObject throw.
        /// </summary>
        public void AddToDataTypes(DataTypes dataTypes)
        {
            // Uses the same set name that the DataTypes property passes to CreateObjectSet, which
            // is why the added entity appears in that set.
            base.AddObject("DataTypes", dataTypes);
        }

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
        /// The dt_ AddTo methods work in the same way. For example, passing an entity built by
        /// dt_bigint.Createdt_bigint(itemGuid, key) queues one insert into the dt_bigint set, keyed
        /// by that key.
        /// </summary>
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
        /// Last of the AddTo methods; a syncTables entity added here is saved together with every
        /// other Added entity on the next SaveChanges.
        /// </summary>
        public void AddTosyncTables(syncTables syncTables)
        {
            base.AddObject("syncTables", syncTables);
        }
    }
}
