namespace WCFServiceWebRole1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FeedbackItem", Namespace="http://schemas.datacontract.org/2004/07/WCFServiceWebRole1")]
    public class FeedbackItem : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime DateSubmittedField;
        
        private string DescriptionField;
        
        private WCFServiceWebRole1.FeedbackContact EndUserField;
        
        private string FeedbackItemGuidField;
        
        private System.Collections.Generic.Dictionary<string, WCFServiceWebRole1.FeedbackInformation> FeedbackItemsField;
        
        private int IDField;
        
        private string LocationField;
        
        private WCFServiceWebRole1.FeedbackContact EvvoDorUserField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateSubmitted {
            get {
                return this.DateSubmittedField;
            }
            set {
                this.DateSubmittedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WCFServiceWebRole1.FeedbackContact EndUser {
            get {
                return this.EndUserField;
            }
            set {
                this.EndUserField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeedbackItemGuid {
            get {
                return this.FeedbackItemGuidField;
            }
            set {
                this.FeedbackItemGuidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.Dictionary<string, WCFServiceWebRole1.FeedbackInformation> FeedbackItems {
            get {
                return this.FeedbackItemsField;
            }
            set {
                this.FeedbackItemsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Location {
            get {
                return this.LocationField;
            }
            set {
                this.LocationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WCFServiceWebRole1.FeedbackContact EvvoDorUser {
            get {
                return this.EvvoDorUserField;
            }
            set {
                this.EvvoDorUserField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FeedbackInformation", Namespace="http://schemas.datacontract.org/2004/07/WCFServiceWebRole1")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<string, WCFServiceWebRole1.FeedbackInformation>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WCFServiceWebRole1.FeedbackItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WCFServiceWebRole1.FeedbackContact))]
    public class FeedbackInformation : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string FeedbackGuidField;
        
        private string FileExtensionField;

        private object InfoValueField;

        private string ValueTypeField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeedbackGuid {
            get {
                return this.FeedbackGuidField;
            }
            set {
                this.FeedbackGuidField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileExtension {
            get {
                return this.FileExtensionField;
            }
            set {
                this.FileExtensionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object InfoValue {
            get {
                return this.InfoValueField;
            }
            set {
                this.InfoValueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ValueType {
            get {
                return this.ValueTypeField;
            }
            set {
                this.ValueTypeField = value;
            }
        }
    }
}

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[global::System.ServiceModel.MessageContractAttribute(WrapperName="UploadRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class UploadRequest {
    
    [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
    public string ClientId;
    
    [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public System.IO.Stream Stream;
    
    public UploadRequest() {
    }
    
    public UploadRequest(string ClientId, System.IO.Stream Stream) {
        this.ClientId = ClientId;
        this.Stream = Stream;
    }
}

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[global::System.ServiceModel.MessageContractAttribute(WrapperName="UploadResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public class UploadResponse {
    
    [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public bool UploadSucceeded;
    
    [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string FeedbackId;
    
    [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
    public string Message;
    
    public UploadResponse() {
    }
    
    public UploadResponse(bool UploadSucceeded, string FeedbackId, string Message) {
        this.UploadSucceeded = UploadSucceeded;
        this.FeedbackId = FeedbackId;
        this.Message = Message;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IFeedbackService")]
public interface IFeedbackService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFeedbackService/FeedbackFromClient", ReplyAction="http://tempuri.org/IFeedbackService/FeedbackFromClientResponse")]
    string FeedbackFromClient(string clientId, WCFServiceWebRole1.FeedbackItem feedbackItemFromClient);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFeedbackService/FeedbackFromClient", ReplyAction="http://tempuri.org/IFeedbackService/FeedbackFromClientResponse")]
    System.Threading.Tasks.Task<string> FeedbackFromClientAsync(string clientId, WCFServiceWebRole1.FeedbackItem feedbackItemFromClient);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFeedbackService/FeedbackStreamFromClient", ReplyAction="http://tempuri.org/IFeedbackService/FeedbackStreamFromClientResponse")]
    UploadResponse FeedbackStreamFromClient(UploadRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFeedbackService/FeedbackStreamFromClient", ReplyAction="http://tempuri.org/IFeedbackService/FeedbackStreamFromClientResponse")]
    System.Threading.Tasks.Task<UploadResponse> FeedbackStreamFromClientAsync(UploadRequest request);
}
