/*
 * A WPF user control that holds a two-way bindable Side value and three caption strings, and
 * passes a radio button's Checked event on to listeners as CustomClick.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Interaction logic for SideSelectorMultiple.xaml
    /// </summary>
    public partial class SideSelectorMultiple : UserControl
    {
        /// <summary>
        /// Because of BindsTwoWayByDefault, a binding to Side with no explicit Mode writes changes
        /// made in the control back to its source. The value starts as Side.Undefined.
        /// </summary>
        public static readonly DependencyProperty SideProperty = DependencyProperty.Register("Side", typeof(Side), typeof(SideSelectorMultiple), new FrameworkPropertyMetadata(Side.Undefined, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public Side Side
        {
            get { return (Side)GetValue(SideProperty); }
            set { SetValue(SideProperty, value); }
        }


        /// <summary>
        /// Recomputed from Side on every read. Being a plain property, it raises no change
        /// notification of its own.
        /// </summary>
        public bool BothChecked
        {
            get
            {
                if (Side == Side.Both)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The default caption "Left" applies until LeftText is set; the right and both captions
        /// work the same way.
        /// </summary>
        public static readonly DependencyProperty LeftTextProperty =
            DependencyProperty.Register("LeftText", typeof(string), typeof(SideSelectorMultiple), new PropertyMetadata("Left"));

        public string LeftText
        {
            get { return (string)GetValue(LeftTextProperty); }
            set { SetValue(LeftTextProperty, value); }
        }

        public static readonly DependencyProperty RightTextProperty =
            DependencyProperty.Register("RightText", typeof(string), typeof(SideSelectorMultiple), new PropertyMetadata("Right"));

        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        public static readonly DependencyProperty BothTextProperty =
            DependencyProperty.Register("BothText", typeof(string), typeof(SideSelectorMultiple), new PropertyMetadata("Both"));

        public string BothText
        {
            get { return (string)GetValue(BothTextProperty); }
            set { SetValue(BothTextProperty, value); }
        }



        public SideSelectorMultiple()
        {
            InitializeComponent();
        }

        /// <summary>Raised when a RadioButton is clicked.</summary>
        public event RoutedEventHandler CustomClick;

        /// <summary>
        /// Raises CustomClick with the control itself as sender and new event args, so listeners
        /// never see the original sender. Nothing happens when no handler is attached.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (CustomClick != null)
                CustomClick(this, new RoutedEventArgs());
        }
    }
}
