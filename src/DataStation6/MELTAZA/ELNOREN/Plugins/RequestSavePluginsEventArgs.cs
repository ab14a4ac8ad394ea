using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Eventargs for an event, that signals request for saving a list of plugins.
    /// </summary>
    public class RequestSavePluginsEventArgs : EventArgs
    {
        /// <summary>
        /// Successful starts false and is set by the handler to report the save result.
        /// </summary>
        private bool successful;
        private IList<IDSPlugin> pluginsToSave;
        private string scope;

        /// <summary>
        /// Getter and setter for successful property
        /// </summary>
        public bool Successful
        {
            set { this.successful = value; }
            get { return this.successful; }
        }

        /// <summary>
        /// Getter for pluginsToSave property
        /// </summary>
        public IList<IDSPlugin> PluginsToSave
        {
            get { return this.pluginsToSave; }
        }

        /// <summary>
        ///  Getter for scope property
        /// </summary>
        public string Scope
        {
            get { return this.scope; }
        }

        /// <summary>
        /// SaveAs, SaveAsName and SaveMode are not set in the constructor, so they hold their
        /// defaults until assigned.
        /// </summary>
        public bool SaveAs { get; set; }

        public string SaveAsName { get; set; }

        public SaveMode SaveMode { get; set; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="pluginsToSave"></param>
        /// <param name="saveScope"></param>
        public RequestSavePluginsEventArgs(IList<IDSPlugin> pluginsToSave, string saveScope)
        {
            // The list is kept by reference, not copied, and neither argument is checked for null.
            this.pluginsToSave = pluginsToSave;
            this.scope = saveScope;
        }
    }
}
