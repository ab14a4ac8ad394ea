namespace MELTAZA.ELNOREN.Editors
{
    #region Using

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// A menu item that can be linked to a merge target menu item
    /// </summary>
    public class MergableMenuSeparator : Separator, IMergableMenuItem
    {
        /// <summary>
        /// Identifies the GlobalMenuName dependency property.
        /// </summary>
        public static readonly DependencyProperty GlobalMenuNameProperty =
            DependencyProperty.Register("GlobalMenuName", typeof(string), typeof(MergableMenuSeparator));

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
        /// Initializes a new instance of the <see cref="MergableMenuSeparator"/> class.
        /// </summary>
        public MergableMenuSeparator()
        {
            // Starts at the largest double so a separator with no explicit position sorts after
            // every positioned entry.
            MergePosition = double.MaxValue;
        }

        #region IMergableMenuItem Members

        /// <summary>
        /// The menu item this <see cref="MergableMenuSeparator"/> is linked to.
        /// </summary>
        public IMergeTargetMenuItem LinkedMenuItem { get; set; }

        /// <summary>
        /// The sorting position of the <see cref="MenuItem"/>.
        /// </summary>
        public double MergePosition { get; set; }

        /// <summary>
        /// Links this <see cref="MergableMenuSeparator"/> to the given <see cref="IMergeTargetMenuItem"/>.
        /// </summary>
        /// <param name="mergeTargetMenuItem">The <see cref="IMergeTargetMenuItem"/> to link this <see cref="MergableMenuSeparator"/> to.</param>
        public void LinkToTargetItem(IMergeTargetMenuItem mergeTargetMenuItem)
        {
            // A separator has no click handlers to move, so linking only records the target;
            // relinking to the same target does nothing.
            if (LinkedMenuItem != mergeTargetMenuItem)
            {
                if (LinkedMenuItem != null)
                {
                    UnlinkFromTargetItem(LinkedMenuItem);
                }
                // The previous target is replaced without being told; the target side keeps its
                // own list of sources.
                LinkedMenuItem = mergeTargetMenuItem;
            }
        }

        /// <summary>
        /// Removes the link between this <see cref="MergableMenuSeparator"/> and the given <see cref="IMergeTargetMenuItem"/>.
        /// </summary>
        /// <param name="linkedMenuItem">The <see cref="IMergeTargetMenuItem"/> you want to remove the link for.</param>
        public void UnlinkFromTargetItem(IMergeTargetMenuItem linkedMenuItem)
        {
        }

        /// <summary>
        /// Items not implemented.
        /// </summary>
        public ItemCollection Items => null;

        #endregion
    }
}
