namespace MELTAZA.ELNOREN.FenveNor {
    using System;
    using System.Data.Objects.DataClasses;
    
    /// <summary>
    /// There are no comments for SignableSetItems in the schema.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="SignableSetItems")]
    public partial class SignableSetItems : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new SignableSetItems object.
        /// </summary>
        /// <param name="signableSetGUID">Initial value of the SignableSetGUID property.</param>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        /// <param name="signableSetItemsPK">Initial value of the SignableSetItemsPK property.</param>
        public static SignableSetItems CreateSignableSetItems(global::System.Guid signableSetGUID, global::System.Guid informationItemGUID, global::System.Guid signableSetItemsPK) {
            SignableSetItems signableSetItems = new SignableSetItems();
            signableSetItems.SignableSetGUID = signableSetGUID;
            signableSetItems.InformationItemGUID = informationItemGUID;
            signableSetItems.SignableSetItemsPK = signableSetItemsPK;
            return signableSetItems;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Guid SignableSetGUID {
            get {
                return this._SignableSetGUID;
            }
            set {
                this.OnSignableSetGUIDChanging(value);
                this.ReportPropertyChanging("SignableSetGUID");
                this._SignableSetGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
                this.OnSignableSetGUIDChanged();
            }
        }
        private global::System.Guid _SignableSetGUID;
        partial void OnSignableSetGUIDChanging(global::System.Guid value);
        partial void OnSignableSetGUIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Guid InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                this.OnInformationItemGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
                this.OnInformationItemGUIDChanged();
            }
        }
        private global::System.Guid _InformationItemGUID;
        partial void OnInformationItemGUIDChanging(global::System.Guid value);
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
                    this._SignableSetItemsPK = StructuralObject.SetValidValue(value);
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
        public string HostName {
            get {
                return this._HostName;
            }
            set {
                this.OnHostNameChanging(value);
                this.ReportPropertyChanging("HostName");
                this._HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
                this.OnHostNameChanged();
            }
        }
        private string _HostName;
        partial void OnHostNameChanging(string value);
        partial void OnHostNameChanged();
    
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
                this._UserName = StructuralObject.SetValidValue(value, true);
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
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.OnSessionIDChanging(value);
                this.ReportPropertyChanging("SessionID");
                this._SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
    }
}
