using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Type of action to perform after device has been selected
    /// (newly created or opened, that is)
    /// </summary>
    public enum DeviceSelectionActionType
    {
        /// <summary>
        /// Nothing
        /// </summary>
        None,

        /// <summary>
        /// Add a new job
        /// </summary>
        AddNew
    }

}
