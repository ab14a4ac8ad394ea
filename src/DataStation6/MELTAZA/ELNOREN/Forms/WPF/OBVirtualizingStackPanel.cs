using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.WPF
{
  /// <summary>
  /// Extends the WPF VirtualizingStackPanel to make using BII by index public
  /// </summary>
  public class OBVirtualizingStackPanel : VirtualizingStackPanel
  {
    /// <summary>
    /// Brings item on index into view
    /// </summary>
    /// <param name="index"></param>
    public void BringIntoView(int index)
    {
      // BringIndexIntoView is protected on VirtualizingStackPanel; this wrapper exposes it. It
      // realizes the container at that index even when it is virtualized away.
      this.BringIndexIntoView(index);
    }
  }
}
