namespace ObUpdateCheckerService {
    using System.Runtime.Serialization;

    /// <summary>
    /// The data contract of GetUpdateInformation: the client's report goes in ClientInfo, the
    /// service's answer comes back in ServerInfo.
    /// </summary>
    [DataContract(Name="UpdateInformation", Namespace="http://schemas.datacontract.org/2004/07/ObUpdateCheckerService")]
    public class UpdateInformation {

        [DataMember]
        public string ClientInfo { get; set; }

        [DataMember]
        public string ServerInfo { get; set; }
    }
}
