using System;
using BrivoRix;
using WcfClientLib;

namespace WcfClient
{
    /// <summary>
    /// WcfClient.exe: sends this machine's report to the update checker service named by the
    /// endpoint "BasicHttpsBinding_IObUpdateCheckerService" in WcfClient.exe.config and prints the
    /// update information it answers, or why the service could not be asked.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var client = new ServiceTestClient();
            var updateInformation = client.GetDataUsingDataContract(SupportReport.Serialize(ClientReport.Create()));
            if (updateInformation == null)
            {
                Console.WriteLine("Update checker service not available: {0}", client.ServiceStatusMessage);
                return 1;
            }

            Console.WriteLine(updateInformation);
            return 0;
        }
    }
}
