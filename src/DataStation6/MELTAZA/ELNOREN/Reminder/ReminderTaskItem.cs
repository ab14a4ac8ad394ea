/*
 * Wraps a task list item as a reminder, taking its subject and remarks from the task item and its
 * due date from the task's most recent state item. GetDueDateTime reads DueDate from the state
 * item that CurrentStateItem picks, the one with the latest StateDate. GetDueDate formats that
 * date as a short date string, or shows today's date when it is on or before 1 January 1753.
 */
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Reminder
{
    /// <summary>
    /// Reminder item for a task.
    /// </summary>
    /// <seealso cref="MELTAZA.ELNOREN.Data.ReminderItem" />
    public class ReminderTaskItem : ReminderItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReminderTaskItem"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ReminderTaskItem(IInformationItem item)
        {
            InformationItem = item;
        }

        /// <summary>
        /// Gets the due date.
        /// </summary>
        /// <returns></returns>
        protected override string GetDueDate()
        {
            // Any due date on or before this day, including the DateTime.MinValue returned when
            // the task has no state item, is shown as today's short date.
            DateTime minDateTime = new DateTime(1753, 1, 1);
            if (GetDueDateTime().Date <= minDateTime)
            {
                return DateTime.Now.ToShortDateString();
            }
            // GetDueDateTime runs a second time here, so the state items are searched again.
            return GetDueDateTime().ToShortDateString();
        }

        /// <summary>
        /// Gets the due date time.
        /// </summary>
        /// <returns></returns>
        protected override DateTime GetDueDateTime()
        {
            DateTime dueDate = DateTime.MinValue;
            IInformationItem currentStateItem = CurrentStateItem(InformationItem);
            if (currentStateItem != null)
            {
                // The due date is read from the current state item, not from the task item itself.
                dueDate = ItemPropertyValue<DateTime>(currentStateItem, "DueDate");                
            }
            return dueDate;
        }

        /// <summary>
        /// Gets the remarks.
        /// </summary>
        /// <returns></returns>
        protected override string GetRemark()
        {
            return ItemPropertyValue<string>("Remarks");
        }

        /// <summary>
        /// Gets the subject.
        /// </summary>
        /// <returns></returns>
        protected override string GetSubject()
        {
            return ItemPropertyValue<string>("Description");
        }   
              
        /// <summary>
        /// Starts from the first state item and moves only to one with a strictly later StateDate,
        /// so on equal dates the earlier item in list order wins; a missing StateDate counts as
        /// DateTime.MinValue, and an empty list gives null.
        /// </summary>
        private static IInformationItem CurrentStateItem(IInformationItem item)
        {
            IInformationItem latestItem = null;
            IList<IInformationItem> stateItems = item.FindMatchingItems(null, "TasklistItemStateType");
            if (stateItems.Count > 0)
            {
                latestItem = stateItems[0];                
                foreach (IInformationItem state in stateItems)
                {                    
                    DateTime stateDate = state.GetValueAsDateTime("StateDate", DateTime.MinValue);
                    DateTime latestDate = latestItem.GetValueAsDateTime("StateDate", DateTime.MinValue);
                    if (stateDate > latestDate)
                    {
                        latestItem = state;
                    }
                }
            }
            
            return latestItem;
        }
    }
}
