/*
 * Holds one InformationItemParents row of the ds.datModel model as an Entity Framework
 * EntityObject: two required GUIDs, InformationItemGUID and InformationItemParentGUID, under a
 * separate key, InformationItemParentsPK. Neither paired GUID is part of the key, so nothing in
 * this class stops two objects with different keys from holding the same pair. Setters follow the
 * hook, report, store, report, hook sequence, and only the key setter checks for an unchanged
 * value.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="InformationItemParents")]
    public partial class InformationItemParents : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new InformationItemParents object.
        /// </summary>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        /// <param name="informationItemParentGUID">Initial value of the InformationItemParentGUID property.</param>
        /// <param name="informationItemParentsPK">Initial value of the InformationItemParentsPK property.</param>
        public static InformationItemParents CreateInformationItemParents(global::System.Guid informationItemGUID, global::System.Guid informationItemParentGUID, global::System.Guid informationItemParentsPK)
        {
            InformationItemParents informationItemParents = new InformationItemParents();
            // All three values are non-nullable, so the factory takes each one. The two non-key
            // GUIDs go through their unguarded setters and the key through its guarded one, on an
            // object no context tracks yet.
            informationItemParents.InformationItemGUID = informationItemGUID;
            informationItemParents.InformationItemParentGUID = informationItemParentGUID;
            informationItemParents.InformationItemParentsPK = informationItemParentsPK;
            return informationItemParents;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                // This is not a key column, so there is no equality check. Reassigning the same
                // GUID still calls both hooks and both reports.
                this.OnInformationItemGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemGUID");
                _InformationItemGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemGUID");
                this.OnInformationItemGUIDChanged();
            }
        }
        private global::System.Guid _InformationItemGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemParentGUID
        {
            get
            {
                return _InformationItemParentGUID;
            }
            set
            {
                this.OnInformationItemParentGUIDChanging(value);
                this.ReportPropertyChanging("InformationItemParentGUID");
                _InformationItemParentGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InformationItemParentGUID");
                this.OnInformationItemParentGUIDChanged();
            }
        }
        private global::System.Guid _InformationItemParentGUID;
        /// <summary>
        /// Backing field for the key property declared just after it; only that property's guarded
        /// setter writes it.
        /// </summary>
        private global::System.Guid _InformationItemParentsPK;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemParentsPK
        {
            get
            {
                return _InformationItemParentsPK;
            }
            set
            {
                // Skips hooks and reports when the key is unchanged. A different key on an entity
                // a context has loaded is refused by the change tracker, so set the key before the
                // object is attached.
                if (_InformationItemParentsPK != value)
                {
                    this.OnInformationItemParentsPKChanging(value);
                    this.ReportPropertyChanging("InformationItemParentsPK");
                    _InformationItemParentsPK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemParentsPK");
                    this.OnInformationItemParentsPKChanged();
                }
            }
        }
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Optional hooks for the three properties; unimplemented ones make their calls do nothing.
        /// A Changing hook that throws stops the setter before anything is reported or stored.
        /// </summary>
        partial void OnInformationItemGUIDChanging(global::System.Guid value);
        partial void OnInformationItemGUIDChanged();
        partial void OnInformationItemParentGUIDChanging(global::System.Guid value);
        partial void OnInformationItemParentGUIDChanged();
        partial void OnInformationItemParentsPKChanging(global::System.Guid value);
        partial void OnInformationItemParentsPKChanged();
        #endregion

    
    }
    
}
