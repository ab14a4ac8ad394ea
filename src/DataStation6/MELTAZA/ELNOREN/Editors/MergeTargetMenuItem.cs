namespace MELTAZA.ELNOREN.Editors
{
    #region Using

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// A menu item that images to one or more <see cref="MergableMenuItem"/>s and merges them in by using the IsVisible
    /// IsChecked and IsEnabled of the <see cref="MergableMenuItem"/>s.
    /// </summary>
    public class MergeTargetMenuItem : MenuItem, IMergeTargetMenuItem
    {
        /// <summary>
        /// Identifies the GlobalMenuName dependency property.
        /// </summary>
        public static readonly DependencyProperty GlobalMenuNameProperty =
            DependencyProperty.Register("GlobalMenuName", typeof(string), typeof(MergeTargetMenuItem));

        /// <summary>
        /// Identifies the RelatedSourceMenuItems dependency property.
        /// </summary>
        public static readonly DependencyProperty RelatedSourceMenuItemsProperty =
            DependencyProperty.Register("RelatedSourceMenuItems", typeof(ObservableCollection<IMergableMenuItem>), typeof(MergeTargetMenuItem));

        /// <summary>
        /// Gets or sets the name of the menu.
        /// </summary>
        /// <value>The name of the menu.</value>
        public string GlobalMenuName
        {
            get { return (string)GetValue(GlobalMenuNameProperty); }
            set { SetValue(GlobalMenuNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source menu items linked to this <see cref="MergeTargetMenuItem"/>.
        /// </summary>
        /// <value>The linked source menu items.</value>
        public ObservableCollection<IMergableMenuItem> RelatedSourceMenuItems
        {
            get { return (ObservableCollection<IMergableMenuItem>)GetValue(RelatedSourceMenuItemsProperty); }
            set { SetValue(RelatedSourceMenuItemsProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeTargetMenuItem"/> class.
        /// </summary>
        public MergeTargetMenuItem()
        {
            // Each instance gets its own collection; a default value on the dependency property
            // would be one list shared by every instance.
            RelatedSourceMenuItems = new ObservableCollection<IMergableMenuItem>();
            // Starts at the largest double so an entry with no explicit position sorts after every
            // positioned entry.
            MergePosition = double.MaxValue;
        }

        /// <summary>
        /// the count of the merge menu item
        /// </summary>
        public int ReferenceCount
        {
            get ; 
            set ; 
        }

        /// <summary>
        /// Gets or sets the merge position.
        /// </summary>
        public double MergePosition { get; set; }

        /// <summary>
        /// Links this <see cref="MergeTargetMenuItem"/> with the given <see cref="IMergableMenuItem"/>.
        /// </summary>
        /// <param name="mergableMenuItem">The <see cref="IMergableMenuItem"/> to link.</param>
        public void LinkToSourceItem(IMergableMenuItem mergableMenuItem)
        {
            // A source already in the list is skipped, so it is never counted or subscribed twice.
            if (!RelatedSourceMenuItems.Contains(mergableMenuItem))
            {
                RelatedSourceMenuItems.Add(mergableMenuItem);
                // Makes the source point back to this target, so that its click and double-click
                // are forwarded from here.
                mergableMenuItem.LinkToTargetItem(this);

                MenuItem sourceItem = mergableMenuItem as MenuItem;
                // Only MenuItem sources are watched and merged; other sources stay in the list
                // without being watched.
                if (sourceItem != null)
                {
                    //Monitor for changes
                    DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement)).AddValueChanged(sourceItem,
                        new EventHandler(sourceMenuItem_VisibilityChanged));
                    sourceItem.IsEnabledChanged += new DependencyPropertyChangedEventHandler(sourceMenuItem_IsEnabledChanged);
                    sourceItem.Checked += new RoutedEventHandler(sourceMenuItem_Checked);
                    sourceItem.Unchecked += new RoutedEventHandler(sourceMenuItem_Unchecked);
                    // Merges at once so the target shows the new source's state before any of its
                    // properties changes.
                    RefreshMergedPropertyValues();
                }
            }
        }

        /// <summary>
        /// Deletes the link between this <see cref="MergeTargetMenuItem"/> and the given <see cref="IMergableMenuItem"/>.
        /// </summary>
        /// <param name="mergableMenuItem">The <see cref="IMergableMenuItem"/> you want to remove the link for.</param>
        public void UnlinkFromSourceItem(IMergableMenuItem mergableMenuItem)
        {
            if (RelatedSourceMenuItems.Contains(mergableMenuItem))
            {
                // The merged state is refreshed after removal, so the target reflects only the
                // sources that remain linked.
                RelatedSourceMenuItems.Remove(mergableMenuItem);
                mergableMenuItem.UnlinkFromTargetItem(this);

                MenuItem sourceItem = mergableMenuItem as MenuItem;
                if (sourceItem != null)
                {
                    //Stop monitoring for changes
                    DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement)).RemoveValueChanged(sourceItem,
                        new EventHandler(sourceMenuItem_VisibilityChanged));
                    sourceItem.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(sourceMenuItem_IsEnabledChanged);
                    sourceItem.Checked -= new RoutedEventHandler(sourceMenuItem_Checked);
                    sourceItem.Unchecked -= new RoutedEventHandler(sourceMenuItem_Unchecked);
                }
                RefreshMergedPropertyValues();
            }
        }

        /// <summary>
        /// When the source menu item's IsEnabled changed
        /// </summary>
        /// <param name="sender">The source <see cref="MenuItem"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// When the source menu item's Visibility changed
        /// </summary>
        /// <param name="sender">The source <see cref="MenuItem"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_VisibilityChanged(object sender, EventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// When the source menu item has been checked
        /// </summary>
        /// <param name="sender">The source <see cref="MenuItem"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// When the source menu item has been unchecked
        /// </summary>
        /// <param name="sender">The source <see cref="MenuItem"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// Merges the visibility, isenabled and ischecked properties of the source menu items regarding to the
        /// local ones.
        /// </summary>
        private void RefreshMergedPropertyValues()
        {
            bool isVisible = false;
            bool isEnabled = false;
            bool isChecked = false;

            // Only MenuItem sources are merged; other sources, such as separators, are skipped.
            foreach (MenuItem mItem in RelatedSourceMenuItems.OfType<MenuItem>())
            {
                // Each property is ORed over the sources: one visible, enabled or checked source
                // is enough. An empty list collapses, disables and unchecks the target.
                if (mItem.Visibility == Visibility.Visible)
                {
                    isVisible = true;
                }

                if (mItem.IsEnabled)
                {
                    isEnabled = true;
                }

                if (mItem.IsChecked)
                {
                    isChecked = true;
                }
            }

            if (isVisible)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so the entry takes no space in the menu when no
                // source is visible.
                Visibility = Visibility.Collapsed;
            }

          
                IsEnabled = isEnabled;
            
             IsChecked = isChecked;
            
        }

        /// <summary>
        /// Items collection for later binding to.
        /// </summary>
        ItemCollection IMergeTargetMenuItem.Items => Items;
    }
}
