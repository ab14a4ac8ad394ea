using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The dictionary starts empty and is filled by the handler, which passes the result back to
    /// the raiser.
    /// </summary>
    public class LockListRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Storage for the store locks currently held by this user
        /// </summary>
        public Dictionary<string, Guid> LocksBySession = new Dictionary<string, Guid>();
    }
}
