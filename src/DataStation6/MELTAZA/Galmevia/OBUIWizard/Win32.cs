/*
 * Exposes the User32 SetWindowText import, which takes an integer window handle and the new text.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MELTAZA.Galmevia.OBUIWizard
{
    public class Win32
    {
        [DllImport("User32.Dll")]
        public static extern void SetWindowText(int h, string s);
    }
}
