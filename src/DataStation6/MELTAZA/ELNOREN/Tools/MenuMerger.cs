using MELTAZA.ELNOREN.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Controller class that merges the items of a source menu into a target menu, based on names and locations. 
    /// </summary>
    public class MenuMerger
    {
        /// <summary>
        /// Target menu to merge into. This must be set before MergeSourceContextMenu is called. 
        /// </summary>
        public Menu TargetMenu { get; set; }

        /// <summary>
        /// Collection of source menu items that were merged into the target menu. 
        /// </summary>
        public IList<IMergableMenuItem> SourceMenuItems { get; protected set; }

        /// <summary>
        /// Initialzes a new MenuMerger instance. 
        /// </summary>
        public MenuMerger()
        {
            SourceMenuItems = new List<IMergableMenuItem>();
        }

        /// <summary>
        /// Merges the supplied source context menu into the target menu. 
        /// </summary>
        /// <param name="sourceContextMenu">Source menu to merge into target menu.</param>
        public void MergeSourceContextMenu(ContextMenu sourceContextMenu)
        {
            // Every top-level item of the context menu that is mergeable is merged; other item
            // types are skipped.
            foreach (IMergableMenuItem mergableMenuItem in sourceContextMenu.Items.OfType<IMergableMenuItem>())
            {
                MergeMenuItem(mergableMenuItem);
            }
        }

        /// <summary>
        /// Un-merge the given source context menu from the target menu. 
        /// </summary>
        /// <param name="sourceContextMenu">Source menu to un-merge.</param>
        public void UnMergeSourceContextMenu(ContextMenu sourceContextMenu)
        {
            foreach (IMergableMenuItem mergableMenuItem in sourceContextMenu.Items.OfType<IMergableMenuItem>())
            {
                UnMergeMenuItem(mergableMenuItem);
            }
        }

        /// <summary>
        /// Links a source item to a target item at the same name path, creating the target when
        /// none exists, and then merges the source's children under it.
        /// </summary>
        private void MergeMenuItem(IMergableMenuItem mergableMenuItem)
        {
            bool foundMatch = false;
            IMergeTargetMenuItem mergeMatch = FindMatchingTargetMenuItem(mergableMenuItem, true);

            if (mergeMatch != null)
            {
                // A target item shared by several source menus is counted once for each merge.
                // UnMergeMenuItem decrements the count and removes the item when it reaches zero.
                mergeMatch.ReferenceCount++;
                foundMatch = true;
            }

            if (foundMatch == true)
            {
                mergeMatch.LinkToSourceItem(mergableMenuItem);
                // Children are merged only the first time this source item is seen, which stops a
                // repeated merge of the same source from recursing again. The reference count
                // above is still incremented on every call.
                if (SourceMenuItems.Contains(mergableMenuItem) == false)
                {
                    SourceMenuItems.Add(mergableMenuItem);
                    // Attempt to merge any new children that were inserted into the source  
                    if (mergableMenuItem.Items != null)
                    {
                        foreach (IMergableMenuItem mergableChildMenuItem in mergableMenuItem.Items)
                        {
                            MergeMenuItem(mergableChildMenuItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses MergeMenuItem: it unlinks the item, unmerges its children, and releases one
        /// reference on the target item.
        /// </summary>
        private void UnMergeMenuItem(IMergableMenuItem mergableMenuItem)
        {
            IMergeTargetMenuItem mergeMatch = FindMatchingTargetMenuItem(mergableMenuItem, false);

            if (mergeMatch != null)
            {
                mergeMatch.UnlinkFromSourceItem(mergableMenuItem);

                if (SourceMenuItems.Contains(mergableMenuItem) == true)
                {
                    SourceMenuItems.Remove(mergableMenuItem);
                }

                // Attempt to un-merge any children of the source  
                if (mergableMenuItem.Items != null)
                {
                    foreach (IMergableMenuItem mergableChildMenuItem in mergableMenuItem.Items)
                    {
                        UnMergeMenuItem(mergableChildMenuItem);
                    }
                }

                mergeMatch.ReferenceCount--;

                // The target item is removed only after the last source linked to it has been
                // unmerged. Because children are unmerged first, a target parent always outlives
                // its merged children.
                if (mergeMatch.ReferenceCount <= 0)
                {
                    // Separators are not removed here, so their reference count can drop to zero
                    // while they stay in the target menu.
                    if (mergeMatch is MenuItem)
                    {
                        object parent = (mergeMatch as MenuItem).Parent;
                        RemoveMergedMenuItem(parent, mergeMatch);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a source item to its target item by its name path from the root of TargetMenu.
        /// TargetMenu must not be null.
        /// </summary>
        private IMergeTargetMenuItem FindMatchingTargetMenuItem(IMergableMenuItem mergableMenuItem, bool autoCreate)
        {
            IMergeTargetMenuItem matchingTargetMenuItem = null;
            List<string> mergableMenuGlobalPath = GetGlobalPath(mergableMenuItem);
            matchingTargetMenuItem = FindMatchingTargetMenuItem(TargetMenu, TargetMenu.Items, mergableMenuGlobalPath, mergableMenuItem, autoCreate);
            if (matchingTargetMenuItem != null)
            {
                // A negative severity level turns on logging of every successful insert. Failures
                // are always logged.
                if (OBLogger.LogSeverityLevel < 0)
                {
                    List<string> menuPath = GetGlobalPath(mergableMenuItem);
                    OBLogger.WriteOBLog("Menu Merging", "Inserted menu item: " + string.Join("/", menuPath) + " with MergePosition " + matchingTargetMenuItem.MergePosition, -1);
                }
            }
            else
            {
                List<string> menuPath = GetGlobalPath(mergableMenuItem);
                OBLogger.WriteOBLog("Menu Merging", "Error inserting menu item: " + string.Join("/", menuPath), -1);
            }

            return matchingTargetMenuItem;
        }

        private IMergeTargetMenuItem FindMatchingTargetMenuItem(object parentMenuItem, ItemCollection menuItemsCollection,
                                                               List<string> menuGlobalPath, IMergableMenuItem menuItemToMerge, bool autoCreate)
        {
            IMergeTargetMenuItem matchingTargetMenuItem = null;

            // determine the top level of the menuGlobalPath heirarchy...
            // findMatchingItem on the current top level menuItem
            //  the current item is a match
            //      the list contains one item - return the matching item
            //      the list contains more items - step into the next level of the tree, removing the first item from the list...
            string nextPathElement = menuGlobalPath[0];

            // Every item in the collection is cast to IMergeTargetMenuItem for the name test, and
            // the first name match wins when two items share a GlobalMenuName.
            IMergeTargetMenuItem matchingTargetMenuBaseItem = (from IMergeTargetMenuItem mergeTargetMenuItem in menuItemsCollection
                                                               where mergeTargetMenuItem.GlobalMenuName == nextPathElement
                                                               select mergeTargetMenuItem).FirstOrDefault();

            // Only the last element of the path is ever created. If an intermediate element has no
            // match, the search returns null even when autoCreate is true, so a parent must
            // already be merged before its children can be.
            if (menuGlobalPath.Count == 1)
            {
                if (matchingTargetMenuBaseItem == null && autoCreate == true)
                {
                    // create the new items only if they don't exist already...
                    matchingTargetMenuItem = CreateMergeTargetMenuItem(parentMenuItem, menuItemToMerge);
                }
                else
                {
                    matchingTargetMenuItem = matchingTargetMenuBaseItem;
                }
            }
            else if (matchingTargetMenuBaseItem != null)
            {
                // This shortens the caller's list in place. Each call to
                // FindMatchingTargetMenuItem builds a fresh path list for this reason, and the
                // list cannot be reused after the search.
                menuGlobalPath.RemoveAt(0);
                matchingTargetMenuItem = FindMatchingTargetMenuItem(matchingTargetMenuBaseItem, matchingTargetMenuBaseItem.Items, menuGlobalPath, menuItemToMerge, autoCreate);
            }
            // otherwise return the matchingTargetMenuItem==null and exit the function


            return matchingTargetMenuItem;
        }

        private IMergeTargetMenuItem CreateMergeTargetMenuItem(object parentMenuItem, IMergableMenuItem menuItemToMerge)
        {
            IMergeTargetMenuItem matchingMergeTargetMenuItem = null;

            // Only MenuItem and Separator sources produce a target item. For any other type this
            // returns null, and InsertNewMenuItemInCollection then skips the insert.
            if (menuItemToMerge is MenuItem)
            {
                MergeTargetMenuItem newMergeTargetMenuItem = new MergeTargetMenuItem();
                MenuItem sourceMenuItem = (MenuItem)menuItemToMerge;

                newMergeTargetMenuItem.GlobalMenuName = menuItemToMerge.GlobalMenuName;

                // copy values over into new MergeTargetMenuItem
                // for header, if the header value is an image - make a copy of it - otherwise, you will recieve runtime error
                // for that object already being a child of another object
                if (sourceMenuItem.Header is Image)
                {
                    Image sourceImage = sourceMenuItem.Header as Image;
                    // A WPF element can have only one logical parent, so the Image is rebuilt with
                    // the same source and sizing instead of being shared between the two menus.
                    newMergeTargetMenuItem.Header = new Image()
                        {
                            Source = sourceImage.Source,
                            Height = sourceImage.Height,
                            Width = sourceImage.Width,
                            Stretch = sourceImage.Stretch,
                            StretchDirection = sourceImage.StretchDirection
                        };
                }
                else
                {
                    newMergeTargetMenuItem.Header = sourceMenuItem.Header;
                }

                newMergeTargetMenuItem.Visibility = sourceMenuItem.Visibility;
                newMergeTargetMenuItem.IsEnabled = sourceMenuItem.IsEnabled;
                newMergeTargetMenuItem.IsCheckable = sourceMenuItem.IsCheckable;
                // An Icon image is copied like the Header image; other Icon values are assigned by reference.
                if (sourceMenuItem.Icon is Image)
                {
                    Image sourceIcon = sourceMenuItem.Icon as Image;
                    newMergeTargetMenuItem.Icon = new Image()
                        {
                            Source = sourceIcon.Source,
                            Height = sourceIcon.Height,
                            Width = sourceIcon.Width,
                            Stretch = sourceIcon.Stretch,
                            StretchDirection = sourceIcon.StretchDirection
                        };
                }
                else
                {
                    newMergeTargetMenuItem.Icon = sourceMenuItem.Icon;
                }
                newMergeTargetMenuItem.InputGestureText = sourceMenuItem.InputGestureText;
                newMergeTargetMenuItem.MergePosition = menuItemToMerge.MergePosition;

                newMergeTargetMenuItem.VerticalAlignment = sourceMenuItem.VerticalAlignment;
                newMergeTargetMenuItem.HorizontalAlignment = sourceMenuItem.HorizontalAlignment;

                // The bindings are reapplied after the plain values so that a bound Header or Icon
                // overrides the copied snapshot. The target's DataContext is used, not the
                // source's.
                BindingExpression headerBinding = sourceMenuItem.GetBindingExpression(MenuItem.HeaderProperty);
                if (headerBinding != null)
                {
                    newMergeTargetMenuItem.SetBinding(MenuItem.HeaderProperty, headerBinding.ParentBinding);
                }

                BindingExpression iconBinding = sourceMenuItem.GetBindingExpression(MenuItem.IconProperty);
                if (iconBinding != null)
                {
                    newMergeTargetMenuItem.SetBinding(MenuItem.IconProperty, iconBinding.ParentBinding);
                }

                matchingMergeTargetMenuItem = newMergeTargetMenuItem;
            }
            else if (menuItemToMerge is Separator)
            {
                MergeTargetMenuSeparator newMergeTargetMenuSeparator = new MergeTargetMenuSeparator();
                Separator sourceSeparator = (Separator)menuItemToMerge;

                newMergeTargetMenuSeparator.GlobalMenuName = menuItemToMerge.GlobalMenuName;
                newMergeTargetMenuSeparator.Visibility = sourceSeparator.Visibility;
                newMergeTargetMenuSeparator.IsEnabled = sourceSeparator.IsEnabled;
                newMergeTargetMenuSeparator.MergePosition = menuItemToMerge.MergePosition;

                matchingMergeTargetMenuItem = newMergeTargetMenuSeparator;
            }

            // insert the item in the correct location
            ItemCollection itemCollection = null;
            // The new item is inserted only when the parent is the root Menu or a merge target
            // item. For any other parent it is returned without being placed.
            if (parentMenuItem is Menu)
            {
                itemCollection = (parentMenuItem as Menu).Items;
            }
            else if (parentMenuItem is MergeTargetMenuItem)
            {
                itemCollection = (parentMenuItem as MergeTargetMenuItem).Items;
            }

            if (itemCollection != null)
            {
                InsertNewMenuItemInCollection(itemCollection, matchingMergeTargetMenuItem);
            }

            return matchingMergeTargetMenuItem;
        }

        private void RemoveMergedMenuItem(object parentMenuItem, IMergeTargetMenuItem menuItemToRemove)
        {
            if (menuItemToRemove != null)
            {
                if (parentMenuItem is Menu)
                {
                    (parentMenuItem as Menu).Items.Remove(menuItemToRemove);
                }
                else if (parentMenuItem is MergeTargetMenuItem)
                {
                    (parentMenuItem as MergeTargetMenuItem).Items.Remove(menuItemToRemove);
                }
            }
        }

        /// <summary>
        /// Keeps the collection sorted by ascending MergePosition, as long as it was sorted before.
        /// </summary>
        private void InsertNewMenuItemInCollection(ItemCollection existingMenuItems, IMergeTargetMenuItem newItem)
        {
            if (newItem != null)
            {
                int index = 0;
                bool targetItemFound = false;

                // double.MaxValue is taken as "no explicit position" and always appends at the end
                // without scanning the existing items.
                if (newItem.MergePosition == double.MaxValue)
                {
                    existingMenuItems.Add(newItem);
                }
                else
                {
                    // The new item goes in front of the first existing item whose position is
                    // greater than or equal to its own, so an item whose position equals an
                    // existing item's lands before it. With existing positions 10, 20, 30 and a
                    // new position of 20, index stops at 1 and the new item sits between 10 and
                    // 20.
                    foreach (IMergeTargetMenuItem existingMenuItem in existingMenuItems)
                    {
                        if (newItem.MergePosition <= existingMenuItem.MergePosition)
                        {
                            targetItemFound = true;
                            break;
                        }
                        index = index + 1;
                    }

                    if (targetItemFound == true)
                    {
                        existingMenuItems.Insert(index, newItem);
                    }
                    else
                    {
                        existingMenuItems.Add(newItem);
                    }
                }
            }
        }

        private List<string> GetGlobalPath(IMergableMenuItem mergableMenuItem)
        {
            List<string> globalPath = new List<string>();
            IMergableMenuItem currentMergableMenuItem = mergableMenuItem;
            while (currentMergableMenuItem != null)
            {
                // Insert each value at the beginning of the list.  The list order must be
                // reversed from the order starting with the lowest element in the tree to the 
                // highest element in the tree.
                globalPath.Insert(0, currentMergableMenuItem.GlobalMenuName);

                // The walk climbs through logical parents for as long as they are mergeable items.
                // It stops at the first parent that is not, such as the ContextMenu. For an item
                // "Save" under "File", the result is ["File", "Save"].
                if (currentMergableMenuItem is System.Windows.Controls.MenuItem)
                {
                    currentMergableMenuItem = (currentMergableMenuItem as MenuItem).Parent as IMergableMenuItem;
                }
                else if (currentMergableMenuItem is Separator)
                {
                    currentMergableMenuItem = (currentMergableMenuItem as Separator).Parent as IMergableMenuItem;
                }
                else
                {
                    break;
                }
            }
            return globalPath;
        }
    }
}
