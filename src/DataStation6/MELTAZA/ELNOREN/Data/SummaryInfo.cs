/*
 * Builds a summary as a list of sections, each with a title, a header row and data rows whose
 * cells are strings. NewSection and NewRow create an empty part, append it to its list and return
 * it for the caller to fill. Every new section already has an empty header row.
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Tabular summary of items: sections of a title, a header row and rows of strings.
    /// </summary>
    public class SummaryInfo : ISummaryInfo
    {
        public IList<ISummaryInfoSection> Sections { get; set; } = new List<ISummaryInfoSection>();

        public ISummaryInfoSection NewSection()
        {
            var section = new SummaryInfoSection();
            Sections.Add(section);
            return section;
        }
    }

    public class SummaryInfoSection : ISummaryInfoSection
    {
        public string Title { get; set; }

        public ISummaryInfoRow HeaderRow { get; set; } = new SummaryInfoRow();

        public IList<ISummaryInfoRow> Rows { get; set; } = new List<ISummaryInfoRow>();

        public ISummaryInfoRow NewRow()
        {
            var row = new SummaryInfoRow();
            Rows.Add(row);
            return row;
        }
    }

    public class SummaryInfoRow : ISummaryInfoRow
    {
        public IList<string> Items { get; set; } = new List<string>();
    }
}
