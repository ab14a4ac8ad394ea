/*
 * WPF dependency object that wraps a Visual as a tree node with a thumbnail image, an integer id
 * and child nodes. All four values are dependency properties, so bindings and data templates can
 * observe changes to them. Children is an observable collection, so adding or removing nodes also
 * notifies bound views.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELTAZA.ELNOREN.Plugins
{
    public class VisualItemWrapper : DependencyObject
    {
        #region Dependency Properties

        public Visual Visual
        {
            get { return (Visual)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public static readonly DependencyProperty VisualProperty =
            DependencyProperty.Register("Visual", typeof(Visual), typeof(VisualItemWrapper));

        public ObservableCollection<VisualItemWrapper> Children
        {
            get { return (ObservableCollection<VisualItemWrapper>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children", typeof(ObservableCollection<VisualItemWrapper>), typeof(VisualItemWrapper));

        public BitmapSource Thumbnail
        {
            get { return (BitmapSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public static readonly DependencyProperty ThumbnailProperty =
            DependencyProperty.Register("Thumbnail", typeof(BitmapSource), typeof(VisualItemWrapper));

        public int VisualID
        {
            get { return (int)GetValue(VisualIDProperty); }
            set { SetValue(VisualIDProperty, value); }
        }

        /// <summary>
        /// It is registered without metadata, so the default is 0 and an unset VisualID reads as 0.
        /// </summary>
        public static readonly DependencyProperty VisualIDProperty =
            DependencyProperty.Register("VisualID", typeof(int), typeof(VisualItemWrapper));

        #endregion

        public VisualItemWrapper()
        {
            // Each instance gets its own collection here, because a default value in registration
            // metadata would be a single collection shared by every instance.
            this.Children = new ObservableCollection<VisualItemWrapper>();
        }
    }
}
