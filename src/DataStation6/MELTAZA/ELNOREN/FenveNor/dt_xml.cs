/*
 * Holds one dt_xml entity of the ds.datModel model as an Entity Framework EntityObject. It has a
 * required long id and a required string myValue, several nullable columns, and a GUID key dt_PK.
 * Createdt_xml or a context supplies instances. Every setter runs its Changing hook, a
 * ReportPropertyChanging call, the store through StructuralObject, ReportPropertyChanged and its
 * Changed hook. Only dt_PK skips unchanged values.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_xml")]
    public partial class dt_xml : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_xml object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_xml Createdt_xml(long id, string myValue, global::System.Guid dt_PK)
        {
            dt_xml dt_xml = new dt_xml();
            // id, myValue and dt_PK are the non-nullable values, so the factory requires them. A
            // null myValue throws inside its setter after id is set, and the caller gets no
            // object.
            dt_xml.id = id;
            dt_xml.myValue = myValue;
            dt_xml.dt_PK = dt_PK;
            return dt_xml;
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
                // This is not a key, so there is no equality check. Every assignment, even of the
                // current number, runs the hooks and reports.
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
        public string myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.OnmyValueChanging(value);
                this.ReportPropertyChanging("myValue");
                // The false flag matches IsNullable=false, so null throws after the Changing hook
                // and ReportPropertyChanging have run, with the old text left in the field. Any
                // non-null string is stored as given; this class does no parsing or format check
                // on it.
                _myValue = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("myValue");
                this.OnmyValueChanged();
            }
        }
        private string _myValue;
    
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
                // The true flag means a null name is allowed and stored.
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
                // Byte arrays pass through the StructuralObject helpers. Edits to the bytes of a
                // returned array never reach the setter, so only assigning a new array is reported
                // to the tracker.
                return StructuralObject.GetValidValue(_TimeStamp);
            }
            set
            {
                this.OnTimeStampChanging(value);
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
                this.OnTimeStampChanged();
            }
        }
        private byte[] _TimeStamp;
    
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
                // Equal keys return early with no hooks or reports. A new key on an entity a
                // context has loaded is refused by the tracker, so assign dt_PK before attaching
                // the object.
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
        /// Written only by the guarded dt_PK setter above.
        /// </summary>
        private global::System.Guid _dt_PK;
    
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
                // This is a nullable GUID, so assigning null clears the session value.
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Nine hook pairs, one per property; unimplemented ones make their calls do nothing. An
        /// implemented Changing hook that throws stops the setter before the tracker hears of the
        /// change or the field is written.
        /// </summary>
        partial void OnidChanging(long value);
        partial void OnidChanged();
        partial void OnmyValueChanging(string value);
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
