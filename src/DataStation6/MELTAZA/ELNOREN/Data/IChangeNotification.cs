/*
 * Defines the payload for change notifications and the interface for a source that raises them
 * through Notify. The payload can carry changed DataTables, the GUIDs of changed information items
 * and a string of table names, and ToString turns these into a one-line summary. A source is
 * driven either by StartTimer and StopTimer, with NotificationInterval as the interval, or on
 * demand through CheckNow.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class ChangeNotificationEventArgs : EventArgs
    {
        public ChangeNotificationEventArgs() { }
        public ChangeNotificationEventArgs(System.Collections.Generic.List<System.Data.DataTable> dtChanges, IList<System.Guid> informationItemGUIDs)
        {
            Changes = dtChanges;
            ChangedInformationItemGuids = informationItemGUIDs;
        }

        public ChangeNotificationEventArgs(string tableNames, System.Collections.Generic.List<System.Data.DataTable> dtChanges, IList<System.Guid> informationItemGUIDs)
        {
            TableNames = tableNames;
            Changes = dtChanges;
            ChangedInformationItemGuids = informationItemGUIDs;
        }

        /// <summary>
        /// Leaves Changes and both GUID lists null, so ToString reports no tables and leaves out
        /// the item count.
        /// </summary>
        public ChangeNotificationEventArgs(string tableNames)
        {
            TableNames = tableNames;
        }

        /// <summary>
        /// No constructor sets this, so it stays null unless assigned afterwards, and ToString does
        /// not read it.
        /// </summary>
        public IList<Guid> InformationItemsWithChangedSubItemsGuids { get; set; }
        public IList<Guid> ChangedInformationItemGuids { get; set; }
        public string TableNames { get; set; }
        public List<System.Data.DataTable> Changes { get; set; }

        public override string ToString(){
	        string msg = "ChangeNotification: ";
            if (Changes != null && Changes.Count > 0)
            {
                // Table names come from each DataTable's TableName, not from the TableNames
                // property; for example, tables "A" and "B" give "Changes made to 2 tables (A,
                // B)".
                string tableNames = Changes[0].TableName;
                for (int i = 1; i < Changes.Count; i++)
                {
                    tableNames += ", " + Changes[i].TableName;
                }
                msg += "Changes made to " + Changes.Count + " tables (" + tableNames + ")";
            }
            else
                msg += "Changes made to no tables";

            // A null list leaves this segment out, while an empty list still prints "0 Information
            // Items changed."
            if (ChangedInformationItemGuids != null)
            {
                msg += " - " + ChangedInformationItemGuids.Count + " Information Items changed.";
            }

		    return msg;
	    }
    }
    
    public interface IChangeNotification
    {
        event System.EventHandler<ChangeNotificationEventArgs> Notify;
        bool CanConnect { get; }
        string DatabaseName { get; }
        string ServerName { get; }
        bool StartTimer();

        
        bool StopTimer();
        Guid SessionID { get; set; }
        double NotificationInterval { get; set; }
        void CheckNow();
    }
}
