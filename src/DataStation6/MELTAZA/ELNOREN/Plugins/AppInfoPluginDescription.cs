using System;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// What is known of a loaded application information plugin: the plugin, its name, version and
    /// type.
    /// </summary>
    public class AppInfoPluginDescription
    {
        public IDSPlugin AppInfoPlugin { get; set; }

        public string PluginName { get; set; }

        public string PluginVersion { get; set; }

        public Type Type { get; set; }
    }
}
