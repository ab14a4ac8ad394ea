/*
 * Carries free text and an arbitrary object from the host to a plugin.
 */
namespace MELTAZA.ELNOREN.Tools
{
    public interface IAboutPluginContext
    {
        string AnyText { get; set; }
        object AnyObject { get; set; }
    }
}
