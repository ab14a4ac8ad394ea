/*
 * Builds a visibility checklist for the user from two sources: ordinary groups read from the
 * active site's "Groups" information item, and smart groups collected by broadcasting a
 * "GetSupportedSmartGroups" plugin action. Additional initialisation fills the private groups and
 * smartGroups lists first. It then wraps each group in a selection wrapper, ordinary groups ahead
 * of smart groups, and takes each checked state from the user's GroupVisibility or
 * SmartGroupVisibility settings item. When a save completes, only changed selections are written
 * back, keyed by the group Guid string. If any changed, a RepopulateGroupsRequest flag is set in
 * application state and the settings are saved locally.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using System.Linq;
using System;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// A document editor allowing Group based visibility settings
    /// </summary>
    public partial class DSGroupsOptionEditor : DocumentEditor
    {
        #region Dependency Properties

        /// <summary>
        /// Holds the wrappers shown in the checklist. It is null until InitialiseAdditional runs,
        /// so the button handlers and the save step depend on initialisation having happened first.
        /// </summary>
        public ObservableCollection<ISelectionWrapper> GroupSelectionWrappers
        {
            get { return (ObservableCollection<ISelectionWrapper>)GetValue(GroupSelectionWrappersProperty); }
            set { SetValue(GroupSelectionWrappersProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty GroupSelectionWrappersProperty =
            DependencyProperty.Register("GroupSelectionWrappers", typeof(ObservableCollection<ISelectionWrapper>), typeof(DSGroupsOptionEditor));
        #endregion

        #region Private Variables
        /// <summary>
        /// List of SmartGroups and their criteria
        /// </summary>
        IList<ISmartGroup> smartGroups;

        /// <summary>
        /// List of groups from the infomation manager
        /// </summary>
        IList<IGroup> groups;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DSGroupsOptionEditor"/> class.
        /// </summary>
        public DSGroupsOptionEditor()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Overrides the display name of the document editor
        /// </summary>
        /// <value>The display name.</value>
        public override string DisplayName
        {
            get
            {
                return GetTranslation(10003, "Groups");
            }
        }

        public override string GroupDisplayName
        {
            get
            {
                return GetTranslation(99015, "Standard Data Station Options");
            }
        }

        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                return false;
            }
        }

        public override string EditorName
        {
            get
            {
                return "DSGroupsOptionEditor";
            }
        }

        protected override bool UseDefaultEditorSpecificBinding
        {
            get
            {
                return false;
            }
        }


        protected override string TextDBPath
        {
            get
            {
                return "DS6.dat";
            }
        }

        /// <summary>
        /// Additional intialisation
        /// </summary>
        /// <returns></returns>
        protected override bool InitialiseAdditional()
        {
            // The two calls must stay in this order, because PopulateGroupWrappers iterates the
            // groups and smartGroups fields that PopulateAvailableGroups assigns. The base result
            // is returned whatever the population does.
            bool res = base.InitialiseAdditional();
            PopulateAvailableGroups();
            PopulateGroupWrappers();
            return res;
        }

        /// <summary>
        /// Populates the available groups.
        /// </summary>
        private void PopulateAvailableGroups()
        {
            // Both lists are rebuilt from scratch on each call, so repeated initialisation does
            // not accumulate entries.
            PopulateGroupsFromInformationManager();
            PopulateAvailableSmartGroups();
        }

        /// <summary>
        /// Populates the group wrappers.
        /// </summary>
        private void PopulateGroupWrappers()
        {
            ObservableCollection<ISelectionWrapper> groupSelectionWrapperList = new ObservableCollection<ISelectionWrapper>();
            // GetItem is called with false and the null result is handled by AddItem, so on first
            // use both settings items are created. UpdateGroupVisibilitiesForUser later finds
            // them, which lets changes be stored.
            IInformationItem siteLocalisationSmartGroupSettings = Settings_UserGeneral.InformationItem.GetItem("SmartGroupVisibility", "SiteLocalisationSettings", false);
            if (siteLocalisationSmartGroupSettings == null)
            {
                siteLocalisationSmartGroupSettings = InformationManager.AddItem(Settings_UserGeneral.InformationItem, "SmartGroupVisibility", "SiteLocalisationSettings");
            }

            IInformationItem siteLocalisationGroupSettings = Settings_UserGeneral.InformationItem.GetItem("GroupVisibility", "SiteLocalisationSettings", false);
            if (siteLocalisationGroupSettings == null)
            {
                siteLocalisationGroupSettings = InformationManager.AddItem(Settings_UserGeneral.InformationItem, "GroupVisibility", "SiteLocalisationSettings");
            }

            foreach (var group in groups)
            {
                GroupSelectionWrapper groupSelectionWrapper = new GroupSelectionWrapper(group);
                // A Guid with no stored value defaults to true, so a group the user has never
                // toggled shows as checked.
                groupSelectionWrapper.IsSelected = siteLocalisationGroupSettings.GetValueAsBool(group.Guid.ToString(), true);
                groupSelectionWrapperList.Add(groupSelectionWrapper);
            }

            foreach (var smartGroup in smartGroups)
            {
                SmartGroupSelectionWrapper groupSelectionWrapper = new SmartGroupSelectionWrapper(smartGroup);
                groupSelectionWrapper.IsSelected = siteLocalisationSmartGroupSettings.GetValueAsBool(smartGroup.Guid.ToString(), true);
                groupSelectionWrapperList.Add(groupSelectionWrapper);
            }

            // Assigning a new collection replaces the bound one, rather than editing the previous
            // collection in place.
            GroupSelectionWrappers = groupSelectionWrapperList;
        }

        /// <summary>
        /// Populates the available smart groups.
        /// </summary>
        private void PopulateAvailableSmartGroups()
        {
            // Tracks Guids already turned into a SmartGroup, so that several plugins reporting the
            // same Guid merge into one entry.
            HashSet<Guid> usedSmartGroupGuids = new HashSet<Guid>();
            smartGroups = new List<ISmartGroup>();

            IDSPluginAction smartGroupFilterAction = CreatePluginAction("GetSupportedSmartGroups");

            // The broadcast fills smartGroupFilterAction.Response. That response holds
            // "ResponseCount" and entries "Response0" up to "Response{n-1}", one per plugin, and
            // each entry carries "Count" and indexed "SmartGroupGUIDj", name, display name and
            // checker values.
            OnRequestBroadcastToAppInfoPlugins(new DSPluginActionEventArgs(smartGroupFilterAction));

            // If the broadcast as a whole does not succeed, smartGroups stays empty.
            if (smartGroupFilterAction.Response.Result == ActionResult.Success)
            {
                int pluginCount = (int)smartGroupFilterAction.Response.GetResponseDataValue("ResponseCount", 0);
                for (int i = 0; i < pluginCount; i++)
                {
                    IDSPluginActionResponse smartGroupResponse = smartGroupFilterAction.Response.GetResponseDataValue("Response" + i) as IDSPluginActionResponse;

                    // Entries that are missing, of another type or unsuccessful are skipped, and
                    // the remaining plugins are still read.
                    if (smartGroupResponse != null && smartGroupResponse.Result == ActionResult.Success)
                    {
                        int count = (int)smartGroupResponse.GetResponseDataValue("Count", 0);
                        for (int j = 0; j < count; j++)
                        {
                            Guid smartGroupGUID = (Guid)smartGroupResponse.GetResponseDataValue("SmartGroupGUID" + j, Guid.Empty);
                            // Entries without a Guid come back as Guid.Empty from the default and
                            // are ignored.
                            if (smartGroupGUID != Guid.Empty)
                            {
                                if (!usedSmartGroupGuids.Contains(smartGroupGUID))
                                {
                                    ISmartGroup smartGroup = new SmartGroup();
                                    smartGroup.Guid = smartGroupGUID;
                                    // The "as string" conversion turns a non-string value into
                                    // null rather than throwing.
                                    smartGroup.Name = smartGroupResponse.GetResponseDataValue("SmartGroupName" + j, "") as string;
                                    smartGroup.DisplayName = smartGroupResponse.GetResponseDataValue("SmartGroupDisplayName" + j, "") as string;
                                    // A missing checker entry yields null, which is still passed
                                    // to AddChecker.
                                    smartGroup.AddChecker(smartGroupResponse.GetResponseDataValue("SmartGroupContentChecker" + j, null) as ISmartGroupContentChecker);

                                    usedSmartGroupGuids.Add(smartGroupGUID);
                                    smartGroups.Add(smartGroup);
                                }
                                else
                                {
                                    // For a duplicate Guid, the name and display name from the
                                    // first plugin are kept and only the checker is added. For
                                    // example, two plugins reporting the same Guid produce one
                                    // smart group with two checkers.
                                    ISmartGroup existingSmartGroup = smartGroups.FirstOrDefault(x => x.Guid == smartGroupGUID);
                                    if (existingSmartGroup != null)
                                    {
                                        existingSmartGroup.AddChecker(smartGroupResponse.GetResponseDataValue("SmartGroupContentChecker" + j, null) as ISmartGroupContentChecker);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Sorted by DisplayName. OrderBy is stable, so equal names keep the order in which
            // plugins responded.
            smartGroups = new List<ISmartGroup>(smartGroups.OrderBy(x => x.DisplayName));
        }

        /// <summary>
        /// Populates the groups from information manager
        /// </summary>
        private void PopulateGroupsFromInformationManager()
        {
            groups = new List<IGroup>();

            IInformationItem item = GetGroupsRootItem();

            if (item != null)
            {
                item.EnsurePropertiesArePopulated();
                // Each matching child item is converted into a Group through FromInformationItem.
                IList<IInformationItem> groupItems = item.FindMatchingItems(null, "Group", false);
                foreach (IInformationItem groupItem in groupItems)
                {
                    IGroup group = new Group();
                    group.FromInformationItem(groupItem);
                    groups.Add(group);
                }
            }
            // Sorted by ID. If there is no active site or no Groups item, the list is empty rather
            // than null.
            groups = new List<IGroup>(groups.OrderBy(x => x.ID));
        }

        /// <summary>
        /// Gets the groups root item.
        /// </summary>
        /// <returns></returns>
        private IInformationItem GetGroupsRootItem()
        {
            // Returns null when there is no active site or the site has no "Groups" child. The
            // false argument is used for the lookup, matching the other GetItem calls.
            IInformationItem siteItem = GetActiveSiteItem();
            IInformationItem item = null;
            if (siteItem != null)
            {
                item = siteItem.GetItem("Groups", "Groups", false);
            }
            return item;
        }

        public override void HandleSaveComplete()
        {
            // The base save handling runs before the visibility settings are compared and written.
            base.HandleSaveComplete();

            if (UpdateGroupVisibilitiesForUser())
            {
                // The request flag and the local save happen only when at least one selection
                // differs from its stored value. An unchanged save therefore triggers no
                // repopulation.
                BindableItem_ApplicationState.InformationItem.SetValue("RepopulateGroupsRequest", true);
                SaveSettings(SettingSource.Local);
            }
        }

        /// <summary>
        /// Updates the group visibilities for user. Returns true if a change was made and requires a repopulation. 
        /// </summary>
        /// <returns></returns>
        private bool UpdateGroupVisibilitiesForUser()
        {
            bool repopulationRequired = false;
            // These items are looked up but not created. If either is null, changes for that kind
            // of group are skipped without setting repopulationRequired.
            IInformationItem smartGroupSettings = Settings_UserGeneral.InformationItem.GetItem("SmartGroupVisibility", "SiteLocalisationSettings", false);
            IInformationItem groupSettings = Settings_UserGeneral.InformationItem.GetItem("GroupVisibility", "SiteLocalisationSettings", false);

            foreach (var selectionWrapper in GroupSelectionWrappers)
            {
                bool currentSelection = selectionWrapper.IsSelected;
                // The wrapper's concrete type decides which settings item it is checked against.
                // Wrappers of any other type are ignored.
                if (selectionWrapper is GroupSelectionWrapper)
                {
                    if (groupSettings != null)
                    {
                        // The same default of true is used as when loading, so an unstored group
                        // counts as visible. For example, if a never-toggled group is unchecked,
                        // false differs from true, so false is stored and repopulation is flagged.
                        // Checking it again later stores true.
                        bool originalSelection = groupSettings.GetValueAsBool(selectionWrapper.Guid.ToString(), true);
                        if (currentSelection != originalSelection)
                        {
                            repopulationRequired = true;
                            groupSettings.SetValue(selectionWrapper.Guid.ToString(), currentSelection);
                        }
                    }
                }
                else if (selectionWrapper is SmartGroupSelectionWrapper)
                {
                    if (smartGroupSettings != null)
                    {
                        bool originalSelection = smartGroupSettings.GetValueAsBool(selectionWrapper.Guid.ToString(), true);
                        if (currentSelection != originalSelection)
                        {
                            repopulationRequired = true;
                            smartGroupSettings.SetValue(selectionWrapper.Guid.ToString(), currentSelection);
                        }
                    }
                }
            }
            return repopulationRequired;
        }

        /// <summary>
        /// Only the wrappers change here; the new selections are persisted when a save completes.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var selectionWrapper in GroupSelectionWrappers)
            {
                selectionWrapper.IsSelected = true;
            }
        }

        /// <summary>
        /// Like select-all, this only changes the wrappers, and nothing is written to settings
        /// until HandleSaveComplete.
        /// </summary>
        private void btnDeselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var selectionWrapper in GroupSelectionWrappers)
            {
                selectionWrapper.IsSelected = false;
            }
        }
    }
}
