/*
 * Wraps an attachment item from the data layer as one row of search results and exposes the values
 * that row shows. SearchItem fetches every "Attachment" item and keeps those that pass
 * AttachmentItemValid and whose NoteContent ancestor is signed. It then filters them by label,
 * filename or signer, depending on the chosen field, and returns the rows sorted by Name.
 * AttachmentSearchResultGridColumns binds grid columns to these properties by name, and each
 * property walks up from the stored item to the ancestor it needs. SearchFields and
 * DefaultSearchField supply the field choices, whose TableName selects the SearchItem branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchAttachment : SearchProvider
    {
        /// <summary>
        /// Cached result of AttachmentItem for the Name getter; it stays null, and is looked up
        /// again on each read, while the stored item is not of type "Attachment".
        /// </summary>
        private Data.IInformationItem attachmentItem;

        /// <summary>
        /// Gives "LastName, FirstName" of the nearest Patient ancestor, so "Smith" and "John" give
        /// "Smith, John". With no first name only the last name is shown, and the result is empty
        /// when there is no Patient ancestor.
        /// </summary>
        public string Patient
        {
            get
            {
                string patientName = string.Empty;
                Data.IInformationItem patientItem = InformationItem.FindAncestorOfType("Patient");
                if (patientItem != null)
                {
                    patientName = PropertyValue<string>(patientItem, "LastName");
                    string firstName = PropertyValue<string>(patientItem, "FirstName");
                    string patientID = patientItem.ID;
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        patientName += ", " + firstName;
                    }
                }
                return patientName;
            }
        }

        /// <summary>
        /// ID of the nearest Job ancestor, or an empty string when there is none; Device below
        /// works the same way.
        /// </summary>
        public string Job
        {
            get
            {
                string id = string.Empty;
                Data.IInformationItem jobItem = InformationItem.FindAncestorOfType("Job");
                if (jobItem != null)
                {
                    id = jobItem.ID;
                }
                return id;
            }
        }

        public string Device
        {
            get
            {
                string id = string.Empty;
                Data.IInformationItem deviceItem = InformationItem.FindAncestorOfType("Device");
                if (deviceItem != null)
                {
                    id = deviceItem.ID;
                }
                return id;
            }
        }

        /// <summary>
        /// Unlike Job and Device, shows the company's Name property rather than its ID.
        /// </summary>
        public string Company
        {
            get
            {
                string id = string.Empty;
                Data.IInformationItem companyItem = InformationItem.FindAncestorOfType("Company");
                if (companyItem != null)
                {
                    id = PropertyValue<string>(companyItem, "Name");
                }
                return id;
            }
        }

        /// <summary>
        /// Looks the Patient ancestor up again on every read; PatientName reads it up to three
        /// times.
        /// </summary>
        public Data.IInformationItem PatientItem
        {
            get
            {
                return InformationItem.FindAncestorOfType("Patient");
            }
        }

        /// <summary>
        /// Same format as Patient: "LastName, FirstName", or the last name alone when the first
        /// name is empty.
        /// </summary>
        public string PatientName
        {
            get
            {
                string pName = string.Empty;
                if (PatientItem != null)
                {
                    pName = PropertyValue<string>(PatientItem, "LastName");
                    string firstName = PropertyValue<string>(PatientItem, "FirstName");
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        pName += ", " + firstName;
                    }
                }
                return pName;
            }
        }

        /// <summary>
        /// Reads the Guid in the Category property of the NoteContent ancestor and lets
        /// FindNoteCategory turn it into the text shown in the grid.
        /// </summary>
        public string NoteCategory
        {
            get
            {
                return FindNoteCategory(PropertyValue<Guid>(InformationItem.FindAncestorOfType("NoteContent"), "Category"));
            }
        }

        public string NoteContent
        {
            get
            {

                return PropertyValue<string>(InformationItem.FindAncestorOfType("NoteContent"), "NoteText");
            }
        }

        /// <summary>
        /// Prefers the signer's display name and falls back to the user name. It stays empty when
        /// the note content is not signed, belongs to no signable set, or both names are empty.
        /// </summary>
        public string SignedBy
        {
            get
            {
                string signedBy = string.Empty;
                Data.IInformationItem noteContentItem = InformationItem.FindAncestorOfType("NoteContent");
                if (noteContentItem.IsSigned && noteContentItem.SignableSetBelongedTo != null)
                {
                    Tools.IOBUser user = noteContentItem.SignableSetBelongedTo.Signature.User;
                    if (!string.IsNullOrEmpty(user.UserDisplayName))
                    {
                        signedBy = user.UserDisplayName;
                    }
                    else if (!string.IsNullOrEmpty(user.UserName))
                    {
                        signedBy = user.UserName;
                    }
                }
                return signedBy;
            }
        }

        /// <summary>
        /// Shows the attachment's Label, or its Filename when the label is empty, so Label "" and
        /// Filename "scan.pdf" give "scan.pdf". It is also the sort key of SearchItem's results.
        /// </summary>
        public string Name
        {
            get
            {
                if (attachmentItem == null)
                {
                    attachmentItem = SearchAttachment.AttachmentItem(InformationItem);
                }

                if (attachmentItem != null)
                {
                    string value = attachmentItem.GetValueAsString("Label");
                    if (string.IsNullOrEmpty(value))
                    {
                        value = attachmentItem.GetValueAsString("Filename");
                    }
                    return value;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Guid of the parent of the nearest Note ancestor. The null-conditional reads
        /// give Guid.Empty when there is no stored item, no Note ancestor, or the Note has no
        /// parent.
        /// </summary>
        public Guid InformationItemGuid
        {
            get
            {
                Guid guid = Guid.Empty;
                Data.IInformationItem noteItem = InformationItem?.FindAncestorOfType("Note");
                if (noteItem?.Parent != null)
                {
                    guid = noteItem.Parent.Guid;
                }
                return guid;
            }
        }

        /// <summary>
        /// Rebuilds the grid's columns from scratch, in the order they are added here. Each Binding
        /// path must match a property name of this class for its cells to show a value; each header
        /// comes from GetTranslation with a numeric id and English text.
        /// </summary>
        public static void AttachmentSearchResultGridColumns(DataGrid grid, SearchFieldItem searchItem)
        {
            grid.Columns.Clear();
            DataGridTextColumn col = new DataGridTextColumn
            {
                Header = GetTranslation(10429, "Attachment name"),
                Binding = new Binding("Name")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(800003, "Note category"),
                Binding = new Binding("NoteCategory")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(800004, "Note content"),
                Binding = new Binding("NoteContent")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(6009, "signed by"),
                Binding = new Binding("SignedBy")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(10401, "Job"),
                Binding = new Binding("Job")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(10403, "Device"),
                Binding = new Binding("Device")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(10301, "Patient"),
                Binding = new Binding("Patient")
            };
            grid.Columns.Add(col);
            col = new DataGridTextColumn
            {
                Header = GetTranslation(10006, "Company"),
                Binding = new Binding("Company")
            };
            grid.Columns.Add(col);
        }

        /// <summary>
        /// Builds a new field equal to the first entry of SearchFields, so it selects the label and
        /// filename branch of SearchItem.
        /// </summary>
        public static SearchFieldItem DefaultSearchField()
        {
            return new SearchFieldItem("Attachment Name", 10429, "System.String", "AllAttachments");
        }

        /// <summary>
        /// Builds a new list on each call. Each entry's TableName, "AllAttachments" or
        /// "AllAttachmentsSignedBy", is what SearchItem compares to choose its filter.
        /// </summary>
        public static IList<SearchFieldItem> SearchFields()
        {
            List<SearchFieldItem> list = new List<SearchFieldItem>();
            SearchFieldItem item = new SearchFieldItem("Attachment Name", 10429, "System.String", "AllAttachments");
            list.Add(item);
            item = new SearchFieldItem("Signed By", 6009, "System.String", "AllAttachmentsSignedBy");
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Returns an empty list when the data layer yields no attachments or the field's TableName
        /// matches neither branch.
        /// </summary>
        public static List<SearchAttachment> SearchItem(Jalroren.IDataLayer dl, SearchFieldItem searchFild, string searchText)
        {
            List<SearchAttachment> resultList = new List<SearchAttachment>();

            var foundAttachments = SearchTools.MatchingItems(dl, "Attachment", string.Empty, 0, false);

            if (foundAttachments != null)
            {
                // Name search: with search text, keeps attachments whose Label contains it,
                // ignoring case, or, only when the label is empty, whose Filename contains it;
                // searching "scan" matches Label "Scan 01". With no text, every valid attachment
                // with a signed note is kept.
                if (StrEq(searchFild.TableName, "AllAttachments") == true)
                {
                    foreach (var foundAttachment in foundAttachments)
                    {
                        // AttachmentItem yields null for entries that are not of type
                        // "Attachment".
                        Data.IInformationItem attachmentItem = SearchAttachment.AttachmentItem(foundAttachment.Value);

                        if (AttachmentItemValid(attachmentItem) == true)
                        {
                            Data.IInformationItem noteContentItem = attachmentItem.FindAncestorOfType("NoteContent");
                            // Only attachments under signed note content are listed, in both
                            // branches.
                            if (noteContentItem.IsSigned)
                            {
                                noteContentItem.EnsurePropertiesArePopulated();
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    string attachmentName = attachmentItem.GetValueAsString("Label");
                                    if (attachmentName.Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                    {
                                        if (ItemIsMemberOfSite(foundAttachment.Value) == true)
                                        {
                                            SearchAttachment item = new SearchAttachment(attachmentItem);
                                            resultList.Add(item);
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(attachmentName))
                                    {
                                        if (attachmentItem.GetValueAsString("Filename").Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                        {
                                            if (ItemIsMemberOfSite(foundAttachment.Value) == true)
                                            {
                                                SearchAttachment item = new SearchAttachment(attachmentItem);
                                                resultList.Add(item);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SearchAttachment item = new SearchAttachment(attachmentItem);
                                    resultList.Add(item);
                                }
                            }
                        }
                    }
                }
                else if (StrEq(searchFild.TableName, "AllAttachmentsSignedBy"))
                {
                    foreach (var foundAttachment in foundAttachments)
                    {
                        Data.IInformationItem attachmentItem = SearchAttachment.AttachmentItem(foundAttachment.Value);

                        if (AttachmentItemValid(attachmentItem) == true)
                        {
                            Data.IInformationItem noteContentItem = attachmentItem.FindAncestorOfType("NoteContent");
                            if (noteContentItem.IsSigned)
                            {
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    if (noteContentItem.SignableSetBelongedTo != null)
                                    {
                                        Tools.IOBUser user = noteContentItem.SignableSetBelongedTo.Signature.User;
                                        if (user.UserName.Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                        {
                                            SearchAttachment item = new SearchAttachment(attachmentItem);
                                            resultList.Add(item);
                                        }
                                        else if (!string.IsNullOrEmpty(user.UserDisplayName) && user.UserDisplayName.Contains(searchText, StringComparison.OrdinalIgnoreCase) == true)
                                        {
                                            SearchAttachment item = new SearchAttachment(attachmentItem);
                                            resultList.Add(item);
                                        }
                                    }
                                }
                                else
                                {
                                    SearchAttachment item = new SearchAttachment(attachmentItem);
                                    resultList.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            // Sorts by Name with an ordinal, case-sensitive comparison by character code, so
            // "Zeta" sorts before "alpha".
            resultList.Sort(new Comparison<SearchAttachment>(SortAttachmentList));

            return resultList;
        }

        /// <summary>
        /// Walks upward starting at the parent of the stored item, so the item itself is never
        /// considered. Returns the first ancestor whose item type has CanOwnNotes true, with false
        /// passed for when it is missing; returns null when none qualifies or there is no stored
        /// item.
        /// </summary>
        public Data.IInformationItem GetNoteOwner()
        {
            Data.IInformationItem noteOwner = null;
            if (InformationItem != null)
            {
                Data.IInformationItem curItem = InformationItem.Parent;
                while (curItem != null)
                {
                    if (curItem.ItemType.GetValueAsBool("CanOwnNotes", false) == true)
                    {
                        noteOwner = curItem;
                        break;
                    }
                    curItem = curItem.Parent;
                }
            }
            return noteOwner;
        }

        /// <summary>
        /// Passes the item through only when its type name is exactly "Attachment", compared
        /// case-sensitively with ==; any other item, or null, gives null.
        /// </summary>
        private static Data.IInformationItem AttachmentItem(Data.IInformationItem item)
        {
            Data.IInformationItem attachmentItem = null;
            if ((item != null) && (item.ItemTypeName == "Attachment"))
            {
                attachmentItem = item;
            }
            return attachmentItem;
        }

        /// <summary>
        /// An attachment counts only when it is a site member, its patient is not deceased, and its
        /// job is not closed; the &amp;&amp; chain stops at the first failing test.
        /// </summary>
        private static bool AttachmentItemValid(Data.IInformationItem attachmentItem)
        {
            bool attachmentValid = false;
            if ((SearchProvider.ItemIsMemberOfSite(attachmentItem) == true)
                    && (SearchProvider.PatientIsDeceased(attachmentItem) == false)
                    && (SearchProvider.JobIsClosed(attachmentItem) == false))
            {
                attachmentValid = true;
            }
            return attachmentValid;
        }

        private static int SortAttachmentList(SearchAttachment a, SearchAttachment b)
        {
            return string.Compare(a.Name, b.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Stores the item as it is, without checking its type; every property getter starts from
        /// it.
        /// </summary>
        public SearchAttachment(Data.IInformationItem item)
            :
            base()
        {
            InformationItem = item;
        }

        public SearchAttachment()
            :
            base()
        {
        }
    }
}
