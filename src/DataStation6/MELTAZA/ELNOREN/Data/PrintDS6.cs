using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Printing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Chooses and runs the report generator for the current selection. Notes mode takes precedence
    /// over the target plugin whenever NotesList is set.
    /// </summary>
    public class PrintDS6
    {
        /// <summary>
        /// Raised with this instance as sender for each action a generator reports while
        /// PrepareReport runs.
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

        /// <summary>Gets and sets the Notes target path.</summary>
        public string NotesTargetPath { get; set; }

        /// <summary>Gets and sets the list of IInformationItem guids for notes to be printed.</summary>
        public IList<Guid> NotesList;

        /// <summary>Gets a value indicating whether the print is for notes.</summary>
        public bool PrintNotes
        {
            get
            {
                // An empty but non-null list still counts as a notes print, so it bypasses the
                // plugin check.
                return (NotesList != null);
            }
        }

        /// <summary>Initializes a new instance of the PrintDS6 class.</summary>
        /// <remarks>Used when creating a print object to print notes.</remarks>
        public PrintDS6()
            : base()
        {
        }

        /// <summary>Initializes a new instance of the PrintDS6 class.</summary>
        /// <param name="printReport">The IOBPrintReport calling the code.</param>
        public PrintDS6(IOBPrintReport printReport)
            : base()
        {
            this.PrintReport = printReport;
        }

        /// <summary>Initializes a new instance of the PrintDS6 class.</summary>
        /// <param name="printReport">The IOBPrintReport calling the code.</param>
        /// <param name="noteGuids">The IList of IInformationItem guids for notes to print.</param>
        public PrintDS6(IOBPrintReport printReport, IList<Guid> noteGuids)
            : this(printReport)
        {
            this.NotesList = noteGuids;
        }

        /// <summary>Gets and sets the default IInforamtionManager.</summary>
        public IInformationManager InformationManager { get; set; }

        /// <summary>Gets and sets the IOBPrintReport object which is calling the code.</summary>
        public IOBPrintReport PrintReport { get; set; }

        /// <summary>Gets and sets the current language.</summary>
        /// <remarks>Must be set before calling PrepareReport.</remarks>
        public string Language { get; set; }

        public string ResourcesRoot { get; set; }

        public IEnumerable<string> NoteFilters { get; set; }

        /// <summary>Gets the IOBPrintSubReport for Calendar Headers.</summary>
        /// <returns>IOBPrintSubReport</returns>
        public IOBPrintSubReport GetCalendarScheduleHeader()
        {
            return new ZalleRaCalendarScheduleHeader() { ResourcesRoot = ResourcesRoot };
        }

        /// <summary>Gets the IOBPrintSubReport for standard headers.</summary>
        /// <returns>IOBPrintSubReport</returns>
        public IOBPrintSubReport GetStandardHeader()
        {
            return new ZalleRaSubReportStandardHeader() { ResourcesRoot = ResourcesRoot };
        }

        /// <summary>Gets the IOBPrintSubReport for the Order headers.</summary>
        /// <returns>IOBPrintSubReport</returns>
        public IOBPrintSubReport GetOrderHeader()
        {
            return new ZalleRaSubReportOrderHeader() { ResourcesRoot = ResourcesRoot };
        }

        /// <summary>Gets the IOBPrintSubReport for short headers.</summary>
        /// <returns>IOBPrintSubReport</returns>
        public IOBPrintSubReport GetShortHeader()
        {
            return new ZalleRaSubReportShortHeader() { ResourcesRoot = ResourcesRoot };
        }

        /// <summary>Gets the IZalleRaSubreport for standard footers.</summary>
        /// <returns>IOBPrintSubReport</returns>
        public IOBPrintSubReport GetStandardFooter()
        {
            return new ZalleRaSubReportStandardFooter() { ResourcesRoot = ResourcesRoot };
        }

        /// <summary>Check if the print for the current selection can be printed.</summary>
        /// <remarks>For a print to be possible, the selection must include controls from one of the following plugins:
        /// notes, patient details, job details, device detials, or company details.</remarks>
        public Boolean CheckCanPrint()
        {
            // This list must match the cases in PrepareReport. A name accepted here but missing
            // there passes the check yet prints nothing. When not printing notes, PrintReport and
            // its TargetPlugin must be non-null.
            Boolean retVal = false;
            if (this.PrintNotes)
            {
                retVal = true;
            }
            else if (new string[] { "PatientDetailEditor", "CompanyDetailEditor", "JobDetailEditor", "DeviceDetailEditor" }.Contains(PrintReport.TargetPlugin.Name))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>Actions to preparer a report for printing.</summary>
        public void PrepareReport()
        {
            OBPrintBase printReportGenerator = null;
            if (PrintNotes)
            {
                printReportGenerator = new PrintNotes(InformationManager, PrintReport, NotesList)
                {
                    NotesTargetPath = this.NotesTargetPath,
                    Filters = NoteFilters
                };
            }
            else
            {
                // Names are matched exactly and case-sensitively. Any other plugin leaves the
                // generator null, so nothing is printed and no events are raised.
                switch (PrintReport.TargetPlugin.Name)
                {
                    case "PatientDetailEditor":
                        printReportGenerator = new PrintPatientDetails(InformationManager, PrintReport);
                        break;
                    case "CompanyDetailEditor":
                        printReportGenerator = new PrintCompanyDetails(InformationManager, PrintReport);
                        break;
                    case "DeviceDetailEditor":
                        printReportGenerator = new PrintDeviceDetails(InformationManager, PrintReport);
                        break;
                    case "JobDetailEditor":
                        printReportGenerator = new PrintJobDetails(InformationManager, PrintReport);
                        break;
                }
            }
            if (printReportGenerator != null)
            {
                // The handler is attached only while this one preparation runs. Afterwards the
                // generator keeps no reference to this object, and repeated calls don't add extra
                // handlers.
                printReportGenerator.ActionOccurred += printPlugin_ActionOccurred;
                PrepareReport(printReportGenerator);
                printReportGenerator.ActionOccurred -= printPlugin_ActionOccurred;
            }
        }

        protected virtual void printPlugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            // New args are built so listeners see this object as sender rather than the inner
            // generator.
            OnActionOccurred(new DSPluginActionEventArgs(e.Action));
        }

        protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            EventHandler<DSPluginActionEventArgs> eh = ActionOccurred;
            if (eh != null)
                eh(this, eventArgs);
        }

        private void PrepareReport(OBPrintBase printReportGenerator)
        {
            // Language is assigned before Initialise, and Initialise runs before the report is
            // built.
            printReportGenerator.Language = this.Language;
            printReportGenerator.Initialise();
            printReportGenerator.PrepareReport();
        }
    }
}
