/*
 * Finds one search plugin through MEF, starts it with the application's shared managers, places
 * its control in the window and answers the actions it raises. Callers set FrameworkManager,
 * LanguageOB, DataLayer and Action before calling Initialise, which sets the title, composes the
 * plugins, initialises the plugin and then loads its control, in that order. Plugin actions arrive
 * through HandlePluginAction, which either handles them in place (hide, print, preview) or
 * re-raises them as window events for the host. Printing a search shares an application-state
 * flag, "PrintDSSearchResults", which the print request sets to true and the print preview resets
 * to false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Utilities;
using System.Windows;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class SearchWindow
    {
        /// <summary>
        /// Both stay null until CreatePrintReport fills them, and later prints then reuse them, so
        /// a caller can preset either one to override the default printer.
        /// </summary>
        public System.Printing.PrintTicket PrintTicket { get; set; }
        public System.Printing.PrintQueue PrintQueue { get; set; }

        /// <summary>
        /// Backs LanguageOB, which is copied to the plugin's Language during
        /// InitialiseSearchPlugin, so it must be set before Initialise.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LanguageOBProperty = System.Windows.DependencyProperty.Register("LanguageOB", typeof(string), typeof(SearchWindow));
        /// <summary>
        /// Raised for "RequestSelectItemInNavigation" actions; a handler reports its outcome
        /// through SelectItemEventArgs.Success, which becomes the action's result.
        /// </summary>
        public event EventHandler<SelectItemEventArgs> RequestSelectItemInNavigation;

        /// <summary>
        /// Raised for "RequestNotesView" with the plugin's action wrapped; this window sets no
        /// result for that action.
        /// </summary>
        public event EventHandler<MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs> ShowNotesList;

        /// <summary>
        /// Raised for "SearchForMailingResult"; like ShowNotesList, the action's result is left to
        /// the handler.
        /// </summary>
        public event EventHandler<MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs> MailingList;
        /// <summary>
        /// Passed to the plugin as "SpecialAction" during initialisation; it is sent even when
        /// null.
        /// </summary>
        public MELTAZA.ELNOREN.Plugins.IDSPluginAction Action { get; set; }

        /// <summary>
        /// The interface language used in the Search Window.
        /// </summary>
        public string LanguageOB
        {
            get { return (string)GetValue(LanguageOBProperty); }
            set { SetValue(LanguageOBProperty, value); }
        }

        /// <summary>
        /// The framework manager being used within OpenBord.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FrameworkManagerProperty = System.Windows.DependencyProperty.Register("FrameworkManager", typeof(MELTAZA.ELNOREN.Tools.DSFrameworkManager), typeof(SearchWindow));
        /// <summary>
        /// Must be set before Initialise: the title, the plugin's translations and the print flags
        /// all read it, and a null value throws there.
        /// </summary>
        public DSFrameworkManager FrameworkManager
        {
            get { return (DSFrameworkManager)GetValue(FrameworkManagerProperty); }
            set { SetValue(FrameworkManagerProperty, value); }
        }

        ///<summary>
        /// Contstructor
        ///</summary>
        public SearchWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the search window.
        /// </summary>
        public void Initialise()
        {
            Title = FrameworkManager.Translations[1303, "Search"].TextWithoutAccessors;
            // MEF must run first because it is what assigns SearchPlugin, and the plugin has to be
            // initialised before its control is requested.
            InitialiseMef();
            InitialiseSearchPlugin();
            InitialiseSearchPluginControl();
        }

        ///<summary>
        /// Loads the control of the search plugin into the Search Window.
        ///</summary>
        private void InitialiseSearchPluginControl()
        {
            // SearchPlugin stays null when MEF found zero or several search plugins, leaving the
            // window without content.
            if (SearchPlugin == null)
            {
                return;
            }

            IDSPluginAction initialiseSearchChoicePluginAction = SearchPlugin.CreateAction("GetControl");

            //See if there is a control.
            var response = SearchPlugin.PerformAction(initialiseSearchChoicePluginAction);
            var control = response.GetResponseDataValue("Control", null) as System.Windows.Controls.Control;
            //If so then load it into Search Window.
            if (control != null)
            {
                // A null or non-Control response is skipped, so the window stays empty rather than
                // failing.
                grdMain.Children.Add(control);
            }
        }

        ///<summary>
        /// This initialises the search plugin
        ///</summary>
        private void InitialiseSearchPlugin()
        {
            // The handler is attached before the "Initialise" action runs, so actions the plugin
            // raises during initialisation already reach HandlePluginAction.
            if (SearchPlugin != null)
            {
                //Sets up plugin action event handlers.
                SearchPlugin.ActionOccurred += new EventHandler<MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs>(searchDocumentEditorPlugin_ActionOccurred);
                //Sets the interface language.
                SearchPlugin.Language = LanguageOB;
                //Creates the activity init. Adds the various messages from OpenBord and performs the activity.
                MELTAZA.ELNOREN.Plugins.IDSPluginAction searchDocumentEditorPluginAction = SearchPlugin.CreateAction("Initialise");
                searchDocumentEditorPluginAction.SetActionDataValue("InformationManager", InformationManager.GetInstance());
                searchDocumentEditorPluginAction.SetActionDataValue("TaskPaneManager", OBTaskPaneManager.GetInstance());
                searchDocumentEditorPluginAction.SetActionDataValue("DataLayer", DataLayer);
                searchDocumentEditorPluginAction.SetActionDataValue("TranslationHandler", FrameworkManager.Translations);
                searchDocumentEditorPluginAction.SetActionDataValue("SpecialAction", Action);
                SearchPlugin.PerformAction(searchDocumentEditorPluginAction);
            }
        }

        private void searchDocumentEditorPlugin_ActionOccurred(object sender, MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs e)
        {
            HandlePluginAction(e.Action);
        }


        ///<summary>
        /// This catches the action and returns the the HandleAction functions with the action and the action's response.
        ///</summary>
        ///<param name="action"></param>
        private void HandlePluginAction(MELTAZA.ELNOREN.Plugins.IDSPluginAction action)
        {
            // Action types not listed here are ignored, and their response is left untouched.
            switch (action.ActionType)
            {
                case "RequestClose":
                    // Hide rather than Close keeps the window and its plugin subscription alive so
                    // it can be shown again.
                    this.Hide();
                    action.Response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
                    break;
                case "RequestNotesView":
                    HandleRequestNotesView(action, action.Response);
                    break;
                case "RequestSelectItemInNavigation":
                    DoHandleRequestSelectItemInNavigation(action);
                    break;
                case "RequestDSSearchPrint":
                    HandleRequestPrint(action);
                    break;
                case "RequestDSSearchPrintPreview":
                    HandleRequestPrintPreview(action);
                    break;
                case "SearchForMailingResult":
                    HandleSearchForMailingResult(action);
                    break;
            }
        }

        /// <summary>
        /// Shows a preview only when the action carries an IOBPrintReport, yet in every case resets
        /// the print flag to false and reports Success.
        /// </summary>
        private void HandleRequestPrintPreview(MELTAZA.ELNOREN.Plugins.IDSPluginAction action)
        {
            IOBPrintReport printingPrinter = action.GetActionDataValue("PrintDSSearchResults") as IOBPrintReport;
            if (printingPrinter != null)
            {
                DSPrintPreview.PrintPreview(printingPrinter, "Print", "Print", "Zoom In", "Zoom Out", "Fit to Width", "Whole Page", "Two Pages");
            }
            ((IPropertiesCollection)FrameworkManager.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false)).SetValue("PrintDSSearchResults", false);
            action.Response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        private void HandleSearchForMailingResult(MELTAZA.ELNOREN.Plugins.IDSPluginAction action)
        {
            OnMailingList(new DSPluginActionEventArgs(action));
        }

        /// <summary>
        /// Sets the flag, builds the report, then returns it under "PrintDSSearchResults" in the
        /// response data; no Result is set here.
        /// </summary>
        private void HandleRequestPrint(MELTAZA.ELNOREN.Plugins.IDSPluginAction action)
        {
            //When printing results, set the flag so that OB's top level file prints the results instead of printing documents that are
            //listed.
            ((IPropertiesCollection)FrameworkManager.InformationManager.GetItemByPath(@"ApplicationState:ApplicationState", false)).SetValue("PrintDSSearchResults", true);

            // Auto text and the standard headers and footers are applied to the freshly built
            // report before it is handed back.
            IOBPrintReport printDocument = CreatePrintReport();
            FrameworkManager.SetPrintReportAutoText(printDocument);
            FrameworkManager.AddStandardHeadersAndFootersToPrintReport(printDocument);

            action.Response.ResponseData.Add("PrintDSSearchResults", printDocument);
        }

        /// <summary>
        /// Chooses the printer in fallback order: an existing PrintQueue, else the default queue;
        /// an existing PrintTicket, else the queue's user ticket, else its default ticket. For
        /// example, on a first call with nothing set, the default queue and its user ticket are
        /// stored and a second call reuses both. If no queue is found, both values stay null.
        /// </summary>
        private IOBPrintReport CreatePrintReport()
        {
            IOBPrintReport printingPrinter = new OBPrintReport();
            if (PrintQueue == null)
            {
                PrintQueue = PrintSettingsHelper.GetDefaultPrintQueue();
            }
            if (PrintTicket == null && PrintQueue != null)
            {
                PrintTicket = PrintQueue.UserPrintTicket;
                if (PrintTicket == null)
                {
                    PrintTicket = PrintQueue.DefaultPrintTicket;
                }
            }
            printingPrinter.PrintQueue = PrintQueue;
            printingPrinter.PrintTicket = PrintTicket;

            // The DSPrinter receives the same queue and ticket as the report, so the fixed
            // document is laid out for the printer that will print it.
            DSPrinter fixedDocument = new DSPrinter()
            {
                PrintQueue = printingPrinter.PrintQueue,
                PrintTicket = printingPrinter.PrintTicket
            };

            printingPrinter.PrintDocument = DSFixedDocument.CreateFixedDocument(fixedDocument);
            return printingPrinter;
        }


        ///<summary>
        /// This calls the select item method using the item GUID in the method.
        ///</summary>
        ///<param name="action"></param>
        private void DoHandleRequestSelectItemInNavigation(MELTAZA.ELNOREN.Plugins.IDSPluginAction action)
        {
            // A missing ItemGuid falls back to Guid.Empty; in that case no event is raised and the
            // response result is left unchanged.
            Guid itemGuid = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
            if (itemGuid != Guid.Empty)
            {
                SelectItemEventArgs eventArgs = new SelectItemEventArgs(itemGuid);
                OnRequestSelectItemInNavigation(eventArgs);
                if (eventArgs.Success)
                {
                    action.Response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
                }
                else
                {
                    action.Response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failed;
                }
            }
        }

        ///<summary>
        /// Gets the notes list for the item with the item GUID supplied in the action.
        ///</summary>
        ///<param name="action"></param>
        ///<param name="response"></param>
        private void HandleRequestNotesView(MELTAZA.ELNOREN.Plugins.IDSPluginAction action, MELTAZA.ELNOREN.Plugins.IDSPluginActionResponse response)
        {
            OnShowNotesList(new MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs(action));
        }

        //<summary>
        //This passes in the Guid if the item has been selected in the navigation pane.
        //</summary>
        //<param name="eventArgs"></param>
        protected virtual void OnRequestSelectItemInNavigation(SelectItemEventArgs eventArgs)
        {
            // Copying the delegate to a local first means an unsubscription between the null check
            // and the call cannot cause a null invocation; the same pattern is used in the other
            // two raisers.
            EventHandler<SelectItemEventArgs> handler = RequestSelectItemInNavigation;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnShowNotesList(MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs eventArgs)
        {
            EventHandler<MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs> handler = ShowNotesList;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void OnMailingList(MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs eventArgs)
        {
            EventHandler<MELTAZA.ELNOREN.Plugins.DSPluginActionEventArgs> handler = MailingList;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #region MEF stuff

        /// <summary>
        /// This is were the plugin is set.
        /// </summary>
        [ImportMany]
        private IEnumerable<Lazy<MELTAZA.ELNOREN.Plugins.IDSPlugin, MELTAZA.ELNOREN.Plugins.IDSPluginMetadata>> PotentialSearchPlugins { get; set; }

        /// <summary>
        /// This is were the search plugin is set.
        /// </summary>
        public MELTAZA.ELNOREN.Plugins.IDSPlugin SearchPlugin { get; set; }

        /// <summary>
        /// Searches the Search folder of the DataStation6 folder for the dll and initialises it.
        /// </summary>
        private void InitialiseMef()
        {
            // The aggregate catalog combines every directory from CreateSearchDirectoryCatalogs,
            // so parts from all of them are composed in one pass.
            AggregateCatalog catalog = new AggregateCatalog();

            foreach (DirectoryCatalog dirCatalog in CreateSearchDirectoryCatalogs())
            {
                catalog.Catalogs.Add(dirCatalog);
            }

            CompositionContainer container = new CompositionContainer(catalog);
            container.ComposeParts(this);

            // The filter reads only metadata, so no plugin is instantiated until Value is read for
            // the chosen one.
            var potentialSearchPlugins = PotentialSearchPlugins.Where(x => x.Metadata.PluginCategory == "Search");
            // Materialising to an array lets Length, Any and ElementAt all work on the same
            // sequence without repeating the metadata filter.
            var plugins = potentialSearchPlugins as Lazy<IDSPlugin, IDSPluginMetadata>[] ?? potentialSearchPlugins.ToArray();
            // With two or more matches none is chosen, and only a log entry records it, so the
            // count must be exactly one for a plugin to load.
            if (plugins.Length > 1)
            {
                OBLogger.WriteOBLog("Plugin Location Error", "Only one Search plugin expected.  " + plugins.Count() + " were found.", 2);
            }
            else if (!plugins.Any())
            {
                OBLogger.WriteOBLog("Plugin Location Error", "A Search plugin was expected, but none were found", 2);
            }
            else
            {
                this.SearchPlugin = plugins.ElementAt(0).Value;
                OBLogger.WriteOBLog("Plugin Loaded", "Search plugin loaded: " + SearchPlugin.GetType() + " - " + SearchPlugin.GetType().Assembly.Location, 0);
            }
        }

        /// <summary>
        /// This sets the DataLayer with the Jalroren DataLayer. This allows Jalroren functions to be used by the plugin.
        /// </summary>
        public IDataLayer DataLayer { get; set; }

        private IList<DirectoryCatalog> CreateSearchDirectoryCatalogs()
        {
            // The search root is the DataStation6\Search folder under the path returned by
            // GetOBRootPath(false, false).
            string searchFolderPath = System.IO.Path.Combine(DSTools.GetOBRootPath(false, false), "DataStation6");
            searchFolderPath = System.IO.Path.Combine(searchFolderPath, "Search");
            OBLogger.WriteOBLog("Search Plugin", "Searching recursively underneath: " + searchFolderPath, -1);
            string editorFolderName = "DSSearchEditor";
            string editorSubDirectoryName = "Editors";
            // The editor folder, Editors\DSSearchEditor, sits under a root obtained with a
            // different first argument, so it can lie outside the search root.
            string editorSubDirectory = System.IO.Path.Combine(DSTools.GetOBRootPath(true, false), editorSubDirectoryName);
            string searchEditorPath = System.IO.Path.Combine(editorSubDirectory, editorFolderName);

            // The two directory scans pass different flags: true for the search folder and false
            // for the editor folder.
            var searchDirectories = DSTools.GetAllSubDirectories(searchFolderPath, true);
            var searchEditorDirectories = DSTools.GetAllSubDirectories(searchEditorPath, false);

            var directoryCatalogs = DSTools.CreateDirectoryCatalogs(searchDirectories, false);
            // Editor catalogs are appended after the search catalogs, so both sets feed the same
            // composition and any of them can supply the search plugin.
            directoryCatalogs.AddRange(DSTools.CreateDirectoryCatalogs(searchEditorDirectories, true));

            return directoryCatalogs;
        }

        #endregion
    }
}
