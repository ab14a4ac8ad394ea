using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Utilities;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Responsible for loading and holding references to the one device selection plugin that is 
    /// allowed to be loaded.   Other DeviceSelection plugins that are not intended for use are expected to be found
    /// in the DSPlugins\DeviceSelectionPlugin\* directories; you can't put a plugin that implements
    /// this interface in the standard Plugin directory or _every_ ClinicianUtility client program will automatically
    /// load it, and you might not want that (since it's about secondary device selection).
    /// </summary>
    public class DeviceSelectionPluginLoader
    {
        #region State

        public bool IsInitialised { get; private set; }
        [ImportMany]
        System.Collections.Generic.IEnumerable<System.Lazy<IDSPlugin, IDSPluginMetadata>> PotentialDeviceSelectionPlugins { get; set; }
        #endregion

        #region External Interface

        /// <summary>
        /// Repeat calls do nothing, even when the first call found no plugin, so a failed load is
        /// never retried on this instance.
        /// </summary>
        public void Initialise()
        {
            if (!this.IsInitialised)
            {
                this.InitialiseMEF();
                this.IsInitialised = true;
            }
        }

        public IDSPlugin DeviceSelectionPlugin { get; set; }

        #endregion

        #region Private Methods

        private void InitialiseMEF()
        {
            // get all DeviceSelectionPlugins.
            AggregateCatalog acat = new AggregateCatalog();
            IList<DirectoryCatalog> dcats = CreateDeviceSelectionDirectoryCatalogs();
            foreach (var dcat in dcats)
            {
                acat.Catalogs.Add(dcat);
            }
            
            CompositionContainer container = new CompositionContainer(acat);
            // Fills PotentialDeviceSelectionPlugins from every catalog; a plugin in either folder
            // set counts towards the single-plugin check below.
            container.ComposeParts(this);

            // Make sure only one of them is really a DeviceSelection plugin. 
            // Plugins we want to find are expected to be in the DeviceSelector directory 
            // Others inadvertently found are expected to be in the DeviceSelectionPlugin directories            
            var plugins = PotentialDeviceSelectionPlugins.Where(x => x.Metadata.PluginCategory == "DeviceSelection");
            // Count() re-runs the filter each time; more than one match or none leaves
            // DeviceSelectionPlugin null and only logs an error, so callers must check it for
            // null.
            if (plugins.Count() > 1)
            {
                OBLogger.WriteOBLog("Plugin Location Error", "Only one DeviceSelection plugin expected.  " + plugins.Count() + " were found.", OBLogger.OBLogType.Error);
            }
            else if(plugins.Count() == 0 )
            {
                OBLogger.WriteOBLog("Plugin Location Error", "A DeviceSelection plugin was expected, but none were found", OBLogger.OBLogType.Error);
            }
            else
            {
                // Reading Value is what creates the plugin instance through MEF; the other imports
                // are never created.
                this.DeviceSelectionPlugin = plugins.ElementAt(0).Value;
                OBLogger.WriteOBLog("Plugin Loaded", "DeviceSelection plugin loaded: " + this.DeviceSelectionPlugin.GetType().ToString() + " - " + this.DeviceSelectionPlugin.GetType().Assembly.Location, OBLogger.OBLogType.Information);
            }
        }      

        /// <summary>
        /// Create a list of DirectoryCatalogs from two sources
        ///  1) Recursively underneath DataStation6\DeviceSelector for items slated for the PluginHost
        ///  2) In subdirectories one level below DSPlugins\DeviceSelectionPlugin (normally
        ///  these plugins are found automatically if they are included as .dll's in a DSPlugins subdirectory
        ///  or in the managed plugins directory, but we don't want the ClinicianUtility  clients to load all
        ///  those, they should only load the one that's slated for the PluginHost.
        /// </summary>
        /// <returns></returns>
        private IList<DirectoryCatalog> CreateDeviceSelectionDirectoryCatalogs()
        {            
            // The DeviceSelector path comes from GetOBRootPath(false, false) while DSPlugins uses
            // GetOBRootPath(true, false), so the two folder sets can sit under different roots.
            string deviceSelection = Path.Combine(DSTools.GetOBRootPath(false, false), "DataStation6");
            deviceSelection = Path.Combine(deviceSelection, "DeviceSelector");

            OBLogger.WriteOBLog("Device Selector Plugin", "Searching recursively underneath: " + deviceSelection, OBLogger.OBLogType.Debug);
            string deviceSelectionPlugin = Path.Combine(Path.Combine(DSTools.GetOBRootPath(true, false), "DSPlugins"), "DeviceSelectionPlugin");

            // DeviceSelector is searched through all levels, but only the first level under
            // DeviceSelectionPlugin is searched, matching the two sources described above.
            var dscatdirs = DSTools.GetAllSubDirectories(deviceSelection, true);
            var dscatdirs2 = DSTools.GetAllSubDirectories(deviceSelectionPlugin, false);

            var dcats = DSTools.CreateDirectoryCatalogs(dscatdirs, false);
            dcats.AddRange(DSTools.CreateDirectoryCatalogs(dscatdirs2, true));

            return dcats;
        }
        #endregion
    }
}
