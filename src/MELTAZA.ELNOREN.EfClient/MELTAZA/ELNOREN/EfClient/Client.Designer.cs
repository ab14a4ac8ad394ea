using System;

namespace MELTAZA.ELNOREN.EfClient {
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="dt_xml")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class dt_xml : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new dt_xml object.
        /// </summary>
        /// <param name="myValue">Initial value of the myValue property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        /// <param name="dt_PK">Initial value of the dt_PK property.</param>
        public static dt_xml Createdt_xml(string myValue, string name, global::System.Guid informationItemGUID, global::System.Guid dt_PK) {
            return new dt_xml {
                myValue = myValue,
                Name = name,
                InformationItemGUID = informationItemGUID,
                dt_PK = dt_PK
            };
        }

         #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string myValue {
            get {
                return this._myValue;
            }
            set {
                this.ReportPropertyChanging("myValue");
                this._myValue = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("myValue");
            }
        }
        private string _myValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                this._Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private global::System.Guid _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid dt_PK {
            get {
                return this._dt_PK;
            }
            set {
                if (this._dt_PK != value) {
                    this.ReportPropertyChanging("dt_PK");
                    this._dt_PK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_xml", "InformationItem")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public MELTAZA.ELNOREN.EfClient.InformationItem InformationItem {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_xml", "InformationItem").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_xml", "InformationItem").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<MELTAZA.ELNOREN.EfClient.InformationItem> InformationItemReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_xml", "InformationItem");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_xml", "InformationItem", value);
                }
            }
        }

        #endregion

    }
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="InformationItem")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class InformationItem : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new InformationItem object.
        /// </summary>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        /// <param name="informationItemTypeGUID">Initial value of the InformationItemTypeGUID property.</param>
        public static InformationItem CreateInformationItem(global::System.Guid informationItemGUID, global::System.Guid informationItemTypeGUID) {
            return new InformationItem {
                InformationItemGUID = informationItemGUID,
                InformationItemTypeGUID = informationItemTypeGUID
            };
        }

         #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                if (this._InformationItemGUID != value) {
                    this.ReportPropertyChanging("InformationItemGUID");
                    this._InformationItemGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemGUID");
                }
            }
        }
        private global::System.Guid _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string InformationItemID {
            get {
                return this._InformationItemID;
            }
            set {
                this.ReportPropertyChanging("InformationItemID");
                this._InformationItemID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemID");
            }
        }
        private string _InformationItemID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemTypeGUID {
            get {
                return this._InformationItemTypeGUID;
            }
            set {
                this.ReportPropertyChanging("InformationItemTypeGUID");
                this._InformationItemTypeGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemTypeGUID");
            }
        }
        private global::System.Guid _InformationItemTypeGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] InformationItemTimeStamp {
            get {
                return global::System.Data.Objects.DataClasses.StructuralObject.GetValidValue(this._InformationItemTimeStamp);
            }
            set {
                this.ReportPropertyChanging("InformationItemTimeStamp");
                this._InformationItemTimeStamp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemTimeStamp");
            }
        }
        private byte[] _InformationItemTimeStamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemTypeInformationItem", "InformationItemType")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public MELTAZA.ELNOREN.EfClient.InformationItemType InformationItemType {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItemType>("ClientModel.InformationItemTypeInformationItem", "InformationItemType").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItemType>("ClientModel.InformationItemTypeInformationItem", "InformationItemType").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<MELTAZA.ELNOREN.EfClient.InformationItemType> InformationItemTypeReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItemType>("ClientModel.InformationItemTypeInformationItem", "InformationItemType");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItemType>("ClientModel.InformationItemTypeInformationItem", "InformationItemType", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemInformationItemUsers", "InformationItemUsers")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.InformationItemUsers> InformationItemUsers {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.InformationItemUsers>("ClientModel.InformationItemInformationItemUsers", "InformationItemUsers");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.InformationItemUsers>("ClientModel.InformationItemInformationItemUsers", "InformationItemUsers", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_nvarCharMax", "dt_nvarCharMax")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_nvarCharMax> dt_nvarCharMax {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_nvarCharMax>("ClientModel.InformationItemdt_nvarCharMax", "dt_nvarCharMax");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_nvarCharMax>("ClientModel.InformationItemdt_nvarCharMax", "dt_nvarCharMax", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_bigint", "dt_bigint")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_bigint> dt_bigint {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_bigint>("ClientModel.InformationItemdt_bigint", "dt_bigint");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_bigint>("ClientModel.InformationItemdt_bigint", "dt_bigint", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_bit", "dt_bit")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_bit> dt_bit {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_bit>("ClientModel.InformationItemdt_bit", "dt_bit");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_bit>("ClientModel.InformationItemdt_bit", "dt_bit", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_datetime", "dt_datetime")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_datetime> dt_datetime {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_datetime>("ClientModel.InformationItemdt_datetime", "dt_datetime");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_datetime>("ClientModel.InformationItemdt_datetime", "dt_datetime", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_float", "dt_float")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_float> dt_float {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_float>("ClientModel.InformationItemdt_float", "dt_float");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_float>("ClientModel.InformationItemdt_float", "dt_float", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_real", "dt_real")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_real> dt_real {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_real>("ClientModel.InformationItemdt_real", "dt_real");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_real>("ClientModel.InformationItemdt_real", "dt_real", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_tinyint", "dt_tinyint")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_tinyint> dt_tinyint {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_tinyint>("ClientModel.InformationItemdt_tinyint", "dt_tinyint");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_tinyint>("ClientModel.InformationItemdt_tinyint", "dt_tinyint", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_varbinaryMax", "dt_varbinaryMax")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_varbinaryMax> dt_varbinaryMax {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_varbinaryMax>("ClientModel.InformationItemdt_varbinaryMax", "dt_varbinaryMax");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_varbinaryMax>("ClientModel.InformationItemdt_varbinaryMax", "dt_varbinaryMax", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_xml", "dt_xml")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_xml> dt_xml {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_xml>("ClientModel.InformationItemdt_xml", "dt_xml");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_xml>("ClientModel.InformationItemdt_xml", "dt_xml", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_guid", "dt_guid")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_guid> dt_guid {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_guid>("ClientModel.InformationItemdt_guid", "dt_guid");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_guid>("ClientModel.InformationItemdt_guid", "dt_guid", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_int", "dt_int")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.dt_int> dt_int {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_int>("ClientModel.InformationItemdt_int", "dt_int");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.dt_int>("ClientModel.InformationItemdt_int", "dt_int", value);
                }
            }
        }

        #endregion

    }
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="InformationItemParents")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class InformationItemParents : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new InformationItemParents object.
        /// </summary>
        /// <param name="informationItemParentsPK">Initial value of the InformationItemParentsPK property.</param>
        public static InformationItemParents CreateInformationItemParents(global::System.Guid informationItemParentsPK) {
            return new InformationItemParents {
                InformationItemParentsPK = informationItemParentsPK
            };
        }

         #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> InformationItemParentGUID {
            get {
                return this._InformationItemParentGUID;
            }
            set {
                this.ReportPropertyChanging("InformationItemParentGUID");
                this._InformationItemParentGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemParentGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemParentGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemParentsPK {
            get {
                return this._InformationItemParentsPK;
            }
            set {
                if (this._InformationItemParentsPK != value) {
                    this.ReportPropertyChanging("InformationItemParentsPK");
                    this._InformationItemParentsPK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemParentsPK");
                }
            }
        }
        private global::System.Guid _InformationItemParentsPK;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        #endregion

    

    }
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="InformationItemType")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class InformationItemType : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new InformationItemType object.
        /// </summary>
        /// <param name="informationItemTypeGUID">Initial value of the InformationItemTypeGUID property.</param>
        public static InformationItemType CreateInformationItemType(global::System.Guid informationItemTypeGUID) {
            return new InformationItemType {
                InformationItemTypeGUID = informationItemTypeGUID
            };
        }

         #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemTypeGUID {
            get {
                return this._InformationItemTypeGUID;
            }
            set {
                if (this._InformationItemTypeGUID != value) {
                    this.ReportPropertyChanging("InformationItemTypeGUID");
                    this._InformationItemTypeGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemTypeGUID");
                }
            }
        }
        private global::System.Guid _InformationItemTypeGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string InformationItemTypeName {
            get {
                return this._InformationItemTypeName;
            }
            set {
                this.ReportPropertyChanging("InformationItemTypeName");
                this._InformationItemTypeName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemTypeName");
            }
        }
        private string _InformationItemTypeName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] InformationItemTypeTimeStamp {
            get {
                return global::System.Data.Objects.DataClasses.StructuralObject.GetValidValue(this._InformationItemTypeTimeStamp);
            }
            set {
                this.ReportPropertyChanging("InformationItemTypeTimeStamp");
                this._InformationItemTypeTimeStamp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemTypeTimeStamp");
            }
        }
        private byte[] _InformationItemTypeTimeStamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemTypeInformationItem", "InformationItem")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<MELTAZA.ELNOREN.EfClient.InformationItem> InformationItem {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemTypeInformationItem", "InformationItem");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemTypeInformationItem", "InformationItem", value);
                }
            }
        }

        #endregion

    }
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="InformationItemUsers")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class InformationItemUsers : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new InformationItemUsers object.
        /// </summary>
        /// <param name="informationItemUsersPK">Initial value of the InformationItemUsersPK property.</param>
        public static InformationItemUsers CreateInformationItemUsers(global::System.Guid informationItemUsersPK) {
            return new InformationItemUsers {
                InformationItemUsersPK = informationItemUsersPK
            };
        }

         #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> InformationItemGUID {
            get {
                return this._InformationItemGUID;
            }
            set {
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private Nullable<global::System.Guid> _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> AssociatedUserGUID {
            get {
                return this._AssociatedUserGUID;
            }
            set {
                this.ReportPropertyChanging("AssociatedUserGUID");
                this._AssociatedUserGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AssociatedUserGUID");
            }
        }
        private Nullable<global::System.Guid> _AssociatedUserGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid InformationItemUsersPK {
            get {
                return this._InformationItemUsersPK;
            }
            set {
                if (this._InformationItemUsersPK != value) {
                    this.ReportPropertyChanging("InformationItemUsersPK");
                    this._InformationItemUsersPK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemUsersPK");
                }
            }
        }
        private global::System.Guid _InformationItemUsersPK;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID {
            get {
                return this._SessionID;
            }
            set {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemInformationItemUsers", "InformationItem")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public MELTAZA.ELNOREN.EfClient.InformationItem InformationItem {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemInformationItemUsers", "InformationItem").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemInformationItemUsers", "InformationItem").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<MELTAZA.ELNOREN.EfClient.InformationItem> InformationItemReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemInformationItemUsers", "InformationItem");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemInformationItemUsers", "InformationItem", value);
                }
            }
        }

        #endregion

    }
}
