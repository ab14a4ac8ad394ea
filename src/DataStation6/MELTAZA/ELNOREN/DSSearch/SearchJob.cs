/*
 * Wraps job items from the information tree as search-result rows and runs job searches over them.
 * SearchItem gathers candidate jobs, filters each through IncludeItemInSearch, then dispatches on
 * the search field's TableName to one matcher that appends SearchJob wrappers to a shared list.
 * Candidate jobs come either from a cached list walked Company → Patient → Device → Job, or from a
 * fresh recursive search under Companies when a data layer is passed. Static caches for jobs,
 * device codes and job types are filled on first use, and no member of this class clears them. The
 * instance properties are what the DataGrid columns built by JobSearchResultGridColumns bind to by
 * name.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchJob : SearchProvider
    {
        /// <summary>
        /// Filled once by PopulateJobs; later searches without a data layer reuse it, so jobs added
        /// after the first fill are not seen on that path.
        /// </summary>
        private static ObservableCollection<IInformationItem> allJobs;
        /// <summary>
        /// Stays null when the Device Codes node or its categories are missing, so
        /// FindDeviceCode(Guid) retries the lookup on every call until it succeeds.
        /// </summary>
        private static ObservableCollection<IInformationItem> allDeviceCodes;
        /// <summary>
        /// Created empty even when the Job Types node is absent, so if the first call finds
        /// nothing, later calls keep returning the same empty collection.
        /// </summary>
        private static ObservableCollection<CategoryItem> jobTypes;
        /// <summary>
        /// Same lifetime rule as jobTypes: the first call fixes the contents, even when that first
        /// call finds no device codes.
        /// </summary>
        private static ObservableCollection<ComboBoxItem> deviceCodes;

        /// <summary>
        /// Climbs job → device → patient → company, matching the nesting PopulateJobs walks. Unlike
        /// PatientItem this uses plain member access, so a null item or a missing device or patient
        /// ancestor throws.
        /// </summary>
        public string Company => PropertyValue<string>(InformationItem.Parent.Parent.Parent, "Name");

        /// <summary>
        /// Read by SearchFields: only when it equals StrEng.System_GermanMarket is the Production
        /// ID field offered, so it must be set before SearchFields is called.
        /// </summary>
        public static int CurrentEdition { get; set; }

        /// <summary>
        /// Resolves the job's DeviceCode GUID property to the matching category's display name for
        /// the current language, or empty when there is none.
        /// </summary>
        public string DeviceCode => FindDeviceCode(InformationItem);

        public string ID => InformationItem.ID;

        /// <summary>
        /// Gives Guid.Empty when no item is wrapped, instead of throwing.
        /// </summary>
        public System.Guid InformationItemGUID
        {
            get
            {
                System.Guid guid = System.Guid.Empty;
                if (InformationItem != null)
                {
                    guid = InformationItem.Guid;
                }
                return guid;
            }
        }

        public string JobType => FindJobType(InformationItem);

        /// <summary>
        /// Example: LastName "Smith" and FirstName "Anna" give "Smith, Anna"; an empty first name
        /// gives just "Smith". A null last name with first name "Anna" gives ", Anna", because
        /// concatenating null adds nothing.
        /// </summary>
        public string Patient
        {
            get
            {
                var last = PropertyValue<string>(PatientItem, "LastName");
                var first = PropertyValue<string>(PatientItem, "FirstName");
                if (!string.IsNullOrEmpty(first))
                    last += ", " + first;

                return last;
            }
        }

        /// <summary>
        /// Two levels up: job → device → patient. The null-conditional chain yields null rather
        /// than throwing when the item or device is missing.
        /// </summary>
        public IInformationItem PatientItem => InformationItem?.Parent?.Parent;

        /// <summary>
        /// Nothing in this class sets it, yet the grid's Job Type column binds here rather than to
        /// JobType, so that column stays blank unless a caller fills it.
        /// </summary>
        public string TranslatedJobType { get; set; }

        public SearchJob() { }

        /// <summary>
        /// Chains to the parameterless constructor before storing the wrapped item.
        /// </summary>
        public SearchJob(IInformationItem item): this ()
        {
            InformationItem = item;
        }

        /// <summary>
        /// Returns null when the manager, site root, settings node or the Job Types path is
        /// missing, so callers must null-check.
        /// </summary>
        private static IInformationItem JobTypesInformationItem()
        {
            IInformationItem jt = null;
            var sr = InformationManager.GetInstance()?.SiteRootItem;
            var ss = sr?.GetItem(nameof(SiteSettings), nameof(SiteLocalisationSettings), false);
            if (ss != null)
            {
                jt = ss.GetItemByPath($"{nameof(SiteLocalisationSettings)}:Categories\\Categories:Job Types", false);
            }
            return jt;
        }

        /// <summary>
        /// Only tests that the node exists; it neither builds nor touches the jobTypes cache.
        /// </summary>
        public static bool JobTypesAvailable()
        {
            return JobTypesInformationItem()!=null;
        }

        /// <summary>
        /// Each entry takes its Index from the category, defaulting to -1 when there is none. The
        /// returned collection is the shared static instance, so a caller that edits it changes it
        /// for every other caller.
        /// </summary>
        public static ObservableCollection<CategoryItem> PopulateAvailableJobTypes()
        {
            if (jobTypes == null)
            {
                jobTypes = new ObservableCollection<CategoryItem>();
                IList<IInformationItem> itemJobs = JobTypesInformationItem()?.FindMatchingItems(null, "Category", false);
                if (itemJobs != null)
                {
                    foreach (IInformationItem itemJob in itemJobs)
                    {
                        CategoryItem ci = new CategoryItem
                        {
                            Text = GetDisplayName(itemJob),
                            Index = itemJob.GetValueAsInt("Index",-1)
                        };
                        jobTypes.Add(ci);
                    }
                }
            }
            return jobTypes;
        }

        public static bool DeviceCodesAvailable()
        {
            return DeviceCodeInformationItem() != null;
        }

        /// <summary>
        /// Each entry's Content is the category's DisplayName for the current language, keyed as
        /// "DisplayName_" plus LanguageOB. No index is kept, so the order is whatever
        /// FindMatchingItems returns.
        /// </summary>
        public static ObservableCollection<ComboBoxItem> PopulateAvailableDeviceCodes()
        {
            if (deviceCodes == null)
            {
                deviceCodes = new ObservableCollection<ComboBoxItem>();
                var itemDeviceCodes = DeviceCodeInformationItem()?.FindMatchingItems(null, "Category", false);
                if (itemDeviceCodes != null)
                {
                    foreach (IInformationItem itemDeviceCode in itemDeviceCodes)
                    {
                        ComboBoxItem ci = new ComboBoxItem
                        {
                            Content = itemDeviceCode.GetValueAsString("DisplayName_" + LanguageOB)
                        };
                        deviceCodes.Add(ci);
                    }
                }
            }
            return deviceCodes;
        }

        /// <summary>
        /// Same lookup as JobTypesInformationItem but ending at the Device Codes node, with the
        /// same null result for any missing step.
        /// </summary>
        private static IInformationItem DeviceCodeInformationItem()
        {
            IInformationItem dc = null;
            var sr = InformationManager.GetInstance()?.SiteRootItem;
            var ss = sr?.GetItem(nameof(SiteSettings), nameof(SiteLocalisationSettings), false);
            if (ss!=null)
            {
               dc = ss.GetItemByPath($"{nameof(SiteLocalisationSettings)}:Categories\\Categories:Device Codes",false);
            }
            return dc;
        }

        /// <summary>
        /// Fields come out in the order Production ID (German market edition only), Job ID, Job
        /// Type, Device Code. Their TableName strings must stay equal to the names SearchItem
        /// tests; any other TableName falls through to SearchCustomField.
        /// </summary>
        public static IList<SearchFieldItem> SearchFields(bool includeJobType = true, bool includeDeviceCode = true)
        {
            IList<SearchFieldItem> fields = new List<SearchFieldItem>();
            SearchFieldItem item;
            if (CurrentEdition == (int)StrEng.System_GermanMarket)
            {
                item = new SearchFieldItem("Production ID", (int)StrEng.Lable_ProductionID, "System.String", "ProductionID");
                fields.Add(item);
            }

            item = new SearchFieldItem("Job ID", (int)Translation.BGE_ID, "System.String", "JobID");
            fields.Add(item);

            if (includeJobType)
            {
                item = new SearchFieldItem("Job Type", (int)StrEng.Lbl_JobType, "System.String", "JobType");
                fields.Add(item);
            }

            if (includeDeviceCode)
            {
                item = new SearchFieldItem("Device Code", (int)StrEng.Lable_DeviceCode, "System.String", "DeviceCode");
                fields.Add(item);
            }
            return fields;
        }

        /// <summary>
        /// Clears and rebuilds the columns on each call, in the order ID, Job Type, Device Code,
        /// Patient, Company. Bindings use nameof, so renaming a property keeps the column bound.
        /// Classic mode drops the Device Code column.
        /// </summary>
        public static void JobSearchResultGridColumns(DataGrid jobSearchResultGrid, SearchFieldItem searchItem, bool isClassicMode = false)
        {
            jobSearchResultGrid.Columns.Clear();
            DataGridTextColumn column = new DataGridTextColumn
            {
                Header = GetTranslation((int)Translation.BGE_ID, "Job ID"),
                Binding = new System.Windows.Data.Binding($"{nameof(ID)}")
            };
            jobSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn
            {
                Header = GetTranslation((int)StrEng.Lbl_JobType, "Job Type"),
                Binding = new System.Windows.Data.Binding($"{nameof(TranslatedJobType)}")
            };
            jobSearchResultGrid.Columns.Add(column);

            if (!isClassicMode)
            {
                column = new DataGridTextColumn
                {
                    Header = GetTranslation((int)StrEng.Lable_DeviceCode, "Device Code"),
                    Binding = new System.Windows.Data.Binding($"{nameof(DeviceCode)}")
                };
                jobSearchResultGrid.Columns.Add(column);
            }
            column = new DataGridTextColumn
            {
                Header = GetTranslation((int)Translation.BA_Patient, "Patient"),
                Binding = new System.Windows.Data.Binding($"{nameof(Patient)}")
            };
            jobSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn
            {
                Header = GetTranslation((int)StrEng.Lbl_Company, "Company"),
                Binding = new System.Windows.Data.Binding($"{nameof(Company)}")
            };
            jobSearchResultGrid.Columns.Add(column);
        }

        /// <summary>
        /// Empty search text matches every job in the site; otherwise a job matches when its ID
        /// contains the text, ignoring case. The &amp;&amp; evaluates the text test first, so the
        /// site check runs only on text matches.
        /// </summary>
        private static void SearchJobId(List<SearchJob> list, IInformationItem jobItem, string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                if (StringUtilities.Contains(jobItem.ID, searchText, System.StringComparison.OrdinalIgnoreCase)
                    && ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
            else
            {
                if (ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// The site check comes first. A match needs a property keyed by the field's TableName
        /// whose value is a non-empty string containing the text; the `as string` cast turns
        /// non-string values into null, so those jobs are skipped.
        /// </summary>
        private static void SearchCustomField(SearchFieldItem searchFild, List<SearchJob> list, IInformationItem jobItem, string searchText)
        {
            if (ItemIsMemberOfSite(jobItem))
            {
                if (!string.IsNullOrEmpty(searchText))
                {
                    if (jobItem.Properties.ContainsKey(searchFild.TableName))
                    {
                        var jobCustomValue = jobItem.Properties[searchFild.TableName].Value as string;
                        if (!string.IsNullOrEmpty(jobCustomValue)
                            && StringUtilities.Contains(jobCustomValue, searchText, System.StringComparison.OrdinalIgnoreCase))
                        {
                            SearchJob item = new SearchJob(jobItem);
                            list.Add(item);
                        }
                    }
                }
                else
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Matches against the resolved job-type name from FindJobType, so the user's text is
        /// compared with the display name, not the stored GUID.
        /// </summary>
        private static void SearchJobType(List<SearchJob> list, IInformationItem jobItem, string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                if (StringUtilities.Contains(FindJobType(jobItem), searchText, System.StringComparison.OrdinalIgnoreCase)
                    && ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
            else
            {
                if (ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Like SearchJobType but against the device code display name; jobs with no device code
        /// GUID resolve to empty and match only empty search text.
        /// </summary>
        private static void SearchDeviceCode(List<SearchJob> list, IInformationItem jobItem, string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                if (StringUtilities.Contains(FindDeviceCode(jobItem), searchText, System.StringComparison.OrdinalIgnoreCase)
                    && ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
            else
            {
                if (ItemIsMemberOfSite(jobItem))
                {
                    SearchJob item = new SearchJob(jobItem);
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Unlike the other fields this needs an exact match, ignoring case, not a substring. The
        /// job must have exactly one Order child, and the text must equal that child's ID, so jobs
        /// with zero or several orders are never returned.
        /// </summary>
        private static void SearchProductionId(List<SearchJob> list, IInformationItem jobItem, string searchText)
        {
            if (ItemIsMemberOfSite(jobItem))
            {
                if (!string.IsNullOrEmpty(searchText))
                {
                    // ToLower uses the current culture on both sides, so the comparison stays
                    // consistent within one run.
                    var query = searchText.ToLower();

                    IList<IInformationItem> itemsProductionId = ((IInformationItemContainer)jobItem).FindMatchingItems(null, "Order", false);
                    if (itemsProductionId != null && itemsProductionId.Count == 1 && query == itemsProductionId[0].ID.ToLower())
                    {
                        SearchJob item = new SearchJob(jobItem);
                        list.Add(item);
                    }
                }
                else
                {
                    // With empty text, jobs with exactly one order are listed only if they are
                    // neither deleted nor newly added.
                    IList<IInformationItem> itemsProductionId = ((IInformationItemContainer)jobItem).FindMatchingItems(null, "Order", false);
                    if (itemsProductionId != null && itemsProductionId.Count == 1 && !jobItem.IsDeleted && !jobItem.IsAdded)
                    {
                        SearchJob item = new SearchJob(jobItem);
                        list.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// All four checks must pass, and &amp;&amp; stops at the first failure, so later checks
        /// are skipped for jobs already excluded.
        /// </summary>
        private static bool IncludeItemInSearch(IInformationItem jobItem)
        {

            bool include = false;

            include = !ItemIsDeleted(jobItem) &&
                      !JobIsClosed(jobItem) &&
                      !PatientIsDeceased(jobItem) &&
                      ItemIncludedInTimePeriod(jobItem);

            return include;
        }

        /// <summary>
        /// The dataLayer argument only chooses the source. Null uses the cached four-level walk.
        /// Any other value runs a fresh recursive search on every call, and gives an empty list
        /// when the Companies node is missing.
        /// </summary>
        private static IList<IInformationItem> CollectJobItems(IDataLayer dataLayer = null)
        {
            IList<IInformationItem> items = new List<IInformationItem>();

            if (dataLayer == null)
            {
                PopulateJobs();
                items = allJobs;
            }
            else
            {
                // Here GetInstance() is used without the null check the category helpers apply.
                IInformationItem itemCompanies = InformationManager.GetInstance().SiteRootItem.GetItemByPath("Companies:Companies", false);
                if (itemCompanies != null)
                {
                    items = itemCompanies.FindMatchingItems(null, "Job", true); // Searches recursivly for job items
                }
            }
            return items;
        }

        /// <summary>
        /// Exactly one matcher runs per included job, so each job is added at most once per call.
        /// StrEq decides which field's rules apply.
        /// </summary>
        public static List<SearchJob> SearchItem(IDataLayer dataLayer, SearchFieldItem searchFild, string searchText)
        {
            var list = new List<SearchJob>();

            IList<IInformationItem> itemJobs = CollectJobItems(dataLayer);

            foreach (IInformationItem itemJob in itemJobs)
            {
                if (IncludeItemInSearch(itemJob))
                {
                    if (StrEq(searchFild.TableName, "JobID"))
                    {
                        SearchJobId(list, itemJob, searchText);
                    }
                    else if (StrEq(searchFild.TableName, nameof(JobType)))
                    {
                        SearchJobType(list, itemJob, searchText);
                    }
                    else if (StrEq(searchFild.TableName, nameof(DeviceCode)))
                    {
                        SearchDeviceCode(list, itemJob, searchText);
                    }
                    else if (StrEq(searchFild.TableName, "ProductionID"))
                    {
                        SearchProductionId(list, itemJob, searchText);
                    }
                    else
                    {
                        SearchCustomField(searchFild, list, itemJob, searchText);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Fallback order: a JobType GUID resolves to the category's display name. Otherwise, for
        /// items of type "Job", it tries the JobType string, then LegacyJobType, then the parent
        /// device's DeviceType. A non-Job item without a GUID yields empty.
        /// </summary>
        private static string FindJobType(IInformationItem item)
        {
            string jobType = string.Empty;

            if (item != null)
            {
                var jobTypeGuid = PropertyValue<System.Guid>(item, nameof(JobType));
                if (jobTypeGuid != System.Guid.Empty)
                {
                    jobType = GetDisplayName(FindJobType(jobTypeGuid));
                }
                else if (item.ItemTypeName == "Job")
                {
                    jobType = PropertyValue<string>(item, nameof(JobType));
                    if (string.IsNullOrEmpty(jobType))
                    {
                        // it's the old ELNOREN version jobtype
                        jobType = PropertyValue<string>(item, "LegacyJobType");
                        if (string.IsNullOrEmpty(jobType))
                        {
                            jobType = PropertyValue<string>(item.Parent, "DeviceType");
                        }
                    }
                }
            }
            return jobType;
        }

        /// <summary>
        /// Only the GUID form is supported; an item without a DeviceCode GUID yields empty rather
        /// than a fallback.
        /// </summary>
        private static string FindDeviceCode(IInformationItem item)
        {
            string deviceCode = string.Empty;

            if (item != null)
            {
                var jobDeviceGuid = PropertyValue<System.Guid>(item, nameof(DeviceCode));
                if (jobDeviceGuid != System.Guid.Empty)
                {
                    deviceCode = PropertyValue<string>(FindDeviceCode(jobDeviceGuid), "DisplayName_" + LanguageOB);
                }
            }
            return deviceCode;
        }

        /// <summary>
        /// Walks exactly four fixed levels, not recursively, so jobs nested anywhere else are
        /// missed, whereas the data-layer path in CollectJobItems searches recursively. The
        /// Companies lookup result is used without a null check.
        /// </summary>
        private static void PopulateJobs()
        {
            if (allJobs == null)
            {
                allJobs = new ObservableCollection<IInformationItem>();
                var i = InformationManager.GetInstance().SiteRootItem;
                IList<IInformationItem> itemCompanies = (i.GetItem("Companies", "Companies", false)).FindMatchingItems(null, "Company", false);
                foreach (IInformationItem itemCompany in itemCompanies)
                {
                    IList<IInformationItem> itemPatients = ((IInformationItemContainer)itemCompany).FindMatchingItems(null, "Patient", false);
                    foreach (IInformationItem itemPatient in itemPatients)
                    {
                        IList<IInformationItem> itemDevices = ((IInformationItemContainer)itemPatient).FindMatchingItems(null, "Device", false);
                        foreach (IInformationItem itemDevice in itemDevices)
                        {
                            IList<IInformationItem> itemJobs = ((IInformationItemContainer)itemDevice).FindMatchingItems(null, "Job", false);
                            foreach (IInformationItem itemJob in itemJobs)
                            {
                                allJobs.Add(itemJob);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Fills the allDeviceCodes cache on first success, then scans it in order. If two
        /// categories share a GUID, the first one wins. An empty GUID or a missing cache returns
        /// null.
        /// </summary>
        private static IInformationItem FindDeviceCode(System.Guid jobDeviceGuid)
        {
            IInformationItem jobDeviceCode = null;

            if (allDeviceCodes == null)
            {
                // This local shadows the static deviceCodes field; it holds only the category node
                // for this lookup.
                var deviceCodes = InformationManager.GetInstance().SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Device Codes", false);
                if (deviceCodes!=null)
                {
                    IList<IInformationItem> deviceCodeItems = deviceCodes.FindMatchingItems(null, "Category", false);
                    if (deviceCodeItems!=null)
                    {
                        allDeviceCodes = new ObservableCollection<IInformationItem>();
                        foreach (IInformationItem deviceCodeItem in deviceCodeItems)
                        {
                            allDeviceCodes.Add(deviceCodeItem);
                        }
                    }
                }
            }

            // look up jobDeviceGuid in allDeviceCodes collection
            if (jobDeviceGuid != System.Guid.Empty && allDeviceCodes!=null)
            {
                foreach (var deviceCode in allDeviceCodes)
                {
                    if (PropertyValue<System.Guid>(deviceCode, "CategoryGUID") == jobDeviceGuid)
                    {
                        jobDeviceCode = deviceCode;
                        break;
                    }
                }
            }
            return jobDeviceCode;
        }

        /// <summary>
        /// Nothing is cached: each call resolves the path again and scans SubItems, so every row's
        /// JobType lookup walks the category list. The ItemType check skips non-category children,
        /// and the first GUID match wins.
        /// </summary>
        private static IInformationItem FindJobType(System.Guid jobTypeGuid)
        {
            IInformationItem item = null;
            if (jobTypeGuid != System.Guid.Empty)
            {
                var parenItem = InformationManager.GetInstance().SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Job Types", false);
                if (parenItem != null)
                {
                    foreach (IInformationItem subItem in parenItem.SubItems.Values)
                    {
                        if (subItem.ItemType.Name == "Category" && 
                            PropertyValue<System.Guid>(subItem, "CategoryGUID") == jobTypeGuid)
                        {
                            item = subItem;
                            break;
                        }
                    }
                }
            }
            return item;
        }



    }
}
