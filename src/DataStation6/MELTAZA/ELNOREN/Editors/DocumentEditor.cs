using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Base of every DataStation editor. A DocumentEditorPlugin hosts one instance: it hands in the
    /// information manager, authoriser, task pane and translations, then drives the editor through
    /// Initialise, SetActive/SetInactive, the save/close/sign checks and the print calls. The
    /// editor talks back to the host by raising plugin actions ("Request..."), which the plugin
    /// forwards to its plugin manager.
    /// </summary>
    public partial class DocumentEditor : UserControl, INotifyPropertyChanged
    {
        private IInformationManager informationManager;
        private ITranslationsBindableWrapper providedTranslationHandler;
        private ITranslationsBindableWrapper ownTranslationHandler;
        private string displayName;
        private string groupDisplayName;
        private bool editorAvailable = true;
        private bool editorEnabled = true;
        private bool isDirtyExplicit;
        private readonly List<IInformationItem> monitoredItems = new List<IInformationItem>();
        private IInformationItemBindableWrapper bindableItemApplicationState;
        private IInformationItemBindableWrapper bindableItemCompany;
        private IInformationItemBindableWrapper bindableItemPatient;
        private IInformationItemBindableWrapper bindableItemDevice;
        private IInformationItemBindableWrapper bindableItemJob;

        public DocumentEditor()
        {
            this.HideWhenInactive = true;
            this.InitialiseRelatedItemsFromActiveItems = true;
            this.UpdateBindingsAutomatically = true;
            this.IsEvvoDorUser = true;
            this.VerticalScrollContainerPos = 0;
            this.HorizontalScrollContainerPos = 0;
        }

        #region Events

        /// <summary>
        /// Raised for every request the editor makes to its host.
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

        /// <summary>
        /// Raised to have an action sent to all current plugins.
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> RequestBroadcast;

        /// <summary>
        /// Raised to have an action sent to all application information plugins.
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> RequestBroadcastToAppInfoPlugins;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Identity

        public string ID { get; set; }

        public string AppName { get; set; }

        /// <summary>
        /// The language code; changing it switches the translations and calls HandleLanguageChange.
        /// </summary>
        public string LanguageOB
        {
            get { return this.languageOB; }
            set
            {
                if (this.languageOB != value)
                {
                    this.languageOB = value;
                    if (this.IsInitialisedPlugin)
                    {
                        if (this.Translations != null && !string.IsNullOrEmpty(value))
                        {
                            this.Translations.ChangeLanguage(value);
                        }
                        this.HandleLanguageChange();
                    }
                    this.OnPropertyChanged("LanguageOB");
                }
            }
        }
        private string languageOB;

        /// <summary>
        /// The editor's class name; subclasses return their own.
        /// </summary>
        public virtual string EditorName
        {
            get { return this.GetType().Name; }
        }

        public virtual string DisplayName
        {
            get { return this.displayName ?? this.EditorName; }
            set { this.displayName = value; this.OnPropertyChanged("DisplayName"); }
        }

        public virtual string GroupName
        {
            get { return "DocumentEditorGroup"; }
        }

        public virtual string GroupDisplayName
        {
            get { return this.groupDisplayName ?? this.DisplayName; }
            set { this.groupDisplayName = value; this.OnPropertyChanged("GroupDisplayName"); }
        }

        public virtual ImageSource Icon
        {
            get { return null; }
        }

        /// <summary>
        /// The translation database file; editors with their own texts override it.
        /// </summary>
        protected virtual string TextDBPath
        {
            get { return null; }
        }

        #endregion

        #region Host-supplied state

        public IInformationManager InformationManager
        {
            get { return this.informationManager; }
            set { this.informationManager = value; this.OnPropertyChanged("InformationManager"); }
        }

        public IOBAuth Authoriser { get; set; }

        public IOBTaskPaneManager TaskPaneManager { get; set; }

        public bool IsPrintMode { get; set; }

        public bool IsEvvoDorUser { get; set; }

        public ITranslationsBindableWrapper ProvidedTranslationHandler
        {
            get { return this.providedTranslationHandler; }
            set { this.providedTranslationHandler = value; this.OnPropertyChanged("Translations"); }
        }

        /// <summary>
        /// The translations the editor's bindings and GetTranslation read: the provided handler,
        /// else those loaded from TextDBPath at InitialiseTranslationHandling.
        /// </summary>
        public ITranslationsBindableWrapper Translations
        {
            get { return this.providedTranslationHandler ?? this.ownTranslationHandler; }
        }

        /// <summary>
        /// True when the application runs in the classic (pre-DS6 look) mode, read from the
        /// ApplicationState item.
        /// </summary>
        public bool IsClassicMode
        {
            get
            {
                IInformationItem state = this.ApplicationStateItem;
                return state != null && state.GetValueAsBool("ClassicMode", false);
            }
        }

        /// <summary>
        /// True when the application hides the job level (ApplicationState "HideJobsLevel").
        /// </summary>
        public bool HideJobsLevel
        {
            get
            {
                IInformationItem state = this.ApplicationStateItem;
                return state != null && state.GetValueAsBool("HideJobsLevel", false);
            }
        }

        /// <summary>
        /// The version of the running DataStation, stamped on new jobs.
        /// </summary>
        public string DataStationVersion
        {
            get
            {
                System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(DocumentEditor).Assembly;
                return entry.GetName().Version.ToString();
            }
        }

        #endregion

        #region Status

        public bool IsActive { get; private set; }

        public bool IsInitialisedPlugin { get; private set; }

        public bool HideWhenInactive { get; set; }

        public bool UpdateBindingsAutomatically { get; set; }

        public bool ValidateForSaveAs { get; set; }

        public bool DataLockedByAnotherClient { get; set; }

        public string CustomLockUserMessage { get; set; }

        public virtual bool UseExplicitDirtyCheck
        {
            get { return false; }
        }

        public virtual bool IsDirtyExplicit
        {
            get { return this.isDirtyExplicit; }
            set { this.isDirtyExplicit = value; this.OnPropertyChanged("IsDirtyExplicit"); }
        }

        /// <summary>
        /// True when the editor has unsaved changes to show: the explicit flag, or a dirty owned
        /// item.
        /// </summary>
        public virtual bool ShowDirtyIndicator
        {
            get
            {
                if (this.UseExplicitDirtyCheck)
                {
                    return this.IsDirtyExplicit;
                }
                IList<IInformationItem> owned = this.OwnedInformationItems;
                if (owned != null)
                {
                    foreach (IInformationItem item in owned)
                    {
                        if (item != null && item.IsDirty)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public virtual bool ShowValidationIcon
        {
            get { return true; }
        }

        public virtual bool EditorAvailable
        {
            get { return this.editorAvailable; }
            set { this.editorAvailable = value; this.OnPropertyChanged("EditorAvailable"); }
        }

        public virtual bool EditorEnabled
        {
            get { return this.editorEnabled; }
            set { this.editorEnabled = value; this.IsEnabled = value; this.OnPropertyChanged("EditorEnabled"); }
        }

        /// <summary>
        /// Tells the host that a status value changed (e.g. "EditorAvailability").
        /// </summary>
        public void ReportStatusChanged(string statusName, object statusValue)
        {
            IDSPluginAction action = this.CreatePluginAction("ReportStatusChanged");
            action.SetActionDataValue("Status", statusName);
            action.SetActionDataValue("Value", statusValue);
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        public void ReportStatusChanged(string statusName)
        {
            IDSPluginAction action = this.CreatePluginAction("ReportStatusChanged");
            action.SetActionDataValue("Status", statusName);
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        #endregion

        #region Navigation layout and scrolling

        public bool PadNavigationItemAfter { get; set; }

        public bool PadNavigationItemBefore { get; set; }

        public virtual bool ArrowBeforeNavigationItem
        {
            get { return false; }
        }

        public virtual bool ArrowAfterNavigationItem
        {
            get { return false; }
        }

        /// <summary>
        /// "Auto", "Visible", "Hidden" or "Disabled": how the host's scroll container treats this
        /// editor.
        /// </summary>
        public virtual string VerticalScrollContainerRequirement
        {
            get { return "Auto"; }
        }

        public virtual string HorizontalScrollContainerRequirement
        {
            get { return "Auto"; }
        }

        public double VerticalScrollContainerPos { get; set; }

        public double HorizontalScrollContainerPos { get; set; }

        #endregion

        #region Related items

        public bool InitialiseRelatedItemsFromActiveItems { get; set; }

        public Guid RelatedCompanyItemGuid { get; set; }

        public Guid RelatedPatientItemGuid { get; set; }

        public Guid RelatedDeviceItemGuid { get; set; }

        public Guid RelatedJobItemGuid { get; set; }

        public Guid RelatedGroupItemGuid { get; set; }

        public Guid RelatedContentDefinitionItemGuid { get; set; }

        public IInformationItem RelatedCompanyItem
        {
            get { return this.GetItemOrNull(this.RelatedCompanyItemGuid); }
            set { this.RelatedCompanyItemGuid = value == null ? Guid.Empty : value.Guid; }
        }

        public IInformationItem RelatedPatientItem
        {
            get { return this.GetItemOrNull(this.RelatedPatientItemGuid); }
            set { this.RelatedPatientItemGuid = value == null ? Guid.Empty : value.Guid; }
        }

        public IInformationItem RelatedDeviceItem
        {
            get { return this.GetItemOrNull(this.RelatedDeviceItemGuid); }
        }

        public IInformationItem RelatedJobItem
        {
            get { return this.GetItemOrNull(this.RelatedJobItemGuid); }
        }

        public IInformationItem RelatedGroupItem
        {
            get { return this.GetItemOrNull(this.RelatedGroupItemGuid); }
        }

        public IInformationItem RelatedContentDefinitionItem
        {
            get { return this.GetItemOrNull(this.RelatedContentDefinitionItemGuid); }
        }

        private IInformationItem GetItemOrNull(Guid guid)
        {
            if (guid == Guid.Empty || this.InformationManager == null)
            {
                return null;
            }
            return this.InformationManager.GetItem(guid);
        }

        /// <summary>
        /// The ApplicationState item that holds the application's active and selected items.
        /// </summary>
        protected IInformationItem ApplicationStateItem
        {
            get
            {
                if (this.InformationManager == null || this.InformationManager.RootItem == null)
                {
                    return null;
                }
                return this.InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState", false);
            }
        }

        protected IInformationItem GetStateInformationItem()
        {
            return this.ApplicationStateItem;
        }

        protected IInformationItem GetActiveSiteItem()
        {
            return this.InformationManager == null ? null : this.InformationManager.SiteRootItem;
        }

        /// <summary>
        /// A bindable wrapper of the child item (id, type) of the parent, created when missing.
        /// </summary>
        protected IInformationItemBindableWrapper GetBindableWrapperForItem(IInformationItem parentItem, string itemID, string itemTypeName)
        {
            if (parentItem == null)
            {
                return null;
            }
            IInformationItem item = parentItem.GetItem(itemID, itemTypeName, false) ?? this.InformationManager.AddItem(parentItem, itemID, itemTypeName);
            return item == null ? null : item.GetBindableInformationItemWrapper();
        }

        /// <summary>
        /// The item whose guid the ApplicationState item holds under the key; null for none.
        /// </summary>
        protected IInformationItem GetItemFromStateGuid(string key)
        {
            IInformationItem state = this.ApplicationStateItem;
            return this.GetItemOrNull(state == null ? Guid.Empty : state.GetValueAsGuid(key, Guid.Empty));
        }

        protected IInformationItem GetSelectedCompanyItem()
        {
            return this.GetItemFromStateGuid("SelectedCompanyGuid");
        }

        protected IInformationItem GetSelectedGroupItem()
        {
            return this.GetItemFromStateGuid("SelectedGroupGuid");
        }

        protected IInformationItem GetSelectedPatientItem()
        {
            return this.GetItemFromStateGuid("SelectedPatientGuid");
        }

        protected IInformationItem GetSelectedDeviceItem()
        {
            return this.GetItemFromStateGuid("SelectedDeviceGuid");
        }

        protected IInformationItem GetSelectedJobItem()
        {
            return this.GetItemFromStateGuid("SelectedJobGuid");
        }

        /// <summary>
        /// The active group, else the active company.
        /// </summary>
        protected IInformationItem GetActiveGroupItem()
        {
            return this.GetItemFromStateGuid("ActiveGroupGuid") ?? this.GetItemFromStateGuid("ActiveCompanyGuid");
        }

        /// <summary>
        /// Takes the application's active items (ApplicationState Active*Guid) as this editor's
        /// related items.
        /// </summary>
        protected virtual void InitialiseRelatedItemsFromActive()
        {
            IInformationItem state = this.ApplicationStateItem;
            if (state != null)
            {
                this.RelatedCompanyItemGuid = state.GetValueAsGuid("ActiveCompanyGuid", Guid.Empty);
                this.RelatedPatientItemGuid = state.GetValueAsGuid("ActivePatientGuid", Guid.Empty);
                this.RelatedDeviceItemGuid = state.GetValueAsGuid("ActiveDeviceGuid", Guid.Empty);
                this.RelatedJobItemGuid = state.GetValueAsGuid("ActiveJobGuid", Guid.Empty);
                this.RelatedGroupItemGuid = state.GetValueAsGuid("ActiveGroupGuid", Guid.Empty);
            }
        }

        /// <summary>
        /// Makes this editor's related items the application's active items.
        /// </summary>
        public virtual void MakeRelatedInformationItemsActive()
        {
            IInformationItem state = this.ApplicationStateItem;
            if (state != null)
            {
                state.SetValue("ActiveCompanyGuid", this.RelatedCompanyItemGuid);
                state.SetValue("ActivePatientGuid", this.RelatedPatientItemGuid);
                state.SetValue("ActiveDeviceGuid", this.RelatedDeviceItemGuid);
                state.SetValue("ActiveJobGuid", this.RelatedJobItemGuid);
                state.SetValue("ActiveGroupGuid", this.RelatedGroupItemGuid);
            }
        }

        #endregion

        #region Bindable items

        public IInformationItemBindableWrapper BindableItem_ApplicationState
        {
            get { return this.bindableItemApplicationState; }
            protected set { this.bindableItemApplicationState = value; this.OnPropertyChanged("BindableItem_ApplicationState"); }
        }

        public IInformationItemBindableWrapper BindableItem_Company
        {
            get { return this.bindableItemCompany; }
            protected set { this.bindableItemCompany = value; this.OnPropertyChanged("BindableItem_Company"); }
        }

        public IInformationItemBindableWrapper BindableItem_Patient
        {
            get { return this.bindableItemPatient; }
            protected set { this.bindableItemPatient = value; this.OnPropertyChanged("BindableItem_Patient"); }
        }

        public IInformationItemBindableWrapper BindableItem_Device
        {
            get { return this.bindableItemDevice; }
            protected set { this.bindableItemDevice = value; this.OnPropertyChanged("BindableItem_Device"); }
        }

        public IInformationItemBindableWrapper BindableItem_Job
        {
            get { return this.bindableItemJob; }
            protected set { this.bindableItemJob = value; this.OnPropertyChanged("BindableItem_Job"); }
        }

        protected virtual bool CompanyBindableItemRequired
        {
            get { return false; }
        }

        protected virtual bool PatientBindableItemRequired
        {
            get { return false; }
        }

        protected virtual bool DeviceBindableItemRequired
        {
            get { return false; }
        }

        protected virtual bool JobBindableItemRequired
        {
            get { return false; }
        }

        protected virtual bool StateBindableItemRequired
        {
            get { return true; }
        }

        protected virtual bool SettingsBindableItemsRequired
        {
            get { return false; }
        }

        /// <summary>
        /// When true the editor is its own DataContext, so XAML binds to BindableItem_* directly.
        /// </summary>
        protected virtual bool UseDefaultEditorSpecificBinding
        {
            get { return true; }
        }

        protected virtual bool CreateDefaultLockForEditorSpecificData
        {
            get { return false; }
        }

        /// <summary>
        /// Wraps the related and state items the editor declares it needs.
        /// </summary>
        protected virtual bool InitialiseInformationItemBindings()
        {
            if (this.StateBindableItemRequired && this.ApplicationStateItem != null)
            {
                this.BindableItem_ApplicationState = this.ApplicationStateItem.GetBindableInformationItemWrapper();
            }
            if (this.CompanyBindableItemRequired && this.RelatedCompanyItem != null)
            {
                this.BindableItem_Company = this.RelatedCompanyItem.GetBindableInformationItemWrapper();
            }
            if (this.PatientBindableItemRequired && this.RelatedPatientItem != null)
            {
                this.BindableItem_Patient = this.RelatedPatientItem.GetBindableInformationItemWrapper();
            }
            if (this.DeviceBindableItemRequired && this.RelatedDeviceItem != null)
            {
                this.BindableItem_Device = this.RelatedDeviceItem.GetBindableInformationItemWrapper();
            }
            if (this.JobBindableItemRequired && this.RelatedJobItem != null)
            {
                this.BindableItem_Job = this.RelatedJobItem.GetBindableInformationItemWrapper();
            }
            if (this.SettingsBindableItemsRequired && this.Authoriser != null && this.Authoriser.User != null)
            {
                this.Settings_UserGeneral = this.GetBindableWrapperForSiteSettings("UserPreferences", this.Authoriser.User.SID);
                this.Settings_MachineUserGeneral = this.GetBindableWrapperForSiteSettings("MachineUserPreferences", Environment.MachineName + ":" + this.Authoriser.User.SID);
            }
            if (this.UseDefaultEditorSpecificBinding)
            {
                this.DataContext = this;
            }
            return true;
        }

        /// <summary>
        /// Re-reads the bound values into the controls after the data changed underneath.
        /// </summary>
        public void UpdateBindingTargets()
        {
            object context = this.DataContext;
            this.DataContext = null;
            this.DataContext = context;
        }

        /// <summary>
        /// Pushes pending binding values of the editor's text boxes into their sources.
        /// </summary>
        public void EnsureBindingsAreUpdated()
        {
            this.UpdateBindingSources(this);
        }

        private void UpdateBindingSources(DependencyObject element)
        {
            if (element == null)
            {
                return;
            }
            if (element is TextBox)
            {
                System.Windows.Data.BindingExpression expression = ((TextBox)element).GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                this.UpdateBindingSources(VisualTreeHelper.GetChild(element, i));
            }
        }

        #endregion

        #region Initialisation

        /// <summary>
        /// Runs the initialisation steps in order; the editor counts as initialised once all of
        /// them succeed.
        /// </summary>
        public virtual bool Initialise()
        {
            if (this.InitialiseRelatedItemsFromActiveItems)
            {
                this.InitialiseRelatedItemsFromActive();
            }

            bool result = this.InitialiseInformationItemTypes()
                && this.InitialiseTranslationHandling()
                && this.InitialiseInformationItemBindings()
                && this.InitialiseSignableSets()
                && this.InitialiseSignableSetMonitors()
                && this.InitialisePermissionsUI();

            if (result && this.IsPrintMode)
            {
                result = this.InitialisePrintMode();
            }
            if (result)
            {
                result = this.InitialiseAdditional();
            }
            if (result)
            {
                this.LogAccess();
            }

            this.IsInitialisedPlugin = result;
            this.OnPropertyChanged("IsInitialisedPlugin");
            return result;
        }

        protected virtual bool InitialiseInformationItemTypes()
        {
            return true;
        }

        /// <summary>
        /// Without a provided handler, loads the editor's own text file in its language (a missing
        /// file is logged, and each text then shows its ID and default text); then switches the
        /// translations to that language.
        /// </summary>
        protected virtual bool InitialiseTranslationHandling()
        {
            if (this.ProvidedTranslationHandler == null && this.ownTranslationHandler == null && !string.IsNullOrEmpty(this.TextDBPath))
            {
                this.ownTranslationHandler = new TranslationsBindableWrapper(this.TextDBPath, this.LanguageOB);
                this.OnPropertyChanged("Translations");
            }
            if (this.Translations != null && !string.IsNullOrEmpty(this.LanguageOB))
            {
                this.Translations.ChangeLanguage(this.LanguageOB);
            }
            return true;
        }

        protected virtual bool InitialiseSignableSets()
        {
            return true;
        }

        protected virtual bool InitialiseSignableSetMonitors()
        {
            return true;
        }

        /// <summary>
        /// Watches the item's signable sets: when a set is added or removed (a new version, a
        /// signature) the bindings are refreshed.
        /// </summary>
        protected void MonitorInformationItemForSetChanges(IInformationItem item)
        {
            if (item != null && !this.monitoredItems.Contains(item))
            {
                this.monitoredItems.Add(item);
                item.SignableSets.CollectionChanged += (sender, e) => this.UpdateBindingTargets();
            }
        }

        /// <summary>
        /// The active set of the name on the wrapper's item; a new set is made and added when the
        /// item has none (wasNewSet tells which).
        /// </summary>
        protected ISignableSet CreateOrGetSignableSetForBindableItem(IInformationItemBindableWrapper bindableItem, string setName, out bool wasNewSet)
        {
            ISignableSet set = bindableItem.InformationItem.GetActiveSetWithName(setName);
            wasNewSet = set == null;
            return set ?? bindableItem.InformationItem.CreateAndAddSignableSet(setName);
        }

        /// <summary>
        /// For print: collapses the controls that carry no information, the buttons, and (when
        /// hideEmptyFields) the text fields without text.
        /// </summary>
        protected void DetermineInformationVisibility(bool hideEmptyFields = true)
        {
            this.DetermineInformationVisibility(this, hideEmptyFields);
        }

        private void DetermineInformationVisibility(DependencyObject element, bool hideEmptyFields)
        {
            TextBox textBox = element as TextBox;
            if (element is System.Windows.Controls.Primitives.ButtonBase || (hideEmptyFields && textBox != null && string.IsNullOrEmpty(textBox.Text)))
            {
                ((UIElement)element).Visibility = Visibility.Collapsed;
                return;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                {
                    this.DetermineInformationVisibility(childElement, hideEmptyFields);
                }
            }
        }

        protected virtual bool InitialisePermissionsUI()
        {
            return true;
        }

        protected virtual bool InitialisePrintMode()
        {
            return true;
        }

        protected virtual bool InitialiseAdditional()
        {
            return true;
        }

        /// <summary>
        /// Records in the audit log that the user opened the editor's owned items.
        /// </summary>
        protected virtual bool LogAccess()
        {
            bool logged = true;
            IList<IInformationItem> owned = this.OwnedInformationItems;
            if (this.InformationManager != null && owned != null)
            {
                foreach (IInformationItem item in owned)
                {
                    logged &= this.InformationManager.Log("Read", item, this.EditorName);
                }
            }
            return logged;
        }

        protected virtual void HandleLanguageChange()
        {
        }

        #endregion

        #region Activation and visibility

        protected virtual bool UseStandardTaskPaneContext
        {
            get { return true; }
        }

        protected virtual bool UseStandardNoteSectionForTaskPaneContext
        {
            get { return true; }
        }

        protected virtual bool AutomaticallyHandleVisibilityOnActivation
        {
            get { return true; }
        }

        /// <summary>
        /// The task-pane context of this editor (keyed by ID), made current on activation.
        /// </summary>
        protected IOBTaskPaneContext TaskPaneContext
        {
            get
            {
                if (this.TaskPaneManager == null || string.IsNullOrEmpty(this.ID))
                {
                    return null;
                }
                return this.TaskPaneManager.GetContext(this.ID) ?? this.TaskPaneManager.AddContext(this.ID);
            }
        }

        /// <summary>
        /// True once the editor has been active since it was initialised.
        /// </summary>
        public bool HasBeenActivatedThisSession { get; private set; }

        public virtual bool SetActive(IDSPlugin previousActivePlugin)
        {
            this.IsActive = true;
            this.HasBeenActivatedThisSession = true;
            if (this.AutomaticallyHandleVisibilityOnActivation)
            {
                this.ShowNow();
            }
            if (this.UseStandardTaskPaneContext && this.TaskPaneContext != null)
            {
                this.TaskPaneManager.SetCurrent(this.TaskPaneContext);
            }
            // Related items the host set explicitly become the application's active items.
            if (!this.InitialiseRelatedItemsFromActiveItems)
            {
                this.MakeRelatedInformationItemsActive();
            }
            this.OnPropertyChanged("IsActive");
            return true;
        }

        public virtual bool SetInactive(IDSPlugin nextActivePlugin)
        {
            this.IsActive = false;
            if (this.AutomaticallyHandleVisibilityOnActivation && this.HideWhenInactive)
            {
                this.HideNow();
            }
            this.OnPropertyChanged("IsActive");
            return true;
        }

        public void ShowNow()
        {
            this.Visibility = Visibility.Visible;
        }

        public void HideNow()
        {
            this.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Validation, saving, closing and signing

        /// <summary>
        /// The items this editor edits and saves; null when it owns none.
        /// </summary>
        public virtual IList<IInformationItem> OwnedInformationItems
        {
            get { return new List<IInformationItem>(); }
        }

        /// <summary>
        /// Owned items saved without their children.
        /// </summary>
        public virtual IList<IInformationItem> OwnedInformationItemsSuppressingChildren
        {
            get { return new List<IInformationItem>(); }
        }

        protected virtual bool ValidateEditorDataByDefaultOnlyWhenActive
        {
            get { return false; }
        }

        /// <summary>
        /// Validates the given items: the editor-specific check runs when the editor may validate
        /// now (always, or only while active where the editor asks so).
        /// </summary>
        public virtual ValidityStatus CheckDataValid(IList<IInformationItem> itemsToValidate, IUserMessages userMessages, bool quickCheck)
        {
            if (this.ValidateEditorDataByDefaultOnlyWhenActive && !this.IsActive)
            {
                return ValidityStatus.NotValidated;
            }
            return this.CheckEditorDataValid(itemsToValidate, userMessages, quickCheck);
        }

        protected virtual ValidityStatus CheckEditorDataValid(IList<IInformationItem> itemsToValidate, IUserMessages userMessages, bool quickCheck)
        {
            return ValidityStatus.Valid;
        }

        public virtual ValidityStatus JobDataValid()
        {
            return ValidityStatus.Valid;
        }

        public virtual bool CheckCanSave(string saveScope)
        {
            return this.EditorAvailable && !this.DataLockedByAnotherClient;
        }

        public virtual bool CheckCanSaveAs(string saveScope)
        {
            return this.CheckCanSave(saveScope);
        }

        public virtual bool CheckCanClose(string closeScope)
        {
            return true;
        }

        /// <summary>
        /// Signing needs a known user and an editor that can save.
        /// </summary>
        public virtual bool CheckCanSign(string saveScope)
        {
            return this.Authoriser != null && this.Authoriser.User != null && this.CheckCanSave(saveScope);
        }

        public virtual bool PrepareForSave(string saveScope)
        {
            if (this.UpdateBindingsAutomatically)
            {
                this.EnsureBindingsAreUpdated();
            }
            return true;
        }

        public virtual bool PrepareForSaveAs(string saveScope)
        {
            return this.PrepareForSave(saveScope);
        }

        public virtual bool PrepareForClose(string closeScope)
        {
            this.IsClosing = true;
            return true;
        }

        public virtual bool PrepareForCloseGroup(string closeScope)
        {
            return this.PrepareForClose(closeScope);
        }

        public virtual void HandleSaveComplete()
        {
            this.IsDirtyExplicit = false;
        }

        public virtual void HandleSaveAsComplete()
        {
            this.HandleSaveComplete();
        }

        public virtual void CloseCancelled()
        {
            this.IsClosing = false;
        }

        /// <summary>
        /// The editor has been closed: clean up and forget the initialisation.
        /// </summary>
        public void Closed()
        {
            this.TidyUp();
            this.IsActive = false;
            this.IsInitialisedPlugin = false;
        }

        protected virtual void TidyUp()
        {
        }

        /// <summary>
        /// Signs the owned items' current signable sets as the current user.
        /// </summary>
        public virtual bool SignAutomatically(bool silent)
        {
            if (!this.CheckCanSign("Plugin"))
            {
                return false;
            }
            bool signed = false;
            IList<IInformationItem> owned = this.OwnedInformationItems;
            if (owned != null)
            {
                foreach (IInformationItem item in owned)
                {
                    if (item != null && item.SignableSetBelongedTo != null && !item.IsSigned)
                    {
                        item.SignSet(item.SignableSetBelongedTo, this.Authoriser.User);
                        signed = true;
                    }
                }
            }
            return signed;
        }

        /// <summary>
        /// Signs the item's active set of the given name as the current user, then (when save is
        /// set) asks the host to save the item.
        /// </summary>
        protected bool SignAndSaveSet(IInformationItem item, bool save, string setName, bool createCopyOfSet, out ISignableSet signedSet)
        {
            return this.SignAndSaveSet(item, save, item == null ? null : item.GetActiveSetWithName(setName), createCopyOfSet, out signedSet);
        }

        protected bool SignAndSaveSet(IInformationItem item, bool save, ISignableSet set, bool createCopyOfSet, out ISignableSet signedSet)
        {
            signedSet = null;
            if (item == null || set == null || !this.CheckCanSign("Plugin"))
            {
                return false;
            }
            signedSet = item.SignSet(set, this.Authoriser.User, createCopyOfSet, createCopyOfSet) ?? set;
            return !save || this.RequestSaveInformationItem(item, true, true);
        }

        /// <summary>
        /// Restarts the signable-set sessions of the monitored (owned) items.
        /// </summary>
        public virtual void ResetSetSessionsForMonitoredItems(bool unsignedSetsOnly)
        {
            foreach (IInformationItem item in this.monitoredItems)
                item.ResetSessionForSets(unsignedSetsOnly);
        }

        /// <summary>
        /// Shows the given content version (null: the current one); false when the editor has no
        /// versions.
        /// </summary>
        public virtual bool ShowContentVersion(int? versionNumber)
        {
            return versionNumber == null;
        }

        #endregion

        #region Printing

        public virtual string PrintHeadingText
        {
            get { return this.DisplayName; }
        }

        public virtual string PrintSubHeadingText
        {
            get { return string.Empty; }
        }

        public virtual string PrintResponsiblePerson
        {
            get { return this.Authoriser != null && this.Authoriser.User != null ? this.Authoriser.User.UserDisplayName : string.Empty; }
        }

        public virtual DateTime PrintDate
        {
            get { return DateTime.Now; }
        }

        public virtual IList<IOBPrintableControl> PrintableControls
        {
            get { return new List<IOBPrintableControl>(); }
        }

        #endregion

        #region Menus

        public virtual IList<ContextMenu> GetMenusForMerging(bool unmerging = false)
        {
            return new List<ContextMenu>();
        }

        public virtual IList<CommandBinding> GetCommandBindingsForMerging(bool unmerging)
        {
            List<CommandBinding> bindings = new List<CommandBinding>();
            foreach (CommandBinding binding in this.CommandBindings)
            {
                bindings.Add(binding);
            }
            return bindings;
        }

        #endregion

        #region Helpers: authorisation and translations

        public bool UserIsAuthorisedTo(string permission)
        {
            return this.Authoriser != null && this.Authoriser.IsAuthorisedTo(permission);
        }

        /// <summary>
        /// Requires both the permission and an association of the user with the item.
        /// </summary>
        public bool UserIsAuthorisedToWhenAssociated(string permission, IInformationItem item)
        {
            return this.UserIsAuthorisedTo(permission) && this.UserIsAssociatedWithItem(item);
        }

        protected virtual bool UserIsAssociatedWithItem(IInformationItem item)
        {
            return item != null && this.Authoriser != null && this.Authoriser.User != null && item.HasAssociatedUser(this.Authoriser.User.Guid);
        }

        public string GetTranslation(int translationID, string defaultText)
        {
            return this.GetTranslation(translationID, defaultText, false);
        }

        /// <summary>
        /// The text for the ID in the current language, or the default text.
        /// </summary>
        public string GetTranslation(int translationID, string defaultText, bool useCommonTexts)
        {
            if (this.Translations != null)
            {
                ITextItem text = this.Translations[translationID, defaultText];
                if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    return text.Text;
                }
            }
            return defaultText;
        }

        #endregion

        #region Site settings items

        /// <summary>
        /// The site's settings root (SiteSettings under the site root item), created when missing.
        /// </summary>
        protected IInformationItem SiteSettingsRootItem
        {
            get
            {
                if (this.InformationManager == null || this.InformationManager.SiteRootItem == null)
                {
                    return null;
                }
                IInformationItem settings = this.InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                return settings ?? this.InformationManager.AddItem(this.InformationManager.SiteRootItem, "SiteSettings", "SiteLocalisationSettings");
            }
        }

        /// <summary>
        /// A bindable wrapper of the settings item SiteSettings\container\key (e.g. the user's
        /// preferences under "UserPreferences" and the SID), created when missing.
        /// </summary>
        protected IInformationItemBindableWrapper GetBindableWrapperForSiteSettings(string containerName, string key)
        {
            IInformationItem root = this.SiteSettingsRootItem;
            if (root == null)
            {
                return null;
            }
            IInformationItem container = root.GetItem(containerName, "SiteLocalisationSettings", false)
                ?? this.InformationManager.AddItem(root, containerName, "SiteLocalisationSettings");
            IInformationItem item = container.GetItem(key, "SiteLocalisationSettings", false)
                ?? this.InformationManager.AddItem(container, key, "SiteLocalisationSettings");
            return item.GetBindableInformationItemWrapper();
        }

        /// <summary>
        /// The current user's general preferences; set up on initialisation when the editor
        /// declares SettingsBindableItemsRequired.
        /// </summary>
        public IInformationItemBindableWrapper Settings_UserGeneral { get; protected set; }

        /// <summary>
        /// The current user's preferences on this machine ("MachineUserPreferences",
        /// "MachineName:SID").
        /// </summary>
        public IInformationItemBindableWrapper Settings_MachineUserGeneral { get; protected set; }

        #endregion

        #region Settings

        /// <summary>
        /// The setting from the first source that holds it (the host searches the user, then the
        /// location, then the application and machine settings), or the default.
        /// </summary>
        public object GetSetting(string settingName, object defaultValue)
        {
            SettingSource source;
            return this.GetSetting(settingName, defaultValue, out source);
        }

        public object GetSetting(string settingName, object defaultValue, out SettingSource sourceUsed)
        {
            return this.RequestSetting(settingName, defaultValue, null, out sourceUsed);
        }

        /// <summary>
        /// The setting as held by the given source only, or the default.
        /// </summary>
        public object GetSettingFromSource(string settingName, object defaultValue, SettingSource source)
        {
            SettingSource sourceUsed;
            return this.RequestSetting(settingName, defaultValue, source, out sourceUsed);
        }

        private object RequestSetting(string settingName, object defaultValue, SettingSource? source, out SettingSource sourceUsed)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSetting");
            action.SetActionDataValue("SettingName", settingName);
            action.SetActionDataValue("DefaultValue", defaultValue);
            if (source.HasValue)
            {
                action.SetActionDataValue("SettingSource", source.Value);
            }
            IDSPluginActionResponse response = this.RaiseRequest(action);
            sourceUsed = source ?? SettingSource.Application;
            if (response != null && response.Result == ActionResult.Success)
            {
                sourceUsed = (SettingSource)response.GetResponseDataValue("SettingSource", sourceUsed);
                return response.GetResponseDataValue("SettingValue", defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets the setting in the given source; SaveSettings makes it last.
        /// </summary>
        public bool SetSetting(string settingName, object value, SettingSource source)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSetSetting");
            action.SetActionDataValue("SettingName", settingName);
            action.SetActionDataValue("SettingValue", value);
            action.SetActionDataValue("SettingSource", source);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        public bool SaveSettings(SettingSource source)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSaveSettings");
            action.SetActionDataValue("SettingSource", source);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        #endregion

        #region Requests to the host

        protected virtual IDSPluginAction CreatePluginAction(string actionType)
        {
            return new DSPluginAction(actionType) { Source = this.ID };
        }

        /// <summary>
        /// Raises the action to the host; the host fills in the response before returning.
        /// </summary>
        protected virtual void OnActionOccurred(DSPluginActionEventArgs e)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.ActionOccurred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected IDSPluginActionResponse RaiseRequest(IDSPluginAction action)
        {
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
            return action.Response;
        }

        protected void OnRequestBroadcast(IDSPluginAction action)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.RequestBroadcast;
            if (handler != null)
            {
                handler(this, new DSPluginActionEventArgs(action));
            }
        }

        protected void OnRequestBroadcastToAppInfoPlugins(DSPluginActionEventArgs actionArgs)
        {
            this.OnRequestBroadcastToAppInfoPlugins(actionArgs.Action);
        }

        protected void OnRequestBroadcastToAppInfoPlugins(IDSPluginAction action)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.RequestBroadcastToAppInfoPlugins;
            if (handler != null)
            {
                handler(this, new DSPluginActionEventArgs(action));
            }
        }

        /// <summary>
        /// The plugin of the given name, from the host's plugin manager; null when none.
        /// </summary>
        public IDSPlugin RequestPluginByName(string pluginName)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestPlugin");
            action.SetActionDataValue("TargetName", pluginName);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success ? response.GetResponseDataValue("Plugin") as IDSPlugin : null;
        }

        public IDSPlugin RequestPluginByID(string pluginID)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestPlugin");
            action.SetActionDataValue("TargetID", pluginID);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success ? response.GetResponseDataValue("Plugin") as IDSPlugin : null;
        }

        public IList<IDSPlugin> RequestPlugins()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestPlugins"));
            return (response == null ? null : response.GetResponseDataValue("Plugins") as IList<IDSPlugin>) ?? new List<IDSPlugin>();
        }

        /// <summary>
        /// The active plugin; with getActiveDocumentEditor the host's active document editor.
        /// </summary>
        public IDSPlugin RequestActivePlugin(bool getActiveDocumentEditor)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestActivePlugin");
            action.SetActionDataValue("GetActiveDocumentEditor", getActiveDocumentEditor);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response == null ? null : response.GetResponseDataValue("Plugin") as IDSPlugin;
        }

        /// <summary>
        /// Asks the host to activate the plugin of the given ID.
        /// </summary>
        public bool RequestActivatePlugin(string pluginID)
        {
            IDSPlugin plugin = this.RequestPluginByID(pluginID);
            return plugin != null && this.RequestActivatePlugin(plugin);
        }

        public bool RequestActivatePlugin(IDSPlugin plugin)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestActivatePlugin");
            action.SetActionDataValue("TargetPlugin", plugin);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to save the item (and its sub-items) now.
        /// </summary>
        public bool RequestSaveInformationItem(IInformationItem item, bool saveSubItems, bool suppressValidityCheck = false)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSave");
            action.SetActionDataValue("Scope", "Items");
            action.SetActionDataValue("Items", new List<IInformationItem> { item });
            action.SetActionDataValue("SaveSubItems", saveSubItems);
            action.SetActionDataValue("SuppressValidityCheck", suppressValidityCheck);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to save this editor's plugin.
        /// </summary>
        public bool RequestSaveCurrentPlugin(SaveMode saveMode = SaveMode.Normal)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSave");
            action.SetActionDataValue("Scope", "Plugin");
            action.SetActionDataValue("PluginID", this.ID);
            action.SetActionDataValue("SaveMode", (short)saveMode);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to close this editor's plugin.
        /// </summary>
        public bool RequestCloseCurrentPlugin(bool discardChanges = false)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestClose");
            action.SetActionDataValue("Scope", "Plugin");
            action.SetActionDataValue("PluginID", this.ID);
            action.SetActionDataValue("DiscardChanges", discardChanges);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to close the window or application that holds this editor.
        /// </summary>
        public bool RequestCloseMainApp(bool discardChanges = false)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestClose");
            action.SetActionDataValue("Scope", "Application");
            action.SetActionDataValue("DiscardChanges", discardChanges);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to show the user messages (validation results); returns the button the
        /// user pressed.
        /// </summary>
        public object RequestShowUserMessages(IUserMessages messages)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestShowUserMessages");
            action.SetActionDataValue("UserMessages", messages);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response == null ? null : response.GetResponseDataValue("ButtonPressed");
        }

        /// <summary>
        /// Asks the host for a new printable control to fill.
        /// </summary>
        public IOBPrintableControl RequestPrintableControlInstance()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestPrintableControlInstance"));
            return response == null ? null : response.GetResponseDataValue("PrintableControl") as IOBPrintableControl;
        }

        public Window RequestMainWindow()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestMainWindow"));
            return response == null ? null : response.GetResponseDataValue("MainWindow") as Window;
        }

        /// <summary>
        /// Asks the host to show the administrative details of the item.
        /// </summary>
        protected void RequestShowItemAdminDetails(Guid itemGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestShowAdminDetails");
            action.SetActionDataValue("ItemGuid", itemGuid);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to create a note on the item and opens it in the item's notes; true when
        /// the note was created.
        /// </summary>
        protected bool CreateNote(Guid targetItemGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestCreateNote");
            action.SetActionDataValue("TargetItemGuid", targetItemGuid);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            bool created = response != null && response.Result == ActionResult.Success;
            if (created)
                this.OnRequestNotesView(targetItemGuid, (Guid)response.GetResponseDataValue("CreatedNoteItemGuid", Guid.Empty));
            return created;
        }

        /// <summary>
        /// A new, empty list of user messages from the host.
        /// </summary>
        protected IUserMessages RequestUserMessagesList()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestUserMessagesList"));
            return (response == null ? null : response.GetResponseDataValue("UserMessagesList") as IUserMessages) ?? new UserMessages();
        }

        /// <summary>
        /// Asks the host to select the item in the home navigation.
        /// </summary>
        protected bool RequestSelectItemInNavigation(Guid itemGuid, bool activateHome = true)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSelectItemInNavigation");
            action.SetActionDataValue("ItemGuid", itemGuid);
            action.SetActionDataValue("ActivateHome", activateHome);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to refresh the item where the home navigation shows it.
        /// </summary>
        protected void RequestRefreshItemInNavigation(Guid itemGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestRefreshItemInNavigation");
            action.SetActionDataValue("ItemGuid", itemGuid);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to switch the application to the language.
        /// </summary>
        protected void RequestChangeLanguage(string language)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestChangeLanguage");
            action.SetActionDataValue("Language", language);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// A printable control for the element, from the host, or a new one when the host gives
        /// none.
        /// </summary>
        protected IOBPrintableControl CreatePrintableControl(FrameworkElement control)
        {
            IOBPrintableControl printable = this.RequestPrintableControlInstance() ?? new OBPrintableControl();
            printable.Control = control;
            return printable;
        }

        /// <summary>
        /// Asks the host to show the notes of the item (and open the given note).
        /// </summary>
        protected void OnRequestNotesView(Guid itemGuid, Guid noteGuid)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestNotesView");
            action.SetActionDataValue("ItemGuid", itemGuid);
            action.SetActionDataValue("NoteGuid", noteGuid);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to set a reminder for the item.
        /// </summary>
        protected void SetReminder(IInformationItem item, string subject, string text)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSetReminder");
            action.SetActionDataValue("Item", item);
            action.SetActionDataValue("Subject", subject);
            action.SetActionDataValue("Text", text);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to e-mail the reply of the given kind (EmailReplyRequestType) for the
        /// order.
        /// </summary>
        protected void SendEmailReply(IOrder order, int emailReplyRequestType)
        {
            IDSPluginAction action = this.CreatePluginAction("EmailOrderReply");
            action.SetActionDataValue("Order", order);
            action.SetActionDataValue("Type", (EmailReplyRequestType)emailReplyRequestType);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to export the item.
        /// </summary>
        protected void ExportItem(IInformationItem item)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestExport");
            action.SetActionDataValue("Items", new List<IInformationItem> { item });
            this.RaiseRequest(action);
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
