namespace MELTAZA.ELNOREN.Editors
{
    #region Using

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// A menu item that can be linked to a merge target menu item
    /// </summary>
    public class MergableMenuItem : MenuItem, IMergableMenuItem
    {
        /// <summary>
        /// Identifies the GlobalMenuName dependency property.
        /// </summary>
        public static readonly DependencyProperty GlobalMenuNameProperty =
            DependencyProperty.Register("GlobalMenuName", typeof(string), typeof(MergableMenuItem));

        /// <summary>
        /// Initializes a new instance of the <see cref="MergableMenuItem"/> class.
        /// </summary>
        public MergableMenuItem()
        {
            // Starts at the largest double so a source item with no explicit position sorts after
            // every item that was given one.
            MergePosition = double.MaxValue;
        }

        /// <summary>
        /// Gets or sets the name of the menu.
        /// </summary>
        /// <value>The name of the menu.</value>
        public string GlobalMenuName
        {
            get { return (string)GetValue(GlobalMenuNameProperty); }
            set { SetValue(GlobalMenuNameProperty, value); }
        }

        #region IMergableMenuItem Members

        /// <summary>
        /// The menu item this <see cref="MergableMenuItem"/> is linked to.
        /// </summary>
        public IMergeTargetMenuItem LinkedMenuItem { get; set; }

        /// <summary>
        /// The sorting position of the <see cref="MenuItem"/>.
        /// </summary>
        public double MergePosition { get; set; }

        /// <summary>
        /// Links this <see cref="MergableMenuItem"/> to the given <see cref="IMergeTargetMenuItem"/>.
        /// </summary>
        /// <param name="mergeTargetMenuItem">The <see cref="IMergeTargetMenuItem"/> to link this <see cref="MergableMenuItem"/> to.</param>
        public void LinkToTargetItem(IMergeTargetMenuItem mergeTargetMenuItem)
        {
            // Relinking to the same target is a no-op, which keeps the click handlers from being
            // attached twice to one target.
            if (LinkedMenuItem != mergeTargetMenuItem)
            {
                if (LinkedMenuItem != null)
                {
                    // Detaches the handlers from the previous target first; otherwise a click on
                    // the old target would still raise this item's Click.
                    UnlinkFromTargetItem(LinkedMenuItem);
                }
                LinkedMenuItem = mergeTargetMenuItem;
                // Only a target that is a MenuItem raises Click and MouseDoubleClick; any other
                // target is stored but never forwards clicks.
                MenuItem linkedMenuItem = LinkedMenuItem as MenuItem;
                if (linkedMenuItem != null)
                {
                    linkedMenuItem.Click += new RoutedEventHandler(linkedMenuItem_Click);
                    linkedMenuItem.MouseDoubleClick += new MouseButtonEventHandler(linkedMenuItem_MouseDoubleClick);
                }
            }
        }

        /// <summary>
        /// Removes the link between this <see cref="MergableMenuItem"/> and the given <see cref="IMergeTargetMenuItem"/>.
        /// </summary>
        /// <param name="linkedMenuItem">The <see cref="IMergeTargetMenuItem"/> you want to remove the link for.</param>
        public void UnlinkFromTargetItem(IMergeTargetMenuItem linkedMenuItem)
        {
            MenuItem linkedItem = linkedMenuItem as MenuItem;
            if (linkedItem != null)
            {
                // A new delegate over the same instance method compares equal, so this removes the
                // handler attached by LinkToTargetItem. It does not clear LinkedMenuItem.
                linkedItem.Click -= new RoutedEventHandler(linkedMenuItem_Click);
                linkedItem.MouseDoubleClick -= new MouseButtonEventHandler(linkedMenuItem_MouseDoubleClick);
            }
        }

        /// <summary>
        /// When the <see cref="MenuItem"/> that is on top of the menu bar were clicked
        /// </summary>
        /// <param name="sender">The <see cref="MenuItem"/></param>
        /// <param name="e">The click event arguments</param>
        private void linkedMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Replays the target's click as a click on this item, so commands and Click handlers
            // bound here run when the host's entry is used.
            OnClick();
        }

        /// <summary>
        /// When the <see cref="MenuItem"/> that is on top of the menu bar were mouse double clicked
        /// </summary>
        /// <param name="sender">The <see cref="MenuItem"/></param>
        /// <param name="e">The mouse double click event arguments</param>
        private void linkedMenuItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Forwards the target's double-click event arguments unchanged to this item's own
            // double-click handling.
            OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Items collection for later binding to.
        /// </summary>
        ItemCollection IMergableMenuItem.Items => Items;

        #endregion
    }
}
