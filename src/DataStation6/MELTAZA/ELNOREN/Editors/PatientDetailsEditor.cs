using System.Collections.Generic;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Details of the editor's related patient.
    /// </summary>
    public class PatientDetailsEditor : DocumentDetailsEditor
    {
        public override string EditorName
        {
            get { return "PatientDetailEditor"; }
        }

        protected override IInformationItem DetailsItem
        {
            get { return RelatedPatientItem; }
        }

        protected override IList<KeyValuePair<string, string>> DetailsFields
        {
            get
            {
                return new List<KeyValuePair<string, string>>
                {
                    Field("LastName", "Last Name"),
                    Field("FirstName", "First Name"),
                    Field("DOB", "Date of Birth"),
                    Field("Gender", "Gender"),
                    Field("InsuranceNumber", "Insurance Number"),
                    Field("Advisory", "Advisory"),
                    Field("Deceased", "Deceased"),
                };
            }
        }
    }
}
