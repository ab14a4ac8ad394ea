/*
 * Exercises an update-checking service end to end over WCF basic HTTP on loopback. Each service
 * test opens a host on a free port with a fresh temp folder and the shared secret and token,
 * drives it through a client endpoint and a back-office query endpoint, and closes the host in
 * finally. Other tests cover an unreachable endpoint, downloading and unpacking a zip served by an
 * HttpListener, and a file listing with versions. ServiceCheck.ServiceStatusMessage is static, so
 * each assertion on it directly follows the call it checks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using BrivoRix;
using ObUpdateCheckerService;
using WcfClient;
using WcfClient.ObUpdateCheckerService;
using Xunit;

namespace DataStation6.Tests
{
    public class UpdateCheckerTests
    {
        const string Secret = "back-office", Token = "token-1";
        const string Updates = "<a href=\"https://www.evvodor.com/DataStation6.zip\">DataStation 6.1</a>";

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port, which is read back and
        /// released for the caller to bind.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A GUID-named folder gives each host or download its own storage, so tests share no
        /// files.
        /// </summary>
        static string TempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        static ServiceHost StartService(out Uri baseAddress)
        {
            baseAddress = new Uri("http://127.0.0.1:" + FreePort() + "/");
            return UpdateCheckerHost.Open(baseAddress, TempFolder(), Secret, Token);
        }

        static ObUpdateCheckerServiceClient Client(Uri baseAddress)
        {
            return new ObUpdateCheckerServiceClient(new BasicHttpBinding(), new EndpointAddress(new Uri(baseAddress, "ObUpdateCheckerService")));
        }

        static ObUpdateCheckerQueryServiceClient BackOffice(Uri baseAddress)
        {
            return new ObUpdateCheckerQueryServiceClient(new BasicHttpBinding(), new EndpointAddress(new Uri(baseAddress, "ObUpdateCheckerQueryService")));
        }

        [Fact]
        public void ClientSendsThisMachinesReportAndGetsTheUpdateInformation()
        {
            Uri address;
            var host = StartService(out address);
            try
            {
                // The back office stores the update text first, so the client's query below has
                // something to return.
                Assert.True(BackOffice(address).ProgramUpdates(Updates, Secret, Token));
                var client = Client(address);

                Assert.True(ServiceCheck.ServiceAvailable(client));
                var answer = ServiceCheck.GetUpdateInformation(client, SupportReport.Serialize(ClientReport.Create()));

                Assert.Equal(Updates, answer.ServerInfo);
                // A successful call leaves the status message empty.
                Assert.Equal(string.Empty, ServiceCheck.ServiceStatusMessage);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ServiceStoresTheReportForTheBackOffice()
        {
            Uri address;
            var host = StartService(out address);
            try
            {
                var report = ClientReport.Create();
                ServiceCheck.GetUpdateInformation(Client(address), SupportReport.Serialize(report));
                var backOffice = BackOffice(address);

                // A wrong token yields null rather than an empty list, which keeps a refusal
                // distinguishable from having no pending reports.
                Assert.Null(backOffice.RetrieveClientDetailsPk(Secret, "wrong"));
                // Exactly one report is pending after the single client call.
                var pk = Assert.Single(backOffice.RetrieveClientDetailsPk(Secret, Token));
                // The whole serialized report comes back in the OperatingSystem field and is
                // deserialized to compare its contents.
                var stored = SupportReport.Deserialize(backOffice.RetrieveClientDetails(pk, Secret, Token).OperatingSystem);
                Assert.Equal(Environment.OSVersion.ToString(), stored.OperatingSystem.OsVersion);
                Assert.Equal(report.ReportCreated, stored.ReportCreated);

                // once the back office has taken it, the report is no longer pending but still readable
                backOffice.UpdateDownloadFlag(pk);
                Assert.Empty(backOffice.RetrieveClientDetailsPk(Secret, Token));
                Assert.NotNull(backOffice.RetrieveClientDetails(pk, Secret, Token));

                // what is no report is refused and not stored
                Assert.Null(ServiceCheck.GetUpdateInformation(Client(address), "not a report"));
                Assert.Equal("unknown fault exception", ServiceCheck.ServiceStatusMessage);
                Assert.Empty(backOffice.RetrieveClientDetailsPk(Secret, Token));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void UnreachableServiceIsReported()
        {
            // Nothing listens on this freshly freed port, so every call fails to connect.
            var client = Client(new Uri("http://127.0.0.1:" + FreePort() + "/"));

            Assert.False(ServiceCheck.ServiceAvailable(client));
            // Only a non-empty message is required here, while the failed update query below must
            // set the exact text.
            Assert.NotEmpty(ServiceCheck.ServiceStatusMessage);

            Assert.Null(ServiceCheck.GetUpdateInformation(client, SupportReport.Serialize(new SupportReport())));
            Assert.Equal("end point not found", ServiceCheck.ServiceStatusMessage);
        }

        [Fact]
        public void DownloadedZipIsUnpacked()
        {
            var zip = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed, and
            // disposing the archive writes its directory, so ToArray later yields a complete zip.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                // The middle entry points above the target folder and the last one needs a
                // subfolder created during extraction.
                foreach (var name in new[] { "DataStation6.msi", "../outside.msi", "docs/readme.txt" })
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        writer.Write("version 6.1");
                    }
                }
            }

            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            var server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            // The server answers exactly one request on a background task, which is all the single
            // download needs.
            var serving = Task.Run(() =>
            {
                var context = server.GetContext();
                context.Response.OutputStream.Write(zip.ToArray(), 0, (int)zip.Length);
                context.Response.Close();
            });
            try
            {
                string folder = TempFolder();
                // The returned name is the last segment of the URL, as the assertion on fileName
                // confirms.
                string fileName = new ProductDownload(prefix + "updates/DataStation6.zip").DownloadFile(folder);
                // Waiting up to ten seconds ensures the server task has finished writing before
                // the file is unpacked.
                Assert.True(serving.Wait(10000));

                ProductDownload.UnzipFile(Path.Combine(folder, fileName));

                Assert.Equal("DataStation6.zip", fileName);
                Assert.Equal("version 6.1", File.ReadAllText(Path.Combine(folder, "DataStation6.msi")));
                Assert.Equal("version 6.1", File.ReadAllText(Path.Combine(folder, "docs", "readme.txt")));
                // an entry that would land outside the download folder is skipped
                Assert.False(File.Exists(Path.Combine(folder, "..", "outside.msi")));
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void SystemInfoListsTheInstalledFilesWithTheirVersions()
        {
            string root = TempFolder();
            Directory.CreateDirectory(Path.Combine(root, "Plugins"));
            string assembly = Path.Combine(root, "Plugins", "BrivoRix.dll");
            // A copy of a real assembly carries a version number, while the text file beside it
            // has none.
            File.Copy(typeof(ProductDownload).Assembly.Location, assembly);
            File.WriteAllText(Path.Combine(root, "readme.txt"), "text");

            // The report is built for the temp root and its text is split into one line per file,
            // dropping the empty piece after the final newline.
            var lines = new MELTAZA.ELNOREN.SystemInfo.DiagnosticsReport(root).EvvoDorFrameworkInfo.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Two files were created, so two lines are expected.
            Assert.Equal(2, lines.Length);
            Assert.Contains(lines, l => l.StartsWith(assembly + "|" + typeof(ProductDownload).Assembly.GetName().Version + "|"));
            // A file without a version shows an empty field between the separators, hence "||"
            // right after the path.
            Assert.Contains(lines, l => l.StartsWith(Path.Combine(root, "readme.txt") + "||"));
        }
    }
}
