namespace WcfClient.ObUpdateCheckerService {
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;

    /// <summary>
    /// The service reference to the update checker service (its contract is
    /// ObUpdateCheckerService.IObUpdateCheckerService in 106): the report goes in ClientInfo, the
    /// answer comes back in ServerInfo.
    /// </summary>
    [DataContract(Name="UpdateInformation", Namespace="http://schemas.datacontract.org/2004/07/ObUpdateCheckerService")]
    public class UpdateInformation {

        [DataMember]
        public string ClientInfo { get; set; }

        [DataMember]
        public string ServerInfo { get; set; }
    }

    [ServiceContract(ConfigurationName="ObUpdateCheckerService.IObUpdateCheckerService")]
    public interface IObUpdateCheckerService {

        [OperationContract(Action="http://tempuri.org/IObUpdateCheckerService/GetAdvertising", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetAdvertisingResponse")]
        string GetAdvertising(int value);

        [OperationContract(Action="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformation", ReplyAction="http://tempuri.org/IObUpdateCheckerService/GetUpdateInformationResponse")]
        UpdateInformation GetUpdateInformation(UpdateInformation composite);
    }

    /// <summary>
    /// The endpoint comes from the configuration name or from the binding and address given.
    /// </summary>
    public partial class ObUpdateCheckerServiceClient : ClientBase<IObUpdateCheckerService>, IObUpdateCheckerService {

        public ObUpdateCheckerServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public ObUpdateCheckerServiceClient(Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public string GetAdvertising(int value) {
            return base.Channel.GetAdvertising(value);
        }

        public UpdateInformation GetUpdateInformation(UpdateInformation composite) {
            return base.Channel.GetUpdateInformation(composite);
        }
    }
}
