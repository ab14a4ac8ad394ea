namespace MELTAZA.ELNOREN.Editors
{
    #region Using

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    #endregion

    /// <summary>
    /// A menu item that images to one or more <see cref="MergableMenuSeparator"/>s and merges them in by using the IsVisible
    /// and IsEnabled of the <see cref="MergableMenuSeparator"/>s.
    /// </summary>
    public class MergeTargetMenuSeparator : Separator, IMergeTargetMenuItem
    {
        /// <summary>
        /// Identifies the GlobalMenuName dependency property.
        /// </summary>
        public static readonly DependencyProperty GlobalMenuNameProperty =
            DependencyProperty.Register("GlobalMenuName", typeof(string), typeof(MergeTargetMenuSeparator));

        /// <summary>
        /// Identifies the RelatedSourceMenuItems dependency property.
        /// </summary>
        public static readonly DependencyProperty RelatedSourceMenuItemsProperty =
            DependencyProperty.Register("RelatedSourceMenuItems", typeof(ObservableCollection<IMergableMenuItem>), typeof(MergeTargetMenuSeparator));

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
        /// Gets or sets the source menu items linked to this <see cref="MergeTargetMenuSeparator"/>.
        /// </summary>
        /// <value>The linked source menu items.</value>
        public ObservableCollection<IMergableMenuItem> RelatedSourceMenuItems
        {
            get { return (ObservableCollection<IMergableMenuItem>)GetValue(RelatedSourceMenuItemsProperty); }
            set { SetValue(RelatedSourceMenuItemsProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeTargetMenuSeparator"/> class.
        /// </summary>
        public MergeTargetMenuSeparator()
        {
            // Each instance gets its own collection; a default value on the dependency property
            // would be one list shared by every instance.
            RelatedSourceMenuItems = new ObservableCollection<IMergableMenuItem>();
            // Starts at the largest double so an entry with no explicit position sorts after every
            // positioned entry.
            MergePosition = double.MaxValue;
        }

        /// <summary>
        /// Gets or sets the merge position.
        /// </summary>
        public double MergePosition { get; set; }

        /// <summary>
        /// Links this <see cref="MergeTargetMenuSeparator"/> with the given <see cref="IMergableMenuItem"/>.
        /// </summary>
        /// <param name="mergableMenuItem">The <see cref="IMergableMenuItem"/> to link.</param>
        public void LinkToSourceItem(IMergableMenuItem mergableMenuItem)
        {
            // A source already in the list is skipped, so it is never counted or subscribed twice.
            if (!RelatedSourceMenuItems.Contains(mergableMenuItem))
            {
                RelatedSourceMenuItems.Add(mergableMenuItem);
                // Makes the source point back to this target; for a MergableMenuSeparator this
                // only records the link.
                mergableMenuItem.LinkToTargetItem(this);

                Separator sourceItem = mergableMenuItem as Separator;
                // Only Separator sources are watched and merged. Separators cannot be checked, so
                // only visibility and enabled state are tracked.
                if (sourceItem != null)
                {
                    //Monitor for changes
                    DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement)).AddValueChanged(sourceItem,
                        new EventHandler(sourceMenuItem_VisibilityChanged));
                    sourceItem.IsEnabledChanged += new DependencyPropertyChangedEventHandler(sourceMenuItem_IsEnabledChanged);
                    // Merges at once so the target shows the new source's state before any of its
                    // properties changes.
                    RefreshMergedPropertyValues();
                }
            }
        }

        /// <summary>
        /// Deletes the link between this <see cref="MergeTargetMenuSeparator"/> and the given <see cref="IMergableMenuItem"/>.
        /// </summary>
        /// <param name="mergableMenuItem">The <see cref="IMergableMenuItem"/> you want to remove the link for.</param>
        public void UnlinkFromSourceItem(IMergableMenuItem mergableMenuItem)
        {
            if (RelatedSourceMenuItems.Contains(mergableMenuItem))
            {
                // The merged state is not refreshed after removal, so the target keeps the state
                // it had until another linked source changes.
                RelatedSourceMenuItems.Remove(mergableMenuItem);
                mergableMenuItem.UnlinkFromTargetItem(this);

                Separator sourceItem = mergableMenuItem as Separator;
                if (sourceItem != null)
                {
                    //Stop monitoring for changes
                    DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement)).RemoveValueChanged(sourceItem,
                        new EventHandler(sourceMenuItem_VisibilityChanged));
                    sourceItem.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(sourceMenuItem_IsEnabledChanged);
                }
            }
        }

        /// <summary>
        /// Items not implemented.
        /// </summary>
        public ItemCollection Items => null;

        /// <summary>
        /// the count of the merge menu item
        /// </summary>
        public int ReferenceCount
        {
            get;
            set;
        }

        /// <summary>
        /// When the source menu item's IsEnabled changed
        /// </summary>
        /// <param name="sender">The source <see cref="Separator"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// When the source menu item's Visibility changed
        /// </summary>
        /// <param name="sender">The source <see cref="Separator"/></param>
        /// <param name="e">The event arguments</param>
        private void sourceMenuItem_VisibilityChanged(object sender, EventArgs e)
        {
            RefreshMergedPropertyValues();
        }

        /// <summary>
        /// Merges the visibility, isenabled properties of the source menu items regarding to the
        /// local ones.
        /// </summary>
        private void RefreshMergedPropertyValues()
        {
            bool isVisible = false;
            bool isEnabled = false;

            // Casting every entry to Separator throws InvalidCastException if a source that is not
            // a Separator was linked.
            foreach (Separator mItem in RelatedSourceMenuItems)
            {
                // Each property is ORed over the sources: one visible or enabled source is enough.
                // An empty list collapses and disables the separator.
                if (mItem.Visibility == Visibility.Visible)
                {
                    isVisible = true;
                }

                if (mItem.IsEnabled)
                {
                    isEnabled = true;
                }
            }

            if (isVisible)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

            IsEnabled = isEnabled;
        }
    }
}
