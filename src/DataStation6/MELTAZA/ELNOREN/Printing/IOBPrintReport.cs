/*
 * Describes a printout: the fixed or flow document to print and the queue and ticket to print it
 * with. It also holds the plugins and related item GUIDs it draws on, and the sub-reports and
 * printable sections placed on its pages. IOBPrintSubReport hands one such part over as a
 * framework element.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// The data a printout carries between the shell, the plugins and the printing code.
    /// </summary>
    public interface IOBPrintReport
    {
        /// <summary>
        /// DSPrintPreview shows and prints this document, and when it is null the preview does not
        /// open.
        /// </summary>
        FixedDocument PrintDocument { get; set; }
        FlowDocument PrintFlowDocument { get; set; }
        Dictionary<string, string> AutoReplaceText { get; }
        IDSPlugin TargetPlugin { get; set; }
        IList<IDSPlugin> Plugins { get; set; }
        Guid RelatedJobItemGuid { get; }
        Guid RelatedDeviceItemGuid { get; }
        Guid RelatedPatientItemGuid { get; }
        Guid RelatedCompanyItemGuid { get; }
        Guid GetJobItemGuidForPlugin(IDSPlugin plugin);
        Guid GetDeviceItemGuidForPlugin(IDSPlugin plugin);
        Guid GetPatientItemGuidForPlugin(IDSPlugin plugin);
        Guid GetCompanyItemGuidForPlugin(IDSPlugin plugin);
        Dictionary<string, IOBPrintSubReport> AvailableSubReports { get; }
        bool ReportOK { get; set; }
        /// <summary>
        /// When set, PrintTicket and PrintQueue replace the print dialog's own settings in
        /// DSPrintPreview.Print.
        /// </summary>
        PrintTicket PrintTicket { get; set; }
        PrintQueue PrintQueue { get; set; }
        IOBPrintableControl CreatePrintableControlInstance();
        string CustomText { get; set; }
        System.Drawing.Image CustomLogo { get; set; }
        IOBPrintableSection CreatePrintableSection(Guid sectionGUID, string displayName);
        IList<IOBPrintableSection> PrintableSections { get; set; }
        string PrinterName { get; }
    }

    /// <summary>
    /// A header, footer or other part that a printout places on its pages.
    /// </summary>
    public interface IOBPrintSubReport
    {
        string ResourcesRoot { get; set; }
        FrameworkElement GetFrameworkElementForInfo();
        FrameworkElement GetFrameworkElementCopy();
        void SetCustomText(string customText);
        /// <summary>
        /// SetLogo takes a Bitmap, the type that LoadPrintTemplates.LoadImage returns, while the
        /// report's CustomLogo is a plain Image.
        /// </summary>
        void SetLogo(System.Drawing.Bitmap customLogo);
    }
}
