/*
 * Creates task list items and their state records, and rebuilds them from stored information
 * items. New items get a fresh Guid and an initial state whose user and assignee come from an
 * authoriser, while later states copy fields from the previous one. Loading copies public
 * properties by name from the stored item, then uses the shared InformationManager to mark items
 * whose owner is gone, refresh the owner id from the nearest job, attach stored states and flag
 * checklist completion. InformationManager must be set before loading.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public class ObTaskListItemBuilder
    {
        /// <summary>
        /// Shared by all callers; used when a loaded item has no stored states and a default state
        /// must be built.
        /// </summary>
        public static IOBAuth Authoriser { get; set; }
        /// <summary>
        /// Shared lookup for owners, checklist items and stored user details while loading, and
        /// handed to the loader before saving.
        /// </summary>
        public static IInformationManager InformationManager { get; set; }

        /// <summary>
        /// A new item starts with one state built without a previous state, so its user and
        /// assignee come from authoriser and it is due one day ahead.
        /// </summary>
        public static IObTasklistItem NewObTasklistItem(IOBAuth authoriser)
        {
            ObTasklistItem tasklistItem = new ObTasklistItem(Guid.NewGuid());
            IObTasklistItemState state = NewObTasklistItemState(null, authoriser);
            ((IObTasklistItem)tasklistItem).AddState(state);

            return tasklistItem;
        }

        public static IObTasklistItemState NewObTasklistItemState(IObTasklistItemState oldState, IOBAuth authoriser)
        {
            return NewStateItem(oldState, authoriser);
        }

        public static IObTasklistItemState NewObTasklistItemState(IObTasklistItemState oldState)
        {
            return NewStateItem(oldState, null);
        }

        /// <summary>
        /// Registers InformationManager with the loader first, then attaches the loader's converted
        /// container under the task list root; a null result adds nothing.
        /// </summary>
        public static void SaveObTasklistItem(IObTasklistItem taskListItem, IInformationItem activeSite)
        {
            // Make sure we have a reference to the information manager.
            OBTasklistLoader.InitializeInformationManager(InformationManager);

            IInformationItem itemCont = OBTasklistLoader.TaskListRootItem();
            IInformationItem stateItemCont = OBTasklistLoader.SaveTasklistItem(taskListItem, null);

            if (stateItemCont != null)
            {
                ((IInformationItemContainer)itemCont).AddItem(stateItemCont);
            }
        }

        /// <summary>
        /// Rebuilds an item under the stored item's Guid; returns null when its owner is deleted
        /// or, with an owner Guid set, cannot be found.
        /// </summary>
        public static IObTasklistItem LoadTasklistItemFromInfoItem(IInformationItem tasklistItemInfoItem)
        {
            // Create new task item with guid of InfoItem.
            IObTasklistItem newTasklistItem = new ObTasklistItem(tasklistItemInfoItem.Guid);

            // Stored values are copied only when non-null, so constructor defaults survive for
            // absent properties.
            List<PropertyInfo> piList = newTasklistItem.ListProperties();
            foreach (PropertyInfo pi in piList)
            {
                object piValue = ((IPropertiesCollection)tasklistItemInfoItem).GetValue(pi.Name);
                if (piValue != null)
                {
                    newTasklistItem.SetPropertyValue(pi.Name, piValue);
                }
            }

            IInformationItem deletedFind = InformationManager.GetItem(newTasklistItem.OwnerGuid);

            TaskItemOwnerIsDeleted(newTasklistItem, deletedFind);

            // Only bother if the owner object hasn't been deleted.
            if (!newTasklistItem.IsDeleted)
            {
                TaskItemUpdateId(newTasklistItem, deletedFind);

                // Each TasklistItemStateType sub-item becomes a state; a null search result yields
                // a single default state from the shared Authoriser instead.
                IList<IInformationItem> stateItems = ((IInformationItemContainer)tasklistItemInfoItem).FindMatchingItems(null, "TasklistItemStateType", false);

                if (stateItems != null)
                {
                    AddStateItems(newTasklistItem, stateItems);
                }
                else
                {
                    IObTasklistItemState state = NewObTasklistItemState(null, Authoriser);
                    newTasklistItem.AddState(state);
                }

                // Runs after the states are added because it may set Done on CurrentState.
                TaskItemOwnerIsDone(newTasklistItem, tasklistItemInfoItem);

                return newTasklistItem;
            }

            return null;
        }

        static void TaskItemUpdateId(IObTasklistItem newTasklistItem, IInformationItem ownerItem)
        {
            // Make sure the owner info is up to date.
            if (ownerItem != null)
            {
                newTasklistItem.OwnerId = FindJobItem(ownerItem);
                newTasklistItem.OwnerText = newTasklistItem.OwnerId;
            }
        }

        /// <summary>
        /// Walks Parent links to the nearest ancestor whose type name is job, ignoring case; e.g.
        /// an owner under a task under a Job yields that Job's ID. An owner that is itself a job,
        /// or has no job above it, yields its own ID.
        /// </summary>
        static string FindJobItem(IInformationItem ownerItem)
        {
            string retVal = ownerItem.ID;

            if (string.Compare(ownerItem.ItemTypeName, "job", StringComparison.OrdinalIgnoreCase) != 0)
            {
                IInformationItem foundItem = ownerItem.Parent;

                while (foundItem != null && string.Compare(foundItem.ItemTypeName, "job", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    foundItem = foundItem.Parent;
                }

                if (foundItem != null)
                {
                    retVal = foundItem.ID;
                }
            }

            return retVal;
        }

        /// <summary>
        /// An item without an owner Guid is never deleted; with one, a missing owner counts as
        /// deleted and a found owner passes on its own IsDeleted flag.
        /// </summary>
        static void TaskItemOwnerIsDeleted(IObTasklistItem newTasklistItem, IInformationItem ownerItem)
        {
            // Reset is deleted - it will get set if not found.
            newTasklistItem.IsDeleted = false;

            if (newTasklistItem.HasOwnerGuid)
            {
                if (ownerItem != null)
                {
                    newTasklistItem.IsDeleted = ((IDirtiable)ownerItem).IsDeleted;
                }
                else
                {
                    newTasklistItem.IsDeleted = true;
                }
            }
        }

        /// <summary>
        /// For a ChecklistItem owner, the task is marked done at the first sub-item with IsIgnored
        /// or IsConfirmed set. With no owner found, an OwnerID of Checklist enables Done instead.
        /// </summary>
        static bool TaskItemOwnerIsDone(IObTasklistItem newTasklistItem, IInformationItem tasklistItemInfoItem)
        {
            bool retVal = false;

            if (tasklistItemInfoItem != null)
            {
                IInformationItem checklistItem = InformationManager.GetItem(newTasklistItem.OwnerGuid);

                if (checklistItem != null)
                {
                    if (string.Compare(checklistItem.ItemTypeName, "ChecklistItem", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (KeyValuePair<Guid, IInformationItem> kvp in ((IInformationItemContainer)checklistItem).SubItems)
                        {
                            bool isIgnored = ((IPropertiesCollection)kvp.Value).GetValueAsBool("IsIgnored", false);
                            bool isConfirmed = ((IPropertiesCollection)kvp.Value).GetValueAsBool("IsConfirmed", false);

                            if (isIgnored || isConfirmed)
                            {
                                retVal = true;
                                newTasklistItem.CurrentState.Done = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (string.Compare(((IPropertiesCollection)tasklistItemInfoItem).GetValueAsString("OwnerID", string.Empty), "Checklist", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        newTasklistItem.EnableDone = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each state keeps its stored Guid, copies same-named properties, resolves user details
        /// from non-empty SIDs and takes OwnerGuid from ChecklistItemStateGUID, or Guid.Empty if
        /// absent.
        /// </summary>
        static void AddStateItems(IObTasklistItem newTasklistItem, IList<IInformationItem> tasklistItemStateInfoItems)
        {
            // Look for the state item in the info item collection.
            foreach (IInformationItem stateInfoItem in tasklistItemStateInfoItems)
            {
                IObTasklistItemState newTaskItemState = new ObTasklistItemState(stateInfoItem.Guid);

                List<PropertyInfo> piList = newTaskItemState.ListProperties();
                foreach (PropertyInfo pi in piList)
                {
                    object piValue = ((IPropertiesCollection)stateInfoItem).GetValue(pi.Name);
                    if (piValue != null)
                    {
                        newTaskItemState.SetPropertyValue(pi.Name, piValue);
                    }
                }

                if (!string.IsNullOrEmpty(newTaskItemState.AssignedToUserSID))
                {
                    newTaskItemState.AssignedToUser = InformationManager.GetStoredUserDetails(newTaskItemState.AssignedToUserSID);
                };

                if (!string.IsNullOrEmpty(newTaskItemState.UserSID))
                {
                    newTaskItemState.User = InformationManager.GetStoredUserDetails(newTaskItemState.UserSID);
                };

                Guid stateOwnerGuid = ((IPropertiesCollection)stateInfoItem).GetValueAsGuid("ChecklistItemStateGUID", Guid.Empty);
                newTaskItemState.OwnerGuid = stateOwnerGuid;

                newTasklistItem.AddState(newTaskItemState);
            }
        }

        /// <summary>
        /// A follow-on state copies user, Cancelled, Done, DueDate and assignee from oldState; a
        /// first state takes user and assignee from authoriser. Both get a new Guid and the current
        /// time as StateDate.
        /// </summary>
        static IObTasklistItemState NewStateItem(IObTasklistItemState oldState, IOBAuth authoriser)
        {
            IObTasklistItemState item = new ObTasklistItemState(Guid.NewGuid());

            if (oldState != null)
            {
                item.User = oldState.User;
            }
            else
            {
                item.User = authoriser.User;
            }

            item.StateDate = DateTime.Now;

            if (oldState != null)
            {
                item.Cancelled = oldState.Cancelled;
                item.Done = oldState.Done;
                item.DueDate = oldState.DueDate;
                item.AssignedToUser = oldState.AssignedToUser;
            }
            else
            {
                item.AssignedToUser = authoriser.User;
                item.DueDate = DateTime.Now.AddDays(1);
            }

            return item;
        }
    }
}
