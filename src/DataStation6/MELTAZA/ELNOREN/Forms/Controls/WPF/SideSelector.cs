/*
 * Keeps a bindable Side value and two radio buttons in step: checking a button writes Side, and
 * every change of Side, from a binding or from code, sets both buttons' IsChecked in
 * OnSideChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Chooses one side, left or right (MELTAZA.ELNOREN.Side), with two radio buttons.
    /// </summary>
    public class SideSelector : UserControl
    {
        /// <summary>
        /// The default is unknown, so neither button starts checked; binding two-way by default
        /// lets a click reach the bound source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SideProperty = DependencyProperty.Register("Side", typeof(MELTAZA.ELNOREN.Side), typeof(SideSelector),
            new FrameworkPropertyMetadata(MELTAZA.ELNOREN.Side.unknown, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSideChanged));

        private readonly RadioButton left = new RadioButton() { Content = "Left", Margin = new Thickness(2) };
        private readonly RadioButton right = new RadioButton() { Content = "Right", Margin = new Thickness(2) };

        public SideSelector()
        {
            // Both buttons sit in this panel with no GroupName, so WPF groups them by parent and
            // checking one unchecks the other.
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(left);
            panel.Children.Add(right);
            Content = panel;
            left.Checked += (s, e) => Side = MELTAZA.ELNOREN.Side.left;
            right.Checked += (s, e) => Side = MELTAZA.ELNOREN.Side.right;
        }

        public MELTAZA.ELNOREN.Side Side
        {
            get { return (MELTAZA.ELNOREN.Side)GetValue(SideProperty); }
            set { SetValue(SideProperty, value); }
        }

        public string LeftText
        {
            get { return left.Content as string; }
            set { left.Content = value; }
        }

        public string RightText
        {
            get { return right.Content as string; }
            set { right.Content = value; }
        }

        private static void OnSideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SideSelector selector = (SideSelector)d;
            MELTAZA.ELNOREN.Side side = (MELTAZA.ELNOREN.Side)e.NewValue;
            // For unknown both lines set false, clearing the pair. Setting IsChecked to true
            // raises Checked, whose handler writes the same Side back; an unchanged value raises
            // no second callback.
            selector.left.IsChecked = side == MELTAZA.ELNOREN.Side.left;
            selector.right.IsChecked = side == MELTAZA.ELNOREN.Side.right;
        }
    }
}
