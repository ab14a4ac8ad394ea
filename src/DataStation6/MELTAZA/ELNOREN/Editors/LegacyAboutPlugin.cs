using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The basic about page of an installed legacy app without an about DLL of its own: name,
    /// version, detail text and, for some apps, the CE mark.
    /// </summary>
    public class LegacyAboutPlugin : AboutPlugin
    {
        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new LegacyAbout();
        }

        protected override void SetVersionToDisplay(IDSPluginAction action, IDSPluginActionResponse response)
        {
            base.SetVersionToDisplay(action, response);
            LegacyAbout legacyAbout = (LegacyAbout)DocumentEditor;
            legacyAbout.ShowCEMark = (bool)action.GetActionDataValue("ShowCEMark", legacyAbout.ShowCEMark);
        }
    }
}
