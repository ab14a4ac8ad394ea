/*
 * Connects the about editor to the plugin host by creating an AboutEditor as its document editor.
 * It adds one action, SetVersionToDisplay, which copies version, name and detail from the action's
 * data onto that editor. The base Do runs first, and only actions it leaves with Result Nothing
 * reach this switch.
 */
using DSPluginAction = MELTAZA.ELNOREN.Plugins.IDSPluginAction;
using DSPluginActionResponse = MELTAZA.ELNOREN.Plugins.IDSPluginActionResponse;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    public class AboutPlugin : DocumentEditorPlugin
    {
        protected override void CreateDocumentEditorInstance ()
        {
            DocumentEditor = new AboutEditor();
        }

        public override double PluginIndex
        {
            get { return 10; }
        }

        protected override DSPluginActionResponse Do(DSPluginAction action)
        {
            DSPluginActionResponse commonResponse = base.Do(action);
            // If the base already handled the action, its response is returned unchanged, and
            // unknown action types also return with Result still Nothing.
            if (commonResponse.Result == ActionResult.Nothing)
            {
                string actionType = action.ActionType;
                switch (actionType)
                {
                    case "SetVersionToDisplay":
                        SetVersionToDisplay(action, commonResponse);
                        break;
                }
            }
            return commonResponse;
        }

        protected virtual void SetVersionToDisplay(DSPluginAction action, DSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();
            AboutEditor thisEditor = (AboutEditor)DocumentEditor;
            // Each lookup passes the editor's current value as its fallback argument.
            thisEditor.AppVersion = (string)action.GetActionDataValue("AppVersion", thisEditor.AppVersion);
            thisEditor.AppName = (string)action.GetActionDataValue("AppName", thisEditor.AppName);
            thisEditor.AppDetail = (string)action.GetActionDataValue("AppDetail", thisEditor.AppDetail);
            response.Result = ActionResult.Handled;
        }
    }
}
