/*
 * Groups printable controls with header and footer ID strings, which default to "StandardHeader"
 * and "StandardFooter".
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class OBPrintableGroup
    {
        public IList<IOBPrintableControl> PrintableControls { get; set; }
        public string HeaderID { get; set; }
        public string FooterID { get; set; }

        public OBPrintableGroup()
        {
            // Starts as an empty list so controls can be added at once, though the public setter
            // can still replace it with null.
            PrintableControls = new List<IOBPrintableControl>();
            HeaderID = "StandardHeader";
            FooterID = "StandardFooter";
        }
    }
}
