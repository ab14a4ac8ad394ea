/*
 * Turns patient items into rows for a WPF DataGrid, showing ID, names, a combined address string
 * and the owning company's name. SearchItem picks the search by the field's TableName: name,
 * patient ID, address, or any other key, which goes to SearchCustomField. Each path gathers items
 * through CollectPatientItems or the custom-field search, filters them, and wraps each survivor in
 * SearchPatient. The constructor lifts non-patient hits to their parent. The search methods can
 * return null instead of an empty list, so callers must check for both.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchPatient : SearchProvider
    {
        /// <summary>
        /// Caches the patient's address child after the first read of Address. If the patient has
        /// no address, it stays null and the path lookup repeats on every read.
        /// </summary>
        private IInformationItem addressItem = null;

        public string Address
        {
            get
            {
                return BuildAddressString();
            }
        }

        public string Company
        {
            get
            {
                // Reads Name from the patient's parent item, which serves as the company here.
                return PropertyValue<string>(InformationItem.Parent, "Name");
            }
        }

        public string FirstName
        {
            get
            {
                return PropertyValue<string>("FirstName");
            }
        }

        public string ID
        {
            get
            {
                return InformationItem.ID;
            }
        }

        public Guid InformationItemGUID
        {
            get
            {
                Guid result = Guid.Empty;
                if (InformationItem != null)
                    result = InformationItem.Guid;

                return result;
            }
        }

        public string LastName
        {
            get
            {
                return PropertyValue<string>("LastName");
            }
        }

        public IInformationItem PatientItem
        {
            get
            {
                return InformationItem;
            }
        }

        private string BuildAddressString()
        {
            // The address fields are appended in a fixed order, from City through Country. The
            // result is an empty string when the patient has no "Address:PatientAddress" child.
            string result = string.Empty;
            if (addressItem == null)
                addressItem = InformationItem.GetItemByPath("Address:PatientAddress");

            if (addressItem != null)
            {
                result = AppendString(result, PropertyValue<string>(addressItem, "City"));
                result = AppendString(result, PropertyValue<string>(addressItem, "ContactName"));
                result = AppendString(result, PropertyValue<string>(addressItem, "AddressLine1"));
                result = AppendString(result, PropertyValue<string>(addressItem, "AddressLine2"));
                result = AppendString(result, PropertyValue<string>(addressItem, "StateCounty"));
                result = AppendString(result, PropertyValue<string>(addressItem, "PostcodeZIP"));
                result = AppendString(result, PropertyValue<string>(addressItem, "Country"));
            }

            return result;
        }

        public SearchPatient()
            : base()
        {
        }

        public SearchPatient(IInformationItem item)
            : base()
        {
            // Accepts either a Patient item or a hit below it, such as an address or a
            // custom-field item. For any non-Patient item it goes up exactly one level, so the hit
            // must be a direct child of the patient.
            if (StrEq(item.ItemType.Name, "Patient"))
                InformationItem = item;
            else
                InformationItem = item.Parent;
        }

        public static IList<SearchFieldItem> SearchFields()
        {
            List<SearchFieldItem> fields = new List<SearchFieldItem>();

            // Each TableName ("Patients", "PatientAddresses", "PatientID") must match a key tested
            // in SearchItem; any other key is routed to the custom-field search.
            SearchFieldItem item = new SearchFieldItem("Patient name", (int)OBDynamicStrings.Patient, typeof(String).FullName, "Patients");
            fields.Add(item);
            item = new SearchFieldItem("Patient address", (int)OBDynamicStrings.PatientAddress, typeof(String).FullName, "PatientAddresses");
            fields.Add(item);
            item = new SearchFieldItem("Patient ID", (int)OBDynamicStrings.PatientId, typeof(String).FullName, "PatientID");
            fields.Add(item);

            return fields;
        }

        public static void PatientSearchResultGridColumns(DataGrid patientSearchResultGrid)
        {
            // Clearing first lets the grid be rebuilt on each search without duplicate columns;
            // the binding paths match this class's property names.
            patientSearchResultGrid.Columns.Clear();

            DataGridTextColumn column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.PatientId, "Patient ID"),
                Binding = new Binding("ID")
            };
            patientSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Lastname, "Lastname"),
                Binding = new Binding("LastName")
            };
            patientSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Firstname, "Firstname"),
                Binding = new Binding("FirstName")
            };
            patientSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.PatientAddress, "Address"),
                Binding = new Binding("Address")
            };
            patientSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Company, "Company"),
                Binding = new Binding("Company")
            };
            patientSearchResultGrid.Columns.Add(column);
        }

        private static IList<IInformationItem> CollectPatientItems(string itemType, IDataLayer dataLayer = null)
        {
            IList<IInformationItem> result = new List<IInformationItem>();

            // With a data layer, the base MatchingItems query is used. Without one, items are
            // searched recursively under the site's "Companies:Companies" item, giving an empty
            // list if that item is missing.
            if (dataLayer != null)
                result = MatchingItems(itemType, dataLayer);
            else
            {
                IInformationItem item = InformationManager.GetInstance().SiteRootItem.GetItemByPath("Companies:Companies");
                if (item != null)
                    result = item.FindMatchingItems(null, itemType, true);
            }

            return result;
        }

        private static List<SearchPatient> SearchPatientItems(string searchText, IDataLayer dataLayer = null)
        {
            // Returns null when nothing was collected, but an empty list when items were collected
            // and none matched.
            List<SearchPatient> result = null;

            IList<IInformationItem> matchingitems = CollectPatientItems("Patient", dataLayer);
            if (matchingitems != null && matchingitems.Count > 0)
            {
                result = new List<SearchPatient>();
                foreach (IInformationItem item in matchingitems)
                {
                    // Name search always drops deceased patients and applies the time period. The
                    // ID and address searches instead honour IncludeDeceasedPatients and do not
                    // check the time period.
                    if (PatientIsDeceased(item) == false)       // exclude deceased patients
                    {
                        if (ItemIncludedInTimePeriod(item) == true)
                        {
                            if (ItemContainsText(item, searchText))
                            {
                                SearchPatient searchPatient = new SearchPatient(item);
                                result.Add(searchPatient);
                            }
                        }
                    }
                }
            }

            return result;
        }

        private static List<SearchPatient> SearchPatientIdItems(string searchText, IDataLayer dataLayer = null)
        {
            List<SearchPatient> result = null;

            IList<IInformationItem> matchingitems = CollectPatientItems("Patient", dataLayer);
            if (matchingitems != null && matchingitems.Count > 0)
            {
                result = new List<SearchPatient>();
                foreach (IInformationItem item in matchingitems)
                {
                    // Deceased patients are skipped unless IncludeDeceasedPatients is true.
                    if (item.GetValueAsBool("Deceased"))
                    {
                        if (IncludeDeceasedPatients != true)
                            continue;
                    }

                    // An empty searchText lists every kept patient; otherwise the item's ID is
                    // compared with searchText using OrdinalIgnoreCase.
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        if (StringUtilities.Contains(item.ID, searchText, StringComparison.OrdinalIgnoreCase))
                        {
                            SearchPatient searchPatient = new SearchPatient(item);
                            result.Add(searchPatient);
                        }
                    }
                    else
                    {
                        SearchPatient searchPatient = new SearchPatient(item);
                        result.Add(searchPatient);
                    }
                }
            }

            return result;
        }

        private static List<SearchPatient> SearchPatienAddressItems(string searchText, IDataLayer dataLayer = null)
        {
            List<SearchPatient> result = null;

            // Collects Address items and keeps only those whose parent is a Patient. The text test
            // runs on the address item, and the constructor then swaps in its parent patient for
            // the row.
            IList<IInformationItem> matchingitems = CollectPatientItems("Address", dataLayer);
            if (matchingitems != null && matchingitems.Count > 0)
            {
                result = new List<SearchPatient>();
                foreach (IInformationItem item in matchingitems)
                {
                    if (StrEq(item.Parent.ItemType.Name, "Patient"))
                    {
                        if (item.Parent.GetValueAsBool("Deceased"))
                        {
                            if (IncludeDeceasedPatients != true)        // exclude deceased patient unless requested
                                continue;
                        }

                        if (ItemContainsText(item, searchText))
                        {
                            SearchPatient searchPatient = new SearchPatient(item);
                            result.Add(searchPatient);
                        }
                    }
                }
            }

            return result;
        }

        private static List<SearchPatient> SearchPatientCustomFields(string searchText, SearchFieldItem searchField, IDataLayer dataLayer = null)
        {
            List<SearchPatient> result = null;

            // Delegates to SearchCustomField and wraps each hit's item. The SearchPatient
            // constructor lifts hits that are not patients to their parent. Returns null when
            // there are no hits.
            List<SearchCustomField> searchResults = SearchCustomField.SearchItem(dataLayer, searchField, searchText);
            if (searchResults.Count > 0)
            {
                result = new List<SearchPatient>();

                foreach (SearchCustomField searchItem in searchResults)
                {
                    SearchPatient searchPatient = new SearchPatient(searchItem.InformationItem);
                    result.Add(searchPatient);
                }
            }

            return result;
        }

        public static List<SearchPatient> SearchItem(IDataLayer dataLayer, SearchFieldItem searchField, string searchText)
        {
            List<SearchPatient> result = null;

            // Known TableName keys choose a built-in search; any other key is treated as a custom
            // field and passed on with the whole searchField.
            if (StrEq(searchField.TableName, "Patients"))
                result = SearchPatientItems(searchText, dataLayer);
            else
                if (StrEq(searchField.TableName, "PatientID"))
                result = SearchPatientIdItems(searchText, dataLayer);
            else
                    if (StrEq(searchField.TableName, "PatientAddresses"))
                result = SearchPatienAddressItems(searchText, dataLayer);
            else
                result = SearchPatientCustomFields(searchText, searchField, dataLayer);

            return result;
        }

        public static SearchFieldItem DefaultSearchField()
        {
            // Patient ID is the field preselected for patient searches.
            return new SearchFieldItem("Patient ID", (int)OBDynamicStrings.PatientId, typeof(String).FullName, "PatientID");
        }
    }
}
