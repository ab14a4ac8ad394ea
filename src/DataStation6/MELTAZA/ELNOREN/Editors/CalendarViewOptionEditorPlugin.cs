

/*
 * Plugs a CalendarViewOptionEditor into the DocumentEditorPlugin base, building a new instance
 * each time CreateDocumentEditorInstance runs.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class CalendarViewOptionEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            this.DocumentEditor = new CalendarViewOptionEditor();
        }

        /// <summary>
        /// Fixed at 30.0, the same value OrderingOptionEditorPlugin returns; GroupIndex below is
        /// 10.0 in all four plugins.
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
