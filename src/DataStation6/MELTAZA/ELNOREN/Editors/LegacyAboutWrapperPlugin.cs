using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The about page of a legacy app that ships its own about DLL: the wrapper hosts the
    /// IAboutPlugin's WinForms control, fed with the legacy root path and the app's versions.
    /// </summary>
    public class LegacyAboutWrapperPlugin : AboutPlugin
    {
        public LegacyAboutWrapperPlugin(IAboutPlugin legacyAboutPlugin, string obRootPath)
        {
            LegacyAboutPlugin = legacyAboutPlugin;
            OBRootPath = obRootPath;
        }

        public IAboutPlugin LegacyAboutPlugin { get; private set; }

        public string OBRootPath { get; private set; }

        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new LegacyAboutWrapper { LegacyAboutPlugin = LegacyAboutPlugin, OBRootPath = OBRootPath };
        }

        protected override void SetVersionToDisplay(Plugins.IDSPluginAction action, Plugins.IDSPluginActionResponse response)
        {
            base.SetVersionToDisplay(action, response);
            LegacyAboutWrapper wrapper = (LegacyAboutWrapper)DocumentEditor;
            wrapper.FullAppVersion = (string)action.GetActionDataValue("FullAppVersion", wrapper.AppVersion);
        }
    }
}
