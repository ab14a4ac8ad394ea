/*
 * Hosts a DSGroupsOptionEditor, created when the base plugin asks for its editor instance; reports
 * plugin index 50 and group index 10.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class DSGroupsOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new DSGroupsOptionEditor();
        }

        public override double PluginIndex
        {
            get { return 50.0; }
        }

        public override double GroupIndex
        {
            get { return 10.0; }
        }
    }
}
