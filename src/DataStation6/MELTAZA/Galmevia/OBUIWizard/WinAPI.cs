using System;
using System.Runtime.InteropServices;

namespace MELTAZA.Galmevia.OBUIWizard
{
	/// <summary>
	/// Summary description for WinAPI.
	/// </summary>
	public class Win32
	{
		/// <summary>
		/// Sets a Windows window title to the specified string.
		/// </summary>
		/// <param name="h">int; the handle of the window whose title is set.</param>
		/// <param name="s">string; specifying a new window title.</param>
		[DllImport("User32.Dll", EntryPoint="SetWindowText")]
		public static extern void SetWindowText(int h, string s);

		/// <summary>
		/// Holds no state; SetWindowText is static.
		/// </summary>
		public Win32()
		{
		}
	}

	/// <summary>
	/// Signature for handlers that take a SelectionWizardEventArgs, used when the selection in the
	/// wizard changes.
	/// </summary>
	public delegate void SelectionWizardEventHandler(object sender, SelectionWizardEventArgs e); 
}
