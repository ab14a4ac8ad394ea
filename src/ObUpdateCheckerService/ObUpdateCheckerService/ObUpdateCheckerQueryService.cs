namespace ObUpdateCheckerService {
    using System.Runtime.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientDetailInformation", Namespace="http://schemas.datacontract.org/2004/07/ObUpdateCheckerService")]
    public class ClientDetailInformation : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Guid ObGuidField;
        
        private string OperatingSystemField;
        
        private System.Guid PkField;
        
        private System.DateTime ReportDateField;
        
        private System.DateTime UploadDateField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ObGuid {
            get {
                return this.ObGuidField;
            }
            set {
                this.ObGuidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OperatingSystem {
            get {
                return this.OperatingSystemField;
            }
            set {
                this.OperatingSystemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Pk {
            get {
                return this.PkField;
            }
            set {
                this.PkField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ReportDate {
            get {
                return this.ReportDateField;
            }
            set {
                this.ReportDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime UploadDate {
            get {
                return this.UploadDateField;
            }
            set {
                this.UploadDateField = value;
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IObUpdateCheckerQueryService")]
public interface IObUpdateCheckerQueryService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsPk", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsPkResponse")]
    System.Guid[] RetrieveClientDetailsPk(string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsPk", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsPkResponse")]
    System.Threading.Tasks.Task<System.Guid[]> RetrieveClientDetailsPkAsync(string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/ProgramUpdates", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/ProgramUpdatesResponse")]
    bool ProgramUpdates(string updates, string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/ProgramUpdates", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/ProgramUpdatesResponse")]
    System.Threading.Tasks.Task<bool> ProgramUpdatesAsync(string updates, string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetails", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsResponse")]
    ObUpdateCheckerService.ClientDetailInformation RetrieveClientDetails(System.Guid pk, string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetails", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/RetrieveClientDetailsResponse")]
    System.Threading.Tasks.Task<ObUpdateCheckerService.ClientDetailInformation> RetrieveClientDetailsAsync(System.Guid pk, string clientSecret, string accessToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/UpdateDownloadFlag", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/UpdateDownloadFlagResponse")]
    void UpdateDownloadFlag(System.Guid pk);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerQueryService/UpdateDownloadFlag", ReplyAction="http://tempuri.org/IObUpdateCheckerQueryService/UpdateDownloadFlagResponse")]
    System.Threading.Tasks.Task UpdateDownloadFlagAsync(System.Guid pk);
}
