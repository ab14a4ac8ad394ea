// Stand-in for the OBDB (ZendaTec) data service, the maker's server that keeps the data of the sites
// that connect through it (not in the repository). Written from the calls of its client (116
// OBDBClient). An HttpListener on 127.0.0.1 (and localhost) takes "<site>/<operation>?..." (the site
// may be left out for the store's first one); each site is a SQL Server Compact database
// "<store folder>/<site>.sdf", made, read and written by the program's own Compact data layer
// (DataLayerCe). Each call runs the data layer call that the client stands for on a fresh
// information manager, so the answers are what the store holds:
//   sites                     the sites and their addresses
//   open, config, viewexists  the site's name (registers the session), the access-logging setting
//   load, save                a data layer load (by item, population request, GUID, sites, all)
//                             answered, and a save taken, as the export data set (ServiceItemDataSet)
//   changes                   the changes since the session last asked (017 ChangeNotification)
//   log, logdata, logcount, clearlog   the site's access log
//   sessions, info, uploadlog, do      sessions seen in the last 10 minutes, a description, log
//                             files kept in "<store>/Logs/<site>", the action GetSiteWideSetting
//   cansync, fullsync, syncguids, tidyup   the sync via the service: numbers each new sync change
//                             item under SyncData, lists what is to go each way (the service's
//                             version wins an item changed on both sides), drops the change items
//                             every client has synchronised past
//   lock, unlock              named locks of a session ("Synchronising")
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;

namespace DataService.StandIn
{
    public class DataServiceStandIn : IDisposable
    {
        private static readonly Guid SitesGuid = new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500");
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Site> sites = new Dictionary<string, Site>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The sessions, change notifications and locks of one site.</summary>
        private class Site
        {
            public string Name;
            public readonly Dictionary<Guid, OBDBSessionInfo> Sessions = new Dictionary<Guid, OBDBSessionInfo>();
            public readonly Dictionary<Guid, ChangeNotification> Notifiers = new Dictionary<Guid, ChangeNotification>();
            public readonly Dictionary<string, Guid> Locks = new Dictionary<string, Guid>();

            /// <summary>The sessions that called in the last ten minutes.</summary>
            public IEnumerable<OBDBSessionInfo> ActiveSessions
            {
                get { return Sessions.Values.Where(x => x.LastAccess > DateTime.Now.AddMinutes(-10)); }
            }
        }

        /// <summary>The Compact data layer of a site's database, with the protected calls the service needs.</summary>
        private class SiteStore : DataLayerCe
        {
            public SiteStore(string folder, string file) : base(folder, file)
            {
                // the type map that deleting an item reads, before anything else has loaded it
                DataTypeTableView();
            }

            public Guid ParentOf(Guid item) { return GetItemParentGuid(item); }

            public bool Holds(IInformationItem item)
            {
                bool close = OpenConnection();
                try { return InformationItemIsInDatabase(item); }
                finally { CloseConnection(close); }
            }

            /// <summary>The item with its properties and its parents, as the store holds it (null when it does not).</summary>
            public IInformationItem ItemByGuid(Guid item, int depth)
            {
                // a load first, so that the data layer has taken the request's information manager
                LoadDataOfItem(InformationManager.GetInstance().RootItem, 0);
                bool close = OpenConnection();
                try { return InformationItemByGuid(item, true, depth); }
                finally { CloseConnection(close); }
            }

            public bool LogEntry(string accessType, ILoggableItem item, string reason, Guid session, string user, DateTime date)
            {
                LogAccesses = true;
                ClientSessionGuid = session;
                return Log(accessType, item, reason, session, user, date);
            }
        }

