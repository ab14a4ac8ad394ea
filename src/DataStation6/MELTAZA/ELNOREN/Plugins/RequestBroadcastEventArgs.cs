/*
 * Event data that pairs a plugin action with a string naming the plugin type the broadcast of that
 * action targets.
 */
using System;

namespace MELTAZA.ELNOREN.Plugins
{
    public class RequestBroadcastEventArgs : EventArgs
    {
        public IDSPluginAction Action { get; set; }
        public string TargetPluginsType { get; set; }

        public RequestBroadcastEventArgs(string targetPluginsType, IDSPluginAction action)
        {
            this.Action = action;
            this.TargetPluginsType = targetPluginsType;
        }
    }
}
