using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// A class to help management of the creation of the information that will be required by a printout from the Print Administration program
    /// 
    /// The primary aim of this class is to provide a 'wrapper' (so to speek) for told for the information that we need to 'pass'
    /// </summary>
    public class OBPrintReport : IOBPrintReport
    {
        #region Properties for printing

        /// <summary>
        /// The final version of the report that will be printed - this can have multiple pages.
        /// </summary>
        public FixedDocument PrintDocument { get; set; }
        /// <summary>
        /// A flow alternative to PrintDocument; both can be set at once, and nothing in this class
        /// picks between them.
        /// </summary>
        public FlowDocument PrintFlowDocument { get; set; }

        /// <summary>
        /// Provides a list of auto-replace text values
        /// </summary>
        public Dictionary<string, string> AutoReplaceText { private set; get; }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion

        #region Related plugin values

        /// <summary>
        /// Contains the plugin data for the 'primary' plugin that we're printing from/for
        /// 
        /// It turns out that we need this info in general...
        /// </summary>
        public IDSPlugin TargetPlugin { get; set; }

        /// <summary>
        /// Contains all of the plugins linked to the current document for which we are asked to print
        /// </summary>
        public IList<IDSPlugin> Plugins { get; set; }

        /// <summary>
        /// If possible, GUID for the linked item in the Job plugin for the report being created
        /// </summary>
        public Guid RelatedJobItemGuid { get { return GetJobItemGuidForPlugin(TargetPlugin); } }

        /// <summary>
        /// If possible, GUID for the linked item in the Device list plugin for the report being created
        /// </summary>
        public Guid RelatedDeviceItemGuid { get { return GetDeviceItemGuidForPlugin(TargetPlugin); } }

        /// <summary>
        /// If possible, GUID for the linked item in the Patient plugin for the report being created
        /// </summary>
        public Guid RelatedPatientItemGuid { get { return GetPatientItemGuidForPlugin(TargetPlugin); } }

        /// <summary>
        /// If possible, GUID for the linked item in the Company plugin - use this to get the destination (for the 'intro' document)
        /// </summary>
        public Guid RelatedCompanyItemGuid { get { return GetCompanyItemGuidForPlugin(TargetPlugin); } }
        #endregion

        #region Helpers to fill related plugin values

        /// <summary>
        /// Reports the GUID for the linked Job item from the list of plugins (if it exists)
        /// </summary>
        public Guid GetJobItemGuidForPlugin(IDSPlugin plugin)
        {
            // Stays Guid.Empty when no plugin is given, so callers can treat Guid.Empty as "no
            // linked Job item".
            Guid jobitemGUID = Guid.Empty;
            if (plugin != null)
            {
                // The Job link is fetched fresh on every call, so each read of RelatedJobItemGuid
                // runs the plugin action again; cache the value if it is needed repeatedly.
                jobitemGUID = (Guid)plugin.PerformAction("GetRelatedInformationItems").GetResponseDataValue("Job", Guid.Empty);
            }
            return jobitemGUID;
        }

        /// <summary>
        /// Reports the GUID for the linked Device list item from the list of plugins (if it exists)
        /// </summary>
        public Guid GetDeviceItemGuidForPlugin(IDSPlugin plugin)
        {
            Guid deviceitemGUID = Guid.Empty;
            if (plugin != null)
            {
                // The same action as the Job lookup, read for the "Device" key; Guid.Empty is the
                // default when the plugin reports no Device link.
                deviceitemGUID = (Guid)plugin.PerformAction("GetRelatedInformationItems").GetResponseDataValue("Device", Guid.Empty);
            }
            return deviceitemGUID;
        }

        /// <summary>
        /// Reports the GUID for the linked Patient item from the list of plugins (if it exists)
        /// </summary>
        public Guid GetPatientItemGuidForPlugin(IDSPlugin plugin)
        {
            Guid patientitemGUID = Guid.Empty;
            if (plugin != null)
            {
                // The same action read for the "Patient" key, so a patient lookup costs a full
                // related-items query just like the others.
                patientitemGUID = (Guid)plugin.PerformAction("GetRelatedInformationItems").GetResponseDataValue("Patient", Guid.Empty);
            }
            return patientitemGUID;
        }

        /// <summary>
        /// Reports the GUID for the linked Company item from the list of plugins (if it exists)
        /// </summary>
        public Guid GetCompanyItemGuidForPlugin(IDSPlugin plugin)
        {
            Guid itemGUID = Guid.Empty;
            if (plugin != null)
            {
                // The Company link is what the 'intro' document uses to find its destination;
                // Guid.Empty means there is no destination to address.
                itemGUID = (Guid)plugin.PerformAction("GetRelatedInformationItems").GetResponseDataValue("Company", Guid.Empty);
            }
            return itemGUID;
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion

        #region Available sub-reports

        /// <summary>
        /// Details all other report types that might be known
        /// </summary>
        public Dictionary<string, IOBPrintSubReport> AvailableSubReports { get; private set; }

        #endregion

        #region Error handling

        /// <summary>
        /// When the printing has finished, this can be queried to ascertain whether or not the process was successful
        /// </summary>
        public bool ReportOK { get; set; }

        #endregion

        #region Print queue/ticket controls

        /// <summary>
        /// The Print Ticket object too be used for the print report
        /// </summary>
        public PrintTicket PrintTicket { get; set; }

        /// <summary>
        /// The Print Queue object to be used for the print report
        /// </summary>
        public PrintQueue PrintQueue { get; set; }

        /// <summary>
        /// Creates a new instance of a printable control so that it can be added to the print list...
        /// </summary>
        /// <returns></returns>
        public IOBPrintableControl CreatePrintableControlInstance()
        {
            // Every call returns a new, empty control, so callers fill it in themselves and
            // nothing is shared between sections.
            return new OBPrintableControl();
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion

        #region Custom header/footer controls

        public string CustomText { get; set; }
        /// <summary>
        /// A System.Drawing image, not a WPF ImageSource, so it has to be converted before a WPF
        /// header can show it.
        /// </summary>
        public System.Drawing.Image CustomLogo { get; set; }

        #endregion

        #region Printable section handing functions

        /// <summary>
        /// Creates a printable section, and returns it ready for use
        /// </summary>
        /// <returns></returns>
        public IOBPrintableSection CreatePrintableSection(Guid sectionGUID, string displayName)
        {
            // The GUID and display name are stored exactly as given; nothing here checks for
            // Guid.Empty or for a GUID that is already in the list.
            IOBPrintableSection newsection = new OBPrintableSection()
            {
                PrintableSectionGUID = sectionGUID,
                PrintableSectionDisplayName = displayName
            };

            // The new section is registered before it is returned, so the caller does not need to
            // add it again; adding it a second time would list it twice.
            PrintableSections.Add(newsection);
            return newsection;
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Stores the list of all printable sections
        /// </summary>
        public IList<IOBPrintableSection> PrintableSections { get; set; }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion

        #region Helpers

        /// <summary>
        /// Provides a string-version of the print queue's name, in case we need just the name...
        /// </summary>
        public string PrinterName
        {
            get
            {
                if (PrintQueue != null)
                {
                    // Uses the queue's FullName so the printer can be named without keeping a
                    // reference to the queue itself.
                    return PrintQueue.FullName;
                }
                else
                {
                    // An empty string rather than null, so callers can show or compare the name
                    // without a null check while no queue is chosen.
                    return "";
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion

        #region Constructor

        public OBPrintReport()
        {
            // make sure we've got all the things done
            AvailableSubReports = new Dictionary<string, IOBPrintSubReport>();
            // Created here with a private setter, so the dictionary is never null and callers fill
            // it in place instead of replacing it.
            AutoReplaceText = new Dictionary<string, string>();

            // A report starts as successful; printing code is expected to clear this flag on
            // failure rather than set it on success.
            ReportOK = true;

            // Created up front because CreatePrintableSection adds to this list straight away; the
            // setter is public, so a caller who sets it to null breaks that method.
            PrintableSections = new List<IOBPrintableSection>();
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        #endregion
    }
}
