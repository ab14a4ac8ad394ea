/*
 * Defines the dt_bit entity: a row that holds a required bool and a required name, keyed by the
 * Guid dt_PK and tied to one InformationItem. Each scalar setter brackets its assignment with
 * change reports so the tracking context sees the new value. InformationItem and
 * InformationItemReference are two views of the same relationship end kept by the
 * RelationshipManager. Entities made by Createdt_bit are inserted once they are passed to
 * AddTodt_bit and the context is saved.
 */
namespace MELTAZA.ELNOREN.EfClient
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Maps the class to the ClientModel type dt_bit. IsReference makes DataContract serialization
    /// write a shared object once and refer back to it.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="dt_bit")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_bit : EntityObject
    {
        /// <summary>
        /// Requires every non-nullable property, Name included. For example, Createdt_bit(true,
        /// null, itemGuid, key) throws a ConstraintException from the Name setter, so dt_PK is
        /// never assigned.
        /// </summary>
        public static dt_bit Createdt_bit(bool myValue, string name, global::System.Guid informationItemGUID, global::System.Guid dt_PK)
        {
            dt_bit dt_bit = new dt_bit();
            dt_bit.myValue = myValue;
            dt_bit.Name = name;
            dt_bit.InformationItemGUID = informationItemGUID;
            dt_bit.dt_PK = dt_PK;
            return dt_bit;
        }
        private bool _myValue;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool myValue
        {
            get
            {
                return this._myValue;
            }
            set
            {
                // bool cannot be null, so a new entity holds false until myValue is set.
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
                // Passing false refuses null: SetValidValue throws and _Name keeps its old value,
                // although the changing report above has already been sent.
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
                // Only a real change to the key is reported, because reporting a change on the key
                // of a tracked entity throws; assigning the current dt_PK again does nothing.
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
    	/// Hidden from XML and SOAP serialization but kept for DataContract serialization. With
    	/// lazy loading on, reading it on a tracked entity fetches the InformationItem when it is
    	/// not loaded yet.
    	/// </summary>
    	[global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_bit", "InformationItem")]
        public global::MELTAZA.ELNOREN.EfClient.InformationItem InformationItem
        {
            get
            {
                // Reads through the InformationItemdt_bit relationship; the names match the
                // navigation attribute above.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bit", "InformationItem").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bit", "InformationItem").Value = value;
            }
        }
        /// <summary>
        /// Gives direct access to the EntityReference, hidden from designers, for explicit Load
        /// calls or IsLoaded checks.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<global::MELTAZA.ELNOREN.EfClient.InformationItem> InformationItemReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bit", "InformationItem");
            }
            set
            {
                // Null is ignored here instead of clearing the relationship. A non-null reference
                // is handed to InitializeRelatedReference, which restores it after
                // deserialization.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<global::MELTAZA.ELNOREN.EfClient.InformationItem>("ClientModel.InformationItemdt_bit", "InformationItem", value);
                }
            }
        }
    }
}
