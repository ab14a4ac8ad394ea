/*
 * Defines the dt_datetime entity: a row that holds a required DateTime and a required name, keyed
 * by the Guid dt_PK and belonging to one InformationItem. The scalar setters report before and
 * after each write so the owning context records the change. The InformationItem property and
 * InformationItemReference both go through the RelationshipManager to the same association end,
 * one giving the entity and one the reference object. Createdt_datetime builds a complete
 * instance, and AddTodt_datetime followed by SaveChanges on the context stores it.
 */
namespace MELTAZA.ELNOREN.EfClient
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Binds the class to the dt_datetime type of the ClientModel namespace. IsReference keeps
    /// shared objects shared when serialized with DataContract.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="dt_datetime")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_datetime : EntityObject
    {
        /// <summary>
        /// Every non-nullable property is a parameter here. A null name makes the Name setter throw
        /// a ConstraintException before InformationItemGUID and dt_PK are assigned.
        /// </summary>
        public static dt_datetime Createdt_datetime(global::System.DateTime myValue, string name, global::System.Guid informationItemGUID, global::System.Guid dt_PK)
        {
            dt_datetime dt_datetime = new dt_datetime();
            dt_datetime.myValue = myValue;
            dt_datetime.Name = name;
            dt_datetime.InformationItemGUID = informationItemGUID;
            dt_datetime.dt_PK = dt_PK;
            return dt_datetime;
        }
        private global::System.DateTime _myValue;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime myValue
        {
            get
            {
                return this._myValue;
            }
            set
            {
                // DateTime cannot be null, so until set this holds DateTime.MinValue; the factory
                // sets it when the entity is created.
                this.ReportPropertyChanging("myValue");
                this._myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private string _Name;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // With false as the second argument, null is rejected: SetValidValue throws, _Name
                // is left unchanged, and the changing report has already fired.
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.Guid _InformationItemGUID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemGUID
        {
            get
            {
                return this._InformationItemGUID;
            }
            set
            {
                this.ReportPropertyChanging("InformationItemGUID");
                this._InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
            }
        }
        private global::System.Guid _dt_PK;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid dt_PK
        {
            get
            {
                return this._dt_PK;
            }
            set
            {
                // The guard matters for the key: a change report on the key of a tracked entity
                // throws, so writing the same dt_PK again is skipped instead.
                if ((this._dt_PK != value))
                {
                    this.ReportPropertyChanging("dt_PK");
                    this._dt_PK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("dt_PK");
                }
            }
        }
        private Nullable<global::System.Guid> _SessionID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> SessionID
        {
            get
            {
                return this._SessionID;
            }
            set
            {
                this.ReportPropertyChanging("SessionID");
                this._SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
    
    	/// <summary>
    	/// Left out of XML and SOAP serialization but kept for DataContract serialization. On a
    	/// tracked entity with lazy loading on, reading it loads the related InformationItem if
    	/// needed.
    	/// </summary>
    	[global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_datetime", "InformationItem")]
        public global::MELTAZA.ELNOREN.EfClient.InformationItem InformationItem
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_datetime", "InformationItem").Value;
            }
            // Assigning an InformationItem links this row to it, and assigning null removes the
            // link; both go through the same EntityReference as the getter.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_datetime", "InformationItem").Value = value;
            }
        }
        /// <summary>
        /// Makes the EntityReference available directly, hidden from property grids, for explicit
        /// loading and IsLoaded checks.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<global::MELTAZA.ELNOREN.EfClient.InformationItem> InformationItemReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_datetime", "InformationItem");
            }
            set
            {
                // A null value is dropped, leaving the current reference in place. A non-null
                // value is passed to InitializeRelatedReference, the route a deserializer takes
                // through this DataMember setter.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_datetime", "InformationItem", value);
                }
            }
        }
    }
}
