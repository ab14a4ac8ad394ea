using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// A panel whose background shows a page image (a printed form) behind the controls laid over
    /// it.
    /// </summary>
    public class FlipPanel : Grid
    {
    }
}
