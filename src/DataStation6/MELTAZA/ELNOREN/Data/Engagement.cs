/*
 * Holds an engagement's source Guid and its refresh-notification flag, which default to Guid.Empty
 * and false.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class Engagement : IEngagement
    {
        #region IEngagement Members

        public Guid SourceGUID { get; set; }
        public bool AllowRefreshNotifications { get; set; }

        /// <summary>
        /// create a new engagement
        /// </summary>
        public Engagement()
        {
        }

        #endregion
    }
}
