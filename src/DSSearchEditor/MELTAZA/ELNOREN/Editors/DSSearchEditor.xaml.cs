/*
 * Hosts a search control inside a document editor and connects it to the editor's translations,
 * data layer, language and navigation. Initialise must run before the control is used: it copies
 * the editor's state into the control, subscribes three event handlers, and then completes the
 * control's own setup. RequestSearch passes two kinds of plugin action on to the control. Opening
 * a result either selects the item in navigation or shows its notes. A print request becomes
 * either a mailing action or a report that is prepared and then sent to a print preview.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Markup;
using MELTAZA.ELNOREN.DSSearch;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Tools;
using DSSearchPrint;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaktionslogik für DSSearchEditor.xaml
    /// </summary>
    public partial class DSSearchEditor : DocumentEditor, IComponentConnector
    {
        public DSSearchEditor()
        {
            InitializeComponent();
        }

        public override string EditorName
        {
            get { return "DSSearchEditorPlugin"; }
        }

        public override bool Initialise()
        {
            // The result of base.Initialise is returned unchanged, and the control is set up even
            // when that result is false.
            bool result = base.Initialise();

            // Initialize search control
            this.dsSearchCtrl.ProvidedTranslationHandler = this.ProvidedTranslationHandler;
            this.dsSearchCtrl.Translations = this.Translations;
            this.dsSearchCtrl.LanguageOB = this.LanguageOB;
            this.dsSearchCtrl.DataLayer = this.DataLayer;
            this.dsSearchCtrl.SpecialAction = this.SpecialAction;
            // InformationManager is dereferenced here, so it must already be set when Initialise
            // is called.
            this.dsSearchCtrl.SiteRootItem = this.InformationManager.SiteRootItem;
            this.dsSearchCtrl.RelatedCompanyItem = this.RelatedCompanyItem;
            this.dsSearchCtrl.IsClassicMode = this.IsClassicMode;
            this.dsSearchCtrl.RequestTranslation += new EventHandler<SearchTranslationEventArgs>(dSSearchCtrl_RequestTranslation);
            this.dsSearchCtrl.OpenSearchResult += new EventHandler<SearchResultEventArgs>(dSSearchCtrl_OpenSearchResult);
            this.dsSearchCtrl.RequestPrinting += new EventHandler<SearchResultPrintEventArgs>(dsSearchCtrl_RequestPrinting);
            // execute necessary activities to finish initialization of the search control
            this.dsSearchCtrl.InitializeAdditional();

            return result;
        }

        public void RequestSearch(IDSPluginAction action)
        {
            // Both supported action types lead to the same DoSearch call, and any other ActionType
            // is ignored; a null action throws here.
            if (action.ActionType == "SearchForPatientID")
            {
                this.dsSearchCtrl.DoSearch(action);
            }
            if (action.ActionType == "SearchForJobID")
            {
                this.dsSearchCtrl.DoSearch(action);
            }
        }

        private void dsSearchCtrl_RequestPrinting(object sender, SearchResultPrintEventArgs e)
        {
            // The event's SpecialAction picks the path. A plugin action with type
            // "RequestStartSearchForMailing" raises a mailing action, and any other plugin action
            // does nothing. Without a plugin action, the code requests a print report and a
            // preview.
            IDSPluginAction specialAction = e.SpecialAction as IDSPluginAction;
            if (specialAction != null)
            {
                if (String.Compare(specialAction.ActionType, "RequestStartSearchForMailing", StringComparison.Ordinal) == 0)
                {   // open document editor with datagrid contents filled for serial printing
                    IDSPluginAction pluginActionSerialMail = this.CreatePluginAction("SearchForMailingResult");
                    // Only the data grid is sent with the mailing action, under this key.
                    pluginActionSerialMail.ActionData.Add("SearchResultPrintEventArgs", e.DataGrid);
                    this.OnActionOccurred(new DSPluginActionEventArgs(pluginActionSerialMail));
                }
            }
            else
            {   // start search editor directly with serial printing
                // Open the print report module to receive an IOBPrintReport instance
                IDSPluginAction pluginActionPrintDSSearch = this.CreatePluginAction("RequestDSSearchPrint");
                // Response is read right after this call, so the handler must fill it before
                // returning. If it doesn't, printR is null and nothing is printed.
                this.OnActionOccurred(new DSPluginActionEventArgs(pluginActionPrintDSSearch));

                IOBPrintReport printR = pluginActionPrintDSSearch.Response.GetResponseDataValue("PrintDSSearchResults") as IOBPrintReport;
                if (printR != null)
                {
                    // prepare print document
                    DSSearchPrint.PrintDSSearchReport report = new DSSearchPrint.PrintDSSearchReport(this.InformationManager, printR, e, this.Translations);
                    // Language is set before Initialise and PrepareReport so that both steps use
                    // it.
                    report.Language = this.LanguageOB;
                    report.Initialise();
                    report.PrepareReport();

                    IDSPluginAction pluginAction = this.CreatePluginAction("RequestDSSearchPrintPreview");
                    // add the IOBPrintReport instance which contains all relevant informations of the report selected by the user
                    pluginAction.ActionData.Add("PrintDSSearchResults", printR);
                    this.OnActionOccurred(new DSPluginActionEventArgs(pluginAction));
                }
            }
        }

        private void dSSearchCtrl_RequestTranslation(object sender, SearchTranslationEventArgs e)
        {
            // The translation is passed back to the control through the event args, with
            // DefaultText given to GetTranslation as the fallback.
            e.Text = this.GetTranslation(e.TextID, e.DefaultText);
        }

        protected override bool UseStandardTaskPaneContext
        {
            get { return false; }
        }

        private void dSSearchCtrl_OpenSearchResult(object sender, SearchResultEventArgs e)
        {
            // open item immediately if no item with notes was identified in the search results
            if (e.NoteItemGuid == Guid.Empty && e.ItemGuid != Guid.Empty)
            {
                this.RequestSelectItemInNavigation(e.ItemGuid, true);
            }
            else if (e.NoteItemGuid != Guid.Empty)
                this.OnRequestNotesView(e.ItemGuid, e.NoteItemGuid);
        }

        /// <summary>
        /// Identifies the DataLayer Instance.
        /// </summary>
        public IDataLayer DataLayer { get; set; }

        /// <summary>
        /// results from search editor to close document before
        /// </summary>
        public IDSPluginAction SpecialAction { get; set; }

        protected override string TextDBPath
        {
            // The path is built from the executing assembly's directory, not the current working
            // directory.
            get { return Path.Combine(RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "DS6.dat"); }
        }

        protected override bool UseDefaultEditorSpecificBinding
        {
            get { return false; }
        }
    }
}
