/*
 * Searches a page's element tree depth-first for a FrameworkElement with the given name. For each
 * element it tries the element's own name, then its name scope, then its logical children, then
 * its visual children.
 */
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// Finds named elements on a fixed page, through the name scopes and then the logical and
    /// visual trees.
    /// </summary>
    public static class DSFixedPage
    {
        public static FrameworkElement FindElement(DependencyObject root, string name)
        {
            FrameworkElement element = root as FrameworkElement;
            if (element == null)
                return null;
            if (element.Name == name)
                return element;
            // FindName reaches names inside templates that were loaded with their own name scope,
            // such as the "Page" template's "PageNumber", without walking through them.
            FrameworkElement found = element.FindName(name) as FrameworkElement;
            if (found != null)
                return found;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                // Children that are not FrameworkElements, such as strings or plain visuals,
                // return null, and their branches are not searched.
                found = FindElement(child as DependencyObject, name);
                if (found != null)
                    return found;
            }
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                found = FindElement(VisualTreeHelper.GetChild(element, i), name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
