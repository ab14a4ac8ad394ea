using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// The children of an element in the visual and in the logical tree, as DependencyObjectHelper walks them.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        public static IEnumerable<DependencyObject> EnumerateVisualChildren(this DependencyObject root)
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int index = 0; index < count; ++index)
                yield return VisualTreeHelper.GetChild(root, index);
        }

        public static IEnumerable<DependencyObject> EnumerateLogicalChildren(this DependencyObject root)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(root))
            {
                if (child is DependencyObject dependencyObject)
                    yield return dependencyObject;
            }
        }
    }
}
