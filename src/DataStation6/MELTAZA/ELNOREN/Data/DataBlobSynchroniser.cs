/*
 * Copies property values in both directions between information items and a data blob's job
 * values. Callers register mapping items in the SynchronisationItems list, then call
 * SynchroniseToBlob or SynchroniseToInformationManager, each of which walks the list in insertion
 * order. DataBlob must be assigned before either sync runs, because the constructor only creates
 * the list.
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class DataBlobSynchroniser : IDataBlobSynchroniser
    {
        public IList<IDataBlobSynchronisationItem> SynchronisationItems { get; set; }
        public IDataBlobProxy DataBlob { get; set; }

        public DataBlobSynchroniser()
        {
            SynchronisationItems = new List<IDataBlobSynchronisationItem>();
        }

        /// <summary>
        /// Builds an item without registering it. Leaving the converter null makes both sync
        /// directions pass values through unchanged.
        /// </summary>
        public IDataBlobSynchronisationItem CreateSynchronisationItem(IInformationItem rootItem, string pathToTargetItem, string itemPropertyName, string blobPropertyName, IDataBlobSynchronisationItemConverter converter=null)
        {
            return new DataBlobSynchronisationItem() { RootInformationItem = rootItem , PathToTargetItem = pathToTargetItem, ItemPropertyName = itemPropertyName, BlobPropertyName = blobPropertyName, Converter = converter };
        }

        /// <summary>
        /// Returns the registered item so the caller keeps a handle to the same object that sits in
        /// the list.
        /// </summary>
        public IDataBlobSynchronisationItem AddSynchronisationItem(IInformationItem rootItem, string pathToTargetItem, string itemPropertyName, string blobPropertyName, IDataBlobSynchronisationItemConverter converter=null)
        {
            var newItem= CreateSynchronisationItem( rootItem,  pathToTargetItem,  itemPropertyName,  blobPropertyName, converter);
            SynchronisationItems.Add(newItem);

            return newItem;
        }

        /// <summary>
        /// Duplicates are not checked, so a mapping added twice is synchronised twice.
        /// </summary>
        public void AddSynchronisationItem(IDataBlobSynchronisationItem syncItem)
        {
            SynchronisationItems.Add(syncItem);
        }

        public bool SynchroniseToBlob()
        {
            var res = true; 
            foreach(var item in SynchronisationItems)
            {
                if(item.RootInformationItem!=null)
                {
                    var inf = item.RootInformationItem;
                    // A null or empty path makes the root itself the target. If a path lookup
                    // returns null, the mapping is skipped without any error.
                    if(!string.IsNullOrEmpty(item.PathToTargetItem))
                    {
                        inf = item.RootInformationItem.GetItemByPath(item.PathToTargetItem, false);
                    }
                    if(inf!=null)
                    {
                        var value = inf.GetValue(item.ItemPropertyName);
                        if (item.Converter != null)
                            value = item.Converter.ConvertToBlobValue(value);

                        // Null values are not written, including nulls returned by a converter, so
                        // the blob keeps its earlier value for that property.
                        if(value!=null)
                            DataBlob.SetJobValue(item.BlobPropertyName, value, Category.Data, "Synchroniser");
                    }
                }
            }
            return res;
        }

        public bool SynchroniseToInformationManager()
        {
            var res = true;
            foreach (var item in SynchronisationItems)
            {
                if (item.RootInformationItem != null)
                {
                    // The blob value is read and converted before the target item is resolved. A
                    // null result is still passed to SetValue, unlike in the blob direction.
                    object value= DataBlob.GetJobValue(item.BlobPropertyName);
                    if (item.Converter != null)
                        value = item.Converter.ConvertToInformationItemValue(value);

                    var inf = item.RootInformationItem;
                    if (!string.IsNullOrEmpty(item.PathToTargetItem))
                    {
                        inf = item.RootInformationItem.GetItemByPath(item.PathToTargetItem, false);
                    }
                    if(inf!=null)
                        inf.SetValue(item.ItemPropertyName, value);
                }
            }
            return res;
        }
    }
}
