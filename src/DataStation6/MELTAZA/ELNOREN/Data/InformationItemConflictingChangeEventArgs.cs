using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Carries only GUIDs, not items, because a conflicting item may have no local copy to pass.
    /// </summary>
    public class InformationItemConflictingChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The GUIDs of the items with conflicting changes, where the item doesn't exist locally or doesn't have
        /// unsaved changes.
        /// </summary>
        public IEnumerable<Guid> ConflictingItemGuids { get; set; }

        public InformationItemConflictingChangeEventArgs(IEnumerable<Guid> conflictingItemGuids)
        {
            ConflictingItemGuids = conflictingItemGuids;
        }
    }
}
