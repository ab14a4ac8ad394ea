using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// What the about wrapper hands a legacy about plugin: a text and the data blob whose state
    /// holds the translations, root path and versions.
    /// </summary>
    public class LegacyAboutPluginContext : IAboutPluginContext
    {
        public LegacyAboutPluginContext(string anyText, object anyObject)
        {
            AnyText = anyText;
            AnyObject = anyObject;
        }

        public string AnyText { get; set; }
        public object AnyObject { get; set; }
    }
}
