using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Used for both the header row and data rows. Its item count should match the section's
    /// HeaderRow so the columns line up.
    /// </summary>
    public interface ISummaryInfoRow
    {
        /// <summary>
        /// Friendly items to be displayed in this row (both header and regular row)
        /// </summary>
        IList<String> Items { get; set; }

    }
}
