using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// One element to print, with the header and footer it belongs under.
    /// </summary>
    public interface IOBPrintableControl
    {
        FrameworkElement Control { get; set; }
        ResourceDictionary ResourceDictionary { get; set; }
        string HeaderID { get; set; }
        string FooterID { get; set; }
        double? ExplicitHeight { get; set; }
        string SectionHeaderText { get; set; }
        Guid PrintableSectionGUID { get; set; }
    }

    /// <summary>
    /// A section of a printout that the user can select or leave out.
    /// </summary>
    public interface IOBPrintableSection
    {
        string PrintableSectionDisplayName { get; set; }
        Guid PrintableSectionGUID { get; set; }
        bool IsSelected { get; set; }
        bool SelectionChangeable { get; set; }
    }
}
