/*
 * A combo box entry that shows a text label while keeping the SearchFieldItem it stands for, so a
 * chosen entry can be traced back to its field.
 */
using System.Windows;
using System.Windows.Controls;


namespace MELTAZA.ELNOREN.DSSearch
{
    internal class SearchComboBoxItem : ComboBoxItem
    {
        private SearchFieldItem searchField = null;

        public SearchComboBoxItem(SearchFieldItem searchField, string content)
        {
            this.searchField = searchField;
            this.Content = content;
        }

        public SearchFieldItem SearchField
        {
            get { return searchField; }
        }
    }
}
