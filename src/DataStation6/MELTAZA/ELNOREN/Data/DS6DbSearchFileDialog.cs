/*
 * Lets the user pick one or more database files through the standard WPF open-file dialog and
 * returns their full paths. The filter defaults to .sdf files plus an all-files choice, and the
 * dialog starts in ObRootFolder when one is set.
 */
namespace MELTAZA.ELNOREN.Data {
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;

    public class DS6DbSearchFileDialog
    {
        private string searchFilter;

        public DS6DbSearchFileDialog()
        {
            this.searchFilter = "Data Station (*.sdf)|*.sdf|All Files (*.*)|*.*";
        }

        public DS6DbSearchFileDialog(string obRootFolder)
            : this()
        {
            this.ObRootFolder = obRootFolder;
        }

        public string Filter
        {
            get { return this.searchFilter; }
            set { this.searchFilter = value; }
        }

        public string ObRootFolder { get; set; }

        public List<String> SearchFiles()
        {
            List<String> searchFiles = new List<string>();
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Multiselect = true;
            fileDlg.Filter = this.Filter;
            if (!string.IsNullOrEmpty(this.ObRootFolder)) {
                fileDlg.InitialDirectory = this.ObRootFolder;
            }

            // Blocks until the dialog closes; only a true result yields paths, so Cancel or
            // closing the window returns an empty list, never null.
            bool? result = fileDlg.ShowDialog();

            if (result == true && fileDlg.FileNames.Length > 0) {
                foreach (String file in fileDlg.FileNames) {
                    searchFiles.Add(file);
                }
            }

            return searchFiles;
        }
    }
}
