/*
 * Supplies application-level services as a plugin: device-type display names, one smart group,
 * note-category labels on home task-pane items, export and import of note categories, printing
 * through a PrintDS6 helper, and redirection of selected assembly loads to patch folders. Action
 * requests go to the base class first, and this class handles only what the base reports as
 * NotHandled. When initialisation completes, it raises a "RequestPlugins" action to reach the
 * other plugins, lets each register settings under an "UninstalledApplicationSettings" item, and
 * keeps a dictionary of configured apps that no plugin reports as installed. Task-pane updates
 * later read that dictionary, together with category lists that are loaded lazily on first use, to
 * add category labels and "Unavailable Content" entries to job items.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using System.Linq;
using MELTAZA.ELNOREN.Editors;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Printing;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using MELTAZA.ELNOREN.Extensions;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// The PluginIndex metadata value repeats the PluginIndex property below, so a host reading MEF
    /// metadata sees the same ordering value without creating the plugin; keep the two in step when
    /// changing either.
    /// </summary>
    [Export(typeof(IDSPlugin))]
    [ExportMetadata("PluginCategory", "ApplicationInformation")]
    [ExportMetadata("PluginIndex", -10d)]
    public class GeneralApplicationInformationPlugin : ApplicationInformationPlugin
    {
        /// <summary>
        /// Category wrapper lists are null until the first task-pane update that needs them calls
        /// the matching Populate method; after that the same collection is reused by later updates.
        /// </summary>
        protected ObservableCollection<CategoryWrapper> JobNoteCategories { get; set; }
        protected ObservableCollection<CategoryWrapper> DeviceNoteCategories { get; set; }
        protected ObservableCollection<CategoryWrapper> JobTypeCategories { get; set; }

        /// <summary>
        /// Keyed by the AppName setting and filled by GetUninstalledApplicationData; it stays null
        /// if the site settings were unavailable during initialisation, and
        /// AddUninstalledAppTextForContent treats null and empty alike.
        /// </summary>
        protected Dictionary<string, UninstalledAppInfo> UninstalledAppsInfo { get; set; }

        public override double PluginIndex
        {
            get
            {
                return -10;
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Data Station 6 Services";
            }
        }

        /// <summary>
        /// Reports this plugin's own assembly version, not the host executable's version, which
        /// GetAboutPlugins reads from the entry assembly instead.
        /// </summary>
        public override string Version
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public override string VersionMajorMinor
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
            }
        }

        /// <summary>
        /// Returns a bare file name with no folder, so any location is resolved by whoever consumes
        /// TextDBPath.
        /// </summary>
        protected override string TextDBPath
        {
            get
            {
                return TEXT_DB_NAME;
            }
        }
        private const string TEXT_DB_NAME = "DS6.dat";
        protected override bool CheckQuickCreateSupport()
        {
            return false;
        }

        /// <summary>
        /// The base class gets the first chance to handle the action; this plugin's own action
        /// types are examined only when the base reports NotHandled, so a base handler for the same
        /// name would win. Unknown types fall through and the base response comes back as
        /// NotHandled.
        /// </summary>
        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            var response = base.Do(action);
            if (response.Result == ActionResult.NotHandled)
            {
                string actionType = action.ActionType;
                switch (actionType)
                {
                    // The response is left as NotHandled unless the notes print can actually be
                    // prepared, in which case DoPreparePrintReportForNotes sets Success.
                    case "PreparePrintReportForNotes":
                        DoPreparePrintReportForNotes(action, response);
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Response keys for smart groups are indexed by a numeric suffix with a separate Count;
        /// adding a second group means writing the "…1" keys and setting Count to 2. Count is
        /// written after the base call, so any count the base wrote is replaced.
        /// </summary>
        protected override void DoGetSupportedSmartGroups(IDSPluginAction action, IDSPluginActionResponse response)
        {
            base.DoGetSupportedSmartGroups(action, response);
            response.SetResponseDataValue("Count", 1);
            response.SetResponseDataValue("SmartGroupGUID0", new Guid("9BCAD1BA-D2C1-4AD3-8874-D41C75D0846B"));
            response.SetResponseDataValue("SmartGroupName0", "PatientsWithOrderedJobs");
            response.SetResponseDataValue("SmartGroupDisplayName0", GetTranslation(10120, "Patients with Ordered Jobs"));
            response.SetResponseDataValue("SmartGroupContentChecker0", new SentJobsSmartGroupContentChecker());
        }

        /// <summary>
        /// Maps a device type code to its translated long name, passing the code itself as the
        /// fallback text to GetTranslation; for example "AFO" asks for entry 30305 and falls back
        /// to "AFO". Any code not listed returns null rather than the code, so callers must handle
        /// null.
        /// </summary>
        protected override string GetDeviceTypeDisplayName(string deviceType)
        {
            switch (deviceType)
            {
                case "LLProsTP":
                    return GetTranslation(30100, deviceType);

                case "LLProsHD":
                    return GetTranslation(30101, deviceType);
                case "LLProsTF":
                    return GetTranslation(30102, deviceType);
                case "LLProsKD":
                    return GetTranslation(30103, deviceType);
                case "LLProsTT":
                    return GetTranslation(30104, deviceType);
                case "LLProsAD":
                    return GetTranslation(30105, deviceType);
                case "LLProsPF":
                    return GetTranslation(30106, deviceType);
                case "ULProsIST":
                    return GetTranslation(30206, deviceType);
                case "ULProsSD":
                    return GetTranslation(30200, deviceType);
                case "ULProsTH":
                    return GetTranslation(30201, deviceType);
                case "ULProsED":
                    return GetTranslation(30202, deviceType);
                case "ULProsTR":
                    return GetTranslation(30203, deviceType);
                case "ULProsWD":
                    return GetTranslation(30204, deviceType);
                case "ULProsPH":
                    return GetTranslation(30205, deviceType);
                // From here the codes use braced case blocks; the braces only scope each return
                // and do not change behaviour.
                case "HO":
                    {
                        return GetTranslation(30301, deviceType);
                    }
                case "HKAFO":
                    {
                        return GetTranslation(30302, deviceType);
                    }

                case "KO":
                    {
                        return GetTranslation(30303, deviceType);
                    }

                case "KAFO":
                    {
                        return GetTranslation(30304, deviceType);
                    }

                case "AFO":
                    {
                        return GetTranslation(30305, deviceType);
                    }

                case "FO":
                    {
                        return GetTranslation(30306, deviceType);
                    }

                case "CO":
                    {
                        return GetTranslation(30401, deviceType);
                    }

                case "CTLSO":
                    {
                        return GetTranslation(30402, deviceType);
                    }

                case "TLSO":
                    {
                        return GetTranslation(30403, deviceType);
                    }
                case "LSO":
                    {
                        return GetTranslation(30404, deviceType);
                    }
                case "LO":
                    {
                        return GetTranslation(30405, deviceType);
                    }
                case "SIO":
                    {
                        return GetTranslation(30406, deviceType);
                    }
                case "CTO":
                    {
                        return GetTranslation(30407, deviceType);
                    }
            }

            return null;
        }

        /// <summary>
        /// Short names for the "LLPros…" and "ULPros…" codes use translation entries 50 above their
        /// long-name entries (30100 becomes 30150, 30206 becomes 30256), while the remaining codes
        /// reuse the long-name entries, so for those the short and long names are identical.
        /// Unlisted codes again return null.
        /// </summary>
        protected override string GetDeviceTypeShortDisplayName(string deviceType)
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
                // These cases repeat the entry numbers used in GetDeviceTypeDisplayName, so
                // changing one of these translations changes both the short and the long name.
                case "HO":
                    {
                        return GetTranslation(30301, deviceType);
                    }
                case "HKAFO":
                    {
                        return GetTranslation(30302, deviceType);
                    }

                case "KO":
                    {
                        return GetTranslation(30303, deviceType);
                    }

                case "KAFO":
                    {
                        return GetTranslation(30304, deviceType);
                    }

                case "AFO":
                    {
                        return GetTranslation(30305, deviceType);
                    }

                case "FO":
                    {
                        return GetTranslation(30306, deviceType);
                    }

                case "CO":
                    {
                        return GetTranslation(30401, deviceType);
                    }

                case "CTLSO":
                    {
                        return GetTranslation(30402, deviceType);
                    }

                case "TLSO":
                    {
                        return GetTranslation(30403, deviceType);
                    }
                case "LSO":
                    {
                        return GetTranslation(30404, deviceType);
                    }
                case "LO":
                    {
                        return GetTranslation(30405, deviceType);
                    }
                case "SIO":
                    {
                        return GetTranslation(30406, deviceType);
                    }
                case "CTO":
                    {
                        return GetTranslation(30407, deviceType);
                    }
            }

            return null;
        }

        protected override void InitialiseAdditional()
        {
            base.InitialiseAdditional();
        }
        /// <summary>
        /// Uninstalled-app handling runs after the base completes initialisation, because it
        /// depends on InformationManager's site root and on other plugins that can answer the
        /// "RequestPlugins" action.
        /// </summary>
        protected override void DoCompleteInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            base.DoCompleteInitialise(action, response);

            InitialiseHandlingForUninstalledApplications();
        }

        /// <summary>
        /// The order matters: the first step lets plugins create or update their "InstalledApp"
        /// entries under the shared settings root, and the second step reads those entries, so
        /// reversing the calls would miss entries created during this start-up.
        /// </summary>
        private void InitialiseHandlingForUninstalledApplications()
        {
            UpdateInstalledApplicationSettings();

            GetUninstalledApplicationData();
        }

        /// <summary>
        /// Builds the set of app names that any plugin reports as installed, then keeps every
        /// "InstalledApp" setting whose AppName is not in that set. For example, settings for A, B
        /// and C with plugins reporting A and C yield a dictionary holding only B. If the settings
        /// root is missing, the property is left unchanged.
        /// </summary>
        private void GetUninstalledApplicationData()
        {
            if (SiteSettingsRootItem != null)
            {
                var rootSiteSettingsForUninstalledApps = SiteSettingsRootItem.GetItem("UninstalledApplicationSettings", "SiteLocalisationSettings", false);
                if (rootSiteSettingsForUninstalledApps != null)
                {
                    Dictionary<string, UninstalledAppInfo> tempUninstalledAppsInfo = new Dictionary<string, UninstalledAppInfo>();

                    HashSet<string> installedAppNames = new HashSet<string>();
                    // When no plugin list is returned, both loops are skipped and an empty
                    // dictionary is stored below, so no content is flagged as unavailable.
                    var plugins = RequestPlugins();
                    if (plugins != null)
                    {
                        foreach (var plugin in plugins)
                        {
                            // A plugin that does not answer with Success, or that returns
                            // something other than an IList<string>, contributes no names and is
                            // otherwise ignored.
                            var response = plugin.PerformAction("GetInstalledApplicationNames");
                            if (response.Result == ActionResult.Success)
                            {
                                var appNames = response.GetResponseDataValue("InstalledApplicationNames", null) as IList<string>;
                                if (appNames != null)
                                {
                                    foreach (var n in appNames)
                                    {
                                        // Adding to a HashSet collapses names reported by several
                                        // plugins into one entry.
                                        installedAppNames.Add(n);
                                    }
                                }
                            }
                        }

                        foreach (var item in rootSiteSettingsForUninstalledApps)
                        {
                            // Only children of type "InstalledApp" are considered, and entries
                            // with an empty or missing AppName are skipped by the check below.
                            if (item.ItemTypeName == "InstalledApp")
                            {
                                var appName = item.GetValueAsString("AppName");
                                var displayNameForDefaultUninstalledText = item.GetValueAsString("DisplayNameForDefaultUninstalledText");
                                if (!string.IsNullOrEmpty(appName)
                                    && !installedAppNames.Contains(appName))
                                {
                                    var appInfo = new UninstalledAppInfo();
                                    appInfo.AppName = appName;
                                    appInfo.DisplayNameForDefaultUninstalledText = displayNameForDefaultUninstalledText;
                                    // When two settings share an AppName, the first one met keeps
                                    // its display text and later duplicates are dropped.
                                    if (!tempUninstalledAppsInfo.ContainsKey(appName))
                                    {
                                        tempUninstalledAppsInfo.Add(appName, appInfo);
                                    }
                                }
                            }
                        }
                    }

                    // The dictionary is filled in a local variable and assigned only once it is
                    // complete, so the property holds either the previous dictionary or the
                    // finished one.
                    UninstalledAppsInfo = tempUninstalledAppsInfo;

                    OBLogger.WriteOBLog("Uninstalled Apps Detected", string.Join(",", tempUninstalledAppsInfo.Keys));
                }
            }
        }

        /// <summary>
        /// Raises a "RequestPlugins" action through this plugin's own event and reads
        /// action.Response straight afterwards, so a listener has to fill the response during the
        /// event call. The method returns null whenever the result is not Success or the "Plugins"
        /// value is not an IList&lt;IDSPlugin&gt;, and both callers then skip their plugin work.
        /// </summary>
        private IList<IDSPlugin> RequestPlugins()
        {
            IList<IDSPlugin> plugins = null;
            var action = CreateAction("RequestPlugins");
            this.OnActionOccurred(new DSPluginActionEventArgs(action));

            var response = action.Response;
            if (response.Result == ActionResult.Success)
            {
                plugins = response.GetResponseDataValue("Plugins") as IList<IDSPlugin>;
            }
            return plugins;
        }

        /// <summary>
        /// Looked up again on every access rather than cached, with false passed to GetItem; it
        /// returns null when InformationManager or its site root is not available yet.
        /// </summary>
        public IInformationItem SiteSettingsRootItem
        {
            get
            {
                if (InformationManager != null
                    && InformationManager.SiteRootItem != null)
                {
                    return InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                }
                return null;
            }
        }



        /// <summary>
        /// Makes sure the "UninstalledApplicationSettings" item exists under the site settings,
        /// then sends every plugin an "InitialiseHandlingIfApplicationUninstalled" action carrying
        /// that item's Guid so each plugin can add or update its own entries. Plugins report what
        /// they did through the "SettingsCreated" and "SettingsChanged" flags, and the root is
        /// saved once at the end if any plugin reported either.
        /// </summary>
        private void UpdateInstalledApplicationSettings()
        {
            bool rootItemChanged = false;
            if (SiteSettingsRootItem != null)
            {
                var rootSiteSettingsForUninstalledApps = SiteSettingsRootItem.GetItem("UninstalledApplicationSettings", "SiteLocalisationSettings", false);
                if (rootSiteSettingsForUninstalledApps == null)
                {
                    // A root created here is saved below only when some plugin reports created or
                    // changed settings.
                    rootSiteSettingsForUninstalledApps = InformationManager.AddItem(SiteSettingsRootItem,
                        "UninstalledApplicationSettings", "SiteLocalisationSettings");
                }
                if (rootSiteSettingsForUninstalledApps != null)
                {
                    var plugins = RequestPlugins();
                    if (plugins != null)
                    {
                        foreach (var p in plugins)
                        {
                            var action = p.CreateAction("InitialiseHandlingIfApplicationUninstalled");
                            // The root is handed over by Guid rather than as an object, so each
                            // plugin resolves the item itself.
                            action.SetActionDataValue("UninstalledAppsRootSettingsGuid", rootSiteSettingsForUninstalledApps.Guid);
                            var response = p.PerformAction(action);
                            if (response.Result == ActionResult.Success)
                            {
                                // The value has to be a boxed bool or absent (absent gives the
                                // false default); the unboxing cast accepts no other type.
                                bool settingsCreated = (bool)response.GetResponseDataValue("SettingsCreated", false);
                                bool settingsChanged = (bool)response.GetResponseDataValue("SettingsChanged", false);

                                // The flag accumulates across plugins with |=, so a change
                                // reported by any single plugin is enough to trigger the save.
                                rootItemChanged |= settingsCreated || settingsChanged;

                                if (settingsCreated || settingsChanged)
                                {
                                    OBLogger.WriteOBLog("Uninstalled Application Handling", "Settings changed for: " + p + " - created: " + settingsCreated + " - changed: " + settingsChanged);
                                }
                            }
                        }
                    }

                    if (rootItemChanged)
                    {
                        OBLogger.WriteOBLog("Uninstalled Application Handling", "Saving changes");
                        this.RequestSaveInformationItem(rootSiteSettingsForUninstalledApps, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// "ExportItems" must be present as an IList&lt;IInformationItem&gt;, since it is iterated
        /// without a null check. The response is set to Success once the loop finishes, whether or
        /// not any metadata was added.
        /// </summary>
        protected override void DoUpdateMetaDataForExportItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            var exportItems = action.GetActionDataValue("ExportItems") as IList<IInformationItem>;
            var metaDataRootItem = action.GetActionDataValue("MetaDataRootItem") as IInformationItem;
            var isOrder = (bool)action.GetActionDataValue("IsOrder", false);

            foreach (var exportItem in exportItems)
            {
                UpdateMetaDataForExportItem(exportItem, metaDataRootItem, isOrder);
            }
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Note categories are attached to the metadata only for non-order exports; for orders
        /// nothing is written.
        /// </summary>
        private void UpdateMetaDataForExportItem(IInformationItem exportItem, IInformationItem metaDataRootItem, bool isOrder)
        {
            if (!isOrder)
            {
                UpdateMetaDataForAllExportItemsNotes(isOrder, exportItem, metaDataRootItem);
            }
        }

        /// <summary>
        /// Gathers every note anywhere below the export item (recursive search), plus the notes
        /// directly under each ancestor up to the root. For an item under parent P under root R,
        /// the list holds all notes nested in the item, the immediate notes of P and the immediate
        /// notes of R.
        /// </summary>
        private void UpdateMetaDataForAllExportItemsNotes(bool isOrder, IInformationItem exportItem, IInformationItem metaDataRootItem)
        {
            var noteItems = new List<IInformationItem>();
            var notesForExportItem = exportItem.FindMatchingItems(null, "Note", true);
            noteItems.AddRange(notesForExportItem);
            var itemParent = exportItem.Parent;
            while (itemParent != null)
            {
                var notesForParent = itemParent.FindMatchingItems(null, "Note", false);
                noteItems.AddRange(notesForParent);
                itemParent = itemParent.Parent;
            }
            UpdateMetaDataForExportItemNotes(noteItems, metaDataRootItem, isOrder);
        }
        /// <summary>
        /// Reduces the notes to their distinct non-empty category Guids, finds each category in the
        /// site category settings, and adds a deep-cloned copy under a "Categories" container in
        /// the metadata root, creating the container if needed. Categories that are not found in
        /// site settings are left out without a log entry.
        /// </summary>
        private void UpdateMetaDataForExportItemNotes(List<IInformationItem> noteItems, IInformationItem metaDataRootItem, bool isOrder)
        {
            if (!isOrder)
            {
                HashSet<Guid> notesCategories = new HashSet<Guid>();
                // Each path segment is written as type:ID, matching the GetItem(ID, type) calls
                // used elsewhere in this class; the final segment is the container whose child
                // groups FindCategoryItem scans.
                var categoriesSiteSettingRootItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories", false);
                if (categoriesSiteSettingRootItem != null)
                {
                    foreach (var noteItem in noteItems)
                    {
                        var noteContent = noteItem.GetItem("Content", "NoteContent", false);
                        if (noteContent != null)
                        {
                            // Notes without a category property, or with an empty Guid, are left
                            // out, and the HashSet gives one entry per category per call no matter
                            // how many notes share it.
                            var noteCategoryGuid = noteContent.GetValueAsGuid("Category", Guid.Empty);
                            if (noteCategoryGuid != Guid.Empty)
                            {
                                notesCategories.Add(noteCategoryGuid);
                            }
                        }
                    }

                    var metaDataCategoriesRootItem = metaDataRootItem.GetItem("Categories", "Categories", false);
                    if (metaDataCategoriesRootItem == null)
                    {
                        metaDataCategoriesRootItem = InformationManager.CreateNewItem("Categories",
                            "Categories");
                        metaDataRootItem.AddItem(metaDataCategoriesRootItem);
                    }

                    foreach (var notesCategoryGuid in notesCategories)
                    {
                        var category = FindCategoryItem(categoriesSiteSettingRootItem, notesCategoryGuid);
                        if (category != null)
                        {
                            IInformationItem clonedCategory = category.Clone(false, false, deepCloneProperties: true) as IInformationItem;
                            // Records the ID of the group the category came from in "CategoryType"
                            // on the copy; DoImportMetaData uses that value to find the matching
                            // group on the target and removes it again before adding the category.
                            clonedCategory.SetValue("CategoryType", category.Parent.ID);
                            metaDataCategoriesRootItem.AddItem(clonedCategory);
                            OBLogger.WriteOBLog("Category Cloned for Export", clonedCategory.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches each direct child group of type "Categories" in order and returns the first
        /// direct child whose "CategoryGUID" equals the target. A child without that property is
        /// compared by its own item Guid instead, because the item's Guid is the default argument.
        /// The method returns null when no group contains a match.
        /// </summary>
        private IInformationItem FindCategoryItem(IInformationItem categoriesSiteSettingRootItem, Guid categoryGuid)
        {
            IInformationItem foundCategory = null;
            foreach (var categorySettingsGroup in categoriesSiteSettingRootItem)
            {
                if (categorySettingsGroup.ItemType.Name == "Categories")
                {
                    foundCategory = categorySettingsGroup.FirstOrDefault(x => x.GetValueAsGuid("CategoryGUID", x.Guid) == categoryGuid);
                    if (foundCategory != null)
                    {
                        break;
                    }
                }
            }
            return foundCategory;
        }

        /// <summary>
        /// Imports each "Category" item carried in the metadata into the site category settings
        /// unless a category with the same Guid already exists there. New categories go under the
        /// group named by their "CategoryType", are flagged as imported and not selectable, and are
        /// saved one by one. A missing target group is logged as critical and that category is
        /// skipped; the response is still set to Success on every path that completes.
        /// </summary>
        protected override void DoImportMetaData(IDSPluginAction action, IDSPluginActionResponse response)
        {
            var metaDataRootItem = action.GetActionDataValue("MetaDataRootItem") as IInformationItem;
            if (metaDataRootItem != null)
            {

                var categoriesRootForMetaData = metaDataRootItem.GetItem("Categories", "Categories", false);
                if (categoriesRootForMetaData != null)
                {
                    var categorySettingsRootItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories", false);
                    if (categorySettingsRootItem != null)
                    {
                        foreach (var metaDataCategoryItem in categoriesRootForMetaData)
                        {
                            if (metaDataCategoryItem.ItemType.Name == "Category")
                            {
                                // A metadata category without an explicit "CategoryGUID" property
                                // yields Guid.Empty here and is skipped, even though
                                // FindCategoryItem would fall back to the item Guid.
                                var categoryGuid = metaDataCategoryItem.GetValueAsGuid("CategoryGUID", Guid.Empty);
                                if (categoryGuid != Guid.Empty)
                                {
                                    var existingCategory = FindCategoryItem(categorySettingsRootItem, categoryGuid);
                                    if (existingCategory != null)
                                    {
                                        OBLogger.WriteOBLog("Import Category", "Category import not necessary, already exists in target: " + metaDataCategoryItem);
                                    }
                                    else
                                    {
                                        OBLogger.WriteOBLog("Import Category", "Category to import: " + metaDataCategoryItem);
                                        var categoryTypeString = metaDataCategoryItem.GetValueAsString("CategoryType");
                                        if (!string.IsNullOrEmpty(categoryTypeString))
                                        {
                                            // The group is looked up by the ID recorded at export,
                                            // so the target site must have a group with the same
                                            // ID (for example "Job Notes") or the import of that
                                            // category fails.
                                            IInformationItem targetCategoryType = categorySettingsRootItem.GetItem(categoryTypeString, "Categories", false);
                                            if (targetCategoryType != null)
                                            {
                                                var newCategoryItem = metaDataCategoryItem.Clone(false, false, deepCloneProperties: true) as IInformationItem;
                                                // "CategoryType" is needed only to carry the group
                                                // through export; it is removed so it is not stored
                                                // with the site setting.
                                                newCategoryItem.Properties.Remove("CategoryType");
                                                newCategoryItem.SetValue("ImportedCategory", true);
                                                newCategoryItem.SetValue("AllowSelection", false);
                                                InformationManager.AddItem(targetCategoryType, newCategoryItem);
                                                OBLogger.WriteOBLog("Import Category", "Category imported as: " + newCategoryItem);
                                                this.RequestSaveInformationItem(newCategoryItem, false, true);
                                            }
                                            else
                                            {
                                                OBLogger.WriteOBLog("Import Category Failed", "Target Category type does not exist (" + categoryTypeString + ") - Could not import category: " + metaDataCategoryItem, TraceEventType.Critical);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// When the job's row is inside a selected group, rebuilds the row's tasks: a job-type
        /// label, a label for the category of the most recent note, and one entry per unavailable
        /// content type. The base result is returned unchanged whatever this method adds.
        /// </summary>
        protected override ActionResult UpdateHomeItemTasksForJob(IInformationItem jobInformationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem)
        {
            var result = base.UpdateHomeItemTasksForJob(jobInformationItem, context, taskPaneTargetGroupItem, targetViewableItem);

            // Selection is read from the grandparent of the viewable item; if either the parent or
            // the grandparent is missing, the job counts as unselected and its tasks are left as
            // they are.
            bool isJobSelected = false;
            if (targetViewableItem != null)
            {
                var parent = targetViewableItem.ParentItem;
                if (parent != null)
                {
                    var category = parent.ParentItem;
                    if (category != null)
                    {
                        isJobSelected = category.IsSelected;
                    }
                }
            }

            if (isJobSelected)
            {

                if (JobTypeCategories == null)
                {
                    PopulateJobTypeCategories();
                }

                // Clear runs after the base call, so any tasks the base put on this item are
                // removed, and each Add method below starts with no existing task or label to
                // reuse.
                targetViewableItem.Tasks.Clear();

                Guid jobTypeCategory = GetJobTypeCategoryGuid(jobInformationItem);
                // The returned task is not used further here; null simply means the job has no job
                // type or an unknown one, and then no label is shown.
                var jobTypeCategoryTask = AddJobTypeCategoryViewableItemTask(targetViewableItem, jobTypeCategory, JobTypeCategories);

                if (JobNoteCategories == null)
                {
                    PopulateJobNoteCategories();
                }
                Guid mostRecentNoteCategory = GetMostRecentNoteCategoryGuid(jobInformationItem, targetViewableItem);
                AddNoteCategoryViewableItemTask(targetViewableItem, mostRecentNoteCategory, JobNoteCategories);

                AddUninstalledAppTextForContent(jobInformationItem, targetViewableItem);
            }
            return result;
        }

        /// <summary>
        /// For each content definition directly under the job, takes the owning app name and adds
        /// one "Unavailable Content" task per app found in UninstalledAppsInfo. Both the local set
        /// and the GetTask check stop a second task for the same app, which matters because several
        /// content definitions can share an app name.
        /// </summary>
        private void AddUninstalledAppTextForContent(IInformationItem jobInformationItem, IViewableItem targetViewableItem)
        {
            HashSet<string> addedUninstalledApps = new HashSet<string>();
            if (targetViewableItem != null)
            {
                if (UninstalledAppsInfo != null && UninstalledAppsInfo.Count > 0)
                {
                    var contentDefinitionItems = jobInformationItem.FindMatchingItems(null, "ContentDefinition", false);
                    foreach (var contentDefinition in contentDefinitionItems)
                    {
                        var appName = contentDefinition.GetValueAsString("AppName");
                        if (appName == "LegacyApp")
                        {
                            // Legacy content uses its device type as the app name with every
                            // "DS5_" removed, so "DS5_Scanner" is looked up as "Scanner".
                            appName = contentDefinition.GetValueAsString("LegacyDeviceType", "").Replace("DS5_", "");
                        }

                        //multiple Content Definitions (one per photo when true 3D is implemented) are grouped, so they won't all have unique AppName keys
                        if (!string.IsNullOrEmpty(appName) && !addedUninstalledApps.Contains(appName))
                        {
                            UninstalledAppInfo appInfo = null;
                            UninstalledAppsInfo.TryGetValue(appName, out appInfo);
                            if (appInfo != null)
                            {
                                if (targetViewableItem.GetTask("UninstalledContent-" + appName) == null)
                                {
                                    // The placeholder is replaced by the configured display text,
                                    // so "Unavailable Content (%ContentType%)" with "Scanner"
                                    // becomes "Unavailable Content (Scanner)"; a null display text
                                    // removes the placeholder, and a translation without it is
                                    // left unchanged.
                                    var text = GetTranslation(32000, "Unavailable Content (%ContentType%)");
                                    text = text.Replace("%ContentType%", appInfo.DisplayNameForDefaultUninstalledText);
                                    // The task key embeds the app name, which is what the GetTask
                                    // check above uses to detect an entry that is already present.
                                    var task = targetViewableItem.AddTask("UninstalledContent-" + appName, text);
                                    task.TooltipText = GetTranslation(32001, "Please ensure the appropriate application is installed to view this content.");
                                    addedUninstalledApps.Add(appName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the job version, this neither checks selection nor clears tasks; it only adds or
        /// refreshes the note-category label using the device note categories, and returns the base
        /// result.
        /// </summary>
        protected override ActionResult UpdateHomeItemTasksForDevice(IInformationItem deviceInformationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem)
        {
            var result = base.UpdateHomeItemTasksForDevice(deviceInformationItem, context, taskPaneTargetGroupItem, targetViewableItem);

            if (DeviceNoteCategories == null)
            {
                PopulateDeviceNoteCategories();
            }
            Guid mostRecentNoteCategory = GetMostRecentNoteCategoryGuid(deviceInformationItem, targetViewableItem);
            AddNoteCategoryViewableItemTask(targetViewableItem, mostRecentNoteCategory, DeviceNoteCategories);
            return result;
        }

        /// <summary>
        /// Returns Guid.Empty for a null job or a job without a "JobType" value, and
        /// AddJobTypeCategoryViewableItemTask then adds nothing.
        /// </summary>
        private Guid GetJobTypeCategoryGuid(IInformationItem jobInformationItem)
        {
            Guid jobTypeCategory = Guid.Empty;
            if (jobInformationItem != null)
            {
                jobTypeCategory = jobInformationItem.GetValueAsGuid("JobType", Guid.Empty);
            }
            return jobTypeCategory;
        }

        /// <summary>
        /// Picks the category of the latest non-deleted note directly under the item, dating each
        /// note by its content's "ActivityDate" and falling back to "InitialCreationDate". The
        /// comparison is strict, so on equal dates the note seen first wins, and notes without a
        /// category are never chosen and never replace an earlier pick. For example, notes dated
        /// t=5 with category X, t=9 without a category, and t=7 with category Y yield Y.
        /// </summary>
        private Guid GetMostRecentNoteCategoryGuid(IInformationItem informationItem, IViewableItem targetViewableItem)
        {
            Guid mostRecentNoteCategory = Guid.Empty;
            if (informationItem != null && targetViewableItem != null)
            {
                var noteItems = informationItem.FindMatchingItems(null, "Note", false);
                DateTime mostRecentDate = DateTime.MinValue;
                foreach (var noteItem in noteItems)
                {
                    bool isDeleted = noteItem.GetValueAsBool("IsDeleted", false);
                    if (!isDeleted)
                    {
                        // The unboxing casts require the stored values to be DateTime; a note with
                        // neither date ends at DateTime.MinValue and is excluded by the check
                        // below.
                        DateTime initialCreationDate = (DateTime)noteItem.GetValue("InitialCreationDate", DateTime.MinValue);
                        DateTime thisNoteMostRecentDate = initialCreationDate;

                        var noteContent = noteItem.GetItem("Content", "NoteContent", false);
                        if (noteContent != null)
                        {
                            thisNoteMostRecentDate = (DateTime)noteContent.GetValue("ActivityDate", initialCreationDate);
                        }

                        if (thisNoteMostRecentDate != DateTime.MinValue && thisNoteMostRecentDate > mostRecentDate)
                        {
                            var noteContentPropertiesItem = noteItem.GetItem("Content", "NoteContent", false);
                            if (noteContentPropertiesItem != null)
                            {
                                Guid noteCategoryGuid = noteContentPropertiesItem.GetValueAsGuid("Category", Guid.Empty);
                                if (noteCategoryGuid != Guid.Empty)
                                {
                                    mostRecentNoteCategory = noteCategoryGuid;
                                    mostRecentDate = thisNoteMostRecentDate;
                                }
                            }
                        }
                    }
                }
            }
            return mostRecentNoteCategory;
        }


        /// <summary>
        /// Shows the job's type as a templated Label on a "JobTypeCategory" task, reusing an
        /// existing task and label when present. Nothing is added when the Guid is empty or not
        /// among the loaded job-type categories, and null is returned in that case. Because it
        /// creates WPF controls, it has to run on the UI thread.
        /// </summary>
        private IViewableItemTask AddJobTypeCategoryViewableItemTask(IViewableItem targetViewableItem, Guid jobTypeCategoryGuid, ObservableCollection<CategoryWrapper> categoryWrappers)
        {
            IViewableItemTask categoryTask = null;
            if (targetViewableItem != null && jobTypeCategoryGuid != Guid.Empty)
            {
                var categoryWrapper = categoryWrappers.FirstOrDefault(x => x.Guid == jobTypeCategoryGuid);
                if (categoryWrapper != null)
                {
                    categoryTask = targetViewableItem.GetTask("JobTypeCategory");
                    if (categoryTask == null)
                    {
                        categoryTask = targetViewableItem.AddTask("JobTypeCategory", null);
                    }
                    Label noteCategoryLabel = categoryTask.ExplicitDisplayContent as Label;
                    if (noteCategoryLabel == null)
                    {
                        noteCategoryLabel = new Label();
                        System.Windows.ResourceDictionary _template = new System.Windows.ResourceDictionary();
                        // A relative pack URI loads the shared resource dictionary from that
                        // assembly; FindResource then throws if the "jobTypeCategoryItemTemplate"
                        // key is not defined in it.
                        _template.Source = new System.Uri("/OBControlResources;Component/CategoryResources.xaml", System.UriKind.Relative);
                        noteCategoryLabel.Resources.MergedDictionaries.Add(_template);
                        noteCategoryLabel.ContentTemplate = (DataTemplate)noteCategoryLabel.FindResource("jobTypeCategoryItemTemplate");
                        noteCategoryLabel.Padding = new Thickness(0, 0, 0, 2);
                    }
                    // The wrapper becomes the Label's content, so its display comes from the data
                    // template rather than from text set here.
                    noteCategoryLabel.Content = categoryWrapper;
                    categoryTask.ExplicitDisplayContent = noteCategoryLabel;
                }
            }

            return categoryTask;
        }

        /// <summary>
        /// Shows the latest note category as a templated Label on an "ItemCategory" task.
        /// targetViewableItem is not null-checked here, but both callers get Guid.Empty from
        /// GetMostRecentNoteCategoryGuid when it is null, so the body is not reached in that case.
        /// </summary>
        private IViewableItemTask AddNoteCategoryViewableItemTask(IViewableItem targetViewableItem, Guid mostRecentNoteCategoryGuid, ObservableCollection<CategoryWrapper> categoryWrappers)
        {
            IViewableItemTask categoryTask = null;
            if (mostRecentNoteCategoryGuid != Guid.Empty)
            {
                var categoryWrapper = categoryWrappers.FirstOrDefault(x => x.Guid == mostRecentNoteCategoryGuid);
                if (categoryWrapper != null)
                {
                    var noteCategory = InformationManager.GetItem(mostRecentNoteCategoryGuid);

                    categoryTask = targetViewableItem.GetTask("ItemCategory");
                    if (categoryTask == null)
                    {
                        categoryTask = targetViewableItem.AddTask("ItemCategory", null);
                    }
                    Label noteCategoryLabel = categoryTask.ExplicitDisplayContent as Label;
                    if (noteCategoryLabel == null)
                    {
                        noteCategoryLabel = new Label();
                        System.Windows.ResourceDictionary _template = new System.Windows.ResourceDictionary();
                        _template.Source = new System.Uri("/OBControlResources;Component/CategoryResources.xaml", System.UriKind.Relative);
                        noteCategoryLabel.Resources.MergedDictionaries.Add(_template);
                        // This template key differs from the job-type label's, and the same
                        // resource dictionary is loaded anew for each new label.
                        noteCategoryLabel.ContentTemplate = (DataTemplate)noteCategoryLabel.FindResource("categoryItemTemplate");
                        noteCategoryLabel.Padding = new Thickness(0, 0, 0, 2);
                        // The handler and the Tag are set only when a label is created, so a
                        // reused label keeps one handler and the Tag it was given at creation.
                        noteCategoryLabel.MouseDoubleClick += lblCategory_MouseDoubleClick;
                        noteCategoryLabel.Tag = targetViewableItem.InformationItem;
                    }
                    noteCategoryLabel.Content = categoryWrapper;
                    categoryTask.ExplicitDisplayContent = noteCategoryLabel;
                }
            }

            return categoryTask;
        }

        /// <summary>
        /// A double-click on a category label opens the notes view for the item stored in the
        /// label's Tag; labels without an item Tag do nothing.
        /// </summary>
        void lblCategory_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Label category = sender as Label;
            if (category != null)
            {
                IInformationItem informationItem = category.Tag as IInformationItem;
                if (informationItem != null)
                {
                    RequestNotesView(informationItem.Guid, Guid.Empty);
                }
            }
        }


        /// <summary>
        /// The collection is assigned before the lookup, so when the "Job Notes" group is missing
        /// the list stays empty but non-null, and the null check at the call site does not try
        /// again. Only children of type "Category" are wrapped, each with the Language current at
        /// that moment.
        /// </summary>
        private void PopulateJobNoteCategories()
        {
            JobNoteCategories = new ObservableCollection<CategoryWrapper>();
            var jobTypesCategorySettingRootItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Job Notes", false);
            if (jobTypesCategorySettingRootItem != null)
            {
                foreach (var categoryItem in jobTypesCategorySettingRootItem.SubItems.Values)
                {
                    if (categoryItem.ItemType.Name == "Category")
                    {
                        var categoryWrapper = new CategoryWrapper(categoryItem, this.Language);
                        JobNoteCategories.Add(categoryWrapper);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as PopulateJobNoteCategories for the "Job Types" group; a missing group
        /// leaves an empty list that is not rebuilt.
        /// </summary>
        private void PopulateJobTypeCategories()
        {
            JobTypeCategories = new ObservableCollection<CategoryWrapper>();
            var jobTypesCategorySettingRootItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Job Types", false);
            if (jobTypesCategorySettingRootItem != null)
            {
                foreach (var categoryItem in jobTypesCategorySettingRootItem.SubItems.Values)
                {
                    if (categoryItem.ItemType.Name == "Category")
                    {
                        var categoryWrapper = new CategoryWrapper(categoryItem, this.Language);
                        JobTypeCategories.Add(categoryWrapper);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for the "Device Notes" group, used only by UpdateHomeItemTasksForDevice.
        /// </summary>
        private void PopulateDeviceNoteCategories()
        {
            DeviceNoteCategories = new ObservableCollection<CategoryWrapper>();
            var deviceNotesCategorySettingRootItem = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Device Notes", false);
            if (deviceNotesCategorySettingRootItem != null)
            {
                foreach (var categoryItem in deviceNotesCategorySettingRootItem.SubItems.Values)
                {
                    if (categoryItem.ItemType.Name == "Category")
                    {
                        var categoryWrapper = new CategoryWrapper(categoryItem, this.Language);
                        DeviceNoteCategories.Add(categoryWrapper);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the item type names this class passes to GetItem, FindMatchingItems and
        /// GetItemByPath, each with its fixed Guid. The registrations happen whatever the base
        /// returned, and the base result is passed back unchanged.
        /// </summary>
        protected override bool InitialiseInformationItemTypes()
        {
            var result = base.InitialiseInformationItemTypes();

            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("EE3D9813-FC22-4B36-8CBC-936940A33CB0"), "Note");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("04BAA305-BC71-44D1-A6D8-564BB6D02363"), "NoteContent");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("DB31EE74-B9FA-46F4-ADF2-8E43973FEF28"), "SiteLocalisationSettings");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("16ED3D76-F5F4-40EF-9B0C-5BE4EDB85CA5"), "Categories");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("BAFEF51D-A5B4-4E34-A49D-1FBDCC641A60"), "Category");
            return result;
        }

        /// <summary>
        /// Appends an about plugin that displays the host's entry-assembly version. A new about
        /// plugin is created on every call and added to the list the base returns.
        /// </summary>
        protected override IList<IDSPlugin> GetAboutPlugins(bool forceReload = false)
        {
            IList<IDSPlugin> aboutPlugins = base.GetAboutPlugins(false);

            var aboutPlugin = new MELTAZA.ELNOREN.Editors.DSAboutPlugin();
            var action = aboutPlugin.CreateAction("SetVersionToDisplay");
            action.SetActionDataValue("AppVersion", System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            aboutPlugin.PerformAction(action);

            aboutPlugins.Add(aboutPlugin);

            return aboutPlugins;
        }

        /// <summary>
        /// Starts from the base resolution and, for listed assembly names at exact four-part
        /// versions, replaces it with a file loaded from a named subfolder beside this plugin's
        /// assembly. For example, a request for OBCLCommon at 1.12.4447.24212 loads
        /// OBCL_Patch_9\OBCLCommon.dll. Any other name or version keeps the base result.
        /// </summary>
        protected override Assembly AssemblyResolve(string targetAssemblyName, Assembly requestingAssembly)
        {
            var assembly = base.AssemblyResolve(targetAssemblyName, requestingAssembly);

            // The display name is parsed here; a name without a version gives a null Version,
            // which matches none of the comparisons below, so the base result is kept.
            var assemblyName = new AssemblyName(targetAssemblyName);

            switch (assemblyName.Name)
            {
                case "OBCLCommon":
                    // Version equality compares all four parts, so a request that differs only in
                    // revision is not redirected.
                    if (assemblyName.Version == new Version(1, 14, 5400, 23375) || assemblyName.Version == new Version(1, 14, 5609, 22149) || assemblyName.Version == new Version(1, 14, 5683, 17683))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_1", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 3922, 26419))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_3", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 0, 0))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_4", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 16, 6618, 23266) || assemblyName.Version == new Version(1, 16, 6886, 16012) || assemblyName.Version == new Version(1, 16, 6620, 23047) || assemblyName.Version == new Version(1, 16, 6813, 19578))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_6", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 5382, 15102))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_7", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 4447, 24212))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLCommon.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 5084, 14345))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLCommon.dll");

                    }
                    else if (assemblyName.Version == new Version(1, 12, 4272, 25025))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_10", "OBCLCommon.dll");

                    }


                    break;
                case "OBCLMain":
                    if (assemblyName.Version == new Version(1, 14, 5400, 23377) || assemblyName.Version == new Version(1, 14, 5609, 22150) || assemblyName.Version == new Version(1, 14, 5683, 17696))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_1", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 3922, 26420))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_3", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 0, 0))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_4", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 16, 6618, 23267) || assemblyName.Version == new Version(1, 16, 6886, 16013) || assemblyName.Version == new Version(1, 16, 6620, 23048) || assemblyName.Version == new Version(1, 16, 6813, 19579))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_6", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 5382, 15105))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_7", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 4447, 24213))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLMain.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 5084, 14347))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLMain.dll");

                    }
                    else if (assemblyName.Version == new Version(1, 12, 4272, 25027))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_10", "OBCLMain.dll");

                    }


                    break;
                case "OBCLCommPort":
                    if (assemblyName.Version == new Version(1, 14, 5400, 23377) || assemblyName.Version == new Version(1, 14, 5609, 22149) || assemblyName.Version == new Version(1, 14, 5683, 17695))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_1", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 3922, 26420))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_3", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 0, 0))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_4", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 16, 6618, 23266) || assemblyName.Version == new Version(1, 16, 6886, 16012) || assemblyName.Version == new Version(1, 16, 6620, 23047) || assemblyName.Version == new Version(1, 16, 6813, 19579))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_6", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 5382, 15105))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_7", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 4447, 24213))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLCommPort.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 5084, 14346))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLCommPort.dll");

                    }
                    else if (assemblyName.Version == new Version(1, 12, 4272, 25026))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_10", "OBCLCommPort.dll");
                    }
                    break;
                case "OBCLDeviceRemoting":
                    if (assemblyName.Version == new Version(1, 14, 5400, 23376) || assemblyName.Version == new Version(1, 14, 5609, 22149) || assemblyName.Version == new Version(1, 14, 5683, 17694))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_1", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 3922, 26419))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_3", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 0, 0))
                    {
                        assembly = GetAssemblyOBCLCommon64BitPatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_4", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 16, 6618, 23266) || assemblyName.Version == new Version(1, 16, 6886, 16012) || assemblyName.Version == new Version(1, 16, 6620, 23047) || assemblyName.Version == new Version(1, 16, 6813, 19578))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_6", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 14, 5382, 15105))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_7", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 4447, 24213))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLDeviceRemoting.dll");
                    }
                    else if (assemblyName.Version == new Version(1, 12, 5084, 14346))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_9", "OBCLDeviceRemoting.dll");

                    }
                    else if (assemblyName.Version == new Version(1, 12, 4272, 25026))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_10", "OBCLDeviceRemoting.dll");
                    }
                    break;
                case "MelriRexCommon":
                    if (assemblyName.Version == new Version(1, 10, 0, 0) || assemblyName.Version == new Version(1, 10, 3757, 15948))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_8", "MelriRexCommon.dll");
                    }
                    break;
                case "MelriRex":
                    if (assemblyName.Version == new Version(1, 10, 0, 0) || assemblyName.Version == new Version(1, 10, 3757, 15950) || assemblyName.Version == new Version(1, 10, 5176, 28214) || assemblyName.Version == new Version(1, 10, 5176, 28501))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_8", "MelriRex.dll");
                    }
                    break;
                case "OBCommPort":
                    if (assemblyName.Version == new Version(1, 10, 0, 0) || assemblyName.Version == new Version(1, 10, 3757, 15949))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_8", "OBCommPort.dll");
                    }
                    break;
                case "VelnoRo":
                    if (assemblyName.Version == new Version(1, 10, 0, 0) || assemblyName.Version == new Version(1, 10, 3757, 15949))
                    {
                        assembly = GetAssemblyOBCLCommonFirmwarePatch(targetAssemblyName, requestingAssembly, assembly, "OBCL_Patch_8", "VelnoRo.dll");
                    }
                    break;

            }

            return assembly;
        }

        /// <summary>
        /// Assembly.LoadFile loads exactly the combined path and throws if the file is missing, so
        /// a listed version without its patch file fails the resolve instead of falling back to the
        /// base result.
        /// </summary>
        private Assembly GetAssemblyOBCLCommon64BitPatch(string targetAssemblyName, Assembly requestingAssembly, Assembly resolvedAssembly, string dirName, string dllName)
        {
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            folder = Path.Combine(folder, dirName, dllName);
            OBLogger.WriteOBLog("Assembly Resolve", "Explicit handling for " + targetAssemblyName + " -- 64-bit fix -- loading from: " + folder);
            return Assembly.LoadFile(folder);
        }

        /// <summary>
        /// Does the same work as GetAssemblyOBCLCommon64BitPatch apart from the log text, so
        /// choosing between the two helpers changes only what is logged, not which file is loaded.
        /// </summary>
        private Assembly GetAssemblyOBCLCommonFirmwarePatch(string targetAssemblyName, Assembly requestingAssembly, Assembly resolvedAssembly, string dirName, string dllName)
        {
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            folder = Path.Combine(folder, dirName, dllName);
            OBLogger.WriteOBLog("Assembly Resolve", "Explicit handling for " + targetAssemblyName + " -- Firmware fix -- loading from: " + folder);
            return Assembly.LoadFile(folder);
        }

        /// <summary>
        /// Builds a short-lived PrintDS6 for the check and forwards the actions it raises to this
        /// plugin's listeners while the check runs; the handler is removed once the answer is
        /// known.
        /// </summary>
        protected override bool CheckCanPrint(IOBPrintReport printReport)
        {
            PrintDS6 print = new PrintDS6(printReport);
            print.ActionOccurred += this.printDS6_ActionOccurred;
            print.InformationManager = this.InformationManager;
            print.Language = this.Language;

            bool result = print.CheckCanPrint();
            print.ActionOccurred -= this.printDS6_ActionOccurred;
            return result;
        }

        /// <summary>
        /// Re-raises the helper's own action object through this plugin, so a listener that fills
        /// its response is seen by the print helper that is waiting on it.
        /// </summary>
        protected virtual void printDS6_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            this.OnActionOccurred(new DSPluginActionEventArgs(e.Action));
        }


        /// <summary>
        /// The base report preparation runs first; this plugin's content is added only when the
        /// helper reports that it can print.
        /// </summary>
        protected override void PreparePrintReport(IOBPrintReport printReport)
        {
            base.PreparePrintReport(printReport);

            PrintDS6 print = new PrintDS6(printReport);
            print.ActionOccurred += this.printDS6_ActionOccurred;
            print.InformationManager = this.InformationManager;
            print.Language = this.Language;
            if (print.CheckCanPrint())
            {
                print.PrepareReport();
            }
            print.ActionOccurred -= this.printDS6_ActionOccurred;
        }

        /// <summary>
        /// Requires "Notes" as an IList&lt;Guid&gt;; without it the response is left untouched,
        /// which after Do means NotHandled. "NotesTargetPath" defaults to an empty string,
        /// "Filters" may be null, and the print report is passed on even when it is absent.
        /// </summary>
        private void DoPreparePrintReportForNotes(IDSPluginAction action, IDSPluginActionResponse response)
        {
            var printReport = action.GetActionDataValue("PrintReport", null) as IOBPrintReport;
            var noteGUIDs = action.GetActionDataValue("Notes", null) as IList<Guid>;

            if (noteGUIDs != null)
            {
                PrintDS6 print = new PrintDS6(printReport, noteGUIDs);
                print.ActionOccurred += this.printDS6_ActionOccurred;
                print.NotesTargetPath = action.GetActionDataValue("NotesTargetPath", "") as string;
                print.NoteFilters = action.GetActionDataValue("Filters", null) as IEnumerable<string>;
                print.InformationManager = this.InformationManager;
                print.Language = this.Language;
                if (print.CheckCanPrint())
                {
                    print.PrepareReport();
                    // Success is reported only after the report has been prepared; when
                    // CheckCanPrint fails, the response keeps its earlier result.
                    response.Result = ActionResult.Success;
                }
                print.ActionOccurred -= this.printDS6_ActionOccurred;
            }
        }

    }
}
