/*
 * Hosts a single note item in an editor: it shows and edits the note's content, category and
 * activity date, and lets the user sign, delete, restore and print the note and manage its file
 * attachments. The note is known only by RelatedNoteItemGuid, and every read of RelatedNoteItem
 * looks the item up again through InformationManager. The base editor calls the overridden
 * Initialise hooks. InitialiseInformationItemBindings fills the BindableItem_Note,
 * BindableItem_NoteContent and BindableItem_NoteOwner dependency properties. Category, attachment
 * and activity-date logic dereference those wrappers, so the wrappers must be set first. Editing
 * and signing work on signable sets named "NoteContent", and attachments are child items of the
 * content item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace MELTAZA.ELNOREN.Editors
{
    public partial class NoteEditor : DocumentEditor, IComponentConnector
    {
        #region Constructors and Initialisation

        public NoteEditor() : base()
        {
            // Sets the element's XmlLanguage from the current culture before the XAML loads, so
            // bound dates and numbers are formatted for the user's culture rather than the WPF
            // default.
            this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            InitializeComponent();

            // Created once here, so RefreshPath can Clear and Insert into it without a null check.
            PathOfNoteOwningItems = new ObservableCollection<IInformationItem>();
        }

        /// <summary>
        /// The only stored identity of the note; Guid.Empty stands for "no note" and makes
        /// RelatedNoteItem return null.
        /// </summary>
        public Guid RelatedNoteItemGuid { get; set; }
        /// <summary>
        /// Holds no item reference: the getter resolves the Guid through InformationManager on
        /// every access, and the setter keeps only the Guid, storing Guid.Empty when given null.
        /// </summary>
        protected IInformationItem RelatedNoteItem
        {
            get
            {
                if (RelatedNoteItemGuid == Guid.Empty)
                    return null;

                return InformationManager.GetItem(RelatedNoteItemGuid);
            }
            set
            {
                if (value != null)
                    RelatedNoteItemGuid = value.Guid;
                else
                    RelatedNoteItemGuid = Guid.Empty;
            }
        }
       
        /// <summary>
        /// Fixed identifier for this editor.
        /// </summary>
        public override string EditorName
        {
            get { return "NoteEditorPlugin"; }
        }


        /// <summary>
        /// Returns false to opt out of the base editor's standard task pane context.
        /// </summary>
        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false to opt out of the base class's default editor-specific binding. This class
        /// builds its own bindings in InitialiseInformationItemBindings.
        /// </summary>
        protected override bool UseDefaultEditorSpecificBinding
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Runs after the bindings exist. It builds the category list, records whether the content
        /// carries an ActivityDate, and applies the deleted look. The base result is returned
        /// unchanged.
        /// </summary>
        protected override bool InitialiseAdditional()
        {
            bool result = base.InitialiseAdditional();

            InitialiseAvailableCategories();

            // HasActivityDate is true only when the content item already holds a non-null
            // ActivityDate. CheckActivityDateAccuracy does nothing while it is false.
            if (BindableItem_NoteContent != null && BindableItem_NoteContent.InformationItem != null)
                this.HasActivityDate = BindableItem_NoteContent.InformationItem.GetValue("ActivityDate", null) != null;

            CheckForDeletionStatus();

            return result;
        }
        
        protected override bool LogAccess()
        {
            // Uses the non-short-circuit & operator, so the "View Note" read entry is logged even
            // when the base logging returns false. The result is true only if both succeed.
            return base.LogAccess() & InformationManager.Log("R", RelatedNoteItem, "View Note");
        }

        /// <summary>
        /// Reads the note's IsDeleted flag into NoteIsDeleted and dims the whole editor to half
        /// opacity while it is set. A missing note counts as not deleted.
        /// </summary>
        private void CheckForDeletionStatus()
        {
            bool noteIsDeleted = false;

            IInformationItem relatedNoteItem = RelatedNoteItem;
            if (relatedNoteItem != null)
                noteIsDeleted = relatedNoteItem.GetValueAsBool("IsDeleted");

            this.NoteIsDeleted = noteIsDeleted;


            if (noteIsDeleted)
                this.Opacity = 0.5;
            else
                this.Opacity = 1.0;


        }

        /// <summary>
        /// Categories come first from a caller-provided list for the owner type. Failing that, they
        /// are built from the site settings children ordered by Index, with a blank entry on top. A
        /// note whose category is absent from the list gets that category appended, so its current
        /// value can still be shown. Example: settings hold A and B and the note uses C; the result
        /// is [blank, A, B, C]. When neither a provided list nor a settings item exists, the list
        /// is empty; it stays empty only if the note has no category.
        /// </summary>
        private void InitialiseAvailableCategories()
        {
            bool currentCategoryIsAvailable = false;

            Guid currentCategory = BindableItem_NoteContent.InformationItem.GetValueAsGuid("Category");

            IList<CategoryWrapper> availableCategories = null;

            availableCategories = GetProvidedNoteCategories();

            if (availableCategories == null)
            {
                availableCategories = new List<CategoryWrapper>();

                IInformationItem categoryItem = GetNoteCategoriesItem();
                if (categoryItem != null)
                {
                    foreach (var child in categoryItem.SubItems.Values)
                    {
                        CategoryWrapper catWrapper = new CategoryWrapper(child, LanguageOB);
                        availableCategories.Add(catWrapper);
                    }

                    // OrderBy is a stable sort, so categories with equal Index keep their SubItems
                    // order.
                    availableCategories = new List<CategoryWrapper>(availableCategories.OrderBy(x => x.Index));

                    // The blank entry uses Guid.Empty, the same value an uncategorised note holds.
                    // Such a note therefore matches it in the loop below and nothing is appended.
                    var placeholderCategoryWrapper = new CategoryWrapper(Guid.Empty);
                    placeholderCategoryWrapper.DisplayName = "";
                    placeholderCategoryWrapper.ShowColourCode = false;

                    availableCategories.Insert(0, placeholderCategoryWrapper);
                }
            }

            foreach (var availableCategory in availableCategories)
            {
                if (availableCategory.Guid == currentCategory)
                {
                    currentCategoryIsAvailable = true;
                    break;
                }
            }

            if ((!currentCategoryIsAvailable) && (currentCategory != Guid.Empty))
            {
                // When a provided list was used, this Add goes into that same list object, so the
                // extra entry stays in the Provided*Categories property.
                availableCategories.Add(new CategoryWrapper(currentCategory));
            }

            this.Categories = availableCategories;

            // The sort is dropped here; SetActive adds an ascending Index sort back when none is
            // present.
            cmbCategory.Items.SortDescriptions.Clear();

            if (availableCategories != null && availableCategories.Count > 0)
            {
                this.HasCategories = true;
            }
            else
            {
                this.HasCategories = false;
            }
        }

        /// <summary>
        /// Chooses the caller-supplied list by the owner item's type name: "Job", "Device", or the
        /// general list for any other type or no owner. A null result means the property was never
        /// set, and the caller falls back to the site settings.
        /// </summary>
        private IList<CategoryWrapper> GetProvidedNoteCategories()
        {

            IList<CategoryWrapper> availableCategories = null;

            string noteOwnerType = (BindableItem_NoteOwner != null && BindableItem_NoteOwner.InformationItem != null) ? BindableItem_NoteOwner.InformationItem.ItemType.Name : null;

            if (noteOwnerType == "Job")
                availableCategories = ProvidedJobCategories;
            else if (noteOwnerType == "Device")
                availableCategories = ProvidedDeviceCategories;
            else
                availableCategories = ProvidedGeneralCategories;

            return availableCategories;

        }

        /// <summary>
        /// Uses the same three-way split on owner type as GetProvidedNoteCategories, but resolves a
        /// path under the site root's category settings. It returns whatever GetItemByPath yields,
        /// and the caller handles null.
        /// </summary>
        private IInformationItem GetNoteCategoriesItem()
        {
            IInformationItem categoryItem = null;

            string noteOwnerType = (BindableItem_NoteOwner != null && BindableItem_NoteOwner.InformationItem != null) ? BindableItem_NoteOwner.InformationItem.ItemType.Name : null;

            if (noteOwnerType == "Job")
                categoryItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:Categories\Categories:Job Notes");
            else if (noteOwnerType == "Device")
                categoryItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:Categories\Categories:Device Notes");
            else // "Company" or anything else.
                categoryItem = InformationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:Categories\Categories:General Notes");

            return categoryItem;
        }

        #endregion

        #region Header Methods

        /// <summary>
        /// Populates the note's properties, then reports whether any signable set of any ID is
        /// neither signed nor deleted. This differs from GetUnsignedSetForRelatedNote, which also
        /// requires the ID "NoteContent".
        /// </summary>
        public bool NoteHasUnsignedVersion
        {
            get
            {
                bool noteHasUnsignedVersion = false;

                if (RelatedNoteItem != null)
                {
                    RelatedNoteItem.EnsurePropertiesArePopulated();

                    foreach (ISignableSet aSet in RelatedNoteItem.SignableSets)
                    {
                        if (!aSet.IsSigned && aSet.IsDeleted == false)
                        {
                            noteHasUnsignedVersion = true;
                            break;
                        }
                    }
                }
                return noteHasUnsignedVersion;
            }
        }

        public DateTime InitialNoteCreationDate
        {
            get
            {
                DateTime noteCreationDate = DateTime.MinValue;

                if (RelatedNoteItem != null)
                {
                    // The stored value is cast directly, so it must be a DateTime. A missing note
                    // or value yields DateTime.MinValue.
                    noteCreationDate = (DateTime)RelatedNoteItem.GetValue("InitialCreationDate", DateTime.MinValue);
                }

                return noteCreationDate;

            }
        }

        #endregion

        #region PopulateWithIndicatedObjects Methods

        /// <summary>
        /// All six return false, so the base editor needs none of these bindable items; this editor
        /// binds only the note, its content and its owner.
        /// </summary>
        protected override bool CompanyBindableItemRequired { get { return false; } }
        protected override bool PatientBindableItemRequired { get { return false; } }
        protected override bool DeviceBindableItemRequired { get { return false; } }
        protected override bool JobBindableItemRequired { get { return false; } }
        protected override bool SettingsBindableItemsRequired { get { return false; } }
        protected override bool StateBindableItemRequired { get { return false; } }

        protected override bool InitialiseInformationItemBindings()
        {

            // Always call the base class method.  Though it is currently presumed that the below functionality must take place after.
            var oResult = base.InitialiseInformationItemBindings();

            // Used without a null check, so a resolvable RelatedNoteItem is a precondition of this
            // method.
            IInformationItem noteItem = RelatedNoteItem;

            this.BindableItem_Note = noteItem.GetBindableInformationItemWrapper();
            // Limits the note wrapper to signable sets of the "NoteContent" kind.
            this.BindableItem_Note.SignableSetFilter = "NoteContent";

            /* This enables Create usages to be done with only the Note-Container.  The empty Note-Content is added if needed. */
            bool addNoteContent = false;
            // The check has to happen before GetBindableWrapperForItem, because once that call has
            // run the Content item exists either way.
            if (((IInformationItemContainer)noteItem).GetItem("Content", "NoteContent") == null)
            {
                // Need to add the NoteContent item
                addNoteContent = true;
            }

            // Clearing first means the dependency property raises a change notification even when
            // the new wrapper is equal to the old one.
            BindableItem_NoteContent = null;
            BindableItem_NoteContent = GetBindableWrapperForItem(noteItem, "Content", "NoteContent");

            if (addNoteContent)
            {
                // A freshly added content item starts with the current time as its activity date,
                // so HasActivityDate becomes true for new notes.
                BindableItem_NoteContent.InformationItem.SetValue("ActivityDate", DateTime.Now);
            }

            // If no owner is found, BindableItem_NoteOwner keeps whatever value it already had.
            IInformationItem noteOwnerItem = FindNoteOwner(noteItem);
            if (noteOwnerItem != null)
            {
                this.BindableItem_NoteOwner = null;
                this.BindableItem_NoteOwner = noteOwnerItem.GetBindableInformationItemWrapper();
            }

            // RefreshPath starts at the note itself, whereas FindNoteOwner starts at its parent.
            RefreshPath(noteItem);
            // Needs BindableItem_NoteContent, which is why this runs only after the content
            // wrapper is assigned above.
            RefreshAttachmentsList();

            return oResult;
        }

        /// <summary>
        /// Walks from the given item up to the root and inserts each item whose type can own notes
        /// at index 0, so the list reads root-first. Example: Company &gt; Job &gt; Note, where
        /// Company and Job can own notes, gives [Company, Job]. The note itself is listed only if
        /// its own type can own notes.
        /// </summary>
        private void RefreshPath(IInformationItem informationItem)
        {
            PathOfNoteOwningItems.Clear();

            if (informationItem != null)
            {
                while (informationItem != null)
                {
                    if (informationItem.ItemType.GetValueAsBool("CanOwnNotes"))
                    {
                        PathOfNoteOwningItems.Insert(0, informationItem);
                    }

                    informationItem = informationItem.Parent;
                }
            }
        }
        /// <summary>
        /// Adds change monitoring for the note's signable sets on top of whatever the base sets up.
        /// </summary>
        protected override bool InitialiseSignableSetMonitors()
        {
            var oResult = base.InitialiseSignableSetMonitors();

            MonitorInformationItemForSetChanges(RelatedNoteItem);

            return oResult;
        }


        /// <summary>
        /// Returns the nearest ancestor, excluding the note itself, whose type has CanOwnNotes set.
        /// Returns null for a null note or when no ancestor qualifies.
        /// </summary>
        public IInformationItem FindNoteOwner(IInformationItem noteItem)
        {
            IInformationItem noteOwner = null;

            IInformationItem parent = null;
            if (noteItem != null)
            {
                parent = noteItem.Parent;

                while (parent != null)
                {
                    bool isOwner = parent.ItemType.GetValueAsBool("CanOwnNotes");

                    if (isOwner)
                    {
                        noteOwner = parent;
                        break;
                    }

                    parent = parent.Parent;
                }

            }

            return noteOwner;
        }

        /// <summary>
        /// Obtains the "NoteContent" set for the note wrapper. Only a newly created set gets the
        /// Content child added, so an existing set's membership is left as it is.
        /// </summary>
        protected override bool InitialiseSignableSets()
        {
            var oResult = base.InitialiseSignableSets();

            if (RelatedNoteItem != null)
            {
                bool wasNewSet;
                ISignableSet noteContentSet = CreateOrGetSignableSetForBindableItem(this.BindableItem_Note, "NoteContent", out wasNewSet);
                if (wasNewSet)
                {
                    noteContentSet.AddItem(RelatedNoteItem.GetItem("Content", "NoteContent"));
                }
            }

            return oResult;
        }

        /// <summary>
        /// Sets UI permission flags. Attachment creation needs "CreateAttachment-All" or
        /// "DefaultDS6". Without a note, showing is allowed and the delete flag is not touched.
        /// With a note, "-All" or "DefaultDS6" grants view and delete outright, and the "-Own"
        /// rights are checked only when the broad right is missing.
        /// </summary>
        protected override bool InitialisePermissionsUI()
        {
            var oResult = base.InitialisePermissionsUI();

            this.Permission_CanCreateAttachment = (UserIsAuthorisedTo("CreateAttachment-All") || UserIsAuthorisedTo("DefaultDS6"));

            if (RelatedNoteItem == null)
            {
                this.Permission_CanShowNote = true;

            }
            else
            {

                this.Permission_CanShowNote = UserIsAuthorisedTo("ViewNote-All") || UserIsAuthorisedTo("DefaultDS6");
                this.Permission_CanDeleteNote = UserIsAuthorisedTo("DeleteNote-All") || UserIsAuthorisedTo("DefaultDS6");

                if ((Permission_CanShowNote == false) && UserIsAuthorisedTo("ViewNote-Own"))
                {
                    IInformationItem informationItem = RelatedNoteItem;
                    if (informationItem != null)
                    {
                        // View-own passes when there are no sets or the last set is unsigned.
                        // Otherwise it needs at least one signed set signed by the current user.
                        // Example: sets signed by U then V; U may view.
                        if ((informationItem.SignableSets == null) || (informationItem.SignableSets.Count == 0) || (informationItem.SignableSets.Last().IsSigned == false))
                        {
                            Permission_CanShowNote = true;
                        }
                        else
                        {
                            foreach (var signableSet in informationItem.SignableSets)
                            {
                                if(signableSet.IsSigned && signableSet.Signature.User.Guid == Authoriser.User.Guid)
                                {
                                    Permission_CanShowNote = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if ((Permission_CanDeleteNote == false) && UserIsAuthorisedTo("DeleteNote-Own"))
                {
                    IInformationItem informationItem = RelatedNoteItem;
                    if (informationItem != null)
                    {
                        // Delete-own passes when there are no sets or the last set is unsigned.
                        // Otherwise every signed set must carry the current user's signature.
                        // Example: sets signed by U then V; neither U nor V may delete.
                        if ((informationItem.SignableSets == null) || (informationItem.SignableSets.Count == 0) || (informationItem.SignableSets.Last().IsSigned == false))
                        {
                            Permission_CanDeleteNote = true;
                        }
                        else
                        {
                            bool ownerCanDelete = true;
                            foreach (var signableSet in informationItem.SignableSets)
                            {
                                if (signableSet.IsSigned && signableSet.Signature.User.Guid != Authoriser.User.Guid)
                                {
                                    ownerCanDelete = false;
                                    break;
                                }
                            }

                            if (ownerCanDelete)
                                Permission_CanDeleteNote = true;
                        }
                    }
                }

            }

            return oResult;
        }

        /// <summary>
        /// Registers, under fixed Guids, the six item type names that this editor refers to by name
        /// elsewhere in this code.
        /// </summary>
        protected override bool InitialiseInformationItemTypes()
        {
            var oResult = base.InitialiseInformationItemTypes();
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("04BAA305-BC71-44D1-A6D8-564BB6D02363"), "NoteContent");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("EE3D9813-FC22-4B36-8CBC-936940A33CB0"), "Note");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("03F58C72-A8FF-426C-BB7E-78EFD3676473"), "Attachment");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("81820C25-339F-4988-8241-953D472F3542"), "ApplicationState");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("16ED3D76-F5F4-40EF-9B0C-5BE4EDB85CA5"), "Categories");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("BAFEF51D-A5B4-4E34-A49D-1FBDCC641A60"), "Category");

            return oResult;
        }

        #endregion

        #region Edit Note Methods

        /// <summary>
        /// Editing never changes a signed set in place. The editor reuses an existing unsigned
        /// "NoteContent" set when there is one, and otherwise copies the active set into a new
        /// version. A CannotModifyNoteException leaves editing disabled; only the closed-job case
        /// shows a message, and other reasons pass silently.
        /// </summary>
        private void btnEditNote_Click(object sender, RoutedEventArgs e)
        {
            bool canModifyNote = false;

            try
            {
                canModifyNote = DSInformationManagerHelper.CheckNoteCanBeModified(InformationManager, RelatedNoteItem);
            }
            catch (CannotModifyNoteException ex)
            {
                if (ex.JobIsClosed)
                {
                    System.Windows.MessageBox.Show(Translations[10204, "Cannot modify or create notes for closed jobs."].Text, Translations[10203, "Cannot Modify or Create Note"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            if (canModifyNote)
            {
                ISignableSet setForRelatedNote = GetUnsignedSetForRelatedNote();

                if (setForRelatedNote != null)
                {
                    RelatedNoteItem.ChangeCurrentSetVersion(setForRelatedNote);
                }
                else
                {
                    RelatedNoteItem.CopySetToNewVersion(RelatedNoteItem.GetActiveSetWithName("NoteContent"));
                }
            }

            // Runs whether or not editing was allowed. It replaces the Categories list after the
            // active set may have changed.
            InitialiseAvailableCategories();

        }

        /// <summary>
        /// Returns the first set, in SignableSets order, whose ID is "NoteContent" and which is
        /// neither signed nor deleted, or null if there is none. RelatedNoteItem must not be null.
        /// </summary>
        private ISignableSet GetUnsignedSetForRelatedNote()
        {
            ISignableSet unsignedSetForInformationItem = null;

            RelatedNoteItem.EnsurePropertiesArePopulated();
            foreach (ISignableSet aSet in RelatedNoteItem.SignableSets)
            {
                bool isNoteContentSetName = aSet.ID == "NoteContent";
                if (isNoteContentSetName && aSet.IsSigned == false && aSet.IsDeleted == false)
                {
                    unsignedSetForInformationItem = aSet;
                    break;
                }
            }

            return unsignedSetForInformationItem;
        }

        #endregion

        #region Path Methods

        /// <summary>
        /// Ignores any parameter that is not an information item. Otherwise it asks the navigation
        /// to select the path element by Guid.
        /// </summary>
        private void SelectPathElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                IInformationItem informationItemFromPath = e.Parameter as IInformationItem;
                if (informationItemFromPath != null)
                {
                    RequestSelectItemInNavigation(informationItemFromPath.Guid);
                }
            }
        }

        #endregion

        #region Signature methods

        /// <summary>
        /// Selects the note owner in the navigation.
        /// </summary>
        private void lblNoteOwner_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when no owner was found during binding.
            if (BindableItem_NoteOwner != null)
                RequestSelectItemInNavigation(BindableItem_NoteOwner.InformationItem.Guid);
        }


        /// <summary>
        /// Pushes pending binding values into the items before anything reads them. It then adjusts
        /// the activity date and signs by set name, so the order of these three calls matters.
        /// </summary>
        private void btnSignNote_Click(object sender, RoutedEventArgs e)
        {
            if (RelatedNoteItem != null)
            {
                EnsureBindingsAreUpdated();

                CheckActivityDateAccuracy();

                ISignableSet setForRelatedNote;
                // Signs by the set name "NoteContent". SignNote instead signs the specific
                // unsigned set it found.
                SignAndSaveSet(RelatedNoteItem, true, "NoteContent", false, out setForRelatedNote);

                if (BindableItem_NoteOwner != null && BindableItem_NoteOwner.InformationItem != null)
                    RequestRefreshItemInNavigation(BindableItem_NoteOwner.InformationItem.Guid);

                OBLogger.WriteOBLog("Note Signed", RelatedNoteItem.ID + " (" + RelatedNoteItem.Guid + ") - " + Authoriser.User, 0);


            }
        }

        /// <summary>
        /// Returns true whenever a note exists, even when it had no unsigned set and nothing was
        /// signed. Returns false only without a note.
        /// </summary>
        public bool SignNote()
        {

            bool returnValue = false;

            IInformationItem noteItem = RelatedNoteItem;
            if (noteItem != null)
            {

                ISignableSet noteContentSet = GetUnsignedSetForRelatedNote();

                if (noteContentSet != null)
                {
                    EnsureBindingsAreUpdated();

                    CheckActivityDateAccuracy();

                    ISignableSet signedSet;
                    SignAndSaveSet(noteItem, true, noteContentSet, false, out signedSet);

                    if (BindableItem_NoteOwner != null && BindableItem_NoteOwner.InformationItem != null)
                        RequestRefreshItemInNavigation(BindableItem_NoteOwner.InformationItem.Guid);

                    OBLogger.WriteOBLog("Note Signed", noteItem.ID + " (" + noteItem.Guid + ") - " + Authoriser.User, 0);
                }

                returnValue = true;

            }
            return returnValue;
        }


        /// <summary>
        /// If the activity date falls on today's calendar date, it is replaced with the current
        /// time. Example: activity 09:00 today, signed at 14:30, stored as 14:30. An activity dated
        /// yesterday is left alone. A missing value defaults to now and is therefore written as
        /// now.
        /// </summary>
        private void CheckActivityDateAccuracy()
        {
            if (this.HasActivityDate)
            {
                DateTime now = DateTime.Now;
                DateTime activityDate = BindableItem_NoteContent.InformationItem.GetValueAsDateTime("ActivityDate", DateTime.Now);

                if (activityDate.Date == now.Date)
                     BindableItem_NoteContent.InformationItem.SetValue("ActivityDate", now);
            }
        }

        #endregion

        #region Other Edit Methods
        /// <summary>
        /// Deletes the unsigned "NoteContent" set. If exactly one set remains afterwards, it flags
        /// the note as deleted and detaches it from its parent. Returns true whenever a note
        /// exists, whether or not anything was deleted.
        /// </summary>
        public bool DeleteUnsignedNoteVersion()
        {

            bool returnValue = false;

            IInformationItem noteItem = RelatedNoteItem;
            if (noteItem != null)
            {

                ISignableSet noteContentSet = GetUnsignedSetForRelatedNote();

                if (noteContentSet != null)
                {
                    noteItem.DeleteSignableSet(noteContentSet);

                    if (noteItem.SignableSets.Count == 1)
                    {
                        noteItem.IsDeleted = true;

                        if (noteItem.Parent != null)
                            noteItem.Parent.RemoveItem(noteItem);
                    }
                }

                returnValue = true;
            }
            return returnValue;
        }

        #endregion

        #region Attachment Methods




        /// <summary>
        /// A cancelled dialog yields null and nothing happens. Each selected file is attached on
        /// its own, with AttachFile checking permission per file.
        /// </summary>
        private void btnAttachFile_Click(object sender, RoutedEventArgs e)
        {
            var filesToAttach = BrowseFilesToAttach();

            if (filesToAttach != null)
            {
                foreach (var fileToAttach in filesToAttach)
                {
                    AttachFile(fileToAttach);
                }
            }
        }

        /// <summary>
        /// Rebuilds the attachment list on activation, because large properties and previews are
        /// loaded only while IsActive is true. It also restores the Index sort that
        /// InitialiseAvailableCategories cleared.
        /// </summary>
        public override bool SetActive(IDSPlugin previousActivePlugin)
        {
            var oResult = base.SetActive(previousActivePlugin);
            RefreshAttachmentsList();

            if(cmbCategory.Items.SortDescriptions.Count == 0)
            {
                cmbCategory.Items.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
            }

            return oResult;
        }

        /// <summary>
        /// Replaces Attachments with a new collection on every call and rebuilds it from the
        /// content item's attachment children. HasAttachments is true when at least one is found.
        /// </summary>
        private void RefreshAttachmentsList()
        {
            bool hasAttachments = false;
            Attachments = new ObservableCollection<AttachmentViewableItem>();

            // Dereferences BindableItem_NoteContent without a check, so this can only run once the
            // bindings are initialised.
            IList<IInformationItem> attachments = BindableItem_NoteContent.InformationItem.FindMatchingItems(null, "Attachment");
            foreach (IInformationItem aAttachmentInformationItem in attachments)
            {
                // Large property data is fetched only for an active editor, keeping inactive
                // editors light.
                if (IsActive && aAttachmentInformationItem.LargePropertiesPopulated == false)
                {
                    aAttachmentInformationItem.AllowLargePropertyPopulation = true;
                    // AllowLargePropertyPopulation is enabled first and PropertiesPopulated is
                    // cleared, so that EnsurePropertiesArePopulated reloads the item with large
                    // properties instead of skipping it.
                    aAttachmentInformationItem.PropertiesPopulated = false;
                    aAttachmentInformationItem.EnsurePropertiesArePopulated();
                }

                hasAttachments = true;

                AttachmentViewableItem aAttachmentViewableItem = new AttachmentViewableItem(Attachment.CreateFromInformationItem(aAttachmentInformationItem));
                if (IsActive)
                {
                    // Previews are built only while active, matching the large-property load
                    // above.
                    UpdatePreviewForAttachment(aAttachmentViewableItem);
                }
                Attachments.Add(aAttachmentViewableItem);
            }

            this.HasAttachments = hasAttachments;
        }

        /// <summary>
        /// Disposes every attachment in the current collection after the base tidy-up. The cast
        /// throws InvalidCastException if an Attachment does not implement IDisposable.
        /// </summary>
        protected override void TidyUp()
        {
            base.TidyUp();

            if (Attachments != null)
            {
                foreach (var aAttachmentViewableItem in Attachments)
                {
                    ((IDisposable)aAttachmentViewableItem.Attachment).Dispose();
                }
            }
        }


        /// <summary>
        /// Adds the given file as an attachment to the note.
        /// </summary>
        /// <param name="fileToAttach"></param>
        private void AttachFile(string fileToAttach)
        {
            // Checks the same rights as Permission_CanCreateAttachment again here, independently
            // of the UI flag.
            if (UserIsAuthorisedTo("CreateAttachment-All") || UserIsAuthorisedTo("DefaultDS6"))
            {
                OBLogger.WriteOBLog("File Attachment", "Attaching file: " + fileToAttach + " to note: " + RelatedNoteItemGuid, -1);

                Attachment attachment = new Attachment()
                {
                };

                Guid attachmentGuid = Guid.NewGuid();

                // The item is created with a fresh Guid and named after it. The file fields are
                // filled in after this call, and the item is then added under the note content.
                IInformationItem attachmentInformationItem = attachment.CreateInformationItem(attachmentGuid, "Attachment " + attachmentGuid);


                attachment.Filename = Path.GetFileName(fileToAttach);
                // GetExtension keeps the leading dot, so "photo.JPG" gives ".JPG", which
                // SupportPreviewForAttachmentType lowercases to ".jpg".
                attachment.Filetype = Path.GetExtension(fileToAttach);
                // Reads the whole file into memory. I/O errors are not caught here and propagate
                // to the click handler.
                attachment.Content = File.ReadAllBytes(fileToAttach);

                InformationManager.AddItem(BindableItem_NoteContent.InformationItem, attachmentInformationItem);

                AttachmentViewableItem aAttachmentItem = new AttachmentViewableItem(attachment);

                // Added straight to the collection without UpdatePreviewForAttachment, so a
                // preview appears only after a later RefreshAttachmentsList.
                Attachments.Add(aAttachmentItem);

                HasAttachments = true;
            }
        }

        /// <summary>
        /// Returns the chosen paths when the user confirms, or null when the dialog is cancelled or
        /// closed.
        /// </summary>
        string[] BrowseFilesToAttach()
        {
            string[] returnValue = null;

            // Create OpenFileDialog 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Multiselect lets one dialog attach several files.
            dlg.Multiselect = true;

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog(Window.GetWindow(this));
            // Get the selected file name 
            if (result == true)
            {
                returnValue = dlg.FileNames;
            }
            return returnValue;
        }


        private void SaveLocalCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is AttachmentViewableItem)
            {
                var itemToSave = e.Parameter as AttachmentViewableItem;

                SaveAttachmentLocally(itemToSave);
            }
        }

        /// <summary>
        /// Handles actually saving the attached file in the filsystem
        /// </summary>
        /// <param name="itemToSave">the attachment that should be saved on the computer.</param>
        private void SaveAttachmentLocally(AttachmentViewableItem itemToSave)
        {
            // Opens a save dialog pre-filled with the stored filename and writes the raw bytes to
            // the chosen path. The log entry is written even when Content is null and nothing is
            // saved. File errors propagate.
            if (itemToSave != null && itemToSave.Attachment != null)
            {
                string saveAsFileName = null;

                SaveFileDialog dlg = new SaveFileDialog();

                dlg.Title = GetTranslation(2025, "Save Attachment Locally");
                // Let the attachment supply the file name, including its extension
                dlg.FileName = itemToSave.Attachment.Filename;


                bool? result = dlg.ShowDialog(Window.GetWindow(this));
                if (result == true)
                {
                    // Save document
                    saveAsFileName = dlg.FileName;

                    OBLogger.WriteOBLog("File Attachment", "Local copy of attachment " + itemToSave.ItemGUID + " saving to: " + saveAsFileName, -1);

                    if (itemToSave.Attachment.Content != null)
                    {
                        // WriteAllBytes overwrites any existing file at that path.
                        File.WriteAllBytes(saveAsFileName, itemToSave.Attachment.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the attachment to a temporary file and opens it
        /// </summary>
        /// <param name="itemToOpen">the attachment that should be opened on the computer.</param>
        private void OpenAttachmentLocally(AttachmentViewableItem itemToOpen)
        {
            // Writes the attachment into the system temp folder and starts it from there, refusing
            // any path that would resolve outside that folder.
            bool openFileAtPath = false;

            if (itemToOpen != null && itemToOpen.Attachment != null)
            {
                string temporaryPath = Path.GetFullPath(GetTemporaryPath());
                // The trailing separator makes the prefix test below exact, so a sibling such as
                // "...\Temp2\x" cannot pass as inside "...\Temp".
                if (!temporaryPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    temporaryPath += Path.DirectorySeparatorChar;

                // GetFileName keeps only the last path segment, so a stored name like "..\x.txt"
                // becomes "x.txt".
                string attachmentFileName = Path.GetFileName(itemToOpen.Attachment.Filename);
                string openFileAtPath2 = Path.GetFullPath(Path.Combine(temporaryPath, attachmentFileName));

                // Requires the resolved path to sit under the temp folder and be longer than it.
                // An empty filename resolves to the folder itself and is rejected.
                bool pathIsInTemporaryFolder = openFileAtPath2.StartsWith(temporaryPath, StringComparison.OrdinalIgnoreCase)
                    && openFileAtPath2.Length > temporaryPath.Length;

                if (itemToOpen.Attachment.Content != null && pathIsInTemporaryFolder)
                {
                    try
                    {
                        // An existing temp file with the same name is overwritten.
                        System.IO.File.WriteAllBytes(openFileAtPath2, itemToOpen.Attachment.Content);
                        openFileAtPath = true;
                    }
                    catch (IOException)
                    {
                        // Only IOException is reported. The placeholder %filename% in the
                        // translated text is replaced with the full target path.
                        MessageBox.Show(GetTranslation(2026, "Cannot create temporary file: %filename%").Replace("%filename%", openFileAtPath2), GetTranslation(2027, "Error Opening File"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                if (openFileAtPath)
                {
                    // Process.Start is reached only after a successful write.
                    Process.Start(openFileAtPath2);
                }
            }
        }

        /// <summary>
        /// Thin wrapper over Path.GetTempPath, used as the base folder for opened attachments.
        /// </summary>
        private string GetTemporaryPath()
        {
            return System.IO.Path.GetTempPath();
        }



        /// <summary>
        /// Sets CanExecute only to true and otherwise leaves the incoming false. Saving needs an
        /// attachment with content.
        /// </summary>
        private void SaveLocalCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is AttachmentViewableItem)
            {
                var itemToSave = e.Parameter as AttachmentViewableItem;

                if (itemToSave.Attachment != null && itemToSave.Attachment.Content != null)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void lbAttachments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        #region Preview

        /// <summary>
        /// Acts only when preview data exists; otherwise PreviewImage is left as it was. Supported
        /// image types go through two conversions, Bitmap and then BitmapSource, and a failure in
        /// either is logged and leaves no preview. Unsupported types get PreviewImage cleared.
        /// Filetype must not be null, because SupportPreviewForAttachmentType lowercases it.
        /// </summary>
        private void UpdatePreviewForAttachment(AttachmentViewableItem attachmentViewableItem)
        {
            if (attachmentViewableItem != null && attachmentViewableItem.Attachment != null && attachmentViewableItem.Attachment.Preview != null)
            {
                if (SupportPreviewForAttachmentType(attachmentViewableItem.Attachment.Filetype))
                {
                    Bitmap bitmap = null;
                    try
                    {
                        bitmap = OBViewUtilities.ConvertToBitmap(attachmentViewableItem.Attachment.Preview);
                    }
                    catch (Exception e)
                    {
                        OBLogger.WriteOBLog("Error Previewing Attachment Image", "Error converting to bitmap.  Attachment: " + attachmentViewableItem.ItemGUID + " - " + attachmentViewableItem.Attachment.Filename + " - " + e.Message, 2);
                        attachmentViewableItem.Attachment.PreviewImage = null;
                    }
                    if (bitmap != null)
                    {
                        try
                        {
                            attachmentViewableItem.Attachment.PreviewImage = OBViewUtilities.ConvertToBitmapSource(bitmap);
                        }
                        catch (Exception e)
                        {
                            OBLogger.WriteOBLog("Error Previewing Attachment Image", "Error converting to image source.  Attachment: " + attachmentViewableItem.ItemGUID + " - " + attachmentViewableItem.Attachment.Filename + " - " + e.Message, 2);
                            attachmentViewableItem.Attachment.PreviewImage = null;
                        }
                    }
                }
                else
                {
                    attachmentViewableItem.Attachment.PreviewImage = null;
                }
            }
        }

        /// <summary>
        /// Matches the extension including its dot, ignoring case. ".JPEG" is supported, but "jpg"
        /// without the dot is not.
        /// </summary>
        private bool SupportPreviewForAttachmentType(string filetype)
        {
            bool supportPreview = false;

            string lowerCaseFiletype = filetype.ToLowerInvariant();
            switch (lowerCaseFiletype)
            {
                case ".bmp":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".png":
                case ".tif":
                case ".tiff":
                supportPreview = true;
                break;
                
            }

            return supportPreview;
        }

        #endregion

        #region Command handling etc.


        private void OpenLocalCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is AttachmentViewableItem)
            {
                var itemToOpen = e.Parameter as AttachmentViewableItem;

                OpenAttachmentLocally(itemToOpen);
            }
        }

        /// <summary>
        /// Same rule as SaveLocalCommand_CanExecute: opening needs an attachment with content.
        /// </summary>
        private void OpenLocalCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is AttachmentViewableItem)
            {
                var itemToSave = e.Parameter as AttachmentViewableItem;

                if (itemToSave.Attachment != null && itemToSave.Attachment.Content != null)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Unsigned attachments are deleted outright after a confirmation whose default is No.
        /// Signed ones need a delete right and are emptied and flagged instead of removed. Only the
        /// outright deletion refreshes the list. The parameter is used without a type check, so it
        /// must be an AttachmentViewableItem.
        /// </summary>
        private void DeleteAttachmentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AttachmentViewableItem toDel = e.Parameter as AttachmentViewableItem;
            bool attachmentHasBeenDeleted = false;

            if (toDel.Attachment != null)
            {
                if (!toDel.InformationItem.IsSigned)
                {
                    //Attachment doesnt exist anywhere else that can be deleted, so remove it from db
                    IInformationItem parent = toDel.InformationItem.Parent;

                    // When the item has no parent, no prompt is shown and nothing is deleted.
                    if (parent != null && MessageBox.Show(GetTranslation(2052, "Are you sure you want to delete attachment '%attachment%'?").Replace("%attachment%", toDel.Header), GetTranslation(2051, "Delete Attachment"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        parent.DeleteItem(toDel.InformationItem.Guid, false);
                        attachmentHasBeenDeleted = true;
                    }
                }
                else if (UserIsAuthorisedTo("DeleteAttachment-All") || UserIsAuthorisedTo("DefaultDS6"))
                {
                    if (MessageBox.Show(GetTranslation(2052, "Are you sure you want to delete attachment '%attachment%'?").Replace("%attachment%", toDel.Header), GetTranslation(2051, "Delete Attachment"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        //Signed items cannot be modified. 
                        //Attachment is signed - so instead of deleting it, ensure sensitive data is removed, but db link is kept to preserve history
                        IInformationItem attachmentInformationItem = toDel.InformationItem;
                        IInformationItem parent = attachmentInformationItem.Parent;

                        // All writes to the signed item must happen between these two
                        // ForceWritable assignments.
                        attachmentInformationItem.ForceWritable = true;
                        toDel.Attachment.Content = null;
                        toDel.Attachment.IsDeleted = true;
                        toDel.Attachment.DeletionDate = DateTime.Now;
                        toDel.Attachment.DeletionInfo = Authoriser.User.UserName;
                        attachmentInformationItem.ForceWritable = false;
                        RequestSaveInformationItem(attachmentInformationItem, false, true);

                    }
                }
            }

            if (attachmentHasBeenDeleted)
            {
                RefreshAttachmentsList();
            }
        }

        /// <summary>
        /// Mirrors the executed handler: unsigned attachments are deletable by anyone, and signed
        /// ones need "DeleteAttachment-All" or "DefaultDS6".
        /// </summary>
        private void DeleteAttachmentCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var aViewableItem = e.Parameter as AttachmentViewableItem;

            if (aViewableItem != null && aViewableItem.Attachment != null)
            {
                if (aViewableItem.InformationItem.IsSigned == false)
                {
                    e.CanExecute = true;
                    return;
                }

                if (UserIsAuthorisedTo("DeleteAttachment-All") || UserIsAuthorisedTo("DefaultDS6"))
                {
                    e.CanExecute = true;
                    return;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// While the active set is signed, every category passes, so a signed version shows
        /// whatever category it holds. While editing, categories with AllowSelection false are
        /// hidden. Items that are not CategoryWrapper keep the incoming Accepted value, which
        /// defaults to true.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (this.BindableItem_Note.CurrentlyActiveSignableSet.IsSigned)
            {
                e.Accepted = true;
                return;
            }

            var categoryWrapper = e.Item as CategoryWrapper;
            if (categoryWrapper != null)
            {
                if (categoryWrapper.AllowSelection != false)
                {
                    e.Accepted = true;
                    return;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Soft delete: sets IsDeleted on the note, saves it and re-applies the dimmed look. It
        /// runs only for a note not already deleted, that passes the modifiability check and that
        /// the user confirms (default No).
        /// </summary>
        private void btnDeleteNote_Click(object sender, RoutedEventArgs e)
        {
            if (this.NoteIsDeleted == false)
            {
                bool canModifyNote = false;
                
                try
                {
                    canModifyNote = DSInformationManagerHelper.CheckNoteCanBeModified(InformationManager, RelatedNoteItem);
                }
                catch (CannotModifyNoteException ex)
                {
                    if(ex.JobIsClosed)
                    {
                        System.Windows.MessageBox.Show(Translations[10204, "Cannot modify or create notes for closed jobs."].Text, Translations[10203, "Cannot Modify or Create Note"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                if (canModifyNote && System.Windows.MessageBox.Show(GetTranslation(2050, "Delete this note?"), GetTranslation(2020, "Edit Note"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Logged before the note lookup, so a confirmed delete is logged even if the
                    // note cannot be resolved.
                    OBLogger.WriteOBLog("Deleting Note", "Note Guid: " + RelatedNoteItemGuid + " - Deleted by: " + Authoriser.User, 0);

                    IInformationItem noteInformationItem = RelatedNoteItem;
                    if (noteInformationItem != null)
                    {
                        noteInformationItem.SetValue("IsDeleted", true);

                        RequestSaveInformationItem(noteInformationItem, true);

                        CheckForDeletionStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Reverses btnDeleteNote_Click under the same checks, clearing IsDeleted and restoring
        /// full opacity through CheckForDeletionStatus.
        /// </summary>
        private void btnUndeleteNote_Click(object sender, RoutedEventArgs e)
        {
            if (this.NoteIsDeleted)
            {
                bool canModifyNote = false;
                
                try
                {
                    canModifyNote = DSInformationManagerHelper.CheckNoteCanBeModified(InformationManager, RelatedNoteItem);
                }
                catch (CannotModifyNoteException ex)
                {
                    if (ex.JobIsClosed)
                    {
                        System.Windows.MessageBox.Show(Translations[10204, "Cannot modify or create notes for closed jobs."].Text, Translations[10203, "Cannot Modify or Create Note"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                if (canModifyNote && System.Windows.MessageBox.Show(GetTranslation(2049, "Restore this note?"), GetTranslation(2048, "Delete Note"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    OBLogger.WriteOBLog("Undeleting Note", "Note Guid: " + RelatedNoteItemGuid + " - Restored by: " + Authoriser.User, 0);

                    IInformationItem noteInformationItem = RelatedNoteItem;
                    if (noteInformationItem != null)
                    {
                        noteInformationItem.SetValue("IsDeleted", false);

                        RequestSaveInformationItem(noteInformationItem, true);

                        CheckForDeletionStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Reshapes the editor for printing. It uses auto height, shows attachments with the print
        /// template, and moves the footer and signature into right-aligned docks. It collapses the
        /// attachment column when there are none, then sets visibility before measuring, so the
        /// computed size reflects what will actually print.
        /// </summary>
        protected override bool InitialisePrintMode()
        {
            var result = base.InitialisePrintMode();

            // NaN height lets the grid size to its content instead of a fixed height.
            grdMain.Height = double.NaN;
            grdMain.Language = this.Language;

            this.ForceShowAttachments = true;

            lbAttachmentsReadOnly.ItemTemplate = FindResource("AttachmentListItemPrintTemplate") as DataTemplate;

            pnlFooter.SetValue(DockPanel.DockProperty, Dock.Top);
            gdSignature.SetValue(DockPanel.DockProperty, Dock.Bottom);
            pnlFooter.HorizontalAlignment = HorizontalAlignment.Right;
            gdSignature.HorizontalAlignment = HorizontalAlignment.Right;
            pnlFooter.Opacity = 0.8;
            gdSignature.Opacity = 0.8;

            grdAttachments.Opacity = 0.8;

            lblActivityDate.FontWeight = FontWeights.Bold;
            lblCreationDate.FontWeight = FontWeights.Bold;

            if (!this.HasAttachments)
            {
                // A zero-width column removes the empty attachment area from the printout.
                colAttachments.Width = new GridLength(0);

            }

            txtNoteReadOnly.Foreground = System.Windows.Media.Brushes.Black;

            dpFooter.UpdateLayout();

            DetermineInformationVisibility();
            
            //Measure/Arrange are both used for default width / height calculations
            Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Arrange(new Rect(0, 0, DesiredSize.Width, DesiredSize.Height));

            return result;
        }

        /// <summary>
        /// Builds a new list on every read: the main grid, then a 2-pixel gray separator. Border
        /// derives from Decorator rather than Control, so the loop leaves the separator's border
        /// intact.
        /// </summary>
        public override IList<IOBPrintableControl> PrintableControls
        {
            get
            {
                IList<IOBPrintableControl> result = new List<IOBPrintableControl>();

                result.Add(CreatePrintableControl(grdMain));

                var seperator = new Border();
                seperator.Height = 2;
                seperator.BorderThickness = new Thickness(1);
                seperator.BorderBrush = System.Windows.Media.Brushes.Gray;

                result.Add(CreatePrintableControl(seperator));
                
                foreach(var printableControl in result)
                {
                    if(printableControl.Control is Control)
                    {
                        ((Control)printableControl.Control).Background = System.Windows.Media.Brushes.Transparent;
                        ((Control)printableControl.Control).BorderThickness = new Thickness(0);
                    }
                }
                return result;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// Stored as a dependency property so XAML bindings follow changes to the content wrapper.
        /// Methods here dereference it without a null check once bindings are initialised.
        /// </summary>
        protected IInformationItemBindableWrapper BindableItem_NoteContent
        {
            get { return (IInformationItemBindableWrapper)GetValue(BindableItem_NoteContentProperty); }
            set { SetValue(BindableItem_NoteContentProperty, value); }
        }

        protected static readonly DependencyProperty BindableItem_NoteContentProperty = DependencyProperty.Register("BindableItem_NoteContent", typeof(IInformationItemBindableWrapper), typeof(NoteEditor));

        public IInformationItemBindableWrapper BindableItem_NoteOwner
        {
            get { return (IInformationItemBindableWrapper)GetValue(BindableItem_NoteOwnerProperty); }
            set { SetValue(BindableItem_NoteOwnerProperty, value); }
        }

        protected static readonly DependencyProperty BindableItem_NoteOwnerProperty = DependencyProperty.Register("BindableItem_NoteOwner", typeof(IInformationItemBindableWrapper), typeof(NoteEditor));

        /// <summary>
        /// Filtered to "NoteContent" sets in InitialiseInformationItemBindings.
        /// CollectionViewSource_Filter reads its active set.
        /// </summary>
        public IInformationItemBindableWrapper BindableItem_Note
        {
            get { return (IInformationItemBindableWrapper)GetValue(BindableItem_NoteProperty); }
            set { SetValue(BindableItem_NoteProperty, value); }
        }

        protected static readonly DependencyProperty BindableItem_NoteProperty = DependencyProperty.Register("BindableItem_Note", typeof(IInformationItemBindableWrapper), typeof(NoteEditor));

        /// <summary>
        /// Replaced wholesale by RefreshAttachmentsList and appended to by AttachFile.
        /// </summary>
        public ObservableCollection<AttachmentViewableItem> Attachments
        {
            get { return (ObservableCollection<AttachmentViewableItem>)GetValue(AttachmentsProperty); }
            set { SetValue(AttachmentsProperty, value); }
        }

        public static readonly DependencyProperty AttachmentsProperty = DependencyProperty.Register("Attachments", typeof(ObservableCollection<AttachmentViewableItem>), typeof(NoteEditor));

        public bool HasAttachments
        {
            get { return (bool)GetValue(HasAttachmentsProperty); }
            set { SetValue(HasAttachmentsProperty, value); }
        }

        public static readonly DependencyProperty HasAttachmentsProperty = DependencyProperty.Register("HasAttachments", typeof(bool), typeof(NoteEditor));


        /// <summary>
        /// Set by InitialiseAvailableCategories. Each rebuild assigns a new list instead of editing
        /// the old one.
        /// </summary>
        public IList<CategoryWrapper> Categories
        {
            get { return (IList<CategoryWrapper>)GetValue(CategoriesProperty); }
            set { SetValue(CategoriesProperty, value); }
        }

        public static readonly DependencyProperty CategoriesProperty = DependencyProperty.Register("Categories", typeof(IList<CategoryWrapper>), typeof(NoteEditor));

        public bool HasCategories
        {
            get { return (bool)GetValue(HasCategoriesProperty); }
            set { SetValue(HasCategoriesProperty, value); }
        }

        public static readonly DependencyProperty HasCategoriesProperty = DependencyProperty.Register("HasCategories", typeof(bool), typeof(NoteEditor));

        /// <summary>
        /// When set before initialisation, these lists take precedence over the site settings
        /// categories for Job, Device and other owners. Null means "use the settings".
        /// </summary>
        public IList<CategoryWrapper> ProvidedJobCategories {get; set;}
        public IList<CategoryWrapper> ProvidedDeviceCategories {get; set;}
        public IList<CategoryWrapper> ProvidedGeneralCategories {get; set;}

        /// <summary>
        /// RefreshPath edits this collection in place, so bound views receive collection change
        /// notifications without the setter being called.
        /// </summary>
        public ObservableCollection<IInformationItem> PathOfNoteOwningItems
        {
            get { return (ObservableCollection<IInformationItem>)GetValue(PathOfNoteOwningItemsProperty); }
            set { SetValue(PathOfNoteOwningItemsProperty, value); }
        }

        public static readonly DependencyProperty PathOfNoteOwningItemsProperty = DependencyProperty.Register("PathOfNoteOwningItems", typeof(ObservableCollection<IInformationItem>), typeof(NoteEditor));

        /// <summary>
        /// Controls whether the UI offers attaching files. AttachFile checks the rights again
        /// itself.
        /// </summary>
        public bool Permission_CanCreateAttachment
        {
            get { return (bool)GetValue(Permission_CanCreateAttachmentProperty); }
            set { SetValue(Permission_CanCreateAttachmentProperty, value); }
        }

        public static readonly DependencyProperty Permission_CanCreateAttachmentProperty = DependencyProperty.Register("Permission_CanCreateAttachment", typeof(bool), typeof(NoteEditor));

        /// <summary>
        /// Set in InitialisePermissionsUI, and always true when no note is related.
        /// </summary>
        public bool Permission_CanShowNote
        {
            get { return (bool)GetValue(Permission_CanShowNoteProperty); }
            set { SetValue(Permission_CanShowNoteProperty, value); }
        }

        public static readonly DependencyProperty Permission_CanShowNoteProperty = DependencyProperty.Register("Permission_CanShowNote", typeof(bool), typeof(NoteEditor));

        public bool Permission_CanDeleteNote
        {
            get { return (bool)GetValue(Permission_CanDeleteNoteProperty); }
            set { SetValue(Permission_CanDeleteNoteProperty, value); }
        }
        public static readonly DependencyProperty Permission_CanDeleteNoteProperty = DependencyProperty.Register("Permission_CanDeleteNote", typeof(bool), typeof(NoteEditor));

        /// <summary>
        /// Turned on in print mode so attachments appear in the printout.
        /// </summary>
        public bool ForceShowAttachments
        {
            get { return (bool)GetValue(ForceShowAttachmentsProperty); }
            set { SetValue(ForceShowAttachmentsProperty, value); }
        }

        public static readonly DependencyProperty ForceShowAttachmentsProperty = DependencyProperty.Register("ForceShowAttachments", typeof(bool), typeof(NoteEditor));

        public bool HasActivityDate
        {
            get { return (bool)GetValue(HasActivityDateProperty); }
            set { SetValue(HasActivityDateProperty, value); }
        }

        public static readonly DependencyProperty HasActivityDateProperty = DependencyProperty.Register("HasActivityDate", typeof(bool), typeof(NoteEditor));

        /// <summary>
        /// Copy of the note's IsDeleted flag as last read by CheckForDeletionStatus. The delete and
        /// restore buttons act only on the matching state.
        /// </summary>
        public bool NoteIsDeleted
        {
            get { return (bool)GetValue(NoteIsDeletedProperty); }
            set { SetValue(NoteIsDeletedProperty, value); }
        }

        public static readonly DependencyProperty NoteIsDeletedProperty = DependencyProperty.Register("NoteIsDeleted", typeof(bool), typeof(NoteEditor));

        #endregion

        #region TextDB information
        /// <summary>
        /// Resolves "DS6.dat" in the directory of the executing assembly.
        /// </summary>
        protected override String TextDBPath
        {
            get
            {
                var executingDirectory = RalleRexUtils.GetExecutingDirectoryForCurrentAssembly();
                return Path.Combine(executingDirectory, "DS6.dat");
            }
        }

        #endregion

        private void TxtNoteReadOnly_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the read-only text asks the host to make this editor the active plugin.
            RequestActivatePlugin(this.ID);
        }


    }

}
