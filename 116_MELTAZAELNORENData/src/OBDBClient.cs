using System;
using System.Collections.Generic;
using System.Data;
using MELTAZA.ELNOREN.Jalroren;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Stands in for the client of the OBDB (ZendaTec) data service, a server of the maker that
    /// cannot be had. It keeps the address it is given and reports, as the real client does when
    /// the service cannot be reached, a broken connection: nothing is loaded, saved or synced.
    /// </summary>
    public class OBDBClient : IDataLayer, IOBDBClient
    {
        private string serviceAddress = "";

        public event EventHandler<EventArgs> ConnectionBrokenChanged;

        public bool ConnectionBroken { get; private set; }
        public string ErrorType { get; private set; }
        public string LastError { get; private set; }
        public string SiteName { get; private set; }
        public double NotificationInterval { get; set; }
        public bool BatchSave { get; set; }
        public bool LogAccesses { get; set; }
        public Guid ClientSessionGuid { get; set; }
        public Guid SessionID { get; private set; }
        public IOBDataAdapter DataAdapter { get { return null; } }

        public void Initialise(IInformationManager informationManager, IChangeNotification changeNotification, string obServiceServer)
        {
            serviceAddress = obServiceServer ?? "";
            SiteName = "";
            Open();
        }

        public bool Open()
        {
            ErrorType = "CommunicationException";
            LastError = "The OBDB service at '" + serviceAddress + "' cannot be reached.";
            if (!ConnectionBroken)
            {
                ConnectionBroken = true;
                ConnectionBrokenChanged?.Invoke(this, EventArgs.Empty);
            }
            return false;
        }

        public string GetServiceAddress() { return serviceAddress; }
        public string GetDBConnectionInfo() { return serviceAddress; }
        public bool Close() { return true; }
        public void Dispose() { }
        public int LoadData(IInformationItem rootItem) { return 0; }
        public void LoadSites(IInformationItem siteRootItem) { }
        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier) { return Open(); }
        public bool SaveData(IInformationItem infoItem, Guid rootItemIdentifier, bool locallyOnly) { return Open(); }
        public void LoadDataOfItem(IInformationItem item, int populationDepth) { }
        public void LoadDataOfItem(IInformationItem item, int populationDepth, IInformationItemType[] excludedTypes, IInformationItemType[] includedTypes) { }
        public void DataBaseMaintenance() { }
        public bool CreateDB() { return Open(); }
        bool IDataLayer.Log(string accessType, IInformationItem itemAccessed, string reason) { return Open(); }
        public bool Log(string accessType, ILoggableItem itemAccessed, string reason) { return Open(); }
        public DataTable GetLogData(int numberOfRows) { return new DataTable(); }
        public int GetLogRowCount() { return 0; }
        public bool SaveConfig() { return Open(); }
        public void InitialiseConfig() { }
        public int ClearLogData(DateTime dateToClearBefore) { return 0; }
        public bool CheckViewExists(string reportName) { return false; }

        public void QueryChangesSinceLastAccess(out IList<Guid> changedInformationItemGuids, out IList<Guid> informationItemsWithChangedSubItemsGuids)
        {
            changedInformationItemGuids = new List<Guid>();
            informationItemsWithChangedSubItemsGuids = new List<Guid>();
        }

        public IList<IOBDBAvailableSite> QueryAvailableSites() { Open(); return new List<IOBDBAvailableSite>(); }
        public IList<IOBDBSessionInfo> GetActiveSessionsInfo() { Open(); return new List<IOBDBSessionInfo>(); }
        public string GetServiceInfo() { Open(); return LastError; }
        public bool UploadLogFile(string filePath) { return Open(); }
        public object Do(string actionName, string parameter) { Open(); return null; }

        public bool CanSync() { return Open(); }
        public IEnumerable<SyncRequirement> RequestFullSyncDownload() { Open(); return null; }
        public IEnumerable<SyncRequirement> RequestItemGuidsToSync(IList<SyncChange> localSyncChanges, int clientSequenceNumber) { Open(); return null; }
        public int TidyUpServerSyncChanges() { Open(); return 0; }
    }
}
