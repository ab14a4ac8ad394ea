/*
 * Pairs a plugin's ID with its group's ID, both plain settable strings.
 */
namespace MELTAZA.ELNOREN.Plugins
{
	public class PluginIdentifier
	{
		public string PluginID { get; set; }
		public string PluginGroupID { get; set; }
	}
}
