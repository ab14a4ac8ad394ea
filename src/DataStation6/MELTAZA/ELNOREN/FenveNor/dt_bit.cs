/*
 * Entity Framework entity that holds one Boolean myValue. It has the same bookkeeping columns as
 * dt_bigint: id, Name, InformationItemGUID, TimeStamp, HostName, UserName and SessionID. dt_PK is
 * the entity key. Createdt_bit sets id, myValue and dt_PK, and every nullable property starts
 * null. Instances are added through Entities.AddTodt_bit and read from Entities.dt_bit. Each
 * setter reports the edit through ReportPropertyChanging and ReportPropertyChanged.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_bit")]
    [DataContract(IsReference=true)]
    public class dt_bit : EntityObject
    {
        /// <summary>
        /// Assigns each required value through its setter. The caller must supply dt_PK, since the
        /// factory creates no GUID.
        /// </summary>
        public static dt_bit Createdt_bit(global::System.Int64 id, global::System.Boolean myValue, global::System.Guid dt_PK)
        {
            dt_bit dt_bit = new dt_bit();
            dt_bit.id = id;
            dt_bit.myValue = myValue;
            dt_bit.dt_PK = dt_PK;
            return dt_bit;
        }

        /// <summary>
        /// id is not the key, so two objects with equal id but different dt_PK values are tracked
        /// as separate entities.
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
        /// myValue is non-nullable, so a bit row always holds true or false. An object created with
        /// new and never assigned reads false.
        /// </summary>
        private global::System.Boolean _myValue;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean myValue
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
                // Passing true to SetValidValue lets Name be null, as declared by IsNullable=true.
                ReportPropertyChanging("Name");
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

        private global::System.Byte[] _TimeStamp;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte[] TimeStamp
        {
            get
            {
                // TimeStamp is read through StructuralObject.GetValidValue, not straight from the
                // field, and its setter accepts null.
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid dt_PK
        {
            get
            {
                return _dt_PK;
            }
            // The key setter compares first, so assigning the current dt_PK raises no
            // notifications. A different value on an attached entity is refused by Entity
            // Framework.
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
        /// SessionID is a Nullable&lt;Guid&gt;, so an unset session reads as null, not as
        /// Guid.Empty.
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
    }
}
