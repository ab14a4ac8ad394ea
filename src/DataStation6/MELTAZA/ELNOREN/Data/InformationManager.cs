/*
 * Keeps one manager per string key in a static map guarded by a lock; the active key decides which
 * one GetInstance returns. Each manager owns a hidden root item, its own type registry, a Guid
 * cache of the tree, cached user details and a set of lock names set locally. Loading, logging and
 * locking are handed to event handlers: the manager raises a request event and then reads the
 * answer from the event args. Change notifications mark cached items for reloading, and auto
 * cleanup unloads items that have been idle too long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Holds the tree of information items below a hidden root item, with a Guid cache of the
    /// items under that root. Loading and saving is done by the data layer, which answers the
    /// population and log requests raised here. One instance is kept per key; the active key
    /// chooses the one GetInstance returns.
    /// </summary>
    public class InformationManager : IInformationManager
    {
        /// <summary>
        /// Every manager's root item gets this same fixed Guid.
        /// </summary>
        private static readonly Guid RootItemGuid = new Guid("6F3E2B4C-1D0A-4E8B-9C7F-2A5D8E1B3C40");
        /// <summary>
        /// Maps an instance key to its manager; the empty string is the key used when none has been
        /// set.
        /// </summary>
        private static readonly Dictionary<string, InformationManager> instances = new Dictionary<string, InformationManager>();
        /// <summary>
        /// Guards writes to both the instance map and the active key.
        /// </summary>
        private static readonly object instancesLock = new object();
        private static string activeInstanceKey = "";

        /// <summary>
        /// Guid to item for the loaded tree. It is filled by AddItemToCache, cleared whenever
        /// RootItem is replaced, and only consulted by GetItem while CacheInformationItems is true.
        /// </summary>
        private readonly Dictionary<Guid, IInformationItem> cache = new Dictionary<Guid, IInformationItem>();
        /// <summary>
        /// Users built from stored user items or made by CreateUser; GetStoredUserDetails replaces
        /// stale entries.
        /// </summary>
        private readonly List<IOBUser> cachedUserDetails = new List<IOBUser>();
        /// <summary>
        /// Names of the locks this client was granted by CheckAndSetLock; ClearLock removes them.
        /// </summary>
        private readonly HashSet<string> localLocks = new HashSet<string>();
        private IInformationItem rootItem;
        private IChangeNotification changeNotifier;
        /// <summary>
        /// Starts at construction time, so the first automatic cleanup waits at least one
        /// CleanupInterval.
        /// </summary>
        private DateTime lastCleanup = DateTime.Now;

        /// <summary>
        /// While set, containers raise no item added/deleted events.
        /// </summary>
        public static bool SuppressItemChangedEvents { get; set; }

        #region Instances

        /// <summary>
        /// Creates the manager for the active key on first use. Later calls return that same object
        /// until the key changes or the entry is replaced or removed.
        /// </summary>
        public static InformationManager GetInstance()
        {
            lock (instancesLock)
            {
                InformationManager instance;
                if (!instances.TryGetValue(activeInstanceKey, out instance))
                {
                    instance = new InformationManager();
                    instances[activeInstanceKey] = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Replaces the instance under the active key with a new, empty one.
        /// </summary>
        public static InformationManager GetNewInstance()
        {
            lock (instancesLock)
            {
                var instance = new InformationManager();
                // Any caller still holding the previous manager keeps using it, but GetInstance no
                // longer returns it.
                instances[activeInstanceKey] = instance;
                return instance;
            }
        }

        public static void SetActiveInstanceKey(string key)
        {
            lock (instancesLock)
            {
                // Null is stored as "", so a null key and an empty key select the same manager.
                activeInstanceKey = key ?? "";
            }
        }

        public static string GetActiveInstanceKey()
        {
            // Read without the lock; a string reference read is atomic, so a caller sees either
            // the old key or the new one.
            return activeInstanceKey;
        }

        public static void RemoveInstanceWithKey(string key)
        {
            lock (instancesLock)
            {
                // Removing a missing key does nothing. A later GetInstance under that key builds a
                // fresh, empty manager.
                instances.Remove(key ?? "");
            }
        }

        #endregion

        public InformationManager()
        {
            // Each manager has its own type registry, so types added through one manager are not
            // seen by another.
            InformationTypeProvider = new InformationTypeProvider();
            CacheInformationItems = true;
            AllowLargePropertyPopulationByDefault = true;
            // Registers the "Root" type under a fixed Guid before the root item is built from it.
            var rootType = InformationTypeProvider.AddInformationItemType(new Guid("0B2E6D35-7C41-4F0E-A8D9-5E3C1F7B9A62"), "Root");
            // Assigning through the property hooks the root's population event and caches it.
            // NeverExpire, together with the root having no parent, keeps UnloadExpiredItems from
            // ever dropping it.
            RootItem = new InformationItem(RootItemGuid, "Root", rootType) { NeverExpire = true };
        }

        #region Events

        /// <summary>
        /// Handlers answer these requests by writing into the event args. When no handler is
        /// attached, each method below returns whatever the args held when they were built.
        /// </summary>
        public event EventHandler<RequestPopulationEventArgs> RequestPopulation;
        public event EventHandler<RequestPopulationOfMultipleItemsEventArgs> RequestPopulationOfMultipleItems;
        public event EventHandler<RequestLogAccessEventArgs> RequestLogAccess;
        public event EventHandler<AutoCleanupEventArgs> AutoCleanupOccurred;
        public event EventHandler<InformationItemChangedEventArgs> InformationItemChangedExternally;
        public event EventHandler<InformationItemConflictingChangeEventArgs> InformationItemConflictingChangeExternally;
        public event EventHandler<LockRequestEventArgs> RequestCheckLock;
        public event EventHandler<LockListRequestEventArgs> RequestAllLocks;
        public event EventHandler<LockRequestEventArgs> RequestClearLock;

        #endregion

        #region Properties

        /// <summary>
        /// This class only ever sets the flag to true, when a handler reports an error; clearing it
        /// is left to the setter.
        /// </summary>
        public bool PopulationErrorOccurred { get; set; }
        public bool CacheInformationItems { get; set; }
        /// <summary>
        /// The default for GetItem's fallback request to the data layer, used when GetItem gets no
        /// explicit choice.
        /// </summary>
        public bool SearchForGuidsDirectly { get; set; }
        /// <summary>
        /// Stored users are looked up beneath this item; while it is null, no stored users are
        /// found.
        /// </summary>
        public IInformationItem SiteRootItem { get; set; }
        public IInformationTypeProvider InformationTypeProvider { get; private set; }
        public bool SystemBusy { get; set; }
        public IOBAuth Authoriser { get; set; }
        /// <summary>
        /// The interval properties and AutoCleanup are not set by the constructor, so they start at
        /// zero and false. With a zero CleanupInterval, every call to AutoCleanupNow passes the
        /// interval test once AutoCleanup is on.
        /// </summary>
        public TimeSpan BacklogRefreshInterval { get; set; }
        public TimeSpan CleanupInterval { get; set; }
        public TimeSpan ExpiryInterval { get; set; }
        public bool AutoCleanup { get; set; }
        public bool SuppressAutoCleanup { get; set; }
        /// <summary>
        /// Copied into items built by AddItem with an ID and by CreateNewItem. It is not applied to
        /// items handed to AddItem ready-made.
        /// </summary>
        public bool AllowLargePropertyPopulationByDefault { get; set; }

        public IList<IOBUser> CachedUserDetails
        {
            // Returns the live list, so changes a caller makes to it change the cache itself.
            get { return cachedUserDetails; }
        }

        /// <summary>
        /// The hidden top of the tree. Population requests that items below it raise are passed
        /// on through RequestPopulation.
        /// </summary>
        public IInformationItem RootItem
        {
            get { return rootItem; }
            set
            {
                // Unhooking the old root stops the discarded tree from forwarding population
                // requests to this manager.
                if (rootItem != null)
                    rootItem.RequestPopulation -= rootItem_RequestPopulation;
                rootItem = value;
                // The cache is cleared so that Guid lookups cannot return items from the previous
                // tree. The new root and its subtree are then cached, but only when caching is
                // enabled.
                cache.Clear();
                if (rootItem != null)
                {
                    rootItem.RequestPopulation += rootItem_RequestPopulation;
                    AddItemToCache(rootItem);
                }
            }
        }

        public IChangeNotification ChangeNotifier
        {
            get { return changeNotifier; }
            set
            {
                // Unsubscribing before the swap keeps an old notifier from still invalidating this
                // manager's items.
                if (changeNotifier != null)
                    changeNotifier.Notify -= changeNotifier_Notify;
                changeNotifier = value;
                if (changeNotifier != null)
                    changeNotifier.Notify += changeNotifier_Notify;
            }
        }

        #endregion

        #region Items

        public IInformationItem GetItem(Guid itemGuid)
        {
            return GetItem(itemGuid, false);
        }

        /// <summary>
        /// Looks for the item in up to three places in turn: the cache when caching is on;
        /// otherwise the tree below the root; then, if nothing was found and direct search applies,
        /// the data layer. A cached item that is deleted becomes null when deleted items are
        /// excluded, so it can still fall through to the data-layer request, whose answer is
        /// filtered the same way.
        /// </summary>
        public IInformationItem GetItem(Guid itemGuid, bool includeDeletedItems, bool? searchForGUIDsDirectly = null)
        {
            IInformationItem item = null;
            if (CacheInformationItems && cache.TryGetValue(itemGuid, out item))
            {
                if (item.IsDeleted && !includeDeletedItems)
                    item = null;
            }
            else if (RootItem != null)
            {
                // The root is compared first because the search goes through the root item's
                // GetItem rather than checking the root itself.
                item = RootItem.Guid == itemGuid ? RootItem : RootItem.GetItem(itemGuid, true, includeDeletedItems);
            }
            // A non-null argument overrides SearchForGuidsDirectly for this one call only.
            if (item == null && (searchForGUIDsDirectly ?? SearchForGuidsDirectly))
            {
                // Ask the data layer for an item that is not loaded yet.
                var args = new RequestPopulationEventArgs(itemGuid);
                OnRequestPopulation(args);
                item = args.TargetItem;
                if (item != null && item.IsDeleted && !includeDeletedItems)
                    item = null;
            }
            return item;
        }

        public IInformationItem AddItem(IInformationItem parentItem, string itemID, IInformationItemType informationItemType)
        {
            var item = new InformationItem(itemID, informationItemType) { AllowLargePropertyPopulation = AllowLargePropertyPopulationByDefault };
            AddItem(parentItem, item);
            return item;
        }

        public IInformationItem AddItem(IInformationItem parentItem, string itemID, string informationItemTypeName)
        {
            // A type name that is not yet registered is added on the fly under a new Guid.
            return AddItem(parentItem, itemID, GetOrAddType(informationItemTypeName));
        }

        /// <summary>
        /// Adds the item under the parent, or under the root item when the parent is null.
        /// </summary>
        public void AddItem(IInformationItem parentItem, IInformationItem item)
        {
            (parentItem ?? RootItem).AddItem(item);
        }

        public IInformationItem CreateNewItem(string itemID, string informationItemTypeName)
        {
            return CreateNewItem(Guid.NewGuid(), itemID, informationItemTypeName);
        }

        /// <summary>
        /// The item is created detached: it is neither put in the tree nor cached.
        /// </summary>
        public IInformationItem CreateNewItem(Guid itemGUID, string itemID, string informationItemTypeName)
        {
            return new InformationItem(itemGUID, itemID, GetOrAddType(informationItemTypeName)) { AllowLargePropertyPopulation = AllowLargePropertyPopulationByDefault };
        }

        private IInformationItemType GetOrAddType(string typeName)
        {
            // Names are matched case-insensitively. A missing name gets a fresh random Guid, so
            // the same name can end up with different type Guids in different managers.
            return InformationTypeProvider.GetInformationItemType(typeName)
                   ?? InformationTypeProvider.AddInformationItemType(Guid.NewGuid(), typeName);
        }

        public IInformationItem GetItemByPath(string path, bool autoCreate)
        {
            // The path is resolved from the hidden root, and autoCreate is passed through
            // unchanged.
            return RootItem.GetItemByPath(path, autoCreate);
        }

        /// <summary>
        /// Puts the item and everything below it into the Guid cache.
        /// </summary>
        public void AddItemToCache(IInformationItem item)
        {
            // When caching is off nothing is added, not even the subtree.
            if (!CacheInformationItems || item == null)
                return;
            // Overwrites any entry with the same Guid, then recurses through all sub-items.
            cache[item.Guid] = item;
            foreach (var subItem in item.SubItems.Values)
            {
                AddItemToCache(subItem);
            }
        }

        public void RemoveItemFromCache(IInformationItem item)
        {
            if (item == null)
                return;
            IInformationItem cached;
            // Removes the entry only if it is this very object, so a newer item cached under the
            // same Guid is kept. Children are visited either way, and removal does not depend on
            // CacheInformationItems.
            if (cache.TryGetValue(item.Guid, out cached) && cached == item)
                cache.Remove(item.Guid);
            foreach (var subItem in item.SubItems.Values)
            {
                RemoveItemFromCache(subItem);
            }
        }

        #endregion

        #region Users

        /// <summary>
        /// The user stored under the site's Users item with this SID (its item ID) or user name.
        /// </summary>
        public IOBUser GetStoredUserDetails(string userSID)
        {
            // A cached user with an empty Guid is not returned yet; it is looked up again among
            // the stored user items.
            var user = cachedUserDetails.FirstOrDefault(x => string.Equals(x.SID, userSID, StringComparison.InvariantCultureIgnoreCase));
            if (user != null && user.Guid != Guid.Empty)
                return user;

            // A stored user item matches when either its item ID or its "UserName" value equals
            // the given SID, ignoring case.
            var userItem = GetStoredUserItems().FirstOrDefault(x =>
                string.Equals(x.ID, userSID, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(x.GetValueAsString("UserName", null), userSID, StringComparison.InvariantCultureIgnoreCase));
            // With no stored item, the cached entry is returned; it may have an empty Guid or be
            // null.
            if (userItem == null)
                return user;

            if (user != null)
                cachedUserDetails.Remove(user);
            user = UserFromItem(userItem);
            cachedUserDetails.Add(user);
            return user;
        }

        public IList<IOBUser> GetAllStoredUserDetails()
        {
            // Each stored item goes through GetStoredUserDetails by its ID, which also refreshes
            // the cache entry for that user.
            return GetStoredUserItems().Select(x => GetStoredUserDetails(x.ID)).ToList();
        }

        public IOBUser CreateUser(string userSID)
        {
            IOBUser user = new OBUser(userSID) { UserName = userSID };
            // Added without checking for an existing entry with the same SID, and not written to
            // any stored item.
            cachedUserDetails.Add(user);
            return user;
        }

        private IList<IInformationItem> GetStoredUserItems()
        {
            IInformationItem users = null;
            if (SiteRootItem != null)
                users = SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\Users:Users", false);
            return users == null ? new List<IInformationItem>() : users.FindMatchingItems(null, "User");
        }

        private static IOBUser UserFromItem(IInformationItem userItem)
        {
            // UserName falls back to the item ID, and UserDisplayName falls back to "".
            return new OBUser(userItem.ID)
            {
                Guid = userItem.Guid,
                UserName = userItem.GetValueAsString("UserName", userItem.ID),
                UserDisplayName = userItem.GetValueAsString("RealName", "")
            };
        }

        #endregion

        #region Population, expiry and change notification

        public void RequestPopulationForItem(IInformationItem targetItem)
        {
            var args = new RequestPopulationEventArgs(targetItem);
            if (targetItem != null)
            {
                // Only the missing parts are requested: an item with both properties and sub-items
                // already loaded sends a request with both flags false. A null target is passed on
                // with the args unchanged.
                args.PopulateProperties = !targetItem.PropertiesPopulated;
                args.PopulateSubitems = !targetItem.SubItemsPopulated;
            }
            OnRequestPopulation(args);
        }

        public void RequestPopulationForMultipleItems(IList<IInformationItem> targetItems, bool populateChildItemsWhereAvailable = false, string subItemTypeForIncludedChildItems = null)
        {
            // A batch handler gets all the items in one event. Without one, each item is requested
            // on its own, and errors are then recorded through OnRequestPopulation.
            var args = new RequestPopulationOfMultipleItemsEventArgs(targetItems) { PopulateSubitems = populateChildItemsWhereAvailable };
            var handler = RequestPopulationOfMultipleItems;
            if (handler != null)
            {
                handler(this, args);
                if (args.ErrorOccurred)
                    PopulationErrorOccurred = true;
            }
            else if (targetItems != null)
            {
                foreach (var item in targetItems)
                {
                    RequestPopulationForItem(item);
                }
            }
        }

        private void rootItem_RequestPopulation(object sender, RequestPopulationEventArgs e)
        {
            // Forwards requests raised inside the tree, since only the root item is hooked.
            OnRequestPopulation(e);
        }

        private void OnRequestPopulation(RequestPopulationEventArgs args)
        {
            // Copying the handler to a local first avoids a race if it is unsubscribed between the
            // null check and the call.
            var handler = RequestPopulation;
            if (handler != null)
            {
                handler(this, args);
                if (args.ErrorOccurred)
                    PopulationErrorOccurred = true;
            }
        }

        public ISummaryInfo NewSummaryInfo()
        {
            return new SummaryInfo();
        }

        public void ResetSession()
        {
            // Only cached items are reset, and the snapshot lets the cache change during the loop.
            foreach (var item in cache.Values.ToList())
            {
                foreach (var set in item.SignableSets)
                {
                    set.ResetSession();
                }
            }
        }

        /// <summary>
        /// Drops from memory the unchanged items not touched for the given time; their parents
        /// load them again on demand.
        /// </summary>
        public int UnloadExpiredItems(int expiryTimeMS)
        {
            // Age is now minus LastAccess in milliseconds. For example, now 50000 and LastAccess
            // 20000 give 30000, which exceeds an expiry of 10000, so that item is unloaded.
            int now = Environment.TickCount;
            int removed = 0;
            // Iterates a snapshot because items are taken out of the tree inside the loop. The
            // ContainsKey test skips entries no longer in the cache when the loop reaches them.
            foreach (var item in cache.Values.ToList())
            {
                var parent = item.Parent;
                // The root has no parent, and never-expiring or dirty items are also kept.
                if (parent != null && !item.NeverExpire && !item.IsDirty && cache.ContainsKey(item.Guid)
                    && (now - item.LastAccess) > expiryTimeMS)
                {
                    parent.RemoveItem(item);
                    // Marking the parent's sub-items unpopulated makes it load them again on the
                    // next demand.
                    parent.SubItemsPopulated = false;
                    removed++;
                }
            }
            return removed;
        }

        public int UnloadExpiredItems(DateTime expiringBefore)
        {
            // Turns the date into an age in milliseconds, clamped to between 0 and int.MaxValue. A
            // date five minutes back gives 300000; a future date gives 0, so every item idle for
            // any time at all expires.
            return UnloadExpiredItems((int)Math.Max(0, Math.Min(int.MaxValue, (DateTime.Now - expiringBefore).TotalMilliseconds)));
        }

        public int AutoCleanupNow(bool forceCleanupNow = false)
        {
            int removed = 0;
            // Forcing skips every condition. Otherwise cleanup needs AutoCleanup on, no
            // suppression, the system not busy, and a full CleanupInterval since the last run.
            if (forceCleanupNow || (AutoCleanup && !SuppressAutoCleanup && !SystemBusy && DateTime.Now - lastCleanup >= CleanupInterval))
            {
                var started = DateTime.Now;
                // With an ExpiryInterval of ten minutes, items idle for more than ten minutes are
                // unloaded.
                var expiry = started - ExpiryInterval;
                removed = UnloadExpiredItems(expiry);
                lastCleanup = DateTime.Now;
                var handler = AutoCleanupOccurred;
                if (handler != null)
                    handler(this, new AutoCleanupEventArgs(removed, (long)(lastCleanup - started).TotalMilliseconds, expiry));
            }
            return removed;
        }

        public void Refresh()
        {
            if (ChangeNotifier != null)
                ChangeNotifier.CheckNow();
        }

        /// <summary>
        /// Items changed by other clients are marked for population again, unless they hold local
        /// changes, in which case they are reported as conflicting.
        /// </summary>
        private void changeNotifier_Notify(object sender, ChangeNotificationEventArgs e)
        {
            var changed = new List<IInformationItem>();
            var withChangedSubItems = new List<IInformationItem>();
            var conflicting = new List<Guid>();
            IInformationItem item;
            // Null lists count as empty, and Guids not in the cache are ignored because those
            // items are not loaded.
            foreach (var guid in e.ChangedInformationItemGuids ?? new List<Guid>())
            {
                if (cache.TryGetValue(guid, out item))
                {
                    // A locally changed item keeps its values and is reported as a conflict
                    // instead of being reloaded.
                    if (item.IsLocallyDirty)
                    {
                        conflicting.Add(guid);
                    }
                    else
                    {
                        // Clearing the flag makes the item's properties load again on the next
                        // request.
                        item.PropertiesPopulated = false;
                        changed.Add(item);
                    }
                }
            }
            foreach (var guid in e.InformationItemsWithChangedSubItemsGuids ?? new List<Guid>())
            {
                if (cache.TryGetValue(guid, out item))
                {
                    item.SubItemsPopulated = false;
                    withChangedSubItems.Add(item);
                }
            }
            // Conflicts are raised before ordinary changes, and each event fires only if its list
            // is not empty.
            if (conflicting.Count > 0 && InformationItemConflictingChangeExternally != null)
                InformationItemConflictingChangeExternally(this, new InformationItemConflictingChangeEventArgs(conflicting));
            if ((changed.Count > 0 || withChangedSubItems.Count > 0) && InformationItemChangedExternally != null)
                InformationItemChangedExternally(this, new InformationItemChangedEventArgs(changed, withChangedSubItems));
        }

        #endregion

        #region Log and locks

        public bool Log(string accessType, IInformationItem itemAccessed, string reason)
        {
            var args = new RequestLogAccessEventArgs(accessType, itemAccessed, reason);
            var handler = RequestLogAccess;
            if (handler != null)
                handler(this, args);
            // The result is only what a handler wrote into Success.
            return args.Success;
        }

        /// <summary>
        /// Sets the named lock unless another client holds it; true when this client has it.
        /// </summary>
        public bool CheckAndSetLock(string lockName)
        {
            // The second argument is true here and false in CheckLock; that is the only difference
            // between the two requests.
            var args = new LockRequestEventArgs(lockName, true);
            var handler = RequestCheckLock;
            if (handler != null)
                handler(this, args);
            if (args.LockAlreadyExistsForOtherClient)
                return false;
            // Granted locks are recorded locally; the HashSet keeps a lock granted twice only
            // once.
            localLocks.Add(lockName);
            return true;
        }

        /// <summary>
        /// True when another client holds the named lock.
        /// </summary>
        public bool CheckLock(string lockName)
        {
            var args = new LockRequestEventArgs(lockName, false);
            var handler = RequestCheckLock;
            if (handler != null)
                handler(this, args);
            return args.LockAlreadyExistsForOtherClient;
        }

        public bool ClearLock(string lockName)
        {
            var args = new LockRequestEventArgs(lockName);
            var handler = RequestClearLock;
            if (handler != null)
                handler(this, args);
            // The clear request is always raised, but the result only says whether the name was in
            // the local set, not what the handler did.
            return localLocks.Remove(lockName);
        }

        public IEnumerable<string> GetLocalLocksList()
        {
            // Returns a copy, so later lock changes do not disturb a caller's enumeration.
            return localLocks.ToList();
        }

        public Dictionary<string, Guid> GetAllLocksList()
        {
            var args = new LockListRequestEventArgs();
            var handler = RequestAllLocks;
            if (handler != null)
                handler(this, args);
            // The map comes entirely from the handler.
            return args.LocksBySession;
        }

        #endregion
    }
}
