using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The client of the OBDB (ZendaTec) data service, as the framework, the change notification
    /// and the connection options page use it.
    /// </summary>
    public interface IOBDBClient
    {
        string SiteName { get; }

        bool Open();

        string GetServiceAddress();

        void QueryChangesSinceLastAccess(out IList<Guid> changedInformationItemGuids, out IList<Guid> informationItemsWithChangedSubItemsGuids);

        IList<IOBDBAvailableSite> QueryAvailableSites();

        IList<IOBDBSessionInfo> GetActiveSessionsInfo();

        string GetServiceInfo();

        bool UploadLogFile(string filePath);

        object Do(string actionName, string parameter);
    }

    /// <summary>
    /// A site the service (or a database) offers: its name and the address of its server.
    /// </summary>
    public interface IOBDBAvailableSite
    {
        string SiteName { get; set; }

        string ServerName { get; set; }
    }

    public class OBDBAvailableSite : IOBDBAvailableSite
    {
        public string SiteName { get; set; }

        public string ServerName { get; set; }

        public override string ToString()
        {
            return SiteName;
        }
    }

    /// <summary>
    /// A session open on the service.
    /// </summary>
    public interface IOBDBSessionInfo
    {
    }

    /// <summary>
    /// A session the service has seen lately: who, from where, and when it last called.
    /// </summary>
    public class OBDBSessionInfo : IOBDBSessionInfo
    {
        public Guid SessionID { get; set; }

        public string UserName { get; set; }

        public string MachineName { get; set; }

        public DateTime LastAccess { get; set; }
    }
}
