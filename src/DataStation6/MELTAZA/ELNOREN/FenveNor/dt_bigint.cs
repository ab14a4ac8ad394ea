/*
 * Entity Framework entity that holds one Int64 myValue plus bookkeeping columns: a numeric id, an
 * optional Name, an optional InformationItemGUID, a TimeStamp byte array, HostName, UserName,
 * SessionID and a test string. The dt_PK GUID is the entity key, not id. Createdt_bigint sets the
 * three non-nullable values, and every other property starts null. Instances are added through
 * Entities.AddTodt_bigint and queried from Entities.dt_bigint, and the setters report each edit to
 * the tracking context.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_bigint")]
    [DataContract(IsReference=true)]
    public class dt_bigint : EntityObject
    {
        /// <summary>
        /// The factory takes dt_PK exactly as given and generates nothing, so the caller supplies
        /// the key GUID. Nullable properties are left for the caller to set afterwards.
        /// </summary>
        public static dt_bigint Createdt_bigint(global::System.Int64 id, global::System.Int64 myValue, global::System.Guid dt_PK)
        {
            dt_bigint dt_bigint = new dt_bigint();
            dt_bigint.id = id;
            dt_bigint.myValue = myValue;
            dt_bigint.dt_PK = dt_PK;
            return dt_bigint;
        }

        /// <summary>
        /// id is a non-key Int64, so the context tells objects apart by dt_PK alone. Example: two
        /// objects with id 5 and different dt_PK values are two separate entities to the context.
        /// </summary>
        private global::System.Int64 _id;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 id
        {
            get
            {
                return _id;
            }
            set
            {
                ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("id");
            }
        }

        /// <summary>
        /// Int64 covers the full bigint range, so values pass through this property without
        /// narrowing.
        /// </summary>
        private global::System.Int64 _myValue;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("myValue");
            }
        }

        private global::System.String _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                // Passing true allows null, which matches IsNullable=true on Name. HostName,
                // UserName and test below follow the same rule.
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }

        private Nullable<global::System.Guid> _InformationItemGUID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> InformationItemGUID
        {
            get
            {
                return _InformationItemGUID;
            }
            set
            {
                ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InformationItemGUID");
            }
        }

        /// <summary>
        /// The getter goes through StructuralObject.GetValidValue instead of returning the field
        /// directly, and the setter accepts null.
        /// </summary>
        private global::System.Byte[] _TimeStamp;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte[] TimeStamp
        {
            get
            {
                return StructuralObject.GetValidValue(_TimeStamp);
            }
            set
            {
                ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TimeStamp");
            }
        }

        private global::System.Guid _dt_PK;
        /// <summary>
        /// The equality check skips notifications when the same key is assigned again. Entity
        /// Framework rejects a changed key once the entity is attached, so choose dt_PK before
        /// calling AddTodt_bigint.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid dt_PK
        {
            get
            {
                return _dt_PK;
            }
            set
            {
                if (_dt_PK != value)
                {
                    ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("dt_PK");
                }
            }
        }

        private global::System.String _HostName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String HostName
        {
            get
            {
                return _HostName;
            }
            set
            {
                ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("HostName");
            }
        }

        private global::System.String _UserName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// SessionID and InformationItemGUID are Nullable&lt;Guid&gt;, so HasValue tells an unset
        /// value apart from Guid.Empty.
        /// </summary>
        private Nullable<global::System.Guid> _SessionID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SessionID");
            }
        }

        /// <summary>
        /// test is a nullable string found on this type but not on dt_bit or dt_datetime.
        /// </summary>
        private global::System.String _test;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String test
        {
            get
            {
                return _test;
            }
            set
            {
                ReportPropertyChanging("test");
                _test = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("test");
            }
        }
    }
}
