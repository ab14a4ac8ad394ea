/*
 * Builds the whole warning dialog in code: a header label docked at the top, the message label
 * filling the middle and a button panel docked at the bottom, while the properties only read and
 * write the texts and visibility of those controls. OK and Cancel carry their DialogResult, so
 * either ends ShowDialog with that result, and the info button opens a message box with the
 * current message and header.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OBUIClasses
{
    /// <summary>
    /// SingleOK: the action runs after one OK; Cancel or closing aborts it.
    /// </summary>
    public enum SafetyCriticalDialogType
    {
        SingleOK
    }

    /// <summary>
    /// Warning before a safety critical action: a coloured header (CustomHeaderText) over the
    /// message, OK and Cancel, and an optional info button that shows the message again.
    /// ShowDialog returns OK only for the OK button.
    /// </summary>
    public class FrmSafetyCritical : Form
    {
        private Label m_lblHeader = new Label();
        private Label m_lblMessage = new Label();
        private Button m_btnOK = new Button();
        private Button m_btnCancel = new Button();
        private Button m_btnInfo = new Button();
        private FlowLayoutPanel m_pnlButtons = new FlowLayoutPanel();

        public FrmSafetyCritical(SafetyCriticalDialogType eType)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            m_lblHeader.Dock = DockStyle.Top;
            m_lblHeader.Height = 32;
            m_lblHeader.BackColor = Color.Gold;
            m_lblHeader.Font = new Font(Font, FontStyle.Bold);
            m_lblHeader.TextAlign = ContentAlignment.MiddleCenter;
            m_lblMessage.Dock = DockStyle.Fill;
            m_lblMessage.Padding = new Padding(12);
            m_btnOK.Text = "OK";
            m_btnOK.DialogResult = DialogResult.OK;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.DialogResult = DialogResult.Cancel;
            m_btnInfo.Text = "?";
            m_btnInfo.Width = 32;
            // Reads the label texts at click time, so it shows whatever MessageText and
            // CustomHeaderText hold then.
            m_btnInfo.Click += (s, e) => MessageBox.Show(this, m_lblMessage.Text, m_lblHeader.Text);
            m_pnlButtons.Dock = DockStyle.Bottom;
            m_pnlButtons.Height = 36;
            // Right to left, so Cancel, added first, sits at the right edge, OK left of it and the
            // info button leftmost.
            m_pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            m_pnlButtons.Controls.AddRange(new Control[] { m_btnCancel, m_btnOK, m_btnInfo });
            // The filling message label comes first in the collection, which docks it last, so it
            // takes only the space left between header and button panel.
            Controls.AddRange(new Control[] { m_lblMessage, m_lblHeader, m_pnlButtons });
            // Enter presses OK and Esc presses Cancel.
            AcceptButton = m_btnOK;
            CancelButton = m_btnCancel;
        }

        public string MessageText
        {
            get { return m_lblMessage.Text; }
            set { m_lblMessage.Text = value; }
        }

        public string CustomHeaderText
        {
            get { return m_lblHeader.Text; }
            // The same text becomes the window caption as well.
            set { m_lblHeader.Text = Text = value; }
        }

        public string OKButtonText
        {
            get { return m_btnOK.Text; }
            // AutoSize lets a longer caption widen the button instead of being clipped.
            set { m_btnOK.Text = value; m_btnOK.AutoSize = true; }
        }

        public string CancelButtonText
        {
            get { return m_btnCancel.Text; }
            set { m_btnCancel.Text = value; m_btnCancel.AutoSize = true; }
        }

        public bool ShowInfoButton
        {
            get { return m_btnInfo.Visible; }
            set { m_btnInfo.Visible = value; }
        }
    }
}
