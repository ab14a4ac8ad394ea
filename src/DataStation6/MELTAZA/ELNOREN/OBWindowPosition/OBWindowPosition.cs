using System;
using System.Globalization;
using System.Windows;

namespace MELTAZA.ELNOREN.OBWindowPosition
{
    /// <summary>
    /// Saves a window's placement as a string ("left;top;width;height;state", normal bounds) and
    /// restores it. A placement that is missing, unreadable or off every screen is not applied.
    /// </summary>
    public static class WindowExtension
    {
        public static string GetPlacement(this Window window)
        {
            // When the window is maximized or minimized, its normal bounds are saved, so a restore
            // gives back the normal size. The state goes in the fifth part, as in
            // "100;50;800;600;Maximized".
            Rect bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight) : window.RestoreBounds;
            // Invariant culture keeps "12.5" the same when it is read back on a machine with
            // another decimal separator.
            return string.Join(";", bounds.Left.ToString(CultureInfo.InvariantCulture), bounds.Top.ToString(CultureInfo.InvariantCulture),
                bounds.Width.ToString(CultureInfo.InvariantCulture), bounds.Height.ToString(CultureInfo.InvariantCulture), window.WindowState);
        }

        public static void SetPlacement(this Window window, string placement)
        {
            if (string.IsNullOrEmpty(placement))
            {
                return;
            }
            string[] parts = placement.Split(';');
            double left, top, width, height;
            WindowState state;
            // Any part that does not parse, a wrong part count, or a width or height of zero or
            // less leaves the window as it is.
            if (parts.Length != 5
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out left)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out top)
                || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out width)
                || !double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out height)
                || !Enum.TryParse(parts[4], out state) || width <= 0 || height <= 0)
            {
                return;
            }
            Rect screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            // A placement that overlaps the virtual screen even in part is used; one that lies
            // fully off it, such as on a monitor now removed, is not.
            if (!screen.IntersectsWith(new Rect(left, top, width, height)))
            {
                return;
            }
            window.Left = left;
            window.Top = top;
            window.Width = width;
            window.Height = height;
            // A window saved while minimized comes back in the normal state.
            window.WindowState = state == WindowState.Minimized ? WindowState.Normal : state;
        }
    }
}
