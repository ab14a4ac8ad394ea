/*
 * Builds search result rows for component selections and the grid columns that show them.
 * SearchFields and DefaultSearchField supply field choices whose TableName picks which of
 * SearchItem's two blocks run and whether ComponentsSearchResultGridColumns adds a Session Date
 * column. SearchItem collects current selections from the data layer and historical ones by
 * walking selection roots, their sessions and the selections inside them. It drops items under
 * deceased patients or closed jobs, outside the time period or outside the site, wraps the rest in
 * SearchComponent rows and sorts them by article name. Each row then derives job, device, patient
 * and company on every read by walking ancestors, and patient and company are reached only through
 * the job.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    /// <summary>
    /// Search result row for a component selection, either current or inside a historical session.
    /// </summary>
    public class SearchComponent : SearchProvider
    {
        /// <summary>
        /// Read from the selection item's own property through the base helper; it is also the sort
        /// key used by SortComponentList.
        /// </summary>
        public string ArticleName
        {
            get
            {
                return this.PropertyValue<string>("ArticleName");
            }
        }

        public string ArticleNumber
        {
            get
            {
                return this.PropertyValue<string>("ArticleNumber");
            }
        }

        /// <summary>
        /// Returns the ID of the nearest Job ancestor, or an empty string when the selection has no
        /// job above it.
        /// </summary>
        public string Job
        {
            get
            {
                Data.IInformationItem jobItem = InformationItem.FindAncestorOfType("Job");
                if (jobItem != null)
                {
                    return jobItem.ID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as Job but for the nearest Device ancestor; an empty string when there is
        /// none.
        /// </summary>
        public string Device
        {
            get
            {
                Data.IInformationItem deviceItem = InformationItem.FindAncestorOfType("Device");
                if (deviceItem != null)
                {
                    return deviceItem.ID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Goes through FindPatientItem, so it is null whenever there is no Job ancestor, even if a
        /// patient sits above the selection by another path.
        /// </summary>
        public Data.IInformationItem PatientItem
        {
            get
            {
                return FindPatientItem();
            }
        }

        public string PatientName
        {
            get
            {
                string pName = string.Empty;
                // Looked up once into a local so the job and patient walks are not repeated for
                // the last and first name reads.
                Data.IInformationItem patientItem = FindPatientItem();
                if (patientItem != null)
                {
                    // With LastName "Berg" and an empty FirstName the result is just "Berg"; with
                    // no patient it stays an empty string, never null.
                    pName = PropertyValue<string>(patientItem, "LastName");
                    string firstName = PropertyValue<string>(patientItem, "FirstName");
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        pName += ", " + firstName;
                    }
                }
                return pName;
            }
        }

        /// <summary>
        /// Follows the chain selection, job, patient, company; a missing link at any step leaves
        /// the name empty.
        /// </summary>
        public string CompanyName
        {
            get
            {
                string cName = string.Empty;
                Data.IInformationItem companyItem = CompanyItem();
                if (companyItem != null)
                {
                    cName = PropertyValue<string>(companyItem, "Name");
                }
                return cName;
            }
        }

        /// <summary>
        /// Returns the owning job's GUID rather than the component's own; Guid.Empty without a job.
        /// </summary>
        public Guid InformationItemGUID
        {
            get
            {
                Guid jobGUID = Guid.Empty;
                Data.IInformationItem jobItem = JobItem();
                if (jobItem != null)
                {
                    jobGUID = jobItem.Guid;
                }
                return jobGUID;
            }
        }

        /// <summary>
        /// Current selections with no ComponentSelectionSession ancestor show an empty string here.
        /// </summary>
        public string SessionDate
        {
            get
            {
                string sDate = string.Empty;
                Data.IInformationItem sessionItem = InformationItem.FindAncestorOfType("ComponentSelectionSession");
                if(sessionItem != null)
                {
                    DateTime dt = sessionItem.GetValueAsDateTime("SessionDate", DateTime.MinValue);
                    // MinValue is the "missing" default, so an unset date shows as an empty
                    // string.
                    if (dt > DateTime.MinValue)
                    {
                        // ToShortDateString formats with the current culture, so the shown text
                        // depends on the machine's regional settings.
                        sDate = dt.ToShortDateString();
                    }
                }
                return sDate;
            }
        }

        /// <summary>
        /// Guards against a row built with no item and returns null when there is no Job ancestor;
        /// InformationItemGUID and FindPatientItem both start from it.
        /// </summary>
        private Data.IInformationItem JobItem()
        {
            Data.IInformationItem foundItem = null;
            if (InformationItem != null)
            {
                foundItem = InformationItem.FindAncestorOfType("Job");
            }
            return foundItem;
        }

        /// <summary>
        /// The patient is looked up through the job, so a component without a job ancestor has no
        /// patient and no company.
        /// </summary>
        private Data.IInformationItem FindPatientItem()
        {
            Data.IInformationItem patientItem = null;
            Data.IInformationItem jobItem = JobItem();
            if (jobItem != null)
            {
                patientItem = jobItem.FindAncestorOfType("Patient");
            }
            return patientItem;
        }

        /// <summary>
        /// The company is looked up above the patient, not above the selection, so it needs both a
        /// job and a patient to be found.
        /// </summary>
        private Data.IInformationItem CompanyItem()
        {
            Data.IInformationItem companyItem = null;
            Data.IInformationItem patientItem = FindPatientItem();
            if (patientItem != null)
            {
                companyItem = patientItem.FindAncestorOfType("Company");
            }
            return companyItem;
        }


        public SearchComponent()
        {
        }

        /// <summary>
        /// Only stores the item; every row property recomputes its ancestor walk on each read, as
        /// nothing is cached.
        /// </summary>
        public SearchComponent(Data.IInformationItem item)
        {
            InformationItem = item;
        }

        /// <summary>
        /// Builds a new list on every call; the three TableName strings must match the ones tested
        /// in SearchItem and ComponentsSearchResultGridColumns, or neither search block will run.
        /// </summary>
        public static IList<SearchFieldItem> SearchFields()
        {
            List<SearchFieldItem> list = new List<SearchFieldItem>();
            SearchFieldItem item = new SearchFieldItem("currently used components", 10426, "System.String", "CurrentComponentList");
            list.Add(item);
            item = new SearchFieldItem("history of components", 10427, "System.String", "HistoryComponentList");
            list.Add(item);
            item = new SearchFieldItem("current components and history", 10428, "System.String", "AllComponentList");
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Returns a new instance with the same values as the first SearchFields entry, not the
        /// same object.
        /// </summary>
        public static SearchFieldItem DefaultSearchField()
        {
            return new SearchFieldItem("currently used components", 10426, "System.String", "CurrentComponentList");
        }

        /// <summary>
        /// Session Date is only shown for searches that include history, because current selections
        /// may lack a session ancestor.
        /// </summary>
        public static void ComponentsSearchResultGridColumns(DataGrid grid, SearchFieldItem searchItem)
        {
            // Clearing first keeps columns from a previously shown search type from staying on the
            // grid.
            grid.Columns.Clear();

            DataGridTextColumn col = null;

            col = new DataGridTextColumn();
            col.Header = GetTranslation(99313, "ArticleName");
            col.Binding = new Binding("ArticleName");
            grid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = GetTranslation(10431, "ArticleNumber");
            col.Binding = new Binding("ArticleNumber");
            grid.Columns.Add(col);

            // "CurrentComponentList" gives six columns; the two history variants give seven, with
            // Session Date placed after ArticleNumber.
            if (StrEq(searchItem.TableName, "HistoryComponentList") == true ||
                StrEq(searchItem.TableName, "AllComponentList") == true)
            {
                col = new DataGridTextColumn();
                col.Header = GetTranslation(10432, "Session Date");
                col.Binding = new Binding("SessionDate");
                grid.Columns.Add(col);
            }

            col = new DataGridTextColumn();
            col.Header = GetTranslation(10401, "Job");
            col.Binding = new Binding("Job");
            grid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = GetTranslation(10403, "Device");
            col.Binding = new Binding("Device");
            grid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = GetTranslation(10301, "Patient");
            // The header says Patient, but the binding is PatientName, the property that formats
            // the name; the Company column below likewise binds CompanyName.
            col.Binding = new Binding("PatientName");
            grid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = GetTranslation(10006, "Company");
            col.Binding = new Binding("CompanyName");
            grid.Columns.Add(col);

        }

        /// <summary>
        /// A TableName matching none of the three values runs neither block and returns an empty
        /// list, which is still sorted and never null.
        /// </summary>
        public static List<SearchComponent> SearchItem(Jalroren.IDataLayer dataLayer, SearchFieldItem searchField, string searchText)
        {
            List<SearchComponent> resultList = new List<SearchComponent>();

            // "AllComponentList" runs both blocks, so its results combine current selections and
            // historical ones.
            if ((StrEq(searchField.TableName, "CurrentComponentList")) ||
                (StrEq(searchField.TableName, "AllComponentList")))
            {
                // Here the text filter is passed to MatchingItems, unlike the history block, which
                // matches ArticleName or ArticleNumber itself.
                var selectionItems = SearchTools.MatchingItems(dataLayer, "ComponentSelection", searchText, 0, false);

                // A null result and an empty one are both skipped, leaving the list as it was.
                if (selectionItems != null)
                {
                    if (selectionItems.Count > 0)
                    {
                        foreach (var selectionItem in selectionItems)
                        {
                            // Time period is checked on the job ancestor, not on the selection
                            // item.
                            if (PatientIsDeceased(selectionItem.Value) == false &&
                                JobIsClosed(selectionItem.Value) == false &&
                                ItemIncludedInTimePeriod(selectionItem.Value.FindAncestorOfType("Job")) == true &&
                                ItemIsMemberOfSite(selectionItem.Value) == true)
                            {
                                // The row wraps the selection item itself, so its properties walk
                                // up from the selection.
                                SearchComponent item = new SearchComponent(selectionItem.Value);
                                resultList.Add(item);
                            }
                        }
                    }
                }
            }

            if ((StrEq(searchField.TableName, "HistoryComponentList")) ||
                (StrEq(searchField.TableName, "AllComponentList")))
            {
                // Roots are fetched with an empty text, so all of them are returned; the text
                // filter is applied per component further down.
                var rootItems = SearchTools.MatchingItems(dataLayer, "ComponentSelectionRoot", string.Empty, 0, false);

                if (rootItems != null)
                {
                    if (rootItems.Count > 0)
                    {
                        foreach (var rootItem in rootItems)
                        {
                            // The site check on the root is repeated for each component below
                            // instead of being done here, so a non-site root still has its
                            // sessions walked.
                            if (PatientIsDeceased(rootItem.Value) == false &&
                                JobIsClosed(rootItem.Value) == false &&
                                ItemIncludedInTimePeriod(rootItem.Value.FindAncestorOfType("Job")) == true)
                            {
                                // Roots with no sessions container are skipped without adding
                                // anything.
                                Data.IInformationItem sessions = rootItem.Value.GetItem("ComponentSessions", "ComponentSelectionSessions", false);
                                if (sessions != null)
                                {
                                    var sessionItems = sessions.FindMatchingItems(null, "ComponentSelectionSession");

                                    if (sessionItems != null)
                                    {
                                        foreach (Data.IInformationItem sessionItem in sessionItems)
                                        {
                                            // Each selection found under a session becomes a
                                            // history row whose SessionDate comes from that
                                            // session.
                                            var componentItems = sessionItem.FindMatchingItems(null, "ComponentSelection");
                                            if (componentItems != null)
                                            {
                                                if (componentItems.Count > 0)
                                                {
                                                    foreach (Data.IInformationItem componentItem in componentItems)
                                                    {
                                                        // Called for every component, including when the
                                                        // search text is empty, before any of its properties
                                                        // are read here or by the row getters.
                                                        componentItem.EnsurePropertiesArePopulated();
                                                        if (!string.IsNullOrEmpty(searchText))
                                                        {
                                                            // Case-insensitive; the article name is tried before
                                                            // the article number, so a component matching both
                                                            // is added only once.
                                                            if (componentItem.GetValueAsString("ArticleName").Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                                            {
                                                                // The site check uses the root item, not the
                                                                // component, so all components of one root pass or
                                                                // fail it together.
                                                                if (ItemIsMemberOfSite(rootItem.Value) == true)
                                                                {
                                                                    SearchComponent item = new SearchComponent(componentItem);
                                                                    resultList.Add(item);
                                                                }
                                                            }
                                                            else if (componentItem.GetValueAsString("ArticleNumber").Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                                            {
                                                                if (ItemIsMemberOfSite(rootItem.Value) == true)
                                                                {
                                                                    SearchComponent item = new SearchComponent(componentItem);
                                                                    resultList.Add(item);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // With an empty search text every component of every
                                                            // session under a qualifying root is added, so
                                                            // history searches can return many rows.
                                                            if (ItemIsMemberOfSite(rootItem.Value) == true)
                                                            {
                                                                SearchComponent item = new SearchComponent(componentItem);
                                                                resultList.Add(item);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Ordinal, case-sensitive sort by ArticleName over the combined current and history
            // results.
            resultList.Sort(new Comparison<SearchComponent>(SortComponentList));

            // The list holds current rows followed by history rows before sorting; after the sort
            // they are interleaved by ArticleName.
            return resultList;
        }

        private static int SortComponentList(SearchComponent a, SearchComponent b)
        {
            // Ordinal comparison works on character codes: "Zeta" sorts before "alpha" because 'Z'
            // (0x5A) is lower than 'a' (0x61).
            return string.Compare(a.ArticleName, b.ArticleName, StringComparison.Ordinal);
        }
    }
}
