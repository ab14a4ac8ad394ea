using System;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Represents an Infobuild menu item. Object may or may not be merged with mergable plugin menu items.
    /// Mergable plugin menu items specify the target menu item by linking to the menu item, using its reference.
    /// </summary>
    public interface IMergeTargetMenuItem
    {

        /// <summary>
        /// Name that mergable plugin menu items share through their own GlobalMenuName.
        /// </summary>
        string GlobalMenuName { get; set; }


        /// <summary>
        /// Merge position relative to the other menu items in the parent menu.
        /// </summary>
        double MergePosition { get; set; }

        /// <summary>
        /// Collection of related plugin menu items that are supposed to be merged to this Infobuild menu item.
        /// </summary>
        ObservableCollection<IMergableMenuItem> RelatedSourceMenuItems { get; set; }

        /// <summary>
        /// Called from host when plugin menu item needs to inform the Infobuild menu item that it is linking to it.
        /// </summary>
        /// <param name="mergableMenuItem"></param>
        void LinkToSourceItem(IMergableMenuItem mergableMenuItem);


        /// <summary>
        /// Called from host when plugin menu item needs to inform the Infobuild menu item that it is unlinking from it.
        /// </summary>
        /// <param name="mergableMenuItem"></param>
        void UnlinkFromSourceItem(IMergableMenuItem mergableMenuItem);

        /// <summary>
        /// Allows accessing the WPF Items collection. All plugin menu items are added to this collection.
        /// </summary>
        ItemCollection Items { get; }

        /// <summary>
        /// Reference count of number of objects using this menu item.
        /// </summary>
        int ReferenceCount { get; set; }


    }


}
