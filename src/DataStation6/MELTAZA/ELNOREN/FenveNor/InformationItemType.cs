/*
 * Holds one InformationItemType entity of the ds.datModel model as an Entity Framework
 * EntityObject, keyed by InformationItemTypeGUID, with a required type name and nullable
 * audit-style columns. CreateInformationItemType builds a detached instance from the two required
 * values, or a context can fill one. Each setter runs its Changing hook, reports to the change
 * tracker, stores through StructuralObject, reports again and runs its Changed hook. Only the key
 * setter first checks whether the value changed.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="InformationItemType")]
    public partial class InformationItemType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new InformationItemType object.
        /// </summary>
        /// <param name="informationItemTypeGUID">Initial value of the InformationItemTypeGUID property.</param>
        /// <param name="informationItemTypeName">Initial value of the InformationItemTypeName property.</param>
        public static InformationItemType CreateInformationItemType(global::System.Guid informationItemTypeGUID, string informationItemTypeName)
        {
            InformationItemType informationItemType = new InformationItemType();
            // The name is required. Passing null here fails inside the name setter and no object
            // is returned; the key setter has already run on the discarded instance by then.
            informationItemType.InformationItemTypeGUID = informationItemTypeGUID;
            informationItemType.InformationItemTypeName = informationItemTypeName;
            return informationItemType;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemTypeGUID
        {
            get
            {
                return _InformationItemTypeGUID;
            }
            set
            {
                // Equal keys skip hooks and reports entirely, so reassigning a loaded entity's own
                // key does nothing. A different key still goes to the tracker, which refuses key
                // changes on entities a context has loaded.
                if (_InformationItemTypeGUID != value)
                {
                    this.OnInformationItemTypeGUIDChanging(value);
                    this.ReportPropertyChanging("InformationItemTypeGUID");
                    _InformationItemTypeGUID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemTypeGUID");
                    this.OnInformationItemTypeGUIDChanged();
                }
            }
        }
        private global::System.Guid _InformationItemTypeGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string InformationItemTypeName
        {
            get
            {
                return _InformationItemTypeName;
            }
            set
            {
                this.OnInformationItemTypeNameChanging(value);
                this.ReportPropertyChanging("InformationItemTypeName");
                // The false flag matches IsNullable=false, so SetValidValue rejects a null name
                // with an exception. By then the Changing hook and ReportPropertyChanging have
                // already run. The field still holds the old name, and neither
                // ReportPropertyChanged nor the Changed hook runs.
                _InformationItemTypeName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("InformationItemTypeName");
                this.OnInformationItemTypeNameChanged();
            }
        }
        private string _InformationItemTypeName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public byte[] InformationItemTypeTimeStamp
        {
            get
            {
                // Array reads and writes go through the StructuralObject helpers. Changing bytes
                // inside a returned array does not pass through the setter, so the tracker sees no
                // change unless a new array is assigned.
                return StructuralObject.GetValidValue(_InformationItemTypeTimeStamp);
            }
            set
            {
                this.OnInformationItemTypeTimeStampChanging(value);
                this.ReportPropertyChanging("InformationItemTypeTimeStamp");
                // Passes true, so a null timestamp is stored, as IsNullable=true allows.
                _InformationItemTypeTimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemTypeTimeStamp");
                this.OnInformationItemTypeTimeStampChanged();
            }
        }
        private byte[] _InformationItemTypeTimeStamp;
    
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
                // This is a nullable Guid stored through the overload without a flag, so assigning
                // null clears the session value.
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Partial hook declarations; any other part of the class may give them bodies. A Changing
        /// hook sees the new value while the field still holds the old one. That makes it the place
        /// to check a change before it is reported.
        /// </summary>
        partial void OnInformationItemTypeGUIDChanging(global::System.Guid value);
        partial void OnInformationItemTypeGUIDChanged();
        partial void OnInformationItemTypeNameChanging(string value);
        partial void OnInformationItemTypeNameChanged();
        partial void OnInformationItemTypeTimeStampChanging(byte[] value);
        partial void OnInformationItemTypeTimeStampChanged();
        partial void OnHostNameChanging(string value);
        partial void OnHostNameChanged();
        partial void OnUserNameChanging(string value);
        partial void OnUserNameChanged();
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
        #endregion

    
    }
    
}
