/*
 * Prints calendar appointments through a document editor plugin. PrintCalReport builds a
 * CalReportPlugin from the print items and translations when it is constructed. PrepareReport has
 * the base class add the plugin's printable controls to the host's report, then finish that report
 * with the groups it got back. The plugin hands the same list and translations to the CalReport it
 * creates as its editor.
 */
using System.Collections.Generic;
using MELTAZA.ELNOREN.Calendar;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Printing;

namespace CalPrintReport
{
    /// <summary>
    /// Prints the calendar schedule: one CalReportCtrl per appointment, through CalReportPlugin,
    /// onto the report the host prepared.
    /// </summary>
    public class PrintCalReport : OBPrintBase
    {
        private readonly CalReportPlugin plugin;

        public PrintCalReport(IInformationManager informationManager, IOBPrintReport printReport, object printItems, ITranslationsBindableWrapper translations)
            : base(informationManager, printReport)
        {
            // printItems arrives as object; anything that is not a List<CalAppointment> becomes
            // null here instead of failing.
            plugin = new CalReportPlugin(printItems as List<CalAppointment>, translations);
        }

        public override void PrepareReport()
        {
            IList<OBPrintableGroup> printableGroups = AddPrintableControlsToReportFromPlugin(plugin);
            // FinishReport needs the groups the previous call returned, so the two steps stay in
            // this order.
            FinishReport(PrintReport, plugin, printableGroups);
        }
    }
}

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Hosts the CalReport editor for printing.
    /// </summary>
    public class CalReportPlugin : DocumentEditorPlugin
    {
        private readonly List<CalAppointment> printItems;

        public CalReportPlugin() { }

        public CalReportPlugin(List<CalAppointment> printItems, ITranslationsBindableWrapper translations)
        {
            this.printItems = printItems;
            Translations = translations;
        }

        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new CalReport(printItems, Translations);
            DocumentEditor.ProvidedTranslationHandler = this.Translations;
        }

        public override double PluginIndex
        {
            get { return 10; }
        }

        public override string Name
        {
            get { return "CalReportPlugin"; }
        }
    }
}
