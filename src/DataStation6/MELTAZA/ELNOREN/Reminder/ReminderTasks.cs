using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MELTAZA.ELNOREN.Reminder
{
    /// <summary>
    /// Performs the reminder tasks.
    /// </summary>
    public class ReminderTasks
    {
        /// <summary>
        /// Gets or sets the authoriser.
        /// </summary>
        /// <value>
        /// The authoriser.
        /// </value>
        public static IOBAuth Authoriser { get; set; }

        /// <summary>
        /// The actual work that the Reminder will perform.
        /// This is as a callback using delegates.
        /// </summary>
        /// <param name="searchRootItem">The item to begin the search from.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="whichTasks">The which tasks to search.</param>
        public static IList<ReminderItem> DoWork(IInformationItem searchRootItem, System.Threading.CancellationToken token, string whichTasks)
        {
            // Always returns a list, empty when cancelled before starting or when no task list is
            // found.
            IList<ReminderItem> tasks = new List<ReminderItem>();
            if (!token.IsCancellationRequested)
            {
                IInformationManager im = InformationManager.GetInstance();
                // Find the task list
                IInformationItem item = searchRootItem.GetItem("ObTaskList", "TasklistType", false);
                if (item != null)
                {
                    // Ensure we have populated the Task List item
                    if (item.SubItems.Count == 0)
                    {
                        // An empty task list is populated first; otherwise the search below would
                        // find no tasks.
                        im.RequestPopulationForItem(item);
                    }
                    // Get tasks
                    IList<IInformationItem> foundItem = item.FindMatchingItems(null, "TasklistItemType");

                    foreach (IInformationItem taskItem in foundItem)
                    {
                        // Cancellation is checked per task, so a cancelled run returns the tasks
                        // gathered so far.
                        if (token.IsCancellationRequested)
                            break;

                        // Properties must be populated before the state items can be read from the
                        // task.
                        if (taskItem.PropertiesPopulated == false)
                        {
                            im.RequestPopulationForItem(taskItem);
                        }

                        // Skip tasks that are done or cancelled
                        bool isValidTask = true;
                        // A task's status lives on its newest state item, not on the task itself.
                        IInformationItem currentStateItem = CurrentStateItem(taskItem);
                        if (currentStateItem != null)
                        {
                            if (currentStateItem.PropertiesPopulated == false)
                            {
                                im.RequestPopulationForItem(currentStateItem);
                            }

                            bool done = currentStateItem.GetValueAsBool("Done", false);
                            bool cancelled = currentStateItem.GetValueAsBool("Cancelled", false);
                            DateTime dueDate = (DateTime)currentStateItem.GetValue("DueDate", DateTime.MinValue);
                            // A task with no state item is treated as valid here, but the check
                            // below then leaves it out. A task is reminded once its due date has come.
                            if (cancelled || done || dueDate > DateTime.Now)
                            {
                                isValidTask = false;
                            }
                        }
                        if (isValidTask)
                        {
                            if (currentStateItem != null)
                            {
                                string assignedTo = currentStateItem.GetValueAsString("AssignedToUserSID", string.Empty);
                                // The list is narrowed to the signed-in user only when an
                                // authoriser, an assignee and a user SID all exist and whichTasks
                                // is not AllTasks; in any other case every open task is kept.
                                if ((Authoriser != null) && (!string.IsNullOrEmpty(assignedTo)) && (!string.IsNullOrEmpty(Authoriser.User.SID)) && !ShowAllTasks(whichTasks))
                                {
                                    // SIDs are compared exactly, case included.
                                    if (string.Compare(assignedTo, Authoriser.User.SID, System.StringComparison.Ordinal) == 0)
                                    {
                                        ReminderTaskItem reminderTask = new ReminderTaskItem(taskItem);
                                        tasks.Add(reminderTask);
                                    }
                                }
                                else
                                {
                                    ReminderTaskItem reminderTask = new ReminderTaskItem(taskItem);
                                    tasks.Add(reminderTask);
                                }
                            }
                        }
                    }
                }
            }

            return tasks;

        }

        private static IInformationItem CurrentStateItem(IInformationItem item)
        {
            IInformationItem currentStateItem = null;
            IList<IInformationItem> stateItems = item.FindMatchingItems(null, "TasklistItemStateType");
            if (stateItems.Count > 0)
            {
                // The newest state by StateDate wins; states without a date count as
                // DateTime.MinValue and lose to any dated one.
                currentStateItem = stateItems.OrderByDescending(x => x.GetValueAsDateTime("StateDate", DateTime.MinValue)).ToList()[0];
            }

            return currentStateItem;

        }

        private static bool ShowAllTasks(string whichTasks)
        {
            // Matching ignores case, so "alltasks" also shows every task; null or any other value
            // limits the list to the user's own tasks.
            return (string.Compare("AllTasks", whichTasks, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

    }
}
