using System;
using System.Net;
using System.Net.NetworkInformation;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Checks the connection before an order is sent: "no network" when no network interface is
    /// up, "no internet" when the host of the ordering service cannot be resolved.
    /// </summary>
    public static class ServiceCheck
    {
        /// <summary>
        /// Cleared by each check and set when it fails.
        /// </summary>
        public static string ServiceStatusMessage { get; set; }

        public static bool ServiceAvailable()
        {
            ServiceStatusMessage = string.Empty;
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                ServiceStatusMessage = "no network";
                return false;
            }

            string serviceAddress = OrderingServiceClient.OrderingServiceConfig.OrderingServiceAddress();
            if (!string.IsNullOrEmpty(serviceAddress))
            {
                try
                {
                    Dns.GetHostAddresses(new Uri(serviceAddress).Host);
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Ordering service check", e.Message, OBLoggerSeverity.Warning);
                    ServiceStatusMessage = "no internet";
                    return false;
                }
            }
            return true;
        }
    }
}
