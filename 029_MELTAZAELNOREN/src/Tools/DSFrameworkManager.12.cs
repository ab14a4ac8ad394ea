using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Printing;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Answer of LoginUser: the user confirmed, cancelled, or asked to log out completely.
    /// </summary>
    public enum LoginEventArgsSimple
    {
        Ok, Cancel, Logout
    }

    /// <summary>
    /// Settings, log-on, wait dialog, main-window and print helpers that the other partial files call.
    /// </summary>
    public partial class DSFrameworkManager
    {
        private const string SettingsFileName = "DSFrameworkManager.config";
        private ApplicationSettings machineUserSettings;
        private ZalnoLio.VelriVio waitThread;

        /// <summary>
        /// When true the main window hides instead of closing (set by DSService for a service session).
        /// </summary>
        public bool HideWhenClosedByUser { get; set; }

        #region Settings

        /// <summary>
        /// Reads a per-user value from DSFrameworkManager.config, typed like <paramref name="defaultValue"/>;
        /// the default when the value is missing or unreadable.
        /// </summary>
        public object LoadUserSetting(string name, object defaultValue)
        {
            ApplicationSettings settings = new ApplicationSettings(SettingsFileName);
            return ConvertSetting(settings.GetUserSetting(name), defaultValue);
        }

        /// <summary>
        /// Writes a per-user value to DSFrameworkManager.config at once.
        /// </summary>
        public void SetUserSetting(string name, object value)
        {
            ApplicationSettings settings = new ApplicationSettings(SettingsFileName);
            settings.SetUserSetting(name, value == null ? null : value.ToString());
            settings.WriteSettings();
        }

        /// <summary>
        /// Reads a machine value (all users) from DSFrameworkManager.config.
        /// </summary>
        public object LoadMachineUserSetting(string name, object defaultValue)
        {
            return ConvertSetting(MachineUserSettings.GetMachineSetting(name), defaultValue);
        }

        /// <summary>
        /// Sets a machine value; SaveMachineUserSettings writes it.
        /// </summary>
        public void SetMachineUserSetting(string name, object value)
        {
            MachineUserSettings.SetMachineSetting(name, value == null ? null : value.ToString());
        }

        public void SaveMachineUserSettings()
        {
            MachineUserSettings.WriteSettings();
        }

        private ApplicationSettings MachineUserSettings
        {
            get
            {
                if (machineUserSettings == null)
                    machineUserSettings = new ApplicationSettings(SettingsFileName);
                return machineUserSettings;
            }
        }

        /// <summary>
        /// Reads a value the site shares: first from the site settings item in the database, then
        /// from the machine layer of DSFrameworkManager.config.
        /// </summary>
        public T LoadSiteWideSetting<T>(string name, T defaultValue)
        {
            IInformationItem siteSettings = SiteSettingsRootItem;
            string value = siteSettings == null ? null : siteSettings.GetValueAsString(name, null);
            if (string.IsNullOrEmpty(value))
                value = MachineUserSettings.GetMachineSetting(name);
            return (T)ConvertSetting(value, defaultValue, typeof(T));
        }

        /// <summary>
        /// Answers a document editor's RequestSetting, RequestSetSetting and RequestSaveSettings.
        /// The user sources are the per-user file values, the location sources the site settings
        /// item, the others the machine values. Without a source a read looks in the user, then the
        /// location, then the machine values.
        /// </summary>
        internal void DoHandleSettingRequest(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string name = (string)action.GetActionDataValue("SettingName", null);
            object value = action.GetActionDataValue("SettingValue", null);
            object defaultValue = action.GetActionDataValue("DefaultValue", null);
            SettingSource? requested = (SettingSource?)action.GetActionDataValue("SettingSource", null);
            SettingSource[] sources = requested.HasValue ? new[] { requested.Value } : new[] { SettingSource.User, SettingSource.LocationSettings, SettingSource.Machine };
            IInformationItem siteSettings = SiteSettingsRootItem;
            response.Result = ActionResult.Failure;
            foreach (SettingSource source in sources)
            {
                bool user = source == SettingSource.User || source == SettingSource.UserSettings || source == SettingSource.ApplicationUser || source == SettingSource.UserSpecificLocal || source == SettingSource.Local;
                bool location = source == SettingSource.LocationSettings || source == SettingSource.ByUserLocationSettings;
                if (location && siteSettings == null)
                    continue;
                if (action.ActionType == "RequestSaveSettings")
                {
                    if (location) SaveData(siteSettings, false);
                    else if (!user) SaveMachineUserSettings();
                }
                else if (action.ActionType == "RequestSetSetting")
                {
                    if (user) SetUserSetting(name, value);
                    else if (location) siteSettings.SetValue(name, value);
                    else SetMachineUserSetting(name, value);
                }
                else
                {
                    object found = user ? LoadUserSetting(name, null) : location ? siteSettings.GetValue(name, null) : LoadMachineUserSetting(name, null);
                    if (found == null)
                        continue;
                    response.SetResponseDataValue("SettingValue", defaultValue == null || found.GetType() == defaultValue.GetType() ? found : ConvertSetting(found.ToString(), defaultValue));
                    response.SetResponseDataValue("SettingSource", source);
                }
                response.Result = ActionResult.Success;
                return;
            }
        }

        /// <summary>
        /// Opens a new task for the item in the task editor and saves it when the user confirms.
        /// </summary>
        private void DoHandleRequestSetReminder(IDSPluginAction action)
        {
            IInformationItem item = action.GetActionDataValue("Item", null) as IInformationItem;
            ObTaskListItemBuilder.InformationManager = InformationManager;
            ObTaskListItemBuilder.Authoriser = Authoriser;
            IObTasklistItem task = ObTaskListItemBuilder.NewObTasklistItem(Authoriser);
            task.Description = (string)action.GetActionDataValue("Subject", null);
            task.Remarks = (string)action.GetActionDataValue("Text", null);
            if (item != null)
                task.OwnerGuid = item.Guid;
            ObTaskItemEditor editor = new ObTaskItemEditor(task, Translations) { Owner = MainWindow };
            if (editor.ShowDialog() == true)
            {
                task.AddState(editor.NewStateItem);
                ObTaskListItemBuilder.SaveObTasklistItem(task, CurrentSiteItem);
                SaveData(OBTasklistLoader.TaskListRootItem(), true);
            }
        }

        internal static object ConvertSetting(string value, object defaultValue)
        {
            return ConvertSetting(value, defaultValue, defaultValue == null ? typeof(string) : defaultValue.GetType());
        }

        private static object ConvertSetting(string value, object defaultValue, Type type)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                if (type == typeof(string)) return value;
                if (type == typeof(Guid)) return new Guid(value);
                if (type.IsEnum) return Enum.Parse(type, value);
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("Settings", "Setting value '" + value + "' not readable as " + type.Name + ": " + e.Message, 0);
                return defaultValue;
            }
        }

        #endregion

        #region Log-on

        /// <summary>
        /// Asks the current user to confirm their identity with the log-on window.
        /// </summary>
        /// <param name="bypassSigningPrompt">true confirms without asking.</param>
        public LoginEventArgsSimple LoginUser(bool bypassSigningPrompt)
        {
            if (bypassSigningPrompt)
                return LoginEventArgsSimple.Ok;

            LogonWindow logon = new LogonWindow();
            logon.Owner = MainWindow;
            logon.InformationManager = InformationManager;
            logon.DomainName = Environment.UserDomainName;
            logon.UserName = (Authoriser != null && Authoriser.User != null) ? Authoriser.User.UserName : Environment.UserName;
            logon.AllowUserChange = false;
            logon.AllowDBChange = false;

            bool? result = logon.ShowDialog();
            if (logon.CloseApplicationRequested)
                return LoginEventArgsSimple.Logout;
            return result == true ? LoginEventArgsSimple.Ok : LoginEventArgsSimple.Cancel;
        }

        #endregion

        #region Plugin requests

        protected virtual void OnRequestShowOptionsDialog(ShowOptionsDialogEventArgs e)
        {
            EventHandler<ShowOptionsDialogEventArgs> handler = RequestShowOptionsDialog;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Asks the home editor to reload its lists.
        /// </summary>
        public void RefreshHomeTabLists()
        {
            if (HomeDocumentEditorPlugin != null)
                HomeDocumentEditorPlugin.PerformAction("RefreshLists");
        }

        /// <summary>
        /// Gives each order of the job that names no application the application whose
        /// application-information plugin knows the job.
        /// </summary>
        private void CheckAndAssignExistingOrders(IInformationItem jobItem)
        {
            if (jobItem == null || ApplicationInformationPluginManager == null)
                return;
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.Plugins)
            {
                IDSPluginAction action = plugin.CreateAction("GetJobInfo");
                action.SetActionDataValue("JobGuid", jobItem.Guid);
                IDSPluginActionResponse response = plugin.PerformAction(action);
                if (response != null && response.Result == ActionResult.Success)
                {
                    foreach (IInformationItem orderItem in jobItem.FindMatchingItems(null, "Order", false, false))
                    {
                        if (string.IsNullOrEmpty(orderItem.GetValueAsString("OrderedByApp", string.Empty)))
                            orderItem.SetValue("OrderedByApp", GetPluginParentAppName(plugin));
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the content with the given definition through the first application-information
        /// plugin that shows it.
        /// </summary>
        public bool ShowContent(Guid contentDefinitionGuid, bool showImmediately, int? versionNumber)
        {
            IInformationItem contentDefinitionItem = InformationManager.GetItem(contentDefinitionGuid);
            if (contentDefinitionItem == null || ApplicationInformationPluginManager == null)
                return false;
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.Plugins)
            {
                IDSPluginAction action = plugin.CreateAction("ShowContent");
                action.SetActionDataValue("ContentDefinitionItem", contentDefinitionItem);
                action.SetActionDataValue("SwitchToContent", showImmediately);
                action.SetActionDataValue("VersionNumber", versionNumber);
                IDSPluginActionResponse response = plugin.PerformAction(action);
                if (response != null && response.Result == ActionResult.Success)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether a DSService client wants the home editor's tab shown.
        /// </summary>
        public bool HomeTabVisible { get; set; }

        /// <summary>
        /// Re-reads whether feedback may be sent (command line, then market of the home company).
        /// </summary>
        public void RefreshAllowFeedback()
        {
            InitialiseAllowFeedbackFromCommandLine();
            InitialiseAllowFeedbackFromMarket();
        }

        #endregion

        #region Wait dialog and main window

        public void OpenWaitDialog(string message)
        {
            CloseWaitDialog();
            waitThread = new ZalnoLio.VelriVio();
            waitThread.Start(message);
        }

        public void CloseWaitDialog()
        {
            if (waitThread != null)
            {
                waitThread.End();
                waitThread = null;
            }
        }

        public void BringMainWindowToFront()
        {
            if (MainWindow == null)
                return;
            MainWindow.Show();
            if (MainWindow.WindowState == WindowState.Minimized)
                MainWindow.WindowState = WindowState.Normal;
            MainWindow.Topmost = true;
            MainWindow.Activate();
            MainWindow.Topmost = false;
        }

        public void SendMainWindowToBack()
        {
            if (MainWindow != null)
                MainWindow.WindowState = WindowState.Minimized;
        }

        public void HideMainWindow()
        {
            if (MainWindow != null)
                MainWindow.Hide();
        }

        #endregion

        #region Printing

        /// <summary>
        /// Fills the texts every report header replaces: user, date, home company.
        /// </summary>
        public void SetPrintReportAutoText(IOBPrintReport printReport)
        {
            if (printReport == null)
                return;
            printReport.AutoReplaceText["txtUser"] = (Authoriser != null && Authoriser.User != null) ? Authoriser.User.UserDisplayName : Environment.UserName;
            printReport.AutoReplaceText["txtDate"] = DateTime.Now.ToShortDateString();
            IInformationItem homeCompany = InformationManager.GetItem((Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty));
            if (homeCompany != null)
                printReport.AutoReplaceText["txtHomeCompany"] = homeCompany.GetValueAsString("Name", string.Empty);
        }

        /// <summary>
        /// Gives the report the standard headers and footer (with the site's header text and logo)
        /// and the chosen printer.
        /// </summary>
        public void AddStandardHeadersAndFootersToPrintReport(IOBPrintReport printReport)
        {
            if (printReport == null)
                return;
            printReport.CustomText = LoadSiteWideSetting<string>("PrintHeaderText", printReport.CustomText);
            PrintDS6 subReports = new PrintDS6() { ResourcesRoot = LoadSiteWideSetting<string>("PrintResourcesRoot", "") };
            printReport.AvailableSubReports["StandardHeader"] = subReports.GetStandardHeader();
            printReport.AvailableSubReports["ShortHeader"] = subReports.GetShortHeader();
            printReport.AvailableSubReports["OrderHeader"] = subReports.GetOrderHeader();
            printReport.AvailableSubReports["CalendarScheduleHeader"] = subReports.GetCalendarScheduleHeader();
            foreach (IOBPrintSubReport header in printReport.AvailableSubReports.Values)
            {
                if (!string.IsNullOrEmpty(printReport.CustomText))
                    header.SetCustomText(printReport.CustomText);
                if (printReport.CustomLogo != null)
                    header.SetLogo(new System.Drawing.Bitmap(printReport.CustomLogo));
            }
            printReport.AvailableSubReports["StandardFooter"] = subReports.GetStandardFooter();
            if (PrintTicket != null)
                printReport.PrintTicket = PrintTicket;
            if (PrintQueue != null)
                printReport.PrintQueue = PrintQueue;
        }

        /// <summary>
        /// Prints the given notes with the path and the filters they were listed under.
        /// </summary>
        public void PrintNotes(IList<Guid> noteGuids, string notesPath, IEnumerable<string> filters)
        {
            if (!ShowPrinterSelectionDialog())
                return;
            IOBPrintReport printReport = new OBPrintReport();
            SetPrintReportAutoText(printReport);
            AddStandardHeadersAndFootersToPrintReport(printReport);
            PrintNotes notes = new PrintNotes(InformationManager, printReport, noteGuids) { NotesTargetPath = notesPath, Filters = filters };
            if (notes.Initialise())
            {
                notes.PrepareReport();
                PrintReportDocument(printReport, "Notes");
            }
        }

        /// <summary>
        /// Prints what the application-information plugins of <paramref name="appName"/> put into a report.
        /// </summary>
        private void PrintFromRequest(string appName, IList<string> flags)
        {
            if (ApplicationInformationPluginManager == null)
                return;
            if (!ShowPrinterSelectionDialog())
                return;
            IOBPrintReport printReport = new OBPrintReport();
            SetPrintReportAutoText(printReport);
            AddStandardHeadersAndFootersToPrintReport(printReport);
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.Plugins)
            {
                if (!string.IsNullOrEmpty(appName) && GetPluginParentAppName(plugin) != appName)
                    continue;
                IDSPluginAction action = plugin.CreateAction("PreparePrintReport");
                action.SetActionDataValue("PrintReport", printReport);
                action.SetActionDataValue("Flags", flags);
                plugin.PerformAction(action);
            }
            PrintReportDocument(printReport, appName);
        }

        private void PrintReportDocument(IOBPrintReport printReport, string description)
        {
            if (printReport.PrintDocument == null)
                return;
            PrintDialog dialog = new PrintDialog();
            if (printReport.PrintQueue != null)
                dialog.PrintQueue = printReport.PrintQueue;
            if (printReport.PrintTicket != null)
                dialog.PrintTicket = printReport.PrintTicket;
            dialog.PrintDocument(printReport.PrintDocument.DocumentPaginator, description ?? "DataStation");
        }

        #endregion

        /// <summary>
        /// Opens the notes list of the item a plugin asks for (RequestNotesView) and selects the
        /// given note in it.
        /// </summary>
        private void pluginManager_ShowNotesList(object sender, DSPluginActionEventArgs e)
        {
            IInformationItem item = InformationManager.GetItem((Guid)e.Action.GetActionDataValue("ItemGuid", Guid.Empty));
            if (item == null)
                return;
            NotesListWindow window = new NotesListWindow { Owner = MainWindow };
            window.RootItem = item;
            Guid noteGuid = (Guid)e.Action.GetActionDataValue("NoteGuid", Guid.Empty);
            IInformationItem note = noteGuid == Guid.Empty ? null : InformationManager.GetItem(noteGuid);
            if (note != null)
                window.SelectItem(note);
            window.Show();
        }
    }
}
