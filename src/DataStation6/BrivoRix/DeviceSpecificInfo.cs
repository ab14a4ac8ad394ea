/*
 * Reads display metrics of the primary screen through GDI GetDeviceCaps on a screen device context
 * and formats each pair as "a:b".
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace BrivoRix
{
    public class DeviceSpecificInfo
    {
        #region DLL Import

        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        private const int HORZSIZE = 4;
        private const int VERTSIZE = 6;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        #endregion DLL Import

        /// <summary>
        /// Logical pixels per inch, horizontal then vertical; for example "96:96" at 100% scaling
        /// and "144:144" at 150%.
        /// </summary>
        public static string GetScaleFactorPrimaryDisplay()
        {
            var hdc = GetDc();
            var x = GetDeviceCaps(hdc, LOGPIXELSX);
            var y = GetDeviceCaps(hdc, LOGPIXELSY);
            return $"{x}:{y}";
        }

        /// <summary>
        /// Physical size in millimetres, with the vertical size written first and the horizontal
        /// second.
        /// </summary>
        public static string GetScreenSize()
        {
            var hdc = GetDc();
            var x = GetDeviceCaps(hdc, VERTSIZE);
            var y = GetDeviceCaps(hdc, HORZSIZE);
            return $"{x}:{y}";
        }

        /// <summary>
        /// A Graphics for the null window handle covers the whole screen, and its HDC is what
        /// GetDeviceCaps queries.
        /// </summary>
        private static IntPtr GetDc()
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            return g.GetHdc();
        }
    }
}
