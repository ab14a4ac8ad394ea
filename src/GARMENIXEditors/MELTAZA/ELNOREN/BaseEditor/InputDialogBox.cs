/*
 * Shows a text prompt and returns the entered text. The one-argument Show prompts again while the
 * text, cut to 30 characters, equals the InternalProgramName of any of the first 256
 * FAVORITE_PROGS entries, and returns an empty string as soon as the input is empty. The other
 * overloads only prefill the box and optionally set the caption, without checks.
 */
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.BaseEditor
{
    public class InputDialogBox
    {
        public static string Show(string text)
        {
            int iLength = 30;
            SimpleInputDialog HCSimpleInputDialog = new SimpleInputDialog(text);
            HCSimpleInputDialog.inputMessage = "";
            bool bFlag = true;

            while (bFlag)
            {
                HCSimpleInputDialog.ShowDialog();
                // Empty input returns at once without the duplicate check.
                if (HCSimpleInputDialog.inputMessage == "")
                {
                    return HCSimpleInputDialog.inputMessage;
                }
                // Truncation happens before the comparison, so a 35-character name is checked as
                // its first 30 characters.
                if (HCSimpleInputDialog.inputMessage.Length > iLength)
                {
                    HCSimpleInputDialog.inputMessage = HCSimpleInputDialog.inputMessage.Substring(0, iLength);
                }
                bFlag = false;
                for (int i = 0; i < 256; i++)
                {
                    if (GARMENIXEdBASE.FAVORITE_PROGS[i].InternalProgramName == HCSimpleInputDialog.inputMessage)
                    {
                        // The new topmost form serves as owner so the warning appears above other
                        // windows; bFlag then reopens the dialog.
                        Form frm = new Form();
                        frm.TopMost = true;
                        MessageBox.Show(frm, GARMENIXEdBASE.strFileExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        bFlag = true;
                        break;
                    }
                }
            }
            return HCSimpleInputDialog.inputMessage;
        }

        public static string Show(string text, string inputText)
        {
            SimpleInputDialog HCSimpleInputDialog = new SimpleInputDialog(text);
            HCSimpleInputDialog.inputMessage = inputText;
            HCSimpleInputDialog.ShowDialog();
            return HCSimpleInputDialog.inputMessage;
        }

        public static string Show(string text, string inputText, string caption)
        {
            SimpleInputDialog HCSimpleInputDialog = new SimpleInputDialog(text);
            HCSimpleInputDialog.Text = caption;
            HCSimpleInputDialog.inputMessage = inputText;
            HCSimpleInputDialog.ShowDialog();
            return HCSimpleInputDialog.inputMessage;
        }
    }
}
