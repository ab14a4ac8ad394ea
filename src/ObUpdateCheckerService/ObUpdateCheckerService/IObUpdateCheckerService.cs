/*
 * Declares the WCF service contract that clients call for advertising text and update information.
 * Each operation comes in a blocking and a Task-returning form that share the same Action and
 * ReplyAction, so both forms map to one message exchange on the wire. ConfigurationName is the
 * name that endpoint configuration uses to find this contract.
 */
namespace ObUpdateCheckerService {
    using global::System;
    

    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IObUpdateCheckerService")]
    public interface IObUpdateCheckerService {
        
        /// <summary>
        /// Sends an integer and receives advertising text as a string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerService/GetAdvertising", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetAdvertisingResponse")]
        string GetAdvertising(int value);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerService/GetAdvertising", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetAdvertisingResponse")]
        global::System.Threading.Tasks.Task<string> GetAdvertisingAsync(int value);
        
        /// <summary>
        /// Sends an UpdateInformation object and receives another UpdateInformation back in reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformation", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformationResponse")]
        UpdateInformation GetUpdateInformation(UpdateInformation composite);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformation", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformationResponse")]
        global::System.Threading.Tasks.Task<UpdateInformation> GetUpdateInformationAsync(UpdateInformation composite);
    }
}
