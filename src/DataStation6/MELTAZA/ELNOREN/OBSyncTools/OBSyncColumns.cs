/*
 * Ordered list of column definitions that can also be looked up by each column's Name; adding a
 * duplicate Name throws.
 */
namespace MELTAZA.ELNOREN.OBSyncTools
{
    using System.Collections.ObjectModel;

    public class OBSyncColumns : KeyedCollection<string, OBSyncColumn>
    {
        protected override string GetKeyForItem(OBSyncColumn item)
        {
            return item.Name;
        }
    }
}
