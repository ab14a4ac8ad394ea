using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// A class for holding a single information item.
	/// </summary>
	public class InformationItem : InformationItemContainer, IInformationItem
	{
		#region Constructor

        /// <summary>
        /// Create a new information item with the given name and type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="itemType"></param>
        public InformationItem(string name, IInformationItemType itemType)
            : this(Guid.NewGuid(), name, itemType)
        {
            // The chained constructor has already set Persist to true.
            Persist = true;
        }

		#endregion

        /// <summary>
        /// Create a new information item with the given name and type.
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="id"></param>
        /// <param name="itemType"></param>
        public InformationItem(Guid guid, string id, IInformationItemType itemType)
        {
            Persist = true;
            this.id = id;
            originalID = id;
            this.guid = guid;
            this.itemType = itemType;

            // By default, assume item has been populated from persistent storage
            PropertiesPopulated = true;
            SubItemsPopulated = true;

            AllowLargePropertyPopulation = true;
            LargePropertiesPopulated = true;

            // The dictionary is created here, before any Engage or refresh check can read it.
            Engagements = new Dictionary<Guid, IEngagement>();
        }

        #region Public properties

        /// <summary>
        /// This information item's ID (or name).
        /// </summary>
        public string ID
        {
            get
            {
                LastAccess = Environment.TickCount;
                return id;
            }
            set
            {
                LastAccess = Environment.TickCount;

                // Assigning the same value does nothing: the item is not marked changed and no
                // notification is raised.
                if (id != value)
                {
                    // originalID is captured only while the item is still unchanged, so after
                    // several renames it still holds the value from before the first edit.
                    // RejectLocalChanges restores that value.
                    if (!IsChanged)
                    {
                        // Store ID value as it was loaded from database, if we don't already have an original ID
                        originalID = id;
                    }

                    id = value;
                    IsChanged = true;
                    OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// This information item's unique system guid.
        /// </summary>
        public Guid Guid
        {
            get
            {
                LastAccess = Environment.TickCount;
                return guid;
            }
            set { guid = value; }
        }

        /// <summary>
        /// The guid of this information item's type.
        /// </summary>
        public Guid ItemTypeGuid
        {
            get
            {
                if (ItemType != null)
                {
                    return (ItemType.Guid);
                }

                return Guid.Empty;
            }
        }

        /// <summary>
        /// The name of this information item's type.
        /// </summary>
        public string ItemTypeName
        {
            get
            {
                if (ItemType != null)
                {
                    return (ItemType.Name);
                }

                return null;
            }
        }


        /// <summary>
        /// Whether the item is out of date;
        /// </summary>
        public bool IsExpired { get; set; }

        /// <summary>
        /// A temporary Guid provided by a server to allow for items to be added to the local information index when they 
        /// automatically persisted back after a search query. Used to prevent 'duplicate key' errors.
        /// </summary>
        public Guid OriginalGuid { get; set; }

        /// <summary>
        /// This item's type.
        /// </summary>
        public IInformationItemType ItemType
        {
            get
            {
                LastAccess = Environment.TickCount;
                return itemType;
            }
            set
            {
                LastAccess = Environment.TickCount;
                itemType = value;
                IsChanged = true;
				OnPropertyChanged("ItemType");
            }
        }

        /// <summary>
        /// Whether or not there is any write-lock outstanding for this item.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // A signable set with local edits counts as an outstanding write-lock even when
                // the base state is clean.
                var result = base.IsDirty;
                if (!result)
                {
                    if (signableSets.FirstOrDefault(x => x.IsLocallyDirty) != null)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Whether this item (or any subitem) has any changes that can be persisted/the current user is permitted to create
        /// locks for.
        /// </summary>
        public virtual bool HasDirtyUnsignedData
        {
            get
            {
                var result = false;

                // A signed item always reports no dirty unsigned data, whatever the state of its
                // sets, sub-items or associations. This keeps locks from being requested for data
                // that may not change.
                if (IsSigned)
                {
                    // This is a bodged fix for signed-set-locking-bug. Before this fix, result would initially equal IsLocallyDirty,
                    // and would then only be updated if we had a signable set that is unsigned and dirty, or a subitem that
                    // is signed, unsigned and dirty. However - we should not allow any changes to this item anyway, if it is signed,
                    // so just return false.
                    result = false;
                }
                else
                {
                    // Checks this item first, then its unsigned dirty sets, then recurses into
                    // sub-items, stopping at the first hit.
                    result = IsLocallyDirty;
                    if (!result)
                    {
                        if (signableSets.FirstOrDefault(x => (x.IsDirty && !x.IsSigned)) != null)
                        {
                            result = true;
                        }
                        if (!result)
                        {
                            if (SubItems.Values.FirstOrDefault(x => x.HasDirtyUnsignedData) != null)
                            {
                                result = true;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Whether this item needs to be locked - this will be the same as <see cref="HasDirtyUnsignedData"/>,
        /// unless the user doesn't have associations to this item. In that case, the item would not belong
        /// to the user, so wouldn't need to be locked to them, and this property will return false.
        /// </summary>
        public override bool IsLocallyDirty
        {
            get
            {
                var result = base.IsLocallyDirty;
                if (!result)
                {
                    // A change to a user association alone is enough to make the item locally
                    // dirty.
                    if (AssociatedUsers.Values.FirstOrDefault(x => x.IsLocallyDirty) != null)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Whether changes to this object should be persisted.
        /// </summary>
        [DefaultValue(true)]
        public bool Persist { get; set; }

        /// <summary>
        /// A timestamp that can be, for example, used for concurrency-checking purposes when persisting through web services.
        /// </summary>
        public byte[] TimeStamp { get; set; }

        public bool NeverExpire { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Flag an item as deleted.
        /// </summary>
        /// <param name="itemGuid">The item to be marked as deleted</param>
        /// <param name="recursive">Whether to recurse through subitem trees</param>
        /// <returns>Whether the item was found and marked for deletion</returns>
        public bool DeleteItem(Guid itemGuid, bool recursive)
        {
            var result = false;
            var itemToDelete = GetItem(itemGuid, recursive);
            if (itemToDelete != null)
            {
                itemToDelete.IsDeleted = true;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Roll all changes to this information item and its subitems, back to the last time it was persisted.
        /// </summary>
        public override void RejectChanges()
        {
            base.RejectChanges();

            // Only sets that are neither active nor signed are rolled back here. The active set's
            // values are in the working set, and those are reverted by the base rollback.
            foreach (var signableSet in signableSets)
            {
                if (!signableSet.IsActive)
                {
                    if (!signableSet.IsSigned)
                    {
                        signableSet.RejectChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Roll all changes to the item back to the point at which we pulled it out of the persistence store.
        /// </summary>
        public override void RejectLocalChanges()
        {
            // Read before the base call, so the decision below uses the added state the item had
            // on entry, whatever the base rollback does to it.
            var wasAddedLocally = IsAdded;

            // Reject for this user only .. for items that are added, removing from parent is necessary - this functions as a 'delete'
            // for users who have enough permissions to delete, but for users that don't, this doesn't delete the item from the datastore, so we need to
            // remove it from the parent collection here, so it removes from the UI and has been cleared from the local datastore
            base.RejectLocalChanges();

            // Reject local modifications to the original ID
            if (id != originalID)
            {
                id = originalID;
                OnPropertyChanged("ID");
            }

            // Roll back changes to associations
            foreach (var association in AssociatedUsers.Where(x => x.Value.IsAdded).ToList())
            {
                // Unhooks the handler before the association is dropped, so a discarded
                // association can no longer raise IsDirty or IsLocallyDirty on this item.
                association.Value.PropertyChanged -= association_PropertyChanged;
                AssociatedUsers.Remove(association.Key);
            }
            foreach (var association in AssociatedUsers.Values)
            {
                association.RejectLocalChanges();
            }

            // Rejecting an item that was added in this session undoes the add. It is flagged
            // deleted, removed from the parent's sub-items (which also updates the manager cache),
            // and then detached.
            if (wasAddedLocally)
            {
                // Remove this information item from its parent if it is just being rejected, because it has been added in this session
                // (this handles cases where changes to the item are rejected too)
                var parentItem = Parent;
                if (parentItem != null)
                {
                    // DeleteItem uses a non-recursive lookup, so only a direct child of the parent
                    // is flagged.
                    parentItem.DeleteItem(Guid, false);
                    parentItem.RemoveItem(this);
                    Parent = null;
                }
            }
        }

        /// <summary>
        /// Persist all changes to this object to the data store, and notify all other information item
        /// client instances about the change.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();

            foreach (var signableSet in signableSets)
            {
                signableSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Persist all changes to this object to the data store for this user only.
        /// </summary>
        public override void AcceptLocalChanges()
        {
            base.AcceptLocalChanges();

            // Commit any outstanding changes to associations
            foreach (var association in AssociatedUsers.Where(x => x.Value.IsDeleted).ToList())
            {
                association.Value.PropertyChanged -= association_PropertyChanged;
                AssociatedUsers.Remove(association.Key);
            }
            foreach (var association in AssociatedUsers.Values)
            {
                association.AcceptChanges();
            }

            // Done last, so the next RejectLocalChanges reverts to the ID that has just been
            // committed.
            originalID = id;
        }

        /// <summary>
        /// Get an item nested down through the tree by its path. The path is specified with
        /// the format Type2:Id2\Type3:Id3\etc. You can also specify, Type1:Id1\Type2:Id2\etc. but
        /// the first type/id pair will be ignored (i.e. actual path examination must start at sub-items 
        /// of this object)
        /// </summary>
        /// <param name="path"></param>
        /// <param name="autoCreate">Whether to automatically create path elements if they don't exist already</param>
        /// <returns></returns>
        public IInformationItem GetItemByPath(string path, bool autoCreate = false)
        {
            // Paths use the escaping that Path produces. For "Ward:W1\Bed:B2", firstSpace is 4 and
            // firstSlash is 7, so the type is "Ward", the id is "W1", and the rest, "Bed:B2", is
            // resolved on the found sub-item.
            IInformationItem result = null;

            var firstSpace = GetFirstNonEscapedSubString(":", path);
            var firstSlash = GetFirstNonEscapedSubString(@"\", path);

            var type = "";
            var id = "";

            // A slash with no colon before it, or a string with no colon at all, leaves type and
            // id empty, and the method returns null.
            if (firstSlash > firstSpace)
            {
                // Make sure the first sub-item is in the correct format
                if (firstSpace < 0)
                {
                    throw new ArgumentException("Path badly formed for information item: " + path + Environment.NewLine
                        + @"Should be in format Item1Type:Item1ID\Item2Type:Item2ID\Item3Type:Item3ID\");
                }

                type = path.Substring(0, firstSpace);
                id = path.Substring(firstSpace + 1, firstSlash - firstSpace - 1);
            }
            else if (firstSlash < 0 && firstSpace >= 0)
            {
                type = path.Substring(0, firstSpace);
                id = path.Substring(firstSpace + 1, path.Length - firstSpace - 1);
            }
            // Unescapes in the reverse of the order Path escaped, turning "::" back into ":" and a
            // doubled backslash into one.
            type = type.Replace("::", ":");
            type = type.Replace(@"\\", "\\");
            id = id.Replace("::", ":");
            id = id.Replace(@"\\", "\\");

            // Both parts must be non-empty. An empty segment returns null and does not
            // auto-create.
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(id))
            {
                var subItem = GetItem(id, type, false);

                if (subItem == null)
                {
                    if (autoCreate)
                    {
                        // Auto-creation goes through the InformationManager singleton, not through
                        // AddItem here, so whatever the manager does on add also applies.
                        subItem = InformationManager.GetInstance().AddItem(this, id, type);
                    }
                }

                if (subItem != null)
                {
                    if (firstSlash < 0)
                    {
                        result = subItem;
                    }
                    else
                    {
                        var subPath = path.Substring(firstSlash + 1, path.Length - firstSlash - 1);
                        result = subItem.GetItemByPath(subPath, autoCreate);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the first occurrence of subString that is not escaped by doubling. For ":" in
        /// "a::b:c" the pair at 1 is skipped, the search restarts at 3, and 4 is returned. Returns
        /// -1 when there is no unescaped occurrence.
        /// </summary>
        private int GetFirstNonEscapedSubString(string subString, string targetString)
        {
            var searchStart = 0;
            var result = -1;
            while (searchStart < targetString.Length && result < 0)
            {
                var subStringIndex = targetString.IndexOf(subString, searchStart);
                // The doubled form is looked up from the same start, so an equal index means the
                // hit is the first half of an escape pair.
                var doubledSubStringIndex = targetString.IndexOf(subString + subString, searchStart);

                if (subStringIndex < 0)
                {
                    break;
                }

                if (subStringIndex == doubledSubStringIndex)
                {
                    // This substring is already doubled for escaping purposes, so ignore for now and start searching for substrings
                    // after this point
                    searchStart = subStringIndex + subString.Length + subString.Length;
                }
                else
                {
                    result = subStringIndex;
                }
            }
            return result;
        }

        /// <summary>
        /// Convenience method that provides a summary of this information item's structure.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var result = base.ToString();
            return (Path + " (" + SubItems.Count + " subitems, " + Properties.Count + " properties) {" + result + "}");
        }

        #endregion

        #region IInformationItem Members

        /// <summary>
        /// Gets a collection of signable sets attached to this infomration item.
        /// Each signable set represents a complete set of values for properties of a 
        /// particular information item class, and for any sub-items attached. Each set
        /// will generally have a business meaning as well, like 'patient history' or 'clinical observations',
        /// to group similar items of group type, spread across multiple distinct top-level items.
        /// </summary>
        public ObservableCollection<ISignableSet> SignableSets
        {
            get
            {
                LastAccess = Environment.TickCount;
                return signableSets;
            }

        }

        /// <summary>
        /// The signable set this information item is contained within. Signable sets are
        /// required in order to sign information item and all sub items within them.
        /// </summary>
        public ISignableSet SignableSetBelongedTo
        {
            get { return signableSetBelongedTo; }
            set { signableSetBelongedTo = value; }
        }

        /// <summary>
        /// Whether this information item has been signed, either directly, or by being attached to a signed set.
        /// </summary>
        public bool IsSigned
        {
            get
            {
                LastAccess = Environment.TickCount;

                var signed = IsSignedDirectly;

                // Signing is inherited: any signed ancestor makes this item signed. This also
                // makes IsReadOnly true all the way down the subtree.
                if (!signed)
                {
                    if (Parent != null)
                    {
                        signed = Parent.IsSigned;
                    }
                }
                return signed;
            }
        }

        /// <summary>
        /// Whether this information item is signed directly.
        /// </summary>
        public bool IsSignedDirectly
        {
            get
            {
                LastAccess = Environment.TickCount;
                // Only the containing set's signature counts here. Signed sets held in
                // SignableSets do not make the item itself signed.
                return ((SignableSetBelongedTo != null) && (signableSetBelongedTo.IsSigned));
            }
        }

        /// <summary>
        /// Whether this information item had been signed at the point of the last load from / accept changes to the
        /// data store. Used to determine which signable sets are locked if a signature can't be aquired.
        /// </summary>
        public bool WasSignedAtLastPersist { get; set; }

        /// <summary>
        /// If this information item is signed, this is the signature used to sign it. Otherwise the signature will be null.
        /// </summary>
        public ISignature Signature
        {
            get
            {
                LastAccess = Environment.TickCount;

                if (SignableSetBelongedTo != null)
                {
                    return SignableSetBelongedTo.Signature;
                }
                return null;
            }
        }

        /// <summary>
        /// Return a summary of this information item and its descendants tree structure
        /// </summary>
        /// <returns></returns>
        public string ToTreeString()
        {
            return ToTreeString(false);
        }

        /// <summary>
        /// Return a summary of this information item and its descendants tree structure
        /// </summary>
        /// <returns></returns>
        public string ToTreeString(bool includeProperties)
        {
            // Each level of depth adds two spaces of indent. An item three levels below the root
            // is indented by six spaces.
            var distanceToRoot = DistanceToRoot;

            var indentString = "";
            for (var i = 0; i < distanceToRoot; ++i)
            {
                indentString += "  ";
            }

            var infoString = indentString + ItemType
                  + " " + ID
                  + " (" + SubItems.Count + " subitems)";
            
            if (includeProperties)
            {
                infoString += " " + base.ToString();
            }

            foreach (var subInfoItem in SubItems.Values)
            {
                infoString += Environment.NewLine
                              + subInfoItem.ToTreeString(includeProperties);
            }
            return infoString;
        }

        #region Signable Sets

        /// <summary>
        /// Create a new version of a set with the given name and signs it with the given name.
        /// </summary>
        /// <param name="setName"></param>
        /// <returns></returns>
        public ISignableSet CreateAndAddSignableSet(string setName)
        {
            var newSet = CreateSignableSet(setName);
            signableSets.Add(newSet);
            return newSet;
        }

        /// <summary>
        /// Change the active set of the given name to the version with the given version number.
        /// </summary>
        /// <param name="setName">Set name to update</param>
        /// <param name="setVersion">New version number for that set</param>
        /// <returns></returns>
        public bool ChangeCurrentSetVersion(string setName, int setVersion)
        {
            // An unknown name or version gives a null target, so the method returns false without
            // changing anything.
            var targetSet = GetSetWithNameAndVersion(setName, setVersion);

            return ChangeCurrentSetVersion(targetSet);
        }

        /// <summary>
        /// Change the active version of the set to this other version.
        /// </summary>
        /// <param name="targetSet"></param>
        /// <returns></returns>
        public bool ChangeCurrentSetVersion(ISignableSet targetSet)
        {
            // Returns true whenever a target exists, including when it is already the active set,
            // in which case nothing changes and no event is raised.
            var result = false;
            if (targetSet != null)
            {
                var setName = targetSet.ID;
                var currentlyActiveSet = GetActiveSetWithName(setName);

                if (currentlyActiveSet != targetSet)
                {
                    ChangeCurrentSetVersion(currentlyActiveSet, targetSet);
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// The order matters. The old set's sub-items are removed from the working set before the
        /// new set's are added, and only then are the IsActive flags changed and listeners
        /// notified, so handlers see a consistent state.
        /// </summary>
        private void ChangeCurrentSetVersion(ISignableSet currentlyActiveSet, ISignableSet targetSet)
        {
            if (currentlyActiveSet != targetSet)
            {
                // A null current set means no version was active yet. A null target just unloads
                // the current one.
                if (currentlyActiveSet != null)
                {
                    // Unload the values in the currently active set from this object (for the properties that
                    // are defined for each sub item - we still want the link to the old subitem, so it can be rolled back at
                    // a later point if needed - but the prior set won't be visible except through a comparison mechanism)
                    RemoveSetValuesFromWorkingSet(currentlyActiveSet);
                }

                if (targetSet != null)
                {
                    // Load the values from the new set
                    AddSetValuesToWorkingSet(targetSet);
                }

                // Then update the active flags if required
                if (currentlyActiveSet != null)
                {
                    currentlyActiveSet.IsActive = false;
                }

                var hasBeenActiveThisSession = false;
                if (targetSet != null)
                {
                    // Read before IsActive is set, so the event reports whether the set had been
                    // active before this switch.
                    hasBeenActiveThisSession = targetSet.HasBeenActiveThisSession;
                    targetSet.IsActive = true;
                }

                // Finally, notify the UI to refresh everything properly to reflect changed values
                OnCurrentSetChanged(new SetChangedEventArgs(targetSet, currentlyActiveSet, hasBeenActiveThisSession));
            }
        }

        /// <summary>
        /// Create a copy of the set, with version numbers iterated and any signatures removed, and make the new version current.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public ISignableSet CopySetToNewVersion(ISignableSet set)
        {
            return CopySetToNewVersion(set, true);
        }

        /// <summary>
        /// Create a copy of the set, with version numbers iterated and any signatures removed. Optionally, make the new version current.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public ISignableSet CopySetToNewVersion(ISignableSet set, bool makeCopyCurrent)
        {
            // Create a copy of the current version of the set, add it back into the current list
            var newVersionSet = (ISignableSet)set.Clone(true, true);
            // The copy starts unsigned and inactive, with no remarks and a fresh session state,
            // whatever the source carried.
            newVersionSet.Signature = null;
            newVersionSet.IsActive = false;
            newVersionSet.VersionRemarks = null;
            newVersionSet.ResetSession();

            // The number is computed before the copy is added, so the copy is not counted. With
            // versions 0 and 1 present the copy becomes 2.
            var newVersionNumber = GetNextVersionNumberForSet(set.ID);
            newVersionSet.Version = newVersionNumber;


            // Add the new set version to the list
            SignableSets.Add(newVersionSet);

            if (makeCopyCurrent)
            {
                // Make the new version the current version
                ChangeCurrentSetVersion(set, newVersionSet);
            }
            return newVersionSet;
        }

        /// <summary>
        /// Take a copy of the referenced signable set, sign it with the given user name, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user name, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public ISignableSet SignSet(ISignableSet set, string userName, DateTime timeStamp, bool createCopyOfSet, bool makeCopyCurrent)
        {
            return SignSet(set, new OBUser{ SID = userName}, timeStamp, createCopyOfSet, makeCopyCurrent);
        }


        /// <summary>
        /// Sign the original set without copying
        /// </summary>
        /// <param name="set"></param>
        /// <param name="userName"></param>
        /// <param name="timeStamp"></param>
        public void SignSet(ISignableSet set, string userName, DateTime timeStamp)
        {
            SignSet(set, new OBUser { SID = userName }, timeStamp);
        }

        /// <summary>
        /// Sign the given set with the given user name.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="userName"></param>
        public void SignSet(ISignableSet set, string userName)
        {
            var user = new OBUser { SID = userName};

            SignSet(set, user);
        }

        /// <summary>
        /// Take a copy of the referenced signable set, sign it with the given user name, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user name, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public ISignableSet SignSet(ISignableSet set, string userName, bool createCopyOfSet, bool makeCopyCurrent)
        {
            return SignSet(set, new OBUser { SID = userName }, createCopyOfSet, makeCopyCurrent);
        }

        /// <summary>
        ///  Take a copy of the referenced signable set, sign it with the given user name, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user name, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public ISignableSet SignSet(string setID, string userName, bool createCopyOfSet, bool makeCopyCurrent)
        {
            return SignSet(setID, new OBUser { SID = userName}, createCopyOfSet, makeCopyCurrent);
        }


        /// <summary>
        /// Sign the original set supplied with the user and time stamp, with no copy
        /// </summary>
        /// <param name="set"></param>
        /// <param name="user"></param>
        /// <param name="timeStamp"></param>
        public void SignSet(ISignableSet set, IOBUser user, DateTime timeStamp)
        {
            SignSet(set, user, timeStamp, false, false);
        }


        /// <summary>
        /// Take a copy of the referenced signable set, sign it with the given user, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="user"></param>
        /// <param name="createCopyOfSet"></param>
        /// <returns></returns>
        public ISignableSet SignSet(ISignableSet set, IOBUser user, DateTime timeStamp, bool createCopyOfSet, bool makeCopyCurrent)
        {
            ISignableSet newVersionSet = null;
            if (set != null)
            {
                if (createCopyOfSet)
                {
                    // Create a copy of the current version of the set, sign it, add it back into the current list
                    newVersionSet = CopySetToNewVersion(set, makeCopyCurrent);
                }

                // Set the signature for the set
                set.Sign(user, timeStamp);
            }

            // Returns null when no copy was requested or the set was null. Callers that sign in
            // place get nothing back.
            return newVersionSet;
        }

        /// <summary>
        /// Take a copy of the referenced signable set, sign it with the given user, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="user"></param>
        /// <param name="createCopyOfSet"></param>
        /// <returns></returns>
        public ISignableSet SignSet(ISignableSet set, IOBUser user, bool createCopyOfSet, bool makeCopyCurrent)
        {
            return SignSet(set, user, DateTime.Now, createCopyOfSet, makeCopyCurrent);
        }

        /// <summary>
        /// Take a copy of the referenced signable set, sign it with the given user, and update the version on this set and return the signed set.
        /// Or, just sign the reference set provided directly with the given user, if the copy flag is false.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="user"></param>
        /// <param name="createCopyOfSet"></param>
        /// <returns></returns>
        public ISignableSet SignSet(string setID, IOBUser user, bool createCopyOfSet, bool makeCopyActive)
        {
            // Uses the active version of the named set. If none is active, the null set passes
            // through and nothing is signed.
            var set = GetActiveSetWithName(setID);
            return SignSet(set, user, createCopyOfSet, makeCopyActive);
        }

        /// <summary>
        /// Sign the given set with the given user, without copying it.
        /// </summary>
        /// <param name="set"></param>
        /// <param name="user"></param>
        public void SignSet(ISignableSet set, IOBUser user)
        {
            SignSet(set, user, false, false);
        }

        private void AddSetValuesToWorkingSet(ISignableSet set)
        {
            foreach (var item in set.SubItems.Values)
            {
                // Add this item without calling ensure properties are populated, because this would recall this method, so it ends up going in a loop resulting in non-population
                AddItem(item);

                // Ensure properties for this item are populated
                item.EnsurePropertiesArePopulated();
            }
        }

        private void RemoveSetValuesFromWorkingSet(ISignableSet set)
        {
            foreach (var item in set.SubItems.Values)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// Allows at most one unsigned version per set name, so the UI cannot end up signing two
        /// versions of the same name. Duplicates throw ArgumentException. The new set is not added
        /// to the collection; CreateAndAddSignableSet does that.
        /// </summary>
        private ISignableSet CreateSignableSet(string setName)
        {
            // Make sure the only unsigned version of the set is the first version of the set - otherwise, the UI might sign the set of the same name twice
            var existingItem = signableSets.FirstOrDefault(item => (item.ID == setName && !item.IsSigned));
            if (existingItem != null)
            {
                throw new ArgumentException("Cannot add '" + setName + "' as a new set, because an unsigned set with that ID already exists.", "setName");
            }

            var versionNumber = GetNextVersionNumberForSet(setName);


            return new SignableSet { ID = setName, Version = versionNumber};
        }

        /// <summary>
        /// Gives one more than the highest existing version, or 0 when none exist. For versions 0,
        /// 1 and 3 it returns 4.
        /// </summary>
        private int GetNextVersionNumberForSet(string setName)
        {
            var version = 0;
            foreach (var set in GetSetsWithName(setName))
            {
                version = (set.Version >= version) ? set.Version+1 : version;
            }
            return version;
        }

        private IEnumerable<ISignableSet> GetSetsWithName(string setName)
        {
            // The query is deferred and ordered by Version ascending, so Last() gives the highest
            // version. It is re-evaluated on every enumeration.
            return (from item in signableSets
                where setName == item.ID
                orderby item.Version
                select item);
        }

        /// <summary>
        /// Whether this information item (or at least, its non sub-item properties) is read only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return IsSigned; }
        }

        private ISignableSet GetSetWithNameAndVersion(string setName, int version)
        {
            return SignableSets.FirstOrDefault(item => (setName == item.ID && version == item.Version));
        }

        /// <summary>
        /// For information items with multiple possible signable set versions, get the 
        /// signable set that is currently active.
        /// </summary>
        /// <param name="setName"></param>
        /// <returns></returns>
        public ISignableSet GetActiveSetWithName(string setName)
        {
            return SignableSets.FirstOrDefault(item => setName == item.ID && item.IsActive);
        }

        /// <summary>
        /// An XPath like, string-based representation of an item's hierarchical location. Useful
        /// as a unique identifier, because the ItemType, ID pair must be unique for any
        /// items at an individual level of the hierarchy.
        /// </summary>
        public string Path
        {
            get
            {
                // Doubles every ":" and "\" in the type name and id so that GetItemByPath can tell
                // separators from literal characters. An id "a:b" under type "Bed" gives
                // "Bed:a::b".
                var escapedId = "";
                var escapedParentType = "";

                if (id != null)
                {
                    escapedId = id.Replace(":", "::");
                    escapedId = escapedId.Replace(@"\", @"\\");
                }
                if (itemType != null)
                {
                    if (itemType.Name != null)
                    {
                        escapedParentType = itemType.Name.Replace(":", "::");
                        escapedParentType = escapedParentType.Replace(@"\", @"\\");
                    }
                }

                // The path is built from the root down. Each level adds "\Type:Id", so its length
                // grows with the depth of the tree.
                if (Parent != null)
                {
                    return Parent.Path + @"\" + escapedParentType + ":" + escapedId;
                }

                return escapedParentType + ":" + escapedId;
            }
        }

        /// <summary>
        /// The parent information item - used principally to get the path of this
        /// information item.
        /// </summary>
        public IInformationItem Parent
        {
            get { return parent; }
            set
            {
                if (parent != value)
                {
                    parent = value;
                    OnPropertyChanged("Parent");
                }
            }
        }

        private int DistanceToRoot
        {
            get
            {
                // Counts the parent links up to the root, so a root item gives 0.
                var distance = 0;
                var currentItem = Parent;
                while (currentItem != null)
                {
                    distance++;
                    currentItem = currentItem.Parent;
                }
                return distance;
            }
        }

        #endregion

        #endregion

        #region InformationItem Members


        /// <summary>
        /// Add an item to the sub items collection for this information item and 
        /// set its parent to be this information item.
        /// </summary>
        /// <param name="item"></param>
        public override void AddItem(IInformationItem item)
        {
            // Population is triggered before the sub-item dictionary is touched, so the new item
            // is not lost when a later load replaces the sub-items.
            EnsurePropertiesArePopulated();

            // Rejects the item if it is this item or any ancestor, by reference or by equal Guid.
            // Attaching it would make parent walks such as Path, GetRoot and DistanceToRoot loop
            // forever.
            if (EnsureNoCircularDependency(item))
            {
                // Parent is set before the base add so that handlers raised by the add already see
                // the new parent.
                item.Parent = this;
                base.AddItem(item);

                var manager = InformationManager.GetInstance();
                if (manager != null)
                {
                    // If this item is part of the cached set and isn't already in it, add it
                    bool ancestorRequestsAreSuppressed;
                    var root = GetRoot(out ancestorRequestsAreSuppressed);

                    // Only items in the tree under the manager's root are cached. Items in
                    // detached trees, such as clones or sets, stay out of the cache.
                    if (manager.RootItem == root)
                    {
                        manager.AddItemToCache(item);
                    }
                }
            }
            else
            {
                throw new ArgumentException("Item cannot be added as a descendant of itself, or of an item with the same GUID "
                                            + "(trying to add " + item.ID + " (" + item.Guid + ") to " + Path + ")",
                                            "item");
            }
        }

        /// <summary>
        /// Remove an item from the sub items collection for this information item and
        /// set its parent to be null.
        /// </summary>
        /// <param name="item"></param>
        public override void RemoveItem(IInformationItem item)
        {
            // Nothing happens unless the item really was a sub-item. The parent link is cleared
            // only if it still points here, so an item that has already been moved elsewhere is
            // not detached from its new parent.
            if (SubItems.Remove(item.Guid))
            {
                if (item.Parent == this)
                {
                    item.Parent = null;

                    var manager = InformationManager.GetInstance();
                    if (manager != null)
                    {
                        // If this item is in the root hierarchical tree, remove it from the cached set
                        // (there is also an InformationManager copy of this item in a different hierarchical tree,
                        // which has been removed here, but we still need to remove the reference to this item from the cached set)
                        bool ancestorRequestsAreSuppressed;
                        var root = GetRoot(out ancestorRequestsAreSuppressed);
                        if (manager.RootItem == root)
                        {
                            manager.RemoveItemFromCache(item);
                        }
                    }

                    OnPropertyChanged("SubItems");
                }
            }
        }

        /// <summary>
        /// Get an item by its guid
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public override IInformationItem GetItem(Guid itemGuid, bool recursive)
        {
            // Every lookup populates this item first, so a lazily loaded item is fetched before it
            // is searched.
            EnsurePropertiesArePopulated();
            return base.GetItem(itemGuid, recursive);
        }

        /// <summary>
        /// Get an item by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public override IInformationItem GetItem(string id, string type, bool recursive)
        {
            EnsurePropertiesArePopulated();
            return base.GetItem(id, type, recursive);
        }

        /// <summary>
        /// Get an item by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public override IInformationItem GetItem(string id, string type, bool recursive, bool includeDeletedItems)
        {
            EnsurePropertiesArePopulated();
            return base.GetItem(id, type, recursive, includeDeletedItems);
        }

        /// <summary>
        /// Get an item by its Guid
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public override IInformationItem GetItem(Guid guid, bool recursive, bool includeDeletedItems)
        {
            EnsurePropertiesArePopulated();
            return base.GetItem(guid, recursive, includeDeletedItems);
        }


		#endregion

		// Ensure that it is not possible to create a circular dependency where we have A subContainedBy B subContainedBy C subContainedBy A etc. Avoids infinite loops.
        private bool EnsureNoCircularDependency(IInformationItem comparisonItem)
        {
            // Walks from this item up through its parents. The cost is proportional to this item's
            // depth, not to the size of the added subtree.
            var valid = true;

            var currentItem = this as IInformationItem;

            while (currentItem != null)
            {
                // Comparing Guids as well as references also rejects a copy that shares a Guid
                // with an ancestor.
                if (currentItem == comparisonItem || currentItem.Guid == comparisonItem.Guid)
                {
                    valid = false;
                    break;
                }

                currentItem = currentItem.Parent;
            }
            return (valid);
        }

		#region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies every field by reference, including the signable set collection,
        /// the associated users and the engagements.
        /// </summary>
        public object Clone()
        {
            return (InformationItem) MemberwiseClone();
        }

        /// <summary>
        /// A deep copy gets a new Guid, keeps the source Guid in OriginalGuid, is detached from its
        /// parent and set, and has new sub-item and property dictionaries. Cloned sub-items and
        /// properties are marked added so that they persist as new records.
        /// </summary>
        public object Clone(bool deepCopy, bool excludeSynchronisableItems = false, bool generateNewItemGuids = true, bool deepCloneProperties = false)
        {
            var result = Clone() as InformationItem;

            // A shallow copy with deepCloneProperties gets its own property values, so setting one
            // leaves the source item as it is.
            if (!deepCopy && deepCloneProperties)
            {
                result.Properties = new Dictionary<string, IItemProperty>();
                foreach (var property in Properties.Values)
                    result.Properties.Add(property.Name, property.Clone() as IItemProperty);
            }

            if (deepCopy)
            {
                result.LastAccess = Environment.TickCount;

                if (generateNewItemGuids)
                {
                    result.guid = Guid.NewGuid();
                    result.OriginalGuid = guid;
                }
                // A deep copy belongs to no set and has no parent until it is added somewhere.
                result.signableSetBelongedTo = null;
                result.Parent = null;

                // Recursive clone of subitems
                result.SubItems = new Dictionary<Guid, IInformationItem>();
                foreach (var info in SubItems.Values)
                {
                    // When excludeSynchronisableItems is set, sub-items whose type flag
                    // IsSynchronisable is true are left out, and so are their subtrees.
                    if (!excludeSynchronisableItems || !info.ItemType.GetValueAsBool("IsSynchronisable", false))
                    {
                        // Populated before cloning, so a lazily loaded child is copied with its
                        // data rather than as an empty stub.
                        info.EnsurePropertiesArePopulated();
                        var subItemClone = info.Clone(true, excludeSynchronisableItems, generateNewItemGuids) as IInformationItem;
                        result.AddItem(subItemClone);
                        // Set after AddItem, so the flag on the attached clone is the one that
                        // ends up marked.
                        subItemClone.IsAdded = true;
                    }
                }

                // Recursive clone of property values
                result.Properties = new Dictionary<string, IItemProperty>();
                foreach (var property in Properties.Values)
                {
                    var clonedProperty = property.Clone() as IItemProperty;

                    // NB - currently, read-only children are only relevant after connection to persistence services
                    // is made again. Currently no need to store read-only flags for children somehow - possibly might need to in future.
                    clonedProperty.IsReadOnly = false;
                    clonedProperty.IsAdded = true;

                    result.Properties.Add(property.Name, clonedProperty);
                }

                // Recursive clone of signable sets
                result.signableSets = new ObservableCollection<ISignableSet>();
                foreach (var sourceSet in signableSets)
                {
                    result.signableSets.Add((ISignableSet)sourceSet.Clone(true, false));
                }
                foreach (var set in result.SignableSets)
                {
                    if (generateNewItemGuids)
                    {
                        // Set new GUIDs for any cloned information items
                        set.Guid = Guid.NewGuid();

                        foreach (var setSubInfoItem in set)
                        {
                            SetNewGuidsForItemRecursively(setSubInfoItem);
                        }
                    }
                    else
                    {
                        // Don't change item GUIDs
                        foreach (var setSubInfoItem in set)
                        {
                            SetIsAddedFlagRecursively(setSubInfoItem);
                        }
                    }
                }

                // Recursive clone of associated users
                result.AssociatedUsers = new Dictionary<Guid, IAssociatedUser>();
                foreach (var sourceAssociation in AssociatedUsers.Values)
                {
                    var association = new AssociatedUser(sourceAssociation.UserGuid);
                    association.IsDeleted = sourceAssociation.IsDeleted;
                    association.IsAdded = true;
                    association.PropertyChanged += result.association_PropertyChanged;
                    result.AssociatedUsers.Add(sourceAssociation.UserGuid, association);
                }
            }
            return result;
        }

	    /// <summary>
	    /// Sub-items are handled before properties, matching the order described in the comment
	    /// below. Every property ends up added and writable.
	    /// </summary>
	    private void SetIsAddedFlagRecursively(IInformationItem informationItem)
	    {
            // Add a flag to say every item needs to be added (forces persistent copy to take update from this copy
            foreach (var subItem in informationItem)
            {
                SetIsAddedFlagRecursively(subItem);
            }

            // ONLY recurse through properties after recursing through subitems, because SetIsAddedFlagRecursively
            // CAN set a sub item's IsAdded flag to false, if the subitem has just been copied from one of this object's signable sets,
            // which takes priority.
	        foreach (var property in informationItem.Properties.Values)
	        {
	            property.IsAdded = true;
                property.IsReadOnly = false; // the clone is definitely not read only, enforce that here
	        }
	    }

	    /// <summary>
	    /// Gives the item and its whole subtree new Guids and marks every property added, so they
	    /// persist as new records.
	    /// </summary>
	    private void SetNewGuidsForItemRecursively(IInformationItem informationItem)
        {
            informationItem.Guid = Guid.NewGuid();

            foreach (var subItem in informationItem)
            {
                SetNewGuidsForItemRecursively(subItem);
            }

            foreach (var property in informationItem.Properties.Values)
            {
                property.IsAdded = true;
            }
        }

        #endregion

        /// <summary>
        /// Get a wrapper for this information item suitable for use in data-binding.
        /// </summary>
        /// <returns></returns>
        public IInformationItemBindableWrapper GetBindableInformationItemWrapper()
        {
            return new InformationItemBindableWrapper(this);
        }


        /// <summary>
        /// Mark the given unsigned set as deleted.
        /// </summary>
        /// <param name="unsignedSet"></param>
        public bool DeleteSignableSet(ISignableSet unsignedSet)
        {
            // Only flags the set. It stays in SignableSets and always returns true.
            unsignedSet.IsDeleted = true;
            return true;
        }

        /// <summary>
        /// For this information item, for the specified set, update the values to the latest version 
        /// of that set. If preferSignedSets is set then prefer signed versions of the named set, otherwise just
        /// select the version with the highest version number.
        /// </summary>
        /// <param name="setName"></param>
        /// <param name="preferSignedSets"></param>
        /// <returns></returns>
        public ISignableSet ChangeCurrentSetVersionToMostRecent(string setName, bool preferSignedSets)
        {
            var latestSet = GetLatestSetVersion(setName, preferSignedSets);
            if (latestSet != null)
            {
                ChangeCurrentSetVersion(latestSet);
            }
            return latestSet;
        }

        /// <summary>
        /// For the specified set for this information item, if preferSignedSets is set then prefer signed 
        /// versions of the named set, otherwise just
        /// select the version with the highest version number.
        /// </summary>
        /// <param name="setName"></param>
        /// <param name="preferSignedSets"></param>
        /// <returns></returns>
        public ISignableSet GetLatestSetVersion(string setName, bool preferSignedSets)
        {
            // Find the latest version of the named set
            var signableSets = GetSetsWithName(setName);
            // Count() and Last() each run the query again over the current collection.
            if (signableSets.Count() > 0)
            {
                if (preferSignedSets)
                {
                    // If prefer signed sets is true, then find the last signed set and use that value (or just use latest version number)
                    var latestSignedSet = signableSets.LastOrDefault(x => x.IsSigned);
                    if (latestSignedSet == null)
                    {
                        return signableSets.Last();
                    }
                    else
                    {
                        return latestSignedSet;
                    }
                }
                else
                {
                    // If prefer signed sets isn't true, just pick the last set in the collection - which has the highest version number
                    return signableSets.Last();
                }
            }
            return null;
        }

        /// <summary>
        /// Set current version of all sets on this information item to the highest available version. If preferSignedSets
        /// is true, pick the highest available signed version even if there are more unsigned versions. If no signed versions
        /// of a set exist, just pick the highest numbered version.
        /// </summary>
        /// <param name="preferSignedSets"></param>
        public void ChangeAllSetVersionsToMostRecent(bool preferSignedSets)
        {
            // GetAllSetNames returns each name once, so every named set is switched at most once
            // per call.
            foreach (var setName in GetAllSetNames())
            {
                ChangeCurrentSetVersionToMostRecent(setName, preferSignedSets);
            }
        }

        #region Simple Display Name / Filter String Methods

        /// <summary>
        /// Read-only property containing the string that should have the properties
        /// of this information item substituted in to form its display name.
        /// </summary>
        public string SimpleDisplayString
        {
            get
            {
                return GetSimpleDisplayString();
            }
        }

        /// <summary>
        /// Read-only property containing the string that should have the properties
        /// of this information item substituted in to form its filter string.
        /// </summary>
        public string SimpleFilterString
        {
            get
            {
                return GetSimpleFilterString();
            }
        }

        #endregion 

        #region Signable set session methods


        /// <summary>
        /// Set whether each signable set has been active during this session.
        /// </summary>
        public void ResetSessionForSets()
        {
            ResetSessionForSets(false);
        }

        /// <summary>
        /// Set whether each signable set has been active during this session.
        /// </summary>
        public void ResetSessionForSets(bool unsignedSetsOnly)
        {
            foreach (var set in signableSets)
            {
                if (!unsignedSetsOnly || !set.IsSigned)
                {
                    set.ResetSession();
                }
            }
        }

        #endregion 

        #region Descendant methods ..

        /// <summary>
        /// Return whether this information item has the passed information item as a parent,
        /// directly or indirectly.
        /// </summary>
        /// <param name="potentialAncestorItem"></param>
        /// <returns></returns>
        public bool IsDescendantOf(IInformationItem potentialAncestorItem)
        {
            // Requires this item to have a parent, so a root item is never a descendant of
            // anything, not even itself.
            var isDescendant = false;
            if ((potentialAncestorItem != null) && (Parent != null))
            {
                if (this == potentialAncestorItem)
                {
                    isDescendant = true;
                }
                else if (Parent == potentialAncestorItem)
                {
                    isDescendant = true;
                }
                else
                {
                    // Check whether the parent item is a descendant
                    isDescendant = Parent.IsDescendantOf(potentialAncestorItem);
                }
            }

            return isDescendant;
        }

        #endregion Descendant methods ..
    
        #region Private methods
        /// <summary>
        /// Display name string is the pattern in 'SimpleDisplayNamePattern', but with any parameters substituted in. 
        /// The parameters are defined by 'SimpleDisplayNameParams'. 
        /// </summary>
        private string GetSimpleDisplayString()
        {
            if (ItemType != null)
            {
                var itemType = ItemType;

                // The associated-user pattern is used only when both the pattern and its params
                // are set and the current user is linked to this item. Otherwise the plain pattern
                // is used, and with neither the Guid text is returned.
                if (!string.IsNullOrEmpty(itemType.SimpleDisplayNamePatternWhenAssociatedWithUser)
                    && itemType.SimpleDisplayNameParamsWhenAssociatedWithUser != null 
                    && HasAssociatedUser(InformationManager.GetInstance().Authoriser.User.Guid))
                {
                    return ReplacePlaceholdersInDisplayNamePattern(itemType.SimpleDisplayNamePatternWhenAssociatedWithUser,
                        itemType.SimpleDisplayNameParamsWhenAssociatedWithUser);
                }
                else if (!string.IsNullOrEmpty(itemType.SimpleDisplayNamePattern)
                    && itemType.SimpleDisplayNameParams != null)
                {
                    return ReplacePlaceholdersInDisplayNamePattern(itemType.SimpleDisplayNamePattern,
                        itemType.SimpleDisplayNameParams);
                }
                else
                {
                    return Guid.ToString();
                }
            }
            return Guid.ToString();
        }

        private string GetSimpleFilterString()
        {
            if (ItemType != null)
            {
                if (!string.IsNullOrEmpty(itemType.SimpleFilterPatternWhenAssociatedWithUser)
                    && itemType.SimpleFilterParamsWhenAssociatedWithUser != null 
                    && HasAssociatedUser(InformationManager.GetInstance().Authoriser.User.Guid))
                {
                    return ReplacePlaceholdersInDisplayNamePattern(itemType.SimpleFilterPatternWhenAssociatedWithUser,
                        itemType.SimpleFilterParamsWhenAssociatedWithUser);
                }
                if (!string.IsNullOrEmpty(itemType.SimpleFilterPattern)
                    && itemType.SimpleFilterParams != null)
                {
                    return ReplacePlaceholdersInDisplayNamePattern(itemType.SimpleFilterPattern,
                        itemType.SimpleFilterParams);
                }
                // With no usable filter pattern the filter string is empty, whereas the display
                // string falls back to the Guid.
                return "";
            }
            return "";
        }

        /// <summary>
        /// Simple display name strings may contain arguments, defined by simple string index values 
        /// separated by spaces. These need to be substituted by values of given names in the object.
        /// </summary>
        private void CheckSimpleStringsForPropertyMatch(IItemProperty itemProperty)
        {
            // Raises at most one notification for each of the two strings per property change,
            // even when the property appears in both param lists.
            var type = ItemType;

            if (type.SimpleDisplayNameParams != null 
                && type.SimpleDisplayNameParams.Contains(itemProperty.Name))
            {
                OnPropertyChanged("SimpleDisplayString");
            }
            else if (type.SimpleDisplayNameParamsWhenAssociatedWithUser != null
                && type.SimpleDisplayNameParamsWhenAssociatedWithUser.Contains(itemProperty.Name))
            {
                OnPropertyChanged("SimpleDisplayString");
            }

            if (type.SimpleFilterParams != null
                && type.SimpleFilterParams.Contains(itemProperty.Name))
            {
                OnPropertyChanged("SimpleFilterString");
                return;
            }
            else if (type.SimpleFilterParamsWhenAssociatedWithUser != null
                && type.SimpleFilterParamsWhenAssociatedWithUser.Contains(itemProperty.Name))
            {
                OnPropertyChanged("SimpleFilterString");
            }
        }

        private string ReplacePlaceholdersInDisplayNamePattern(string displayNamePattern, string[] patternParams)
        {
            // Placeholders are 1-based and follow the order of the params. With params
            // ["ID","Surname"] and pattern "%1% - %2%", the result is "W1 - Smith".
            var paramIndex = 1;
            foreach (var patParam in patternParams)
            {
                var replacePlaceholder = "%" + paramIndex + "%";
                var val = "";
                // "ID" and "GUID" name the item's own members. Any other name is read as a
                // property, and a null value becomes an empty string.
                if (patParam == "ID")
                {
                    val = ID;
                }
                else if (patParam == "GUID")
                {
                    val = Guid.ToString();
                }
                else
                {

                    var givenValue = GetValue(patParam);
                    if (givenValue != null)
                    {
                        val = givenValue.ToString();
                    }
                }
                // Every occurrence of a placeholder is replaced. Placeholders with no matching
                // param are left in the text.
                displayNamePattern = displayNamePattern.Replace(replacePlaceholder, val);

                paramIndex++;
            }
            return displayNamePattern;
        }

        private List<string> GetAllSetNames()
        {
            var foundSetNames = new List<string>();

            foreach (var set in SignableSets)
            {
                if ((set != null) && (!foundSetNames.Contains(set.ID)))
                {
                    foundSetNames.Add(set.ID);
                }
            }
            return foundSetNames;
        }

        #endregion

        #region Overrides for properties that require a delay for population

        /// <summary>
        /// Determine whether a given property value is available for reuse.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override bool ValueExists(string propertyName)
        {
            LastAccess = Environment.TickCount;
            EnsurePropertiesArePopulated();
            return base.ValueExists(propertyName);
        }

        /// <summary>
        /// Get the value of a particular property out of the collection of known property values.
        /// Note, if property doesn't exist, it will throw an exception. Call ValueExists first, or
        /// override, if that is not the desired result.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override object GetValue(string propertyName)
        {
            LastAccess = Environment.TickCount;
            EnsurePropertiesArePopulated();
            return base.GetValue(propertyName);
        }

        /// <summary>
        /// Attempt to get the value of a particular property, returning the supplied default value if it doesn't already
        /// exist in the collection of known property values.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public override object GetValue(string propertyName, object defaultValue)
        {
            LastAccess = Environment.TickCount;
            EnsurePropertiesArePopulated();
            return base.GetValue(propertyName, defaultValue);
        }

        /// <summary>
        /// Adds the identified property value to this element. If this property value had already been set, then it replaces
        /// the old value.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public override bool SetValue(string propertyName, object value)
        {
            LastAccess = Environment.TickCount;

            EnsurePropertiesArePopulated();
            return base.SetValue(propertyName, value);
        }

        /// <summary>
        /// Override HandlePropertyValueChanged to check for simple display / filter string placeholders
        /// </summary>
        /// <param name="itemProperty"></param>
        protected override void HandlePropertyValueChanged(IItemProperty itemProperty)
        {
            base.HandlePropertyValueChanged(itemProperty);
            CheckSimpleStringsForPropertyMatch(itemProperty);
        }

        /// <summary>
        /// Ensures properties are populated from database, ignoring suppression requests
        /// </summary>
        public void EnsurePropertiesArePopulated()
        {
            EnsurePropertiesArePopulated(false, false);
        }

        /// <summary>
        /// Ensures properties are populated from database
        /// </summary>
        public void EnsurePropertiesArePopulated(bool overridePopulationRequestSuppression, bool getItemStubsOnly = false)
        {
            // We have a non-recursive implementation because if PropertiesPopulated is false for a subitem that has a subitem where PropertiesPopulated is also false,
            // we get in to an infinite loop, because the subitem's ensure properties are populated method will call itself when its sub items are populated. So
            // we just get the root item, and upwards, and call ensure properties are populated on each item before we go down through each subitem with the same
            // method, in particular managing the suppress population requests logic.
            if (!PropertiesPopulated || !SubItemsPopulated)
            {
                if (!SuppressPopulationRequests)
                {
                    SuppressPopulationRequests = true;
                    try
                    {

                    // Other things like virtual parameters might need to handle property 
                    // population - it is not limited to database read operations.
                    var args = new RequestPopulationEventArgs(this);
                    args.PopulateProperties = !PropertiesPopulated;
                    args.PopulateSubitems = !SubItemsPopulated;
                    // With getItemStubsOnly set, sub-items are loaded without their properties.
                    args.PopulateSubItemProperties = !getItemStubsOnly; // When we e.g. get a list of episode subitems, don't need to populate all episodes immediately client side

                    OnRequestPopulation(args);

                    bool ancestorRequestsAreSuppressed;
                    var root = GetRoot(out ancestorRequestsAreSuppressed);
                    // A non-root item also asks its root to populate it, unless an ancestor is
                    // already suppressing requests on this thread.
                    // overridePopulationRequestSuppression skips that check.
                    if (root != this)
                    {
                        if (overridePopulationRequestSuppression || !ancestorRequestsAreSuppressed)
                        {
                            root.EnsurePropertiesArePopulatedForDescendant(this, getItemStubsOnly);
                        }
                    }
                    else
                    {
                        if (this.SignableSetBelongedTo != null)
                        {
                            // This is really not a good bodge. We can get stuck between population request suppression and population request
                            // failure on signed sets with no properties within, when trying to sign set, and don't know why - have to bodge this
                            // population here instead. Only seems to go wrong when we request population from the root info item.
                            SuppressPopulationRequests = false;
                            InformationManager.GetInstance().RequestPopulationForItem(this);
                        }
                    }

                    }
                    finally
                    {
                        // Reset even if a handler throws, so later population requests are not ignored.
                        SuppressPopulationRequests = false;
                    }
                }
                else
                {
                    // Do nothing, as we've asked to not request service population - e.g. getting referenced parameters list as part of an initial screen refresh
                }
            }
        }

        /// <summary>
        /// Raises RequestPopulation on this root item, but for the descendant, so that handlers
        /// attached to the root can load items they have no handler on.
        /// </summary>
        private void EnsurePropertiesArePopulatedForDescendant(InformationItem informationItem, bool getItemStubsOnly = false)
        {
            if (!informationItem.PropertiesPopulated || !informationItem.SubItemsPopulated)
            {

                var args = new RequestPopulationEventArgs(informationItem);
                args.PopulateProperties = !informationItem.PropertiesPopulated;
                args.PopulateSubitems = !informationItem.SubItemsPopulated;
                args.PopulateSubItemProperties = !getItemStubsOnly; // When we e.g. get a list of episode subitems, don't need to populate all episodes immediately client side

                OnRequestPopulation(args);
            }
        }

        /// <summary>
        /// The out flag reflects ancestors only, not this item, and the walk stops at the first
        /// item whose Parent is null. The cast returns null if that root is not an InformationItem.
        /// </summary>
        private InformationItem GetRoot(out bool ancestorItemIsSuppressingRequests)
        {
            ancestorItemIsSuppressingRequests = false;
            var currentItem = this as IInformationItem;
            while (currentItem.Parent != null)
            {
                currentItem = currentItem.Parent;
                ancestorItemIsSuppressingRequests = ancestorItemIsSuppressingRequests || currentItem.SuppressPopulationRequests;
            }
            return currentItem as InformationItem;
        }

        /// <summary>
        /// Whether population requests for this information item or ancestors of this item (e.g. to load subitem properties) are suppressed.
        /// NB - This returns true if the requests are suppressed on the root item (i.e. not as a result of population requests being specifically
        /// suppressed on this object only).
        /// </summary>
        public bool SuppressPopulationRequests
        {
            get
            {
                // We suppress population requests on a per-thread basis, because otherwise, if we're switching search screens while the query is
                // being performed out-of-thread, and switch back the the search screen before those results return, then the populations requests that
                // are supposed to be there have incorrectly been suppressed.
                if (Thread.CurrentThread.IsBackground)
                {
                    return suppressPopulationRequestsBackgroundThread;
                }
                else
                {
                    return suppressPopulationRequestsForegroundThread;
                }
            }
            set
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    suppressPopulationRequestsBackgroundThread = value;
                }
                else
                {
                    suppressPopulationRequestsForegroundThread = value;
                }
            }
        }

        /// <summary>
        /// Whether property population requests should include population of properties that are considered 'large'. If
        /// SuppressPopulationRequests is true, this flag has no effect, as all property population is suspended.
        /// </summary>
        public bool AllowLargePropertyPopulation { get; set; }

        /// <summary>
        /// Whether the information item has had its 'large' properties actually populated from the database - e.g.
        /// client side we might have a file download parameter of 1GB for an information item that hasn't been populated
        /// from the database yet, so we just want to show that it has a file download, but wait until we populate this item's
        /// properties before we begin downloading anything to the client.
        /// </summary>
        public bool LargePropertiesPopulated { get; set; }

        /// <summary>
        /// Whether the information item has had its properties - except for 'large' properties - actually populated from the database.
        /// (which happens before we show UI content for that property), such as information item type, last access time, etc.
        /// </summary>
        public bool PropertiesPopulated
        {
            get { return propertiesPopulated; }
            set
            {
                if (propertiesPopulated != value)
                {
                    propertiesPopulated = value;
                }

                // Currently don't distinguish between populating large properties along with the normal ones
                if (AllowLargePropertyPopulation)
                {
                    LargePropertiesPopulated = value;
                }
                else
                {
                    LargePropertiesPopulated = false;
                }
            }
        }

        /// <summary>
        /// Whether the information item has had its subitems actually populated from the database
        /// </summary>
        public bool SubItemsPopulated
        {
            get { return subItemsPopulated; }
            set
            {
                if (subItemsPopulated != value)
                {
                    subItemsPopulated = value;
                }
            }
        }



        #endregion

        #region Associated users

        protected virtual IDictionary<Guid, IAssociatedUser> AssociatedUsers
        {
            get { return associatedUsers; }
            set { associatedUsers = value; }
        }

        public IEnumerable<Guid> AssociatedUserGuids
        {
            get
            {
                IList<Guid> associatedUserGuidList = new List<Guid>();
                foreach (var associatedUser in AssociatedUsers.Values)
                {
                    if (!associatedUser.IsDeleted)
                    {
                        associatedUserGuidList.Add(associatedUser.UserGuid);
                    }
                }

                return associatedUserGuidList;
            }
        }

        public IEnumerable<IAssociatedUser> AssociatedUsersList
        {
            get
            {
                IList<IAssociatedUser> associatedUsersList = new List<IAssociatedUser>();
                foreach (var associatedUser in AssociatedUsers.Values)
                {
                    associatedUsersList.Add(associatedUser);
                }

                return associatedUsersList;
            }
        }
        #endregion

        #region Ancestor cast helpers

        /// <summary>
        /// Find the first ancestor information item with the given information item type name, and cast it to
        /// type T. If no appropriate item is found, null is returned.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public IInformationItem FindAncestorOfType(string itemTypeName)
        {
            // Returns null when the type name is unknown to the type provider.
            var targetItemType = InformationManager.GetInstance().InformationTypeProvider.GetInformationItemType(itemTypeName);
            if (targetItemType != null)
            {
                return FindAncestorOfType(targetItemType);
            }
            return null;
        }

        /// <summary>
        /// Find an ancestor information item with the given information item type name, and cast it to
        /// type T. If no appropriate item is found, null is returned.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindAncestorsOfType(string itemTypeName)
        {
            var targetItemType = InformationManager.GetInstance().InformationTypeProvider.GetInformationItemType(itemTypeName);
            if (targetItemType != null)
            {
                return FindAncestorsOfType(targetItemType);
            }
            return null;
        }

        /// <summary>
        /// Find the first ancestor information item with the given information item type, and cast it to
        /// type T. If no appropriate item is found, null is returned.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public IInformationItem FindAncestorOfType(IInformationItemType targetItemType)
        {
            // Searches from the parent upward, nearest first, and matches by type reference.
            IInformationItem result = null;
            if (Parent != null)
            {
                // Found the target ancestor?
                if (Parent.ItemType == targetItemType)
                {
                    return (Parent);
                }
                else
                {
                    // ..otherwise try to find the target ancestor recursively, cast the return type
                    return (parent.FindAncestorOfType(targetItemType));
                }
            }
            return result;
        }

        /// <summary>
        /// Find all ancestor information items with the given information item type, and cast them to
        /// type T. If no appropriate item is found, null is returned.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public IList<IInformationItem> FindAncestorsOfType(IInformationItemType targetItemType)
        {
            // Collects matches nearest first. When nothing matches, the list is empty rather than
            // null.
            var result = new List<IInformationItem>();
            if (Parent != null)
            {
                // Found the target ancestor?
                if (Parent.ItemType == targetItemType)
                {
                    result.Add(Parent);
                }

                // Get the tail of the list
                result.AddRange(parent.FindAncestorsOfType(targetItemType));
            }
            return result;
        }
        #endregion

        #region Engagements

        public virtual bool AllowRefreshNotifications
        {
            get
            {

                // To check whether a refresh on a particular item is allowed, check if this item is engaged,
                // and if the parent is engaged to, as well as all sub items.
                var result = AllowRefreshNotificationsLocally;
                if (result)
                {
                    if (SubItems != null)
                    {
                        if (SubItems.Values.FirstOrDefault(x => x.AllowRefreshNotifications == false) != null)
                        {
                            result = false;
                        }
                    }
                }
                if (result)
                {
                    var parent = this.Parent;
                    while (parent != null)
                    {
                        if (parent.AllowRefreshNotificationsLocally == false)
                        {
                            result = false;
                            break;
                        }
                        parent = parent.Parent;
                    }
                }

                return result;
            }

        }

        public virtual bool AllowRefreshNotificationsLocally
        {
            get
            {
                var result = true;

                // A single engagement with AllowRefreshNotifications false is enough to block
                // refreshes.
                if (Engagements.Values.FirstOrDefault(x => x.AllowRefreshNotifications==false) != null)
                {
                    result = false;
                }
                
                return result;
            }
        }

        public bool IsEngaged
        {
            get { return !AllowRefreshNotifications; }
        }

        public bool IsEngagedLocally
        {
            get
            {
                return !AllowRefreshNotificationsLocally;
            }
        }

        public IEngagement Engage(Guid sourceGuid)
        {
            // Engagements created here always block refreshes.
            var engagement = new Engagement {SourceGUID = sourceGuid, AllowRefreshNotifications = false};
            Engage(engagement);
            return engagement;
        }

        public void Engage(IEngagement engagement)
        {
            if (engagement != null)
            {
                // Keyed by source: engaging again from the same source replaces the earlier
                // engagement instead of adding a second one.
                Engagements[engagement.SourceGUID] = engagement;
                OnPropertyChanged("IsEngagedLocally");
                
            }
        }

        public void Disengage(IEngagement engagement)
        {
            if ((engagement != null) && (Engagements.ContainsKey(engagement.SourceGUID)))
            {
                Engagements.Remove(engagement.SourceGUID);
                OnPropertyChanged("IsEngagedLocally");
            }
        }

        public void Disengage(Guid sourceGuid)
        {
            if (Engagements.ContainsKey(sourceGuid))
            {
                Engagements.Remove(sourceGuid);
                OnPropertyChanged("IsEngagedLocally");
            }
        }

        public void DisengageAll()
        {
            Engagements.Clear();
        }

        public IDictionary<Guid, IEngagement> Engagements { get; protected set; }

        #endregion

        #region Associated user list management


        public IAssociatedUser AddAssociatedUser(Guid guid)
        {
            IAssociatedUser association;
            // Re-adding a known user reuses the existing association and clears its deleted flag,
            // so each user Guid has at most one entry and one handler subscription.
            if (associatedUsers.ContainsKey(guid))
            {
                association = associatedUsers[guid];
                if (association.IsDeleted)
                {
                    // User has previously been deleted prior to re-adding
                    // This object has the potential to become 'dirty' even if we add a previously deleted user back again, unless we re-populate that list
                    // from the database when creating a new set
                    association.IsDeleted = false;
                }
            }
            else
            {
                association = new AssociatedUser(guid);
                association.PropertyChanged += association_PropertyChanged;
                associatedUsers.Add(guid, association);
            }

            return association;
        }

        public void DeleteAssociatedUser(Guid guid)
        {
            if (associatedUsers.ContainsKey(guid))
            {
                // Only marks the association deleted. It is removed on AcceptLocalChanges and
                // still counts for HasAssociatedUser until then.
                associatedUsers[guid].IsDeleted = true;
            }
        }

        void association_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the association's IsLocallyDirty also raises IsDirty here, because this
            // item's dirty state includes its associations.
            if (e.PropertyName == "IsLocallyDirty")
            {
                // Notify that IsLocallyDirty property and IsDirty properties have changed
                // NB - IsDirty will generally also change whenever IsLocallyDirty is notified, but managed here.
                OnPropertyChanged("IsLocallyDirty");
                OnPropertyChanged("IsDirty");
            }
            else if (e.PropertyName == "IsDirty")
            {
                OnPropertyChanged("IsDirty");
            }
        }

        public bool HasAssociatedUser(Guid guid)
        {
            return associatedUsers.ContainsKey(guid);
        }

        #endregion

        protected virtual void OnRequestPopulation(RequestPopulationEventArgs eventArgs)
        {
            // The handler is copied to a local first, so an unsubscribe from another thread
            // between the null check and the call cannot cause a null dereference.
            var handler = RequestPopulation;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises CurrentSetChanged - the event arguments indicate if this change represents the initial
        /// setting of a set version for user experience purposes ('features').
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnCurrentSetChanged(SetChangedEventArgs eventArgs)
        {
            var handler = CurrentSetChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        public event EventHandler<RequestPopulationEventArgs> RequestPopulation;
        public event EventHandler<SetChangedEventArgs> CurrentSetChanged;

        private string originalID;
        private string id;
        private Guid guid;
        private IInformationItemType itemType;
        private IInformationItem parent;
        private bool propertiesPopulated;
        private bool subItemsPopulated;
        private ISignableSet signableSetBelongedTo;
        private IDictionary<Guid, IAssociatedUser> associatedUsers = new Dictionary<Guid, IAssociatedUser>();
        private ObservableCollection<ISignableSet> signableSets = new ObservableCollection<ISignableSet>();
        private bool suppressPopulationRequestsBackgroundThread;
        private bool suppressPopulationRequestsForegroundThread;
    }
}
