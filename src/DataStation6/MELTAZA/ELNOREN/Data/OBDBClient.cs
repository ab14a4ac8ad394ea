using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using MELTAZA.ELNOREN.Jalroren;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The client of the OBDB (ZendaTec) data service: the data layer of a site that the service
    /// keeps. The address is "server:port/site" ("(local)" for this machine; without a site the
    /// service's first one; an http:// address is taken as it is). Each call is an HTTP request
    /// below that address: the service runs the same data layer call on its store and answers
    /// with the items as the export data set (ServiceItemDataSet), the sync lists as the data
    /// contracts SyncChange and SyncRequirement, and other answers as plain text or XML. A call
    /// that does not reach the service, or reaches no site there, marks the connection broken
    /// (ConnectionBroken, ErrorType, LastError, ConnectionBrokenChanged) until a call gets through.
    /// </summary>
    public class OBDBClient : IDataLayer, IOBDBClient
    {
        private string serviceAddress = "";
        private IInformationManager informationManager;
        private readonly Guid sessionID = Guid.NewGuid();

        public event EventHandler<EventArgs> ConnectionBrokenChanged;

        public OBDBClient()
        {
            ClientSessionGuid = sessionID;
        }

        public bool ConnectionBroken { get; private set; }
        public string ErrorType { get; private set; }
        public string LastError { get; private set; }
        public string SiteName { get; private set; }
        public double NotificationInterval { get; set; }
        public bool BatchSave { get; set; }
        public bool LogAccesses { get; set; }
        public Guid ClientSessionGuid { get; set; }
        public Guid SessionID { get { return sessionID; } }
        public IOBDataAdapter DataAdapter { get { return null; } }

        /// <summary>
        /// Takes the information manager whose population, access-log and lock requests it answers,
        /// and the change notification that polls the service (started when NotificationInterval is
        /// above 0, as the data layer does), then opens the site and reads its configuration.
        /// </summary>
        public void Initialise(IInformationManager informationManager, IChangeNotification changeNotification, string obServiceServer)
        {
            this.informationManager = informationManager;
            serviceAddress = obServiceServer ?? "";
            SiteName = "";
            if (informationManager != null)
            {
                informationManager.RequestPopulation += informationManager_RequestPopulation;
                informationManager.RequestLogAccess += (sender, e) => e.Success = ((IDataLayer)this).Log(e.AccessType, e.AccessedItem, e.Reason);
                informationManager.RequestCheckLock += (sender, e) => e.LockAlreadyExistsForOtherClient = Text("lock", null, "name", e.LockName, "set", e.SetLock) == "true";
                informationManager.RequestClearLock += (sender, e) => Text("unlock", null, "name", e.LockName, "force", e.ForceClear);
                if (changeNotification != null && NotificationInterval > 0)
                {
                    changeNotification.SessionID = SessionID;
                    changeNotification.NotificationInterval = NotificationInterval;
                    changeNotification.StartTimer();
                    informationManager.ChangeNotifier = changeNotification;
                }
            }
            if (Open())
            {
                InitialiseConfig();
            }
        }

        /// <summary>
        /// Asks the service for the site at the address and registers this session there.
        /// </summary>
        public bool Open()
        {
            XElement site = Xml(Request("open", null, "machine", Environment.MachineName));
            if (site != null)
            {
                SiteName = (string)site.Attribute("Name");
            }
            return site != null;
        }

        public string GetServiceAddress() { return serviceAddress; }
        public string GetDBConnectionInfo() { return SiteUrl(); }
        public bool Close() { return true; }
        public void Dispose() { }

        /// <summary>The service keeps its store itself: no maintenance or creation through a client.</summary>
        public void DataBaseMaintenance() { }
        public bool CreateDB() { return false; }

        public int LoadData(IInformationItem rootItem)
        {
            string count;
            Load("all", rootItem, rootItem.Guid, 0, out count);
            return count == null ? 0 : int.Parse(count);
        }

        public void LoadSites(IInformationItem siteRootItem)
        {
            string count;
            Load("sites", siteRootItem, siteRootItem.Guid, 0, out count);
        }

        public void LoadDataOfItem(IInformationItem item, int populationDepth)
        {
            LoadDataOfItem(item, populationDepth, null, null);
        }

        public void LoadDataOfItem(IInformationItem item, int populationDepth, IInformationItemType[] excludedTypes, IInformationItemType[] includedTypes)
        {
            string count;
            Load("item", item, item.Guid, populationDepth, out count, "exclude", Types(excludedTypes), "include", Types(includedTypes));
        }

        /// <summary>
        /// A request for an item the manager holds fills it; one for an item by its GUID loads it
        /// with the parents it lacks below the nearest one the manager holds, as the data layer does.
        /// </summary>
        private void informationManager_RequestPopulation(object sender, RequestPopulationEventArgs e)
        {
            string count;
            if (e.TargetItem == null)
            {
                e.TargetItem = Load("guid", null, e.TargetItemGuid, e.PopulationDepth, out count);
            }
            else
            {
                Load("populate", e.TargetItem, e.TargetItem.Guid, e.PopulationDepth, out count,
                     "props", e.PopulateProperties, "subs", e.PopulateSubitems, "subprops", e.PopulateSubItemProperties);
            }
        }

        /// <summary>
        /// Runs a load of the data layer on the service and brings what it loaded into this
        /// client's item, or for a load by GUID into the item's place in this client's tree.
        /// </summary>
        private IInformationItem Load(string how, IInformationItem target, Guid itemGuid, int depth, out string count, params object[] query)
        {
            count = null;
            var arguments = new List<object> { "how", how, "item", itemGuid, "depth", depth, "large", informationManager == null || informationManager.AllowLargePropertyPopulationByDefault };
            if (target != null)
            {
                arguments.AddRange(new object[] { "id", target.ID, "type", target.ItemType.Name, "typeGuid", target.ItemType.Guid });
            }
            arguments.AddRange(query);
            string file = Path.GetTempFileName();
            try
            {
                WebHeaderCollection headers;
                byte[] answer = Request("load", null, out headers, arguments.ToArray());
                if (answer == null || answer.Length == 0)
                {
                    return null;
                }
                count = headers["X-Count"];
                File.WriteAllBytes(file, answer);
                var dataSet = new ServiceItemDataSet(false);
                IInformationItem loaded = dataSet.Read(file).FirstOrDefault();
                if (loaded == null || informationManager == null)
                {
                    return loaded;
                }
                bool suppressed = informationManager.RootItem.SuppressPopulationRequests;
                informationManager.RootItem.SuppressPopulationRequests = true;
                try
                {
                    IInformationItem held = target ?? informationManager.GetItem(itemGuid, true, false);
                    if (held != null)
                    {
                        Merge(held, loaded, dataSet);
                        return held;
                    }
                    return Attach(loaded, dataSet);
                }
                finally
                {
                    informationManager.RootItem.SuppressPopulationRequests = suppressed;
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// As the data layer fills an item: its properties when it has none yet, each sub-item it
        /// holds filled in turn, each one it lacks added.
        /// </summary>
        private void Merge(IInformationItem target, IInformationItem loaded, ServiceItemDataSet dataSet)
        {
            if (dataSet.Flag(loaded.Guid, "PropertiesPopulated") && !target.PropertiesPopulated)
            {
                bool forceWritable = target.ForceWritable;
                target.ForceWritable = true;
                target.ID = loaded.ID;
                foreach (IItemProperty property in loaded.Properties.Values)
                {
                    target.SetValue(property.Name, property.Value);
                }
                target.ForceWritable = forceWritable;
                target.PropertiesPopulated = true;
            }
            foreach (ISignableSet signableSet in loaded.SignableSets.ToList())
            {
                if (!target.SignableSets.Any(x => x.Guid == signableSet.Guid))
                {
                    target.SignableSets.Add(signableSet);
                }
            }
            foreach (IInformationItem subItem in loaded.SubItems.Values.ToList())
            {
                IInformationItem held;
                if (target.SubItems.TryGetValue(subItem.Guid, out held))
                {
                    Merge(held, subItem, dataSet);
                }
                else
                {
                    loaded.RemoveItem(subItem);
                    Adopt(subItem, dataSet);
                    informationManager.AddItem(target, subItem);
                }
            }
            if (dataSet.Flag(loaded.Guid, "SubItemsPopulated"))
            {
                target.SubItemsPopulated = true;
            }
            target.AcceptLocalChanges();
        }

        /// <summary>
        /// Places an item loaded by its GUID below the nearest of its parents that this client
        /// holds, loading that parent by its GUID when the service sent none of them.
        /// </summary>
        private IInformationItem Attach(IInformationItem loaded, ServiceItemDataSet dataSet)
        {
            IInformationItem item = loaded;
            while (true)
            {
                IInformationItem loadedParent = item.Parent;
                Guid parentGuid = loadedParent != null ? loadedParent.Guid : dataSet.ParentGuid(item.Guid);
                if (parentGuid == Guid.Empty)
                {
                    break;
                }
                IInformationItem parent = informationManager.GetItem(parentGuid, true, loadedParent == null);
                if (parent != null)
                {
                    if (loadedParent != null)
                    {
                        loadedParent.RemoveItem(item);
                    }
                    Adopt(item, dataSet);
                    informationManager.AddItem(parent, item);
                    break;
                }
                if (loadedParent == null)
                {
                    break;
                }
                item = loadedParent;
            }
            return loaded;
        }

        /// <summary>
        /// Gives a loaded item and those below it the population state they have on the service,
        /// unchanged as loaded items are.
        /// </summary>
        private void Adopt(IInformationItem item, ServiceItemDataSet dataSet)
        {
            foreach (IInformationItem subItem in item.SubItems.Values)
            {
                Adopt(subItem, dataSet);
            }
            item.AllowLargePropertyPopulation = informationManager.AllowLargePropertyPopulationByDefault;
            item.PropertiesPopulated = dataSet.Flag(item.Guid, "PropertiesPopulated");
            item.SubItemsPopulated = dataSet.Flag(item.Guid, "SubItemsPopulated");
            item.AcceptChanges();
        }

        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier)
        {
            return SaveData(infoItem, rootItemIdentifier, false);
        }

        /// <summary>
        /// Sends the changed items below the item (for a local save, the item), with its parents,
        /// to be saved as the data layer saves them; the changes are accepted here as it does.
        /// </summary>
        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier, bool locallyOnly)
        {
            string file = Path.GetTempFileName();
            try
            {
                bool suppressed = false;
                if (informationManager != null)
                {
                    suppressed = informationManager.RootItem.SuppressPopulationRequests;
                    informationManager.RootItem.SuppressPopulationRequests = true;
                }
                try
                {
                    new ServiceItemDataSet(true).Write(infoItem, file, null);
                }
                finally
                {
                    if (informationManager != null)
                    {
                        informationManager.RootItem.SuppressPopulationRequests = suppressed;
                    }
                }
                if (Text("save", File.ReadAllBytes(file), "root", rootItemIdentifier, "local", locallyOnly, "batch", BatchSave,
                         "logging", LogAccesses, "logSession", ClientSessionGuid, "logUser", Thread.CurrentPrincipal.Identity.Name) != "true")
                {
                    return false;
                }
            }
            finally
            {
                File.Delete(file);
            }
            for (IInformationItem parent = infoItem.Parent; parent != null && parent.Guid != rootItemIdentifier; parent = parent.Parent)
            {
                if (parent.IsLocallyDirty)
                {
                    parent.AcceptLocalChanges();
                }
            }
            if (locallyOnly)
            {
                infoItem.AcceptLocalChanges();
            }
            else
            {
                infoItem.AcceptChanges();
            }
            return true;
        }

        bool IDataLayer.Log(string accessType, IInformationItem itemAccessed, string reason)
        {
            ILoggableItem item = null;
            if (itemAccessed != null)
            {
                item = new SyncLoggableItem
                {
                    Guid = itemAccessed.Guid,
                    ItemTypeGuid = itemAccessed.ItemTypeGuid,
                    IsAdded = itemAccessed.IsAdded,
                    IsDeleted = itemAccessed.IsDeleted,
                    IsChanged = itemAccessed.IsChanged,
                    IsLocallyDirty = itemAccessed.IsLocallyDirty
                };
            }
            return Log(accessType, item, reason);
        }

        /// <summary>
        /// Writes an entry to the service's access log, with this user, this session and the time
        /// now; with access logging off nothing is written and the call still succeeds.
        /// </summary>
        public bool Log(string accessType, ILoggableItem itemAccessed, string reason)
        {
            if (!LogAccesses)
            {
                return true;
            }
            var query = new List<object> { "type", accessType, "reason", reason, "logUser", Thread.CurrentPrincipal.Identity.Name,
                                           "date", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind), "logSession", ClientSessionGuid };
            if (itemAccessed != null)
            {
                query.AddRange(new object[] { "item", itemAccessed.Guid, "itemType", itemAccessed.ItemTypeGuid, "added", itemAccessed.IsAdded,
                                              "deleted", itemAccessed.IsDeleted, "modified", itemAccessed.IsChanged, "dirty", itemAccessed.IsLocallyDirty });
            }
            return Text("log", null, query.ToArray()) == "true";
        }

        public DataTable GetLogData(int numberOfRows)
        {
            byte[] answer = Request("logdata", null, "rows", numberOfRows);
            var table = new DataTable();
            if (answer != null)
            {
                table.ReadXml(new MemoryStream(answer));
            }
            return table;
        }

        public int GetLogRowCount() { return Number(Text("logcount")); }
        public int ClearLogData(DateTime dateToClearBefore) { return Number(Text("clearlog", null, "before", XmlConvert.ToString(dateToClearBefore, XmlDateTimeSerializationMode.RoundtripKind))); }
        public bool SaveConfig() { return Text("config", null, "logging", LogAccesses) == "true"; }
        public bool CheckViewExists(string reportName) { return Text("viewexists", null, "name", reportName) == "true"; }

        /// <summary>Takes the access-logging setting of the site's store.</summary>
        public void InitialiseConfig()
        {
            string logging = Text("config");
            if (logging != null)
            {
                LogAccesses = logging == "true";
            }
        }

        /// <summary>
        /// The items changed, and those whose sub-items changed, since this session last asked;
        /// both null when nothing changed or the service cannot be reached.
        /// </summary>
        public void QueryChangesSinceLastAccess(out IList<Guid> changedInformationItemGuids, out IList<Guid> informationItemsWithChangedSubItemsGuids)
        {
            changedInformationItemGuids = null;
            informationItemsWithChangedSubItemsGuids = null;
            XElement changes = Xml(Request("changes", null));
            if (changes != null && changes.HasElements)
            {
                changedInformationItemGuids = changes.Elements("Changed").Select(x => (Guid)x).ToList();
                informationItemsWithChangedSubItemsGuids = changes.Elements("WithChangedSubItems").Select(x => (Guid)x).ToList();
            }
        }

        public IList<IOBDBAvailableSite> QueryAvailableSites()
        {
            XElement sites = Xml(Request("sites", null));
            return sites == null ? new List<IOBDBAvailableSite>()
                : sites.Elements("Site").Select(x => (IOBDBAvailableSite)new OBDBAvailableSite { SiteName = (string)x.Attribute("Name"), ServerName = (string)x.Attribute("Address") }).ToList();
        }

        public IList<IOBDBSessionInfo> GetActiveSessionsInfo()
        {
            XElement sessions = Xml(Request("sessions", null));
            return sessions == null ? new List<IOBDBSessionInfo>()
                : sessions.Elements("Session").Select(x => (IOBDBSessionInfo)new OBDBSessionInfo
                {
                    SessionID = (Guid)x.Attribute("Id"),
                    UserName = (string)x.Attribute("User"),
                    MachineName = (string)x.Attribute("Machine"),
                    LastAccess = (DateTime)x.Attribute("LastAccess")
                }).ToList();
        }

        public string GetServiceInfo()
        {
            return Text("info") ?? LastError;
        }

        /// <summary>Sends a log file to the service, which keeps it; false for a missing file.</summary>
        public bool UploadLogFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            byte[] content;
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                content = memory.ToArray();
            }
            return Text("uploadlog", content, "name", Path.GetFileName(filePath)) == "true";
        }

        /// <summary>Runs a service action; its answer, or null when it has none or failed.</summary>
        public object Do(string actionName, string parameter)
        {
            return Text("do", null, "action", actionName, "parameter", parameter);
        }

        public bool CanSync() { return Text("cansync") == "true"; }

        /// <summary>Every item of the site, from the site down, to be downloaded.</summary>
        public IEnumerable<SyncRequirement> RequestFullSyncDownload()
        {
            return Requirements(Request("fullsync", null));
        }

        /// <summary>
        /// Sends the local sync changes and this client's last sequence number; the answer says for
        /// each item which side holds its latest version.
        /// </summary>
        public IEnumerable<SyncRequirement> RequestItemGuidsToSync(IList<SyncChange> localSyncChanges, int clientSequenceNumber)
        {
            var memory = new MemoryStream();
            new DataContractSerializer(typeof(List<SyncChange>)).WriteObject(memory, localSyncChanges.ToList());
            return Requirements(Request("syncguids", memory.ToArray(), "seq", clientSequenceNumber));
        }

        public int TidyUpServerSyncChanges() { return Number(Text("tidyup", new byte[0])); }

        private static IEnumerable<SyncRequirement> Requirements(byte[] answer)
        {
            return answer == null ? null : (List<SyncRequirement>)new DataContractSerializer(typeof(List<SyncRequirement>)).ReadObject(new MemoryStream(answer));
        }

        private static string Types(IInformationItemType[] types)
        {
            return types == null ? "" : string.Join(",", types.Select(x => x.Guid + ":" + x.Name));
        }

        private static int Number(string text)
        {
            int number;
            return int.TryParse(text, out number) ? number : 0;
        }

        private static XElement Xml(byte[] answer)
        {
            return answer == null ? null : XElement.Load(new MemoryStream(answer));
        }

        private string Text(string operation, byte[] body = null, params object[] query)
        {
            byte[] answer = Request(operation, body, query);
            return answer == null ? null : Encoding.UTF8.GetString(answer);
        }

        private string SiteUrl()
        {
            string url = serviceAddress.Trim().Replace("(local)", "localhost");
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            return url.EndsWith("/") ? url : url + "/";
        }

        private byte[] Request(string operation, byte[] body, params object[] query)
        {
            WebHeaderCollection headers;
            return Request(operation, body, out headers, query);
        }

        /// <summary>
        /// One call to the service: a GET, or a POST of the body, to the operation below the site's
        /// address, with this session and user and the query's name/value pairs. Null when it fails.
        /// </summary>
        private byte[] Request(string operation, byte[] body, out WebHeaderCollection headers, params object[] query)
        {
            headers = null;
            var url = new StringBuilder(SiteUrl() + operation + "?session=" + sessionID + "&user=" + Uri.EscapeDataString(Environment.UserName));
            for (int i = 0; i + 1 < query.Length; i += 2)
            {
                url.Append("&" + query[i] + "=" + Uri.EscapeDataString(Convert.ToString(query[i + 1], CultureInfo.InvariantCulture) ?? ""));
            }
            try
            {
                using (var web = new WebClient())
                {
                    byte[] answer = body == null ? web.DownloadData(url.ToString()) : web.UploadData(url.ToString(), body);
                    headers = web.ResponseHeaders;
                    SetConnectionState(false, null, null);
                    return answer;
                }
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                string message = e.Message;
                if (response != null)
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                    }
                }
                // a service that answers an error still holds the connection; no answer, or no site at
                // the address, breaks it
                bool broken = response == null || response.StatusCode == HttpStatusCode.NotFound;
                SetConnectionState(broken, broken ? "CommunicationException" : "ServiceException", message);
            }
            catch (UriFormatException e)
            {
                SetConnectionState(true, "CommunicationException", e.Message);
            }
            return null;
        }

        private void SetConnectionState(bool broken, string errorType, string message)
        {
            if (message != null)
            {
                ErrorType = errorType;
                LastError = "The OBDB service at '" + serviceAddress + "': " + message;
            }
            if (ConnectionBroken != broken)
            {
                ConnectionBroken = broken;
                ConnectionBrokenChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The export data set (DS6DataExportDS) as the client and the data service pass items: every
    /// property value written so that it reads back the same, with two tables more: ItemState (each
    /// item's parent, whether it is changed or deleted, whether its properties and sub-items are
    /// populated) and DeletedProperties. For a save (changesOnly) only the changed items below the
    /// item, and their changed properties, are written.
    /// </summary>
    public class ServiceItemDataSet : DS6DataExportDS
    {
        private readonly bool changesOnly;
        private Dictionary<Guid, DataRow> states;

        public ServiceItemDataSet(bool changesOnly)
        {
            this.changesOnly = changesOnly;
            var state = ds.Tables.Add("ItemState");
            state.Columns.Add("InformationItemGuid", typeof(Guid));
            state.Columns.Add("ParentGuid", typeof(Guid));
            foreach (string flag in new[] { "Dirty", "Deleted", "PropertiesPopulated", "SubItemsPopulated" })
            {
                state.Columns.Add(flag, typeof(bool));
            }
            var deleted = ds.Tables.Add("DeletedProperties");
            deleted.Columns.Add("InformationItemGuid", typeof(Guid));
            deleted.Columns.Add("PropertyName", typeof(string));
        }

        /// <summary>
        /// Writes the item (with those below it and its parents) to the file; parentOf gives the
        /// parent of an item whose parent is not loaded.
        /// </summary>
        public void Write(IInformationItem item, string fileName, Func<Guid, Guid> parentOf)
        {
            AddState(item, parentOf);
            for (IInformationItem parent = item.Parent; parent != null; parent = parent.Parent)
            {
                AddItemState(parent, parentOf);
            }
            Serialize(item, fileName, false);
        }

        public List<IInformationItem> Read(string fileName)
        {
            return Deserialize(fileName, false, null);
        }

        /// <summary>A flag of the item's state; true when it has no state.</summary>
        public bool Flag(Guid item, string flag)
        {
            DataRow row = StateRow(item);
            return row == null ? flag != "Deleted" : (bool)row[flag];
        }

        public Guid ParentGuid(Guid item)
        {
            DataRow row = StateRow(item);
            return row == null ? Guid.Empty : (Guid)row["ParentGuid"];
        }

        public IEnumerable<string> DeletedProperties(Guid item)
        {
            return ds.Tables["DeletedProperties"].Select("InformationItemGuid = '" + item + "'").Select(x => (string)x["PropertyName"]);
        }

        private DataRow StateRow(Guid item)
        {
            if (states == null)
            {
                states = new Dictionary<Guid, DataRow>();
                foreach (DataRow row in ds.Tables["ItemState"].Rows)
                {
                    states[(Guid)row["InformationItemGuid"]] = row;
                }
            }
            DataRow state;
            return states.TryGetValue(item, out state) ? state : null;
        }

        private void AddState(IInformationItem item, Func<Guid, Guid> parentOf)
        {
            AddItemState(item, parentOf);
            foreach (IInformationItem subItem in item.SubItems.Values)
            {
                AddState(subItem, parentOf);
            }
            foreach (ISignableSet signableSet in item.SignableSets)
            {
                foreach (IInformationItem setItem in signableSet)
                {
                    AddState(setItem, parentOf);
                }
            }
        }

        private void AddItemState(IInformationItem item, Func<Guid, Guid> parentOf)
        {
            Guid parentGuid = item.Parent != null ? item.Parent.Guid : parentOf != null ? parentOf(item.Guid) : Guid.Empty;
            ds.Tables["ItemState"].Rows.Add(item.Guid, parentGuid, item.IsLocallyDirty, item.IsDeleted, item.PropertiesPopulated, item.SubItemsPopulated);
            foreach (IItemProperty property in item.Properties.Values.Where(x => x.IsDeleted))
            {
                ds.Tables["DeletedProperties"].Rows.Add(item.Guid, property.Name);
            }
        }

        protected override bool ItemTypeIsExcluded(IInformationItem item)
        {
            if (!changesOnly || item.IsDirty)
            {
                return false;
            }
            // what is below a deleted item is deleted with it
            for (IInformationItem parent = item.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsDeleted)
                {
                    return false;
                }
            }
            return true;
        }

        protected override bool PropertyIsIncludedForItem(IInformationItem item, string propertyName)
        {
            return !changesOnly || item.Properties[propertyName].IsDirty;
        }

        protected override string PropertyValueText(object value)
        {
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is DateTime)
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is XmlDocument)
                return ((XmlDocument)value).OuterXml;
            return base.PropertyValueText(value);
        }

        protected override void SetItemPropertiesCollection(DataRow[] propertiesCollection, IInformationItem item)
        {
            foreach (DataRow row in propertiesCollection)
            {
                string name = (string)row["PropertyName"];
                string text = row["PropertyValue"] as string ?? "";
                object value;
                switch (row["PropertyType"] as string)
                {
                    case "System.String": value = text; break;
                    case "System.Byte[]": value = Convert.FromBase64String(text); break;
                    case "System.DateTime": value = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind); break;
                    case "System.Double": value = double.Parse(text, CultureInfo.InvariantCulture); break;
                    case "System.Single": value = float.Parse(text, CultureInfo.InvariantCulture); break;
                    case "System.Xml.XmlDocument":
                        var document = new XmlDocument();
                        document.LoadXml(text);
                        value = document;
                        break;
                    default: value = ConvertPropertyValue(row["PropertyType"] as string, text); break;
                }
                if (value != null && !item.Properties.ContainsKey(name))
                {
                    item.Properties.Add(name, new ItemProperty(name, value));
                }
            }
        }
    }
}
