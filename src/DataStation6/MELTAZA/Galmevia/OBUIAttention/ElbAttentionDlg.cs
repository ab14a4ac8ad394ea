using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.OBUIAttention
{
    /// <summary>
    /// Attention box: a message (LabelText) above one closing button (BottomButtonCaption), shown at
    /// DlgPosLeft/DlgPosTop in screen coordinates.
    /// </summary>
    public class ElbAttentionDlg : Form
    {
        private Label m_lblText = new Label();
        private Button m_btnBottom = new Button();

        public ElbAttentionDlg()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            MinimizeBox = MaximizeBox = false;
            m_btnBottom.Dock = DockStyle.Bottom;
            m_btnBottom.DialogResult = DialogResult.OK;
            m_btnBottom.Text = "OK";
            m_lblText.Dock = DockStyle.Fill;
            m_lblText.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(m_lblText);
            Controls.Add(m_btnBottom);
            AcceptButton = m_btnBottom;
        }

        public string LabelText
        {
            get { return m_lblText.Text; }
            set { m_lblText.Text = value; }
        }

        public string BottomButtonCaption
        {
            get { return m_btnBottom.Text; }
            set { m_btnBottom.Text = value; }
        }

        public int DlgPosLeft
        {
            get { return Left; }
            set { Left = value; }
        }

        public int DlgPosTop
        {
            get { return Top; }
            set { Top = value; }
        }
    }
}
