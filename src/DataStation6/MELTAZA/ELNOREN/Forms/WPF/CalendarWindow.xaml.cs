/*
 * Finds a single calendar plugin by MEF composition over folders under the application root, hosts
 * it in grdMain through a DocumentEditorPluginManager, and handles the actions that plugin raises.
 * Initialise must run after FrameworkManager is set, and Translations must be set before print
 * requests arrive. A print request sets an application-state flag and returns a print report
 * filled with translated headers and dates. A preview request shows a report and clears that flag.
 * Closing is cancelled when the framework manager's save check on the home plugin returns false,
 * and actions the window does not handle go to the framework manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Data;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using System.Xml.Serialization;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Utilities;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Printing;
using System.Printing;
using System.Drawing.Printing;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Interaction logic for CalendarWindow.xaml
    /// </summary>
    public partial class CalendarWindow : Window
    {
        #region Fields
        /// <summary>
        /// Stays null until InitialiseCalendarPluginManager runs; OnClosing only reaches it when
        /// CalendarPlugin is non-null, which implies Initialise has already built it.
        /// </summary>
        DocumentEditorPluginManager calendarPluginManager;
        #endregion

        #region public properties
        public DSFrameworkManager FrameworkManager { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        /// <summary>
        /// Filled lazily by CreatePrintReport from the print queue when null, then reused for every
        /// later report.
        /// </summary>
        public PrintTicket PrintTicket { get; set; }
        /// <summary>
        /// Filled lazily by CreatePrintReport from the default print queue when null; it may remain
        /// null if that lookup returns null.
        /// </summary>
        public PrintQueue PrintQueue { get; set; }
        /// <summary>
        /// Supplies the print header text and the preview window labels, so it must be set before
        /// any print or preview action is handled.
        /// </summary>
        public ITranslationsBindableWrapper Translations { get; set; }
        #endregion

        #region Constructors
        public CalendarWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// base.OnClosing runs first; the close is vetoed only when a plugin is loaded and the
        /// framework manager's save check returns false, so a window without a plugin always
        /// closes.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (CalendarPlugin != null && !FrameworkManager.CheckSaveAndClosePlugin(calendarPluginManager, calendarPluginManager.HomePlugin, "Plugin"))
            {
                e.Cancel = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Hands focus back to the owning window once this one has closed.
            if (Owner != null) Owner.Focus();
        }
        #endregion

        #region methods
        /// <summary>
        /// MEF must run first so CalendarPlugin is set before the manager is built; otherwise the
        /// manager is created without a plugin.
        /// </summary>
        public void Initialise()
        {
            InitialiseMef();
            InitialiseCalendarPluginManager();
        }

        void InitialiseCalendarPluginManager()
        {
            // The manager displays its plugins inside grdMain and takes its language and
            // authoriser from the framework manager.
            calendarPluginManager = new DocumentEditorPluginManager(FrameworkManager.Language)
            {
                InformationManager = InformationManager.GetInstance(),
                Authoriser = FrameworkManager.Authoriser,
                PluginContainer = grdMain
            };
            // Handlers are attached before the plugin is added, so any action raised during
            // InitialisePlugins or ActivatePlugin is already routed to HandlePluginAction.
            calendarPluginManager.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(calendarPluginManager_ActionOccurred);
            FrameworkManager.AddStandardPluginManagerEventHandlers(calendarPluginManager);

            //Now add each Plugin to the plugin DocomentEditorPluginManager
            if (CalendarPlugin == null) return;
            CalendarPlugin.ID = "CalendarPlugin";
            calendarPluginManager.AddPlugin(CalendarPlugin);
            // The home plugin is the one OnClosing passes to the save-and-close check.
            calendarPluginManager.HomePlugin = CalendarPlugin;

            calendarPluginManager.InitialisePlugins();
            calendarPluginManager.ActivatePlugin(CalendarPlugin, false);
        }

        private void calendarPluginManager_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            HandlePluginAction(e.Action);
        }

        /// <summary>
        /// Handles pluginactions passed by the plugin
        /// </summary>
        /// <param name="action">the action object passed by the plugin</param>
        private void HandlePluginAction(IDSPluginAction action)
        {
            // Action types are matched as exact strings, so any other spelling falls through to
            // the framework manager.
            switch (action.ActionType)
            {
                case "RequestClose":
                    // Hiding rather than closing skips OnClosing's save check and keeps the window
                    // and plugin alive for reuse.
                    this.Hide();
                    action.Response.Result = ActionResult.ReturnDirectly;
                    break;
                case "RequestCalendarPrint":
                    // The stored report is null when the action carries no CalItems.
                    action.Response.ResponseData.Add("PrintReport", this.CalendarPrint(action));
                    break;
                case "RequestCalendarPrintPreview":
                    // The preview method always returns ReturnDirectly, even when no report was
                    // supplied.
                    action.Response.Result = this.CalendarPrintPreview(action);
                    break;
                default:
                    // the calendar's settings (those of the calendar view options page) and its other requests
                    FrameworkManager.HandleActionOccurred(action);
                    break;
            }
        }

        public static RoutedUICommand RefreshViewCommand
            = new RoutedUICommand("Refresh View Grid", "RefreshViewCommand", typeof(CalendarWindow));

        /// <summary>
        /// The information manager is refreshed before the plugin is told to prepare, then the
        /// translated "Refresh" text (1203) is shown in the status bar.
        /// </summary>
        private void RefreshViewCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FrameworkManager.InformationManager.Refresh();
            CalendarPlugin.PerformAction("PrepareForRefresh");
            FrameworkManager.UpdateStatusBar(FrameworkManager.Translations[1203, "Refresh"].TextWithoutAccessors);
        }

        private void RefreshViewCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is only ever set to true here. Until the framework manager, its
            // information manager and the calendar plugin exist, the command stays disabled.
            if (FrameworkManager != null && FrameworkManager.InformationManager != null && CalendarPlugin != null)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Takes data from a plugin and passes it to the document.  The document will generate a print report and return it
        /// </summary>
        private IOBPrintReport CalendarPrint(IDSPluginAction action)
        {
            // The flag is set before CalItems is checked; it is reset to false only by
            // CalendarPrintPreview.
            this.FrameworkManager.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false).SetValue("PrintingCalendarSchedule", true);

            IOBPrintReport printReport = null;
            // Only the presence of CalItems is tested; when it is null, no report is built and
            // null is returned.
            object itemsToPrint = action.GetActionDataValue("CalItems");
            if (itemsToPrint != null)
            {
                printReport = this.CreatePrintReport();
                if (printReport != null)
                {
                    printReport.AutoReplaceText["calScheduleMainHeader"] = Translations[10600, "Schedule"].Text;
                    printReport.AutoReplaceText["calSubHeader"] = Translations[10601, "Period"].Text;
                    // A missing or non-DateTime value becomes DateTime.MinValue, which is then
                    // printed as that date in short form.
                    DateTime startDate = GetActionDateValue<DateTime>(action, "StartDate");
                    DateTime endDate = GetActionDateValue<DateTime>(action, "EndDate");
                    printReport.AutoReplaceText["calSubHeaderTime"] = startDate.ToShortDateString() + " - " + endDate.ToShortDateString();
                    // A missing or non-string attendant gives null for this placeholder.
                    printReport.AutoReplaceText["calAttendant"] = GetActionDateValue<string>(action, "Attendant");

                    // The framework's auto text and the standard headers and footers are applied
                    // after the calendar-specific placeholders are filled.
                    FrameworkManager.SetPrintReportAutoText(printReport);
                    FrameworkManager.AddStandardHeadersAndFootersToPrintReport(printReport);
                }
            }
            return printReport;
        }

        /// <summary>
        /// Returns default(T) unless the stored value is of type T. For example, a boxed int stored
        /// under "StartDate" with T = DateTime gives DateTime.MinValue, and a null value gives
        /// default(T) because "is" is false for null.
        /// </summary>
        private T GetActionDateValue<T>(IDSPluginAction action, string key)
        {
            T value = default(T);
            object rawValue = action.GetActionDataValue(key);
            if (rawValue is T) value = (T)rawValue;
            return value;
        }

        /// <summary>        
        /// Obtains a reference to the IOBPrintReport specified in the action passed.  It will then open a preview window and pareform the preview.
        /// </summary>
        private ActionResult CalendarPrintPreview(IDSPluginAction action)
        {
            // The "as" cast gives null for a missing or differently typed value; the preview is
            // then skipped, but the flag is still cleared.
            IOBPrintReport printReport = action.GetActionDataValue("PrintPreview") as IOBPrintReport;
            if (printReport != null) DSPrintPreview.PrintPreview(printReport, Translations[7000, "Print"].Text,
                                                       Translations[1005, "Print"].TextWithDots,
                                                       Translations[7001, "Zoom In"].Text,
                                                       Translations[7002, "Zoom Out"].Text,
                                                       Translations[7003, "Fit to Width"].Text,
                                                       Translations[7004, "Whole Page"].Text,
                                                       Translations[7005, "Two Pages"].Text);

            this.FrameworkManager.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false).SetValue("PrintingCalendarSchedule", false);

            return ActionResult.ReturnDirectly;

        }

        /// <summary>
        /// Creates a print report utilising the objects created in InformationManager
        /// </summary>
        private IOBPrintReport CreatePrintReport()
        {
            IOBPrintReport printReport = new OBPrintReport();
            // The queue falls back to the default print queue, and the ticket falls back to the
            // user ticket and then the default ticket. Both are cached on the window, so later
            // reports reuse them.
            if (this.PrintQueue == null) this.PrintQueue = PrintSettingsHelper.GetDefaultPrintQueue();
            if (this.PrintTicket == null && this.PrintQueue != null)
            {
                this.PrintTicket = this.PrintQueue.UserPrintTicket;
                if (this.PrintTicket == null) this.PrintTicket = this.PrintQueue.DefaultPrintTicket;
            }

            printReport.PrintQueue = this.PrintQueue;
            printReport.PrintTicket = this.PrintTicket;
            // The printer carries the same queue and ticket as the report so the fixed document is
            // built for the same print settings.
            DSPrinter printer = new DSPrinter();
            printer.PrintQueue = printReport.PrintQueue;
            printer.PrintTicket = printReport.PrintTicket;
            DSFixedDocument document = DSFixedDocument.CreateFixedDocument(printer);
            printReport.PrintDocument = document;
            return printReport;
        }
        #endregion

        #region MEF

        /// <summary>
        /// Filled by ComposeParts in InitialiseMef. Lazy entries let the category be read from
        /// metadata while only the chosen plugin is instantiated, through Value.
        /// </summary>
        [ImportMany]
        IEnumerable<Lazy<IDSPlugin, IDSPluginMetadata>> PotentialCalendarPlugins { get; set; }
        /// <summary>
        /// Remains null when zero or more than one calendar plugin is found; the window then runs
        /// with no plugin, and the refresh command stays disabled.
        /// </summary>
        IDSPlugin CalendarPlugin { get; set; }

        private void AddCalendarPlugin()
        {
            //nothing to do
        }

        void InitialiseMef()
        {
            AggregateCatalog catalogsAggregate = new AggregateCatalog();
            IList<DirectoryCatalog> directoryCatalogs = CreateCalendarDirectoryCatalogs();
            foreach (DirectoryCatalog directoryCatalog in directoryCatalogs)
            {
                catalogsAggregate.Catalogs.Add(directoryCatalog);
            }
            CompositionContainer container = new CompositionContainer(catalogsAggregate);
            // Satisfies this window's ImportMany property from every directory catalog gathered
            // below.
            container.ComposeParts(this);

            // Where is deferred, so each Count() call filters the metadata again; no plugin
            // instance is created here.
            IEnumerable<Lazy<IDSPlugin, IDSPluginMetadata>> plugins = PotentialCalendarPlugins.Where(x => x.Metadata.PluginCategory == "Calendar");
            // Exactly one match is required. For example, two matches log an error with the count
            // 2 and leave CalendarPlugin null.
            if (plugins.Count() > 1)
            {
                OBLogger.WriteOBLog("Plugin Location Error", "Only one Calendar plugin expected.  " + plugins.Count() + " were found.", 2);
                return;
            }
            else if (plugins.Count() == 0)
            {
                OBLogger.WriteOBLog("Plugin Location Error", "A Calendar plugin was expected, but none were found", 2);
                return;
            }
            // Accessing Value creates the plugin instance.
            CalendarPlugin = plugins.ElementAt(0).Value;
            OBLogger.WriteOBLog("Plugin Loaded", "Calendar plugin loaded: " + CalendarPlugin.GetType().ToString() + " - " + CalendarPlugin.GetType().Assembly.Location, 0);
        }

        private IList<DirectoryCatalog> CreateCalendarDirectoryCatalogs()
        {
            string baseFolder = DSTools.GetOBRootPath(false, false);
            string ds6Folder = Path.Combine(baseFolder, "DataStation6");

            //search Calendar folder recurisvely
            string calendarFolder = Path.Combine(ds6Folder, "Calendar");
            OBLogger.WriteOBLog("Calendar Plugin", "Searching recursively underneath: " + calendarFolder, -1);
            // The Calendar folder is searched through every nested level.
            List<DirectoryInfo> calendarFolderSubFolders = DSTools.GetAllSubDirectories(calendarFolder, true);

            //Also look one level deep in the Editors\AppointmentEditor folder
            string editorsDocumentFolder = Path.Combine(Path.Combine(DSTools.GetOBRootPath(true, false), "Editors"), "AppointmentEditor");
            // This folder is searched one level deep only, per the false flag passed here, unlike
            // the recursive Calendar search above.
            List<DirectoryInfo> editorsDocumentFolderSubFolders = DSTools.GetAllSubDirectories(editorsDocumentFolder, false);

            // Catalogs from the Calendar folders come first, followed by those from the editor
            // folders.
            List<DirectoryCatalog> directoryCatalogs = DSTools.CreateDirectoryCatalogs(calendarFolderSubFolders, false);
            directoryCatalogs.AddRange(DSTools.CreateDirectoryCatalogs(editorsDocumentFolderSubFolders, true));

            return directoryCatalogs;
        }
        #endregion
    }
}
