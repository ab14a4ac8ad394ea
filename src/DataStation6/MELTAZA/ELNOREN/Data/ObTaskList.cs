/*
 * Holds task list items in a list that admits each item once, with removal either by item or by
 * the first item carrying a given Guid. Enumeration walks TasklistItems directly, so it reflects a
 * list assigned through that property.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class ObTaskList : IObTaskList, IEnumerable<IObTasklistItem>
    {
        public ObTaskList()
        {
            TasklistItems = new List<IObTasklistItem>();
        }

        public IList<IObTasklistItem> TasklistItems { get; set; }

        /// <summary>
        /// Duplicates, judged by the list's Contains, are ignored, as is any call made while
        /// TasklistItems is null.
        /// </summary>
        public void AddItem(IObTasklistItem tasklistItem)
        {
            if (TasklistItems != null && !TasklistItems.Contains(tasklistItem))
            {
                TasklistItems.Add(tasklistItem);
            }
        }

        public void RemoveItem(IObTasklistItem tasklistItem)
        {
            if (TasklistItems != null && TasklistItems.Contains(tasklistItem))
            {
                TasklistItems.Remove(tasklistItem);
            }
        }

        /// <summary>
        /// Only the first item with a matching Guid is removed; an unknown Guid leaves the list
        /// unchanged.
        /// </summary>
        public void RemoveItem(Guid tasklistItemGuid)
        {
            if (TasklistItems != null)
            {
                IObTasklistItem tasklistItem = TasklistItems.FirstOrDefault(x => x.Guid == tasklistItemGuid);

                if (tasklistItem != null)
                {
                    RemoveItem(tasklistItem);
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty enumerator when TasklistItems is null.
        /// </summary>
        public IEnumerator<IObTasklistItem> GetEnumerator()
        {
            if (TasklistItems != null)
            {
                return TasklistItems.GetEnumerator();
            }

            return null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
