/*
 * Extends DocumentEditorPlugin to create a DSGeneralOptionEditor as its document editor, and
 * reports the fixed value 10 for both PluginIndex and GroupIndex.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class DSGeneralOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new DSGeneralOptionEditor();
        }

       
        public override double PluginIndex
        {
            get { return 10; }
        }

        public override double GroupIndex
        {
            get { return 10; }
        }
        
    }
}
