/*
 * Contract a host uses to identify an about plugin, hand it a context through PerformAction and
 * show its user control.
 */
using System.Windows.Forms;
namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Interface for creating an AboutPlugin
    /// </summary>
    public interface IAboutPlugin
    {
        string Identifier { get; }
        string Name { get; }
        void PerformAction(IAboutPluginContext context);
        string ToString();
        UserControl ProvidedUserControl { get; }
        bool AppdefCompatibility { get; }
    }
}
