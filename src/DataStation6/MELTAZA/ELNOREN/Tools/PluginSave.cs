/*
 * Plain property bag with no logic, grouping a plugin with a cloned item, a branch item, a saved
 * flag and a related-type string.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Tools {
    internal class PluginSave {
        public PluginSave() {
        }
        public IDSPlugin Plugin { get; set; }
        public IInformationItem ClonedItem { get; set; }
        public IInformationItem BranchItem { get; set; }
        public bool Saved { get; set; }
        public string RelatedItemType { get; set; }
    }
}
