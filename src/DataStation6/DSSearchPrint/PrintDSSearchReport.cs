/*
 * Prints a search-result report. The constructor wraps the search arguments and translations in a
 * print plugin. PrepareReport collects that plugin's printable groups, gives each one the
 * ShortHeader header and hands them, with the plugin, to FinishReport.
 */
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.DSSearch;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Printing;

namespace DSSearchPrint
{
	public class PrintDSSearchReport : OBPrintBase
	{
		private DSSearchPrintPlugin plugin;

		public PrintDSSearchReport(IInformationManager informationManager, IOBPrintReport printReport, SearchResultPrintEventArgs args, ITranslationsBindableWrapper translations)
			: base(informationManager, printReport)
		{
			plugin = new DSSearchPrintPlugin(args, translations);
		}

		public override void PrepareReport()
		{
			IList<OBPrintableGroup> printableGroups = AddPrintableControlsToReportFromPlugin(plugin);

			foreach (OBPrintableGroup printableGroup in printableGroups)
			{
				// The header id is set before FinishReport runs.
				printableGroup.HeaderID = "ShortHeader";
			}

			FinishReport(PrintReport, plugin, printableGroups);
		}
	}
}
