/*
 * Supplies a new JobDetailsEditor as the document editor and reports fixed index values, 10 for
 * the plugin and 50 for its group.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class JobDetailsEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new JobDetailsEditor();
        }

        public override double PluginIndex
        {
            get { return 10d; }
        }

        public override double GroupIndex
        {
            get
            {
                return 50;
            }
        }
    }
}
