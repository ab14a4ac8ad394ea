using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using BrivoRix;
using ObUpdateCheckerQueryServiceLib;

namespace ObUpdateCheckerService
{
    /// <summary>
    /// The update checker service: clients send their report (SupportReport, XML root DalteRex) through
    /// IObUpdateCheckerService and get the programmed update information back; the back office
    /// reads the stored reports and programs the updates through IObUpdateCheckerQueryService.
    /// Reports are kept as ClientDetailInformation files in the data folder, "pending" until the
    /// back office sets their download flag; with an "UpdateCheckerEntities" connection string they
    /// also go to the database through UpdateCheckerStorage.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class UpdateCheckerService : IObUpdateCheckerService, IObUpdateCheckerQueryService
    {
        private const string UpdatesFile = "updates.html";
        private const string AdvertisingFile = "advertising.txt";

        private readonly string dataFolder;
        private readonly string clientSecret;
        private readonly string accessToken;

        public UpdateCheckerService(string dataFolder, string clientSecret, string accessToken)
        {
            this.dataFolder = dataFolder;
            this.clientSecret = clientSecret;
            this.accessToken = accessToken;
            Directory.CreateDirectory(PendingFolder);
            Directory.CreateDirectory(DownloadedFolder);
        }

        private string PendingFolder { get { return Path.Combine(dataFolder, "pending"); } }

        private string DownloadedFolder { get { return Path.Combine(dataFolder, "downloaded"); } }

        public string GetAdvertising(int value)
        {
            var file = Path.Combine(dataFolder, AdvertisingFile);
            return File.Exists(file) ? File.ReadAllText(file) : string.Format("EvvoDor update service {0}", typeof(UpdateCheckerService).Assembly.GetName().Version);
        }

        public Task<string> GetAdvertisingAsync(int value)
        {
            return Task.FromResult(GetAdvertising(value));
        }

        /// <summary>
        /// Stores the report and answers with the updates the back office programmed (empty when
        /// none are). A report that is no SupportReport is not stored.
        /// </summary>
        public UpdateInformation GetUpdateInformation(UpdateInformation composite)
        {
            var report = composite == null || string.IsNullOrEmpty(composite.ClientInfo) ? null : SupportReport.Deserialize(composite.ClientInfo);
            if (report == null)
            {
                throw new FaultException("no client report");
            }

            Guid obGuid;
            Guid.TryParse(report.OperatingSystem == null ? null : report.OperatingSystem.ObGuid, out obGuid);
            var clientDetail = new ClientDetailInformation
            {
                Pk = Guid.NewGuid(),
                ObGuid = obGuid,
                OperatingSystem = composite.ClientInfo,
                ReportDate = DateTime.Now,
                UploadDate = DateTime.Now
            };
            DateTime created;
            if (DateTime.TryParse(report.ReportCreated, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out created))
            {
                clientDetail.ReportDate = created;
            }

            Write(Path.Combine(PendingFolder, clientDetail.Pk + ".xml"), clientDetail);

            if (ConfigurationManager.ConnectionStrings["UpdateCheckerEntities"] != null)
            {
                var storage = new UpdateCheckerStorage();
                storage.AddData(clientDetail);
                storage.SaveData();
            }

            var updates = Path.Combine(dataFolder, UpdatesFile);
            return new UpdateInformation { ServerInfo = File.Exists(updates) ? File.ReadAllText(updates) : string.Empty };
        }

        public Task<UpdateInformation> GetUpdateInformationAsync(UpdateInformation composite)
        {
            return Task.FromResult(GetUpdateInformation(composite));
        }

        /// <summary>
        /// The keys of the reports not yet flagged as downloaded; null for a wrong secret or token.
        /// </summary>
        public Guid[] RetrieveClientDetailsPk(string clientSecret, string accessToken)
        {
            if (!Authorized(clientSecret, accessToken))
            {
                return null;
            }

            return Directory.GetFiles(PendingFolder, "*.xml").Select(f => Guid.Parse(Path.GetFileNameWithoutExtension(f))).ToArray();
        }

        public Task<Guid[]> RetrieveClientDetailsPkAsync(string clientSecret, string accessToken)
        {
            return Task.FromResult(RetrieveClientDetailsPk(clientSecret, accessToken));
        }

        /// <summary>
        /// Sets the update information that GetUpdateInformation answers from now on.
        /// </summary>
        public bool ProgramUpdates(string updates, string clientSecret, string accessToken)
        {
            if (!Authorized(clientSecret, accessToken))
            {
                return false;
            }

            File.WriteAllText(Path.Combine(dataFolder, UpdatesFile), updates ?? string.Empty);
            return true;
        }

        public Task<bool> ProgramUpdatesAsync(string updates, string clientSecret, string accessToken)
        {
            return Task.FromResult(ProgramUpdates(updates, clientSecret, accessToken));
        }

        public ClientDetailInformation RetrieveClientDetails(Guid pk, string clientSecret, string accessToken)
        {
            if (!Authorized(clientSecret, accessToken))
            {
                return null;
            }

            return Read(Path.Combine(PendingFolder, pk + ".xml")) ?? Read(Path.Combine(DownloadedFolder, pk + ".xml"));
        }

        public Task<ClientDetailInformation> RetrieveClientDetailsAsync(Guid pk, string clientSecret, string accessToken)
        {
            return Task.FromResult(RetrieveClientDetails(pk, clientSecret, accessToken));
        }

        /// <summary>
        /// Marks a report as taken by the back office, so RetrieveClientDetailsPk no longer lists it.
        /// </summary>
        public void UpdateDownloadFlag(Guid pk)
        {
            var file = Path.Combine(PendingFolder, pk + ".xml");
            if (File.Exists(file))
            {
                File.Move(file, Path.Combine(DownloadedFolder, pk + ".xml"));
            }
        }

        public Task UpdateDownloadFlagAsync(Guid pk)
        {
            UpdateDownloadFlag(pk);
            return Task.FromResult(0);
        }

        private bool Authorized(string secret, string token)
        {
            return !string.IsNullOrEmpty(clientSecret) && secret == clientSecret && token == accessToken;
        }

        private static void Write(string file, ClientDetailInformation clientDetail)
        {
            using (var stream = File.Create(file))
            {
                new DataContractSerializer(typeof(ClientDetailInformation)).WriteObject(stream, clientDetail);
            }
        }

        private static ClientDetailInformation Read(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }

            using (var stream = File.OpenRead(file))
            {
                return (ClientDetailInformation)new DataContractSerializer(typeof(ClientDetailInformation)).ReadObject(stream);
            }
        }
    }
}
