using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Computed properties that can replace the conventional SimpleDisplayName and SimpleFilter values on information item types where the
    /// source database schema doesn't support those directly or indirectly.
    /// </summary>
    public interface ISummaryInfo
    {
        /// <summary>
        /// Computed properties that can replace the conventional SimpleDisplayName and SimpleFilter values on information item types where the
        /// source database schema doesn't support those directly or indirectly.
        /// </summary>
        IList<ISummaryInfoSection> Sections { get; set; }

        /// <summary>
        /// Create a new section in the summaryInfo
        /// </summary>
        /// <returns>A new section that contains a row object and can have rows added to it</returns>
        ISummaryInfoSection NewSection();

    }
}
