using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An information item - can be a file, sidecar, photo, anything that can be represented or 
    /// presented.
    /// </summary>
    public interface IInformationItem : IDirtiable, IPropertiesCollection, IAccessTrackable, IInformationItemContainer
    {
        #region Events
        /// <summary>
        /// Raised whenever the CurrentSet is changed - e.g. when changing set version
        /// </summary>
        event EventHandler<SetChangedEventArgs> CurrentSetChanged;

        /// <summary>
        /// Event raised whenever external code needs to be called to refresh unsaved values
        /// </summary>
        event EventHandler<RequestPopulationEventArgs> RequestPopulation;

        #endregion

        #region Properties
        /// <summary>
        /// Automatically generated ID for the information item that describes what it is
        /// e.g. file info item could have an ID of c:\temp\file.txt
        /// </summary>
        String ID { get; set; }

        /// <summary>
        /// Guid identifying the item
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Guid identifying the original item that this item was created from. This is only
        /// set when a new set is signed for the item. (e.g. SignSet(..., true).)
        /// </summary>
        Guid OriginalGuid { get; set; }

        /// <summary>
        /// Information item type that describes what kind of item this is
        /// </summary>
        IInformationItemType ItemType { get; set; }

        /// <summary>
        /// Parent item, if it exists
        /// </summary>
        IInformationItem Parent { get; set; }

        /// <summary>
        /// If this type is a filesystem type, then 'path' will be the full filesystem path
        /// for this information item. If not, path will just return the ID.
        /// </summary>
        String Path { get; }

        /// <summary>
        /// List of signable sets containing version-controlled subitems
        /// </summary>
        ObservableCollection<ISignableSet> SignableSets { get; }

        /// <summary>
        /// Set that the item belonged to when loaded if it could be determined, otherwise NULL
        /// </summary>
        ISignableSet SignableSetBelongedTo { get; set; }

        /// <summary>
        /// Determines if the object has dirty data that is unsigned and cannot be saved
        /// </summary>
        bool HasDirtyUnsignedData { get; }

        /// <summary>
        /// True if there is a signature present on this item
        /// </summary>
        bool IsSigned { get; }

        /// <summary>
        /// True if there is a signature present for the item directly. False if signature inherited
        /// from a superset/subitem signature
        /// </summary>
        bool IsSignedDirectly { get; }

        /// <summary>
        /// True if the item has had a save operation performed since its signature was last changed.
        /// When a save operation is performed, this property should always be set, even if no changes
        /// have been made to the item. i.e. if the item has changed and we still get a true value for this
        /// property, then the in-memory copy must have been changed. this will allow us to determine when
        /// items in memory have properties that have not been persisted, even if the item itself has not
        /// been directly modified
        /// </summary>
        bool WasSignedAtLastPersist { get; set; }

        /// <summary>
        /// Signature on this item
        /// </summary>
        ISignature Signature { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Return a tree style string for this information item and all its subitems
        /// </summary>
        /// <param name="includeProperties">Set to true if properties should be included in output</param>
        /// <returns>String</returns>
        String ToTreeString(bool includeProperties);

        /// <summary>
        /// Return a tree style string for this information item and all its subitems. Properties
        /// are not shown. Set the parameter includeProperties to true to include properties.
        /// </summary>
        /// <returns></returns>
        String ToTreeString();

        /// <summary>
        /// Create a new signable set and add it to the current object. A signable set will contain
        /// a set of subitems which can be signed individually - and also version controlled for 
        /// sets of subitems.
        /// </summary>
        /// <param name="setName">Named reference that the set version is to be known by</param>
        /// <returns>SignableSet instance for the new set</returns>
        ISignableSet CreateAndAddSignableSet(String setName);

        /// <summary>
        /// Change whichever set version with the specified name is currently active to inactive and
        /// make the specified version the active version
        /// </summary>
        /// <param name="setName">Name of set to work with</param>
        /// <param name="setVersion">New version number that should be made active</param>
        /// <returns>True if set version number is changed, False if that set version is already active.</returns>
        /// <exception cref="Exception">If no such name and version exist to switch to</exception>
        bool ChangeCurrentSetVersion(String setName, int setVersion);

        /// <summary>
        /// Change whichever set version with the specified name is currently active to inactive and
        /// make the specified version the active version.
        /// </summary>
        /// <param name="setName">Name of set to work with</param>
        /// <param name="setVersion">New version number that should be made active</param>
        /// <returns>True if set version number is changed, False if that set version is already active.</returns>
        /// <exception cref="Exception">Thrown if no such name or version exists to switch to</exception>
        bool ChangeCurrentSetVersion(ISignableSet targetSet);

        /// <summary>
        /// Copy a signable set to a new version number for the same set name. The new set version will then
        /// become active.
        /// </summary>
        /// <param name="set">Version of set to create a copy off and move to a new version</param>
        /// <returns>The new set version</returns>
        ISignableSet CopySetToNewVersion(ISignableSet set);

        /// <summary>
        /// Overload of CopySetToNewVersion. The makeCopyCurrent flag controls whether the new
        /// version becomes active, instead of it always becoming active.
        /// </summary>
        ISignableSet CopySetToNewVersion(ISignableSet set, bool makeCopyCurrent);

        /// <summary>
        /// Add a signature to a set of information items, and create a copy of the set 
        /// incrementing its version number if requested. The new set version will become the
        /// new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="userName">User name to use in the signature</param>
        /// <param name="timeStamp">Time to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created</param>
        /// <returns>The set version that should be regarded as the 'active' version</returns>
        ISignableSet SignSet(ISignableSet set, String userName, DateTime timeStamp, bool createCopyOfSet, bool makeCopyCurrent);

        /// <summary>
        /// Add a signature onto a set of infmoration items. No copy of the set will be performed, and thus
        /// the signature is being applied to the active set version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="userName">User name to use in the signature</param>
        /// <param name="timeStamp">Time to use in the signature</param>
        void SignSet(ISignableSet set, String userName, DateTime timeStamp);

        /// <summary>
        /// Add a signature to a set of information items, optionally entering a new version of the set. If a new
        /// verison is to be entered, it becomes the new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="userName">User name to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created with a new version number</param>
        /// <param name="makeCopyActive">True to make the copy active</param>
        /// <returns>Reference to the set that the user should be working with after this operation</returns>
        ISignableSet SignSet(ISignableSet set, String userName, bool createCopyOfSet, bool makeCopyCurrent);

        /// <summary>
        /// Add a signature to a set of information items, optionally entering a new version of the set. If a new
        /// verison is to be entered, it becomes the new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="userName">User name to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created with a new version number</param>
        /// <param name="makeCopyActive">True to make the copy active</param>
        /// <returns>Reference to the set that the user should be working with after this operation</returns>
        ISignableSet SignSet(String setID, String userName, bool createCopyOfSet, bool makeCopyCurrent);
        
        /// <summary>
        /// Add a signature to a set of information items, and create a copy of the set 
        /// incrementing its version number if requested. The new set version will become the
        /// new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="user">User to use in the signature</param>
        /// <param name="timeStamp">Time to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created</param>
        /// <returns>The set version that should be regarded as the 'active' version</returns>
        ISignableSet SignSet(ISignableSet set, IOBUser user, DateTime timeStamp, bool createCopyOfSet, bool makeCopyCurrent);

        /// <summary>
        /// Add a signature onto a set of infmoration items. No copy of the set will be performed, and thus
        /// the signature is being applied to the active set version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="user">User to use in the signature</param>
        /// <param name="timeStamp">Time to use in the signature</param>
        void SignSet(ISignableSet set, IOBUser user, DateTime timeStamp);

        /// <summary>
        /// Add a signature to a set of information items, optionally entering a new version of the set. If a new
        /// verison is to be entered, it becomes the new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="user">User to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created with a new version number</param>
        /// <param name="makeCopyActive">True to make the copy active</param>
        /// <returns>Reference to the set that the user should be working with after this operation</returns>
        ISignableSet SignSet(ISignableSet set, IOBUser user, bool createCopyOfSet, bool makeCopyActive);

        /// <summary>
        /// Add a signature to a set of information items, optionally entering a new version of the set. If a new
        /// verison is to be entered, it becomes the new active version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="user">User to use in the signature</param>
        /// <param name="createCopyOfSet">True if a copy of the set should be created with a new version number</param>
        /// <param name="makeCopyActive">True to make the copy active</param>
        /// <returns>Reference to the set that the user should be working with after this operation</returns>
        ISignableSet SignSet(String setID, IOBUser user, bool createCopyOfSet, bool makeCopyActive);

        /// <summary>
        /// Add a signature onto a set of infmoration items. No copy of the set will be performed, and thus
        /// the signature is being applied to the active set version.
        /// </summary>
        /// <param name="set">Reference to the set that is to be signed</param>
        /// <param name="userName">User name to use in the signature</param>
        void SignSet(ISignableSet set, String userName);

        /// <summary>
        /// Overload of SignSet that signs the active set version in place with the given user
        /// object, without a timestamp or a copy.
        /// </summary>
        void SignSet(ISignableSet set, IOBUser user);

        /// <summary>
        /// The defaults make a clone that gets new item Guids and keeps synchronisable items. Pass
        /// generateNewItemGuids false to keep the same identities, which can clash with the
        /// original if both end up in the cache.
        /// </summary>
        object Clone(bool deepCopy, bool excludeSynchronisableItems = false, bool generateNewItemGuids = true, bool deepCloneProperties = false);

        #endregion

        /// <summary>
        /// When true, and the item is changed, will be persisted - set to false to ignore this item when persisting
        /// the root item
        /// </summary>
        bool Persist
        {
            // Setting this to false skips only this item when the root is persisted. Its dirty
            // flags are unchanged.
            get;
            set;
        }

        /// <summary>
        /// Stored row timestamp from the database, kept as opaque bytes.
        /// </summary>
        byte[] TimeStamp { get; set; }

        /// <summary>
        /// When true, the population request events are not raised unless an Ensure call passes the
        /// override.
        /// </summary>
        bool SuppressPopulationRequests { get; set; }
        
        /// <summary>
        /// Large properties are fetched only when this is true. LargePropertiesPopulated records
        /// whether that has happened.
        /// </summary>
        bool AllowLargePropertyPopulation { get; set; }
        
        bool LargePropertiesPopulated { get; set; }

        /// <summary>
        /// These flags record what has been loaded. Setting one to false makes the next Ensure call
        /// request population again.
        /// </summary>
        bool PropertiesPopulated { get; set; }
        
        bool SubItemsPopulated { get; set; }

        /// <summary>
        /// Requests population only when PropertiesPopulated is false, and honours
        /// SuppressPopulationRequests.
        /// </summary>
        void EnsurePropertiesArePopulated();
        /// <summary>
        /// Passing overrideSuppressedPopulationRequests true populates even while requests are
        /// suppressed. getItemStubsOnly limits loading to item stubs.
        /// </summary>
        void EnsurePropertiesArePopulated(bool overrideSuppressedPopulationRequests, bool getItemStubsOnly = false);

        /// <summary>
        /// Delete an item below this item is the hierarchy.
        /// </summary>
        /// <param name="itemGuid">Guid of the item to delete</param>
        /// <param name="recursive">True to look recursively below the item to delete for the item to delete</param>
        /// <returns>True if item and all associated subitems can be deleted. False if an item
        /// supposed to be deleted could not be, i.e. there was a signed dependency that stopped it
        /// from being deleted.</returns>
        bool DeleteItem(Guid itemGuid, bool recursive);

        /// <summary>
        /// Get an information item below this item in the hierarchy given a path.
        /// </summary>
        /// <param name="path">Slash separated path. For example, with FileSystem type items, the path could be \\temp\\file.txt</param>
        /// <param name="autoCreate">Automatically create items if they are missing on the path?</param>
        /// <returns>IInformationItem</returns>
        IInformationItem GetItemByPath(String path, bool autoCreate = false);

        /// <summary>
        /// Get the active set with a given name.
        /// </summary>
        /// <param name="setName">Name of set to get the active set for</param>
        /// <returns>ISignableSet</returns>
        ISignableSet GetActiveSetWithName(String setName);

        /// <summary>
        /// Get an object that can be bound directly to a UI. The object returned implements a subset
        /// of IInformationItem and INotifyPropertyChanged. With bindable items, properties are also
        /// exposed so that they can be bound to directly
        /// </summary>
        /// <returns>IInformationItemBindableWrapper</returns>
        IInformationItemBindableWrapper GetBindableInformationItemWrapper();

        /// <summary>
        /// Delete an unsigned set. Used to clear up after eg. structure changes only where the user
        /// decided not to sign the changes.
        /// </summary>
        /// <param name="unsignedSet">An unsigned set - not guaranteed to be part of this particular informationitem</param>
        /// <returns>True if the operation succeeded, false otherwise - most likely because the set was signed.</returns>
        bool DeleteSignableSet(ISignableSet unsignedSet);

        /// <summary>
        /// Change whichever set version with the specified name is currently active to inactive and
        /// make the most recent version the active version.
        /// </summary>
        /// <param name="setName">Name of set to work with</param>
        /// <param name="preferSignedSets">Set to true to automatically select the latest signed set version if one exists. If not, search for latest
        /// version regardless of signed status.</param>
        /// <returns>Selected signableset instance. Always non-NULL. If setName doesn't exist, 
        /// a new set is created and selected</returns>
        ISignableSet ChangeCurrentSetVersionToMostRecent(String setName, bool preferSignedSets);

        /// <summary>
        /// Retrieve (without changing active state) the latest set version for the specified set name. If no such set
        /// version exists, a new, empty set is created and returned.
        /// </summary>
        /// <param name="setName">Name of set to work with</param>
        /// <param name="preferSignedSets">Set to true to automatically select the latest signed set version if one exists. If not, search for latest
        /// version regardless of signed status.</param>
        /// <returns>Selected signableset instance. Always non-NULL. If setName doesn't exist, 
        /// a new set is created and selected</returns>
        ISignableSet GetLatestSetVersion(String setName, bool preferSignedSets);

        /// <summary>
        /// Change the active set version to the most recent version for sets with IDs that match names of
        /// sets that are already active. Sets other set IDs to not active.
        /// </summary>
        /// <param name="preferSignedSets">Set to true to automatically select the latest signed set version if one exists. If not, search for latest
        /// version regardless of signed status.</param>
        void ChangeAllSetVersionsToMostRecent(bool preferSignedSets);

        /// <summary>
        /// Friendly display string based on the commonly recognised properties for this type (e.g.
        /// FilePath and ObjectID)
        /// </summary>
        String SimpleDisplayString { get; }

        /// <summary>
        /// Friendly filter string based on the commonly recognised properties for this type.
        /// </summary>
        String SimpleFilterString { get; }

        /// <summary>
        /// Reset the session for all associated signable sets
        /// </summary>
        void ResetSessionForSets();

        /// <summary>
        /// Reset the session for all associated signable sets
        /// </summary>
        /// <param name="unsignedSetsOnly"></param>
        void ResetSessionForSets(bool unsignedSetsOnly);

        /// <summary>
        /// Check whether this item is a descendant of the specified potential ancestor
        /// </summary>
        /// <param name="potentialAncestorItem">The potential ancestor iten to test</param>
        /// <returns></returns>
        bool IsDescendantOf(IInformationItem potentialAncestorItem);

        /// <summary>
        /// Enumerate users associated with this information item
        /// </summary>
        IEnumerable<Guid> AssociatedUserGuids { get; }

        /// <summary>
        /// Add an associated user with a given GUID to this item
        /// </summary>
        /// <param name="guid">Guid for the associated user</param>
        /// <returns></returns>
        IAssociatedUser AddAssociatedUser(Guid guid);

        /// <summary>
        /// Delete an associated user with a given GUID from this item
        /// </summary>
        /// <param name="guid">Guid for the associated user to delete</param>
        void DeleteAssociatedUser(Guid guid);

        /// <summary>
        /// Check whether an associated user with a given GUID exists for this item
        /// </summary>
        /// <param name="guid">Guid for the user to check for</param>
        /// <returns></returns>
        bool HasAssociatedUser(Guid guid);

        /// <summary>
        /// Get a list of associated users
        /// </summary>
        IEnumerable<IAssociatedUser> AssociatedUsersList { get; }

        /// <summary>
        /// Mark whether users created by this item should never expire, regardless of expiry system or settings
        /// defined elsewhere
        /// </summary>
        bool NeverExpire { get; set; }

        /// <summary>
        /// Find an ancestor of a specific type, if it exists, given the name of an item type
        /// </summary>
        /// <param name="itemTypeName">Type of item to find an ancestor for</param>
        /// <returns>IInformationItem if one is found, NULL otherwise</returns>
        IInformationItem FindAncestorOfType(String itemTypeName);

        /// <summary>
        /// Find an ancestor of a specific type, if it exists, given an instance of an item type
        /// </summary>
        /// <param name="targetItemType">Type of item to find an ancestor for</param>
        /// <returns>IInformationItem if one is found, NULL otherwise</returns>
        IInformationItem FindAncestorOfType(IInformationItemType targetItemType);

        /// <summary>
        /// Find any ancestors of a specific type, if they exist, given the name of an item type
        /// </summary>
        /// <param name="itemTypeName">Type of item to find an ancestor for</param>
        /// <returns>IList of IInformationItems if any are found, empty list otherwise</returns>
        IList<IInformationItem> FindAncestorsOfType(String itemTypeName);

        /// <summary>
        /// Find any ancestors of a specific type, if they exist, given an instance of an item type
        /// </summary>
        /// <param name="targetItemType">Type of item to find an ancestor for</param>
        /// <returns>IList of IInformationItems if any are found, empty list otherwise</returns>
        IList<IInformationItem> FindAncestorsOfType(IInformationItemType targetItemType);

        /// <summary>
        /// Check whether notifications should be sent for this item, given
        /// the current state of engagements
        /// </summary>
        bool AllowRefreshNotifications { get; }

        /// <summary>
        /// Check whether notifications should be sent for this item, given
        /// the current state of local engagements
        /// </summary>
        bool AllowRefreshNotificationsLocally { get; }

        /// <summary>
        /// Check whether this item has any engagements
        /// </summary>
        bool IsEngaged { get; }

        /// <summary>
        /// Check whether this item has any engagements locally
        /// (not already contained by the underlying store)
        /// </summary>
        bool IsEngagedLocally { get; }

        /// <summary>
        /// Apply an empty engagement to this item
        /// </summary>
        /// <param name="sourceGuid">The GUID for the source, used to replace
        /// any other engagements that already exist by the same source</param>
        /// <returns>Newly created IEngagement</returns>
        IEngagement Engage(Guid sourceGuid);

        /// <summary>
        /// Create an engagement based on an existing IEngagement.
        /// If an engagement already exists with the same source as the one
        /// provided, it will get overwritten.
        /// </summary>
        /// <param name="engagement">An existing IEngagement to copy</param>
        void Engage(IEngagement engagement);

        /// <summary>
        /// Remove an engagement from the item
        /// </summary>
        /// <param name="engagement">The engagement to remove - if it was previously
        /// added to the item, it will get removed</param>
        void Disengage(IEngagement engagement);

        /// <summary>
        /// Remove an engagement from the item
        /// </summary>
        /// <param name="sourceGuid">The GUID of the source of the engagement - if it was previously
        /// added to the item, it will get removed</param>
        void Disengage(Guid sourceGuid);

        /// <summary>
        /// Remove all engagements from this item
        /// </summary>
        void DisengageAll();

        /// <summary>
        /// Enumerate a list of engagements on this item
        /// </summary>
        IDictionary<Guid, IEngagement> Engagements { get; }

        /// <summary>
        /// The item's type's Guid - in the database. Also accessible from ItemType.Guid
        /// </summary>
        Guid ItemTypeGuid { get; }

        /// <summary>
        /// The item's type's name - in the database. Also accessible from ItemType.Name
        /// </summary>
        string ItemTypeName { get; }

        /// <summary>
        /// Mark whether the item has expired and requires repopulation
        /// </summary>
        bool IsExpired { get; set; }

    }
}
