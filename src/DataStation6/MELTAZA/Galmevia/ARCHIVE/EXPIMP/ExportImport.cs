/*
 * Shared base for Export and Import that wraps a Windows Forms file dialog and a Hashtable of
 * archive entries. The constructor chooses a save or open dialog from the ArchiveType. Open titles
 * the dialog through the Translate event, hooks FileOk and shows it, and a confirmed non-empty
 * file name is passed to the virtual Archive that subclasses override. Errors are kept in errCode
 * and read through ErrorCode instead of being thrown.
 */
using System;
using System.Collections;

using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE.EXPIMP
{
    public enum ErrorCode { None, WrongFileFormat, FileFormatNotMatch, Unknow }

    /// <summary>
    /// Summary description for ExportImport.
    /// </summary>
    public delegate bool Archive(ExportImport sender, string fileName, int iFilter);

    public abstract class ExportImport
    {
        public event Translate Translate;
        protected Hashtable tabData = new Hashtable(16);

        public ExportImport(ArchiveType type, MYOGRAPH.OBMyoGraph ctrl)
        {
            emgCtrl = ctrl;
            // ArchiveType is a plain enum tested with bitwise masks: Export (0) & Import (1) is 0,
            // giving a save dialog, while Import gives an open dialog. ShowHelp (2) shares no bit
            // with either, so help is off for both.
            if ((type & ArchiveType.Import) != ArchiveType.Import)
                file = new SaveFileDialog();
            else
                file = new OpenFileDialog();

            file.ShowHelp = (type & ArchiveType.ShowHelp) == ArchiveType.ShowHelp;
            errCode = ErrorCode.None;
        }

        /// <summary>
        /// Appends a "text (ext)|ext" pair; AddFilter("Data", "*.dat") on an empty filter gives
        /// "Data (*.dat)|*.dat".
        /// </summary>
        public void AddFilter(string text, string ext)
        {
            if (file.Filter == "")
                file.Filter = text + " (" + ext + ")|" + ext;
            else
                file.Filter = file.Filter + "|" + text + " (" + ext + ")|" + ext;
        }

        public string DefaultExt
        {
            set 
            {
                file.DefaultExt = value;
            }
        }

        public string InitialDirectory
        {
            set 
            {
                file.InitialDirectory = value;
            }
        }

        public virtual object this[string key]
        {
            get 
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each call adds another FileOk handler, so calling Open again on the same object makes
        /// Archive run once more per confirmation.
        /// </summary>
        public bool Open()
        {
            if (file is OpenFileDialog)
                CreateImportDlg();
            else
                CreateExportDlg();

            if (file.ShowDialog() == DialogResult.OK)
                return true;

            return false;
        }

        public bool Open(string DefaultExt, string filter, string InitialDirectory)
        {
            this.InitialDirectory = InitialDirectory;
            this.DefaultExt = DefaultExt;
            // Replaces the whole filter, discarding any pairs added with AddFilter.
            file.Filter = filter;
            return Open();
        }

        private void CreateImportDlg()
        {
            try
            {
                OpenFileDialog dlg = (OpenFileDialog)file;
                dlg.Title = TranslateItem(this, "Import To");
                dlg.FileOk += new System.ComponentModel.CancelEventHandler(OnOk);
            }
            catch(Exception)
            {
                errCode = ErrorCode.Unknow;
            }
        }

        private void CreateExportDlg()
        {
            try
            {
                SaveFileDialog dlg = (SaveFileDialog)file;
                dlg.Title = TranslateItem(this, "Export To");
                dlg.FileOk += new System.ComponentModel.CancelEventHandler(OnOk);
            }
            catch(Exception)
            {
                errCode = ErrorCode.Unknow;
            }
        }

        /// <summary>
        /// Without a Translate handler the key comes back marked, e.g. "?Export To".
        /// </summary>
        protected string TranslateItem(object sender, object p)
        {
            if (Translate != null)
                return Translate(sender, p);

            return "?" + p.ToString();
        }
        
        /// <summary>
        /// Cancelling on a null or empty name keeps the dialog open; the bool returned by Archive
        /// is ignored.
        /// </summary>
        private void OnOk(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (file.FileName == null)
                e.Cancel = true;
            else if (file.FileName == "")
                e.Cancel = true;

            if (!e.Cancel)
            {
                this.Archive(this, 
                    file.FileName,
                    file.FilterIndex);
            }
        }
        
        protected virtual bool Archive(ExportImport exportImport, string fname, int iFilter)
        {
            return true;
        }

        protected virtual void OnOk()
        {

        }

        protected System.Windows.Forms.FileDialog file;
        protected MYOGRAPH.OBMyoGraph emgCtrl;
        /// <summary>
        /// Set only in the constructor and in catch blocks, so once an error is recorded it stays
        /// until a new object is made.
        /// </summary>
        protected ErrorCode errCode;

        public ErrorCode ErrorCode
        {
            get 
            {
                return errCode;
            }
        }
    }
}
