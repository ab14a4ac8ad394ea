/*
 * Runs the client data layer against a data service hosted in the same process, which serves two
 * sites, SiteA and SiteB, from its own temporary folder. Several clients share the process, and
 * each one works through the InformationManager instance chosen by a key. That key is a static
 * setting, so every step sets it before it acts. The xUnit collection keeps these tests from
 * running in parallel with other tests in the same collection. Start builds the item tree a client
 * loads when it starts, and Add puts new local items under a parent. Dispose stops the service and
 * clears the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataService.StandIn;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// A site kept on the data service: the client (116 OBDBClient) as the program's data layer,
    /// against the service's replacement in stubs/DataService, both in this process.
    /// </summary>
    [Collection("InformationManager")]
    public class DataServiceTests : IDisposable
    {
        /// <summary>
        /// The same GUID is used by every client, so each Start loads the same Sites item from the
        /// service.
        /// </summary>
        static readonly Guid SitesGuid = new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500");
        /// <summary>
        /// Each test instance gets a new service on a new temporary folder. Local reads the
        /// service's port from BaseAddress, not from these constructor arguments.
        /// </summary>
        readonly DataServiceStandIn service = new DataServiceStandIn(0, Path.Combine(Path.GetTempPath(), "ds6service-" + Guid.NewGuid().ToString("N")), "SiteA", "SiteB");

        public void Dispose()
        {
            service.Dispose();
            // Clears the active key so that a later test does not reuse this test's manager. One
            // test has already disposed the service before this point.
            InformationManager.SetActiveInstanceKey("");
        }

        /// <summary>
        /// The bare "(local):port" form lists the sites, and Start with it opens the site the
        /// client reports in SiteName. Appending "/SiteA" names a site directly.
        /// </summary>
        string Local { get { return "(local):" + new Uri(service.BaseAddress).Port; } }

        /// <summary>
        /// The start with the site on the service, as DSFrameworkManager makes it (DataLayerLoader,
        /// InitialiseSite, LoadInitialData): the client with its change notification, the Sites root,
        /// the site, its companies. The information manager stays active under the key.
        /// </summary>
        static IInformationItem Start(string address, string key, out OBDBClient client)
        {
            // The key is left set after Start returns, so the caller's next GetInstance calls act
            // on this client's manager.
            InformationManager.SetActiveInstanceKey(key);
            InformationManager manager = InformationManager.GetNewInstance();
            manager.AllowLargePropertyPopulationByDefault = false;
            // A one-hour interval. The test runs the change check itself through
            // ChangeNotifier.CheckNow.
            client = new OBDBClient { NotificationInterval = 3600000 };
            client.Initialise(manager, new ServiceChangeNotification(client), address);
            // The root is created locally and marked as not populated, so LoadDataOfItem fetches
            // its properties and sub-items from the service. AddItem with a null parent puts it
            // under Root, as the path checked later shows.
            IInformationItem sites = manager.CreateNewItem(SitesGuid, "Sites", "Sites");
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            manager.AddItem(null, sites);
            client.LoadDataOfItem(sites, 1);
            // The site is looked up by the name the client connected to, so it must already be
            // among the Sites sub-items loaded just before.
            IInformationItem site = sites.GetItem(client.SiteName, "Site", false);
            manager.SiteRootItem = site;
            client.LoadDataOfItem(site.GetItem("Companies", "Companies", false), 1);
            return site;
        }

        /// <summary>
        /// Uses the active manager, so the right key must already be set. The item has a new GUID
        /// and stays local until a SaveData covers it.
        /// </summary>
        static IInformationItem Add(IInformationItem parent, string id, string type)
        {
            IInformationItem item = InformationManager.GetInstance().CreateNewItem(Guid.NewGuid(), id, type);
            InformationManager.GetInstance().AddItem(parent, item);
            return item;
        }

        [Fact]
        public void ASiteIsChosenLoadedAndSavedThroughTheServiceAndAnotherClientSeesTheChange()
        {
            // the options page lists the service's sites and takes the address of the one chosen
            InformationManager.SetActiveInstanceKey("CheckSites");
            // This client only lists sites, so it needs no change notification and passes null.
            var browser = new OBDBClient();
            browser.Initialise(InformationManager.GetNewInstance(), null, Local);
            Assert.True(browser.Open());
            IList<IOBDBAvailableSite> sites = browser.QueryAvailableSites();
            Assert.Equal(new[] { "SiteA", "SiteB" }, sites.Select(x => x.SiteName));
            // The sites are listed in service order, so index 1 is SiteB, and its ServerName is
            // the address Start opens.
            string address = sites[1].ServerName;

            OBDBClient writer;
            IInformationItem site = Start(address, "writer", out writer);
            Assert.False(writer.ConnectionBroken);
            Assert.Equal("SiteB", site.ID);
            IInformationItem company = Add(site.GetItem("Companies", "Companies", false), "C-1", "Company");
            company.SetValue("Name", "Acme Orthopaedics");
            IInformationItem patient = Add(company, "P-1", "Patient");
            patient.SetValue("LastName", "Smith");
            patient.SetValue("Born", new DateTime(1970, 5, 6, 7, 8, 9, 123));
            patient.SetValue("Photo", new byte[] { 0, 216, 255, 1, 7 });
            IInformationItem job = Add(Add(patient, "D-1", "Device"), "J-1", "Job");
            IInformationItem blob = Add(job, "LegacyJobData", "LegacyBlobData");
            // 0.1 + 0.2 is 0.30000000000000004 in double, not 0.3, so reading back an equal value
            // shows the double kept its last bits.
            blob.SetValue("Gain", 0.1 + 0.2);
            blob.SetValue("SERIALISED_BY_PROXY_Program", "<Program>\u00e9</Program>");
            // An empty string must come back as "" and not as null.
            blob.SetValue("Empty", "");
            // Saving the company saves everything below it. The reader later finds the patient,
            // device, job and blob from this one call. LastError becomes the failure message.
            Assert.True(writer.SaveData(company, InformationManager.GetInstance().RootItem.Guid), writer.LastError);
            Assert.False(company.IsDirty);

            // a second client starts on the same site and finds them with their values
            OBDBClient reader;
            // Starts a second manager under the key "reader". From here on, GetInstance returns
            // the reader's manager until the key changes.
            IInformationItem readerSite = Start(address, "reader", out reader);
            IInformationItem readerCompany = readerSite.GetItem("Companies", "Companies", false).GetItem(company.Guid, false);
            Assert.Equal("Acme Orthopaedics", readerCompany.GetValue("Name"));
            IInformationItem readerPatient = readerCompany.GetItem(patient.Guid, false);
            Assert.Equal(new DateTime(1970, 5, 6, 7, 8, 9, 123), readerPatient.GetValue("Born"));
            Assert.Equal(new byte[] { 0, 216, 255, 1, 7 }, readerPatient.GetValue("Photo"));
            // The path is a backslash-separated chain of Type:ID steps below the patient.
            IInformationItem readerBlob = readerPatient.GetItemByPath(@"Device:D-1\Job:J-1\LegacyBlobData:LegacyJobData", false);
            Assert.Equal(0.1 + 0.2, readerBlob.GetValue("Gain"));
            Assert.Equal("<Program>\u00e9</Program>", readerBlob.GetValue("SERIALISED_BY_PROXY_Program"));
            Assert.Equal("", readerBlob.GetValue("Empty"));

            // the reader's change (and its deleting one property) reaches the writer through the change notification
            InformationManager.SetActiveInstanceKey("reader");
            readerPatient.SetValue("LastName", "Jones");
            // Removes the property in the store as well. A third client later finds Photo as null.
            readerPatient.DeleteProperty("Photo");
            Assert.True(reader.SaveData(readerPatient, InformationManager.GetInstance().RootItem.Guid), reader.LastError);
            // (a save sends only what it changed: the writer's own save keeps the reader's name)
            InformationManager.SetActiveInstanceKey("writer");
            // The writer changes only FirstName. Its save must not overwrite the LastName the
            // reader saved, as the check after CheckNow shows.
            patient.SetValue("FirstName", "Ann");
            Assert.True(writer.SaveData(patient, InformationManager.GetInstance().RootItem.Guid), writer.LastError);
            // Polls the service now. The notification marks the writer's patient as not populated,
            // so the next GetValue reloads it and gets the reader's name.
            InformationManager.GetInstance().ChangeNotifier.CheckNow();
            Assert.False(patient.PropertiesPopulated);
            Assert.Equal("Jones", patient.GetValue("LastName"));

            // an item by its GUID alone comes with the parents that are not loaded yet, as the store now holds them
            OBDBClient third;
            Start(address, "third", out third);
            // The third GetItem argument brings in the missing parents. Only Sites, the site and
            // Companies were loaded by Start, yet the full chain down to the job appears.
            Assert.Equal(@"Root:Root\Sites:Sites\Site:SiteB\Companies:Companies\Company:C-1\Patient:P-1\Device:D-1\Job:J-1",
                         InformationManager.GetInstance().GetItem(job.Guid, false, true).Path);
            Assert.Null(InformationManager.GetInstance().GetItem(patient.Guid).GetValue("Photo"));
            InformationManager.SetActiveInstanceKey("writer");

            // access-log entries go to the service's log
            writer.LogAccesses = true;
            // LogAccesses takes effect once SaveConfig succeeds. The entry written through the
            // writer's manager is then counted by the reader, so the log lives on the service.
            Assert.True(writer.SaveConfig());
            Assert.True(InformationManager.GetInstance().Log("R", patient, "opened"));
            Assert.Equal(1, reader.GetLogRowCount());
            Assert.Equal(patient.Guid, reader.GetLogData(1).Rows[0]["ItemGUID"]);
        }

        [Fact]
        public void SyncRequestsAnswerFromTheServiceSyncChanges()
        {
            OBDBClient client;
            // Opens with the bare address, so the site comes from the client's SiteName.
            IInformationItem site = Start(Local, "service", out client);
            IInformationManager manager = InformationManager.GetInstance();
            // a change saved through the service, recorded as DSFrameworkManager.SaveData records it
            IInformationItem company = Add(site.GetItem("Companies", "Companies", false), "C-1", "Company");
            IInformationItem metadata = Add(company, "Metadata", "Metadata");
            IInformationItem syncData = Add(site, "SyncData", "SyncData");
            syncData.SetValue("LocalGuid", Guid.NewGuid());
            Assert.True(client.SaveData(site, manager.RootItem.Guid), client.LastError);
            Guid serviceChange = Guid.NewGuid();
            metadata.SetValue("SyncGuid", serviceChange);
            // The change item is saved under SyncData before the metadata that points to it
            // through SyncGuid.
            manager.AddItem(syncData, manager.CreateNewItem(serviceChange, serviceChange.ToString(), "SyncChangeItem"));
            Assert.True(client.SaveData(syncData, manager.RootItem.Guid), client.LastError);
            Assert.True(client.SaveData(metadata, manager.RootItem.Guid), client.LastError);
            // Forces a reload. The SequenceNumber of 1 after one saved change comes from the
            // service, since the test never set it.
            syncData.PropertiesPopulated = false;
            Assert.Equal(1, syncData.GetValueAsInt("SequenceNumber", 0));

            // a full download lists the site first, then what is below it
            List<SyncRequirement> full = client.RequestFullSyncDownload().ToList();
            Assert.Equal(site.Guid, full[0].ItemGuid);
            Assert.Contains(full, x => x.ItemGuid == company.Guid && x.ServerHasLatestVersion);

            // the local changes go up, the service's change comes down, and wins an item both changed
            Guid localItem = Guid.NewGuid(), deletedItem = Guid.NewGuid(), localChange = Guid.NewGuid();
            // One local change relates a new item and the company, and it deletes a third item.
            var local = new List<SyncChange> { new SyncChange { SyncGuid = localChange, RelatedItems = new[] { localItem, company.Guid }, DeletedItems = new[] { deletedItem } } };
            // The second argument is compared with the service's change sequence. With 0, change 1
            // counts as newer on the service. With 1, as checked below, nothing does.
            List<SyncRequirement> required = client.RequestItemGuidsToSync(local, 0).ToList();
            // One requirement for each of the company, the local item and the deleted item.
            Assert.Equal(3, required.Count);
            SyncRequirement down = required.Single(x => x.ItemGuid == company.Guid);
            // The company changed on both sides, and the service's change wins, tagged with the
            // service change's GUID.
            Assert.True(down.ServerHasLatestVersion && !down.ClientHasLatestVersion && down.SyncChangeGuid == serviceChange);
            Assert.True(required.Single(x => x.ItemGuid == localItem).ClientHasLatestVersion);
            Assert.True(required.Single(x => x.ItemGuid == deletedItem).ItemIsDeleted);
            Assert.DoesNotContain(client.RequestItemGuidsToSync(local, 1), x => x.ServerHasLatestVersion);

            // one sync at a time: the lock of one session keeps another out until it is cleared
            OBDBClient other;
            Start(Local, "other", out other);
            InformationManager.SetActiveInstanceKey("service");
            // manager still refers to the first client's instance, so ClearLock below acts for
            // that session even while the "other" key is active.
            Assert.True(manager.CheckAndSetLock("Synchronising"));
            InformationManager.SetActiveInstanceKey("other");
            Assert.False(InformationManager.GetInstance().CheckAndSetLock("Synchronising"));
            manager.ClearLock("Synchronising");
            Assert.True(InformationManager.GetInstance().CheckAndSetLock("Synchronising"));

            // once every client has synchronised past it, the change item is tidied away
            InformationManager.SetActiveInstanceKey("service");
            // No SyncClient item exists yet, so no change can be tidied.
            Assert.Equal(0, client.TidyUpServerSyncChanges());
            // A client item recorded at SyncSeq 1, which is past the only change. That makes the
            // change removable.
            Add(syncData, Guid.NewGuid().ToString(), "SyncClient").SetValue("SyncSeq", 1);
            Assert.True(client.SaveData(syncData, manager.RootItem.Guid), client.LastError);
            Assert.Equal(1, client.TidyUpServerSyncChanges());
            // After the change item is removed, even sequence 0 gets nothing newer from the
            // service.
            Assert.DoesNotContain(client.RequestItemGuidsToSync(local, 0), x => x.ServerHasLatestVersion);
        }

        [Fact]
        public void AWrongAddressOrAStoppedServiceBreaksTheConnection()
        {
            InformationManager.SetActiveInstanceKey("wrong");
            var wrongSite = new OBDBClient();
            int changes = 0;
            wrongSite.ConnectionBrokenChanged += (sender, e) => changes++;
            // The unknown site SiteC breaks the connection during Initialise itself and raises
            // ConnectionBrokenChanged once.
            wrongSite.Initialise(InformationManager.GetNewInstance(), null, Local + "/SiteC");
            Assert.True(wrongSite.ConnectionBroken);
            Assert.Equal(1, changes);
            Assert.Equal("CommunicationException", wrongSite.ErrorType);
            Assert.Contains("No site 'SiteC'", wrongSite.LastError);

            // the service's own calls answer with what it holds
            OBDBClient client;
            IInformationItem site = Start(Local + "/SiteA", "client", out client);
            // Both handlers add to the same counter. It stays at 1 from the wrong-site client
            // until this client breaks, then reaches 2.
            client.ConnectionBrokenChanged += (sender, e) => changes++;
            Assert.Contains(client.SessionID, client.GetActiveSessionsInfo().Cast<OBDBSessionInfo>().Select(x => x.SessionID));
            Assert.Contains("site SiteA", client.GetServiceInfo());
            site.GetItem("SiteSettings", "SiteLocalisationSettings", false).SetValue("ServiceSyncEnabled", "True");
            Assert.True(client.SaveData(site, InformationManager.GetInstance().RootItem.Guid), client.LastError);
            // The setting saved with the site's SiteSettings item is read back through the
            // service's generic Do call.
            Assert.Equal("True", client.Do("GetSiteWideSetting", "ServiceSyncEnabled"));
            // Reboot answers null without breaking the connection.
            Assert.Null(client.Do("Reboot", null));
            Assert.False(client.ConnectionBroken);
            string logFile = Path.GetTempFileName();
            File.WriteAllText(logFile, "a log line");
            Assert.True(client.UploadLogFile(logFile));
            // The upload lands as the only file under the service's Logs folder for SiteA.
            Assert.Equal("a log line", File.ReadAllText(Directory.GetFiles(Path.Combine(service.StoreFolder, "Logs", "SiteA")).Single()));

            // when the service stops, the next call breaks the connection and nothing is saved or notified
            service.Dispose();
            IList<Guid> changed, withChangedSubItems;
            // On a broken call both out lists stay null, and the client flags the break.
            client.QueryChangesSinceLastAccess(out changed, out withChangedSubItems);
            Assert.Null(changed);
            Assert.True(client.ConnectionBroken);
            Assert.Equal(2, changes);
            Assert.Equal("CommunicationException", client.ErrorType);
            site.SetValue("Note", "not saved");
            // A failed save leaves the item dirty, so its change is kept locally.
            Assert.False(client.SaveData(site, InformationManager.GetInstance().RootItem.Guid));
            Assert.True(site.IsDirty);
            // Open fails too, but the counter stays at 2 because the connection was already marked
            // broken.
            Assert.False(client.Open());
            Assert.Equal(2, changes);
        }
    }
}
