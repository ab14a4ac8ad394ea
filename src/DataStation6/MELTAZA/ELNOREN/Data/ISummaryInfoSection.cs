using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Rows should have as many items as HeaderRow does. NewRow both creates a row and appends it
    /// to Rows, so calling it and then adding the row again would add that row twice.
    /// </summary>
    public interface ISummaryInfoSection
    {
        /// <summary>
        /// Name of the section
        /// </summary>
        String Title { get; set; }

        /// <summary>
        /// Column descriptions for extra columns. The length of this array determines
        /// how many extra columns are needed and what their descriptions should look like.
        /// Give the header with blank strings for unnamed columns if the data is meaningful without them
        /// being named. This array is used when there are no column items to add for the row.
        /// </summary>
        ISummaryInfoRow HeaderRow { get; set; }

        /// <summary>
        /// Rows of items, consisting of an array of strings per row
        /// </summary>
        IList<ISummaryInfoRow> Rows { get; set; }

        /// <summary>
        /// Create a new row object and add it to the list of rows
        /// </summary>
        /// <returns></returns>
        ISummaryInfoRow NewRow();

    }
}
