using System;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Specifies the category that a plugin should be associated with.
    /// </summary>
    public class PluginCategoryAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor and read-only afterwards; null and empty strings are stored
        /// unchanged.
        /// </summary>
        private string category;

        /// <summary>
        /// Constructs a new instance of PluginCategoryAttribute associated with a specified category.
        /// </summary>
        /// <param name="category">A free style string representation of the plugin category.</param>
        public PluginCategoryAttribute(string category)
        {
            // No validation or normalising is done, so the category is matched exactly as written
            // by the plugin.
            this.category = category;
}

        /// <summary>
        /// Represents a free style string representation of the plugin category.
        /// </summary>
        public string Category
        {
            get
            {
                return category;
            }
        }
    }


}
