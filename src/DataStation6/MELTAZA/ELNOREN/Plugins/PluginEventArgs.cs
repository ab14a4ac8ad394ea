using System;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Carries the plugin affected by an event; Success and SwitchToPlugin are left for handlers to
    /// set, so they start as false and null.
    /// </summary>
    public class PluginEventArgs : EventArgs
    {
        public PluginEventArgs(IDSPlugin plugin)
        {
            // Plugin is fixed here and can't change afterwards, since its setter is private.
            this.Plugin = plugin;
        }

        public IDSPlugin Plugin { get; private set; }
        public bool Success { get; set; }

        // Defines whether the application should switch to the new plugin.
        // This is needed if i.e. a plugin is opended as a copy of another 
        // plugin from the PluginList. If SwitchToPlugin is false (i.e. 
        // user is in the info item work area), the new plugin has to be 
        // cached and the user should be notified to go to the plugin list 
        // to see it. If SwitchToPlugin is true, the PluginController will
        // switch the work area to the new plugin.
        public bool? SwitchToPlugin { get; set; }

        // Defines the version number of the plugin. This is needed for the PluginHistory.
        public int? VersionNumber { get; set; }
    }
}
