using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The Guid lookups and Find methods below search SubItems. The id and type filters treat null
    /// as matching everything.
    /// </summary>
    public interface IInformationItemContainer : IEnumerable<IInformationItem>
    {
        /// <summary>
        /// Pull out one information item based on its guid and whether only to look at subitems
        /// recursively or one level only
        /// </summary>
        /// <param name="itemGuid">Guid of the item to get</param>
        /// <param name="recursive">True to do a recursive search</param>
        /// <returns>IInformationItem</returns>
        IInformationItem GetItem(Guid itemGuid, bool recursive);

        /// <summary>
        /// Pull out one information item based on its guid and whether only to look at subitems
        /// recursively or one level only
        /// </summary>
        /// <param name="itemGuid">Guid of the item to get</param>
        /// <param name="recursive">True to do a recursive search</param>
        /// <param name="includeDeleted">True to include deleted items</param>
        /// <returns>IInformationItem</returns>
        IInformationItem GetItem(Guid itemGuid, bool recursive, bool includeDeleted);


        /// <summary>
        /// Pull out one information item based on its id and whether only to look at subitems
        /// recursively or one level only. More than one item might match - if this is the case,
        /// the first matched instance will be returned.
        /// </summary>
        /// <param name="id">ID of the item to get</param>
        /// <param name="type">Type of object to limit the search to or null to match all types</param>
        /// <param name="recursive">True to do a recursive search</param>
        /// <returns>IInformationItem</returns>
        IInformationItem GetItem(String id, String type, bool recursive);

        /// <summary>
        /// Get a direct sub item with the given ID and type name.
        /// </summary>
        IInformationItem GetItem(String id, String type);

        /// <summary>
        /// Pull out one information item based on its id and whether only to look at subitems
        /// recursively or one level only. More than one item might match - if this is the case,
        /// the first matched instance will be returned.
        /// </summary>
        /// <param name="id">ID of the item to get</param>
        /// <param name="type">Type of object to limit the search to or null to match all types</param>
        /// <param name="recursive">True to do a recursive search</param>
        /// <param name="includeDeletedItems">True to include deleted items</param>
        /// <returns>IInformationItem</returns>
        IInformationItem GetItem(String id, String type, bool recursive, bool includeDeletedItems);

        /// <summary>
        /// Pull out a list of items that match the specified parameters at top-level only
        /// </summary>
        /// <param name="id">ID to look for</param>
        /// <param name="type">Type to look for</param>
        /// <returns>IList<IInformationItem></returns>
        IList<IInformationItem> FindMatchingItems(String id, String type);

        /// <summary>
        /// Pull out a list of items that match the specified parameters. If ID=null then all ids will be 
        /// matched. Same with Type. Recursive mode looks through all subitems not just the top level.
        /// </summary>
        /// <param name="id">ID to look for</param>
        /// <param name="type">Type to look for</param>
        /// <param name="recursive">True to match subitems as well as the top level</param>
        /// <returns>IList<IInformationItem></returns>
        IList<IInformationItem> FindMatchingItems(String id, String type, bool recursive);

        /// <summary>
        /// Pull out a list of items that match the specified parameters. If ID=null then all ids will be 
        /// matched. Same with Type. Recursive mode looks through all subitems not just the top level.
        /// </summary>
        /// <param name="id">ID to look for</param>
        /// <param name="type">Type to look for</param>
        /// <param name="recursive">True to match subitems as well as the top level</param>
        /// <param name="includeDeletedItems">Include deleted items in the selection</param>
        /// <returns>IList<IInformationItem></returns>
        IList<IInformationItem> FindMatchingItems(String id, String type, bool recursive, bool includeDeletedItems);

        /// <summary>
        /// Find items matching an array of IDs and types. Always recursive
        /// </summary>
        /// <param name="ids">IDs to match</param>
        /// <param name="type">Type of object to limit the search to or null to match all types</param>
        /// <param name="recursive">True to search recursively</param>
        /// <param name="includeDeletedItems">True to include deleted items in the results</param>
        /// <returns>IList of IInformationItems that match</returns>
        IList<IInformationItem> FindMatchingItemsMultipleIDs(String [] ids, String type, bool recursive, bool includeDeletedItems);

        /// <summary>
        /// Add a new information item to this item in the hierarchy
        /// </summary>
        /// <param name="item">Item to add</param>
        void AddItem(IInformationItem item);

        /// <summary>
        /// Remove an item from this item in the hierarchy
        /// </summary>
        /// <param name="item">Item to remove</param>
        void RemoveItem(IInformationItem item);

        /// <summary>
        /// Subitems contained in the information item - note that you should not
        /// try to adjust the subitems directly - use AddItem or RemoveItem instead.
        /// </summary>
        Dictionary<Guid, IInformationItem> SubItems { get; }

        /// <summary>
        /// Subitems in the informationitem synchronised with the DB
        /// </summary>
        event EventHandler<InformationItemAddedEventArgs> InformationItemAdded;

        /// <summary>
        /// Subitems in the informationItem synchronised with the DB
        /// </summary>
        event EventHandler<InformationItemDeletedEventArgs> InformationItemDeleted;

        /// <summary>
        /// Flattens the subitems into a single list. Changing the returned list does not add or
        /// remove items from the container; use AddItem and RemoveItem for that.
        /// </summary>
        IList<IInformationItem> GetAllSubItems();
    }
}
