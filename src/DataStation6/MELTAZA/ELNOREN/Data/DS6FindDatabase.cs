namespace MELTAZA.ELNOREN.Data {
    using MELTAZA.ELNOREN.Tools;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Searches a folder and its subfolders for the database files named in SearchFilesList.
    /// </summary>
    public class DS6FindDatabase
    {
        public DS6FindDatabase(string rootFolder)
        {
            this.RootFolder = rootFolder;
            this.SearchFilesList = new List<string>();
        }

        public string RootFolder { get; private set; }

        public List<string> SearchFilesList { get; private set; }

        /// <summary>
        /// The files found below RootFolder; empty when the folder does not exist.
        /// </summary>
        public List<string> FilesFound
        {
            get
            {
                List<string> files = new List<string>();
                if (!string.IsNullOrEmpty(this.RootFolder) && Directory.Exists(this.RootFolder)) {
                    foreach (string name in this.SearchFilesList) {
                        try {
                            files.AddRange(Directory.GetFiles(this.RootFolder, name, SearchOption.AllDirectories));
                        }
                        catch (Exception ex) {
                            OBLogger.WriteOBLog("Search legacy database", ex.Message);
                        }
                    }
                }

                return files;
            }
        }

        /// <summary>
        /// Copies the database file into the Backup folder beside it before an import changes it.
        /// </summary>
        /// <returns>The name of the copy, or an empty string.</returns>
        public static string CopyDatabaseFile(string databaseFileName)
        {
            string copy = string.Empty;
            try {
                string backupFolder = Path.Combine(Path.GetDirectoryName(databaseFileName), "Backup");
                Directory.CreateDirectory(backupFolder);
                copy = OBSqlCeBackup.FileBackup(databaseFileName, backupFolder);
            }
            catch (Exception ex) {
                OBLogger.WriteOBLog("Copy database file", ex.Message);
            }

            return copy;
        }
    }
}
