/*
 * Supplies a B1HomeDocumentEditor as this plugin's document editor, gives the plugin fixed
 * ordering values within "HomeGroup", and handles a "SelectItem" action. The action is passed to
 * the editor only when the base class leaves it unhandled.
 */
using MELTAZA.ELNOREN.Plugins;
using System;

namespace MELTAZA.ELNOREN.Editors
{
	public class B1HomeDocumentEditorPlugin : DocumentEditorPlugin
	{
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new B1HomeDocumentEditor();
        }

        public override double PluginIndex
        {
            get
            {
                return -1.0;
            }
        }

        public override double GroupIndex
        {
            get
            {
                return -100.0;
            }
        }

        public override string GroupName
        {
            get
            {
                return "HomeGroup";
            }
        }

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            IDSPluginActionResponse response = base.Do(action);
            // The base class gets the first chance at every action, so a "SelectItem" it already
            // handles never reaches the editor here.
            if (response.Result == MELTAZA.ELNOREN.Plugins.ActionResult.NotHandled)
            {
                switch (action.ActionType)
                {
                    case "SelectItem":
                        DoSelectItem(action, response);
                        break;
                    default:
                        break;
                }
            }

            return response;
        }

        private void DoSelectItem(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing "ItemGuid" entry falls back to Guid.Empty.
            Guid itemID = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
            // An empty Guid leaves the response NotHandled rather than Failed.
            if (itemID != Guid.Empty)
            {
                // The cast depends on CreateDocumentEditorInstance having assigned a
                // B1HomeDocumentEditor. The editor's true or false result becomes Success or
                // Failed.
                if (((B1HomeDocumentEditor)DocumentEditor).SelectItem(itemID))
                    response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
                else
                    response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failed;
            }
        }
    }
}
