

/*
 * Plugs a DSPrintOptionEditor into the DocumentEditorPlugin base, assigning a new instance to
 * DocumentEditor whenever CreateDocumentEditorInstance runs.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class DSPrintOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new DSPrintOptionEditor();
        }

        /// <summary>
        /// At 10.0 this is the lowest PluginIndex of the four editor plugins, which all share
        /// GroupIndex 10.0.
        /// </summary>
        public override double PluginIndex
        {
            get { return 10.0; }
        }

        public override double GroupIndex
        {
            get { return 10.0; }
        }


    }
}
