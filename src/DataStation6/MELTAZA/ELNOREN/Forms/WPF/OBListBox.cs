using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Forms.WPF
{
  /// <summary>
  /// Extends the WPF ListBox to allow bringing items into view by index
  /// </summary>
  public class OBListBox : ListBox
  {
    /// <summary>
    /// Bring up item on index into view
    /// </summary>
    /// <param name="index"></param>
    public void BringIntoView(int index)
    {
      // Works only when the items panel template uses OBVirtualizingStackPanel; otherwise the call
      // silently does nothing.
      var virtualizingPanel = FindVisualChild<OBVirtualizingStackPanel>(this);
      if (virtualizingPanel != null)
        virtualizingPanel.BringIntoView(index);
    }

    /// <summary>
    /// Tries to find a visual childobjet of type T a strarting point visual
    /// </summary>
    /// <typeparam name="T">Type of searched visual child</typeparam>
    /// <param name="visual">Dependency object to serach childs in</param>
    /// <returns>Visual child, or null</returns>
    private T FindVisualChild<T>(Visual visual)
      where T : Visual
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
      {
        Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
        if (child != null)
        {
          T correctlyTyped = child as T;
          if (correctlyTyped != null)
          {
            return correctlyTyped;
          }

          // Depth-first: a child's subtree is fully searched before its next sibling.
          T descendent = FindVisualChild<T>(child);
          if (descendent != null)
          {
            return descendent;
          }
        }
      }

      return null;
    }
  }
}
