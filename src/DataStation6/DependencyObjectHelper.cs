/*
 * Finds elements in a WPF element tree, walking either the visual tree or the logical tree, whose
 * markup properties include one with a given name, and appends each such element to a list the
 * caller supplies. Each recursive walk checks the current node before its children, so ancestors
 * land in the list ahead of their descendants. A node's candidate properties come from the markup
 * object that MarkupWriter reports for it: the dependency-backed properties plus the attached
 * ones, joined into one list.
 */
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup.Primitives;
using System.Windows.Media;

public static class DependencyObjectHelper
{
    /// <summary>
    /// The caller owns the list and passes an empty one in; every level of recursion appends to
    /// that same list.
    /// </summary>
    public static void GetSourcesRecursiveVisual(string propertyName, DependencyObject root, List<object> sources)
    {
        List<DependencyProperty> dependencyProperties = DependencyObjectHelper.GetDependencyProperties(root);
        // A property that is both a plain and an attached property appears twice in the list, so
        // the loop stops at the first match.
        dependencyProperties.AddRange((IEnumerable<DependencyProperty>)DependencyObjectHelper.GetAttachedProperties(root));
        foreach (DependencyProperty dependencyProperty in dependencyProperties)
        {
            // The null check matters because GetAttachedProperties adds entries without checking
            // for a dependency property, so that list can hold nulls.
            if (dependencyProperty != (DependencyProperty)null && dependencyProperty.Name == propertyName)
            {
                sources.Add((object)root);
                break;
            }
        }

        // The child count comes from the EnumerateVisualChildren extension, and children are then
        // fetched by index from VisualTreeHelper, so both must report the same number of children.
        // A leaf yields zero and the recursion ends there.
        int count1 = ((IEnumerable<DependencyObject>)root.EnumerateVisualChildren()).ToList<DependencyObject>().Count;
        if (count1 > 0)
        {
            for (int index = 0; index < count1; ++index)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, index);
                DependencyObjectHelper.GetSourcesRecursiveVisual(propertyName, child, sources);
            }
        }
    }


    /// <summary>
    /// Same match-then-recurse walk as the visual version, but over logical children, so elements
    /// that exist only in a template's visual tree are not visited.
    /// </summary>
    public static void GetSourcesRecursiveLogical(string propertyName, DependencyObject root, List<object> sources)
    {
        List<DependencyProperty> dependencyProperties = DependencyObjectHelper.GetDependencyProperties(root);
        dependencyProperties.AddRange((IEnumerable<DependencyProperty>)DependencyObjectHelper.GetAttachedProperties(root));
        foreach (DependencyProperty dependencyProperty in dependencyProperties)
        {
            if (dependencyProperty != (DependencyProperty)null && dependencyProperty.Name == propertyName)
            {
                sources.Add((object)root);
                break;
            }
        }

        if (((IEnumerable<DependencyObject>)root.EnumerateLogicalChildren()).ToList<DependencyObject>().Count > 0)
        {
            // The logical children are enumerated a second time and materialised into a list
            // before the recursion runs.
            foreach (DependencyObject dependencyObject in ((IEnumerable<DependencyObject>)root.EnumerateLogicalChildren()).ToList<DependencyObject>())
                DependencyObjectHelper.GetSourcesRecursiveLogical(propertyName, dependencyObject, sources);
        }
    }



    /// <summary>
    /// Keeps only markup properties backed by a dependency property and skips plain CLR ones.
    /// Returns an empty list when no markup object is produced.
    /// </summary>
    public static List<DependencyProperty> GetDependencyProperties(object element)
    {
        List<DependencyProperty> dependencyPropertyList = new List<DependencyProperty>();
        MarkupObject markupObjectFor = MarkupWriter.GetMarkupObjectFor(element);
        if (markupObjectFor != null)
        {
            foreach (MarkupProperty property in markupObjectFor.Properties)
            {
                if (property.DependencyProperty != null)
                    dependencyPropertyList.Add(property.DependencyProperty);
            }
        }
        return dependencyPropertyList;
    }

    public static List<DependencyProperty> GetAttachedProperties(object element)
    {
        List<DependencyProperty> dependencyPropertyList = new List<DependencyProperty>();
        MarkupObject markupObjectFor = MarkupWriter.GetMarkupObjectFor(element);
        if (markupObjectFor != null)
        {
            foreach (MarkupProperty property in markupObjectFor.Properties)
            {
                // Entries are filtered on IsAttached alone, without checking DependencyProperty
                // for null.
                if (property.IsAttached)
                    dependencyPropertyList.Add(property.DependencyProperty);
            }
        }
        return dependencyPropertyList;
    }

}
