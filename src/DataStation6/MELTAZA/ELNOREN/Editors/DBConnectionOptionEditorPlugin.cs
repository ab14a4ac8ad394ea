/*
 * Hosts a DBConnectionOptionEditor, created when the base plugin asks for its editor instance, and
 * reports plugin index 40 and group index 10.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class DBConnectionOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new DBConnectionOptionEditor();
        }

        public override double PluginIndex
        {
            get { return 40.0; }
        }

        public override double GroupIndex
        {
            get { return 10.0; }
        }
    }
}
