/*
 * Event data for InformationItemChangedExternally that holds two lists, one of items that changed
 * themselves and one of items whose subitems changed.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class InformationItemChangedEventArgs : EventArgs
    {
        public IList<IInformationItem> ChangedItems { get; set; }

        public IList<IInformationItem> ItemsWithChangedSubItems { get; set; }

        public InformationItemChangedEventArgs(IList<IInformationItem> changedItems, IList<IInformationItem> itemsWithChangedSubItems)
        {
            // Both lists are stored by reference as passed, with no null check.
            this.ChangedItems = changedItems;
            this.ItemsWithChangedSubItems = itemsWithChangedSubItems;
        }
    }
}
