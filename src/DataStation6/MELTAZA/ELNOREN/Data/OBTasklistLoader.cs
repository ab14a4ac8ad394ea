using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Tools;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class OBTasklistLoader : IOBTasklistLoader
    {
        /// <summary>
        /// These two are static, so every loader instance and the static helpers share them.
        /// Constructing a loader with an information manager replaces the one used everywhere.
        /// </summary>
        static public MELTAZA.ELNOREN.Tools.IOBAuth Authoriser { get; set; }
        static public IInformationManager InformationManager { get; set; }

        /// <summary>
        /// Starts with an empty item map. The load and save methods below do not read or fill it.
        /// </summary>
        public OBTasklistLoader()
        {
            TaskListItems = new Dictionary<Guid, IObTasklistItem>();
        }

        /// <summary>
        /// Chains to the default constructor so TaskListItems is never null, then overwrites the
        /// shared static InformationManager.
        /// </summary>
        public OBTasklistLoader(IInformationManager informationManager) : this()
        {
            InformationManager = informationManager;
        }

        public Dictionary<Guid, IObTasklistItem> TaskListItems { get; set; }

        /// <summary>
        /// Returns null if the tasklist root is missing, it has no task items, or no item has this
        /// Guid. It does not create the root.
        /// </summary>
        static public IObTasklistItem LoadTaskListItemFromGuid(Guid itemGuid)
        {
            // Teach the builder how to get information
            ObTaskListItemBuilder.InformationManager = InformationManager;
            // The builder keeps its own static references, so they are set again before each build
            // in case they were changed since the last one.
            ObTaskListItemBuilder.Authoriser = Authoriser;

            IInformationItem root = InformationManager.SiteRootItem;            
            IObTasklistItem item = null;
            
            IInformationItem tasklistParent = root.GetItemByPath("TasklistType:ObTasklist");
            if (tasklistParent != null)
            {
                // Children must be populated before searching. Otherwise FindMatchingItems could
                // miss items that exist in the store.
                if (!tasklistParent.SubItemsPopulated) InformationManager.RequestPopulationForItem(tasklistParent); 
                
                IList<IInformationItem> items = tasklistParent.FindMatchingItems(null, "TasklistItemType", false);
                
                if (items != null && items.Count > 0)
                {
                    //child nodes may not be the same list instances, so use the list now, not
                    //what's in the cache
                    IInformationItem temp = items.ToList().Find(p=>p.Guid == itemGuid);
                    if (temp != null)
                    {
                        //make sure everything is loaded
                        if (!temp.SubItemsPopulated || !temp.PropertiesPopulated)
                            InformationManager.RequestPopulationForItem(temp);

                        // Population is requested first so the builder sees every property and
                        // state sub item.
                        item = ObTaskListItemBuilder.LoadTasklistItemFromInfoItem(temp);
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Given the information Items of Type TasklistType builds taskLists
        /// </summary>
        /// <param name="tasklistInfoItem"></param>
        /// <returns></returns>
        public IObTaskList LoadTasklistFromInformationItem(IInformationItem tasklistInfoItem)
        {
            return LoadTasklistFromInformationItem(null, tasklistInfoItem);
        }

        /// <summary>
        /// Given the information Items of Type TasklistType populates taskList
        /// </summary>
        /// <param name="tasklist"></param>
        /// <param name="tasklistInfoItem"></param>
        /// <returns></returns>
        public IObTaskList LoadTasklistFromInformationItem(IObTaskList tasklist, IInformationItem tasklistInfoItem)
        {
            // Dictionary of the task list items we will construct (for special processing later)
            Dictionary<Guid, IObTasklistItem> loadedTasklistItems = new Dictionary<Guid, IObTasklistItem>();
            
            // Dictionary of any other task list items we have been asked to process, regardless whether
            // we create and return a new task list instance or augment an existing one.
            Dictionary<Guid, IObTasklistItem> initialLoadedTasklistItems = new Dictionary<Guid, IObTasklistItem>();

            // With no list passed in, a new list is built. Otherwise the given list is augmented
            // in place and returned.
            if(tasklist == null)
            {
                tasklist = new ObTaskList();
                OBLogger.WriteOBLog("TaskList - LoadTasklistFromInformationItem", "New ObTaskList created");
            }
            else
            {
                // Add the items we were asked to process
                foreach (IObTasklistItem item in tasklist)
                {
                    // Both maps are keyed by Guid. Two items in the passed-in list with the same
                    // Guid make Add throw an ArgumentException.
                    loadedTasklistItems.Add(item.Guid, item);
                    // Keeps the original Guids apart, because loadedTasklistItems grows during the
                    // search and no longer tells old from new.
                    initialLoadedTasklistItems.Add(item.Guid, item);
                }
            }
            
            // Load or update the task list with items from the information item
            FindTaskListItems(tasklistInfoItem, loadedTasklistItems);

            // Only items not in the passed-in list are added. Items already there keep their
            // instances and are not reloaded from the store.
            UpdateTaskList(tasklist, loadedTasklistItems, initialLoadedTasklistItems);
            
            return tasklist;            
        }

        // Add items that are not in the task list to the task list
        private void UpdateTaskList(IObTaskList tasklist, Dictionary<Guid, IObTasklistItem> loadedTasklistItems, Dictionary<Guid, IObTasklistItem> initialLoadedTasklistItems)
        {
            // All of the task list items that we built off the information item
            foreach(IObTasklistItem item in loadedTasklistItems.Values)
            {
                // If they weren't part of the task list we were asked to populate
                if(!initialLoadedTasklistItems.ContainsKey(item.Guid))
                {
                    // Skipping the Guids from the original list avoids adding the same item twice.
                    tasklist.AddItem(item);     // Add it
                }
            }
        }
        
        // Add task list items to the loadedTasklistItems dictionary
        private void FindTaskListItems(IInformationItem tasklistInfoItem, Dictionary<Guid, IObTasklistItem> loadedTasklistItems)
        {
            // The final false is passed through unchanged. DeleteTaskListItem passes true for the
            // same search.
            foreach (IInformationItem item in tasklistInfoItem.FindMatchingItems(null, "TasklistItemType",false))
            {
                LoadTasklistItemFromInfoItem(loadedTasklistItems, item);
            }
        }

        /// <summary>
        /// Saves changes to a taskList into the information item.  
        /// Not synchronised - only one TaskListItemInfoItem is passed in and filled out, meaning that this function
        /// must be called reencountering all Taskobjects in the Project..
        /// </summary>
        /// <param name="taskList"></param>
        /// <param name="tasklistInfoItem"></param>
        public void SaveTasklistToInformationItem(IObTaskList taskList, IInformationItem tasklistInfoItem)
        {
            // The existing task items are fetched once, before the loop. Matching is by Guid only,
            // so an item keeps its store entry across saves.
            var existingTasks = ((IInformationItemContainer)tasklistInfoItem).FindMatchingItems(null, "TasklistItemType", false);

            foreach (IObTasklistItem tasklistItem in taskList)
            {
                bool isNewTask = false;
                // No stored item with this Guid means the task is new and its info item must be
                // attached to the tasklist after it is built.
                var existingInfoTaskItem = existingTasks.FirstOrDefault(x => x.Guid == tasklistItem.Guid);
                if (existingInfoTaskItem == null)
                    isNewTask = true;

                var newTaskItemInfoItem = SaveTasklistItem(tasklistItem, existingInfoTaskItem);
                if (isNewTask)
                    ((IInformationItemContainer)tasklistInfoItem).AddItem(newTaskItemInfoItem);
            }
        }
        
        /// <summary>
        /// Finds and returns the Root tasklist information Item.  If one doesn't exist creates one
        /// </summary>
        /// <returns></returns>
        public static IInformationItem TaskListRootItem()
        {
            // Unlike LoadTaskListItemFromGuid, this creates the root when the path lookup finds
            // nothing. Callers therefore get null only if AddItem returns null.
            IInformationItem root = InformationManager.SiteRootItem;            
            
            IInformationItem tasklistRootItem = root.GetItemByPath("TasklistType:ObTasklist");

            if(tasklistRootItem == null) 
            {
                // A freshly added root is not sent for population. An existing one is populated on
                // every call.
                tasklistRootItem = InformationManager.AddItem(root, "ObTaskList", "TasklistType");   
            }
            else
            {
                InformationManager.RequestPopulationForItem(tasklistRootItem); 
            }
           
            return tasklistRootItem;
        }

        /// <summary>
        /// The root item needs to know about the structure of the information hierarchy.  Really this
        /// can go in a separate function, but it has to go somewhere, and this meets the current
        /// desire to have the object module dependent
        /// </summary>
        /// <param name="im"></param>
        public static void InitializeInformationManager(IInformationManager im)
        {
            InformationManager = im;

            // Each type is registered only when absent, so calling this more than once does not
            // register it twice.
            if (im.InformationTypeProvider.GetInformationItemType("TasklistType") == null)
                im.InformationTypeProvider.AddInformationItemType(new Guid("A4842D0A-18B0-456C-BCDA-D09D9D954016"), "TasklistType");

            IInformationItemType itemType = im.InformationTypeProvider.GetInformationItemType("TasklistItemType");
            if (itemType == null)
                itemType = im.InformationTypeProvider.AddInformationItemType(new Guid("13DEE7EA-EFEC-4384-A940-0F320F8A7201"), "TasklistItemType");

            ((IPropertiesCollection)itemType).SetValue("IsSynchronisable", true);

            if (im.InformationTypeProvider.GetInformationItemType("TasklistItemStateType") == null)
                im.InformationTypeProvider.AddInformationItemType(new Guid("262DD54A-D3C4-486E-AAE0-34013FCE2D7B"), "TasklistItemStateType");
        }

        

        /// <summary>
        /// Converts a taskListItem to an informationItem for into the project information traversable structuer
        /// </summary>
        /// <param name="tasklistItem"></param>        
        /// <param name="existingTasklistItemInfoItem"></param>
        /// <returns></returns>
        static public IInformationItem SaveTasklistItem(IObTasklistItem tasklistItem, IInformationItem existingTasklistItemInfoItem)
        {
            IInformationItem item;

            // A new info item takes the task's Guid. The next save can then find it in
            // existingTasks instead of creating a duplicate.
            if (existingTasklistItemInfoItem == null)
            {
                item = InformationManager.CreateNewItem("ObTasklistItem", "TasklistItemType");
                // The Guid is set before properties and the Metadata child are added, so the item
                // is identified by the task's Guid from the start.
                item.Guid = tasklistItem.Guid;
                
                SetPropertyValuesOfTasklistInfoItem(tasklistItem, item);
                //add metadata item
                InformationManager.AddItem(item, "Metadata", "Metadata");
            }
            else
            {
                item = existingTasklistItemInfoItem;
                SetPropertyValuesOfTasklistInfoItem(tasklistItem, item);
            }
            
            
            // States are matched to sub items by Guid. Stored state items with no matching state
            // in OrderedStates are left in place.
            foreach (IObTasklistItemState state in tasklistItem.OrderedStates)
            {                
                IInformationItem stateItem;
                if (item.SubItems.ContainsKey(state.Guid))
                {
                    stateItem = item.SubItems[state.Guid];
                }
                else
                {
                    stateItem = InformationManager.CreateNewItem("ObTasklistItemState", "TasklistItemStateType");
                    stateItem.Guid = state.Guid;
                    ((IInformationItemContainer)item).AddItem(stateItem);                    
                }
                
                // Existing and new state items go through the same property copy, so a save always
                // rewrites every allowed state property.
                SetPropertyValuesOfTasklistItemStateInfoItem(state, stateItem);
            }

            return item;
        }

        /// <summary>
        /// Given a project informationItem of type TasklistItemType converts it into a taskListItem
        /// </summary>
        /// <param name="loadedTasklistItems"></param>
        /// <param name="tasklistItemInfoItem"></param>
        private void LoadTasklistItemFromInfoItem(Dictionary<Guid, IObTasklistItem> loadedTasklistItems, IInformationItem tasklistItemInfoItem)
        {
            if (tasklistItemInfoItem != null)
            {
                // Skips Guids already present, including items from a passed-in list, so their
                // existing instances are kept and not rebuilt.
                if (!loadedTasklistItems.ContainsKey(tasklistItemInfoItem.Guid))
                {
                    // Teach the builder how to get information
                    ObTaskListItemBuilder.InformationManager = InformationManager;
                    ObTaskListItemBuilder.Authoriser = Authoriser;

                    IObTasklistItem item = ObTaskListItemBuilder.LoadTasklistItemFromInfoItem(tasklistItemInfoItem);        
                    // The builder may return null. Such items are left out of the list rather than
                    // added as nulls.
                    if (item != null)
                    {
                        loadedTasklistItems.Add(item.Guid, item);
                    }
                }
            }
        }

        /// <summary>
        /// Useful transition function - given an item in the tasklist, set value of properties of same name from same object in info collection
        /// </summary>
        /// <param name="tasklistItemState"></param>
        /// <param name="tasklistItemStateInfoItem"></param>
        private static void SetPropertyValuesOfTasklistItemStateInfoItem(IObTasklistItemState tasklistItemState, IInformationItem tasklistItemStateInfoItem)
        {
            foreach (var prop in tasklistItemState.ListProperties())
            {
                var value = tasklistItemState.GetPropertyValue(prop.Name);

                // Only properties that pass SaveAllowed are written. Others keep whatever value
                // the store already holds.
                if (ObTaskAttributeCheck.SaveAllowed(prop))
                {
                    ((IPropertiesCollection)tasklistItemStateInfoItem).SetValue(prop.Name, value);
                }
            }
        }

        private static void SetPropertyValuesOfTasklistInfoItem(IObTasklistItem tasklistItem, IInformationItem itemForSave)
        {
            foreach (var prop in tasklistItem.ListProperties())
            {
                var value = tasklistItem.GetPropertyValue(prop.Name);


                // Same filter as for states. A property that is not allowed is never overwritten
                // on save.
                if (ObTaskAttributeCheck.SaveAllowed(prop))
                {
                    ((IPropertiesCollection)itemForSave).SetValue(prop.Name, value);
                }
            }
        }

        /// <summary>
        /// Finds the tasklist item information items under the tasklist root.
        /// </summary>
        /// <param name="ownerGuid"></param>
        public void DeleteTaskListItem(Guid ownerGuid)
        {
            // TaskListRootItem creates the root when it is missing, so this call can add a root to
            // the store.
            IInformationItem tasklistParent = TaskListRootItem();

            if (tasklistParent != null)
            {
                var items = tasklistParent.FindMatchingItems(null, "TasklistItemType", true);

                if (items.Any())
                {
                    foreach (IInformationItem item in items)
                    {
                    }
                }
            }
        }
    }
}
