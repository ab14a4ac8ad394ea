/*
 * Provides the base WinForms control that a shell drives through IEditor and an activation
 * interface, with an attribute that marks editor classes as loadable and a wrapper over the
 * shell's machine settings. The base keeps a reference to the job's data blob, and its blob
 * accessors return null or the caller's default while no blob is set. Translator opens the text
 * database lazily on first use, resolving a relative path against the editor's assembly directory,
 * and Language pushes a new language into it and then retranslates the controls. BlobDataRefreshed
 * runs CompleteJobInitialisation only on its first call, and that method then runs
 * PrefillHistoricalValues. Each event raiser checks for subscribers first, and OnSaveMyData
 * reports Failure when nobody is listening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>Marks a legacy editor class the shell may load (false: a base that is not loaded by itself).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class LoadableEditorAttribute : Attribute
    {
        /// <summary>
        /// Because the usage sets Inherited = false, a class derived from an editor marked false
        /// does not inherit that marking, so each loadable class needs its own attribute.
        /// </summary>
        public LoadableEditorAttribute(bool loadable)
        {
            Loadable = loadable;
        }

        public bool Loadable { get; private set; }
    }

    /// <summary>A report of a legacy editor, under the name the legacy editors use (the shell's type is in Forms).</summary>
    public class PrintableReportDetails : MELTAZA.ELNOREN.Forms.PrintableReportDetails
    {
        /// <summary>
        /// Passes all three values unchanged to the Forms base; the subclass adds no members of its
        /// own.
        /// </summary>
        public PrintableReportDetails(object editor, string reportID, string displayName)
            : base(editor, reportID, displayName)
        {
        }
    }

    /// <summary>
    /// The machine settings of the legacy editors (LegacyEditors.config beside the shell's own), in
    /// the forms the editors call.
    /// </summary>
    public class EditorAppSettings
    {
        /// <summary>
        /// The file name AppSettings gives to ApplicationSettings when it creates its default
        /// instance.
        /// </summary>
        public const string SettingsFileName = "LegacyEditors.config";
        /// <summary>
        /// Every method delegates to this store without a null check, so the constructor must be
        /// given a non-null store.
        /// </summary>
        private readonly IApplicationSettings _settings;

        public EditorAppSettings(IApplicationSettings settings)
        {
            _settings = settings;
        }

        public string GetMachineSetting(string name)
        {
            return _settings.GetMachineSetting(name);
        }

        public string GetMachineSetting(string name, string defaultValue)
        {
            return _settings.GetMachineSetting(name, defaultValue);
        }

        /// <summary>
        /// Boolean parsing is left entirely to the store's own GetMachineSettingBoolean.
        /// </summary>
        public bool getMachineSettingBoolean(string name, bool defaultValue)
        {
            return _settings.GetMachineSettingBoolean(name, defaultValue);
        }

        public int getMachineSettingInt(string name, int defaultValue)
        {
            int value;
            // Parsing happens here with the invariant culture, and a null default makes a missing
            // setting parse as failure. For example, "42" gives 42, while "", "4.2" or
            // "2147483648" (which overflows int) give defaultValue. NumberStyles.Integer also
            // accepts surrounding whitespace and a leading sign.
            return int.TryParse(_settings.GetMachineSetting(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void SetMachineSetting(string name, object value)
        {
            // Converting with the invariant culture stores a double 1.5 as "1.5" whatever the UI
            // culture is; a null value is passed on as null.
            _settings.SetMachineSetting(name, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void WriteSettings()
        {
            _settings.WriteSettings();
        }
    }

    /// <summary>
    /// The base of the legacy (DS5) WinForms editors as the shell's LegacyEditorWrapper drives them
    /// (IEditor): the job's data blob, the editor's text database and language, activation, saving
    /// and printing, and the events through which the editor asks the shell. The shell's loader
    /// creates an editor with its data blob; a derived editor calls Initialise() when it is built
    /// and the shell's BlobDataRefreshed completes it (CompleteJobInitialisation).
    /// </summary>
    [ToolboxItem(false)]
    [LoadableEditor(false)]
    public class Editor2 : UserControl, IEditor, MELTAZA.Galmevia.IEditor.IActivatableEditor
    {
        /// <summary>
        /// Null until SetDataBlob is called; every accessor below checks for null before using it.
        /// </summary>
        private IDataAccessible _dataBlob;
        /// <summary>
        /// Filled lazily by the Translator getter, or injected through its setter.
        /// </summary>
        private IZalmeZa _translator;
        /// <summary>
        /// The language the text database is opened with when Translator first creates it.
        /// </summary>
        private string _language = "English";
        private EditorAppSettings _appSettings;
        /// <summary>
        /// Makes BlobDataRefreshed run CompleteJobInitialisation only once per editor instance.
        /// </summary>
        private bool _jobInitialised;
        /// <summary>
        /// Set by BecomeActive and cleared by BecomeInactive and PrepareForClose.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Leaves the blob null; SetDataBlob must supply it later.
        /// </summary>
        public Editor2()
        {
        }

        public Editor2(IDataAccessible dataBlob)
            : this()
        {
            // SetDataBlob is virtual, so a derived override runs here before the derived
            // constructor's body, and any fields that body sets are not yet assigned.
            SetDataBlob(dataBlob);
        }

        #region data blob
        public IDataAccessible MyDataBlob
        {
            get { return _dataBlob; }
        }

        /// <summary>
        /// A null blob is accepted and clears the reference; the return value only reports whether
        /// a blob is now held.
        /// </summary>
        public virtual bool SetDataBlob(IDataAccessible whichDataBlob)
        {
            _dataBlob = whichDataBlob;
            return whichDataBlob != null;
        }

        public IPackage GetPackage(string packageGroupName, string packageName)
        {
            return _dataBlob == null ? null : _dataBlob.GetPackage(packageGroupName, packageName);
        }

        public IPackage GetPackage(string packageGroupName, string packageName, string versionLabel)
        {
            return _dataBlob == null ? null : _dataBlob.GetPackage(packageGroupName, packageName, versionLabel);
        }

        public object GetStateValue(string key)
        {
            return _dataBlob == null ? null : _dataBlob.GetStateValue(key);
        }

        public object GetStateValue(string key, object defaultValue)
        {
            // With no blob, defaultValue is returned directly.
            return _dataBlob == null ? defaultValue : _dataBlob.GetStateValue(key, defaultValue);
        }

        /// <summary>Checks what the editor needs at load (licence, log-on); throws OBEditorLoadException to stop loading.</summary>
        public virtual bool Initialise()
        {
            return true;
        }

        /// <summary>Called once the shell has loaded every editor of the job and filled the blob.</summary>
        public virtual bool CompleteJobInitialisation()
        {
            PrefillHistoricalValues();
            return true;
        }

        /// <summary>Takes the historical values the shell put into the state values ("Historical_" + name).</summary>
        protected virtual void PrefillHistoricalValues()
        {
        }

        public virtual void BlobDataRefreshed()
        {
            // The flag is set before the call, so a refresh raised from inside
            // CompleteJobInitialisation does not start it a second time; every later refresh skips
            // it.
            if (!_jobInitialised)
            {
                _jobInitialised = true;
                CompleteJobInitialisation();
            }
        }

        public virtual bool JobDataToControlValues()
        {
            // The base only reports whether a blob exists; derived editors do the actual copying
            // between controls and blob.
            return _dataBlob != null;
        }

        public virtual bool ControlValuesToJobData()
        {
            return _dataBlob != null;
        }

        public virtual ArrayList HistoricalPropertiesRequired()
        {
            // A new list is returned on each call, so a caller may modify it; empty means no
            // properties are requested.
            return new ArrayList();
        }

        public virtual ArrayList RecentPropertiesRequired()
        {
            return new ArrayList();
        }
        #endregion

        #region translation
        /// <summary>The editor's text database, a file beside the editor's DLL; none by default.</summary>
        protected virtual string TextDBFilename
        {
            get { return null; }
        }

        /// <summary>Whether the text database is the encrypted XML form.</summary>
        protected virtual bool TextDBXML
        {
            get { return false; }
        }

        /// <summary>The translator over TextDBFilename (null when the editor has none or the file is missing).</summary>
        public IZalmeZa Translator
        {
            get
            {
                // The open is retried on each access while no translator is held, including when a
                // previous open returned null; with no file name, the getter simply returns null.
                if (_translator == null && !string.IsNullOrEmpty(TextDBFilename))
                {
                    string path = TextDBFilename;
                    if (!Path.IsPathRooted(path))
                    {
                        // GetType() names the runtime type, so a relative name resolves beside the
                        // derived editor's DLL; for example, "Texts.tdb" for an editor in
                        // C:\Apps\Ed.dll becomes C:\Apps\Texts.tdb.
                        path = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location) ?? "", TextDBFilename);
                    }
                    _translator = MELTAZA.ZalmeZa.TextDatabase.Open(path, _language, TextDBXML);
                }
                return _translator;
            }
            // Setting null makes the next get open the file again.
            set { _translator = value; }
        }

        public string Language
        {
            get { return _language; }
            set
            {
                // The field is stored first, so a translator that the Translator call below opens
                // lazily already starts in the new language.
                _language = value;
                if (Translator != null)
                {
                    Translator.CurrentLanguage = value;
                }
                // Runs even when there is no translator, so controls are refreshed in every case.
                TranslateUI();
            }
        }

        public virtual ICollection<string> GetValidLanguagesForEditor()
        {
            // Copies the translator's languages into a new list; the list is empty when there is
            // no translator.
            return Translator == null ? new List<string>() : new List<string>(Translator.getAvailableLanguages());
        }

        /// <summary>The text of id in the editor's language; empty when there is none.</summary>
        protected virtual string GetTranslation(long id)
        {
            // A missing text comes back as "", never null.
            string text = Translator == null ? null : Translator.GetTranslation(id);
            return text ?? "";
        }

        protected virtual string GetTranslation(long id, string defaultValue)
        {
            // defaultValue is used directly only when there is no translator; otherwise the
            // translator decides what a missing id returns.
            return Translator == null ? defaultValue : Translator.GetTranslation((int)id, defaultValue);
        }

        /// <summary>Sets the texts of the controls in the current language.</summary>
        protected virtual void TranslateUI()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad has raised Load, so TranslateUI overwrites any texts that
            // Load handlers set.
            TranslateUI();
        }
        #endregion

        #region activation
        public virtual string MyName
        {
            // Falls back to the runtime type name when Name is empty; for example, a derived
            // AddressEditor with no Name yields "AddressEditor".
            get { return string.IsNullOrEmpty(Name) ? GetType().Name : Name; }
        }

        public virtual string MyDisplayName
        {
            get { return MyName; }
        }

        public bool IsActive
        {
            get { return _active; }
        }

        public virtual void BecomeActive(string previousEditorName)
        {
            // The named overloads forward to the parameterless ones, so overriding only the
            // parameterless form still catches the shell's calls.
            BecomeActive();
        }

        public virtual void BecomeActive()
        {
            _active = true;
        }

        public virtual void BecomeInactive(string nextEditorName)
        {
            BecomeInactive();
        }

        public virtual void BecomeInactive()
        {
            _active = false;
        }

        public virtual void RefreshDueToMainWindowChange()
        {
            Invalidate(true);
        }

        public virtual bool PrepareForClose()
        {
            // Closing is always allowed here; a derived editor can return false to veto it.
            _active = false;
            return true;
        }

        public virtual bool CheckSaveAllowed()
        {
            return true;
        }

        public virtual void PrepareForSave()
        {
        }

        public virtual ValidStatus ControlValuesValid(IInvalidElementCollection invalidElements)
        {
            // The base never reports a problem and adds nothing to invalidElements.
            return ValidStatus.Valid;
        }

        public virtual bool IndicateProgressFromPreviousTab
        {
            get { return false; }
        }

        public virtual bool IndicateProgressToNextTab
        {
            get { return false; }
        }

        public virtual bool ShowBeforeBecomeActive
        {
            get { return false; }
        }

        public virtual bool EditorTabVisible
        {
            get { return true; }
        }

        public virtual bool EditorTabEnabled
        {
            get { return true; }
        }

        public virtual bool UseDefaultValidationIcons
        {
            get { return true; }
        }

        public virtual Image CustomValidationIcon
        {
            get { return null; }
        }
        #endregion

        #region menus and settings
        /// <summary>The editor's own menu (a menu strip or a context menu); its items are offered to the shell by GetRequiredMenus.</summary>
        public ToolStrip EditorMenu { get; set; }

        public virtual ArrayList GetRequiredMenus()
        {
            // The menu's own items are offered in menu order, not copies; the list is empty when
            // there is no EditorMenu.
            ArrayList menus = new ArrayList();
            if (EditorMenu != null)
            {
                foreach (ToolStripItem item in EditorMenu.Items)
                {
                    menus.Add(item);
                }
            }
            return menus;
        }

        public EditorAppSettings AppSettings
        {
            get
            {
                // The default store over SettingsFileName is created on first access; setting null
                // makes the next get create a fresh one.
                if (_appSettings == null)
                {
                    _appSettings = new EditorAppSettings(new ApplicationSettings(EditorAppSettings.SettingsFileName));
                }
                return _appSettings;
            }
            set { _appSettings = value; }
        }
        #endregion

        #region printing
        public virtual PrintableReportDetails[] GetPrintableReportDetails()
        {
            // Null, not an empty array, means the editor has no reports.
            return null;
        }

        /// <summary>Fills the print values of a report of this editor; false when it is not one of its reports.</summary>
        public virtual bool PreparePrintableReport(PrintableReportDetails reportDetails)
        {
            // The Editor comparison is by reference, so a report created for another editor
            // instance is rejected.
            if (reportDetails == null || reportDetails.Editor != this || _dataBlob == null)
            {
                return false;
            }
            _dataBlob.ClearPrintValues();
            // Stale print values are cleared first, then refreshed from the controls, and
            // ControlValuesToJobData's result becomes the answer.
            return ControlValuesToJobData();
        }
        #endregion

        #region events to the shell
        /// <summary>
        /// These are raised only through the protected On... methods below, each of which does
        /// nothing when no handler is attached.
        /// </summary>
        public event StatusStringUpdateEventHandler UpdateStatusString;
        public event SaveMyDataEventHandler SaveMyData;
        public event ProgressEventHandler LoadingProgress;
        public event TabSwitchRequestedEventHandler TabSwitchRequested;
        public event CancelEventHandler RequestCloseJob;
        public event CancelEventHandler RequestCloseJobImmediately;
        public event EventHandler<ValidityStatusChangedEventArgs> ValidityStatusChanged;
        public event EventHandler EditorAvailabilityChanged;
        public event EventHandler<ValidityStatusRequestedEventArgs> ValidityStatusRequested;
        public event EventHandler<OverallValidityStatusRequestedEventArgs> OverallValidityStatusRequested;
        public event OrderSummaryRequestedEventHandler OrderSummaryRequested;
        public event PrintMyDataEventHandler PrintMyData;
        public event EmailReplyRequestEventHandler EmailReplyRequest;
        public event EventHandler<ContextHelpRequestEventArgs> ContextHelpRequest;
        public event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetQueryOfType;
        public event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetLoadRequired;
        public event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetSaveRequired;
        public event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetDeletionRequired;

        protected virtual void OnUpdateStatusString(StatusStringUpdateEventArgs e)
        {
            if (UpdateStatusString != null) UpdateStatusString(this, e);
        }

        protected virtual SuccessFlags OnSaveMyData(SaveMyDataEventArgs e)
        {
            // With no handler, saving reports Failure; with several handlers, the multicast call
            // returns only the last handler's result.
            return SaveMyData != null ? SaveMyData(this, e) : SuccessFlags.Failure;
        }

        protected virtual void OnLoadingProgress(ProgressEventArgs e)
        {
            if (LoadingProgress != null) LoadingProgress(this, e);
        }

        protected virtual void OnTabSwitchRequest(TabSwitchRequestedEventArgs e)
        {
            if (TabSwitchRequested != null) TabSwitchRequested(this, e);
        }

        protected virtual void OnRequestCloseJob(CancelEventArgs e)
        {
            // A null argument is replaced by a fresh CancelEventArgs so handlers can set Cancel,
            // but a caller that passed null cannot see whether they did.
            if (RequestCloseJob != null) RequestCloseJob(this, e ?? new CancelEventArgs());
        }

        protected virtual void OnRequestCloseJobImmediately(CancelEventArgs e)
        {
            // The same null replacement applies here, so a caller that wants to read Cancel back
            // must pass its own instance.
            if (RequestCloseJobImmediately != null) RequestCloseJobImmediately(this, e ?? new CancelEventArgs());
        }

        protected virtual void OnValidityStatusChanged(ValidityStatusChangedEventArgs e)
        {
            if (ValidityStatusChanged != null) ValidityStatusChanged(this, e);
        }

        protected virtual void OnEditorAvailabilityChanged(EventArgs e)
        {
            if (EditorAvailabilityChanged != null) EditorAvailabilityChanged(this, e);
        }

        protected virtual void OnValidityStatusRequested(ValidityStatusRequestedEventArgs e)
        {
            if (ValidityStatusRequested != null) ValidityStatusRequested(this, e);
        }

        protected virtual void OnOverallValidityStatusRequested(OverallValidityStatusRequestedEventArgs e)
        {
            if (OverallValidityStatusRequested != null) OverallValidityStatusRequested(this, e);
        }

        protected virtual void OnOrderSummaryRequested(OrderSummaryRequestedEventArgs e)
        {
            if (OrderSummaryRequested != null) OrderSummaryRequested(this, e);
        }

        protected virtual void OnPrintMyData(PrintJobEventArgs e)
        {
            if (PrintMyData != null) PrintMyData(this, e);
        }

        protected virtual void OnEmailReplyRequest(EmailReplyRequestEventArgs e)
        {
            if (EmailReplyRequest != null) EmailReplyRequest(this, e);
        }

        protected virtual void OnContextHelpRequest(ContextHelpRequestEventArgs e)
        {
            if (ContextHelpRequest != null) ContextHelpRequest(this, e);
        }

        protected virtual void OnLibraryValueSetQueryOfType(LibraryValueSetQueryEventArgs e)
        {
            if (LibraryValueSetQueryOfType != null) LibraryValueSetQueryOfType(this, e);
        }

        protected virtual void OnLibraryValueSetLoadRequired(LibraryValueSetQueryEventArgs e)
        {
            if (LibraryValueSetLoadRequired != null) LibraryValueSetLoadRequired(this, e);
        }

        protected virtual void OnLibraryValueSetSaveRequired(LibraryValueSetQueryEventArgs e)
        {
            if (LibraryValueSetSaveRequired != null) LibraryValueSetSaveRequired(this, e);
        }

        protected virtual void OnLibraryValueSetDeletionRequired(LibraryValueSetQueryEventArgs e)
        {
            if (LibraryValueSetDeletionRequired != null) LibraryValueSetDeletionRequired(this, e);
        }
        #endregion
    }
}
