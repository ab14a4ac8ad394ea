/*
 * Shared archive enums, plus delegates for translating keys and reporting found values.
 */
using System.Windows.Forms;
namespace MELTAZA.Galmevia.ARCHIVE
{
    public enum ArchiveType { Export, Import, ShowHelp, Save, Open, Print };

    public delegate string Translate(object sender, object key);
    public delegate void FindValue(object sender, object key, object val);
}
