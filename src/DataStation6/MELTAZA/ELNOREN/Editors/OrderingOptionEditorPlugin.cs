

/*
 * Plugs an OrderingOptionEditor into the DocumentEditorPlugin base, creating a new instance on
 * each call of CreateDocumentEditorInstance.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class OrderingOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new OrderingOptionEditor();
        }

        /// <summary>
        /// Returns 30.0, the same as CalendarViewOptionEditorPlugin, so PluginIndex alone does not
        /// tell these two plugins apart.
        /// </summary>
        public override double PluginIndex
        {
            get { return 30.0; }
        }

        public override double GroupIndex
        {
            get { return 10.0; }
        }


    }
}
