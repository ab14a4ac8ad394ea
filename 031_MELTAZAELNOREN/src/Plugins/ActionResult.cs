using System;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Specifies the result of a Plugin Action.
    /// </summary>
    public enum ActionResult
    {
        /// <summary>
        /// The result was unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The action was successful.        
        /// </summary>
        Success,

        /// <summary>
        /// The action failed.        
        /// </summary>
        Failure,

        /// <summary>
        /// An error occurred in performing the action.
        /// </summary>
        Error,

        /// <summary>
        /// An alternative type of return (not failure or error).
        /// </summary>
        Other
    }

}
