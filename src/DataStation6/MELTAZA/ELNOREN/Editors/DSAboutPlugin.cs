/*
 * Registers the about box as a plugin. It creates a DSAbout when the base asks for an editor, and
 * it reports index 10.
 */
using MELTAZA.ELNOREN.Editors;

using System.Windows;


namespace MELTAZA.ELNOREN.Editors
{
    public class DSAboutPlugin : AboutPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            base.DocumentEditor = new DSAbout();
        }

        public override double PluginIndex
        {
            get { return 10.0; }
        }
    } // End of class DSAboutPlugin
}
