/*
 * Entity Framework entity that holds one DateTime myValue. It has the same bookkeeping columns as
 * dt_bigint and dt_bit: id, Name, InformationItemGUID, TimeStamp, HostName, UserName and
 * SessionID. dt_PK is the entity key. Createdt_datetime sets id, myValue and dt_PK, and the
 * nullable properties stay null until assigned. Instances go in through Entities.AddTodt_datetime
 * and come back through Entities.dt_datetime. Every setter notifies the change tracker before and
 * after the assignment.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_datetime")]
    [DataContract(IsReference=true)]
    public class dt_datetime : EntityObject
    {
        /// <summary>
        /// Each argument goes through its setter. The factory does not create dt_PK, so the caller
        /// must pass the key GUID.
        /// </summary>
        public static dt_datetime Createdt_datetime(global::System.Int64 id, global::System.DateTime myValue, global::System.Guid dt_PK)
        {
            dt_datetime dt_datetime = new dt_datetime();
            dt_datetime.id = id;
            dt_datetime.myValue = myValue;
            dt_datetime.dt_PK = dt_PK;
            return dt_datetime;
        }

        /// <summary>
        /// id has EntityKeyProperty=false, so identity inside the context rests on dt_PK alone,
        /// whatever id holds.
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
        /// myValue is non-nullable. If it is never assigned, for example on an object made with new
        /// instead of the factory, it stays at DateTime.MinValue.
        /// </summary>
        private global::System.DateTime _myValue;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime myValue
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
                // Name may be null because SetValidValue gets true here, which matches
                // IsNullable=true.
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
            // The getter returns StructuralObject.GetValidValue(_TimeStamp) rather than the field
            // itself. Null is allowed on set.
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
                // The equality guard keeps an unchanged key from raising notifications. Changing
                // dt_PK on an attached entity is refused by Entity Framework, so set it before
                // adding the object.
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
        /// SessionID is Nullable&lt;Guid&gt;, so no session reads as null rather than Guid.Empty.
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
