using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Primary interface used to interact with the information manager. Supports management
    /// of the cache and retrieval of information items for use and storage of new information item.
    /// </summary>
    public interface IInformationManager
    {

        #region Events
        /// <summary>
        /// Event raised when a key into the cache cannot be found. This provides an opportunity to load the 
        /// key's data value from source and then return it to the caller of the information manager.
        /// </summary>
        event EventHandler<RequestPopulationEventArgs> RequestPopulation;

        /// <summary>
        /// Event raised when a key into the cache cannot be found. This provides an opportunity to load the 
        /// key's data value from source and then return it to the caller of the information manager.
        /// </summary>
        event EventHandler<RequestPopulationOfMultipleItemsEventArgs> RequestPopulationOfMultipleItems;
        
        /// <summary>
        /// Event raised when any 'significant' event with a generic Access Type occurs that should be logged
        /// e.g.
        /// UnlockedMaster - User unlocked Master Profile
        /// CreatedClient - Client created
        /// ExportedLocking - Locking exported to XML file
        /// </summary>
        event EventHandler<RequestLogAccessEventArgs> RequestLogAccess;

        /// <summary>
        /// Raised when the cache has been cleaned up by a call to AutoCleanupNow. This event includes the number of items removed in the event args.
        /// </summary>
        event EventHandler<AutoCleanupEventArgs> AutoCleanupOccurred;

        /// <summary>
        /// Raised whenever an item (or one of its subitems) with the specified Guid changes. If set to NULL, all
        /// changes are raised including ones set by the local user. If set to a guid string, events will only be raised
        /// for changes to items which were not initiated by the current user and also the item in registered in the cache,
        /// and it is the specified item Guid or contains the specified item guid as one of its subitems.
        /// </summary>
        event EventHandler<InformationItemChangedEventArgs> InformationItemChangedExternally;

        /// <summary>
        /// Raised whenever there is an attempt to synchronise for unsaved changes to items which could not be saved 
        /// because of potentially conflicting changes.
        /// Otherwise identical to InformationItemChangedExternally.
        /// </summary>
        event EventHandler<InformationItemConflictingChangeEventArgs> InformationItemConflictingChangeExternally;

        /// <summary>
        /// Handler for asynchronous check whether a given lock is held.
        /// </summary>
        event EventHandler<LockRequestEventArgs> RequestCheckLock;

        /// <summary>
        /// Handler for asynchronous retrieval of all locks held.
        /// </summary>
        event EventHandler<LockListRequestEventArgs> RequestAllLocks;

        /// <summary>
        /// Handler for asynchronous clearing of a lock.
        /// </summary>
        event EventHandler<LockRequestEventArgs> RequestClearLock;

        #endregion

        #region Methods

        /// <summary>
        /// Alias for the more-configurable GetItem(Guid) - excludes deleted items, and does
        /// not require the stored procedure GetItemByGuid to be used.
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <returns></returns>
        IInformationItem GetItem(Guid itemGuid);

        /// <summary>
        /// Perform a cache lookup on informationItineGuid to return the appropriate IInformationItem derivative. If the cache is 
        /// not current for the specified data value, the RequestPopulation event will be throw to get it. Subscribe to that event
        /// to populate requested information item values.
        /// To retrieve a hierarchy of items, it is best to do: e.g. var folderInfoItem = informationManager["root"]["documents"];
        /// </summary>
        /// <param name="itemGuid">InformationItem Guid that is to be returned. </param>
        /// <param name="includeDeletedItems">Whether to include items marked as deleted in the return set.</param>
        /// <param name="searchForGUIDsDirectly">Search for the GUID in the database - if set to null, will
        /// search using default based on underlying value supplied to property SearchForGuidsDirectly</param>
        /// <returns></returns>
        IInformationItem GetItem(Guid itemGuid, bool includeDeletedItems, bool? searchForGUIDsDirectly = null);

        /// <summary>
        /// Parameter controlling whether RequestPopulation has finished processing OK.
        /// </summary>
        bool PopulationErrorOccurred { get; set; }

        /// <summary>
        /// True to cache information items - false to re-fetch information items when requested. The latter
        /// is useful for making sure data is never stale - but will slow down access time as the items need to
        /// continually be retrieved from source
        /// </summary>
        bool CacheInformationItems { get; set; }
      
        /// <summary>
        /// If set to true, this will retrieve all GUIDs by calling LoadItemByGuid directly on each request,
        /// instead of checking through the items already retrieved in from LoadChildren. This guarantees 
        /// accurate data - but results can be slower as each query then involves a DB query.
        /// </summary>
        bool SearchForGuidsDirectly { get; set; }

        /// <summary>
        /// Shortcut to the root item
        /// </summary>
        IInformationItem RootItem { get; set; }

        /// <summary>
        /// Shortcut to the root site item
        /// </summary>
        IInformationItem SiteRootItem { get; set; }

        /// <summary>
        /// InformationItemTypeProvider access
        /// </summary>
        IInformationTypeProvider InformationTypeProvider { get; }

        /// <summary>
        /// Add a new informationItem to the specified parent information item
        /// </summary>
        /// <param name="parentItem">Parent item to add under</param>
        /// <param name="itemID">Item ID - should describe the new information item's identity - e.g. file path</param>
        /// <param name="informationItemType">Type of the new information item</param>
        /// <returns>Newly created information item</returns>
        IInformationItem AddItem(IInformationItem parentItem, string itemID, IInformationItemType informationItemType);

        /// <summary>
        /// Add a new informationItem to the specified parent information item
        /// </summary>
        /// <param name="parentItem">Parent item to add under</param>
        /// <param name="itemID">Item ID - should describe the new information item's identity - e.g. file path</param>
        /// <param name="informationItemTypeName">Type of the new information item</param>
        /// <returns>Newly created information item</returns>
        IInformationItem AddItem(IInformationItem parentItem, string itemID, string informationItemTypeName);

        /// <summary>
        /// Add an already existing IInformationItem to a location in the heirarchy
        /// </summary>
        /// <param name="parentItem">Parent item to add an item under</param>
        /// <param name="item">New item or existing information item.</param>
        void AddItem(IInformationItem parentItem, IInformationItem item);

        /// <summary>
        /// Create a new, empty IInformationItem ready to be added to the information manager's heirarchy and then saved
        /// to the database. Defaults to Persist=true.
        /// </summary>
        /// <param name="itemID">Item ID - should describe the new information item's identity - e.g. file path</param>
        /// <param name="informationItemTypeName">Type of the new information item</param>
        /// <returns>Newly created information item</returns>
        IInformationItem CreateNewItem(string itemID, string informationItemTypeName);

        /// <summary>
        /// Create a new, empty IInformationItem ready to be added to the information manager's heirarchy and then saved
        /// to the database. Defaults to Persist=true.
        /// </summary>
        /// <param name="itemGUID">Guid to set for item</param>
        /// <param name="itemID">Item ID - should describe the new information item's identity - e.g. file path</param>
        /// <param name="informationItemTypeName">Type of the new information item</param>
        /// <returns>Newly created information item</returns>
        IInformationItem CreateNewItem(Guid itemGUID, string itemID, string informationItemTypeName);

        /// <summary>
        /// Get an information item below in the hierarchy anywhere 
        /// </summary>
        /// <param name="path">Path to search by - will attempt to discard leading / or \\ seperator</param>
        /// <param name="autoCreate">Automatically create any missing items in the path. Use this parameter to ensure that 
        /// a given path always exists</param>
        /// <returns>The requested information item</returns>
        IInformationItem GetItemByPath(string path, bool autoCreate);

        /// <summary>
        /// Get user information such as forename and surname given their SID.
        /// </summary>
        /// <param name="userSID">SID string for a logged in or logged out windows user account</param>
        /// <returns>IUser if user could be found, NULL otherwise</returns>
        IOBUser GetStoredUserDetails(string userSID);

        /// <summary>
        /// Get all user information
        /// </summary>
        /// <returns>All stored IUser instances in the current store</returns>
        IList<IOBUser> GetAllStoredUserDetails();

        /// <summary>
        /// Create a user for the given SID
        /// </summary>
        /// <param name="userSID">SID string for a windows user account</param>
        /// <returns>The created user</returns>
        IOBUser CreateUser(string userSID);

        /// <summary>
        /// Check whether the system is busy. Used in multi-threaded authentication calls
        /// </summary>
        bool SystemBusy { get; set; }

        /// <summary>
        /// Get a list of all user details that are cached in the information manager - useful
        /// if it is known that a population was performed.
        /// </summary>
        IList<IOBUser> CachedUserDetails { get; }

        /// <summary>
        /// IOBAuth instance that the information manager is using for authentication
        /// </summary>
        IOBAuth Authoriser { get; set; }

        /// <summary>
        /// How long should the manager wait before attempting a backlog request (in appropriate mode)
        /// </summary>
        TimeSpan BacklogRefreshInterval { get; set; }

        /// <summary>
        /// Set, in milliseconds, how often the cleanup timer should fire
        /// </summary>
        TimeSpan CleanupInterval { get; set; }

        /// <summary>
        /// Set, in milliseconds, how long you want to keep items for. Only the parameters changed via the set
        /// parameters will be reset, the others remain unchanged
        /// </summary>
        TimeSpan ExpiryInterval { get; set; }

        /// <summary>
        /// Set to true to enable cleanup of expired cached items
        /// </summary>
        bool AutoCleanup { get; set; }

        /// <summary>
        /// Set to true 
        /// </summary>
        bool SuppressAutoCleanup { get; set; }

        /// <summary>
        /// Perform an immediate cleanup of expired cache items. If ForceCleanupNow is false, then a cleanup
        /// will only occur if none has occurred in the recent history (up to DefaultCleanupIntervalMS calls ago).
        /// </summary>
        /// <param name="forceCleanupNow">Set to true to force cleanup now</param>
        /// <returns></returns>
        int AutoCleanupNow(bool forceCleanupNow = false);
        
        /// <summary>
        /// Create and return a new instance of ISummaryInfo
        /// </summary>
        ISummaryInfo NewSummaryInfo();

        /// <summary>
        /// Reset the information manager for the current session
        /// </summary>
        void ResetSession();

        /// <summary>
        /// Request population for an individual item that needs its properties refreshed or
        /// subitems retrieved. The singular version of this method results in synchronous
        /// behaviour.
        /// RequestPopulationOfMultipleItems should be used for bulk population,
        /// which occurs asynchronously.
        /// </summary>
        /// <param name="targetItem">Target item to populate</param>
        void RequestPopulationForItem(IInformationItem targetItem);

        /// <summary>
        /// Request population for a list of individual items that need their properties refreshed or
        /// subitems retrieved. The plural version of this method will always occur asynchronously.
        /// RequestPopulation (singular version) should be used for singular population, which occurs synchronously.
        /// </summary>
        /// <param name="targetItems">List of target items to populate</param>
        /// <param name="populateChildItemsWhereAvailable">Populate child items while retrieveing data from the DB; always uses the signed set (if one exists) to populate</param>
        /// <param name="subItemTypeForIncludedChildItems">Optional args that if set limits population of subitems to a specific informationitem child type.</param>
        void RequestPopulationForMultipleItems(IList<IInformationItem> targetItems, bool populateChildItemsWhereAvailable = false, String subItemTypeForIncludedChildItems = null);

        /// <summary>
        /// Unload a number of items that are expired, which could be important items that are in regular use - but
        /// would need to be re-loaded the next time they are accessed.
        /// </summary>
        /// <param name="expiryTimeMS">Items that are expired by at least this many MS are getting unloaded</param>
        /// <returns>Number of items removed</returns>
        int UnloadExpiredItems(Int32 expiryTimeMS);

        /// <summary>
        /// Unload a number of items that are expired prior to the specified datetime, which could be important items that are in regular use - but
        /// would need to be re-loaded the next time they are accessed.
        /// </summary>
        /// <param name="expiringBefore">Items that a expired before this time are to be unloaded</param>
        /// <returns>Number of items removed</returns>
        Int32 UnloadExpiredItems(DateTime expiringBefore);

        /// <summary>
        /// Interface to change notifer for notification of changes that happen from external sources.
        /// </summary>
        IChangeNotification ChangeNotifier { get; set; }

        /// <summary>
        /// Refresh any changed data in backlog only based on opt-in methods.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Specifies whether large properties should be populated by default for IInformationItems when they are individually populated
        /// </summary>
        bool AllowLargePropertyPopulationByDefault { get; set; }

        /// <summary>
        /// Log an attempt to access an item
        /// </summary>
        /// <param name="accessType"></param>
        /// <param name="itemAccessed"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        bool Log(String accessType, IInformationItem itemAccessed, string reason);

        /// <summary>
        /// Check and set a lock based on a unique name that identifies the lock
        /// </summary>
        /// <param name="lockName"></param>
        /// <returns></returns>
        bool CheckAndSetLock(String lockName);

        /// <summary>
        /// Check whether a lock which matches the current user and session exists
        /// </summary>
        /// <param name="lockName"></param>
        /// <returns></returns>
        bool CheckLock(String lockName);

        /// <summary>
        /// Remove an existing lock
        /// </summary>
        /// <param name="lockName"></param>
        /// <returns></returns>
        bool ClearLock(String lockName);

        /// <summary>
        /// Enumerate a list of locks that are held in this thread
        /// </summary>
        /// <returns></returns>
        IEnumerable<String> GetLocalLocksList();

        /// <summary>
        /// Retrieve a list of all locks and the SessionsGuids they are held under,
        /// across all current sessions
        /// </summary>
        /// <returns></returns>
        Dictionary<String, Guid> GetAllLocksList();

        #endregion

    }
}
