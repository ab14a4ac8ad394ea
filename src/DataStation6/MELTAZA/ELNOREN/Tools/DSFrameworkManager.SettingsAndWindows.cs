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
        private ZalnoLio.WaitDialogThread waitThread;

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
            settings.SetUserSetting(name, value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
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
            MachineUserSettings.SetMachineSetting(name, value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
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
        /// Each source is the store where this class's own readers look for the same values: the
        /// application-user, location and machine sources are the per-user values (LoadUserSetting:
        /// home company, AD user, device tab, hidden jobs, signing prompt, print and calendar), the
        /// user and by-user-location sources the machine values (LoadMachineUserSetting: MAPI,
        /// ordering service, database import), the others the site-wide values an administrator
        /// sets (LoadSiteWideSetting); saving those, or the local sources, saves the site settings
        /// with the user and machine preferences below them. Without a source a read looks in that
        /// order.
        /// </summary>
        internal void DoHandleSettingRequest(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string name = (string)action.GetActionDataValue("SettingName", null);
            object value = action.GetActionDataValue("SettingValue", null);
            object defaultValue = action.GetActionDataValue("DefaultValue", null);
            SettingSource? requested = (SettingSource?)action.GetActionDataValue("SettingSource", null);
            SettingSource[] sources = requested.HasValue ? new[] { requested.Value } : new[] { SettingSource.ApplicationUser, SettingSource.User, SettingSource.Application };
            IInformationItem siteSettings = SiteSettingsRootItem;
            response.Result = ActionResult.Failure;
            foreach (SettingSource source in sources)
            {
                bool user = source == SettingSource.ApplicationUser || source == SettingSource.LocationSettings || source == SettingSource.Machine;
                bool siteWide = !user && source != SettingSource.User && source != SettingSource.ByUserLocationSettings;
                if (siteWide && siteSettings == null && action.ActionType != "RequestSetting")
                    continue;
                if (action.ActionType == "RequestSaveSettings")
                {
                    if (siteWide) SaveData(siteSettings, true);
                    else if (!user) SaveMachineUserSettings();
                }
                else if (action.ActionType == "RequestSetSetting")
                {
                    if (user) SetUserSetting(name, value);
                    else if (siteWide) siteSettings.SetValue(name, value);
                    else SetMachineUserSetting(name, value);
                }
                else
                {
                    object found = user ? LoadUserSetting(name, null) : siteWide ? LoadSiteWideSetting<string>(name, null) : LoadMachineUserSetting(name, null);
                    if (found == null)
                        continue;
                    // The stores keep text: without a default a stored true or false comes back as
                    // bool, as the (bool?) reads of the ordering page expect.
                    bool flag;
                    if (defaultValue == null && bool.TryParse(found.ToString(), out flag))
                        found = flag;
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

        /// <summary>
        /// The start-up prompt of the signing options page (StartupAlwaysPrompt: the site's value,
        /// or the user's own where they may override the signing behaviour, as for signing): false
        /// when the user cancels the log-on or logs out.
        /// </summary>
        public bool ConfirmUserAtStartup()
        {
            bool prompt = LoadSiteWideSetting("StartupAlwaysPrompt", false);
            if (Authoriser != null && Authoriser.IsAuthorisedTo("CanOverrideSigningBehaviour"))
                prompt = (bool)LoadUserSetting("StartupAlwaysPrompt", prompt);
            return !prompt || LoginUser(false) == LoginEventArgsSimple.Ok;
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
            waitThread = new ZalnoLio.WaitDialogThread();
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
            // the custom text and logo of the print options page
            if ((bool)LoadUserSetting("CustomUse", false))
            {
                printReport.CustomText = (string)LoadUserSetting("CustomText", printReport.CustomText);
                string logoPath = (string)LoadUserSetting("CustomLogoPath", string.Empty);
                if (System.IO.File.Exists(logoPath))
                    printReport.CustomLogo = System.Drawing.Image.FromFile(logoPath);
            }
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
        /// Prints the given notes with the path and the filters they were listed under: the
        /// application-information plugin that prints notes (PreparePrintReportForNotes) fills the report.
        /// </summary>
        public void PrintNotes(IList<Guid> noteGuids, string notesPath, IEnumerable<string> filters)
        {
            if (ApplicationInformationPluginManager == null || !ShowPrinterSelectionDialog())
                return;
            IOBPrintReport printReport = new OBPrintReport();
            SetPrintReportAutoText(printReport);
            AddStandardHeadersAndFootersToPrintReport(printReport);
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.Plugins)
            {
                IDSPluginAction action = plugin.CreateAction("PreparePrintReportForNotes");
                action.SetActionDataValue("PrintReport", printReport);
                action.SetActionDataValue("Notes", noteGuids);
                action.SetActionDataValue("NotesTargetPath", notesPath);
                action.SetActionDataValue("Filters", filters);
                if (plugin.PerformAction(action).Result == ActionResult.Success)
                {
                    PrintReportDocument(printReport, "Notes");
                    return;
                }
            }
        }

        /// <summary>
        /// Prints what the application-information plugins put into a report for the active editor
        /// (the report's target plugin): each plugin prints the target itself (details pages) or,
        /// for a request naming <paramref name="appName"/> and its flags, what the request asks for.
        /// </summary>
        private void PrintFromRequest(string appName, IList<string> flags)
        {
            if (ApplicationInformationPluginManager == null)
                return;
            if (!ShowPrinterSelectionDialog())
                return;
            IOBPrintReport printReport = new OBPrintReport();
            printReport.TargetPlugin = MainDocumentEditorPluginManager.GetActivePlugin();
            SetPrintReportAutoText(printReport);
            AddStandardHeadersAndFootersToPrintReport(printReport);
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.Plugins)
            {
                IDSPluginAction action = plugin.CreateAction("PreparePrintReport");
                action.SetActionDataValue("PrintReport", printReport);
                action.SetActionDataValue("AppName", appName);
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
        internal void pluginManager_ShowNotesList(object sender, DSPluginActionEventArgs e)
        {
            IInformationItem item = InformationManager.GetItem((Guid)e.Action.GetActionDataValue("ItemGuid", Guid.Empty));
            if (item == null)
                return;
            NotesListWindow window = new NotesListWindow { Owner = MainWindow, FrameworkManager = this };
            window.RequestSelectItemInNavigation += (s, a) => a.Success = ItemInNavigation(a.ItemGuid, true, true);
            window.RequestRefreshItemInNavigation += (s, a) => a.Success = ItemInNavigation(a.ItemGuid, false, false);
            window.RootItem = item;
            Guid noteGuid = (Guid)e.Action.GetActionDataValue("NoteGuid", Guid.Empty);
            IInformationItem note = noteGuid == Guid.Empty ? null : InformationManager.GetItem(noteGuid);
            if (note != null)
                window.SelectItem(note);
            window.Show();
        }

        /// <summary>
        /// A plugin asks the home navigation to select an item (RequestSelectItemInNavigation, with
        /// the home tab brought to the front unless ActivateHome is false) or to refresh it
        /// (RequestRefreshItemInNavigation).
        /// </summary>
        private void DoHandleRequestItemInNavigation(IDSPluginAction action)
        {
            bool select = action.ActionType == "RequestSelectItemInNavigation";
            bool activateHome = select && (bool)action.GetActionDataValue("ActivateHome", true);
            action.Response.Result = ItemInNavigation((Guid)action.GetActionDataValue("ItemGuid", Guid.Empty), select, activateHome) ? ActionResult.Success : ActionResult.Failed;
        }

        internal bool ItemInNavigation(Guid itemGuid, bool select, bool activateHome)
        {
            if (itemGuid == Guid.Empty || HomeDocumentEditorPlugin == null)
                return false;
            if (activateHome)
                MainDocumentEditorPluginManager.ActivatePlugin(HomeDocumentEditorPlugin, true);
            IDSPluginAction homeAction = HomeDocumentEditorPlugin.CreateAction(select ? "SelectItem" : "RefreshItem");
            homeAction.SetActionDataValue("ItemGuid", itemGuid);
            return HomeDocumentEditorPlugin.PerformAction(homeAction).Result == ActionResult.Success;
        }

        /// <summary>
        /// Opens the details editor of the item a plugin asks for (RequestShowAdminDetails): company,
        /// patient, device or job details, with the item and its ancestors as the related items. A
        /// second request for the same item brings its editor to the front.
        /// </summary>
        private void pluginManager_RequestShowAdminDetails(object sender, DSPluginActionEventArgs e)
        {
            IInformationItem item = InformationManager.GetItem((Guid)e.Action.GetActionDataValue("ItemGuid", Guid.Empty));
            DocumentEditorPlugin plugin = item == null ? null : CreateDetailsEditorPlugin(item.ItemType.Name);
            if (plugin == null)
            {
                e.ActionResponse.Result = ActionResult.Unable;
                return;
            }
            plugin.ID = item.ItemType.Name + "Details:" + item.Guid;
            IDSPlugin existing = MainDocumentEditorPluginManager.GetPlugin(plugin.ID);
            if (existing == null)
            {
                IDSPluginAction related = plugin.CreateAction("SetRelatedInformationItems");
                foreach (string typeName in new[] { "Company", "Patient", "Device", "Job" })
                {
                    IInformationItem relatedItem = item.ItemType.Name == typeName ? item : item.FindAncestorOfType(typeName);
                    related.SetActionDataValue(typeName, relatedItem == null ? Guid.Empty : relatedItem.Guid);
                }
                plugin.PerformAction(related);
            }
            e.ActionResponse.Result = LaunchDocumentEditorPlugin(existing ?? plugin, true) ? ActionResult.Success : ActionResult.Failed;
        }

        private static DocumentEditorPlugin CreateDetailsEditorPlugin(string itemTypeName)
        {
            switch (itemTypeName)
            {
                case "Company":
                    return new CompanyDetailsEditorPlugin();
                case "Patient":
                    return new PatientDetailsEditorPlugin();
                case "Device":
                    return new DeviceDetailsEditorPlugin();
                case "Job":
                    return new JobDetailsEditorPlugin();
            }
            return null;
        }

        /// <summary>
        /// Shows the device selector a plugin asks for (RequestShowDeviceSelector) and answers with
        /// the device type chosen there. Where the selector stands as a tab of its own, that tab
        /// comes to the front instead.
        /// </summary>
        private void pluginManager_ShowDeviceSelector(object sender, DSPluginActionEventArgs e)
        {
            IDSPlugin deviceSelectionPlugin = DeviceSelectionPlugin;
            if (deviceSelectionPlugin == null)
            {
                e.ActionResponse.Result = ActionResult.Unable;
                return;
            }
            if (MainDocumentEditorPluginManager.Plugins.Contains(deviceSelectionPlugin))
            {
                MainDocumentEditorPluginManager.ActivatePlugin(deviceSelectionPlugin, true);
                return;
            }
            DeviceSelectionWindow window = new DeviceSelectionWindow
            {
                Owner = MainWindow,
                Language = Language,
                ApplicationInfoPluginManager = ApplicationInformationPluginManager,
                QuickCreateMode = (bool)e.Action.GetActionDataValue("QuickCreateMode", false)
            };
            bool closed = false;
            window.Closed += (s, a) => closed = true;
            window.Initialise(deviceSelectionPlugin);
            // The selector hides the window once a choice is made (RequestClose).
            window.ShowDialog();
            if (!closed)
                window.Close();
            DeviceTypeSelection selection = window.Selection;
            if (selection.ActionType != DeviceSelectionActionType.AddNew)
                return;
            e.ActionResponse.SetResponseDataValue("SelectedActionType", selection.ActionType.ToString());
            e.ActionResponse.SetResponseDataValue("SelectedDeviceType", selection.DeviceType);
            e.ActionResponse.SetResponseDataValue("DocumentType", selection.DocumentType);
            e.ActionResponse.SetResponseDataValue("DeviceTypeDisplayName", selection.DeviceTypeDisplayName);
            e.ActionResponse.SetResponseDataValue("DeviceTypeShortDisplayName", selection.DeviceTypeShortDisplayName);
            e.ActionResponse.SetResponseDataValue("DeviceTypeParameters", selection.DeviceTypeParameters);
            e.ActionResponse.Result = ActionResult.Success;
        }

        /// <summary>
        /// A broadcast a plugin addresses to the application information plugins ("AppInfo") goes
        /// to each of them, as a broadcast among their own plugins.
        /// </summary>
        private void pluginManager_RequestBroadcast(object sender, RequestBroadcastEventArgs e)
        {
            if (e.TargetPluginsType == "AppInfo" && ApplicationInformationPluginManager != null)
            {
                e.Action.SetActionDataValue("TargetPluginsType", "Current");
                ApplicationInformationPluginManager.SimulatePluginRaisingAction(e.Action);
            }
        }

        /// <summary>
        /// The filterable tree of all companies the home editor holds.
        /// </summary>
        public void ShowFullHierarchyWindow()
        {
            HomeDocumentEditor home = HomeDocumentEditorPlugin.PerformAction("GetControl").GetResponseDataValue("Control", null) as HomeDocumentEditor;
            if (home != null)
                new FullHierarchyWindow { Owner = MainWindow, Companies = home.ViewableCompanies }.Show();
        }

        /// <summary>
        /// The orders whose sending failed: each is sent again through the ordering service
        /// (ResendOrder), the window shows the upload's progress and then lists what still waits.
        /// The window drops an order's file once the resend, which runs on without waiting, has
        /// answered. In the "shutdown" layout true means the user cancelled the closing.
        /// </summary>
        public bool ShowOrderSendingWindow(string layout)
        {
            OrderSendingWindow window = new OrderSendingWindow { Owner = MainWindow, Translations = Translations, Message = "These orders have not been sent yet." };
            window.Layout(layout);
            System.Windows.Threading.DispatcherFrame sending = null;
            EventHandler<DSPluginActionEventArgs> resendAction = (s, e) =>
            {
                if (e.Action.ActionType == "ResendOrderProgress")
                    window.ShowProgress(Convert.ToDouble(e.Action.GetActionDataValue("BytesRead")), Convert.ToDouble(e.Action.GetActionDataValue("Length")), Convert.ToDouble(e.Action.GetActionDataValue("TotalBytesRead")));
                else if (e.Action.ActionType == "ResendOrder" && sending != null)
                {
                    window.Success((bool)e.Action.Response.GetResponseDataValue("Success", false));
                    sending.Continue = false;
                }
            };
            window.SendOrder += (s, e) =>
            {
                IDSPluginAction resend = new DSPluginAction("ResendOrder");
                resend.SetActionDataValue("OrderGuid", e.OrderGuid);
                resend.SetActionDataValue("OrderFileName", e.OrderFileName);
                sending = new System.Windows.Threading.DispatcherFrame();
                HandleActionOccurred(resend);
                // without a connection the answer is there at once
                if (resend.Response.GetResponseDataValue("OrderingService", null) == null)
                    System.Windows.Threading.Dispatcher.PushFrame(sending);
                sending = null;
                e.Success = (bool)resend.Response.GetResponseDataValue("Success", false);
            };
            FrameWorkManagerAction += resendAction;
            bool? result = window.ShowDialog();
            FrameWorkManagerAction -= resendAction;
            InitialisePendingOrders();
            return result == true;
        }

        /// <summary>
        /// The About window: the about pages of every application information plugin
        /// (GetAboutPlugins), the first of them shown, feedback where it is allowed, the home company
        /// for the feedback form, the log upload (UploadLogFiles) on a data-service site.
        /// </summary>
        public void ShowAboutWindow()
        {
            List<IDSPlugin> aboutPlugins = new List<IDSPlugin>();
            foreach (IDSPlugin plugin in ApplicationInformationPluginManager.OrderedPlugins)
            {
                IList<IDSPlugin> pages = plugin.PerformAction(plugin.CreateAction("GetAboutPlugins")).GetResponseDataValue("AboutPlugins", null) as IList<IDSPlugin>;
                if (pages != null)
                    aboutPlugins.AddRange(pages);
            }
            AboutWindow window = new AboutWindow
            {
                Owner = MainWindow,
                Translations = Translations,
                AboutPlugins = aboutPlugins,
                AllowFeedback = AllowFeedback,
                AllowUploadLogs = UseOBDBService,
                HomeCompanyItem = InformationManager.GetItem((Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty))
            };
            window.ActionOccurred += pluginManager_ActionOccurred;
            window.RequestUploadLogFiles += (s, a) => UploadLogFiles();
            window.Initialise();
            if (window.PluginViewableItems.Count > 0)
                window.PluginViewableItems[0].IsActive = true;
            window.ShowDialog();
            window.ActionOccurred -= pluginManager_ActionOccurred;
        }
    }
}
