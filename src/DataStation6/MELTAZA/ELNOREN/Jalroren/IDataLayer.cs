/*
 * Declares what a data layer offers over information items: opening and closing the database,
 * loading item trees and sites, saving items, creating and maintaining the database, and logging
 * item accesses with readable log data.
 */
using System;
using System.Data;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Jalroren
{
    public interface IDataLayer
    {
        string GetDBConnectionInfo();
        Boolean Close();
        Boolean Open();
        void Dispose();
        int LoadData(IInformationItem rootItem);
        void LoadSites(IInformationItem siteRootItem);

        /// <summary>
        /// Saves infoItem together with the identifier of a root item; the second overload adds the
        /// locallyOnly flag.
        /// </summary>
        Boolean SaveData(IInformationItem infoItem, Guid rootItemIdentifier);
        Boolean SaveData(IInformationItem infoItem, Guid rootItemIdentifier, Boolean locallyOnly);
        void LoadDataOfItem(IInformationItem item, int populationDepth);
        /// <summary>
        /// Same as the overload above, but also takes arrays of item types to exclude and to
        /// include.
        /// </summary>
        void LoadDataOfItem(IInformationItem item, int populationDepth, IInformationItemType[] excludedTypes,
                            IInformationItemType[] includedTypes);
        string LastError { get; }


        Boolean BatchSave { get; set; }
        IOBDataAdapter DataAdapter { get; }
        double NotificationInterval { get; set; }
        Guid SessionID { get; }

        void DataBaseMaintenance();
        Boolean CreateDB();

        Boolean Log(string accessType, IInformationItem itemAccessed, string reason);
        Boolean Log(string accessType, ILoggableItem itemAccessed, string reason);
        Boolean LogAccesses { get; set; }
        Guid ClientSessionGuid { get; set; }
        DataTable GetLogData(int numberOfRows);
        int GetLogRowCount();
        Boolean SaveConfig();

        void InitialiseConfig();

        int ClearLogData(DateTime dateToClearBefore);
        Boolean CheckViewExists(String reportName);
    }
}
