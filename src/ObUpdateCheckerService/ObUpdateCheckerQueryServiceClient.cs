using System.ServiceModel;


[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class ObUpdateCheckerQueryServiceClient : System.ServiceModel.ClientBase<IObUpdateCheckerQueryService>, IObUpdateCheckerQueryService {
  
  public ObUpdateCheckerQueryServiceClient() {
  }
  
  public ObUpdateCheckerQueryServiceClient(string endpointConfigurationName) : 
          base(endpointConfigurationName) {
  }
  
  public ObUpdateCheckerQueryServiceClient(string endpointConfigurationName, string remoteAddress) : 
          base(endpointConfigurationName, remoteAddress) {
  }
  
  public ObUpdateCheckerQueryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
          base(endpointConfigurationName, remoteAddress) {
  }
  
  public ObUpdateCheckerQueryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
          base(binding, remoteAddress) {
  }
  
  public System.Guid[] RetrieveClientDetailsPk(string clientSecret, string accessToken) {
    return base.Channel.RetrieveClientDetailsPk(clientSecret, accessToken);
  }
  
  public System.Threading.Tasks.Task<System.Guid[]> RetrieveClientDetailsPkAsync(string clientSecret, string accessToken) {
    return base.Channel.RetrieveClientDetailsPkAsync(clientSecret, accessToken);
  }
  
  public bool ProgramUpdates(string updates, string clientSecret, string accessToken) {
    return base.Channel.ProgramUpdates(updates, clientSecret, accessToken);
  }
  
  public System.Threading.Tasks.Task<bool> ProgramUpdatesAsync(string updates, string clientSecret, string accessToken) {
    return base.Channel.ProgramUpdatesAsync(updates, clientSecret, accessToken);
  }
  
  public ObUpdateCheckerService.ClientDetailInformation RetrieveClientDetails(System.Guid pk, string clientSecret, string accessToken) {
    return base.Channel.RetrieveClientDetails(pk, clientSecret, accessToken);
  }
  
  public System.Threading.Tasks.Task<ObUpdateCheckerService.ClientDetailInformation> RetrieveClientDetailsAsync(System.Guid pk, string clientSecret, string accessToken) {
    return base.Channel.RetrieveClientDetailsAsync(pk, clientSecret, accessToken);
  }
  
  public void UpdateDownloadFlag(System.Guid pk) {
    base.Channel.UpdateDownloadFlag(pk);
  }
  
  public System.Threading.Tasks.Task UpdateDownloadFlagAsync(System.Guid pk) {
    return base.Channel.UpdateDownloadFlagAsync(pk);
  }
}
