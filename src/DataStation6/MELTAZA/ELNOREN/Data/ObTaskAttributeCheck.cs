/*
 * Reports whether a property may be saved: a property carrying TaskSaveAttribute takes the flag of
 * the first such attribute, and any other property counts as savable.
 */
using System.Reflection;

namespace MELTAZA.ELNOREN.Data
{
    public static class ObTaskAttributeCheck
    {
        public static bool SaveAllowed(PropertyInfo pi)
        {
            bool retVal = true;

            TaskSaveAttribute[] attributes = pi.GetCustomAttributes(typeof(TaskSaveAttribute), false) as TaskSaveAttribute[];

            if (attributes != null && attributes.Length > 0)
            {
                retVal = attributes[0].SaveAllowed;
            }

            return retVal;
        }
    }
}
