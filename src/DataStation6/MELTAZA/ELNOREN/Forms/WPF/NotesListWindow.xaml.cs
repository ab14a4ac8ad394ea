/*
 * Shows the notes found under a root information item as a list of note editor plugins, one per
 * note, held by a plugin list manager that puts their controls into lbEntries. Assigning
 * FrameworkManager loads translations, the saved sort order, permissions and note categories,
 * while assigning RootItem rebuilds the owner path, filter flags and title and then shows or hides
 * the plugins already loaded. ShowEntries does the real load: it finds note items, orders them by
 * the chosen sort and creates and configures one plugin per visible note. FilterNotes then shows
 * or hides each plugin by owner type and attachments. Plugin actions come back through
 * ActionOccurred and are passed on as navigation events, and changing the root or closing the
 * window first asks what to do with unsigned notes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Tools;
using System.Windows.Threading;
using MELTAZA.ELNOREN.Editors;
using ZalnoLio;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Interaction logic for NotesListWindow.xaml
    /// </summary>
    public partial class NotesListWindow : Window
    {
        /// <summary>
        /// Raised when a plugin asks for an item to be selected, or when the user picks a path
        /// element. A handler sets SelectItemEventArgs.Success, which
        /// DoHandleRequestSelectItemInNavigation copies into the plugin's action result.
        /// </summary>
        public event EventHandler<SelectItemEventArgs> RequestSelectItemInNavigation;
        /// <summary>
        /// Raised only for a plugin's RequestRefreshItemInNavigation action. Unlike the select
        /// request, it does not move this window's RootItem first.
        /// </summary>
        public event EventHandler<SelectItemEventArgs> RequestRefreshItemInNavigation;

        /// <summary>
        /// Category lists handed to every note editor plugin through the SetAvailableNoteCategories
        /// action. They are built when FrameworkManager is assigned. Each list starts with a blank
        /// entry when its settings item exists and is empty when it does not.
        /// </summary>
        public IList<CategoryWrapper> AvailableJobCategories { get; set; }
        public IList<CategoryWrapper> AvailableDeviceCategories { get; set; }
        public IList<CategoryWrapper> AvailableGeneralCategories { get; set; }

        /// <summary>
        /// Singleton fetched in the constructor. It turns GUIDs from plugin actions and responses
        /// into items, and it is also given to the plugin manager.
        /// </summary>
        private IInformationManager informationManager;
        /// <summary>
        /// Thread that runs the loading dialog. It is non-null only between OpenWaitDialog and
        /// CloseWaitDialog.
        /// </summary>
        private WaitDialogThread waitThread;
        /// <summary>
        /// True while ShowEntries is building plugins. OnClosing cancels any close attempt during
        /// that time, because the load loop pumps the dispatcher and a close could otherwise arrive
        /// mid-load.
        /// </summary>
        private bool loadingNotes;
        /// <summary>
        /// ApplicationState item cached by GetStateInformationItem after its first successful
        /// lookup. HideJobsLevel and IsClassicMode read it on every access.
        /// </summary>
        private IInformationItem cachedStateInfoItem;

        /// <summary>
        /// No-op delegate invoked at Background priority. Dispatcher.Invoke blocks until
        /// higher-priority queued work, including rendering, has run, so the progress bar repaints
        /// while the UI thread is busy loading notes.
        /// </summary>
        private static Action EmptyDelegate = delegate() { };

        #region Dependency Properties
        /// <summary>
        /// Changing RootItem runs RootItemPropertyChanged, which refreshes the path, filter flags
        /// and title and refilters the existing plugins. It does not reload notes, so SetRootItem
        /// calls RefreshList straight after assigning it.
        /// </summary>
        public static readonly DependencyProperty RootItemProperty =
            DependencyProperty.Register("RootItem", typeof(IInformationItem), typeof(NotesListWindow),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(RootItemPropertyChanged)));

        public IInformationItem RootItem
        {
            get { return (IInformationItem)GetValue(RootItemProperty); }
            set { SetValue(RootItemProperty, value); }
        }

        /// <summary>
        /// FilterNotes here acts on the plugins loaded for the previous root, since nothing in this
        /// callback reloads the list. A null new value clears the path and sets the title to the
        /// bare "Notes" text.
        /// </summary>
        private static void RootItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NotesListWindow notesListWindow = (NotesListWindow)d;
            notesListWindow.RefreshPath(e.NewValue as IInformationItem);
            notesListWindow.UpdateFilterAvailability();
            notesListWindow.UpdateTitleText();
            notesListWindow.FilterNotes();
        }
        
        /// <summary>
        /// Private bound title, built by UpdateTitleText from translation 10200 and the root's
        /// display string.
        /// </summary>
        private static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(NotesListWindow));

        private string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// The four RootItemIs...OrHigher flags are set by UpdateFilterAvailability. A flag is true
        /// when FindAncestorOfType finds no item of that type for the root. A missing higher level
        /// also makes every lower flag true.
        /// </summary>
        public static readonly DependencyProperty RootItemIsCompanyOrHigherProperty =
            DependencyProperty.Register("RootItemIsCompanyOrHigher", typeof(bool), typeof(NotesListWindow));

        public bool RootItemIsCompanyOrHigher
        {
            get { return (bool)GetValue(RootItemIsCompanyOrHigherProperty); }
            set { SetValue(RootItemIsCompanyOrHigherProperty, value); }
        }

        public static readonly DependencyProperty RootItemIsPatientOrHigherProperty =
            DependencyProperty.Register("RootItemIsPatientOrHigher", typeof(bool), typeof(NotesListWindow));

        public bool RootItemIsPatientOrHigher
        {
            get { return (bool)GetValue(RootItemIsPatientOrHigherProperty); }
            set { SetValue(RootItemIsPatientOrHigherProperty, value); }
        }

        /// <summary>
        /// Besides the ancestor test, UpdateFilterAvailability forces this flag to false whenever
        /// IsClassicMode is on.
        /// </summary>
        public static readonly DependencyProperty RootItemIsDeviceOrHigherProperty =
            DependencyProperty.Register("RootItemIsDeviceOrHigher", typeof(bool), typeof(NotesListWindow));

        public bool RootItemIsDeviceOrHigher
        {
            get { return (bool)GetValue(RootItemIsDeviceOrHigherProperty); }
            set { SetValue(RootItemIsDeviceOrHigherProperty, value); }
        }
        
        public static readonly DependencyProperty RootItemIsJobOrHigherProperty =
            DependencyProperty.Register("RootItemIsJobOrHigher", typeof(bool), typeof(NotesListWindow));

        public bool RootItemIsJobOrHigher
        {
            get { return (bool)GetValue(RootItemIsJobOrHigherProperty); }
            set { SetValue(RootItemIsJobOrHigherProperty, value); }
        }

        private static readonly DependencyProperty RootItemParentProperty =
            DependencyProperty.Register("RootItemParent", typeof(IInformationItem), typeof(NotesListWindow));

        private IInformationItem RootItemParent
        {
            get { return (IInformationItem)GetValue(RootItemParentProperty); }
            set { SetValue(RootItemParentProperty, value); }
        }

        /// <summary>
        /// The four FilterInclude flags are matched against the note owner's ItemType.Name in
        /// FilterNotes, but only while ShowChildNotes is true. All four start true through
        /// InitialiseFilterValues, and PrintNotesList lists them as captions.
        /// </summary>
        public static readonly DependencyProperty FilterIncludeJobsProperty =
            DependencyProperty.Register("FilterIncludeJobs", typeof(bool), typeof(NotesListWindow));

        public bool FilterIncludeJobs
        {
            get { return (bool)GetValue(FilterIncludeJobsProperty); }
            set { SetValue(FilterIncludeJobsProperty, value); }
        }

        public static readonly DependencyProperty FilterIncludeDevicesProperty =
            DependencyProperty.Register("FilterIncludeDevices", typeof(bool), typeof(NotesListWindow));

        public bool FilterIncludeDevices
        {
            get { return (bool)GetValue(FilterIncludeDevicesProperty); }
            set { SetValue(FilterIncludeDevicesProperty, value); }
        }

        public static readonly DependencyProperty FilterIncludePatientsProperty =
            DependencyProperty.Register("FilterIncludePatients", typeof(bool), typeof(NotesListWindow));

        public bool FilterIncludePatients
        {
            get { return (bool)GetValue(FilterIncludePatientsProperty); }
            set { SetValue(FilterIncludePatientsProperty, value); }
        }

        public static readonly DependencyProperty FilterIncludeCompaniesProperty =
            DependencyProperty.Register("FilterIncludeCompanies", typeof(bool), typeof(NotesListWindow));

        public bool FilterIncludeCompanies
        {
            get { return (bool)GetValue(FilterIncludeCompaniesProperty); }
            set { SetValue(FilterIncludeCompaniesProperty, value); }
        }

        /// <summary>
        /// Passed as the third argument to FindMatchingItems, so changing it needs a reload, which
        /// chkShowChildNotes_Changed does. While it is false, FilterNotes ignores the owner-type
        /// filters and shows every plugin that passes the attachments check.
        /// </summary>
        public static readonly DependencyProperty ShowChildNotesProperty =
            DependencyProperty.Register("ShowChildNotes", typeof(bool), typeof(NotesListWindow));
        
        public bool ShowChildNotes
        {
            get { return (bool)GetValue(ShowChildNotesProperty); }
            set { SetValue(ShowChildNotesProperty, value); }
        }

        /// <summary>
        /// When true, FilterNotes hides plugins whose note reports no attachments and tells every
        /// plugin to force its attachments into view.
        /// </summary>
        public static readonly DependencyProperty FilterAttachmentsOnlyProperty =
            DependencyProperty.Register("FilterAttachmentsOnly", typeof(bool), typeof(NotesListWindow));

        public bool FilterAttachmentsOnly
        {
            get { return (bool)GetValue(FilterAttachmentsOnlyProperty); }
            set { SetValue(FilterAttachmentsOnlyProperty, value); }
        }

        /// <summary>
        /// Assigning the framework manager runs DSFramework_PropertyChanged, which carries out most
        /// of the window's setup.
        /// </summary>
        public static readonly DependencyProperty FrameworkManagerProperty =
            DependencyProperty.Register("FrameworkManager", typeof(DSFrameworkManager), typeof(NotesListWindow),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(DSFramework_PropertyChanged)));

        /// <summary>
        /// Translations is set first because UpdateTitleText and
        /// InitialiseTranslationHandlingForPlugins both read it. LoadOrderSettings runs here so the
        /// saved sort order is in place before the first load. InitialiseAvailableCategories reads
        /// FrameworkManager.InformationManager and FrameworkManager.Language.
        /// </summary>
        private static void DSFramework_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NotesListWindow notesListWindow = (NotesListWindow)d;
            DSFrameworkManager dsFrameworkManager = e.NewValue as DSFrameworkManager;

            if (dsFrameworkManager != null)
            {
                notesListWindow.Translations = dsFrameworkManager.Translations;
            }
            else
            {
                notesListWindow.Translations = null;
            }

            notesListWindow.LoadOrderSettings();
            notesListWindow.InitialiseTranslationHandlingForPlugins();
            notesListWindow.UpdateTitleText();
            notesListWindow.InitialiseUIPermissions();

            notesListWindow.InitialiseAvailableCategories();
        }

        public DSFrameworkManager FrameworkManager
        {
            get { return (DSFrameworkManager)GetValue(FrameworkManagerProperty); }
            set { SetValue(FrameworkManagerProperty, value); }
        }
        /// <summary>
        /// Private translation wrapper read by GetTranslation. While it is null, GetTranslation
        /// returns marked default text instead.
        /// </summary>
        private static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(NotesListWindow));

        private ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        /// <summary>
        /// Chain of note-owning items from the topmost ancestor down to the root, root included
        /// when its type can own notes. RefreshPath fills it, and GetPathAsString joins it for
        /// printing.
        /// </summary>
        public static readonly DependencyProperty PathOfNoteOwningItemsProperty =
            DependencyProperty.Register("PathOfNoteOwningItems", typeof(ObservableCollection<IInformationItem>), typeof(NotesListWindow));

        public ObservableCollection<IInformationItem> PathOfNoteOwningItems
        {
            get { return (ObservableCollection<IInformationItem>)GetValue(PathOfNoteOwningItemsProperty); }
            set { SetValue(PathOfNoteOwningItemsProperty, value); }
        }

        /// <summary>
        /// Set by InitialiseUIPermissions from the CreateNote-All or DefaultDS6 right.
        /// btnAddNote_Click checks the same rights again on its own.
        /// </summary>
        public static readonly DependencyProperty Permission_CanCreateNotesProperty =
            DependencyProperty.Register("Permission_CanCreateNotes", typeof(bool), typeof(NotesListWindow));

        public bool Permission_CanCreateNotes
        {
            get { return (bool)GetValue(Permission_CanCreateNotesProperty); }
            set { SetValue(Permission_CanCreateNotesProperty, value); }
        }

        /// <summary>
        /// Unlike the other filters, this one is applied in ShowNoteEntries while plugins are
        /// built. That is why chkFilterDeleted_Changed reloads the list instead of calling
        /// FilterNotes.
        /// </summary>
        public static readonly DependencyProperty FilterIncludeDeletedProperty =
            DependencyProperty.Register("FilterIncludeDeleted", typeof(bool), typeof(NotesListWindow));

        public bool FilterIncludeDeleted
        {
            get { return (bool)GetValue(FilterIncludeDeletedProperty); }
            set { SetValue(FilterIncludeDeletedProperty, value); }
        }
        #endregion

        /// <summary>
        /// Owns the note editor plugins and places their controls in lbEntries. Every per-note
        /// query or command in this window goes through its Plugins list.
        /// </summary>
        private DSPluginListManager entriesPluginManager = new DSPluginListManager();
        private ManualResetEvent mre = new ManualResetEvent(false);
        /// <summary>
        /// Current note order. It starts as ActivityDescending, is replaced by the saved user
        /// setting in LoadOrderSettings, changes through the sort menu, and is written back in
        /// SaveOrderSettings when the window closes.
        /// </summary>
        private NoteSortOrderOption noteSortOrder = NoteSortOrderOption.ActivityDescending;

        /// <summary>
        /// The numeric values are stored as the NoteDisplayOrder user setting, so reordering or
        /// inserting members changes what saved settings mean.
        /// </summary>
        private enum NoteSortOrderOption
        {
            SignedAscending,
            SignedDescending,
            ActivityAscending,
            ActivityDescending,
            InitialCreationAscending,
            InitialCreationDescending
        }

        /// <summary>
        /// Neither FrameworkManager nor RootItem is set here, so the list stays empty until the
        /// owner assigns them and RefreshList or SetRootItem runs.
        /// </summary>
        public NotesListWindow()
        {
            InitialiseFilterValues();

            InitializeComponent();

            // This single collection instance is kept for the window's lifetime. RefreshPath
            // clears and refills it rather than replacing it, so bindings to it stay attached.
            PathOfNoteOwningItems = new ObservableCollection<IInformationItem>();

            informationManager = InformationManager.GetInstance();

            // This must come after InitializeComponent and the singleton lookup, because the
            // plugin manager is given both lbEntries and informationManager.
            InitialisePluginManager();
        }

        /// <summary>
        /// Each list is read from its own branch of the site settings. Any type other than Job or
        /// Device maps to the General Notes branch.
        /// </summary>
        private void InitialiseAvailableCategories()
        {
            AvailableDeviceCategories = InitialiseAvailableCategories("Device");
            AvailableJobCategories = InitialiseAvailableCategories("Job");
            AvailableGeneralCategories = InitialiseAvailableCategories("General");
        }

        /// <summary>
        /// Defaults: all owner-type filters on, child notes off and deleted notes hidden.
        /// FilterAttachmentsOnly keeps its false default.
        /// </summary>
        private void InitialiseFilterValues()
        {
            ShowChildNotes = false;
            FilterIncludeCompanies = true;
            FilterIncludePatients = true;
            FilterIncludeDevices = true;
            FilterIncludeJobs = true;
            FilterIncludeDeleted = false;
        }

        /// <summary>
        /// The handlers are wired once here. Plugins added later raise their actions and save
        /// requests through this manager.
        /// </summary>
        private void InitialisePluginManager()
        {
            entriesPluginManager.InformationManager = informationManager;
            entriesPluginManager.PluginItemsControl = this.lbEntries;
            entriesPluginManager.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(entriesPluginManager_ActionOccurred);
            entriesPluginManager.RequestSaveItems += new EventHandler<RequestSaveItemsEventArgs>(entriesPluginManager_RequestSaveItems);
        }

        private void entriesPluginManager_RequestSaveItems(object sender, RequestSaveItemsEventArgs e)
        {
            // Saving is handled by the framework manager on the plugins' behalf.
            // FailureAndMessageAlreadyShown means the manager has already told the user, so the
            // plugin must not show a second message.
            SaveResult saveResult = FrameworkManager.SaveData(e.ItemsToSave, e.SaveSubItems, true);
            
            // Only Success counts as saved. FailureAndMessageAlreadyShown and any other result
            // report failure, and only the former also sets ErrorMessageAlreadyShown.
            if (saveResult == SaveResult.Success)
            {
                e.Successful = true;
            }
            else
            {
                e.Successful = false;
                if (saveResult == SaveResult.FailureAndMessageAlreadyShown)
                {
                    e.ErrorMessageAlreadyShown = true;
                }
            }
        }

        /// <summary>
        /// Action types are matched as exact strings. Unknown types fall through, leaving the
        /// action's response untouched.
        /// </summary>
        private void entriesPluginManager_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            switch (e.Action.ActionType)
            {
                case "RequestSelectItemInNavigation":
                    DoHandleRequestSelectItemInNavigation(e.Action);
                    break;
                case "RequestRefreshItemInNavigation":
                    DoHandleRequestRefreshItemInNavigation(e.Action);
                    break;
                case "RequestConfirmCurrentUserIdentity":
                    DoHandleRequestConfirmCurrentUserIdentity(e.Action);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Purpose is null when absent or not a string. The action result is Success even when the
        /// user is not confirmed, so the plugin must read the Confirmed value rather than the
        /// result.
        /// </summary>
        private void DoHandleRequestConfirmCurrentUserIdentity(IDSPluginAction action)
        {
            string purpose = action.GetActionDataValue("Purpose", null) as string;
            bool confirmed = FrameworkManager.ConfirmCurrentUserIdentity(purpose);
            action.Response.SetResponseDataValue("Confirmed", confirmed);
            action.Response.Result = ActionResult.Success;
        }

        /// <summary>
        /// A missing or empty ItemGuid leaves the response as it was. Otherwise the result mirrors
        /// the handler's Success flag.
        /// </summary>
        private void DoHandleRequestRefreshItemInNavigation(IDSPluginAction action)
        {
            // The stored value is unboxed as a Guid, so a value of any other type throws
            // InvalidCastException here.
            Guid itemGuid = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
            if (itemGuid != Guid.Empty)
            {
                SelectItemEventArgs eventArgs = new SelectItemEventArgs(itemGuid);
                OnRequestRefreshItemInNavigation(eventArgs);

                if (eventArgs.Success)
                {
                    action.Response.Result = ActionResult.Success;
                }
                else
                {
                    action.Response.Result = ActionResult.Failed;
                }
            }
        }

        /// <summary>
        /// Moves this window to the item first, which may raise the unsigned-notes prompt. The
        /// navigation event is still raised when that prompt is cancelled or the GUID resolves to
        /// no item, because SetRootItem silently ignores both cases.
        /// </summary>
        private void DoHandleRequestSelectItemInNavigation(IDSPluginAction action)
        {
            Guid itemGuid = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
            if (itemGuid != Guid.Empty)
            {
                IInformationItem item = informationManager.GetItem(itemGuid);
                SetRootItem(item);

                SelectItemEventArgs eventArgs = new SelectItemEventArgs(itemGuid);
                OnRequestSelectItemInNavigation(eventArgs);
                
                if (eventArgs.Success)
                {
                    action.Response.Result = ActionResult.Success;
                }
                else
                {
                    action.Response.Result = ActionResult.Failed;
                }
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot turn it null.
        /// </summary>
        protected virtual void OnRequestSelectItemInNavigation(SelectItemEventArgs eventArgs)
        {
            EventHandler<SelectItemEventArgs> handler = RequestSelectItemInNavigation;

            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Same copy-then-check pattern as OnRequestSelectItemInNavigation, for the refresh
        /// request.
        /// </summary>
        protected virtual void OnRequestRefreshItemInNavigation(SelectItemEventArgs eventArgs)
        {
            EventHandler<SelectItemEventArgs> handler = RequestRefreshItemInNavigation;

            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Public full reload. It does not ask about unsigned notes itself; SetRootItem asks before
        /// calling it, while the sort, deleted-filter and add-note handlers call it directly.
        /// </summary>
        public void RefreshList()
        {
            ShowEntries();
        }

        /// <summary>
        /// Steps: open the wait dialog, copy the current Authoriser to the plugin manager, drop
        /// every plugin, then rebuild only when RootItem is set. With a null root, the list is left
        /// empty.
        /// </summary>
        private void ShowEntries()
        {
            OpenWaitDialog(GetTranslation(8011, "Loading ..."));

            if(FrameworkManager != null)
            {
                entriesPluginManager.Authoriser = FrameworkManager.Authoriser;
            }
            // Existing plugins are removed before loading, so the rebuilt list never mixes editors
            // from the previous load.
            entriesPluginManager.RemoveAllPlugins();
            
            if (RootItem != null)
            {
                pbNotesLoading.Visibility = Visibility.Visible;
                // Disabling the window and setting loadingNotes blocks input and closing while the
                // loops below pump the dispatcher. The finally block restores both even if loading
                // throws.
                this.IsEnabled = false;
                loadingNotes = true;

                try
                {
                    // Set progress Bar
                    pbNotesLoading.Minimum = 0;
                    pbNotesLoading.Maximum = 100;
                    pbNotesLoading.IsIndeterminate = true;
                    // The bar stays indeterminate while FindMatchingItems runs, because the note
                    // count is not known yet. The Invoke lets that state render before the search
                    // blocks the thread.
                    pbNotesLoading.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);

                    // Finds items of type Note with no further criterion. ShowChildNotes decides
                    // whether notes held by descendants are included.
                    IList<IInformationItem> noteItems = RootItem.FindMatchingItems(null, "Note", ShowChildNotes);

                    // Stop progress bar showing indeterminate.
                    pbNotesLoading.IsIndeterminate = false;

                    ShowNoteEntries(noteItems);
                }
                finally
                {
                    pbNotesLoading.Visibility = Visibility.Collapsed;
                    this.IsEnabled = true;
                    loadingNotes = false;
                }
            }

            CloseWaitDialog();
        }

        /// <summary>
        /// The ordering is lazy: the sort keys are computed when the foreach below first enumerates
        /// it. For Activity and Signed orders this calls EnsurePropertiesArePopulated on each
        /// content item.
        /// </summary>
        private void ShowNoteEntries(IList<IInformationItem> noteItems)
        {
            IOrderedEnumerable<IInformationItem> orderedNoteItems = GetOrderedNoteItems(noteItems);

            // Set progress Bar
            pbNotesLoading.Maximum = noteItems.Count;

            // Value is set before the increment, so with three notes the bar reads 0, 1 and 2
            // against a Maximum of 3.
            int countLoaded = 0;
            foreach (IInformationItem noteItem in orderedNoteItems)
            {
                pbNotesLoading.Value = countLoaded++;
                pbNotesLoading.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);

                // Two deletion checks apply. A note whose IsDeleted property is true is always
                // skipped, as is a note the current user may not view. The stored IsDeleted value
                // below is the one that FilterIncludeDeleted can override.
                if (!noteItem.IsDeleted && UserHasPermissionToViewNote(noteItem))
                {
                    // Only show deleted notes if asked to - not the default
                    bool isDeleted = noteItem.GetValueAsBool("IsDeleted", false);

                    if (FilterIncludeDeleted || !isDeleted)
                    {
                        // The plugin ID embeds the note GUID. SetCurrentNote is sent first so that
                        // the category and translation actions apply to a known note.
                        NoteEditorPlugin plugin = new NoteEditorPlugin();
                        plugin.ID = "Editor for note: " + noteItem.Guid.ToString();

                        IDSPluginAction action = plugin.CreateAction("SetCurrentNote");
                        action.SetActionDataValue("NoteGuid", noteItem.Guid);
                        plugin.PerformAction(action);

                        action = plugin.CreateAction("SetAvailableNoteCategories");
                        action.SetActionDataValue("DeviceCategories", this.AvailableDeviceCategories);
                        action.SetActionDataValue("JobCategories", this.AvailableJobCategories);
                        action.SetActionDataValue("GeneralCategories", this.AvailableGeneralCategories);
                        plugin.PerformAction(action);

                        // This reads FrameworkManager, so ShowEntries with a non-null RootItem
                        // requires FrameworkManager to be assigned. The translation handler is
                        // passed only when translations exist.
                        if(FrameworkManager.Translations != null)
                        {
                            action = plugin.CreateAction("SetTranslationHandler");
                            action.SetActionDataValue("TranslationHandler", FrameworkManager.Translations);
                            plugin.PerformAction(action);
                        }

                        entriesPluginManager.AddPlugin(plugin);
                    }
                }
            }

            // Language and initialisation are applied once, after every plugin has been added, and
            // run even when none were added.
            entriesPluginManager.ChangeLanguage(FrameworkManager.Language);
            entriesPluginManager.InitialisePlugins();
        }		

        /// <summary>
        /// Every NoteSortOrderOption member has a case, and LoadOrderSettings accepts only defined
        /// values, so the result is never null here. LINQ ordering is stable, so notes with equal
        /// keys keep the order returned by FindMatchingItems.
        /// </summary>
        private IOrderedEnumerable<IInformationItem> GetOrderedNoteItems(IList<IInformationItem> noteItems)
        {
            IOrderedEnumerable<IInformationItem> result = null;
            
            switch (noteSortOrder)
            {
                case NoteSortOrderOption.InitialCreationDescending:
                    result = noteItems.OrderByDescending(x => x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                    break;
                case NoteSortOrderOption.InitialCreationAscending:
                    result = noteItems.OrderBy(x => x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                    break;
                case NoteSortOrderOption.ActivityDescending:
                    // Activity key: the content item's ActivityDate, falling back to the note's
                    // InitialCreationDate, then to DateTime.MinValue. A note with no content and
                    // no creation date therefore sorts last in this descending order.
                    result = noteItems.OrderByDescending(
                        x => 
                            {
                                IInformationItem contentItem = x.GetItem("Content", "NoteContent");
                                if (contentItem != null)
                                {
                                    contentItem.EnsurePropertiesArePopulated();
                                    return (contentItem.GetValueAsDateTime("ActivityDate", x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue)));
                                }
                                else
                                {
                                    return (x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                                }
                            }
                        );
                    break;
                case NoteSortOrderOption.ActivityAscending:
                    result = noteItems.OrderBy(
                        x =>
                            {
                                IInformationItem contentItem = x.GetItem("Content", "NoteContent");
                                if (contentItem != null)
                                {
                                    contentItem.EnsurePropertiesArePopulated();
                                    return (contentItem.GetValueAsDateTime("ActivityDate", x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue)));
                                }
                                else
                                {
                                    return (x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                                }
                            }
                    );
                    break;
                case NoteSortOrderOption.SignedDescending:
                    // Signed key: the signature timestamp when the content's signable set is
                    // signed, otherwise the creation date. For example, a note created on day 1
                    // and signed on day 5 sorts after an unsigned note created on day 3.
                    result = noteItems.OrderByDescending(
                        x =>
                            {
                                IInformationItem contentItem = x.GetItem("Content", "NoteContent");
                                if (contentItem != null)
                                {
                                    contentItem.EnsurePropertiesArePopulated();
                                    ISignableSet signedSet = contentItem.SignableSetBelongedTo;

                                    if (signedSet != null && signedSet.IsSigned)
                                    {
                                        return signedSet.Signature.Timestamp;
                                    }
                                    else
                                    {
                                        return x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue);
                                    }
                                }
                                else
                                {
                                    return (x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                                }
                            }
                        );
                    break;
                case NoteSortOrderOption.SignedAscending:
                    // Same keys as SignedDescending, in ascending order, so unsigned and
                    // content-less notes are placed by their creation date among the signed ones.
                    result = noteItems.OrderBy(
                        x =>
                            {
                                IInformationItem contentItem = x.GetItem("Content", "NoteContent");
                                if (contentItem != null)
                                {
                                    contentItem.EnsurePropertiesArePopulated();
                                    ISignableSet signedSet = contentItem.SignableSetBelongedTo;

                                    if (signedSet != null && signedSet.IsSigned)
                                    {
                                        return signedSet.Signature.Timestamp;
                                    }
                                    else
                                    {
                                        return x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue);
                                    }
                                }
                                else
                                {
                                    return (x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));
                                }
                            }
                        );
                    break;
            }

            return result;
        }

        /// <summary>
        /// ViewNote-All or DefaultDS6 grants every note. Otherwise, ViewNote-Own grants a note that
        /// has no signable sets, or one where at least one set is signed by the current user.
        /// Example: a note with one unsigned set and one set signed by another user is hidden.
        /// </summary>
        private bool UserHasPermissionToViewNote(IInformationItem noteItem)
        {
            bool result = false;

            if (noteItem == null)
            {
                result = false;
            }
            else
            {
                result = FrameworkManager.Authoriser.IsAuthorisedTo("ViewNote-All") || FrameworkManager.Authoriser.IsAuthorisedTo("DefaultDS6");

                if (!result)
                {
                    if (FrameworkManager.Authoriser.IsAuthorisedTo("ViewNote-Own") || FrameworkManager.Authoriser.IsAuthorisedTo("DefaultDS6"))
                    {
                        if (noteItem.SignableSets == null || noteItem.SignableSets.Count == 0)
                        {
                            result = true;
                        }
                        else
                        {
                            foreach (ISignableSet signSet in noteItem.SignableSets)
                            {
                                // Only signed sets are compared. An unsigned set never grants
                                // access while the note has other sets, even to the user editing
                                // it.
                                if (signSet.IsSigned && signSet.Signature.User.Guid == FrameworkManager.Authoriser.User.Guid)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #region Note Categories
        /// <summary>
        /// Returns an empty list with no blank entry when the settings item is missing. Otherwise
        /// it wraps every sub-item with the current language, orders by Index and puts a blank
        /// Guid.Empty entry without a colour code at position 0.
        /// </summary>
        private IList<CategoryWrapper> InitialiseAvailableCategories(string noteType)
        {
            IList<CategoryWrapper> cByName = new List<CategoryWrapper>();

            IInformationItem noteCategoriesItem = GetNoteCategoriesItem(noteType);
            if (noteCategoriesItem != null)
            {
                foreach (IInformationItem catItem in noteCategoriesItem.SubItems.Values)
                {
                    CategoryWrapper catWrap = new CategoryWrapper(catItem, FrameworkManager.Language);
                    cByName.Add(catWrap);
                }

                // OrderBy is stable, so categories with equal Index values keep their
                // SubItems.Values order.
                cByName = new List<CategoryWrapper>(cByName.OrderBy(x => x.Index));

                CategoryWrapper blankCat = new CategoryWrapper(Guid.Empty);
                blankCat.DisplayName = "";
                blankCat.ShowColourCode = false;
                cByName.Insert(0, blankCat);
            }

            return cByName;
        }

        /// <summary>
        /// The paths are fixed backslash-separated "Type:Name" steps under the site root. A null
        /// result makes InitialiseAvailableCategories return an empty list.
        /// </summary>
        private IInformationItem GetNoteCategoriesItem(string noteType)
        {
            IInformationItem item = null;

            if (noteType == "Job")
            {
                item = FrameworkManager.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Job Notes");
            }
            else if (noteType == "Device")
            {
                item = FrameworkManager.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Device Notes");
            }
            else
            {
                item = FrameworkManager.InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:General Notes");
            }

            return item;
        }
        #endregion

        /// <summary>
        /// Only a change that adds exactly one entry activates a plugin. Deselection or a
        /// multi-item change does nothing, and a control with no matching plugin is ignored.
        /// </summary>
        private void lbEntries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IDSPlugin plugin = null;
            Control entryControl = null;

            if (e.AddedItems.Count == 1)
            {
                entryControl = e.AddedItems[0] as Control;
            }

            if (entryControl != null)
            {
                plugin = entriesPluginManager.FindPluginForControl(entryControl);
            }

            if (plugin != null)
            {
                entriesPluginManager.ActivatePlugin(plugin, true);
            }
        }

        /// <summary>
        /// Rejects by default and accepts only information items whose ItemType has CanOwnNotes set
        /// to true, the same test RefreshPath uses.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = false;

            IInformationItem infoItem = e.Item as IInformationItem;

            if (infoItem != null)
            {
                // Rely on the 'CanOwnNotes' property of the item types.
                if (infoItem.ItemType.GetValueAsBool("CanOwnNotes",false))
                {
                    e.Accepted = true;
                }
            }
        }

        /// <summary>
        /// Selects, scrolls to and focuses the control of the plugin showing this note. Nothing
        /// happens when no loaded plugin holds the note, for example when the user may not view it.
        /// </summary>
        public void SelectItem(IInformationItem informationItem)
        {
            IDSPlugin plugin = GetPluginForInformationItem(informationItem);

            if (plugin != null)
            {
                Control pluginResult = entriesPluginManager.GetControlForPlugin(plugin);
                this.lbEntries.SelectedItem = pluginResult;
                this.lbEntries.ScrollIntoView(pluginResult);
                pluginResult.Focus();
            }
        }

        /// <summary>
        /// A linear search that sends one GetCurrentNote action per plugin until a NoteGuid
        /// matches. Plugins whose action fails are skipped.
        /// </summary>
        private IDSPlugin GetPluginForInformationItem(IInformationItem informationItem)
        {
            IDSPlugin result = null;

            if (informationItem != null)
            {
                foreach (IDSPlugin plugin in entriesPluginManager.Plugins)
                {
                    IDSPluginActionResponse response = plugin.PerformAction("GetCurrentNote");
                    if (response.Result == ActionResult.Success)
                    {
                        Guid itemGuid = (Guid)response.GetResponseDataValue("NoteGuid", Guid.Empty);
                        if (itemGuid == informationItem.Guid)
                        {
                            result = plugin;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks from the item up through Parent to the top, inserting each note-owning item at the
        /// front, so the topmost ancestor comes first. Example: root R with parent P and
        /// grandparent G, where P cannot own notes, gives [G, R].
        /// </summary>
        private void RefreshPath(IInformationItem informationItem)
        {
            // The clear happens even for a null item, so a null root leaves an empty path.
            PathOfNoteOwningItems.Clear();

            if (informationItem != null)
            {
                while (informationItem != null)
                {
                    // Rely on the 'CanOwnNotes' property of the item types.
                    if (informationItem.ItemType.GetValueAsBool("CanOwnNotes", false))
                    {
                        PathOfNoteOwningItems.Insert(0, informationItem);
                    }

                    informationItem = informationItem.Parent;
                }
            }
        }

        /// <summary>
        /// Joins display strings with backslashes. Example: [A, B] gives "A\B". An empty first
        /// string means the next name starts the result without a leading separator.
        /// </summary>
        private string GetPathAsString()
        {
            string result = "";

            foreach (IInformationItem informationItem in PathOfNoteOwningItems)
            {
                if (string.IsNullOrEmpty(result))
                {
                    result = informationItem.SimpleDisplayString;
                }
                else
                {
                    result = result + "\\" + informationItem.SimpleDisplayString;
                }
            }

            return result;
        }

        /// <summary>
        /// Per plugin: the owner-type filters apply only with ShowChildNotes on, and an unknown
        /// owner is always shown. The attachments-only check follows. ForceShowAttachments is sent
        /// to every plugin, hidden ones included, and finally Show or Hide is sent.
        /// </summary>
        private void FilterNotes()
        {
            foreach (IDSPlugin plugin in entriesPluginManager.Plugins)
            {
                bool show = true;

                // If child notes are not shown then just show it - otherwise apply the filters.
                // If the item doesn't have an owner (e.g invalid guid) - then we just show it.
                IInformationItem noteOwnerItem = GetNoteOwnerForPlugin(plugin);
                if (!ShowChildNotes)
                {
                    show = true;
                }
                else if (noteOwnerItem != null)
                {
                    // Owner type names are compared exactly. An owner of any type other than these
                    // four is always shown.
                    if (noteOwnerItem.ItemType.Name == "Job" && !FilterIncludeJobs)
                    {
                        show = false;
                    }
                    else if (noteOwnerItem.ItemType.Name == "Device" && !FilterIncludeDevices)
                    {
                        show = false;
                    }
                    else if (noteOwnerItem.ItemType.Name == "Patient" && !FilterIncludePatients)
                    {
                        show = false;
                    }
                    else if (noteOwnerItem.ItemType.Name == "Company" && !FilterIncludeCompanies)
                    {
                        show = false;
                    }
                    else
                    {
                        show = true;
                    }
                }
                else
                {
                    show = true;
                }

                // When the attachments filter is applied (which shows only notes with attachments),
                // the notes are told to force the display of their attachments.
                if (show && FilterAttachmentsOnly)
                {
                    // If GetCurrentNote does not succeed, the note stays shown even in
                    // attachments-only mode. A missing HasAttachments value counts as false and
                    // hides the note.
                    IDSPluginActionResponse response = plugin.PerformAction("GetCurrentNote");
                    if (response.Result == ActionResult.Success)
                    {
                        bool hasAttachments = (bool)response.GetResponseDataValue("HasAttachments", false);
                        if (!hasAttachments)
                        {
                            show = false;
                        }
                    }
                }

                IDSPluginAction action = plugin.CreateAction("ForceShowAttachments");
                if (FilterAttachmentsOnly)
                {
                    action.SetActionDataValue("ForceShow", true);
                }
                else
                {
                    action.SetActionDataValue("ForceShow", false);
                }
                plugin.PerformAction(action);

                if (show)
                {
                    plugin.PerformAction("Show");
                }
                else
                {
                    plugin.PerformAction("Hide");
                }
            }
        }

        /// <summary>
        /// Returns null when the action fails, the owner GUID is empty, or GetItem does not resolve
        /// it. FilterNotes treats null as "show".
        /// </summary>
        private IInformationItem GetNoteOwnerForPlugin(IDSPlugin dsPlugin)
        {
            IInformationItem result = null;

            IDSPluginActionResponse response = dsPlugin.PerformAction("GetNoteOwner");
            if (response.Result == ActionResult.Success)
            {
                Guid itemGuid = (Guid)response.GetResponseDataValue("NoteOwner", Guid.Empty);

                if (itemGuid != Guid.Empty)
                {
                    result = informationManager.GetItem(itemGuid);
                }
            }

            return result;
        }

        /// <summary>
        /// Each lower level is tested only when the level above it was found. When RootItem is
        /// null, the four flags keep their previous values and only the classic-mode override below
        /// runs.
        /// </summary>
        private void UpdateFilterAvailability()
        {
            if (RootItem != null)
            {
                // Uses the Company, Patient, Device & Job item types.
                IInformationItem company = RootItem.FindAncestorOfType("Company");

                // Example: a root with Company and Patient ancestors but no Device ancestor gives
                // Company false, Patient false, Device true and Job true.
                if (company == null)
                {
                    RootItemIsCompanyOrHigher = true;
                    RootItemIsPatientOrHigher = true;
                    RootItemIsDeviceOrHigher = true;
                    RootItemIsJobOrHigher = true;
                }
                else
                {
                    RootItemIsCompanyOrHigher = false;

                    IInformationItem patient = RootItem.FindAncestorOfType("Patient");

                    if (patient == null)
                    {
                        RootItemIsPatientOrHigher = true;
                        RootItemIsDeviceOrHigher = true;
                        RootItemIsJobOrHigher = true;
                    }
                    else
                    {
                        RootItemIsPatientOrHigher = false;

                        IInformationItem device = RootItem.FindAncestorOfType("Device");

                        if (device == null)
                        {
                            RootItemIsDeviceOrHigher = true;
                            RootItemIsJobOrHigher = true;
                        }
                        else
                        {
                            RootItemIsDeviceOrHigher = false;

                            IInformationItem job = RootItem.FindAncestorOfType("Job");

                            if (job == null)
                            {
                                RootItemIsJobOrHigher = true;
                            }
                            else
                            {
                                RootItemIsJobOrHigher = false;
                            }
                        } 
                    }
                }
            }

            // Classic mode turns the device flag off even when the ancestor test left it on. It
            // does not touch the job flag.
            if (RootItemIsDeviceOrHigher && IsClassicMode)
            {
                RootItemIsDeviceOrHigher = false;
            }
        }

        /// <summary>
        /// A successful lookup is cached. When the framework manager or its root is not available
        /// yet, null is returned without caching, so a later call tries again.
        /// </summary>
        protected virtual IInformationItem GetStateInformationItem()
        {
            if (cachedStateInfoItem != null) return cachedStateInfoItem;

            if (FrameworkManager != null && FrameworkManager.InformationManager != null && FrameworkManager.InformationManager.RootItem != null)
            {
                cachedStateInfoItem = FrameworkManager.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState");
                return cachedStateInfoItem;
            }

            return null;
        }

        /// <summary>
        /// Reads the HideJobsLevel flag from the application state item, or false when there is
        /// none. It is virtual, so a derived window can supply its own value.
        /// </summary>
        protected virtual bool HideJobsLevel
        {
            get
            {
                IInformationItem appStateItem = GetStateInformationItem();
                
                if (appStateItem != null)
                {
                    return appStateItem.GetValueAsBool("HideJobsLevel", false);
                }

                return false;
            }
        }

        /// <summary>
        /// Reads the ClassicMode flag the same way. UpdateFilterAvailability uses it to turn off
        /// the device-level filter.
        /// </summary>
        protected virtual bool IsClassicMode
        {
            get
            {
                IInformationItem appStateItem = GetStateInformationItem();

                if (appStateItem != null)
                {
                    return appStateItem.GetValueAsBool("ClassicMode", false);
                }

                return false;
            }
        }

        /// <summary>
        /// Example: a root whose display string is "X" gives "Notes: X" in the default text.
        /// Without a root, only the translated "Notes" is used.
        /// </summary>
        private void UpdateTitleText()
        {
            if (RootItem != null)
            {
                TitleText = GetTranslation(10200, "Notes") + ": " + RootItem.SimpleDisplayString; 
            }
            else
            {
                TitleText = GetTranslation(10200, "Notes");
            }
        }

        protected string GetTranslation(int textID, string defaultText)
        {
            return GetTranslation(textID, defaultText, false);
        }

        /// <summary>
        /// The translation is looked up by ID with a default text. With no Translations set, a
        /// marker is returned instead, for example "!10200:Notes". Stripping removes every '&amp;'
        /// and '_', so "_Save &amp;&amp; Close" becomes "Save  Close".
        /// </summary>
        protected string GetTranslation(int textID, string defaultText, bool stripAccessCharacters)
        {
            string result = "";
            
            if (Translations != null)
            {
                result = Translations[textID, defaultText].Text;

                if (stripAccessCharacters && result != null)
                {
                    result = result.Replace("&", "");
                    result = result.Replace("_", "");
                }
            }
            else
            {
                result = "!" + textID + ":" + defaultText;
            }

            return result;
        }

        /// <summary>
        /// A close is cancelled while notes are loading, or when the unsigned-notes prompt ends in
        /// Cancel; a failed sign or delete also becomes Cancel. Yes, No and None, the last meaning
        /// there were no unsigned notes, let the window close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            CloseWaitDialog();
            
            if (loadingNotes)
            {
                e.Cancel = true;
            }
            else
            {
                if (QueryAboutUnsignedNotes() == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A new delegate for the same method and target compares equal, so this removal undoes the
        /// earlier subscription. Plugins are told they are closed before being removed, and the
        /// owner window is brought back to the front.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            SaveOrderSettings();

            if(Translations != null)
            {
                Translations.LanguageChanged -= new TranslationLanguageChangedEventHandler(Translations_LanguageChanged);
            }
            
            CloseAllPlugins();

            if (Owner != null)
            {
                Owner.Activate();
            }
        }

        /// <summary>
        /// The setting is stored as an int. An undefined value, such as 7, is ignored and the
        /// current order is kept. The sort icon is refreshed in either case.
        /// </summary>
        private void LoadOrderSettings()
        {
            if (FrameworkManager != null)
            {
                int savedSortOrder = (int)FrameworkManager.LoadUserSetting("NoteDisplayOrder", (int)noteSortOrder);
                if (Enum.IsDefined(typeof(NoteSortOrderOption), savedSortOrder))
                {
                    noteSortOrder = (NoteSortOrderOption)savedSortOrder;
                }
            }

            ShowSortIcon();
        }

        private void SaveOrderSettings()
        {
            if (FrameworkManager != null)
            {
                FrameworkManager.SetUserSetting("NoteDisplayOrder", (int)noteSortOrder);
            }
        }

        /// <summary>
        /// InformClosed is sent to each plugin while it is still in the manager's list. Removal
        /// comes afterwards, because the loop reads that list.
        /// </summary>
        private void CloseAllPlugins()
        {
            // Tell each plugin that it has closed.
            foreach (IDSPlugin plugin in entriesPluginManager.Plugins)
            {
                plugin.PerformAction("InformClosed");
            }

            // This causes each plugin to be destroyed.
            entriesPluginManager.RemoveAllPlugins();
        }

        /// <summary>
        /// A null item or the current root is ignored. A Cancel answer keeps the current root and
        /// plugins; any other answer, including None when nothing is unsigned, switches the root
        /// and reloads.
        /// </summary>
        private void SetRootItem(IInformationItem newRootItem)
        {
            if (newRootItem != null && newRootItem != RootItem)
            {
                if (QueryAboutUnsignedNotes() != MessageBoxResult.Cancel)
                {
                    RootItem = newRootItem;

                    RefreshList();
                }
            }
        }

        /// <summary>
        /// Returns None when no plugin has an unsigned version, so callers compare only against
        /// Cancel. The dialog's default button is Cancel, and a failed sign or delete is reported
        /// as Cancel so the window stays open.
        /// </summary>
        private MessageBoxResult QueryAboutUnsignedNotes()
        {
            MessageBoxResult result;

            IList<IDSPlugin> pluginsForUnsignedNotes = FindPluginsForUnsignedNotes();

            if (pluginsForUnsignedNotes.Count > 0)
            {
                MessageBoxButton buttons = MessageBoxButton.YesNoCancel;
                result = MessageBox.Show(this, 
                                         GetTranslation(2010, "Some notes are not yet signed.  Do you wish to sign them now?") + 
                                         Environment.NewLine + Environment.NewLine +
                                         GetTranslation(2011, "Answering 'Yes' will cause all unsigned notes shown here to be signed.") +
                                         Environment.NewLine +
                                         GetTranslation(2012, "Answering 'No' will cause unsigned notes shown here to be deleted.") +
                                         Environment.NewLine +
                                         GetTranslation(2013, "Answering 'Cancel' will allow you to return to the dialog and modify / sign notes yourself."), 
                                         GetTranslation(2014, "Unsigned Notes"),
                                         buttons, 
                                         MessageBoxImage.Exclamation, 
                                         MessageBoxResult.Cancel);
                if (result == MessageBoxResult.Yes)
                {
                    if (!SignNotes(pluginsForUnsignedNotes))
                    {
                        result = MessageBoxResult.Cancel;
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    if (!RemoveUnsignedNotes(pluginsForUnsignedNotes))
                    {
                        result = MessageBoxResult.Cancel;
                    }
                }
            }
            else
            {
                result = MessageBoxResult.None;
            }
            return result;
        }

        /// <summary>
        /// Sends DeleteUnsignedNoteVersion to each plugin in turn and stops at the first failure.
        /// Deletions already done are not undone here.
        /// </summary>
        private bool RemoveUnsignedNotes(IList<IDSPlugin> pluginsForUnsignedNotes)
        {
            bool result = true;

            foreach (IDSPlugin plugin in pluginsForUnsignedNotes)
            {
                IDSPluginActionResponse response = plugin.PerformAction("DeleteUnsignedNoteVersion");

                if (response.Result != ActionResult.Success)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The user's identity is confirmed once with the purpose "signbatch".
        /// BatchUserConfirmationInProgress is held true during the loop and cleared in finally,
        /// even if a plugin throws. A declined confirmation returns false with nothing signed.
        /// </summary>
        private bool SignNotes(IList<IDSPlugin> pluginsForUnsignedNotes)
        {
            bool result = false;

            if (FrameworkManager.ConfirmCurrentUserIdentity("signbatch"))
            {
                result = true;
                FrameworkManager.BatchUserConfirmationInProgress = true;
                try
                {
                    foreach (IDSPlugin plugin in pluginsForUnsignedNotes)
                    {
                        IDSPluginActionResponse response = plugin.PerformAction("SignNote");

                        // Stops at the first plugin that fails. Notes signed before it stay
                        // signed, and the result is false.
                        if (response.Result != ActionResult.Success)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                finally
                {
                    FrameworkManager.BatchUserConfirmationInProgress = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Collects every plugin whose note reports HasUnsignedVersion, including plugins that
        /// FilterNotes has hidden, because visibility is not checked here.
        /// </summary>
        private IList<IDSPlugin> FindPluginsForUnsignedNotes()
        {
            List<IDSPlugin> result = new List<IDSPlugin>();

            foreach (IDSPlugin plugin in entriesPluginManager.Plugins)
            {
                IDSPluginActionResponse response = plugin.PerformAction("GetCurrentNote");
                if (response.Result == ActionResult.Success)
                {
                    bool hasUnsignedVersion = (bool)response.GetResponseDataValue("HasUnsignedVersion", false);
                    if (hasUnsignedVersion)
                    {
                        result.Add(plugin);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rights are checked again here rather than relying on the bound permission. On success
        /// the whole list is reloaded without an unsigned-notes prompt, and the new note is then
        /// selected.
        /// </summary>
        private void btnAddNote_Click(object sender, RoutedEventArgs e)
        {
            if (RootItem != null)
            {
                if (FrameworkManager.Authoriser.IsAuthorisedTo("CreateNote-All") || FrameworkManager.Authoriser.IsAuthorisedTo("DefaultDS6"))
                {
                    IInformationItem newNote = null;
                    try
                    {
                        newNote = DSInformationManagerHelper.AddNote(RootItem.Guid, InformationManager.GetInstance());
                    }
                    catch (CannotModifyNoteException cannotModifyException)
                    {
                        // Only a closed job gives a message. Other CannotModifyNoteException cases
                        // leave newNote null and end silently.
                        if (cannotModifyException.JobIsClosed)
                        {
                            MessageBox.Show(Translations[10204, "Cannot modify or create notes for closed jobs."].Text,
                                Translations[10203, "Cannot Modify or Create Note"].Text, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
                            
                        }
                    }

                    if (newNote != null)
                    {
                        this.RefreshList();
                        this.SelectItem(newNote);
                    }
                }
            }
        }

        /// <summary>
        /// Without a framework manager, creating notes is not permitted.
        /// </summary>
        private void InitialiseUIPermissions()
        {
            if (FrameworkManager != null)
            {
                this.Permission_CanCreateNotes = FrameworkManager.Authoriser.IsAuthorisedTo("CreateNote-All") || FrameworkManager.Authoriser.IsAuthorisedTo("DefaultDS6");
            }
            else
            {
                this.Permission_CanCreateNotes = false;
            }
        }

        /// <summary>
        /// Subscribed each time FrameworkManager is assigned a manager with translations. OnClosed
        /// removes one subscription.
        /// </summary>
        private void InitialiseTranslationHandlingForPlugins()
        {
            if (Translations != null)
            {
                Translations.LanguageChanged +=new TranslationLanguageChangedEventHandler(Translations_LanguageChanged);
            }
        }

        /// <summary>
        /// Passes the new language on to every loaded plugin, and reads the language from
        /// FrameworkManager rather than from the event args.
        /// </summary>
        private void Translations_LanguageChanged(object sender, TranslationLanguageChangedEventHandlerArgs args)
        {
            this.entriesPluginManager.ChangeLanguage(FrameworkManager.Language);
        }

        /// <summary>
        /// Owner-type and attachment checkboxes only refilter the loaded plugins; they do not
        /// reload notes.
        /// </summary>
        private void chkFilter_Changed(object sender, RoutedEventArgs e)
        {
            FilterNotes();
        }

        /// <summary>
        /// The IsLoaded guard skips the reload for changes made before the window has loaded.
        /// </summary>
        private void chkFilterDeleted_Changed(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                RefreshList();
            }
        }

        /// <summary>
        /// Calls ShowEntries directly because ShowChildNotes changes what FindMatchingItems
        /// returns.
        /// </summary>
        private void chkShowChildNotes_Changed(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                ShowEntries();
            }
        }

        /// <summary>
        /// The navigation event is raised even when SetRootItem ignores the item or the user
        /// cancels the prompt, so navigation can move while this window keeps its old root.
        /// </summary>
        private void SelectPathElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                IInformationItem informationItem = e.Parameter as IInformationItem;

                if (informationItem != null)
                {
                    SetRootItem(informationItem);

                    OnRequestSelectItemInNavigation(new SelectItemEventArgs(informationItem.Guid));
                }
            }
        }

        /// <summary>
        /// Opens the sort context menu, placed relative to this window.
        /// </summary>
        private void imgNotesSort_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.mnuNotesSort.PlacementTarget = this;
            this.mnuNotesSort.IsOpen = true;
        }

        /// <summary>
        /// The Activity and InitialCreation orders share the same date icons, and the Signed orders
        /// use the "DateCreated" images. The relative URIs are resolved against the application's
        /// base.
        /// </summary>
        private void ShowSortIcon()
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            switch (this.noteSortOrder)
            {
                case NoteSortOrderOption.ActivityAscending:
                case NoteSortOrderOption.InitialCreationAscending:
                    img.UriSource = new Uri("Images/sortDate.png", UriKind.Relative);
                    break;
                case NoteSortOrderOption.ActivityDescending:
                case NoteSortOrderOption.InitialCreationDescending:
                    img.UriSource = new Uri("Images/sortDateDescending.png", UriKind.Relative);
                    break;
                case NoteSortOrderOption.SignedAscending:
                    img.UriSource = new Uri("Images/sortDateCreated.png", UriKind.Relative);
                    break;
                case NoteSortOrderOption.SignedDescending:
                    img.UriSource = new Uri("Images/sortDateCreatedDescending.png", UriKind.Relative);
                    break;
            }
            img.EndInit();

            this.imgNotesSort.Source = img;
        }

        /// <summary>
        /// Each sort handler sets the order, updates the icon and reloads without an unsigned-notes
        /// prompt. The order is saved only when the window closes.
        /// </summary>
        private void mnuContextNotesSortActivityASC_Click(object sender, RoutedEventArgs e)
        {
            this.noteSortOrder = NoteSortOrderOption.ActivityAscending;
            ShowSortIcon();
            RefreshList();
        }

        private void mnuContextNotesSortActivityDESC_Click(object sender, RoutedEventArgs e)
        {
            this.noteSortOrder = NoteSortOrderOption.ActivityDescending;
            ShowSortIcon();
            RefreshList();
        }

        private void mnuContextNotesSortSignedASC_Click(object sender, RoutedEventArgs e)
        {
            this.noteSortOrder = NoteSortOrderOption.SignedAscending;
            ShowSortIcon();
            RefreshList();
        }

        private void mnuContextNotesSortSignedDESC_Click(object sender, RoutedEventArgs e)
        {
            this.noteSortOrder = NoteSortOrderOption.SignedDescending;
            ShowSortIcon();
            RefreshList();
        }

        private void btnPrintNoteList_Click(object sender, RoutedEventArgs e)
        {
            PrintNotesList();
        }

        /// <summary>
        /// Prints only the notes reported as shown, under the owner path string. The owner-type
        /// captions are added only when ShowChildNotes is on, since those filters have no effect
        /// otherwise.
        /// </summary>
        private void PrintNotesList()
        {
            IList<Guid> noteList = GetShownNoteGuids();

            List<string> filters = new List<string>();

            if (ShowChildNotes)
            {
                if (this.FilterIncludeCompanies)
                {
                    filters.Add(this.GetTranslation(2031, "Company Notes"));
                }

                if (this.FilterIncludePatients)
                {
                    filters.Add(this.GetTranslation(2032, "Patient Notes"));
                }

                if (this.FilterIncludeDevices)
                {
                    filters.Add(this.GetTranslation(2033, "Device Notes"));
                }

                if (this.FilterIncludeJobs)
                {
                    filters.Add(this.GetTranslation(2034, "Job Notes"));
                }
            }

            if (FilterAttachmentsOnly)
            {
                filters.Add(GetTranslation(2035, "Attachments Only"));
            }

            if (this.FilterIncludeDeleted)
            {
                filters.Add(GetTranslation(2036, "Show Deleted Notes"));
            }

            FrameworkManager.PrintNotes(noteList, GetPathAsString(), filters);
        }

        /// <summary>
        /// A missing IsShown value counts as shown, and plugins whose GetCurrentNote fails are left
        /// out. A missing NoteGuid adds Guid.Empty to the result.
        /// </summary>
        private IList<Guid> GetShownNoteGuids()
        {
            IList<Guid> result = new List<Guid>();

            foreach (IDSPlugin plugin in entriesPluginManager.Plugins)
            {
                IDSPluginActionResponse response = plugin.PerformAction("GetCurrentNote");
                if (response.Result == ActionResult.Success)
                {
                    bool isShown = (bool)response.GetResponseDataValue("IsShown", true);
                    if (isShown)
                    {
                        Guid noteGuid = (Guid)response.GetResponseDataValue("NoteGuid", Guid.Empty);
                        result.Add(noteGuid);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Any open dialog is ended first, so at most one wait thread exists at a time.
        /// </summary>
        private void OpenWaitDialog(string message)
        {
            CloseWaitDialog();

            if (waitThread == null)
            {
                waitThread = new WaitDialogThread();
                waitThread.Start(message);
            }
        }

        /// <summary>
        /// Calling this when no dialog is open does nothing. Clearing the field lets OpenWaitDialog
        /// start a new thread.
        /// </summary>
        private void CloseWaitDialog()
        {
            if (waitThread != null)
            {
                waitThread.End();
                waitThread = null;
            }
        }

    }
}
