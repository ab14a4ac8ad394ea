/*
 * Defines the dt_bigint entity: a row that holds an optional long value and an optional name,
 * keyed by the Guid dt_PK and linked to one InformationItem. The scalar setters send a report
 * before and after each assignment so that the context's state manager records the change. The two
 * navigation members read and write the same InformationItem relationship end through the
 * RelationshipManager, one as the related entity and one as its EntityReference. An instance made
 * by Createdt_bigint is inserted by passing it to AddTodt_bigint and then calling SaveChanges on
 * the context.
 */
namespace MELTAZA.ELNOREN.EfClient
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Ties the class to the dt_bigint type in the ClientModel conceptual model. IsReference keeps
    /// object identity under DataContract serialization, so an object reached twice is written once
    /// and referred to afterwards.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="dt_bigint")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_bigint : EntityObject
    {
        /// <summary>
        /// Takes only the two Guids because they are the only non-nullable properties; myValue,
        /// Name and SessionID stay null until set.
        /// </summary>
        public static dt_bigint Createdt_bigint(global::System.Guid informationItemGUID, global::System.Guid dt_PK)
        {
            dt_bigint dt_bigint = new dt_bigint();
            dt_bigint.InformationItemGUID = informationItemGUID;
            dt_bigint.dt_PK = dt_PK;
            return dt_bigint;
        }
        private Nullable<long> _myValue;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> myValue
        {
            get
            {
                return this._myValue;
            }
            set
            {
                this.ReportPropertyChanging("myValue");
                this._myValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("myValue");
            }
        }
        private string _Name;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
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
                // Name is nullable here, unlike in dt_bit, so a null name is stored without error.
                this._Name = StructuralObject.SetValidValue(value, true);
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
                // Reports only when the key really differs. A change report on the key of a
                // tracked entity throws, so reassigning the same dt_PK stays harmless.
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
    	/// XmlSerializer and SOAP serialization skip this property, while DataContract
    	/// serialization still includes it. Reading it on a tracked entity with lazy loading on
    	/// loads the InformationItem if it has not been loaded yet.
    	/// </summary>
    	[global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_bigint", "InformationItem")]
        public global::MELTAZA.ELNOREN.EfClient.InformationItem InformationItem
        {
            get
            {
                // Returns the Value of the EntityReference for the InformationItemdt_bigint
                // association, using the same relationship and role names as the attribute above.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bigint", "InformationItem").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bigint", "InformationItem").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference itself and hides it from property grids, so callers can call
        /// Load or check IsLoaded directly instead of relying on lazy loading.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<global::MELTAZA.ELNOREN.EfClient.InformationItem> InformationItemReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bigint", "InformationItem");
            }
            set
            {
                // A null assignment is ignored rather than clearing the link. A non-null one goes
                // through InitializeRelatedReference, which is how a deserialized reference gets
                // restored through this DataMember setter.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bigint", "InformationItem", value);
                }
            }
        }
    }
}
