using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Eventargs for an event, that signals request for closing a list of plugins.
    /// </summary>
    public class RequestClosePluginsEventArgs : RequestCloseEventArgs
    {
        /// <summary>
        /// The list is kept by reference, so changes the caller makes to it later are seen by
        /// handlers.
        /// </summary>
        private IList<IDSPlugin> pluginsToClose;
        private string scope;

        /// <summary>
        /// Getter for pluginsToClose property
        /// </summary>
        public IList<IDSPlugin> PluginsToClose
        {
            get { return this.pluginsToClose; }
        }

        /// <summary>
        /// Getter for scope property
        /// </summary>
        public string Scope
        {
            get { return this.scope; }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="pluginsToClose"></param>
        /// <param name="closeScope"></param>
        /// <param name="discardChanges"></param>
        public RequestClosePluginsEventArgs(IList<IDSPlugin> pluginsToClose, string closeScope, bool discardChanges)
        {
            // No null check is made on the list or scope; handlers receive whatever was passed in.
            this.pluginsToClose = pluginsToClose;
            this.scope = closeScope;

            // Routed through the base property because its setter is protected and the backing
            // field is private there.
            this.DiscardChanges = discardChanges;
        }
    }
}
