/*
 * A dialog for saving a program under a favourite name, or deleting entries from the list of saved
 * favourites. The caller fills the list through ListViewCtrl_PopulateWithItem, sets the display
 * strings and m_alStdProgs, and subscribes to Translate before showing the dialog. On first paint
 * those strings are applied and the controls are laid out. After that, every text or selection
 * change runs StateMachine to enable or disable the buttons. On close, the caller reads
 * m_strResultingProgramName, which btnSave_Click is the only code here to set.
 */
namespace MELTAZA.ELNOREN.Editors
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class DlgAddToFavorits : System.Windows.Forms.Form
    {
        public DlgAddToFavorits()
        {
            this.m_bInitial = true;
            this.m_alStdProgs = new ArrayList();
            this.InitializeComponent();
            this.listViewProgs.Click += new EventHandler(this.listViewProgs_Click);
            this.listViewProgs.SelectedIndexChanged += new EventHandler(this.listViewProgs_SelectedIndexChanged);
            this.txtProgName.TextChanged += new EventHandler(this.txtProgName_TextChanged);
            // Typed input is capped at 64 characters. Text assigned in code, such as through
            // DefaultProgName or a list selection, is not limited by this.
            this.txtProgName.MaxLength = 64;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void btnDelete_Click_1(object sender, EventArgs e)
        {
            // The default button is Button2 (No), so pressing Enter does not delete anything.
            DialogResult @object = MessageBox.Show(this.OnTranslate(360), this.OnTranslate(361), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            if (@object != DialogResult.Yes)
            {
                return;
            }

            int num1;
            int[] numArray1 = new int[this.listViewProgs.SelectedItems.Count];
            int index1 = 0;
            int num2 = this.listViewProgs.SelectedItems.Count;
            if (num2 > 0)
            {
                foreach (ListViewItem item1 in this.listViewProgs.SelectedItems)
                {
                    if (!item1.Selected || (index1 >= num2))
                    {
                        continue;
                    }

                    // This records the current list positions of the selected items so they can be
                    // removed in a second pass. Removing inside this foreach would change the
                    // collection being enumerated.
                    numArray1[index1] = item1.Index;
                    index1++;
                }
                if (index1 > 0)
                {
                    num1 = 0;
                    for (; index1 != 0; index1--)
                    {
                        int num3 = numArray1[num1];
                        // Each removal shifts the remaining items down by one, so the stored index
                        // is reduced by the number already removed. For example, with items 1 and
                        // 3 selected, RemoveAt(1) runs first, then RemoveAt(2), which is the
                        // former item 3.
                        this.listViewProgs.Items.RemoveAt(num3 - num1);
                        num1++;
                    }
                }
            }

            this.StateMachine();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Trimming writes back to the box, which raises TextChanged and reruns StateMachine.
            this.txtProgName.Text = this.txtProgName.Text.Trim();

            // m_alStdProgs holds names that may not be used, and its entries are cast to string. A
            // match blocks the save outright, with no option to overwrite.
            for (int num1 = 0; num1 < this.m_alStdProgs.Count; num1++)
            {
                string text1 = (string)this.m_alStdProgs[num1];
                if (this.txtProgName.Text == text1)
                {
                    MessageBox.Show(this.OnTranslate(0x165), this.OnTranslate(0x166), MessageBoxButtons.OK);
                    return;
                }
            }
            foreach (ListViewItem item1 in this.listViewProgs.Items)
            {
                string text3 = item1.Text.Trim();
                // Matching an existing favourite asks for confirmation. Answering No leaves the
                // dialog open.
                if ((text3.Length > 0) && (text3 == this.txtProgName.Text))
                {
                    string text2 = this.m_strReallyOverwriteProgram.Replace("%PROGNAME%", text3);
                    if (MessageBox.Show(text2, this.OnTranslate(0x167), MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No)
                    {
                        return;
                    }
                }
            }
            // Commas are stripped only from the stored result; the duplicate checks above used the
            // text with commas still in it. The result stays empty if the dialog is closed with
            // Cancel.
            this.m_strResultingProgramName = this.txtProgName.Text.Replace(",", "");
            base.Close();
        }

        private void DlgAddToFavorits_Load(object sender, EventArgs e)
        {
            this.StateMachine();
        }

        private void DlgAddToFavorits_Paint(object sender, PaintEventArgs e)
        {
            // This runs once, on the first paint, so the caller can set the m_str fields after
            // construction and still have them shown. The column headers are also created here, so
            // the list has no columns before then.
            if (this.m_bInitial)
            {
                this.listViewProgs.View = View.Details;
                this.listViewProgs.Columns.Add(this.m_strLvwColProgNames, 20, HorizontalAlignment.Left);
                this.listViewProgs.Columns.Add(this.m_strLvwColProgDate, 20, HorizontalAlignment.Left);
                this.btnCancel.Text = this.m_strBtnTextCancel;
                this.btnSave.Text = this.m_strBtnTextSave;
                this.btnDelete.Text = this.m_strBtnTextDelete;
                this.Text = this.m_strTitle;
                this.label1.Text = this.m_strLabelProgramName;
                this.groupProgList.Text = this.m_strGroupBoxListAndDelete;

                Font font1 = new Font(FontFamily.GenericSansSerif, 8.25f);
                double num1 = 1.2;
                int num2 = 80;
                int num3 = 0;
                Graphics graphics1 = this.CreateGraphics();
                SizeF ef1 = graphics1.MeasureString(this.btnCancel.Text, font1);
                this.btnCancel.Font = font1;
                // Each button width is the larger of 80 and 1.2 times the measured caption width.
                // For example, a caption measured at 50 px keeps the width at 80, while one at 100
                // px gives 120. All three buttons get the largest result.
                num3 = (int)(ef1.Width * num1);
                num2 = (num2 > num3) ? num2 : num3;
                ef1 = graphics1.MeasureString(this.btnSave.Text, font1);
                this.btnSave.Font = font1;
                num3 = (int)(ef1.Width * num1);
                num2 = (num2 > num3) ? num2 : num3;
                ef1 = graphics1.MeasureString(this.btnDelete.Text, font1);
                this.btnDelete.Font = font1;
                num3 = (int)(ef1.Width * num1);
                num2 = (num2 > num3) ? num2 : num3;
                graphics1.Dispose();
                this.btnCancel.Width = num2;
                this.btnSave.Width = num2;
                this.btnDelete.Width = num2;
                this.btnCancel.Height = this.btnDelete.Height = this.btnSave.Height = 0x19;
                // The layout must be recomputed here because the button widths have just changed.
                this.OnResizeEx(base.ClientRectangle.Width, base.ClientRectangle.Height);
                this.m_bInitial = false;
            }
        }

        private void DlgAddToFavorits_Resize(object sender, EventArgs e)
        {
            this.OnResizeEx(base.ClientRectangle.Width, base.ClientRectangle.Height);
        }

        private string OnTranslate(int nCode)
        {
            // The delegate is copied to a local before the null check and the call. Without a
            // subscriber, the result is the code followed by "=?", e.g. "360=?".
            TranslateHandler handler = this.Translate;
            if (handler != null)
            {
                return handler(nCode);
            }
            return (nCode.ToString() + "=?");
        }

        /// <summary>
        /// The controls are laid out from the client size with 16 px margins. With the designer
        /// size of 472 wide and 80-wide buttons, Cancel sits at left 376, and the name box gets
        /// width 472 - 80 - 16 - 16 - 16 = 344.
        /// </summary>
        private void OnResizeEx(int cx, int cy)
        {
            int num2 = 0x10;
            int num1 = 0x10;
            this.btnCancel.Top = (cy - this.btnCancel.Height) - num2;
            this.btnCancel.Left = (cx - this.btnCancel.Width) - num1;
            int num5 = 0x10;
            int num6 = 0x10;
            int num4 = 0x10;
            int num3 = ((cx - this.btnSave.Width) - num5) - num1;
            num3 -= num4;
            this.label1.Height = 0x19;
            this.label1.Top = num6;
            this.label1.Left = num5;
            this.txtProgName.Top = (this.label1.Top + this.label1.Height) + 4;
            this.txtProgName.Left = num5;
            this.txtProgName.Width = num3;
            this.groupProgList.Top = (this.txtProgName.Top + this.txtProgName.Height) + num6;
            this.groupProgList.Width = cx - 0x10;
            this.groupProgList.Left = 8;
            // The group box fills the space between the name box and the Cancel button, leaving
            // two margins around the button.
            this.groupProgList.Height = ((cy - this.groupProgList.Top) - this.btnCancel.Height) - (2 * num2);
            this.listViewProgs.Top = 0x18;
            this.listViewProgs.Left = 8;
            this.listViewProgs.Width = ((cx - 0x20) - this.btnSave.Width) - 0x10;
            this.listViewProgs.Height = this.groupProgList.Height - 0x20;
            int num7 = 0x50;
            foreach (ColumnHeader header1 in this.listViewProgs.Columns)
            {
                switch (header1.Index)
                {
                    case 0:
                        header1.Text = this.m_strLvwColProgNames;
                        break;
                    case 1:
                        header1.Text = this.m_strLvwColProgDate;
                        break;
                }
                string text1 = header1.Text;
                if (text1 == this.m_strLvwColProgDate)
                {
                    header1.Width = num7;
                }
                else
                {
                    header1.Width = (this.listViewProgs.Width - num7) - 10;
                }
            }
            this.btnDelete.Top = this.listViewProgs.Top;
            this.btnDelete.Left = (this.groupProgList.Width - this.btnDelete.Width) - 8;
            this.btnSave.Top = (this.txtProgName.Top + this.txtProgName.Height) - this.btnSave.Height;
            this.btnSave.Left = (cx - num2) - this.btnSave.Width;
        }

        /// <summary>
        /// Each item gets the name as its main text and the date as its first subitem. The return
        /// value is the column count, not the item count, and it is 0 if called before the first
        /// paint.
        /// </summary>
        public int ListViewCtrl_PopulateWithItem(string strProgramName, string strDate)
        {
            ListViewItem item1 = this.listViewProgs.Items.Add(strProgramName);
            if (item1 != null)
            {
                item1.SubItems.Add(strDate);
            }

            return this.listViewProgs.Columns.Count;
        }

        /// <summary>
        /// This returns how many items are selected and writes the text of the last one enumerated
        /// into strSelectedName. The argument is left unchanged when nothing is selected.
        /// </summary>
        public int ListViewSelection(ref string strSelectedName)
        {
            int num1 = 0;

            foreach (ListViewItem item1 in this.listViewProgs.SelectedItems)
            {
                num1++;
                strSelectedName = item1.Text;
            }
            return num1;
        }

        private void listViewProgs_Click(object sender, EventArgs e)
        {
        }

        private void listViewProgs_SelectedIndexChanged(object sender, EventArgs e)
        {
            string text2 = "";
            int num1 = this.ListViewSelection(ref text2);
            // The name box is filled only when exactly one item is selected; with several
            // selected, the text is left as it was.
            if (num1 == 1)
            {
                this.txtProgName.Text = text2;
            }
            this.StateMachine();
        }

        /// <summary>
        /// Save is enabled only for a non-blank name, and Delete only while at least one list item
        /// is selected.
        /// </summary>
        public void StateMachine()
        {
            string text1 = this.txtProgName.Text.Trim();
            if (text1.Length > 0)
            {
                this.btnSave.Enabled = true;
            }
            else
            {
                this.btnSave.Enabled = false;
            }

            string text2 = "";
            int num1 = this.ListViewSelection(ref text2);
            if (num1 > 0)
            {
                this.btnDelete.Enabled = true;
                return;
            }

            this.btnDelete.Enabled = false;
        }

        private void txtProgName_TextChanged(object sender, EventArgs e)
        {
            this.StateMachine();
        }

        public string DefaultProgName
        {
            set
            {
                // Setting the text raises TextChanged, so the button states follow the new
                // default.
                this.txtProgName.Text = value;
            }
        }

        public event TranslateHandler Translate;

        public delegate string TranslateHandler(int nCode);

        // Fields
        public ArrayList m_alStdProgs;
        private bool m_bInitial = true;
        public string m_strBtnTextCancel = "[cancel]";
        public string m_strBtnTextDelete = "[delete]";
        public string m_strBtnTextSave = "[save]";
        public string m_strTitle = "[title]";
        public string m_strLabelProgramName = "[label name]";
        public string m_strGroupBoxListAndDelete = "[list]";
        /// <summary>
        /// btnSave_Click replaces the token "%PROGNAME%" in this text with the matching name.
        /// </summary>
        public string m_strReallyOverwriteProgram = "[do you really want to overwrite your favorit program '%PROGRAM'?]";
        public string m_strLvwColProgNames = "[name]";
        public string m_strLvwColProgDate = "[date]";
        /// <summary>
        /// This is set only by a successful save, so an empty value after closing means no name was
        /// chosen.
        /// </summary>
        public string m_strResultingProgramName = "";
    }
}
