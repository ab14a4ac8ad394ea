/*
 * Puts the given text on the clipboard as comma-separated values and keeps it there after the
 * application exits.
 */
using System.Text;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
    class DS6DataExportTools
    {
        public static void CopyToClipboard(StringBuilder sb)
        {
            DataObject o = new DataObject();
            o.SetData(DataFormats.CommaSeparatedValue, sb.ToString());
            Clipboard.SetDataObject(o, true);
        }
    }
}
