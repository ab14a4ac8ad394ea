/*
 * Event-argument types: one names an option editor and has a settable Success flag that a handler
 * can write back, the other carries the plugin an event concerns, fixed at construction.
 */
using MELTAZA.ELNOREN.Plugins;
using System;

namespace MELTAZA.ELNOREN.Tools
    {
    public class ShowOptionsDialogEventArgs : EventArgs
        {
        public string OptionEditorID { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// Chains to the other constructor, leaving OptionEditorID null.
        /// </summary>
        public ShowOptionsDialogEventArgs() : this(null)
            {

            }

        public ShowOptionsDialogEventArgs(string optionEditorID)
            {
            OptionEditorID = optionEditorID;
            }
        }
    public class PluginRelatedEventArgs : EventArgs
        {
        public IDSPlugin RelatedPlugin { get; private set; }

        public PluginRelatedEventArgs(IDSPlugin relatedPlugin)
            {
            RelatedPlugin = relatedPlugin;
            }
        }
    }
