using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Forms.WPF
{
  /// <summary>
  /// Extends the WPF TreeView to allow bringing items into view by index
  /// </summary>
  public class OBTreeView : TreeView
  {
    /// <summary>
    /// Bring up item on index into view
    /// </summary>
    /// <param name="index"></param>
    public void BringIntoView(int index)
    {
      // Depth-first search returning the first match, so only the outermost
      // OBVirtualizingStackPanel is used. Null when the template has no such panel, for example
      // before the template is applied.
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
      // Children are searched in order and each child's subtree before its next sibling, so the
      // first match in depth-first order wins.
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

          // Recurse only when the child itself is not a T, so a match nested inside a T is never
          // returned.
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
