// Stand-in for the MindFusion.Scheduling.Wpf item presenter (the control that shows one item in a
// view) and the attribute that names an item class's presenter. Written from 010
// CalAppointmentPresenter, which derives from it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace MindFusion.Scheduling.Wpf
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ItemPresenterAttribute : Attribute
    {
        public ItemPresenterAttribute(Type presenterType)
        {
            PresenterType = presenterType;
        }

        public Type PresenterType { get; private set; }
    }

    public class ItemPresenter : Control
    {
        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register("Item", typeof(Item), typeof(ItemPresenter));
        public static readonly DependencyProperty ItemMarginProperty =
            DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(ItemPresenter));
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ItemPresenter),
                new PropertyMetadata(Orientation.Vertical, (d, e) => ((ItemPresenter)d).OnOrientationChanged((Orientation)e.OldValue, (Orientation)e.NewValue)));

        public ItemPresenter(Calendar calendar)
        {
            Calendar = calendar;
        }

        public Calendar Calendar { get; private set; }
        public Item Item { get { return (Item)GetValue(ItemProperty); } set { SetValue(ItemProperty, value); } }
        public Thickness ItemMargin { get { return (Thickness)GetValue(ItemMarginProperty); } set { SetValue(ItemMarginProperty, value); } }
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        protected virtual void OnOrientationChanged(Orientation oldOrientation, Orientation newOrientation)
        {
        }
    }
}
