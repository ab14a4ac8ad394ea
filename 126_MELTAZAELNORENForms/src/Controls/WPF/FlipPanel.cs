using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// A panel with a front and a back; IsFlipped shows the back.
    /// </summary>
    public class FlipPanel : ContentControl
    {
        public static readonly DependencyProperty FrontProperty = DependencyProperty.Register("Front", typeof(object), typeof(FlipPanel), new PropertyMetadata(null, OnFaceChanged));
        public static readonly DependencyProperty BackProperty = DependencyProperty.Register("Back", typeof(object), typeof(FlipPanel), new PropertyMetadata(null, OnFaceChanged));
        public static readonly DependencyProperty IsFlippedProperty = DependencyProperty.Register("IsFlipped", typeof(bool), typeof(FlipPanel), new PropertyMetadata(false, OnFaceChanged));

        public object Front
        {
            get { return GetValue(FrontProperty); }
            set { SetValue(FrontProperty, value); }
        }

        public object Back
        {
            get { return GetValue(BackProperty); }
            set { SetValue(BackProperty, value); }
        }

        public bool IsFlipped
        {
            get { return (bool)GetValue(IsFlippedProperty); }
            set { SetValue(IsFlippedProperty, value); }
        }

        private static void OnFaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlipPanel panel = (FlipPanel)d;
            panel.Content = panel.IsFlipped ? panel.Back : panel.Front;
        }
    }
}
