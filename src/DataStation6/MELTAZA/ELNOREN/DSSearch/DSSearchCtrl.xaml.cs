/*
 * Hosts a multi-category search: choosing an entry in cboToSearchFor moves the matching tab to
 * position 0 of TabCtrlSearch and fills that tab's field combo, and StartSearch and
 * OnRequestPrinting later treat the tab at position 0 as the current tab. A search copies
 * checkbox, date, site and language settings into the static SearchProvider, calls the matching
 * Search* class's SearchItem, then rebuilds that grid's columns, binds the result list and writes
 * a found-count message. A double-clicked result row, or the first match found by DoSearch, is
 * passed to the host through OpenSearchResult with its GUID, plus a note GUID for notes and
 * attachments. The print button raises RequestPrinting with the current grid and a text summary of
 * the criteria. Labels come from the RequestTranslation event, the Translations wrapper and
 * ProvidedTranslationHandler, so the host should set these, LanguageOB and SiteRootItem before
 * InitializeAdditional and before the user picks fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using ZalnoLio;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Tools;


namespace MELTAZA.ELNOREN.DSSearch
{
    /// <summary>
    /// Interaction logic for DSSearchCtrl.xaml
    /// </summary>
    public partial class DSSearchCtrl : UserControl
    {
        #region private members
        /// <summary>
        /// Passed to most SearchItem calls; company search takes no data layer, and the job branch
        /// of DoSearch passes null in its place.
        /// </summary>
        private IDataLayer dataLayer;
        /// <summary>
        /// Backing field for SpecialAction; when its ActionType is "RequestStartSearchForMailing",
        /// the print button is relabelled and double-click opening is turned off.
        /// </summary>
        private IDSPluginAction specialAction;
        /// <summary>
        /// Indexed by text id and fallback text when the print summary is built, and mirrored into
        /// SearchProvider.Translations for the search classes.
        /// </summary>
        private ITranslationsBindableWrapper translations;
        /// <summary>
        /// Consulted by GetTranslation for job device-type names, and mirrored into SearchProvider
        /// so the search classes see the same handler.
        /// </summary>
        private ITranslationsBindableWrapper providedTranslationHandler;

        #endregion private members


        #region public properties
        /// <summary>
        /// Only the category combo is wired here; the field combos for devices, jobs, notes and
        /// attachments get their SelectionChanged handlers in the matching Init* method once that
        /// category is chosen.
        /// </summary>
        public DSSearchCtrl()
        {
            this.InitializeComponent();
            this.cboToSearchFor.SelectionChanged += new SelectionChangedEventHandler(cboToSearchFor_SelectionChanged);
        }

        public IDataLayer DataLayer
        {
            get { return dataLayer; }
            set { dataLayer = value; }
        }

        /// <summary>
        /// Only passed on to SearchJob.JobSearchResultGridColumns, where it shapes the job grid's
        /// columns.
        /// </summary>
        public bool IsClassicMode { get; set; }

        /// <summary>
        /// Copied into SearchProvider.LanguageOB by every Init* method and handed to
        /// CategoryWrapper when job type names are translated.
        /// </summary>
        public string LanguageOB { get; set; }

        /// <summary>
        /// Copied into SearchProvider before each search, and read without a null check by
        /// JobTypesTranslations, so it must be set before the user selects the job-type search
        /// field.
        /// </summary>
        public IInformationItem SiteRootItem { get; set; }

        /// <summary>
        /// Forwarded to SearchProvider only by the patient branch of StartSearch; other categories
        /// and DoSearch don't pass it.
        /// </summary>
        public IInformationItem RelatedCompanyItem { get; set; }

        /// <summary>
        /// Assigning runs PrepareForSpecialAction at once, so the button label changes on
        /// assignment; assigning null leaves any earlier label in place.
        /// </summary>
        public IDSPluginAction SpecialAction
        {
            get { return specialAction; }
            set
            {
                specialAction = value;
                PrepareForSpecialAction();
            }
        }

        /// <summary>
        /// The setter also writes the static SearchProvider property, so every search class shares
        /// the last handler assigned to any instance.
        /// </summary>
        public ITranslationsBindableWrapper ProvidedTranslationHandler
        {
            get { return providedTranslationHandler;}
            set 
            { 
                providedTranslationHandler = value;
                SearchProvider.ProvidedTranslationHandler = providedTranslationHandler;
            }
        }

        /// <summary>
        /// As with ProvidedTranslationHandler, the value is pushed into the static SearchProvider
        /// as well as kept here for SearchContentString and the other summary builders.
        /// </summary>
        public ITranslationsBindableWrapper Translations
        {
            get { return translations; }
            set
            { 
                translations = value;
                SearchProvider.Translations = translations;
            }
        }

        #endregion public properties


        #region public methods

        /// <summary>
        /// Fills only the patient field combo; the other categories are set up lazily by
        /// TabItemVisibility when chosen, so translation sources and LanguageOB should already be
        /// assigned when this is called.
        /// </summary>
        public void InitializeAdditional()
        {
            InitPatientSearch();
        }

        /// <summary>
        /// Programmatic search used by plug-in actions: builds a fixed search field, runs the
        /// search and opens the first hit. Unknown action types and empty results do nothing, and
        /// SetSearchOptions is not called, so the closed-job, deceased and date options left in
        /// SearchProvider by the last manual search still apply.
        /// </summary>
        public void DoSearch(IDSPluginAction action)
        {
            switch (action.ActionType)
            {
                case "SearchForPatientID":
                    {
                        // Built directly rather than taken from cboSearchFieldPatient, so the
                        // result doesn't depend on which field the user has selected; the value
                        // comes from the action data under the "PatientID" key.
                        SearchFieldItem searchItem = new SearchFieldItem("Patient ID", 20001, "System.String", "PatientID");
                        SearchProvider.SiteRootItem = SiteRootItem;
                        List<SearchPatient> patients = SearchPatient.SearchItem(this.dataLayer, searchItem, action.ActionData["PatientID"] as string);
                        // Only the first match is opened; further matches are ignored and no grid
                        // is filled.
                        if (patients.Count > 0)
                        {
                            SearchPatient patient = patients[0];
                            OnOpenSearchResult(patient.InformationItemGUID);
                        }
                        break;
                    }
                case "SearchForJobID":
                    {
                        // Same pattern as the patient case, keyed on "JobID"; the job data comes
                        // from ActionData, and the search is made with a null data layer.
                        SearchFieldItem searchItem = new SearchFieldItem("Job ID", 10430, "System.String", "JobID");

                        SearchProvider.SiteRootItem = SiteRootItem;
                        List<SearchJob> jobs = SearchJob.SearchItem(null, searchItem, action.ActionData["JobID"] as string);
                        if (jobs.Count > 0)
                        {
                            SearchJob job = jobs[0];
                            OnOpenSearchResult(job.InformationItemGUID);
                        }
                        break;
                    }
            }
        }

        #endregion public methods


        #region private methods

        /// <summary>
        /// Returns the handler's text only when it reports a mapping; with no handler or no mapping
        /// the given text comes back, e.g. GetTranslation(30305, "AFO") yields "AFO" when the
        /// handler has nothing for that id.
        /// </summary>
        private string GetTranslation(int id, string txt)
        {
            string translatedText = txt;
            if (ProvidedTranslationHandler != null)
            {
                bool mappedTextFound;
                string tmp = ProvidedTranslationHandler.GetTranslation(id, out mappedTextFound);
                if (mappedTextFound)
                {
                    translatedText = tmp;
                }
            }
            return translatedText;
        }

        /// <summary>
        /// Maps a job's type code to a short display name through GetTranslation, falling back to
        /// the code itself. Codes not listed fall through to null, so StartSearch sets
        /// TranslatedJobType to null for such jobs rather than to the raw code.
        /// </summary>
        private string GetDeviceTypeShortDisplayName(string deviceType)
        {
            switch (deviceType)
            {
                case "LLProsTP":
                    return GetTranslation(30150, deviceType);

                case "LLProsHD":
                    return GetTranslation(30151, deviceType);

                case "LLProsTF":
                    return GetTranslation(30152, deviceType);

                case "LLProsKD":
                    return GetTranslation(30153, deviceType);

                case "LLProsTT":
                    return GetTranslation(30154, deviceType);

                case "LLProsAD":
                    return GetTranslation(30155, deviceType);

                case "LLProsPF":
                    return GetTranslation(30156, deviceType);


                case "ULProsIST":
                    return GetTranslation(30256, deviceType);

                case "ULProsSD":
                    return GetTranslation(30250, deviceType);

                case "ULProsTH":
                    return GetTranslation(30251, deviceType);

                case "ULProsED":
                    return GetTranslation(30252, deviceType);

                case "ULProsTR":
                    return GetTranslation(30253, deviceType);

                case "ULProsWD":
                    return GetTranslation(30254, deviceType);
                
                case "ULProsPH":
                    return GetTranslation(30255, deviceType);


                case "HO":
                    return GetTranslation(30301, deviceType);

                case "HKAFO":
                    return GetTranslation(30302, deviceType);

                case "KO":
                    return GetTranslation(30303, deviceType);

                case "KAFO":
                    return GetTranslation(30304, deviceType);

                case "AFO":
                    return GetTranslation(30305, deviceType);

                case "FO":
                    return GetTranslation(30306, deviceType);


                case "CO":
                    return GetTranslation(30401, deviceType);

                case "CTLSO":
                    return GetTranslation(30402, deviceType);

                case "TLSO":
                    return GetTranslation(30403, deviceType);

                case "LSO":
                    return GetTranslation(30404, deviceType);

                case "LO":
                    return GetTranslation(30405, deviceType);

                case "SIO":
                    return GetTranslation(30406, deviceType);

                case "CTO":
                    return GetTranslation(30407, deviceType);

                default:
                    return null;
            }
        }

        /// <summary>
        /// When the selected field's table is "AllAttachmentsSignedBy", the search value is the
        /// UserName of the chosen user, or empty if none is chosen; for every other field the free
        /// text box is used.
        /// </summary>
        private string AttachementSearchText(SearchComboBoxItem searchItem)
        {
            string searchTextString = string.Empty;
            if (searchItem.SearchField.TableName.StrEq("AllAttachmentsSignedBy"))
            {
                IInformationItem userItem = cboAttachmentsUsers.SelectedItem as IInformationItem;
                if (userItem != null)
                {
                    searchTextString = userItem.GetValueAsString("UserName");
                }
            }
            else
            {
                searchTextString = textSearchForAttachments.Text;
            }

            return searchTextString;
        }

        /// <summary>
        /// Run at the start of every StartSearch and after each category change, so stale rows
        /// never stay under a newly chosen category.
        /// </summary>
        private void ClearGrids()
        {
            this.PatientSearchResultGrid.ItemsSource = null;
            this.CompanySearchResultGrid.ItemsSource = null;
            this.JobSearchResultGrid.ItemsSource = null;
            this.DeviceSearchResultGrid.ItemsSource = null;
            this.NoteSearchResultGrid.ItemsSource = null;
            this.AmputationLevelSearchResultGrid.ItemsSource = null;
            this.ComponentsSearchResultGrid.ItemsSource = null;
        }

        /// <summary>
        /// Ends the dialog held in the static WaitDialogThread.WaitDlgThread slot and clears the
        /// slot so OpenWaitDialog creates a fresh one; does nothing when no dialog is held.
        /// </summary>
        private void CloseWaitDialog()
        {
            if (WaitDialogThread.WaitDlgThread != null)
            {
                WaitDialogThread.WaitDlgThread.End();
                WaitDialogThread.WaitDlgThread = null;
            }
        }

        /// <summary>
        /// Reads "RegisteredEdition" from the application-state item found under the global
        /// InformationManager root; 0 is passed as the fallback value. InitJobSearch hands it to
        /// SearchJob before the job fields are built.
        /// </summary>
        private int CurrentEdition()
        {
            IInformationItem rootItem = InformationManager.GetInstance().RootItem;
            IInformationItem appState = rootItem.GetItemByPath("ApplicationState:ApplicationState", false);
            int edition = appState.GetValueAsInt("RegisteredEdition", 0);
            return edition;
        }

        /// <summary>
        /// For the "DeviceSubType" field the search value is the selected sub-type item's ID, not
        /// its display text; empty when nothing is chosen. All other fields use the device text
        /// box.
        /// </summary>
        private string DeviceSearchText(SearchComboBoxItem searchItem)
        {
            string searchTextString = string.Empty;
            if (searchItem.SearchField.TableName.StrEq("DeviceSubType"))
            {
                IInformationItem devSubTypeItem = cboDeviceSubType.SelectedItem as IInformationItem;
                if (devSubTypeItem != null)
                {
                    searchTextString = devSubTypeItem.ID;
                }
            }
            else
            {
                searchTextString = textSearchForDevice.Text;
            }

            return searchTextString;
        }

        /// <summary>
        /// Sets the shared language before the field list is fetched, fills the combo, then hooks
        /// the handler that swaps the text box for a user combo on the signed-by field.
        /// </summary>
        private void InitAttachmentSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchAttachment.SearchFields();

            SearchOptions(searchFields, cboSearchFieldAttachments);
            cboSearchFieldAttachments.SelectionChanged += new SelectionChangedEventHandler(cboSearchFieldAttachments_SelectionChanged);
        }

        /// <summary>
        /// Components get no custom fields and no selection handler, so their search always uses
        /// the free text box.
        /// </summary>
        private void InitComponentSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchComponent.SearchFields();

            SearchOptions(searchFields, cboSearchFieldComponents);
        }


        /// <summary>
        /// Custom "Device" fields are appended after the built-in ones, so they appear at the end
        /// of the combo; the handler added afterwards swaps in the sub-type combo for the
        /// "DeviceSubType" field.
        /// </summary>
        private void InitDeviceSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchDevice.SearchFields();

            AppendCustomFields(searchFields, "Device");

            SearchOptions(searchFields, cboSearchFieldDevice);

            cboSearchFieldDevice.SelectionChanged += new SelectionChangedEventHandler(cboSearchFieldDevice_SelectionChanged);
        }

        /// <summary>
        /// SearchJob.CurrentEdition must be set before SearchFields runs, because the field list is
        /// built from the job types and device codes SearchJob reports as available.
        /// </summary>
        private void InitJobSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            SearchJob.CurrentEdition = CurrentEdition();
            IList<SearchFieldItem> searchFields = SearchJob.SearchFields(SearchJob.JobTypesAvailable(), SearchJob.DeviceCodesAvailable());

            AppendCustomFields(searchFields, "Job");

            SearchOptions(searchFields, cboSearchFieldJob);

            cboSearchFieldJob.SelectionChanged += new SelectionChangedEventHandler(cboSearchFieldJob_SelectionChanged);
        }

        private void InitNoteSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchNote.SearchFields();

            SearchOptions(searchFields, cboSearchFieldNote);

            cboSearchFieldNote.SelectionChanged += new SelectionChangedEventHandler(cboSearchFieldNote_SelectionChanged);
        }

        /// <summary>
        /// Patient fields plus custom "Patient" fields; no selection handler is attached, so
        /// patient searches always read textSearchForPatient.
        /// </summary>
        private void InitPatientSearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchPatient.SearchFields();
            AppendCustomFields(searchFields, "Patient");
            SearchOptions(searchFields, cboSearchFieldPatient);
        }

        private void InitCompanySearch()
        {
            SearchProvider.LanguageOB = LanguageOB;
            IList<SearchFieldItem> searchFields = SearchCompany.SearchFields();
            AppendCustomFields(searchFields, "Company");
            SearchOptions(searchFields, cboSearchFieldCompany);
        }

        /// <summary>
        /// Appends the custom search fields of the given type to the list in place, so the list
        /// returned by SearchFields must accept Add; a null list or empty type leaves it untouched.
        /// </summary>
        private void AppendCustomFields(IList<SearchFieldItem> fieldList, string customFieldType)
        {
            if ((fieldList != null) && !string.IsNullOrEmpty(customFieldType))
            {
                foreach (SearchFieldItem customFieldItem in SearchCustomField.SearchFields(customFieldType))
                {
                    fieldList.Add(customFieldItem);
                }
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison against SpecialAction.ActionType; false when no
        /// special action is set.
        /// </summary>
        private bool IsSpecialAction(string actionType)
        {
            bool isSpecial = false;
            if ((SpecialAction != null) && (String.Compare(actionType,SpecialAction.ActionType, StringComparison.Ordinal) == 0))
            {
                    isSpecial = true;
            }
            return isSpecial;
        }

        /// <summary>
        /// "DeviceCode" uses the Content text of the selected ComboBoxItem and "JobType" uses
        /// CategoryItem.Text, the untranslated text rather than TranslatedText; any other field
        /// reads the job text box. Empty string when the relevant combo has no selection.
        /// </summary>
        private string JobSearchText(SearchComboBoxItem searchItem)
        {
            string searchTextString = string.Empty;
            if (searchItem.SearchField.TableName.StrEq("DeviceCode"))
            {
                ComboBoxItem devCodeItem = cboDeviceCode.SelectedItem as ComboBoxItem;
                if (devCodeItem != null)
                {
                    searchTextString = devCodeItem.Content.ToString();
                }
            }
            else if (searchItem.SearchField.TableName.StrEq("JobType"))
            {
                CategoryItem jobTypeItem = cboJobType.SelectedItem as CategoryItem;
                if (jobTypeItem != null)
                {
                    searchTextString = jobTypeItem.Text;
                }
            }
            else
            {
                searchTextString = textSearchForJob.Text;
            }

            return searchTextString;
        }

        /// <summary>
        /// The tab order is the control's notion of the current tab: a visible tab is moved to
        /// index 0 and selected, a hidden one is taken out of TabCtrlSearch entirely and only
        /// returns when made visible again.
        /// </summary>
        private void MoveTabItem(TabItem item)
        {
            if (item.Visibility == Visibility.Visible)
            {
                this.TabCtrlSearch.Items.Remove(item);
                this.TabCtrlSearch.Items.Insert(0, item);
                item.IsSelected = true;
            }
            else
            {
                this.TabCtrlSearch.Items.Remove(item);
            }

        }

        /// <summary>
        /// "NoteSignedBy" searches by the chosen user's UserName, "NoteCategory" by the chosen
        /// category's Text; other fields read the note text box.
        /// </summary>
        private string NoteSearchText(SearchComboBoxItem searchItem)
        {
            string searchTextString = string.Empty;
            if (searchItem.SearchField.TableName.StrEq("NoteSignedBy"))
            {
                IInformationItem userItem = cboNotesUsers.SelectedItem as IInformationItem;
                if (userItem != null)
                {
                    searchTextString = userItem.GetValueAsString("UserName");
                }
            }
            else if (searchItem.SearchField.TableName.StrEq("NoteCategory"))
            {
                CategoryItem categoryItem = cboNotesCategories.SelectedItem as CategoryItem;
                if (categoryItem != null)
                {
                    searchTextString = categoryItem.Text;
                }
            }
            else
            {
                searchTextString = textSearchForNote.Text;
            }

            return searchTextString;
        }

        /// <summary>
        /// With no subscriber nothing happens, so double-clicks and DoSearch hits are silently
        /// dropped.
        /// </summary>
        private void OnOpenSearchResult(Guid itemGuid)
        {
            if (OpenSearchResult != null)
            {
                OpenSearchResult(this, new SearchResultEventArgs(itemGuid));
            }
        }

        /// <summary>
        /// The first GUID is the owner to open and the second the note or attachment within it, as
        /// used for note and attachment results.
        /// </summary>
        private void OnOpenSearchResult(Guid itemGuid, Guid noteItemGuid)
        {
            if (OpenSearchResult != null)
            {
                OpenSearchResult(this, new SearchResultEventArgs(itemGuid, noteItemGuid));
            }
        }

        /// <summary>
        /// Picks the grid of the tab at index 0 and joins up to three summary lines with
        /// Environment.NewLine: search content, checked options and time period, skipping empty
        /// ones. With only options and period present, the options line comes first with no leading
        /// newline.
        /// </summary>
        private void OnRequestPrinting()
        {
            SearchResultPrintEventArgs printDetails = null;

            // identify the currently selected tab based on item in first position
            TabItem item = (TabItem)this.TabCtrlSearch.Items.GetItemAt(0);
            if (item.Equals(this.TabItemPatients))
            {
                printDetails = new SearchResultPrintEventArgs(this.PatientSearchResultGrid);
            }
            else if (item.Equals(this.TabItemCompanies))
            {
                printDetails = new SearchResultPrintEventArgs(this.CompanySearchResultGrid);                
            }
            else if (item.Equals(this.TabItemDevices))
            {
                printDetails = new SearchResultPrintEventArgs(this.DeviceSearchResultGrid);
            }
            else if (item.Equals(this.TabItemJobs))
            {
                printDetails = new SearchResultPrintEventArgs(this.JobSearchResultGrid);
            }
            else if (item.Equals(this.TabItemNotes))
            {
                printDetails = new SearchResultPrintEventArgs(this.NoteSearchResultGrid);
            }
            else if (item.Equals(this.TabItemComponents))
            {
                printDetails = new SearchResultPrintEventArgs(this.ComponentsSearchResultGrid);
            }
            else if (item.Equals(this.TabItemAttachments))
            {
                printDetails = new SearchResultPrintEventArgs(this.AttachmentsSearchResultGrid);
            }

            // A tab not matched above leaves printDetails null and no print request is raised; the
            // summary strings are built only after a grid was found.
            if (printDetails != null)
            {
                string searchContentString = SearchContentString(item);
                String searchOptionsString = SearchOptionsString();
                String timePeriodString = TimePeriodString();

                if (!string.IsNullOrEmpty(searchContentString))
                {
                    printDetails.SearchOptions = searchContentString;
                }

                if (!string.IsNullOrEmpty(searchOptionsString))
                {
                    if (!string.IsNullOrEmpty(printDetails.SearchOptions))
                    {
                        printDetails.SearchOptions += Environment.NewLine + searchOptionsString;
                    }
                    else
                    {
                        printDetails.SearchOptions = searchOptionsString;
                    }
                }

                if (!string.IsNullOrEmpty(timePeriodString))
                {
                    if (!string.IsNullOrEmpty(printDetails.SearchOptions))
                    {
                        printDetails.SearchOptions += Environment.NewLine + timePeriodString;
                    }
                    else
                    {
                        printDetails.SearchOptions = timePeriodString;
                    }
                }

                // The summary is built even without a subscriber, but SpecialAction is attached
                // and the event raised only when someone listens, which lets the host treat the
                // mailing action differently from plain printing.
                if (RequestPrinting != null)
                {
                    printDetails.SpecialAction = SpecialAction;
                    RequestPrinting(this, printDetails);
                }

            }
        }

        /// <summary>
        /// Asks the host through RequestTranslation; without a subscriber the default text is
        /// returned. A reply whose first character is "?" counts as not found and is replaced by
        /// the default, e.g. "?6005" becomes "Found" when the default is "Found"; an empty default
        /// keeps the "?" reply.
        /// </summary>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            string translatedText = defaultText;
            if (RequestTranslation != null)
            {
                SearchTranslationEventArgs translationArgs = new SearchTranslationEventArgs(textId, defaultText);
                RequestTranslation(this, translationArgs);
                // if translation was not found, fall back to default text
                if (!string.IsNullOrEmpty(translationArgs.Text) && (String.Compare(translationArgs.Text, 0, "?", 0, 1) == 0) && (!string.IsNullOrEmpty(defaultText)))
                {
                    translationArgs.Text = defaultText;
                }
                translatedText = translationArgs.Text;
            }
            return translatedText;
        }

        /// <summary>
        /// Any wait dialog that is still open is ended first, so only one is ever held in the
        /// shared static WaitDialogThread.WaitDlgThread.
        /// </summary>
        private void OpenWaitDialog(string message)
        {
            CloseWaitDialog();

            if (WaitDialogThread.WaitDlgThread == null)
            {
                WaitDialogThread.WaitDlgThread = new WaitDialogThread();
                WaitDialogThread.WaitDlgThread.Start(message);
            }
        }

        /// <summary>
        /// Columns are regenerated for the chosen field before the list is bound, so the grid
        /// layout follows the field; a null list still updates the status line, reading as zero
        /// items.
        /// </summary>
        private void PrepareAttachmentSearchResultForDisplay(List<SearchAttachment> list, SearchFieldItem searchItem)
        {
            SearchAttachment.AttachmentSearchResultGridColumns(this.AttachmentsSearchResultGrid, searchItem);
            this.AttachmentsSearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        private void PrepareCompanySearchResultForDisplay(List<SearchCompany> list, SearchFieldItem searchItem)
        {
            SearchCompany.CompanySearchResultGridColumns(this.CompanySearchResultGrid, searchItem);
            this.CompanySearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        private void PrepareComponentSearchResultForDisplay(List<SearchComponent> list, SearchFieldItem searchItem)
        {
            SearchComponent.ComponentsSearchResultGridColumns(this.ComponentsSearchResultGrid, searchItem);
            this.ComponentsSearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        private void PrepareDeviceSearchResultForDisplay(List<SearchDevice> list, SearchFieldItem searchItem)
        {
            // Unlike the other Prepare* methods, device columns are built without the search
            // field, so every device search gets the same layout.
            SearchDevice.DeviceSearchResultGridColumns(this.DeviceSearchResultGrid);
            this.DeviceSearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        /// <summary>
        /// Only "RequestStartSearchForMailing" changes anything: the print button gets the literal,
        /// untranslated label "mailing". Other action types leave the button as it is.
        /// </summary>
        private void PrepareForSpecialAction()
        {
            if (SpecialAction != null)
            {
                switch (SpecialAction.ActionType)
                {
                    case "RequestStartSearchForMailing":
                        this.buttonPrintSearchResult.Content = "mailing";
                        break;
                }
            }

        }

        private void PrepareNoteSearchResultForDisplay(List<SearchNote> list, SearchFieldItem searchItem)
        {
            SearchNote.NoteSearchResultGridColumns(this.NoteSearchResultGrid, searchItem);
            this.NoteSearchResultGrid.ItemsSource = list;


            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        private void PreparePatientSearchResultForDisplay(List<SearchPatient> list)
        {
            // Patient columns are fixed too; no search field is passed in.
            SearchPatient.PatientSearchResultGridColumns(this.PatientSearchResultGrid);
            this.PatientSearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }
        }

        /// <summary>
        /// Job results: columns depend on the chosen field and on IsClassicMode; the list arrives
        /// with TranslatedJobType already filled by StartSearch.
        /// </summary>
        private void PrepareSearchResultForDisplay(List<SearchJob> list, SearchFieldItem searchItem)
        {
            SearchJob.JobSearchResultGridColumns(this.JobSearchResultGrid, searchItem, this.IsClassicMode);
            this.JobSearchResultGrid.ItemsSource = list;

            if (list != null)
            {
                ShowStatusMessage(list.Count);
            }
            else
            {
                ShowStatusMessage(0);
            }

        }

        /// <summary>
        /// Builds the first print summary line from the category combo text and the field's
        /// untranslated SearchField.Name, e.g. "Suchen nach Jobs in Job ID. Search string: 42" when
        /// ids 6000 and 6001 fall back to their defaults. Returns empty when no category or field
        /// is selected, and requires Translations to be set.
        /// </summary>
        private string SearchContentString(TabItem tabItem)
        {
            string retVal = string.Empty;

            ComboBoxItem searchItemMainCategory = cboToSearchFor.SelectedItem as ComboBoxItem;
            SearchComboBoxItem searchFieldItem = null;
            string searchTextString = string.Empty;
            if (tabItem.Equals(this.TabItemPatients))
            {
                searchFieldItem = cboSearchFieldPatient.SelectedItem as SearchComboBoxItem;
                searchTextString = textSearchForPatient.Text;
            }
            else if (tabItem.Equals(this.TabItemCompanies))
            {
                searchFieldItem = cboSearchFieldCompany.SelectedItem as SearchComboBoxItem;
                searchTextString = textSearchForCompany.Text;
            }
            else if (tabItem.Equals(this.TabItemDevices))
            {
                searchFieldItem = cboSearchFieldDevice.SelectedItem as SearchComboBoxItem;
                searchTextString = DeviceSearchText(searchFieldItem);
            }
            else if (tabItem.Equals(this.TabItemJobs))
            {
                searchFieldItem = cboSearchFieldJob.SelectedItem as SearchComboBoxItem;
                searchTextString = JobSearchText(searchFieldItem);
            }
            else if (tabItem.Equals(this.TabItemNotes))
            {
                searchFieldItem = cboSearchFieldNote.SelectedItem as SearchComboBoxItem;
                searchTextString = NoteSearchText(searchFieldItem);
            }
            else if (tabItem.Equals(this.TabItemComponents))
            {
                searchFieldItem = cboSearchFieldComponents.SelectedItem as SearchComboBoxItem;
                searchTextString = textSearchForComponents.Text;
            }
            else if (tabItem.Equals(this.TabItemAttachments))
            {
                searchFieldItem = cboSearchFieldAttachments.SelectedItem as SearchComboBoxItem;
                searchTextString = AttachementSearchText(searchFieldItem);
            }
            if ((searchItemMainCategory != null) && (searchFieldItem != null))
            {
                retVal = Translations[6000, "Suchen nach"].Text + " " + searchItemMainCategory.Content + " " + Translations[6001, "in"].Text + " " + searchFieldItem.SearchField.Name + ".";
                if (!string.IsNullOrEmpty(searchTextString))
                {
                    // The "Search string" label is a literal, not looked up through Translations,
                    // and is left out when the search value is empty.
                    retVal += " Search string: " + searchTextString;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds the combo with one entry per field labelled Only in "name", using the
        /// translated name when TranslationID is above 0, and selects the first entry. A single
        /// field is still selected but its combo is hidden; a null or empty list leaves the combo
        /// cleared with its visibility unchanged.
        /// </summary>
        private void SearchOptions(IList<SearchFieldItem> fieldList, ComboBox cbo)
        {
            cbo.Items.Clear();
            string onlyInText= OnRequestTranslation(6008, "Only in");

            if ((fieldList != null) && (fieldList.Count > 0))
            {
                cbo.Visibility = Visibility.Visible; 
                foreach (SearchFieldItem item in fieldList)
                {
                    string name = item.Name; // use default name
                    if (item.TranslationID > 0)
                    {
                        name = OnRequestTranslation(item.TranslationID, item.Name); // overwrite with translated name
                    }

                    SearchComboBoxItem searchItem = new SearchComboBoxItem(item, onlyInText + " \"" + name + "\"");
                    cbo.Items.Add(searchItem);
                }

                if (cbo.Items.Count > 0)
                {
                    cbo.SelectedIndex = 0;
                }

                // if only one option, hide ComboBox
                if (fieldList.Count == 1)
                {
                    cbo.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Lists the Content of each checked option box, deceased patients first, separated by ",
        /// ", then prefixes the translated "Search options" label with colon; empty when neither
        /// box is checked. The checked state is read even when chkClosedJobs is collapsed.
        /// </summary>
        private string SearchOptionsString()
        {
            string retVal = string.Empty;

            if (chkDeceasedPatients.IsChecked == true)
            {
                retVal += chkDeceasedPatients.Content;
            }

            if (chkClosedJobs.IsChecked == true)
            {
                if (retVal.Length > 0)
                {
                    retVal += ", " + chkClosedJobs.Content;
                }
                else
                {
                    retVal += chkClosedJobs.Content;
                }
            }

            if (!string.IsNullOrEmpty(retVal))
            {
                retVal = Translations[6010, "Search options"].TextWithColon + " " + retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Opens the double-clicked result by dispatching on the row's item type. In mailing mode
        /// the handler does nothing, so rows can't be opened while a mailing list is being built.
        /// </summary>
        private void SearchResultGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsSpecialAction("RequestStartSearchForMailing"))
            {
                DataGridRow gridRow = sender as DataGridRow;
                if (gridRow != null)
                {
                    if (gridRow.Item is DataRowView)
                    {
                        DataRowView rowView = (DataRowView)gridRow.Item;
                        // DataRowView rows from note tables carry both the note GUID and its owner
                        // GUID; any other table must hold a Guid in its first column, or the cast
                        // throws InvalidCastException.
                        if (rowView.Row.Table.Columns.Contains("NoteOwnerGuid"))
                        {
                            // note search results have note owners as well...
                            Guid noteGuid = (Guid)rowView["InformationItemGUID"];
                            Guid noteOwnerGuid = (Guid)rowView["NoteOwnerGuid"];
                            OnOpenSearchResult(noteOwnerGuid, noteGuid);
                        }
                        else
                        {
                            Guid guid = (Guid)rowView[0];
                            OnOpenSearchResult(guid);
                        }
                    }
                    else if (gridRow.Item is SearchNote)
                    {
                        SearchNote note = (SearchNote)gridRow.Item;
                        // Notes and attachments are opened through their owner item; when no owner
                        // is found the double-click is ignored.
                        IInformationItem noteOwnerItem = note.GetNoteOwner();
                        if (noteOwnerItem != null)
                        {
                            OnOpenSearchResult(noteOwnerItem.Guid, note.InformationItemGUID);
                        }
                    }
                    else if (gridRow.Item is SearchPatient)
                    {
                        SearchPatient patient = gridRow.Item as SearchPatient;
                        OnOpenSearchResult(patient.InformationItemGUID);
                    }
                    else if (gridRow.Item is SearchCompany)
                    {
                        SearchCompany company = gridRow.Item as SearchCompany;
                        OnOpenSearchResult(company.InformationItemGUID);
                    }
                    else if (gridRow.Item is SearchDevice)
                    {
                        SearchDevice device = gridRow.Item as SearchDevice;
                        OnOpenSearchResult(device.InformationItemGUID);
                    }
                    else if (gridRow.Item is SearchJob)
                    {
                        SearchJob job = gridRow.Item as SearchJob;
                        OnOpenSearchResult(job.InformationItemGUID);
                    }
                    else if (gridRow.Item is SearchComponent)
                    {
                        SearchComponent component = gridRow.Item as SearchComponent;
                        OnOpenSearchResult(component.InformationItemGUID);
                    }
                    else if (gridRow.Item is SearchAttachment)
                    {
                        SearchAttachment attach = gridRow.Item as SearchAttachment;
                        IInformationItem noteOwnerItem = attach.GetNoteOwner();
                        if (noteOwnerItem != null)
                        {
                            OnOpenSearchResult(noteOwnerItem.Guid, attach.InformationItemGuid);
                        }
                    }
                    else if (gridRow.Item is SearchCustomField)
                    {
                        SearchCustomField sField = gridRow.Item as SearchCustomField;
                        OnOpenSearchResult(sField.InformationItemGUID);
                    }
                    else
                    {
                        // Fallback for result types not listed above: shows the item's string form
                        // instead of opening anything.
                        MessageBox.Show("selected item: " + gridRow.Item);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the checkbox states, nullable as they are, into SearchProvider before each
        /// search. Dates are passed only with chkTimePeriod checked and are otherwise reset to null
        /// so an earlier range can't carry over; they aren't validated here, unlike in
        /// TimePeriodString.
        /// </summary>
        private void SetSearchOptions()
        {
            SearchProvider.IncludeClosedJobs = this.chkClosedJobs.IsChecked;
            SearchProvider.IncludeDeceasedPatients = this.chkDeceasedPatients.IsChecked;
            if (this.chkTimePeriod.IsChecked == true)
            {
                SearchProvider.FromDate = this.datePickerFrom.SelectedDate;
                SearchProvider.ToDate = this.datePickerTo.SelectedDate;
            }
            else
            {
                SearchProvider.FromDate = null;
                SearchProvider.ToDate = null;
            }
        }

        /// <summary>
        /// Writes "Found N items." or, for a count of exactly 1, "Found 1 item.", e.g. 3 gives
        /// "Found 3 items." with the default texts; three translation requests are made on every
        /// call.
        /// </summary>
        private void ShowStatusMessage(int count)
        {
            string foundText = OnRequestTranslation(6005, "Found");
            string itemsText = OnRequestTranslation(6006, "items");
            string itemText = OnRequestTranslation(6007, "item");

            string message = foundText + " " + count.ToString(CultureInfo.CurrentUICulture) + " " + itemsText + ".";
            if (count == 1)
            {
                message = foundText + " " + count.ToString(CultureInfo.CurrentCulture) + " " + itemText + ".";
            }

            this.StatusText.Text = message;
        }

        /// <summary>
        /// Grids are cleared first, so a skipped or failed search leaves all of them empty. The tab
        /// at index 0 selects the branch, and each branch runs only when its field combo has a
        /// selection.
        /// </summary>
        private void StartSearch()
        {
            ClearGrids();

            // determine current tab (based on item in first position and start search with selected criteria)
            TabItem item = (TabItem)this.TabCtrlSearch.Items.GetItemAt(0);
            if (item.Equals(this.TabItemPatients))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldPatient.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    // SiteRootItem and the options have to reach the static SearchProvider before
                    // SearchItem runs, because the search classes read them from there.
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    SearchProvider.RelatedCompanyItem = RelatedCompanyItem;
                    List<SearchPatient> patients = SearchPatient.SearchItem(this.dataLayer, cboSearchItem.SearchField, this.textSearchForPatient.Text);
                    PreparePatientSearchResultForDisplay(patients);
                }
            }
            else if (item.Equals(this.TabItemCompanies))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldCompany.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    List<SearchCompany> comapnies = SearchCompany.SearchItem(cboSearchItem.SearchField, this.textSearchForCompany.Text);
                    PrepareCompanySearchResultForDisplay(comapnies, cboSearchItem.SearchField);
                }
            }
            else if (item.Equals(this.TabItemDevices))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldDevice.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    string textString = DeviceSearchText(cboSearchItem);
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    List<SearchDevice> devices = SearchDevice.SearchItem(this.dataLayer, cboSearchItem.SearchField, textString);
                    PrepareDeviceSearchResultForDisplay(devices, cboSearchItem.SearchField);
                }
            }
            else if (item.Equals(this.TabItemJobs))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldJob.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    string textString = JobSearchText(cboSearchItem);
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields
                    List<SearchJob> jobs = SearchJob.SearchItem(this.dataLayer, cboSearchItem.SearchField, textString);

                    // Device-type display names are filled in after the search and before binding,
                    // so the job grid can show them; codes outside the mapping get null.
                    foreach (SearchJob j in jobs)
                    {
                        j.TranslatedJobType = GetDeviceTypeShortDisplayName(j.JobType);
                    }

                    PrepareSearchResultForDisplay(jobs, cboSearchItem.SearchField);
                }
            }
            else if (item.Equals(this.TabItemNotes))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldNote.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    string textString = NoteSearchText(cboSearchItem);
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    List<SearchNote> notes = SearchNote.SearchItem(this.DataLayer, cboSearchItem.SearchField, textString);
                    PrepareNoteSearchResultForDisplay(notes, cboSearchItem.SearchField);
                }
            }
            else if (item.Equals(this.TabItemComponents))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldComponents.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    List<SearchComponent> comps = SearchComponent.SearchItem(this.DataLayer, cboSearchItem.SearchField, this.textSearchForComponents.Text);
                    PrepareComponentSearchResultForDisplay(comps, cboSearchItem.SearchField);
                }
            }
            else if (item.Equals(this.TabItemAttachments))
            {
                SearchComboBoxItem cboSearchItem = cboSearchFieldAttachments.SelectedItem as SearchComboBoxItem;
                if (cboSearchItem != null)
                {
                    SetSearchOptions();
                    string textString = AttachementSearchText(cboSearchItem);
                    SearchProvider.SiteRootItem = SiteRootItem; // necessary for search of custom fields

                    List<SearchAttachment> comps = SearchAttachment.SearchItem(this.DataLayer, cboSearchItem.SearchField, textString);
                    PrepareAttachmentSearchResultForDisplay(comps, cboSearchItem.SearchField);
                }
            }
        }

        /// <summary>
        /// The index is the entry's position in cboToSearchFor, as noted per case. The Init* method
        /// runs on hide as well as show, so the field combo is rebuilt either way; any other index,
        /// such as -1 from IndexOf, is ignored.
        /// </summary>
        private void TabItemVisibility(int index, Visibility visibility)
        {
            switch (index)
            {
                case 0: // Patients
                    this.TabItemPatients.Visibility = visibility;
                    MoveTabItem(this.TabItemPatients);
                    InitPatientSearch();
                    break;
                case 1: // Devices
                    this.TabItemDevices.Visibility = visibility;
                    MoveTabItem(this.TabItemDevices);
                    InitDeviceSearch();
                    break;
                case 2: // Jobs
                    this.TabItemJobs.Visibility = visibility;
                    MoveTabItem(this.TabItemJobs);
                    InitJobSearch();
                    break;
                case 3: // Notes
                    this.TabItemNotes.Visibility = visibility;
                    MoveTabItem(this.TabItemNotes);
                    InitNoteSearch();
                    break;
                case 4: // Attachments
                    this.TabItemAttachments.Visibility = visibility;
                    MoveTabItem(this.TabItemAttachments);
                    InitAttachmentSearch();
                    break;
                case 5: // Components
                    this.TabItemComponents.Visibility = visibility;
                    MoveTabItem(this.TabItemComponents);
                    InitComponentSearch();
                    break;
                case 6: // Companies
                    this.TabItemCompanies.Visibility = visibility;
                    MoveTabItem(this.TabItemCompanies);
                    InitCompanySearch();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the translated "Time period from X until Y" line with dates in the short date
        /// format of the current culture, only when the box is checked, both dates are set and from
        /// is not after until. A reversed range prints nothing, even though SetSearchOptions still
        /// passes those dates to the search.
        /// </summary>
        private string TimePeriodString()
        {
            string retVal = string.Empty;
            if ( (chkTimePeriod.IsChecked == true) && (datePickerFrom.SelectedDate != null) && (datePickerTo.SelectedDate != null))
            {
                if (datePickerFrom.SelectedDate <= datePickerTo.SelectedDate)
                {
                    string from = Translations[6014, "from"].Text + " ";
                    string until = " " + Translations[6015, "until"].Text + " ";
                    retVal = from + datePickerFrom.SelectedDate.Value.ToShortDateString() + until + datePickerTo.SelectedDate.Value.ToShortDateString();
                    retVal = Translations[6013, "Time period"].Text + " " + retVal;
                }
            }
            return retVal;
        }

        #endregion private methods


        #region event handling

        /// <summary>
        /// Raised with the GUID of the item to open and, for notes and attachments, the note or
        /// attachment GUID as well.
        /// </summary>
        public event EventHandler<SearchResultEventArgs> OpenSearchResult;

        /// <summary>
        /// Carries the grid to print, the summary text and the current SpecialAction.
        /// </summary>
        public event EventHandler<SearchResultPrintEventArgs> RequestPrinting;

        /// <summary>
        /// The host fills in Text for the given id; a reply starting with "?" is treated as missing
        /// by OnRequestTranslation.
        /// </summary>
        public event EventHandler<SearchTranslationEventArgs> RequestTranslation;

        private void buttonPrintSearchResult_Click(object sender, RoutedEventArgs e)
        {
            OnRequestPrinting();
        }

        /// <summary>
        /// The search runs synchronously while a separate wait dialog shows the translated "Loading
        /// ..." text. Any exception thrown during the search ends here without a message, and
        /// finally still closes the dialog.
        /// </summary>
        private void buttonStartSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenWaitDialog(OnRequestTranslation(8011, "Loading ..."));
                StartSearch();

            }
            catch (Exception)
            {
            }
            finally
            {
                CloseWaitDialog();
            }
        }

        /// <summary>
        /// The text box is the default input; the "AllAttachmentsSignedBy" field swaps in the user
        /// combo. Users are loaded once, and an empty or null list leaves ItemsSource null so the
        /// next selection tries again.
        /// </summary>
        private void cboSearchFieldAttachments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // show text boxes by default
            this.textSearchForAttachments.Visibility = Visibility.Visible;
            this.cboAttachmentsUsers.Visibility = Visibility.Hidden;

            if (e.AddedItems.Count > 0)
            {
                SearchComboBoxItem selectedItem = e.AddedItems[0] as SearchComboBoxItem;
                if (selectedItem != null)
                {
                    if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "AllAttachmentsSignedBy"))
                    {
                        this.textSearchForAttachments.Visibility = Visibility.Hidden;
                        this.cboAttachmentsUsers.Visibility = Visibility.Visible;

                        // show available user
                        if (this.cboAttachmentsUsers.ItemsSource == null)
                        {
                            ObservableCollection<IInformationItem> availableUsers = SearchProvider.PopulateUsers();
                            if ((availableUsers != null) && (availableUsers.Count > 0))
                            {
                                this.cboAttachmentsUsers.ItemsSource = availableUsers;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For "DeviceSubType" the text box is replaced by the sub-type combo, loaded once from
        /// SearchDevice's reporting sub-groups; an empty or null result is not bound and will be
        /// requested again.
        /// </summary>
        private void cboSearchFieldDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // show text boxes by default
            this.textSearchForDevice.Visibility = Visibility.Visible;
            this.cboDeviceSubType.Visibility = Visibility.Hidden;

            if (e.AddedItems.Count > 0)
            {
                SearchComboBoxItem selectedItem = e.AddedItems[0] as SearchComboBoxItem;
                if (selectedItem != null)
                {
                    if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "DeviceSubType"))
                    {
                        this.textSearchForDevice.Visibility = Visibility.Hidden;
                        this.cboDeviceSubType.Visibility = Visibility.Visible;

                        // show available sub types
                        if (this.cboDeviceSubType.ItemsSource == null)
                        {
                            ObservableCollection<IInformationItem> availableSubTypes = SearchDevice.PopulateAvailableReportingSubGroups();
                            if ((availableSubTypes != null) && (availableSubTypes.Count > 0))
                            {
                                this.cboDeviceSubType.ItemsSource = availableSubTypes;
                            }
                        }  
                    }
                }
            }
        }

        /// <summary>
        /// Device codes are loaded on first use only; the result is bound even if empty, so a
        /// non-null empty collection isn't reloaded later.
        /// </summary>
        private void ShowDeviceCodes()
        {
            this.textSearchForJob.Visibility = Visibility.Hidden;
            this.cboDeviceCode.Visibility = Visibility.Visible;
            if (this.cboDeviceCode.ItemsSource == null)
            {
                ObservableCollection<ComboBoxItem> availableSubTypes = SearchJob.PopulateAvailableDeviceCodes();
                this.cboDeviceCode.ItemsSource = availableSubTypes;
            }  
        }

        /// <summary>
        /// Job types are translated before binding, and the view is sorted by each item's Index
        /// property so the combo follows that order rather than the collection order.
        /// </summary>
        private void ShowJobTypes()
        {
            this.textSearchForJob.Visibility = Visibility.Hidden;
            this.cboJobType.Visibility = Visibility.Visible;
            if (this.cboJobType.ItemsSource == null)
            {
                ObservableCollection<CategoryItem> availableJobTypes = SearchJob.PopulateAvailableJobTypes();
                JobTypesTranslations(availableJobTypes);
                this.cboJobType.ItemsSource = availableJobTypes;
                // for special order requirements
                this.cboJobType.Items.SortDescriptions.Clear();
                this.cboJobType.Items.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
            }  
        }

        /// <summary>
        /// Each job type starts with its untranslated Text and gets the CategoryWrapper display
        /// name in LanguageOB when an item under the site's "Job Types" category has an ID equal to
        /// that text; with several matches the last one wins. SiteRootItem must not be null here.
        /// </summary>
        private void JobTypesTranslations(ObservableCollection<CategoryItem> jobTypes)
        {
            IInformationItem cat = SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Job Types", false);
            foreach (CategoryItem jobType in jobTypes)
            {
                jobType.TranslatedText = jobType.Text;
                if (cat != null)
                {
                    foreach (IInformationItem item in cat.SubItems.Values)
                    {
                        if (item.ID == jobType.Text)
                        {
                            CategoryWrapper wrap = new CategoryWrapper(item, LanguageOB);
                            jobType.TranslatedText = wrap.DisplayName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets to the job text box and then shows at most one of the device-code and job-type
        /// combos, matching what JobSearchText reads for the selected field.
        /// </summary>
        private void cboSearchFieldJob_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // show text boxes by default
            this.textSearchForJob.Visibility = Visibility.Visible;
            this.cboDeviceCode.Visibility = Visibility.Hidden;
            this.cboJobType.Visibility = Visibility.Hidden;

            if (e.AddedItems.Count > 0)
            {
                SearchComboBoxItem selectedItem = e.AddedItems[0] as SearchComboBoxItem;
                if (selectedItem != null)
                {
                    if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "DeviceCode"))
                    {
                        ShowDeviceCodes();
                    }
                    else if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "JobType"))
                    {
                        ShowJobTypes();
                    }
                }
            }
        }

        /// <summary>
        /// Notes can switch to a user combo ("NoteSignedBy") or a category combo ("NoteCategory").
        /// Users are bound directly as ItemsSource; categories are assigned as DataContext, not
        /// ItemsSource, and sorted by Index.
        /// </summary>
        private void cboSearchFieldNote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // show text boxes by default
            this.textSearchForNote.Visibility = Visibility.Visible;
            this.cboNotesUsers.Visibility = Visibility.Hidden;
            this.cboNotesCategories.Visibility = Visibility.Hidden;

            if (e.AddedItems.Count > 0)
            {
                SearchComboBoxItem selectedItem = e.AddedItems[0] as SearchComboBoxItem;
                if (selectedItem != null)
                {
                    if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "NoteSignedBy"))
                    {
                        this.textSearchForNote.Visibility = Visibility.Hidden;
                        this.cboNotesUsers.Visibility = Visibility.Visible;

                        // show available user
                        if (this.cboNotesUsers.ItemsSource == null)
                        {
                            this.cboNotesUsers.ItemsSource = SearchProvider.PopulateUsers();
                        }
                    }
                    else if (SearchProvider.StrEq(selectedItem.SearchField.TableName, "NoteCategory"))
                    {
                        this.textSearchForNote.Visibility = Visibility.Hidden;
                        this.cboNotesCategories.Visibility = Visibility.Visible;

                        // show available categories
                        if (this.cboNotesCategories.ItemsSource == null)
                        {
                            this.cboNotesCategories.DataContext = SearchNote.PopulateAvailableNoteCategories();
                            // for special order requirements
                            this.cboNotesCategories.Items.SortDescriptions.Clear();
                            this.cboNotesCategories.Items.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The added entry is handled before the removed one: the new tab is inserted at index 0
        /// first, then the old tab is removed, so the new tab stays at index 0. The closed-jobs box
        /// is collapsed for the first two entries, patients and devices, and all grids are cleared
        /// afterwards.
        /// </summary>
        private void cboToSearchFor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox searchCategory = sender as ComboBox;
            if (searchCategory != null)
            {
                if (e.AddedItems.Count > 0)
                {
                    ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
                    if (item != null)
                    {
                        int index = searchCategory.Items.IndexOf(item);
                        TabItemVisibility(index, Visibility.Visible);

                        // hide showing of closed jobs for certain main categories
                        if ((index == 0) || (index == 1)) // patients, devices
                        {
                            this.chkClosedJobs.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.chkClosedJobs.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        this.chkClosedJobs.Visibility = Visibility.Visible;
                    }
                }

                if (e.RemovedItems.Count > 0)
                {
                    ComboBoxItem item = e.RemovedItems[0] as ComboBoxItem;
                    if (item != null)
                    {
                        int index = searchCategory.Items.IndexOf(item);
                        TabItemVisibility(index, Visibility.Hidden);
                    }
                }
            }
            ClearGrids();
        }

        #endregion event handling
    }
}
