/*
 * Extends the base plugin manager so that validating a plugin also asks the plugin for its own
 * editor verdict. Base validation runs first, then a "GetStatus" action carrying the check flags
 * is sent to the plugin.
 */
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Plugins
{
    public class DocumentEditorPluginManager : DSPluginManager
    {
        #region constructors & destructors

        public DocumentEditorPluginManager() : base()
        {}

        public DocumentEditorPluginManager(string language) : base(language)
        {}

        public DocumentEditorPluginManager(string language, Menu mainMenu) 
            : base(language, mainMenu)
        {}
        #endregion

        #region methods

        public override bool InitialisePlugins()
        {
            return base.InitialisePlugins();
        }

        public override MELTAZA.ELNOREN.Data.ValidityStatus ValidatePlugin(IDSPlugin plugin, 
            IUserMessages userMessages, bool excludeLegacyEditors, bool validateForSaveAs)
        {
            // This base result is what gets returned when the plugin is null or its status action
            // does not succeed.
            var str = base.ValidatePlugin(plugin, userMessages, excludeLegacyEditors, 
                validateForSaveAs);

            if (plugin != null)
            {
                // is this plugin valid according to the editor
                var statusAction = new DSPluginAction("GetStatus");
                statusAction.SetActionDataValue("CheckEditorValidity", true);
                statusAction.SetActionDataValue("ExcludeLegacyEditors", excludeLegacyEditors);
                statusAction.SetActionDataValue("ValidateForSaveAs", validateForSaveAs);
                if (userMessages != null)
                {
                    // Added only when present, so the plugin receives no "UserMessages" entry at
                    // all for a null argument.
                    statusAction.SetActionDataValue("UserMessages", userMessages);
                }
                var resp = plugin.PerformAction(statusAction);
                if(resp.Result == ActionResult.Success)
                {
                    // A successful reply replaces the base result outright, so a plugin can turn
                    // an invalid base status back into Valid.
                    str = (MELTAZA.ELNOREN.Data.ValidityStatus)resp.GetResponseDataValue("EditorValidity",
                        MELTAZA.ELNOREN.Data.ValidityStatus.Valid);
                }
            }
            return str;
        }

        #endregion
    }
}
