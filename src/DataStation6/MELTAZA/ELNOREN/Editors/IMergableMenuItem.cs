using System.Linq;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Represents a plugin menu item that can be merged into a host menu item.
    /// </summary>
    public interface IMergableMenuItem
    {
        /// <summary>
        /// Name shared with the matching IMergeTargetMenuItem.GlobalMenuName; the shown code does
        /// not enforce that the two agree.
        /// </summary>
        string GlobalMenuName { get; set; }

        /// <summary>
        /// Reference to the in built ELNOREN menu item that this menu item is mergable to (eg. "File")
        /// </summary>
        IMergeTargetMenuItem LinkedMenuItem { get; set; }

        /// <summary>
        /// If a value is supplied the menu item is merged to the corresponding Infobuild menu at the specified position.
        /// </summary>
        double MergePosition { get; set; }

        /// <summary>
        /// Called from host when plugin needs to be informed that it has become a child of an Infobuild menu item.
        /// </summary>
        /// <param name="mergeTargetMenuItem"></param>
        void LinkToTargetItem(IMergeTargetMenuItem mergeTargetMenuItem);


        /// <summary>
        /// Called when the plugin needs to be informed that it is about to be removed as a child of an existing Infobuild menu item.
        /// </summary>
        /// <param name="linkedMenuItem"></param>
        void UnlinkFromTargetItem(IMergeTargetMenuItem linkedMenuItem);

        /// <summary>
        /// Allows child controls to be added to the menu item. (WPF MenuItem.Items property).
        /// </summary>
        ItemCollection Items { get; }

    }
}
