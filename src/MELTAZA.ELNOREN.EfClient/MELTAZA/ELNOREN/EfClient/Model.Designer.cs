using System;

namespace MELTAZA.ELNOREN.EfClient {
    
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="SignableSet")]
    public partial class SignableSet : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new SignableSet object.
        /// </summary>
        /// <param name="signableSetPK">Initial value of the SignableSetPK property.</param>
        public static SignableSet CreateSignableSet(global::System.Guid signableSetPK) {
            SignableSet signableSet = new SignableSet();
            signableSet.SignableSetPK = signableSetPK;
            return signableSet;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SignableSetGUID {
            get {
                return this._SignableSetGUID;
            }
            set {
                this.OnSignableSetGUIDChanging(value);
                this.ReportPropertyChanging("SignableSetGUID");
                this._SignableSetGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
                this.OnSignableSetGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SignableSetGUID;
        partial void OnSignableSetGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnSignableSetGUIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string SignableSetID {
            get {
                return this._SignableSetID;
            }
            set {
                this.OnSignableSetIDChanging(value);
                this.ReportPropertyChanging("SignableSetID");
                this._SignableSetID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SignableSetID");
                this.OnSignableSetIDChanged();
            }
        }
        private string _SignableSetID;
        partial void OnSignableSetIDChanging(string value);
        partial void OnSignableSetIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public byte[] SignableSetTimeStamp {
            get {
                return global::System.Data.Objects.DataClasses.StructuralObject.GetValidValue(this._SignableSetTimeStamp);
            }
            set {
                this.OnSignableSetTimeStampChanging(value);
                this.ReportPropertyChanging("SignableSetTimeStamp");
                this._SignableSetTimeStamp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SignableSetTimeStamp");
                this.OnSignableSetTimeStampChanged();
            }
        }
        private byte[] _SignableSetTimeStamp;
        partial void OnSignableSetTimeStampChanging(byte[] value);
        partial void OnSignableSetTimeStampChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<int> SignableSetVersion {
            get {
                return this._SignableSetVersion;
            }
            set {
                this.OnSignableSetVersionChanging(value);
                this.ReportPropertyChanging("SignableSetVersion");
                this._SignableSetVersion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetVersion");
                this.OnSignableSetVersionChanged();
            }
        }
        private Nullable<int> _SignableSetVersion;
        partial void OnSignableSetVersionChanging(Nullable<int> value);
        partial void OnSignableSetVersionChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SignableSetOwner {
            get {
                return this._SignableSetOwner;
            }
            set {
                this.OnSignableSetOwnerChanging(value);
                this.ReportPropertyChanging("SignableSetOwner");
                this._SignableSetOwner = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetOwner");
                this.OnSignableSetOwnerChanged();
            }
        }
        private Nullable<global::System.Guid> _SignableSetOwner;
        partial void OnSignableSetOwnerChanging(Nullable<global::System.Guid> value);
        partial void OnSignableSetOwnerChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Guid SignableSetPK {
            get {
                return this._SignableSetPK;
            }
            set {
                if ((this._SignableSetPK != value)) {
                    this.OnSignableSetPKChanging(value);
                    this.ReportPropertyChanging("SignableSetPK");
                    this._SignableSetPK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SignableSetPK");
                    this.OnSignableSetPKChanged();
                }
            }
        }
        private global::System.Guid _SignableSetPK;
        partial void OnSignableSetPKChanging(global::System.Guid value);
        partial void OnSignableSetPKChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.OnSessionIDChanging(value);
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="SignableSetItems")]
    public partial class SignableSetItems : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new SignableSetItems object.
        /// </summary>
        /// <param name="signableSetItemsPK">Initial value of the SignableSetItemsPK property.</param>
        public static SignableSetItems CreateSignableSetItems(global::System.Guid signableSetItemsPK) {
            SignableSetItems signableSetItems = new SignableSetItems();
            signableSetItems.SignableSetItemsPK = signableSetItemsPK;
            return signableSetItems;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SignableSetGUID {
            get {
                return this._SignableSetGUID;
            }
            set {
                this.OnSignableSetGUIDChanging(value);
                this.ReportPropertyChanging("SignableSetGUID");
                this._SignableSetGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
                this.OnSignableSetGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SignableSetGUID;
        partial void OnSignableSetGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnSignableSetGUIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                this.OnInformationItemGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
                this.OnInformationItemGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;
        partial void OnInformationItemGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnInformationItemGUIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Guid SignableSetItemsPK {
            get {
                return this._SignableSetItemsPK;
            }
            set {
                if ((this._SignableSetItemsPK != value)) {
                    this.OnSignableSetItemsPKChanging(value);
                    this.ReportPropertyChanging("SignableSetItemsPK");
                    this._SignableSetItemsPK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SignableSetItemsPK");
                    this.OnSignableSetItemsPKChanged();
                }
            }
        }
        private global::System.Guid _SignableSetItemsPK;
        partial void OnSignableSetItemsPKChanging(global::System.Guid value);
        partial void OnSignableSetItemsPKChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.OnSessionIDChanging(value);
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="SignableSetSignature")]
    public partial class SignableSetSignature : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new SignableSetSignature object.
        /// </summary>
        /// <param name="sSignableSetSignaturePK">Initial value of the SSignableSetSignaturePK property.</param>
        public static SignableSetSignature CreateSignableSetSignature(global::System.Guid sSignableSetSignaturePK) {
            SignableSetSignature signableSetSignature = new SignableSetSignature();
            signableSetSignature.SSignableSetSignaturePK = sSignableSetSignaturePK;
            return signableSetSignature;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SignableSetGUID {
            get {
                return this._SignableSetGUID;
            }
            set {
                this.OnSignableSetGUIDChanging(value);
                this.ReportPropertyChanging("SignableSetGUID");
                this._SignableSetGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
                this.OnSignableSetGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SignableSetGUID;
        partial void OnSignableSetGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnSignableSetGUIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string UserName {
            get {
                return this._UserName;
            }
            set {
                this.OnUserNameChanging(value);
                this.ReportPropertyChanging("UserName");
                this._UserName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
                this.OnUserNameChanged();
            }
        }
        private string _UserName;
        partial void OnUserNameChanging(string value);
        partial void OnUserNameChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.DateTime> SignatureTime {
            get {
                return this._SignatureTime;
            }
            set {
                this.OnSignatureTimeChanging(value);
                this.ReportPropertyChanging("SignatureTime");
                this._SignatureTime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignatureTime");
                this.OnSignatureTimeChanged();
            }
        }
        private Nullable<global::System.DateTime> _SignatureTime;
        partial void OnSignatureTimeChanging(Nullable<global::System.DateTime> value);
        partial void OnSignatureTimeChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Guid SSignableSetSignaturePK {
            get {
                return this._SSignableSetSignaturePK;
            }
            set {
                if ((this._SSignableSetSignaturePK != value)) {
                    this.OnSSignableSetSignaturePKChanging(value);
                    this.ReportPropertyChanging("SSignableSetSignaturePK");
                    this._SSignableSetSignaturePK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SSignableSetSignaturePK");
                    this.OnSSignableSetSignaturePKChanged();
                }
            }
        }
        private global::System.Guid _SSignableSetSignaturePK;
        partial void OnSSignableSetSignaturePKChanging(global::System.Guid value);
        partial void OnSSignableSetSignaturePKChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.OnSessionIDChanging(value);
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="syncTables")]
    public partial class syncTables : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new syncTables object.
        /// </summary>
        /// <param name="tableName">Initial value of the TableName property.</param>
        /// <param name="sentAnchor">Initial value of the SentAnchor property.</param>
        /// <param name="clientID">Initial value of the ClientID property.</param>
        public static syncTables CreatesyncTables(string tableName, global::System.Int64 sentAnchor, global::System.Guid clientID) {
            syncTables syncTables = new syncTables();
            syncTables.TableName = tableName;
            syncTables.SentAnchor = sentAnchor;
            syncTables.ClientID = clientID;
            return syncTables;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public string TableName {
            get {
                return this._TableName;
            }
            set {
                if ((this._TableName != value)) {
                    this.OnTableNameChanging(value);
                    this.ReportPropertyChanging("TableName");
                    this._TableName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("TableName");
                    this.OnTableNameChanged();
                }
            }
        }
        private string _TableName;
        partial void OnTableNameChanging(string value);
        partial void OnTableNameChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int64 SentAnchor {
            get {
                return this._SentAnchor;
            }
            set {
                this.OnSentAnchorChanging(value);
                this.ReportPropertyChanging("SentAnchor");
                this._SentAnchor = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SentAnchor");
                this.OnSentAnchorChanged();
            }
        }
        private global::System.Int64 _SentAnchor;
        partial void OnSentAnchorChanging(global::System.Int64 value);
        partial void OnSentAnchorChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Guid ClientID {
            get {
                return this._ClientID;
            }
            set {
                this.OnClientIDChanging(value);
                this.ReportPropertyChanging("ClientID");
                this._ClientID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ClientID");
                this.OnClientIDChanged();
            }
        }
        private global::System.Guid _ClientID;
        partial void OnClientIDChanging(global::System.Guid value);
        partial void OnClientIDChanged();
    }
    #endregion
    
}
