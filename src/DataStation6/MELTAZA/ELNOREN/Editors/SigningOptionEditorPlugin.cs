

/*
 * Plugs a SigningOptionEditor into the DocumentEditorPlugin base, assigning a newly built editor
 * to DocumentEditor on each CreateDocumentEditorInstance call.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class SigningOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new SigningOptionEditor();
        }

        /// <summary>
        /// Returns 20.0, between the print plugin's 10.0 and the 30.0 used by the calendar and
        /// ordering plugins.
        /// </summary>
        public override double PluginIndex
        {
            get { return 20.0; }
        }

        public override double GroupIndex
        {
            get { return 10.0; }
        }


    }
}
