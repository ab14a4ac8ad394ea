/*
 * Makes a text box select all its text when it gets keyboard focus or is double-clicked. The first
 * click on an unfocused box is turned into a focus change instead of a caret placement, so the
 * select-all made on focus is kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    public class ClickSelectTextBox : TextBox
    {
        public ClickSelectTextBox()
        {
            // The true argument runs these handlers even for events already marked handled, since
            // the text box handles its own mouse and focus events.
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
        }

        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // A click source that is not a UIElement becomes null here, and the method then
            // returns without acting.
            DependencyObject dependencyObject = e.OriginalSource as UIElement;
            while ((object)dependencyObject != null && !((object)dependencyObject is TextBox))
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            if ((object)dependencyObject == null)
                return;
            TextBox textBox = (TextBox)(object)dependencyObject;
            if (textBox.IsKeyboardFocusWithin)
                return;
            textBox.Focus();
            // Marking the event handled stops the default mouse handling from placing the caret
            // and clearing the selection that focusing just made. Once the box has focus, later
            // clicks pass through normally.
            e.Handled = true;
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            TextBox original = e.OriginalSource as TextBox;
            if (original == null)
                return;
            original.SelectAll();
        }
    }
}
