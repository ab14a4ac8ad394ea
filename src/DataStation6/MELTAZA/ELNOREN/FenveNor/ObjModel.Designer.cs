namespace MELTAZA.ELNOREN.FenveNor
{
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_float")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_float : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_float object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_float Createdt_float(global::System.Int64 id, global::System.Double myValue, global::System.Guid dt_PK)
        {
            dt_float dt_float = new dt_float();
            dt_float.id = id;
            dt_float.myValue = myValue;
            dt_float.dt_PK = dt_PK;
            return dt_float;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.Double _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_guid")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_guid : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_guid object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_guid Createdt_guid(global::System.Int64 id, global::System.Guid myValue, global::System.Guid dt_PK)
        {
            dt_guid dt_guid = new dt_guid();
            dt_guid.id = id;
            dt_guid.myValue = myValue;
            dt_guid.dt_PK = dt_PK;
            return dt_guid;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.Guid _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_int")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_int : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_int object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_int Createdt_int(global::System.Int64 id, global::System.Int32 myValue, global::System.Guid dt_PK)
        {
            dt_int dt_int = new dt_int();
            dt_int.id = id;
            dt_int.myValue = myValue;
            dt_int.dt_PK = dt_PK;
            return dt_int;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.Int32 _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_nvarCharMax")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_nvarCharMax : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_nvarCharMax object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_nvarCharMax Createdt_nvarCharMax(global::System.Int64 id, global::System.String myValue, global::System.Guid dt_PK)
        {
            dt_nvarCharMax dt_nvarCharMax = new dt_nvarCharMax();
            dt_nvarCharMax.id = id;
            dt_nvarCharMax.myValue = myValue;
            dt_nvarCharMax.dt_PK = dt_PK;
            return dt_nvarCharMax;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.String _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_real")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_real : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_real object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_real Createdt_real(global::System.Int64 id, global::System.Single myValue, global::System.Guid dt_PK)
        {
            dt_real dt_real = new dt_real();
            dt_real.id = id;
            dt_real.myValue = myValue;
            dt_real.dt_PK = dt_PK;
            return dt_real;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Single myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.Single _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="dt_tinyint")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_tinyint : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new dt_tinyint object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_tinyint Createdt_tinyint(global::System.Int64 id, global::System.Byte myValue, global::System.Guid dt_PK)
        {
            dt_tinyint dt_tinyint = new dt_tinyint();
            dt_tinyint.id = id;
            dt_tinyint.myValue = myValue;
            dt_tinyint.dt_PK = dt_PK;
            return dt_tinyint;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("id");
                _id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("id");
            }
        }
        private global::System.Int64 _id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte myValue
        {
            get
            {
                return _myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private global::System.Byte _myValue;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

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
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.Byte[] _TimeStamp;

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
                if (_dt_PK != value)
                {
                    this.ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("HostName");
                _HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                this.ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;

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
                this.ReportPropertyChanging("SessionID");
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
    
    }
    #endregion
    
}
