using System.Runtime.InteropServices;

namespace MELTAZA.Galmevia.Forms
{
	/// <summary>
	/// Class Win32 which wraps calls to APIs. Example: SetWindowText()
	/// </summary>
	public class Win32
	{
		/// <summary>
		/// The window handle is passed as a 32-bit int, so the value must fit in 32 bits.
		/// </summary>
		[DllImport("User32.Dll")]
		public static extern void SetWindowText(int h, string s);
	}
}
