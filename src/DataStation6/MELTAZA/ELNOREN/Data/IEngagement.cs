using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Represents an 'engagement object' belonging to an information item.
    /// </summary>
    public interface IEngagement
    {
        /// <summary>
        /// Guid for the 'source' of the engagement. Each source can make one engagement on a given item.
        /// </summary>
        Guid SourceGUID { get; set; }

        /// <summary>
        /// Does this engagement, plus all other engagements for the parent item, require refresh notifications to be
        /// sent. These can be disabled 
        /// </summary>
        bool AllowRefreshNotifications { get; set; }
    }
}
