/*
 * Imports patients from a semicolon-separated text file whose first line names the columns. Three
 * accepted field lists are read from resource strings when the object is built. Load checks the
 * header against the general list, then converts each later line into a patient item and an
 * address item through the InformationManager singleton. Each column is routed to the patient or
 * the address by the other two lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Data.Properties;

namespace MELTAZA.ELNOREN.Data
{
    public class TxtDataImport
    {
        private List<string> fieldNames;
        private List<string> patientFieldNames;
        private List<string> addressFieldNames;

        #region Constructor

        public TxtDataImport()
        {
            FieldNames = GetFieldNames();
            PatientFieldNames = GetPatientFieldNames();
            AddressFieldNames = GetAddressFieldNames();
        }

        public TxtDataImport(string fileName) : this()
        {
            FileName = fileName;
        }

        #endregion
        #region Properties

        public List<string> FieldNames { get => fieldNames; set => fieldNames = value; }
        public List<string> PatientFieldNames { get => patientFieldNames; set => patientFieldNames = value; }
        public List<string> AddressFieldNames { get => addressFieldNames; set => addressFieldNames = value; }
        public string FileName { get; set; }

        #endregion

        #region Private Methods

        private List<string> GetFieldNames()
        {
            return new List<string>(SplitFieldNames(Resources.FieldDefinitions, ";"));
        }

        private List<string> GetPatientFieldNames()
        {
            return new List<string>(SplitFieldNames(Resources.PatientFields, ";"));
        }

        private List<string> GetAddressFieldNames()
        {
            return new List<string>(SplitFieldNames(Resources.AddressFields, ";"));
        }

        private string[] SplitFieldNames(string txt, string separatorString)
        {
            var txt1 = txt;
            string[] s = { separatorString };
            // StringSplitOptions.None keeps empty entries, so "a;;b" yields three values and a
            // trailing semicolon adds an empty last one, which affects the count check in
            // ConvertToPatientItem.
            return txt1.Split(s, StringSplitOptions.None);
        }

        private bool FieldNamesCheck(string[] availableFields, List<string> fieldNames)
        {
            var check = false;

            // A null or empty header returns false, so Load imports nothing.
            if (availableFields != null && availableFields.Length > 0)
            {
                foreach (var field in availableFields)
                {
                    // The first column name not in the list stops the loop, so a single unknown
                    // column rejects the whole file.
                    check = FieldIsInList(field, fieldNames);
                    if (check == false)
                    {
                        break;
                    }
                }
            }

            return check;
        }

        private bool FieldIsInList(string field, List<string> fieldNames)
        {
            var status = true;
            // Find returns null when nothing matches; an empty field name also counts as absent
            // even if the list holds an empty entry.
            if (string.IsNullOrEmpty(FindStringInList(field, fieldNames)))
            {
                status = false;
            }

            return status;
        }

        private string FindStringInList(string field, List<string> fieldNames)
        {
            return fieldNames.Find(e =>
            {
                var status = false;
                // Comparison ignores case, so a header of "dob" matches a listed "DOB".
                if (string.Compare(e, field, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    status = true;
                }

                return status;
            });
        }

        private IInformationItem ConvertToPatientItem(string line, string[] availableFields)
        {
            IInformationItem patientItem = null;
            IInformationItem patientAddress = null;

            if (string.IsNullOrEmpty(line) == false)
            {
                var values = SplitFieldNames(line, ";");
                // A line is skipped, returning null, unless it has as many values as the header
                // has names and at least two; for example, a three-name header and the line "P1;X"
                // give two values, so no item is made.
                if (values != null && values.Length == availableFields.Length && values.Length > 1)
                {
                    var informationManager = MELTAZA.ELNOREN.Data.InformationManager.GetInstance();
                    var patientType = informationManager.InformationTypeProvider.GetInformationItemType("Patient");
                    var addressType = informationManager.InformationTypeProvider.GetInformationItemType("Address");

                    // The first column always becomes the patient item's name, whatever its header
                    // says.
                    var name = values[0];
                    var descriptor = "PatientAddress";
                    patientItem = informationManager.CreateNewItem(Guid.NewGuid(), name, patientType.Name);
                    patientAddress = informationManager.CreateNewItem(Guid.NewGuid(), descriptor, addressType.Name);
                    // Both items are created and passed to AddItem before any field is set, so a
                    // skipped line never reaches this point but a line with only unmatched columns
                    // still yields a patient with an empty address.
                    informationManager.AddItem(patientItem, patientAddress);

                    for (int i = 1; i < values.Length; i++)
                    {
                        // Patient fields are checked first, so a name present in both lists is set
                        // on the patient only; names in neither list are dropped.
                        if (FieldIsInList(availableFields[i], PatientFieldNames))
                        {
                            if (string.Compare(availableFields[i], "DOB", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // DOB uses DateTime.TryParse with the current culture, unlike the
                                // invariant parsing in the base helpers; an unparsable or empty
                                // date leaves the field unset.
                                if (DateTime.TryParse(values[i], out var date))
                                {
                                    patientItem.SetValue(availableFields[i], date);
                                }
                            }
                            else
                            {
                                patientItem.SetValue(availableFields[i], values[i]);
                            }
                        }
                        else if (FieldIsInList(availableFields[i], AddressFieldNames))
                        {
                            patientAddress.SetValue(availableFields[i], values[i]);
                        }
                    }
                }
            }

            return patientItem;
        }

        #endregion

        #region Public Methods

        public List<IInformationItem> Load()
        {
            return Load(FileName);
        }

        public List<IInformationItem> Load(string fileName)
        {
            var informationItems = new List<IInformationItem>();
            // The argument replaces FileName even when it is null or the file does not exist.
            FileName = fileName;
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                // Encoding.Default is the system's default encoding, so files from a machine with
                // a different code page may misread non-ASCII characters.
                var fileLines = File.ReadAllLines(FileName, Encoding.Default);
                if (fileLines != null && fileLines.Length > 0)
                {
                    var availableFields = SplitFieldNames(fileLines[0], ";");
                    if (FieldNamesCheck(availableFields, FieldNames))
                    {
                        for (int i = 1; i < fileLines.Length; i++)
                        {
                            var item = ConvertToPatientItem(fileLines[i], availableFields);
                            if (item != null)
                            {
                                informationItems.Add(item);
                            }
                        }
                    }
                }
            }

            return informationItems;
        }

        #endregion
    }
}
