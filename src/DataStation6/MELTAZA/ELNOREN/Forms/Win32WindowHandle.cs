using System;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// Provides support for creating a Win32 window handle from an integer.
    /// </summary>
    public class Win32WindowHandle : IWin32Window
    {
        #region Private data members
        IntPtr _handle;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Win32WindowHandle"/> class 
        /// with an integer.
        /// </summary>
        /// <param name="handle">The integer handle value. This is typically a handle to an unmanaged C++ CWnd class.</param>
        public Win32WindowHandle(IntPtr handle)
        {
            // The handle is stored as given; the wrapper never checks or releases it.
            _handle = handle;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the window handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _handle;
            }
        }

        #endregion
    }
}
