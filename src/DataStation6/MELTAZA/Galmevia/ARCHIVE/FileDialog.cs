/*
 * Lists stored recordings and lets the user pick, rename or delete one. On load, QueryItems with a
 * null name lets the host fill the rows. Selecting a row clears the held header and EMG bytes and
 * asks the host for that name, then passes whatever arrived to SelectItem. EmgInfo holds the title
 * lines shown beside the graph.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE
{
    /// <summary>
    /// Archive list dialog: the host lists its stored recordings through QueryItems(this, null) and
    /// SetListIem; choosing one asks QueryItems(this, name), the host answers with SetHeader and
    /// SetEMGBuffer, and the recording is shown. Items can be renamed in place and deleted.
    /// </summary>
    public class FileDialog : MyoDlg
    {
        /// <summary>
        /// The limit is shared by every dialog. txtName copies it only when built, while
        /// NameTooLong reads it on each check.
        /// </summary>
        public static int MaxNameLenght = 32;

        public event QueryItems QueryItems;
        public event Rename Rename;
        public event Delete Delete;

        protected ListView lstFile;
        protected TextBox txtName;
        protected EmgInfo emgInfo;
        protected bool _TitleBar;
        private object header;
        private byte[] emg;

        public FileDialog()
        {
            lstFile = new ListView { View = View.Details, LabelEdit = true, FullRowSelect = true, HideSelection = false, MultiSelect = false, Name = "lstFile" };
            lstFile.Columns.Add(TranslateItem(lstFile, "Name"), 120);
            lstFile.Columns.Add(TranslateItem(lstFile, "Type"), 80);
            lstFile.Columns.Add(TranslateItem(lstFile, "Time"), 110);
            lstFile.SetBounds(0, 144, 208, 120);
            // The Count test is needed because the event also fires when the selection is cleared.
            lstFile.SelectedIndexChanged += (s, e) => { if (lstFile.SelectedItems.Count > 0) ShowItem(lstFile.SelectedItems[0].Text); };
            lstFile.AfterLabelEdit += OnAfterLabelEdit;
            lstFile.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete && lstFile.SelectedItems.Count > 0) DoDelete(lstFile.SelectedItems[0].Text); };
            txtName = new TextBox { Name = "txtName", MaxLength = MaxNameLenght };
            txtName.SetBounds(216, 244, 200, 20);
            emgInfo = new EmgInfo { Name = "emgInfo" };
            emgInfo.SetBounds(216, 124, 200, 112);
            Controls.AddRange(new Control[] { lstFile, txtName, emgInfo });
        }

        public bool TitleBar
        {
            get { return _TitleBar; }
            // Hiding the title bar also hides the info box.
            set { _TitleBar = value; emgInfo.Visible = value; }
        }

        /// <summary>The name typed or chosen.</summary>
        public string FileName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }

        protected virtual bool IsForSave { get { return false; } }

        public void AddTitleItem(string title, string value)
        {
            emgInfo.Add(title, value);
        }

        public void SetListIem(string name, string type, DateTime time)
        {
            // "g" is the short date and time of the current culture.
            lstFile.Items.Add(new ListViewItem(new[] { name, type, time.ToString("g") }));
        }

        public void SetHeader(object hdr) { header = hdr; }

        public void SetEMGBuffer(byte[] buffer) { emg = buffer; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Open dialogs take the name from the selected row, so typing is blocked.
            txtName.ReadOnly = !IsForSave;
            if (QueryItems != null) QueryItems(this, null);
        }

        private void ShowItem(string name)
        {
            // Cleared so a host that does not answer leaves nulls, not the previous recording.
            header = null;
            emg = null;
            // Save dialogs keep the name the user typed.
            if (!IsForSave) FileName = name;
            if (QueryItems != null) QueryItems(this, name);
            SelectItem(header, emg);
            // Runs after FileName may have changed, since OKChecked depends on it.
            OK.Enabled = OKChecked;
        }

        private void OnAfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            string old = lstFile.Items[e.Item].Text;
            // Label is null when the edit was cancelled.
            if (e.Label == null || e.Label == old) return;
            // The duplicate test also matches the row being edited, so renaming "abc" to "ABC" is
            // refused. A missing Rename handler, or one returning false, cancels the edit.
            if (NameTooLong(e.Label) || NameExist(e.Label) || Rename == null || !Rename(this, old, e.Label))
                e.CancelEdit = true;
        }

        protected virtual void DoDelete(string name)
        {
            if (MessageBox.Show(TranslateItem(lstFile, "DeleteConfirmationInfo"), TranslateItem(lstFile, "DeleteConfirmation"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The row is removed even without a Delete handler, and only the first row of that
            // name.
            if (Delete != null) Delete(this, name);
            foreach (ListViewItem item in lstFile.Items)
                if (item.Text == name) { lstFile.Items.Remove(item); break; }
        }

        protected bool NameTooLong(string name)
        {
            // With the limit at 32, a 32-character name passes and a 33-character name shows the
            // warning.
            if (name.Length <= MaxNameLenght) return false;
            MessageBox.Show(TranslateItem(lstFile, "FileNameTooLongInfo"), TranslateItem(lstFile, "FileNameTooLong"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }

        protected bool NameExist(string name)
        {
            foreach (ListViewItem item in lstFile.Items)
                if (string.Equals(item.Text, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        protected override bool OKChecked
        {
            // A blank or all-space name keeps OK disabled.
            get { return base.OKChecked && FileName.Trim() != ""; }
        }

        protected override DialogResult OnOk()
        {
            // A blank name gives Cancel, any other name gives No.
            return FileName.Trim() == "" ? DialogResult.Cancel : DialogResult.No;
        }
    }

    /// <summary>
    /// Title lines stored with a recording (e.g. the program it was taken with).
    /// </summary>
    public class EmgInfo : Label
    {
        private ArrayList lines = new ArrayList();

        public void Add(string title, string value)
        {
            // An empty value leaves the title alone; otherwise the line reads "title: value".
            lines.Add(value == "" ? title : title + ": " + value);
            // The whole text is rebuilt on each add.
            Text = string.Join(Environment.NewLine, (string[])lines.ToArray(typeof(string)));
        }

        public byte[] Serialize()
        {
            MemoryStream m = new MemoryStream();
            // The lines are stored as a string array, already joined with their values.
            new BinaryFormatter().Serialize(m, lines.ToArray(typeof(string)));
            return m.ToArray();
        }

        public void DeSerialize(byte[] data)
        {
            lines.Clear();
            Text = "";
            if (data == null) return;
            // Each stored line comes back through Add with an empty value, so "title: value" lines
            // return unchanged.
            foreach (string line in (string[])new BinaryFormatter().Deserialize(new MemoryStream(data)))
                Add(line, "");
        }
    }
}
