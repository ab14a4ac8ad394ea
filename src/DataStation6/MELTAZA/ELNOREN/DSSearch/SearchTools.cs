using System;
using System.Collections.Generic;
using System.Data;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;

namespace MELTAZA.ELNOREN.DSSearch
{
    public static class SearchTools
    {
        /// <summary>
        /// The items of a type stored in the data layer's database, by GUID, each taken from the
        /// information manager (which loads it when it is not loaded yet). A non-empty text keeps
        /// only the items whose ID or a property contains it.
        /// </summary>
        public static Dictionary<Guid, IInformationItem> MatchingItems(IDataLayer dataLayer, string itemType, string searchText,
            int populationDepth, bool includeDeletedItems)
        {
            return MatchingItems(dataLayer, itemType, Guid.Empty, searchText, populationDepth, includeDeletedItems);
        }

        /// <summary>The item of the type with this GUID (0 or 1 item).</summary>
        public static Dictionary<Guid, IInformationItem> MatchingItems(IDataLayer dataLayer, string itemType, Guid searchGuid,
            int populationDepth, bool includeDeletedItems)
        {
            return MatchingItems(dataLayer, itemType, searchGuid, string.Empty, populationDepth, includeDeletedItems);
        }

        private static Dictionary<Guid, IInformationItem> MatchingItems(IDataLayer dataLayer, string itemType, Guid searchGuid,
            string searchText, int populationDepth, bool includeDeletedItems)
        {
            Dictionary<Guid, IInformationItem> result = new Dictionary<Guid, IInformationItem>();
            DataLayer layer = dataLayer as DataLayer;
            DataView rows = layer == null ? null : layer.LoadAllItemsOfType(itemType);
            if (rows == null)
                return result;

            InformationManager manager = InformationManager.GetInstance();
            foreach (DataRowView row in rows)
            {
                Guid guid = (Guid)row["InformationItemGUID"];
                if (result.ContainsKey(guid) || (searchGuid != Guid.Empty && guid != searchGuid))
                    continue;
                IInformationItem item = manager.GetItem(guid, includeDeletedItems, true);
                if (item != null && populationDepth > 1 && !item.SubItemsPopulated)
                    dataLayer.LoadDataOfItem(item, populationDepth - 1);
                if (item != null && SearchProvider.ItemContainsText(item, searchText))
                    result.Add(guid, item);
            }
            return result;
        }
    }
}
