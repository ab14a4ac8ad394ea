namespace MELTAZA.ELNOREN.Data {
    using MELTAZA.ELNOREN.Tools;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;

    /// <summary>
    /// Manages the searching, connecting and extraction of legacy (Data Station 5) databases.
    /// </summary>
    public static class DS6LegacyImportManager
    {
        /// <summary>
        /// Finds the related database(s) that a new import should consider (avoid duplicate import).
        /// </summary>
        /// <param name="clientGuid">Guid of client application importing data.</param>
        /// <returns>Collection of database (at least one entry refers to a database that will be read.</returns>
        public static ObservableCollection<DataBaseFile> FindDatabases(Guid clientGuid)
        {
            ObservableCollection<DataBaseFile> collection = new ObservableCollection<DataBaseFile>();

            string folder = SearchRootFolder();  // Search the database folder on the local disk
            DS6FindDatabase searchDatabase = new DS6FindDatabase(folder);
            searchDatabase.SearchFilesList.Add("dmjobs.sdf");
            List<string> filesFound = searchDatabase.FilesFound;

            DS6LegacyConnectionSettings settings = new DS6LegacyConnectionSettings();

            if (!string.IsNullOrEmpty(settings.SqlCeFilename) && !FileIsInList(filesFound, settings.SqlCeFilename)) {
                filesFound.Add(settings.SqlCeFilename);
            }

            if (!string.IsNullOrEmpty(settings.SqlServerName) && !string.IsNullOrEmpty(settings.SqlServerDatabaseName)) {
                filesFound.Add(settings.SqlServerName + "::" + settings.SqlServerDatabaseName);
            }

            if (filesFound != null) {
                foreach (string file in filesFound) {
                    if ((FileExists(file) || file.Contains("::")) && new DS6DbImportCheck(file, clientGuid).DatabaseGuid != clientGuid) {
                        // if item hasn't yet been imported, add it to the collection

                        DataBaseFile db = new DataBaseFile(file);
                        db.Imported = false;
                        db.IsChecked = true;
                        collection.Add(db);
                    }
                }
            }

            return collection;
        }

        private static bool FileExists(string fileName)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(fileName)) {
                if (File.Exists(fileName)) {
                    ret = true;
                }
            }
            return ret;
        }

        private static string SearchRootFolder()
        {
            string baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(baseFolder, "EvvoDor");
        }

        private static bool FileIsInList(List<String> files, string fileName)
        {
            bool found = false;
            foreach (string item in files) {
                int result = string.Compare(item, fileName, StringComparison.OrdinalIgnoreCase);
                if (result == 0) {
                    found = true;
                    break;
                }
            }

            return found;
        }
    }
}
