/*
 * Holds one dt_varbinaryMax entity of the ds.datModel model as an Entity Framework EntityObject.
 * It has a required long id and a required byte array myValue, several nullable columns, and a
 * GUID key dt_PK. The id property is not the key, so it can change on a loaded entity like any
 * other column. Instances come from Createdt_varbinaryMax or a context. Each setter runs its
 * Changing hook, reports to the change tracker before and after storing through StructuralObject,
 * then runs its Changed hook, and only dt_PK first checks for an unchanged value.
 */
namespace MELTAZA.ELNOREN.FenveNor
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_varbinaryMax")]
    public partial class dt_varbinaryMax : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_varbinaryMax object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_varbinaryMax Createdt_varbinaryMax(long id, byte[] myValue, global::System.Guid dt_PK)
        {
            dt_varbinaryMax dt_varbinaryMax = new dt_varbinaryMax();
            // Requires id, myValue and the key because those three are non-nullable. A null
            // myValue fails in its setter after id has already been set, so no object is returned.
            dt_varbinaryMax.id = id;
            dt_varbinaryMax.myValue = myValue;
            dt_varbinaryMax.dt_PK = dt_PK;
            return dt_varbinaryMax;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long id
        {
            get
            {
                return _id;
            }
            set
            {
                // id is an ordinary non-key long, so there is no equality check. Reassigning the
                // same number still runs both hooks and both reports.
                this.OnidChanging(value);
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
                this.OnidChanged();
            }
        }
        private long _id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte[] myValue
        {
            get
            {
                // The array is read through GetValidValue. Changing bytes inside it does not call
                // the setter, so the tracker records new content only when a whole array is
                // assigned to myValue.
                return StructuralObject.GetValidValue(_myValue);
            }
            set
            {
                this.OnmyValueChanging(value);
                this.ReportPropertyChanging("myValue");
                // The false flag matches IsNullable=false. A null array throws here after the
                // Changing hook and ReportPropertyChanging have run, leaving the old array in the
                // field.
                _myValue = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("myValue");
                this.OnmyValueChanged();
            }
        }
        private byte[] _myValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.OnNameChanging(value);
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
                this.OnNameChanged();
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.OnInformationItemGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemGUID");
                // This is a nullable GUID, so null is a valid value, and the factory leaves it
                // unset.
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
                this.OnInformationItemGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public byte[] TimeStamp
        {
            get
            {
                return StructuralObject.GetValidValue(_TimeStamp);
            }
            set
            {
                this.OnTimeStampChanging(value);
                this.ReportPropertyChanging("TimeStamp");
                // Unlike myValue, the timestamp passes true, so null is stored.
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
                this.OnTimeStampChanged();
            }
        }
        private byte[] _TimeStamp;
        /// <summary>
        /// Backing field for dt_PK, declared above its property; only the guarded setter writes it.
        /// </summary>
        private global::System.Guid _dt_PK;
        /// <summary>
        /// No Metadata Documentation available.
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
                // This is the only guarded setter in the class, and an unchanged key skips hooks
                // and reports. A different key on an entity a context has loaded is refused by the
                // tracker, so set dt_PK before the object is attached.
                if (_dt_PK != value)
                {
                    this.Ondt_PKChanging(value);
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                    this.Ondt_PKChanged();
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string HostName
        {
            get
            {
                return _HostName;
            }
            set
            {
                this.OnHostNameChanging(value);
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
                this.OnHostNameChanged();
            }
        }
        private string _HostName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                this.OnUserNameChanging(value);
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
                this.OnUserNameChanged();
            }
        }
        private string _UserName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.OnSessionIDChanging(value);
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Hook pairs for all nine properties. Bodies may come from another part of this partial
        /// class, and missing ones make their calls do nothing. Changing hooks get the incoming
        /// value while the old one is still stored.
        /// </summary>
        partial void OnidChanging(long value);
        partial void OnidChanged();
        partial void OnmyValueChanging(byte[] value);
        partial void OnmyValueChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnInformationItemGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnInformationItemGUIDChanged();
        partial void OnTimeStampChanging(byte[] value);
        partial void OnTimeStampChanged();
        partial void Ondt_PKChanging(global::System.Guid value);
        partial void Ondt_PKChanged();
        partial void OnHostNameChanging(string value);
        partial void OnHostNameChanged();
        partial void OnUserNameChanging(string value);
        partial void OnUserNameChanged();
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
        #endregion

    
    }
    
}
