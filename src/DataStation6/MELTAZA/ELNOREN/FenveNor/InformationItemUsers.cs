/*
 * Holds one InformationItemUsers row of the ds.datModel model as an Entity Framework EntityObject,
 * pairing a required InformationItemGUID with a required AssociatedUserGUID under its own key,
 * InformationItemUsersPK. The pair is not the key, so nothing in this class stops two objects from
 * holding the same pair. CreateInformationItemUsers fills all three on a detached object. Every
 * setter reports to the change tracker around the store, and only the key setter skips unchanged
 * values.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="InformationItemUsers")]
    public partial class InformationItemUsers : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new InformationItemUsers object.
        /// </summary>
        /// <param name="informationItemGUID">Initial value of the InformationItemGUID property.</param>
        /// <param name="associatedUserGUID">Initial value of the AssociatedUserGUID property.</param>
        /// <param name="informationItemUsersPK">Initial value of the InformationItemUsersPK property.</param>
        public static InformationItemUsers CreateInformationItemUsers(global::System.Guid informationItemGUID, global::System.Guid associatedUserGUID, global::System.Guid informationItemUsersPK)
        {
            InformationItemUsers informationItemUsers = new InformationItemUsers();
            // The two non-key GUIDs are set before the key. Each assignment runs the full hook and
            // report sequence even though no context tracks the object yet.
            informationItemUsers.InformationItemGUID = informationItemGUID;
            informationItemUsers.AssociatedUserGUID = associatedUserGUID;
            informationItemUsers.InformationItemUsersPK = informationItemUsersPK;
            return informationItemUsers;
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
        public global::System.Guid AssociatedUserGUID
        {
            get
            {
                return _AssociatedUserGUID;
            }
            set
            {
                // There is no equality guard because this is not a key column. Assigning the same
                // user GUID still notifies both hooks and the tracker.
                this.OnAssociatedUserGUIDChanging(value);
                this.ReportPropertyChanging("AssociatedUserGUID");
                _AssociatedUserGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AssociatedUserGUID");
                this.OnAssociatedUserGUIDChanged();
            }
        }
        private global::System.Guid _AssociatedUserGUID;
        /// <summary>
        /// Backing field of the key property below, written only through its guarded setter.
        /// </summary>
        private global::System.Guid _InformationItemUsersPK;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid InformationItemUsersPK
        {
            get
            {
                return _InformationItemUsersPK;
            }
            set
            {
                // Returns without hooks or reports when the key is unchanged. Any different value
                // goes to the tracker, which refuses key changes on entities a context has loaded,
                // so set the key before the object is attached.
                if (_InformationItemUsersPK != value)
                {
                    this.OnInformationItemUsersPKChanging(value);
                    this.ReportPropertyChanging("InformationItemUsersPK");
                    _InformationItemUsersPK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("InformationItemUsersPK");
                    this.OnInformationItemUsersPKChanged();
                }
            }
        }
        #endregion
        #region Partial Methods
        
        /// <summary>
        /// Any bodies for these hooks live in another part of this partial class; missing ones make
        /// their calls do nothing. A throwing Changing hook aborts the setter before any report or
        /// store.
        /// </summary>
        partial void OnInformationItemGUIDChanging(global::System.Guid value);
        partial void OnInformationItemGUIDChanged();
        partial void OnAssociatedUserGUIDChanging(global::System.Guid value);
        partial void OnAssociatedUserGUIDChanged();
        partial void OnInformationItemUsersPKChanging(global::System.Guid value);
        partial void OnInformationItemUsersPKChanged();
        #endregion

    
    }
    
}
