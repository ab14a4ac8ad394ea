using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.EfClient
{
    [EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="dt_tinyint")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class dt_tinyint : EntityObject
    {

        public static dt_tinyint Createdt_tinyint(global::System.Byte myValue, global::System.String name, global::System.Guid informationItemGUID, global::System.Guid dt_PK)
        {
            dt_tinyint dt_tinyint = new dt_tinyint();
            dt_tinyint.myValue = myValue;
            dt_tinyint.Name = name;
            dt_tinyint.InformationItemGUID = informationItemGUID;
            dt_tinyint.dt_PK = dt_PK;
            return dt_tinyint;
        }

        #region Primitive Properties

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
                ReportPropertyChanging("myValue");
                _myValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("myValue");
            }
        }
        private global::System.Byte _myValue;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemGUID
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
        private global::System.Guid _InformationItemGUID;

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
                    ReportPropertyChanging("dt_PK");
                    _dt_PK = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("dt_PK");
                }
            }
        }
        private global::System.Guid _dt_PK;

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
        private Nullable<global::System.Guid> _SessionID;

        #endregion

        #region Navigation Properties
    
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ClientModel", "InformationItemdt_tinyint", "InformationItem")]
        public InformationItem InformationItem
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<InformationItem>("ClientModel.InformationItemdt_tinyint", "InformationItem").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<InformationItem>("ClientModel.InformationItemdt_tinyint", "InformationItem").Value = value;
            }
        }
    
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<InformationItem> InformationItemReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<InformationItem>("ClientModel.InformationItemdt_tinyint", "InformationItem");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<InformationItem>("ClientModel.InformationItemdt_tinyint", "InformationItem", value);
                }
            }
        }
    
        #endregion

    }
}
