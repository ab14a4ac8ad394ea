/*
 * Turns note items found by a search into rows for a WPF DataGrid. Each row shows the note's text,
 * category and signer, plus the IDs or names of the job, device, patient and company that enclose
 * it, found by walking up the item tree. SearchItem picks a search mode from the field's TableName
 * and pulls candidate notes through SearchTools.MatchingItems. It keeps only the notes that pass
 * NoteItemValid and wraps each one in a SearchNote. SearchFields and DefaultSearchField offer the
 * field choices, and NoteSearchResultGridColumns builds columns whose binding paths must match the
 * property names here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchNote : SearchProvider
    {
        /// <summary>
        /// Shared by every instance and filled lazily by PopulateAvailableNoteCategories. Within
        /// this class it is assigned only once, so categories added later, or a change of
        /// LanguageOB, are not picked up.
        /// </summary>
        private static ObservableCollection<CategoryItem> noteCategories;

        public SearchNote()
        {
        }

        /// <summary>
        /// Used by SearchItem to wrap each accepted note item; the item is stored in the base
        /// class's InformationItem, which every property below reads.
        /// </summary>
        public SearchNote(IInformationItem item)
            : base()
        {
            InformationItem = item;
        }

        public Guid InformationItemGUID
        {
            get
            {
                // Returns the GUID of the nearest Note item's parent, not of the note itself. It
                // stays Guid.Empty when there is no item, no Note ancestor, or a parentless Note.
                Guid result = Guid.Empty;
                if (InformationItem != null)
                {
                    IInformationItem noteItem = InformationItem.FindAncestorOfType("Note");
                    if (noteItem != null && noteItem.Parent != null)
                        result = noteItem.Parent.Guid;
                }

                return result;
            }
        }

        public string NoteContent
        {
            get
            {
                return PropertyValue<string>("NoteText");
            }
        }

        public string NoteCategory
        {
            get
            {
                // The note stores its category as a Guid, so the shown text comes from
                // FindNoteCategory.
                Guid id = PropertyValue<Guid>("Category");
                return FindNoteCategory(id);
            }
        }

        public string Job
        {
            get
            {
                string result = string.Empty;
                // Unlike InformationItemGUID, this and the ancestor lookups below need
                // InformationItem to be set. They return an empty string when no ancestor of the
                // type exists.
                IInformationItem item = InformationItem.FindAncestorOfType("Job");
                if (item != null)
                    result = item.ID;

                return result;
            }
        }

        public string Device
        {
            get
            {
                string result = string.Empty;
                IInformationItem item = InformationItem.FindAncestorOfType("Device");
                if (item != null)
                    result = item.ID;

                return result;
            }
        }

        public IInformationItem PatientItem
        {
            get
            {
                return InformationItem.FindAncestorOfType("Patient");
            }
        }


        public string PatientName
        {
            get
            {
                // Builds "LastName, FirstName": for LastName "Smith" and FirstName "Ann" it gives
                // "Smith, Ann". With an empty first name it gives just "Smith", and with no
                // Patient ancestor an empty string.
                string result = string.Empty;
                if (PatientItem != null)
                {
                    result = PropertyValue<string>(PatientItem, "LastName");
                    string firstName = PropertyValue<string>(PatientItem, "FirstName");
                    if (!string.IsNullOrEmpty(firstName))
                        result = result + ", " + firstName;
                }

                return result;
            }
        }

        public string Patient
        {
            get
            {
                string result = string.Empty;
                IInformationItem item = InformationItem.FindAncestorOfType("Patient");
                if (item != null)
                    result = item.ID;

                return result;
            }
        }

        public string CompanyName
        {
            get
            {
                // CompanyName gives the company's Name property for display, while Company below
                // gives its item ID.
                string result = string.Empty;
                IInformationItem item = InformationItem.FindAncestorOfType("Company");
                if (item != null)
                    result = PropertyValue<string>(item, "Name");

                return result;
            }
        }

        public string Company
        {
            get
            {
                string result = string.Empty;
                IInformationItem item = InformationItem.FindAncestorOfType("Company");
                if (item != null)
                    result = item.ID;

                return result;
            }
        }

        public string SignedBy
        {
            get
            {
                string result = string.Empty;
                // Unsigned notes give an empty string. Signed ones prefer the user's display name,
                // fall back to the user name, and give empty when both are empty.
                if (InformationItem.IsSigned)
                {
                    IOBUser user = InformationItem.SignableSetBelongedTo.Signature.User;

                    if (!string.IsNullOrEmpty(user.UserDisplayName))
                        result = user.UserDisplayName;
                    else if (!string.IsNullOrEmpty(user.UserName))
                        result = user.UserName;
                }
                return result;
            }
        }

        public static IList<SearchFieldItem> SearchFields()
        {
            // The last argument of each field is the TableName that SearchItem compares against.
            // The three keys "NoteContent", "NoteCategory" and "NoteSignedBy" must stay in step
            // with it.
            List<SearchFieldItem> fields = new List<SearchFieldItem>();

            SearchFieldItem item = new SearchFieldItem("Note content", (int)OBDynamicStrings.Notecontent, typeof(String).FullName, "NoteContent");
            fields.Add(item);
            item = new SearchFieldItem("Note category", (int)OBDynamicStrings.NoteCategory, typeof(String).FullName, "NoteCategory");
            fields.Add(item);
            item = new SearchFieldItem("Signed by", (int)OBDynamicStrings.SignedBy, typeof(String).FullName, "NoteSignedBy");
            fields.Add(item);

            return fields;
        }

        public static SearchFieldItem DefaultSearchField()
        {
            return new SearchFieldItem("Note content", (int)OBDynamicStrings.Notecontent, typeof(String).FullName, "NoteContent");
        }

        public static void NoteSearchResultGridColumns(DataGrid noteSearchResultGrid, SearchFieldItem searchItem)
        {
            // Clearing first lets the grid be rebuilt on every search without stacking duplicate
            // columns. The same seven columns are added whatever searchItem holds.
            noteSearchResultGrid.Columns.Clear();

            DataGridTextColumn column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Notecontent, "Note content"),
                Binding = new Binding("NoteContent")
            };
            noteSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.NoteCategory, "Note category"),
                Binding = new Binding("NoteCategory")
            };
            noteSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.SignedBy, "Signed by"),
                Binding = new Binding("SignedBy")
            };
            noteSearchResultGrid.Columns.Add(column);

            // The Company column binds to CompanyName, so it shows the company's name. The
            // Patient, Device and Job columns bind to the ID properties.
            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Company, "Company"),
                Binding = new Binding("CompanyName")
            };
            noteSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Patient, "Patient"),
                Binding = new Binding("Patient")
            };
            noteSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Device, "Device"),
                Binding = new Binding("Device")
            };
            noteSearchResultGrid.Columns.Add(column);

            column = new DataGridTextColumn()
            {
                Header = GetTranslation((int)OBDynamicStrings.Job, "Job"),
                Binding = new Binding("Job")
            };
            noteSearchResultGrid.Columns.Add(column);
        }

        public static List<SearchNote> SearchItem(IDataLayer dl, SearchFieldItem searchFild, string searchText)
        {
            List<SearchNote> result = new List<SearchNote>();


            // Content search is the only mode that passes searchText on to MatchingItems, so the
            // data layer does the text matching here.
            if (StrEq(searchFild.TableName, "NoteContent"))
            {
                Dictionary<Guid, IInformationItem> resultsSet = SearchTools.MatchingItems(dl, "NoteContent", searchText, 0, false);
                if (resultsSet != null && resultsSet.Count > 0)
                {
                    foreach (KeyValuePair<Guid, IInformationItem> keyPair in resultsSet)
                    {
                        IInformationItem item = keyPair.Value;
                        if (NoteItemValid(item))
                        {
                            SearchNote noteItem = new SearchNote(item);
                            result.Add(noteItem);
                        }
                    }
                }
            }
            else
                if (StrEq(searchFild.TableName, "NoteCategory"))
            {
                // Category search fetches every note-content item by passing an empty search
                // string, then filters in memory on the resolved category text. An empty
                // searchText keeps every valid note.
                Dictionary<Guid, IInformationItem> resultsSet = SearchTools.MatchingItems(dl, "NoteContent", string.Empty, 0, false);
                if (resultsSet != null && resultsSet.Count > 0)
                {
                    foreach (KeyValuePair<Guid, IInformationItem> keyPair in resultsSet)
                    {
                        IInformationItem item = keyPair.Value;
                        if (NoteItemValid(item))
                        {
                            if (!string.IsNullOrEmpty(searchText))
                            {
                                // The category Guid is read from the matched item itself, resolved
                                // to text, and compared with OrdinalIgnoreCase.
                                if (StringUtilities.Contains(FindNoteCategory(PropertyValue<Guid>(item, "Category")), searchText, StringComparison.OrdinalIgnoreCase))
                                {
                                    SearchNote noteItem = new SearchNote(keyPair.Value);
                                    result.Add(noteItem);
                                }
                            }
                            else
                            {
                                SearchNote noteItem = new SearchNote(keyPair.Value);
                                result.Add(noteItem);
                            }
                        }
                    }
                }
            }
            else
                    if (StrEq(searchFild.TableName, "NoteSignedBy"))
            {
                // Signed-by search also fetches every note-content item and filters in memory; an
                // empty searchText keeps every valid note.
                Dictionary<Guid, IInformationItem> resultsSet = SearchTools.MatchingItems(dl, "NoteContent", string.Empty, 0, false);
                if (resultsSet != null && resultsSet.Count > 0)
                {
                    foreach (KeyValuePair<Guid, IInformationItem> keyPair in resultsSet)
                    {
                        IInformationItem item = keyPair.Value;
                        if (NoteItemValid(item))
                        {
                            if (!string.IsNullOrEmpty(searchText))
                            {
                                // NoteItemValid has already required IsSigned, so each item
                                // reaching here is signed. The display name is tested first, and
                                // the user name only when that fails, so each note is added at
                                // most once.
                                IOBUser user = item.SignableSetBelongedTo.Signature.User;
                                if (StringUtilities.Contains(user.UserDisplayName, searchText, StringComparison.OrdinalIgnoreCase))
                                {
                                    SearchNote noteItem = new SearchNote(item);
                                    result.Add(noteItem);
                                }
                                else
                                    if (StringUtilities.Contains(user.UserName, searchText, StringComparison.OrdinalIgnoreCase))
                                {
                                    SearchNote noteItem = new SearchNote(item);
                                    result.Add(noteItem);
                                }
                            }
                            else
                            {
                                SearchNote noteItem = new SearchNote(item);
                                result.Add(noteItem);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A note passes only if its patient is not deceased and its job is not closed, unless
        /// IncludeClosedJobs is true. It must also belong to the site, be signed, and have its
        /// enclosing Note item fall inside the time period. Deceased patients are excluded here
        /// whatever IncludeDeceasedPatients says.
        /// </summary>
        private static bool NoteItemValid(IInformationItem item)
        {
            bool result = false;

            if (PatientIsDeceased(item) == false)
            {
                if (IncludeClosedJobs == true || JobIsClosedCheck(item) == false)
                {
                    if (ItemIsMemberOfSite(item) == true && item.IsSigned && ItemIncludedInTimePeriod(FindNoteItem(item)))
                        result = true;
                }
            }

            return result;
        }

        public static ObservableCollection<CategoryItem> PopulateAvailableNoteCategories()
        {
            // Built only on the first call; later calls return the same collection, so callers
            // share and can observe one instance.
            if (noteCategories == null)
            {
                noteCategories = new ObservableCollection<CategoryItem>();

                // Note categories are stored as child items of the General, Job and Device note category items

                IInformationItem globalSettings = ((IInformationItemContainer)InformationManager.GetInstance().SiteRootItem).GetItem("SiteSettings", "SiteLocalisationSettings", false);
                // The three category groups are read in the order General, Job, Device, and any
                // group whose path is missing is skipped. Because duplicates are dropped by text,
                // a General category hides a Job or Device category with the same display name.
                IInformationItem generalCategoryItem = globalSettings.GetItemByPath("SiteLocalisationSettings:Categories\\Categories:General Notes");
                IInformationItem jobCategoryItem = globalSettings.GetItemByPath("SiteLocalisationSettings:Categories\\Categories:Job Notes");
                IInformationItem deviceCategoryItem = globalSettings.GetItemByPath("SiteLocalisationSettings:Categories\\Categories:Device Notes");

                if (generalCategoryItem != null)
                {
                    // The false argument is passed the same way for all three groups, so each
                    // group is searched under identical settings.
                    IList<IInformationItem> categoryItems = generalCategoryItem.FindMatchingItems(null, "Category", false);
                    if (categoryItems != null)
                    {
                        foreach (IInformationItem item in categoryItems)
                        {
                            AddToNoteCategoriesList(noteCategories, item);
                        }
                    }
                }

                if (jobCategoryItem != null)
                {
                    IList<IInformationItem> categoryItems = jobCategoryItem.FindMatchingItems(null, "Category", false);
                    if (categoryItems != null)
                    {
                        foreach (IInformationItem item in categoryItems)
                        {
                            AddToNoteCategoriesList(noteCategories, item);
                        }
                    }
                }

                if (deviceCategoryItem != null)
                {
                    IList<IInformationItem> categoryItems = deviceCategoryItem.FindMatchingItems(null, "Category", false);
                    if (categoryItems != null)
                    {
                        foreach (IInformationItem item in categoryItems)
                        {
                            AddToNoteCategoriesList(noteCategories, item);
                        }
                    }
                }
            }
            return noteCategories;
        }

        private static void AddToNoteCategoriesList(ObservableCollection<CategoryItem> noteCategoryItems, IInformationItem item)
        {
            // The display text depends on the current LanguageOB, since it reads the property
            // "DisplayName_" plus that value. An entry is added only if no existing entry has the
            // same text.
            string newTxt = item.GetValueAsString("DisplayName_" + LanguageOB);
            if (noteCategoryItems.Count((x) => { return x.Text.ToString(System.Globalization.CultureInfo.InvariantCulture) == newTxt; }) == 0)
            {
                // Missing values fall back to colour "#FFFFFF" and index -1.
                CategoryItem categoryItem = new CategoryItem()
                {
                    Colour = item.GetValueAsString("Colour", "#FFFFFF"),
                    Text = newTxt,
                    Index = item.GetValueAsInt("Index", -1)
                };
                noteCategoryItems.Add(categoryItem);
            }
        }

        /// <summary>
        /// Reads IsClosed from the first Status item under the note's Job ancestor. A note with no
        /// Job ancestor, or a job with no Status item, counts as open (false).
        /// </summary>
        private static bool JobIsClosedCheck(IInformationItem item)
        {
            bool result = false;

            if (item != null)
            {
                IInformationItem job = item.FindAncestorOfType("Job");
                if (job != null)
                {
                    IList<IInformationItem> process = job.FindMatchingItems("Status", "Status");
                    if (process != null && process.Count > 0)
                    {
                        result = process[0].GetValueAsBool("IsClosed");
                    }
                }
            }

            return result;
        }

        private static IInformationItem FindNoteItem(IInformationItem item)
        {
            return item.FindAncestorOfType("Note");
        }

        /// <summary>
        /// Starts at the parent, so the note item itself is never returned. It climbs until it
        /// finds an item whose ItemType has CanOwnNotes set to true, and returns null when no
        /// ancestor qualifies. For example, if the note sits under a device that cannot own notes,
        /// which sits under a job that can, the job is returned.
        /// </summary>
        public IInformationItem GetNoteOwner()
        {
            IInformationItem result = null;

            if (InformationItem != null)
            {
                IInformationItem parent = InformationItem.Parent;

                while (parent != null)
                {
                    if (parent.ItemType.GetValueAsBool("CanOwnNotes") == true)
                    {
                        result = parent;
                        break;
                    }
                    parent = parent.Parent;
                }
            }

            return result;
        }
    }
}
