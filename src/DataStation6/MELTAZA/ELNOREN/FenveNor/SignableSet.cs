/*
 * Holds one SignableSet entity of the ds.datModel model as an Entity Framework EntityObject whose
 * key is SignableSetPK, a GUID separate from SignableSetGUID. The GUID, a string ID, a timestamp
 * array and an int version are declared non-nullable, while the owner and the host, user and
 * session columns are nullable. CreateSignableSet fills the declared-required values and the key
 * on a detached object, or a context can fill one. Every setter runs its Changing hook,
 * ReportPropertyChanging, the store through StructuralObject, ReportPropertyChanged and its
 * Changed hook. Only the key setter has an equality check in front.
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
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="SignableSet")]
    public partial class SignableSet : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new SignableSet object.
        /// </summary>
        /// <param name="signableSetGUID">Initial value of the SignableSetGUID property.</param>
        /// <param name="signableSetID">Initial value of the SignableSetID property.</param>
        /// <param name="signableSetTimeStamp">Initial value of the SignableSetTimeStamp property.</param>
        /// <param name="signableSetVersion">Initial value of the SignableSetVersion property.</param>
        /// <param name="signableSetPK">Initial value of the SignableSetPK property.</param>
        public static SignableSet CreateSignableSet(global::System.Guid signableSetGUID, string signableSetID, byte[] signableSetTimeStamp, int signableSetVersion, global::System.Guid signableSetPK)
        {
            SignableSet signableSet = new SignableSet();
            // Takes every value the attributes mark non-nullable, plus the key. SignableSetOwner,
            // HostName, UserName and SessionID stay null until set. Values are assigned in
            // parameter order, key last, each through its own setter.
            signableSet.SignableSetGUID = signableSetGUID;
            signableSet.SignableSetID = signableSetID;
            signableSet.SignableSetTimeStamp = signableSetTimeStamp;
            signableSet.SignableSetVersion = signableSetVersion;
            signableSet.SignableSetPK = signableSetPK;
            return signableSet;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SignableSetGUID
        {
            get
            {
                return _SignableSetGUID;
            }
            set
            {
                // This is not the key, so there is no equality guard. The GUID can be reassigned
                // on a loaded entity like any other column, and assigning the same value still
                // runs both hooks and both reports.
                this.OnSignableSetGUIDChanging(value);
                this.ReportPropertyChanging("SignableSetGUID");
                _SignableSetGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
                this.OnSignableSetGUIDChanged();
            }
        }
        private global::System.Guid _SignableSetGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string SignableSetID
        {
            get
            {
                return _SignableSetID;
            }
            set
            {
                this.OnSignableSetIDChanging(value);
                this.ReportPropertyChanging("SignableSetID");
                // The false flag matches IsNullable=false. A null ID makes SetValidValue throw
                // after the Changing hook and ReportPropertyChanging have run, and the field keeps
                // its previous ID.
                _SignableSetID = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("SignableSetID");
                this.OnSignableSetIDChanged();
            }
        }
        private string _SignableSetID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte[] SignableSetTimeStamp
        {
            get
            {
                // Array access goes through the StructuralObject helpers. Bytes changed inside an
                // array read here are not seen by the setter, so the tracker records a new
                // timestamp only when a whole array is assigned.
                return StructuralObject.GetValidValue(_SignableSetTimeStamp);
            }
            set
            {
                this.OnSignableSetTimeStampChanging(value);
                this.ReportPropertyChanging("SignableSetTimeStamp");
                _SignableSetTimeStamp = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SignableSetTimeStamp");
                this.OnSignableSetTimeStampChanged();
            }
        }
        private byte[] _SignableSetTimeStamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int SignableSetVersion
        {
            get
            {
                return _SignableSetVersion;
            }
            set
            {
                this.OnSignableSetVersionChanging(value);
                this.ReportPropertyChanging("SignableSetVersion");
                // The version is stored exactly as given, and nothing in this class increments or
                // checks it. A caller that bumps it must read it, add one and assign the result;
                // for example, 3 becomes 4 through one setter call.
                _SignableSetVersion = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetVersion");
                this.OnSignableSetVersionChanged();
            }
        }
        private int _SignableSetVersion;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> SignableSetOwner
        {
            get
            {
                return _SignableSetOwner;
            }
            set
            {
                this.OnSignableSetOwnerChanging(value);
                this.ReportPropertyChanging("SignableSetOwner");
                // Null is allowed: the owner is a nullable GUID, and the factory leaves it unset.
                _SignableSetOwner = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetOwner");
                this.OnSignableSetOwnerChanged();
            }
        }
        private Nullable<global::System.Guid> _SignableSetOwner;
        /// <summary>
        /// Backing field for the key property below; only its guarded setter writes it.
        /// </summary>
        private global::System.Guid _SignableSetPK;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SignableSetPK
        {
            get
            {
                return _SignableSetPK;
            }
            set
            {
                // Only the key setter compares first. The same key skips hooks and reports, so
                // reassigning a loaded entity's own key never reaches the tracker. A different key
                // on a loaded entity still reaches the tracker and is refused there.
                if (_SignableSetPK != value)
                {
                    this.OnSignableSetPKChanging(value);
                    this.ReportPropertyChanging("SignableSetPK");
                    _SignableSetPK = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SignableSetPK");
                    this.OnSignableSetPKChanged();
                }
            }
        }
    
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
                // The true flag means a null host name is stored as given.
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
        /// Each property has a Changing hook, which sees the new value while the field still holds
        /// the old one, and a Changed hook, which runs after both reports. Unimplemented hooks make
        /// their calls do nothing. A Changing hook that throws stops the setter before anything is
        /// reported.
        /// </summary>
        partial void OnSignableSetGUIDChanging(global::System.Guid value);
        partial void OnSignableSetGUIDChanged();
        partial void OnSignableSetIDChanging(string value);
        partial void OnSignableSetIDChanged();
        partial void OnSignableSetTimeStampChanging(byte[] value);
        partial void OnSignableSetTimeStampChanged();
        partial void OnSignableSetVersionChanging(int value);
        partial void OnSignableSetVersionChanged();
        partial void OnSignableSetOwnerChanging(Nullable<global::System.Guid> value);
        partial void OnSignableSetOwnerChanged();
        partial void OnSignableSetPKChanging(global::System.Guid value);
        partial void OnSignableSetPKChanged();
        partial void OnHostNameChanging(string value);
        partial void OnHostNameChanged();
        partial void OnUserNameChanging(string value);
        partial void OnUserNameChanged();
        partial void OnSessionIDChanging(Nullable<global::System.Guid> value);
        partial void OnSessionIDChanged();
        #endregion

    
    }
    
}
