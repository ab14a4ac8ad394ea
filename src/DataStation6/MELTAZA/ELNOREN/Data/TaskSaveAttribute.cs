/*
 * Property-only attribute carrying a SaveAllowed flag; the parameterless form sets it true, so
 * only an explicit false blocks saving.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TaskSaveAttribute : Attribute 
    {
        public TaskSaveAttribute()
        {
            SaveAllowed = true;
        }

        public TaskSaveAttribute(bool saveAllowed)
        {
            SaveAllowed = saveAllowed;
        }

        public bool SaveAllowed { get; set; }
    }
}
