/*
 * Event data for a plugin action: ActionResponse and Result are read through the current Action on
 * every access, so they follow whatever Response that action holds at that moment.
 */
using System;

namespace MELTAZA.ELNOREN.Plugins
{
    public class DSPluginActionEventArgs : EventArgs
    {
        private IDSPluginAction action;
        private IDSPluginActionResponse actionResponse;

        public DSPluginActionEventArgs(IDSPluginAction action)
        {
            this.action = action;
        }

        public IDSPluginActionResponse ActionResponse
        {
            get
            {
                return Action.Response;
            }
        }

        public ActionResult Result
        {
            get
            {
                // When the action has no response yet, Result reports Unknown instead of failing
                // on null.
                if (ActionResponse != null)
                    return ActionResponse.Result;
                else
                    return ActionResult.Unknown;
            }
        }

        public IDSPluginAction Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }

        }

    }
}
