using System.Windows;
using MELTAZA.ELNOREN.Forms;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Ties a legacy editor's menu item to the shell menu item made from it: a click on the shell
    /// item clicks the legacy one; ClearMapping drops the link when the menus are unmerged.
    /// </summary>
    public class LegacyMenuItemMapping
    {
        private IOBLinkableMenu legacyItem;
        private MergableMenuItem shellItem;

        public void MapItem(IOBLinkableMenu legacyMenuItem, MergableMenuItem mergableMenuItem)
        {
            ClearMapping();
            legacyItem = legacyMenuItem;
            shellItem = mergableMenuItem;
            shellItem.Click += ShellItem_Click;
        }

        public void ClearMapping()
        {
            if (shellItem != null)
            {
                shellItem.Click -= ShellItem_Click;
            }
            shellItem = null;
            legacyItem = null;
        }

        private void ShellItem_Click(object sender, RoutedEventArgs e)
        {
            // only the item itself: a click on a sub-item bubbles up through its parent
            if (legacyItem != null && e.OriginalSource == shellItem)
            {
                legacyItem.PerformClick();
            }
        }
    }
}
