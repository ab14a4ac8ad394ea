using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Holds the targets and items for one service provider data import.
    /// </summary>
    public class DSServiceSession
    {
        /// <summary>
        /// Creates a DSServiceSession object with default values
        /// </summary>
        public DSServiceSession()
        {
            // A new session starts in this mode; callers change Mode for other imports.
            Mode = "obcd";
        }

        /// <summary>
        /// Patient to which the imported items will be assigned to
        /// </summary>
        public Guid PatientGUID { get; set; }

        /// <summary>
        /// Job to which the imported items will be assigned to
        /// </summary>
        public Guid JobGUID { get; set; }

        /// <summary>
        /// Device to which the imported items will be assigned to
        /// </summary>
        public Guid DeviceGUID { get; set; }

        /// <summary>
        /// Unique name, GUID to identify
        /// </summary>
        public Guid CompanyGUID { get; set; }

        /// <summary>
        /// Operational mode for the service provider data import
        /// </summary>
        public String Mode { get; set; }

        /// <summary>
        /// Gets or sets a list of information items passed by the data export method.
        /// </summary>
        public IList<IInformationItem> ImportedItems { get; set; }
    }


    /// <summary>
    /// Describes a chosen device type and the action to take with it.
    /// </summary>
    public class DeviceTypeSelection
    {
        public string DeviceType { get; set; }
        public string DocumentType { get; set; }
        public string DeviceTypeDisplayName { get; set; }
        public string DeviceTypeShortDisplayName { get; set; }
        public IList<string> DeviceTypeParameters { get; set; }

        public DeviceSelectionActionType ActionType { get; set; }
    }

}
