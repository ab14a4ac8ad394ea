/*
 * Splits a legacy database name into a server part and a database part, and carries the check
 * state shown in an import list. A name is split as "server::database", as "server:database" when
 * it is neither an existing file nor a .sdf name, or else as a file path into folder and file
 * name. IsChecked passes every change through IsCheckedChanged before storing it and then raises
 * PropertyChanged.
 */
namespace MELTAZA.ELNOREN.Data {
    using System;
    using System.ComponentModel;
    using System.IO;

    /// <summary>
    /// A legacy (Data Station 5) database offered for import: a SQL Server Compact file, or a SQL Server
    /// database given as "server::database" (or "server:database").
    /// </summary>
    public class DataBaseFile : INotifyPropertyChanged
    {
        private bool isChecked;

        public DataBaseFile(string fileName)
        {
            this.FileName = fileName;
            int ix = fileName.IndexOf("::", StringComparison.Ordinal);
            int length = 2;
            // The single-colon form is tried only when there is no "::", no such file exists and
            // the extension is not .sdf. "SRV:Jobs" gives ServerName "SRV" and DatabaseName
            // "Jobs", while "C:\Data\Jobs.sdf" keeps ix at -1.
            if (ix < 0 && !File.Exists(fileName) && !string.Equals(Path.GetExtension(fileName), ".sdf", StringComparison.OrdinalIgnoreCase)) {
                ix = fileName.LastIndexOf(':');
                length = 1;
            }

            // A separator at position 0 is not accepted, so "::Jobs" takes the path route.
            if (ix > 0) {
                this.ServerName = fileName.Substring(0, ix);
                this.DatabaseName = fileName.Substring(ix + length);
            } else {
                // For "C:\Data\Jobs.sdf" this gives ServerName "C:\Data" and DatabaseName
                // "Jobs.sdf".
                this.ServerName = Path.GetDirectoryName(fileName);
                this.DatabaseName = Path.GetFileName(fileName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataBaseFileEventArgs> IsCheckedChanged;

        public string FileName { get; private set; }

        public string ServerName { get; private set; }

        public string DatabaseName { get; private set; }

        public Guid DataBaseFileGuid { get; set; }

        public bool Imported { get; set; }

        /// <summary>
        /// A handler of IsCheckedChanged may refuse the change by setting the event's IsChecked back.
        /// </summary>
        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                if (this.isChecked != value) {
                    DataBaseFileEventArgs e = new DataBaseFileEventArgs(value);
                    if (this.IsCheckedChanged != null) {
                        this.IsCheckedChanged(this, e);
                    }

                    // The stored value is whatever the handlers left in the event. PropertyChanged
                    // is raised even when a handler set the value back, so a bound check box
                    // returns to the kept value.
                    this.isChecked = e.IsChecked;
                    if (this.PropertyChanged != null) {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the proposed check state, which handlers may overwrite before DataBaseFile stores
    /// it.
    /// </summary>
    public class DataBaseFileEventArgs : EventArgs
    {
        public DataBaseFileEventArgs(bool isChecked)
        {
            this.IsChecked = isChecked;
        }

        public bool IsChecked { get; set; }
    }
}
