using System.Collections.Generic;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Details of the editor's related job.
    /// </summary>
    public class JobDetailsEditor : DocumentDetailsEditor
    {
        public override string EditorName
        {
            get { return "JobDetailEditor"; }
        }

        protected override IInformationItem DetailsItem
        {
            get { return RelatedJobItem; }
        }

        protected override IList<KeyValuePair<string, string>> DetailsFields
        {
            get
            {
                return new List<KeyValuePair<string, string>>
                {
                    Field("InitialCreationDate", "Created"),
                    Field("ProductionRemarks", "Production Remarks"),
                };
            }
        }
    }
}
