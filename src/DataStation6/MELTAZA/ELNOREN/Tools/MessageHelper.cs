using System;
using System.Runtime.InteropServices;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Window-message helpers of the shell.
    /// </summary>
    public static class MessageHelper
    {
        private const uint WM_MOUSEFIRST = 0x0200;
        private const uint WM_MOUSELAST = 0x020E;
        private const uint PM_REMOVE = 0x0001;

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int x;
            public int y;
        }

        [DllImport("user32.dll")]
        private static extern bool PeekMessage(out MSG message, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);

        /// <summary>
        /// Drops the mouse messages queued for this thread's windows (clicks made while the main
        /// window was disabled).
        /// </summary>
        public static void ClearMouseClickQueue()
        {
            MSG message;
            while (PeekMessage(out message, IntPtr.Zero, WM_MOUSEFIRST, WM_MOUSELAST, PM_REMOVE))
            {
            }
        }
    }
}
