using System.ComponentModel.Composition;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The device selection screen as the one plugin of category "DeviceSelection" that
    /// DeviceSelectionPluginLoader finds below DSPlugins\DeviceSelectionPlugin; the shell drives it
    /// through the standard document editor actions (Initialise, GetControl, SetActive).
    /// </summary>
    [Export(typeof(IDSPlugin))]
    [ExportMetadata("PluginCategory", "DeviceSelection")]
    [ExportMetadata("PluginIndex", 0d)]
    public class DeviceSelectionPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new DeviceSelectionControl();
        }

        public override double PluginIndex
        {
            get { return 0; }
        }
    }
}
