namespace MELTAZA.ELNOREN.FenveNor
{
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="SignableSetSignature")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SignableSetSignature : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SignableSetSignature object.
        /// </summary>
        /// <param name="signableSetGUID">Initial value of the SignableSetGUID property.</param>
        /// <param name="userName">Initial value of the UserName property.</param>
        /// <param name="signatureTime">Initial value of the SignatureTime property.</param>
        /// <param name="sSignableSetSignaturePK">Initial value of the SSignableSetSignaturePK property.</param>
        public static SignableSetSignature CreateSignableSetSignature(global::System.Guid signableSetGUID, global::System.String userName, global::System.DateTime signatureTime, global::System.Guid sSignableSetSignaturePK)
        {
            SignableSetSignature signableSetSignature = new SignableSetSignature();
            signableSetSignature.SignableSetGUID = signableSetGUID;
            signableSetSignature.UserName = userName;
            signableSetSignature.SignatureTime = signatureTime;
            signableSetSignature.SSignableSetSignaturePK = sSignableSetSignaturePK;
            return signableSetSignature;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid SignableSetGUID
        {
            get
            {
                return _SignableSetGUID;
            }
            set
            {
                this.ReportPropertyChanging("SignableSetGUID");
                _SignableSetGUID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignableSetGUID");
            }
        }
        private global::System.Guid _SignableSetGUID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                this.ReportPropertyChanging("UserName");
                _UserName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("UserName");
            }
        }
        private global::System.String _UserName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime SignatureTime
        {
            get
            {
                return _SignatureTime;
            }
            set
            {
                this.ReportPropertyChanging("SignatureTime");
                _SignatureTime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SignatureTime");
            }
        }
        private global::System.DateTime _SignatureTime;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid SSignableSetSignaturePK
        {
            get
            {
                return _SSignableSetSignaturePK;
            }
            set
            {
                if (_SSignableSetSignaturePK != value)
                {
                    this.ReportPropertyChanging("SSignableSetSignaturePK");
                    _SSignableSetSignaturePK = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SSignableSetSignaturePK");
                }
            }
        }
        private global::System.Guid _SSignableSetSignaturePK;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String HostName
        {
            get
            {
                return _HostName;
            }
            set
            {
                this.ReportPropertyChanging("HostName");
                _HostName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }
        private global::System.String _HostName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String SUserName
        {
            get
            {
                return _SUserName;
            }
            set
            {
                this.ReportPropertyChanging("SUserName");
                _SUserName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SUserName");
            }
        }
        private global::System.String _SUserName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                this.ReportPropertyChanging("SessionID");
                _SessionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionID");
            }
        }
        private global::System.Nullable<global::System.Guid> _SessionID;

        #endregion
    }

    #endregion
}