        /// <summary>
        /// Starts on 127.0.0.1 at the given port (0: a free one) with the sites in the store folder;
        /// the sites named are made there when missing, DefaultSite when the folder holds none.
        /// </summary>
        public DataServiceStandIn(int port, string storeFolder, params string[] siteNames)
        {
            StoreFolder = Directory.CreateDirectory(storeFolder).FullName;
            foreach (string name in siteNames.Length > 0 || Directory.GetFiles(StoreFolder, "*.sdf").Length > 0 ? siteNames : new[] { "DefaultSite" })
            {
                if (!File.Exists(Path.Combine(StoreFolder, name + ".sdf")))
                {
                    CreateSite(name);
                }
            }
            foreach (string file in Directory.GetFiles(StoreFolder, "*.sdf").OrderBy(x => x))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                new DataLayerCe(StoreFolder, name + ".sdf").DataBaseMaintenance();
                sites[name] = new Site { Name = name };
            }
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseAddress);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "DataServiceStandIn" }.Start();
        }

        public string BaseAddress { get; private set; }
        public string StoreFolder { get; private set; }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Close();
            }
        }

        /// <summary>A new database has DefaultSite in it; it takes the site's name.</summary>
        private void CreateSite(string name)
        {
            new DataLayerCe(StoreFolder, name + ".sdf").CreateDB();
            if (name != "DefaultSite")
            {
                WithManager("DataService." + name, manager =>
                {
                    using (var store = new SiteStore(StoreFolder, name + ".sdf"))
                    {
                        IInformationItem site = SiteItem(store, manager);
                        site.ID = name;
                        store.SaveData(site, manager.RootItem.Guid, true);
                    }
                });
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, e.Message);
                }
            }
        }

        /// <summary>
        /// Runs the action with a new information manager of its own, and puts back the one the
        /// process had active (a client in the same process keeps its own).
        /// </summary>
        private static void WithManager(string key, Action<InformationManager> action)
        {
            string activeKey = InformationManager.GetActiveInstanceKey();
            InformationManager.SetActiveInstanceKey(key);
            try
            {
                action(InformationManager.GetNewInstance());
            }
            finally
            {
                InformationManager.RemoveInstanceWithKey(key);
                InformationManager.SetActiveInstanceKey(activeKey);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string operation = path[path.Length - 1].ToLowerInvariant();
            NameValueCollection query = request.QueryString;
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            if (operation == "sites")
            {
                Reply(context, new XElement("Sites", sites.Values.Select(x => new XElement("Site", new XAttribute("Name", x.Name),
                                                                                            new XAttribute("Address", request.Url.Authority + "/" + x.Name)))));
                return;
            }
            Site site;
            if (!(path.Length > 1 ? sites.TryGetValue(path[0], out site) : (site = sites.Values.FirstOrDefault()) != null))
            {
                Reply(context, 404, "No site '" + (path.Length > 1 ? path[0] : "") + "' on this service.");
                return;
            }
            Guid session;
            Guid.TryParse(query["session"], out session);
            OBDBSessionInfo sessionInfo;
            if (!site.Sessions.TryGetValue(session, out sessionInfo))
            {
                site.Sessions[session] = sessionInfo = new OBDBSessionInfo { SessionID = session, UserName = query["user"] };
            }
            sessionInfo.MachineName = query["machine"] ?? sessionInfo.MachineName;
            sessionInfo.LastAccess = DateTime.Now;

            WithManager("DataService." + site.Name, manager =>
            {
                using (var store = new SiteStore(StoreFolder, site.Name + ".sdf"))
                {
                    Answer(context, site, store, manager, operation, query, body, session);
                }
            });
        }

        private void Answer(HttpListenerContext context, Site site, SiteStore store, InformationManager manager, string operation,
                            NameValueCollection query, byte[] body, Guid session)
        {
            Func<string, bool> flag = name => string.Equals(query[name], "true", StringComparison.OrdinalIgnoreCase);
            Func<string, DateTime> date = name => XmlConvert.ToDateTime(query[name], XmlDateTimeSerializationMode.RoundtripKind);
            switch (operation)
            {
                case "open":
                    Notifier(site, session);
                    Reply(context, new XElement("Site", new XAttribute("Name", SiteItem(store, manager).ID)));
                    return;
                case "config":
                    if (query["logging"] != null)
                    {
                        store.LogAccesses = flag("logging");
                        Reply(context, store.SaveConfig());
                        return;
                    }
                    store.InitialiseConfig();
                    Reply(context, store.LogAccesses);
                    return;
                case "viewexists":
                    bool exists;
                    try { exists = store.CheckViewExists(query["name"]); }
                    catch (Exception) { exists = false; }
                    Reply(context, exists);
                    return;
                case "load":
                    Load(context, store, manager, query, flag);
                    return;
                case "save":
                    Save(store, body, query, flag);
                    Reply(context, true);
                    return;
                case "changes":
                    IList<Guid> changed = null, withChangedSubItems = null;
                    ChangeNotification notifier = Notifier(site, session);
                    EventHandler<ChangeNotificationEventArgs> notify = (sender, e) =>
                    {
                        changed = e.ChangedInformationItemGuids;
                        withChangedSubItems = e.InformationItemsWithChangedSubItemsGuids;
                    };
                    notifier.Notify += notify;
                    notifier.CheckNow();
                    notifier.StopTimer();
                    notifier.Notify -= notify;
                    Reply(context, new XElement("Changes", (changed ?? new List<Guid>()).Select(x => new XElement("Changed", x)),
                                                (withChangedSubItems ?? new List<Guid>()).Select(x => new XElement("WithChangedSubItems", x))));
                    return;
                case "log":
                    ILoggableItem item = null;
                    if (query["item"] != null)
                    {
                        item = new SyncLoggableItem
                        {
                            Guid = Guid.Parse(query["item"]), ItemTypeGuid = Guid.Parse(query["itemType"]), IsAdded = flag("added"),
                            IsDeleted = flag("deleted"), IsChanged = flag("modified"), IsLocallyDirty = flag("dirty")
                        };
                    }
                    Reply(context, store.LogEntry(query["type"], item, query["reason"], Guid.Parse(query["logSession"]), query["logUser"], date("date")));
                    return;
                case "logdata":
                    DataTable log = store.GetLogData(int.Parse(query["rows"]));
                    log.TableName = "Log";
                    var logXml = new MemoryStream();
                    log.WriteXml(logXml, XmlWriteMode.WriteSchema);
                    Reply(context, 200, logXml.ToArray(), null);
                    return;
                case "logcount":
                    Reply(context, 200, store.GetLogRowCount().ToString());
                    return;
                case "clearlog":
                    Reply(context, 200, store.ClearLogData(date("before")).ToString());
                    return;
                case "sessions":
                    Reply(context, new XElement("Sessions", site.ActiveSessions.Select(x =>
                        new XElement("Session", new XAttribute("Id", x.SessionID), new XAttribute("User", x.UserName ?? ""),
                                     new XAttribute("Machine", x.MachineName ?? ""), new XAttribute("LastAccess", x.LastAccess)))));
                    return;
                case "info":
                    Reply(context, 200, "Data service stand-in at " + BaseAddress + ", store " + StoreFolder + ", sites: " + string.Join(", ", sites.Keys)
                                        + "; site " + site.Name + ": " + store.GetLogRowCount() + " access log entries, "
                                        + site.ActiveSessions.Count() + " active sessions.");
                    return;
                case "uploadlog":
                    string logs = Directory.CreateDirectory(Path.Combine(StoreFolder, "Logs", site.Name)).FullName;
                    File.WriteAllBytes(Path.Combine(logs, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + query["user"] + "-" + Path.GetFileName(query["name"])), body);
                    Reply(context, true);
                    return;
                case "do":
                    if (query["action"] != "GetSiteWideSetting")
                    {
                        Reply(context, 400, "Unknown service action '" + query["action"] + "'.");
                        return;
                    }
                    IInformationItem siteSettings = SiteItem(store, manager).GetItem("SiteSettings", "SiteLocalisationSettings", false);
                    Reply(context, 200, siteSettings == null ? "" : siteSettings.GetValueAsString(query["parameter"], ""));
                    return;
                case "cansync":
                    // a site that keeps a list of users lets only those synchronise
                    manager.SiteRootItem = SiteItem(store, manager);
                    IList<IOBUser> users = manager.GetAllStoredUserDetails();
                    Reply(context, users.Count == 0 || users.Any(x => string.Equals(x.UserName, query["user"], StringComparison.OrdinalIgnoreCase)));
                    return;
                case "fullsync":
                    IInformationItem fullSite = LoadedSite(store, manager);
                    Reply(context, new[] { fullSite }.Concat(Descendants(fullSite))
                        .Select(x => new SyncRequirement { ItemGuid = x.Guid, ServerHasLatestVersion = true }));
                    return;
                case "syncguids":
                    var changes = (List<SyncChange>)new DataContractSerializer(typeof(List<SyncChange>)).ReadObject(new MemoryStream(body));
                    Reply(context, ItemsToSync(LoadedSite(store, manager), changes, int.Parse(query["seq"])));
                    return;
                case "tidyup":
                    Reply(context, 200, TidyUp(store, manager).ToString());
                    return;
                case "lock":
                    Guid holder;
                    bool heldByOther = site.Locks.TryGetValue(query["name"], out holder) && holder != session;
                    if (flag("set") && !heldByOther)
                    {
                        site.Locks[query["name"]] = session;
                    }
                    Reply(context, heldByOther);
                    return;
                case "unlock":
                    if (site.Locks.TryGetValue(query["name"], out holder) && (holder == session || flag("force")))
                    {
                        site.Locks.Remove(query["name"]);
                    }
                    Reply(context, true);
                    return;
            }
            Reply(context, 400, "Unknown operation '" + operation + "'.");
        }

        /// <summary>The session's change notification on the site's database, made on its first call.</summary>
        private ChangeNotification Notifier(Site site, Guid session)
        {
            ChangeNotification notifier;
            if (!site.Notifiers.TryGetValue(session, out notifier))
            {
                using (var store = new DataLayerCe(StoreFolder, site.Name + ".sdf"))
                {
                    notifier = new ChangeNotification(store.DataAdapter.Clone()) { SessionID = session, NotificationInterval = int.MaxValue };
                }
                site.Notifiers[session] = notifier;
            }
            return notifier;
        }

        /// <summary>The Sites root as the program makes it, loaded one level down, and the site in it.</summary>
        private static IInformationItem SiteItem(SiteStore store, InformationManager manager)
        {
            IInformationItem sitesItem = manager.CreateNewItem(SitesGuid, "Sites", "Sites");
            sitesItem.PropertiesPopulated = false;
            sitesItem.SubItemsPopulated = false;
            manager.AddItem(null, sitesItem);
            sitesItem.AcceptLocalChanges();
            store.LoadDataOfItem(sitesItem, 1);
            return sitesItem.SubItems.Values.First(x => x.ItemType.Name == "Site");
        }

        private static IInformationItem LoadedSite(SiteStore store, InformationManager manager)
        {
            IInformationItem site = SiteItem(store, manager);
            store.LoadDataOfItem(site, 1000);
            return site;
        }

        private static IEnumerable<IInformationItem> Descendants(IInformationItem item)
        {
            return item.SubItems.Values.SelectMany(x => new[] { x }.Concat(Descendants(x)));
        }

        /// <summary>
        /// The data layer call the client stands for, on the client's item (an item of its own with
        /// the same GUID, ID and type) or, by GUID, on the item the store holds; the answer is what
        /// was loaded, with its parents.
        /// </summary>
        private static void Load(HttpListenerContext context, SiteStore store, InformationManager manager, NameValueCollection query, Func<string, bool> flag)
        {
            Guid guid = Guid.Parse(query["item"]);
            int depth = int.Parse(query["depth"]);
            string count = "0";
            manager.AllowLargePropertyPopulationByDefault = flag("large");
            IInformationItem item;
            if (query["how"] == "guid")
            {
                item = store.ItemByGuid(guid, depth);
                if (item == null)
                {
                    Reply(context, 200, new byte[0], null);
                    return;
                }
            }
            else
            {
                item = manager.RootItem;
                if (guid != item.Guid)
                {
                    item = new InformationItem(guid, query["id"], new InformationItemType(Guid.Parse(query["typeGuid"]), query["type"]))
                    {
                        PropertiesPopulated = false,
                        SubItemsPopulated = false,
                        AllowLargePropertyPopulation = manager.AllowLargePropertyPopulationByDefault
                    };
                    manager.AddItem(null, item);
                }
                switch (query["how"])
                {
                    case "item":
                        store.LoadDataOfItem(item, depth, Types(query["exclude"]), Types(query["include"]));
                        break;
                    case "populate":
                        store.LoadDataOfItemFromPopulationRequest(new RequestPopulationEventArgs(item, depth)
                        {
                            PopulateProperties = flag("props"),
                            PopulateSubitems = flag("subs"),
                            PopulateSubItemProperties = flag("subprops")
                        });
                        break;
                    case "sites":
                        store.LoadSites(item);
                        break;
                    default:
                        count = store.LoadData(item).ToString();
                        break;
                }
            }
            manager.RootItem.SuppressPopulationRequests = true;
            string file = Path.GetTempFileName();
            try
            {
                new ServiceItemDataSet(false).Write(item, file, store.ParentOf);
                Reply(context, 200, File.ReadAllBytes(file), count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static IInformationItemType[] Types(string types)
        {
            return string.IsNullOrEmpty(types) ? null
                : types.Split(',').Select(x => (IInformationItemType)new InformationItemType(Guid.Parse(x.Substring(0, 36)), x.Substring(37))).ToArray();
        }

        /// <summary>
        /// Saves the items sent as the data layer saves them, changed and deleted as they are on the
        /// client; a new sync change item below SyncData gets the next sequence number of SyncData.
        /// </summary>
        private static void Save(SiteStore store, byte[] body, NameValueCollection query, Func<string, bool> flag)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, body);
            var dataSet = new ServiceItemDataSet(false);
            List<IInformationItem> items;
            try
            {
                items = dataSet.Read(file);
            }
            finally
            {
                File.Delete(file);
            }
            foreach (IInformationItem item in items)
            {
                var sent = new[] { item }.Concat(Descendants(item)).ToList();
                // the export leaves out the companies root above a company: its parent link is
                // kept through a stand-in for it
                IInformationItem top = item;
                while (top.Parent != null)
                {
                    top = top.Parent;
                }
                if (dataSet.ParentGuid(top.Guid) != Guid.Empty)
                {
                    var parent = new InformationItem(dataSet.ParentGuid(top.Guid), "", new InformationItemType(Guid.Empty, ""));
                    parent.AddItem(top);
                    parent.AcceptLocalChanges();
                }
                for (IInformationItem parent = item.Parent; parent != null; parent = parent.Parent)
                {
                    sent.Add(parent);
                }
                foreach (IInformationItem each in sent)
                {
                    each.IsAdded = false;
                    each.IsChanged = dataSet.Flag(each.Guid, "Dirty");
                    each.IsDeleted = dataSet.Flag(each.Guid, "Deleted");
                    foreach (string name in dataSet.DeletedProperties(each.Guid).Where(x => each.Properties.ContainsKey(x)))
                    {
                        each.Properties[name].IsDeleted = true;
                    }
                }
                foreach (IGrouping<IInformationItem, IInformationItem> newChanges in sent
                    .Where(x => x.ItemType.Name == "SyncChangeItem" && !x.IsDeleted && x.Parent != null && x.Parent.ItemType.Name == "SyncData" && !store.Holds(x))
                    .GroupBy(x => x.Parent))
                {
                    IInformationItem syncData = store.ItemByGuid(newChanges.Key.Guid, 0);
                    int sequenceNumber = syncData == null ? 0 : syncData.GetValueAsInt("SequenceNumber", 0);
                    foreach (IInformationItem change in newChanges)
                    {
                        change.SetValue("SequenceNumber", ++sequenceNumber);
                    }
                    newChanges.Key.SetValue("SequenceNumber", sequenceNumber);
                }
                store.BatchSave = flag("batch");
                // saves are logged as the client's, as its own data layer logs them
                store.LogAccesses = flag("logging");
                store.ClientSessionGuid = Guid.Parse(query["logSession"]);
                Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(query["logUser"] ?? ""), null);
                store.SaveData(item, Guid.Parse(query["root"]), flag("local"));
            }
        }

        /// <summary>
        /// What is to go each way: the items of the service's sync changes since the client's
        /// sequence number (those whose Metadata carries the change's SyncGuid, and those it deleted)
        /// come down; the items of the client's changes go up, unless the service changed them too.
        /// </summary>
        private static IEnumerable<SyncRequirement> ItemsToSync(IInformationItem site, IList<SyncChange> clientChanges, int clientSequenceNumber)
        {
            var changedBy = new Dictionary<Guid, List<Guid>>();
            foreach (IInformationItem metadata in Descendants(site).Where(x => x.ItemType.Name == "Metadata" && x.Parent != null))
            {
                Guid syncGuid = metadata.GetValueAsGuid("SyncGuid", Guid.Empty);
                List<Guid> items;
                if (!changedBy.TryGetValue(syncGuid, out items))
                {
                    changedBy[syncGuid] = items = new List<Guid>();
                }
                items.Add(metadata.Parent.Guid);
            }
            var requirements = new Dictionary<Guid, SyncRequirement>();
            IInformationItem syncData = site.GetItem("SyncData", "SyncData", false);
            var clientChangeGuids = new HashSet<Guid>(clientChanges.Select(x => x.SyncGuid));
            foreach (IInformationItem change in syncData == null ? new List<IInformationItem>() : syncData.FindMatchingItems(null, "SyncChangeItem", false))
            {
                if (change.GetValueAsInt("SequenceNumber", 0) > clientSequenceNumber && !clientChangeGuids.Contains(change.Guid))
                {
                    List<Guid> items;
                    foreach (Guid item in changedBy.TryGetValue(change.Guid, out items) ? items : new List<Guid>())
                    {
                        requirements[item] = new SyncRequirement { ItemGuid = item, SyncChangeGuid = change.Guid, ServerHasLatestVersion = true };
                    }
                    IInformationItem deleted = change.GetItem("DeletedItems", "SyncChangeDetail", false);
                    foreach (Guid item in deleted == null ? new List<Guid>() : deleted.Properties.Values.Select(x => x.Value).OfType<Guid>())
                    {
                        requirements[item] = new SyncRequirement { ItemGuid = item, SyncChangeGuid = change.Guid, ItemIsDeleted = true, ServerHasLatestVersion = true };
                    }
                }
            }
            foreach (SyncChange change in clientChanges)
            {
                foreach (Guid item in change.RelatedItems ?? new Guid[0])
                {
                    if (!requirements.ContainsKey(item))
                        requirements[item] = new SyncRequirement { ItemGuid = item, SyncChangeGuid = change.SyncGuid, ClientHasLatestVersion = true };
                }
                foreach (Guid item in change.DeletedItems ?? new Guid[0])
                {
                    if (!requirements.ContainsKey(item))
                        requirements[item] = new SyncRequirement { ItemGuid = item, SyncChangeGuid = change.SyncGuid, ItemIsDeleted = true, ClientHasLatestVersion = true };
                }
            }
            return requirements.Values;
        }

        /// <summary>Deletes the sync change items up to the lowest sequence number a client has synchronised to.</summary>
        private static int TidyUp(SiteStore store, InformationManager manager)
        {
            IInformationItem site = SiteItem(store, manager);
            store.LoadDataOfItem(site, 1);
            IInformationItem syncData = site.GetItem("SyncData", "SyncData", false);
            if (syncData == null)
            {
                return 0;
            }
            store.LoadDataOfItem(syncData, 1);
            IList<IInformationItem> clients = syncData.FindMatchingItems(null, "SyncClient", false);
            if (clients.Count == 0)
            {
                return 0;
            }
            int synchronisedByAll = clients.Min(x => x.GetValueAsInt("SyncSeq", 0));
            var done = syncData.FindMatchingItems(null, "SyncChangeItem", false).Where(x => x.GetValueAsInt("SequenceNumber", 0) <= synchronisedByAll).ToList();
            foreach (IInformationItem change in done)
            {
                syncData.DeleteItem(change.Guid, false);
            }
            store.SaveData(syncData, manager.RootItem.Guid, false);
            return done.Count;
        }

        private static void Reply(HttpListenerContext context, IEnumerable<SyncRequirement> requirements)
        {
            var memory = new MemoryStream();
            new DataContractSerializer(typeof(List<SyncRequirement>)).WriteObject(memory, requirements.ToList());
            Reply(context, 200, memory.ToArray(), null);
        }

        private static void Reply(HttpListenerContext context, XElement answer)
        {
            Reply(context, 200, answer.ToString());
        }

        private static void Reply(HttpListenerContext context, bool answer)
        {
            Reply(context, 200, answer ? "true" : "false");
        }

        private static void Reply(HttpListenerContext context, int status, string text)
        {
            Reply(context, status, Encoding.UTF8.GetBytes(text), null);
        }

        private static void Reply(HttpListenerContext context, int status, byte[] bytes, string count)
        {
            context.Response.StatusCode = status;
            if (count != null)
            {
                context.Response.Headers["X-Count"] = count;
            }
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>DataService.StandIn.exe [port] [store folder] [site ...]: runs until Enter.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 10300;
            string folder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "DataServiceStore");
            using (var service = new DataServiceStandIn(port, folder, args.Skip(2).ToArray()))
            {
                Console.WriteLine("Data service stand-in at " + service.BaseAddress + " (sites: " + string.Join(", ", service.sites.Keys)
                                  + "), store " + service.StoreFolder + "; Enter stops it.");
                // without a console (started in the background) it runs until the process is ended
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
