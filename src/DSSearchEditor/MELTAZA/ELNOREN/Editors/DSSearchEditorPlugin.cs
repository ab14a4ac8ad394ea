using System.ComponentModel.Composition;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The search plugin: hosts the DSSearchEditor. SearchWindow finds it by MEF in the
    /// DataStation6\Search folder (PluginCategory "Search") and initialises it with the data
    /// layer and the special action (mailing search, patient or job ID search).
    /// </summary>
    [Export(typeof(IDSPlugin))]
    [ExportMetadata("PluginCategory", "Search")]
    [ExportMetadata("PluginIndex", 10d)]
    public class DSSearchEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new DSSearchEditor();
        }

        public override double PluginIndex
        {
            get { return 10; }
        }

        public override string Name
        {
            get { return "DSSearchEditorPlugin"; }
        }

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            if (action.ActionType == "Initialise")
            {
                // DSSearchEditor.Initialise hands these to the search control.
                EnsureDocumentEditorInstanceCreated();
                DSSearchEditor editor = (DSSearchEditor)DocumentEditor;
                editor.DataLayer = action.GetActionDataValue("DataLayer", null) as IDataLayer;
                editor.SpecialAction = action.GetActionDataValue("SpecialAction", null) as IDSPluginAction;
            }

            IDSPluginActionResponse response = base.Do(action);
            if (response.Result == ActionResult.Nothing &&
                (action.ActionType == "SearchForPatientID" || action.ActionType == "SearchForJobID"))
            {
                EnsureDocumentEditorInstanceCreated();
                ((DSSearchEditor)DocumentEditor).RequestSearch(action);
                response.Result = ActionResult.Handled;
            }
            return response;
        }
    }
}
