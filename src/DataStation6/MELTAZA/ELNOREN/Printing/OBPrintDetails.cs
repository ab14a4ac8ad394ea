/*
 * Builds printable detail reports for jobs, devices, companies and patients. Each class's
 * PrepareReport creates its own editor plugin and passes it to the shared base method
 * AddPrintableControlsToReportFromPlugin, which returns the control groups. It then hands the
 * base's PrintReport, the plugin and those groups to FinishReport. The groups come from the first
 * call, so it must run before FinishReport.
 */
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Printing
{
    public class PrintJobDetails : OBPrintBase
    {
        public PrintJobDetails(IInformationManager informationManager, IOBPrintReport printReport) : base(informationManager, printReport)
        {
        }

        public override void PrepareReport()
        {
            // Each call creates a new plugin, and that one instance goes to both base calls so the
            // groups and the finishing step use the same plugin.
            var plugin = new JobDetailsEditorPlugin();
            IList<OBPrintableGroup> controlGroups = AddPrintableControlsToReportFromPlugin(plugin);

            // FinishReport comes last because it takes the groups built on the line above as
            // input.
            FinishReport(PrintReport, plugin, controlGroups);
        }
    }

    public class PrintDeviceDetails : OBPrintBase
    {
        public PrintDeviceDetails(IInformationManager informationManager, IOBPrintReport printReport) : base(informationManager, printReport)
        {
        }

        public override void PrepareReport()
        {
            var plugin = new DeviceDetailsEditorPlugin();
            IList<OBPrintableGroup> controlGroups = AddPrintableControlsToReportFromPlugin(plugin);

            FinishReport(PrintReport, plugin, controlGroups);
        }
    }

    public class PrintCompanyDetails : OBPrintBase
    {
        public PrintCompanyDetails(IInformationManager informationManager, IOBPrintReport printReport) : base(informationManager, printReport)
        {
        }

        public override void PrepareReport()
        {
            var plugin = new CompanyDetailsEditorPlugin();
            IList<OBPrintableGroup> controlGroups = AddPrintableControlsToReportFromPlugin(plugin);

            FinishReport(PrintReport, plugin, controlGroups);
        }
    }

    public class PrintPatientDetails : OBPrintBase
    {
        /// <summary>
        /// This parameterless constructor passes no information manager or print report to the
        /// base, unlike the other constructor in this file.
        /// </summary>
        public PrintPatientDetails()
        {
        }

        public PrintPatientDetails(IInformationManager informationManager, IOBPrintReport printReport) : base(informationManager, printReport)
        {
        }

        public override void PrepareReport()
        {
            var plugin = new PatientDetailsEditorPlugin();
            IList<OBPrintableGroup> controlGroups = AddPrintableControlsToReportFromPlugin(plugin);

            FinishReport(PrintReport, plugin, controlGroups);
        }
    }
}
