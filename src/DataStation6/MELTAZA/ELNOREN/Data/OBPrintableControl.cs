using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Describes one element to print, with the resources its header and footer are found in.
    /// </summary>
    public class OBPrintableControl : IOBPrintableControl
    {
        #region Properties
        
        /// <summary>
        /// Contains the actual control that we will draw from in the print process
        /// </summary>
        public FrameworkElement Control { get; set; }

        /// <summary>
        /// Contains the custom resources that are required by the control described above
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }

        /// <summary>
        /// Contains the ID of the element that represents the header in the resource dictionary
        /// </summary>
        public string HeaderID { get; set; }

        /// <summary>
        /// Contains the ID of the element that represents the footer in the resource dictionary
        /// </summary>
        public string FooterID { get; set; }

        /// <summary>
        /// Adds the ability to specify an overall height for the controls - HOWEVER this MUST include the page margins as its maximum height
        /// </summary>
        public double? ExplicitHeight { get; set; }

        #endregion

        /// <summary>
        /// Matches a section to PrintableSectionGUID on the report's printable sections; nothing
        /// here checks that such a section exists.
        /// </summary>
        public string SectionHeaderText { get; set; }
        public Guid PrintableSectionGUID { get; set; }
    }
}
