/*
 * Keeps plugin actions and responses as items in a list and, for each item kept, appends one line
 * to a text file. Every Log method builds a DSPluginActionLogItem, stamps the plugin's type name
 * and ID in Add, and returns the item whether or not logging is on. The item's ToString gives the
 * file line.
 */
namespace MELTAZA.ELNOREN.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MELTAZA.ELNOREN.Tools;

    /// <summary>
    /// The list of plugin actions and responses, kept only while LoggingEnabled; each kept entry
    /// is also appended to DSPluginActionLog.log beside the OBLog.
    /// </summary>
    public class DSPluginActionLog : List<IDSPluginActionLogItem>, IDSPluginActionLog
    {
        /// <summary>
        /// When false, Add still builds and returns the item but neither stores nor writes it.
        /// </summary>
        public bool LoggingEnabled { get; set; }

        public void ClearLog()
        {
            this.Clear();
        }

        public IDSPluginActionLogItem LogAction(IDSPluginAction action, IDSPlugin plugin)
        {
            return this.Add(new DSPluginActionLogItem { Action = action, ActionTimeOccurred = DateTime.Now }, plugin);
        }

        public IDSPluginActionLogItem LogResponse(IDSPluginActionResponse response, IDSPlugin plugin)
        {
            // A null response gives an item with no action, and ActionTimeOccurred keeps its
            // default value.
            return this.Add(new DSPluginActionLogItem { Action = response == null ? null : response.Action, Response = response, ResponseTimeOccurred = DateTime.Now }, plugin);
        }

        public IDSPluginActionLogItem LogActionAndResponse(IDSPluginAction action, DateTime actionTimeOccurred, IDSPluginActionResponse response, DateTime responseTimeOccurred, IDSPlugin plugin)
        {
            return this.Add(new DSPluginActionLogItem { Action = action, ActionTimeOccurred = actionTimeOccurred, Response = response, ResponseTimeOccurred = responseTimeOccurred }, plugin);
        }

        private IDSPluginActionLogItem Add(DSPluginActionLogItem item, IDSPlugin plugin)
        {
            if (plugin != null)
            {
                // The plugin's runtime class name is used, not any display name; with no plugin
                // both fields stay null.
                item.PluginName = plugin.GetType().Name;
                item.PluginID = plugin.ID;
            }
            if (this.LoggingEnabled)
            {
                lock (this)
                {
                    base.Add(item);
                }
                try
                {
                    // The file goes in the OBLog's directory, and a failure to write it is caught
                    // and ignored, so the entry stays in the list either way.
                    string path = Path.Combine(Path.GetDirectoryName(OBLogger.OBLogPath), "DSPluginActionLog.log");
                    File.AppendAllText(path, item + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
            return item;
        }
    }

    public class DSPluginActionLogItem : IDSPluginActionLogItem
    {
        public bool IsEvent { get; set; }
        public DateTime ActionTimeOccurred { get; set; }
        public DateTime ResponseTimeOccurred { get; set; }
        public IDSPluginAction Action { get; set; }
        public IDSPluginActionResponse Response { get; set; }
        public string PluginName { get; set; }
        public string PluginID { get; set; }

        public override string ToString()
        {
            // The line is tab-separated: round-trip ("o") action time, name [ID], an "Event "
            // marker and the action, then "-> result detail" only when there is a response.
            return ActionTimeOccurred.ToString("o") + "\t" + PluginName + " [" + PluginID + "]\t" + (IsEvent ? "Event " : "") + Action
                + (Response == null ? "" : "\t-> " + Response.Result + " " + Response.ResponseDetail);
        }
    }
}
