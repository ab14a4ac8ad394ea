/*
 * Marks properties with a flag saying whether they may be saved, and offers a reflection check
 * that reads that flag. A property without the attribute, or a null PropertyInfo, counts as
 * savable.
 */
using System;
using System.Reflection;

namespace MELTAZA.ELNOREN.Tools
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertySaveAttribute : Attribute
    {
        //defaults to true
        private bool saveAllowed;

        public PropertySaveAttribute()
        {
            this.saveAllowed = true;
        }

        public PropertySaveAttribute(bool saveAllowed)
        {
            this.saveAllowed = saveAllowed;
        }

        public bool SaveAllowed
        {
            get { return this.saveAllowed; }
            set { this.saveAllowed = value; }
        }

        //Determines if the property is allowed to be saved.
        public static bool IsSaveAllowed(PropertyInfo pi)
        {
            bool blnSaveAllowed = true;
            if (pi != null)
            {
                // Passing false for inherit means only attributes declared directly on this
                // property are found, not ones on an overridden base property.
                var customAttributes = pi.GetCustomAttributes(typeof(PropertySaveAttribute), false);
                PropertySaveAttribute[] pSa = customAttributes as PropertySaveAttribute[];
                if (pSa != null && pSa.Length > 0)
                {
                    // The first attribute found decides; for example, a property marked
                    // PropertySave(false) gives false.
                    blnSaveAllowed = pSa[0].SaveAllowed;
                }
            }

            return blnSaveAllowed;
        }
    }
}
