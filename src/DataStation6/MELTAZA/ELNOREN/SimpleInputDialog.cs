/*
 * Shows a fixed-size, centred prompt with a label, a text box and OK and Cancel buttons, and
 * carries the text in and out through inputMessage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN
{
    /// <summary>
    /// Asks for one line of text under a prompt. inputMessage is shown when the dialog opens and
    /// holds the entry after OK; Cancel or closing leaves it empty.
    /// </summary>
    public class SimpleInputDialog : Form
    {
        private TextBox m_txtInput = new TextBox();

        public SimpleInputDialog(string text)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 104);
            Label lbl = new Label { Text = text, Location = new Point(12, 10), Size = new Size(296, 32) };
            m_txtInput.Location = new Point(12, 44);
            m_txtInput.Width = 296;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 72) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 72) };
            Controls.AddRange(new Control[] { lbl, m_txtInput, ok, cancel });
            // Enter presses OK and Esc presses Cancel, and each button's DialogResult closes the
            // modal dialog.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string inputMessage { get; set; }

        protected override void OnShown(EventArgs e)
        {
            // A null preset shows as empty; SelectAll lets typing replace the preset at once.
            m_txtInput.Text = inputMessage ?? "";
            m_txtInput.SelectAll();
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Until the form closes, inputMessage still holds the preset, not the typed text.
            inputMessage = DialogResult == DialogResult.OK ? m_txtInput.Text : "";
            base.OnFormClosed(e);
        }
    }
}
