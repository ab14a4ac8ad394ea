using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public partial class FeedbackServiceData
    {
        /// <summary>
        /// The channel of the endpoint ENDPOINT in the given config file, built from its client and bindings
        /// sections where the runtime lacks ConfigurationChannelFactory (Mono)
        /// </summary>
        private static IFeedbackService CreateChannelFromConfigSection(string configFilePath)
        {
            // Returns null when the path is empty, the file is missing or no client endpoint has
            // the name ENDPOINT. Errors from reading the file are thrown to the caller, and
            // InitService logs them.
            if (!string.IsNullOrEmpty(configFilePath) && File.Exists(configFilePath))
            {
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFilePath }, ConfigurationUserLevel.None);
                ServiceModelSectionGroup serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);
                foreach (ChannelEndpointElement endpoint in serviceModel.Client.Endpoints)
                {
                    if (endpoint.Name == ENDPOINT)
                    {
                        // Bindings is indexed by the binding element name, so the endpoint's
                        // binding kind must be declared in the bindings section of the same file.
                        BindingCollectionElement bindings = serviceModel.Bindings[endpoint.Binding];
                        Binding binding = (Binding)Activator.CreateInstance(bindings.BindingType);
                        // Settings come only from the configured binding whose name matches. If
                        // none matches, the binding keeps the defaults of its parameterless
                        // constructor.
                        foreach (IBindingConfigurationElement element in bindings.ConfiguredBindings)
                        {
                            if (element.Name == endpoint.BindingConfiguration)
                            {
                                element.ApplyConfiguration(binding);
                            }
                        }
                        return new ChannelFactory<IFeedbackService>(binding, new EndpointAddress(endpoint.Address)).CreateChannel();
                    }
                }
            }
            return null;
        }
    }
}
