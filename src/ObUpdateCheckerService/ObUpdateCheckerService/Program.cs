/*
 * Runs the update checker as a console process: Main picks the base address and data folder from
 * the arguments and appSettings, UpdateCheckerHost.Open builds one service object and exposes both
 * contracts on it, and the main thread then waits.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace ObUpdateCheckerService
{
    /// <summary>
    /// Hosts UpdateCheckerService over basic HTTP: the clients' contract under
    /// "ObUpdateCheckerService", the back office's under "ObUpdateCheckerQueryService".
    /// </summary>
    public static class UpdateCheckerHost
    {
        public static ServiceHost Open(Uri baseAddress, string dataFolder, string clientSecret, string accessToken)
        {
            // One service object answers every call, so both endpoints share its data folder,
            // secret and token.
            var host = new ServiceHost(new UpdateCheckerService(dataFolder, clientSecret, accessToken), baseAddress);
            host.AddServiceEndpoint(typeof(IObUpdateCheckerService), new BasicHttpBinding(), "ObUpdateCheckerService");
            host.AddServiceEndpoint(typeof(IObUpdateCheckerQueryService), new BasicHttpBinding(), "ObUpdateCheckerQueryService");
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// ObUpdateCheckerService.exe [base address]; the address, data folder, client secret and
    /// access token come from the appSettings of ObUpdateCheckerService.exe.config.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            var address = new Uri(args.Length > 0 ? args[0] : settings["Address"] ?? "http://127.0.0.1:8733/");
            var dataFolder = settings["DataFolder"];
            if (string.IsNullOrEmpty(dataFolder))
            {
                // An empty or missing setting falls back to a folder under the machine-wide
                // application data.
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvvoDor", "UpdateChecker");
            }

            var host = UpdateCheckerHost.Open(address, dataFolder, settings["ClientSecret"], settings["AccessToken"]);
            Console.WriteLine("ObUpdateCheckerService listening at {0}ObUpdateCheckerService, data in {1}", address, dataFolder);
            // Keeps the process, and with it the open host, alive until the process is ended.
            Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
