/*
 * Property attribute read by CalTools.SaveAllowed. CalTools.SetPropertyValue writes a property
 * only when it has no such attribute or SaveAllowed is true, so CalSave(false) blocks those
 * writes.
 */
using System;

namespace MELTAZA.ELNOREN.Extensions
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CalSaveAttribute : Attribute
    {
        #region Constructors

        public CalSaveAttribute()
        {
            SaveAllowed = true;
        }

        public CalSaveAttribute(bool saveAllowed)
        {
            SaveAllowed = saveAllowed;
        }

        #endregion

        #region Public properties

        public bool SaveAllowed { get; set; }

        #endregion
    }
}
