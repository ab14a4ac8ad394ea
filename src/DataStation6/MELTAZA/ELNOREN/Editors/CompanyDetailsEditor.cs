/*
 * Supplies the company parts of the shared details view: the related company as the item to show,
 * and three fields, each a property name paired with its label.
 */
using System.Collections.Generic;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Details of the editor's related company.
    /// </summary>
    public class CompanyDetailsEditor : DocumentDetailsEditor
    {
        public override string EditorName
        {
            get { return "CompanyDetailEditor"; }
        }

        protected override IInformationItem DetailsItem
        {
            // Null when no company guid is set or there is no information manager, which leaves
            // the details view blank.
            get { return RelatedCompanyItem; }
        }

        protected override IList<KeyValuePair<string, string>> DetailsFields
        {
            get
            {
                return new List<KeyValuePair<string, string>>
                {
                    Field("Name", "Name"),
                    Field("Email", "E-mail"),
                    Field("ProductionRemarks", "Production Remarks"),
                };
            }
        }
    }
}
