using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.OBDragDopLib
{
    /// <summary>
    /// The floating picture of the dragged element that follows the pointer during a drag and
    /// drop (WPF gives none of its own).
    /// </summary>
    public static class OBDragDropWindow
    {
        public static Window ddWin;

        public static bool IsDragging { get; set; }

        /// <summary>
        /// Makes the (hidden) drag window showing a copy of the element; nothing for no element.
        /// </summary>
        public static void CreateDragDropWindow(FrameworkElement dragElement)
        {
            DestroyDragDropWindow();
            ddWin = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false,
                IsHitTestVisible = false,
                Opacity = 0.7,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            if (dragElement != null)
            {
                ddWin.Content = new System.Windows.Shapes.Rectangle
                {
                    Width = dragElement.ActualWidth,
                    Height = dragElement.ActualHeight,
                    Fill = new VisualBrush(dragElement)
                };
            }
        }

        /// <summary>
        /// Puts the drag window just below and right of the pointer.
        /// </summary>
        public static void UpdateWindowLocation()
        {
            POINT point;
            if (ddWin != null && GetCursorPos(out point))
            {
                ddWin.Left = point.X + 8;
                ddWin.Top = point.Y + 8;
            }
        }

        public static void DestroyDragDropWindow()
        {
            if (ddWin != null)
            {
                ddWin.Close();
                ddWin = null;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);
    }
}
