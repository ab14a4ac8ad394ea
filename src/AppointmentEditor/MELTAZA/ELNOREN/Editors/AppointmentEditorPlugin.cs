using System.ComponentModel.Composition;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The calendar plugin: hosts the AppointmentEditor. CalendarWindow finds it by MEF in the
    /// Calendar folder (PluginCategory "Calendar").
    /// </summary>
    [Export(typeof(IDSPlugin))]
    [ExportMetadata("PluginCategory", "Calendar")]
    [ExportMetadata("PluginIndex", 10d)]
    public class AppointmentEditorPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new AppointmentEditor();
        }

        public override double PluginIndex
        {
            get { return 10; }
        }

        public override string Name
        {
            get { return "AppointmentEditorPlugin"; }
        }

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            IDSPluginActionResponse response = base.Do(action);
            // CalendarWindow asks for this before it refreshes the view grid.
            if (response.Result == ActionResult.Nothing && action.ActionType == "PrepareForRefresh")
            {
                EnsureDocumentEditorInstanceCreated();
                ((AppointmentEditor)DocumentEditor).PrepareForRefresh();
                response.Result = ActionResult.Handled;
            }
            return response;
        }
    }
}
