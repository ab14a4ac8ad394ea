/*
 * Holds one InformationItem entity of the ds.datModel model as an Entity Framework EntityObject,
 * keyed by InformationItemGUID, with every other column nullable. A caller can build a detached
 * instance through CreateInformationItem, or an object context can fill one. Each setter runs the
 * same sequence: a partial Changing hook, then ReportPropertyChanging to the change tracker, then
 * the store through StructuralObject.SetValidValue, then ReportPropertyChanged, then a partial
 * Changed hook. The DataContract attribute with IsReference=true keeps shared references and
 * cycles intact when instances are serialized.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="InformationItem")]
    public partial class InformationItem : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new InformationItem object.
        /// </summary>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        public static InformationItem CreateInformationItem(global::System.Guid informationItemGUID)
        {
            // Only the key is required, because every other property is nullable and can start at
            // its default. The object is created outside any context, so it must be added to one
            // before it can be saved.
            InformationItem informationItem = new InformationItem();
            informationItem.InformationItemGUID = informationItemGUID;
            return informationItem;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemGUID
        {
            get
            {
                return _InformationItemGUID;
            }
            set
            {
                // Key setters compare first. When the value equals the current key, no hook runs
                // and nothing is reported. Reassigning a loaded entity's own key therefore never
                // reaches the change tracker, which refuses key changes on entities a context has
                // loaded.
                if (_InformationItemGUID != value)
                {
                    this.OnInformationItemGUIDChanging(value);
                    // The tracker is told while the old value is still in the field. The matching
                    // ReportPropertyChanged comes only after the store.
                    this.ReportPropertyChanging("InformationItemGUID");
                    _InformationItemGUID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemGUID");
                    this.OnInformationItemGUIDChanged();
                }
            }
        }
        /// <summary>
        /// Only the guarded setter above writes this field, so every key change in this class
        /// passes through the equality check.
        /// </summary>
        private global::System.Guid _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string InformationItemID
        {
            get
            {
                return _InformationItemID;
            }
            set
            {
                // Non-key setters have no equality check. Assigning the value already held still
                // runs both hooks and both reports, so a caller that wants no notification must
                // compare before assigning.
                this.OnInformationItemIDChanging(value);
                this.ReportPropertyChanging("InformationItemID");
                // The true flag matches IsNullable=true on the attribute, so a null ID is accepted
                // and stored.
                _InformationItemID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemID");
                this.OnInformationItemIDChanged();
            }
        }
        private string _InformationItemID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> InformationItemTypeGUID
        {
            get
            {
                return _InformationItemTypeGUID;
            }
            set
            {
                this.OnInformationItemTypeGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemTypeGUID");
                _InformationItemTypeGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemTypeGUID");
                this.OnInformationItemTypeGUIDChanged();
            }
        }
        private Nullable<global::System.Guid> _InformationItemTypeGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public byte[] InformationItemTimeStamp
        {
            get
            {
                // Byte arrays are read and written through the StructuralObject helpers. Editing
                // bytes inside an array obtained here bypasses the setter, so no change is
                // reported. Assign a whole new array to have the tracker record the change.
                return StructuralObject.GetValidValue(_InformationItemTimeStamp);
            }
            set
            {
                this.OnInformationItemTimeStampChanging(value);
                this.ReportPropertyChanging("InformationItemTimeStamp");
                _InformationItemTimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("InformationItemTimeStamp");
                this.OnInformationItemTimeStampChanged();
            }
        }
        private byte[] _InformationItemTimeStamp;
    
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
                _SessionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
                this.OnSessionIDChanged();
            }
        }
        private Nullable<global::System.Guid> _SessionID;
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Each property has a Changing hook, which gets the incoming value before it is stored,
        /// and a Changed hook, which runs after the store and both reports. Another part of this
        /// partial class may implement any of them. A hook left unimplemented makes its call do
        /// nothing, so the setters work either way.
        /// </summary>
        partial void OnInformationItemGUIDChanging(global::System.Guid value);
        partial void OnInformationItemGUIDChanged();
        partial void OnInformationItemIDChanging(string value);
        partial void OnInformationItemIDChanged();
        partial void OnInformationItemTypeGUIDChanging(Nullable<global::System.Guid> value);
        partial void OnInformationItemTypeGUIDChanged();
        partial void OnInformationItemTimeStampChanging(byte[] value);
        partial void OnInformationItemTimeStampChanged();
        partial void OnHostNameChanging(string value);
        partial void OnHostNameChanged();
        partial void OnUserNameChanging(string value);
        partial void OnUserNameChanged();
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
        #endregion

    
    }
    
}
