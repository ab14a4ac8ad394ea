/*
 * Two named observable collections, for plugin wrappers and plugin group wrappers, raising change
 * events.
 */
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public class PluginViewableItemList : ObservableCollection<PluginListWrapper> { }
    public class PluginViewableGroupItemList : ObservableCollection<PluginGroupListWrapper> { }
    
}
