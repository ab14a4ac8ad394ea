/*
 * Copies a database file into a backup folder under a timestamped name with the ".ds6bak"
 * extension. It also lists such backups and copies a chosen one back over the database file.
 * BackupFiles wraps each ".ds6bak" path found at the top level of the folder in a BackupFile, and
 * FileRestore takes one of these as its source. Errors from listing, from copying during backup
 * and from deleting are caught and written to the console rather than thrown, so callers see
 * failure only as empty, null or false results.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace MELTAZA.ELNOREN.Data
{
    public class BackupFile
    {
        public BackupFile()
        {
        }

        public BackupFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
        /// <summary>
        /// Gives the name without its directory, so a FileName of "backups\x.ds6bak" yields
        /// "x.ds6bak". It is empty when FileName is null or empty, as after the parameterless
        /// constructor.
        /// </summary>
        public string ShortFileName
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    return Path.GetFileName(FileName);
                }
                return string.Empty;
            }
        }
    }

    public class OBSqlCeBackup
    {
        public OBSqlCeBackup() { }

        public static List<BackupFile> BackupFiles(string backupFolder)
        {
            List<BackupFile> backupFiles = new List<BackupFile>();

            // A null, empty or missing folder yields an empty list, never null.
            if (!string.IsNullOrEmpty(backupFolder) && Directory.Exists(backupFolder))
            {
                string[] files = GetFiles(backupFolder);

                if (files != null)
                {
                    foreach (string file in files)
                    {
                        BackupFile backupFile = new BackupFile(file);
                        backupFiles.Add(backupFile);
                    }
                }
            }
            return backupFiles;
        }

        /// <summary>
        /// Returns null instead of throwing when the listing fails, and BackupFiles treats that as
        /// no backups. Subfolders are not searched.
        /// </summary>
        private static string[] GetFiles(string backupFolder)
        {
            string[] files = null;

            try
            {
                files = Directory.GetFiles(backupFolder, "*.ds6bak", SearchOption.TopDirectoryOnly);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return files;
        }

        public static string FileBackup(string sourceFile, string backupFolder)
        {
            string backupFileName = string.Empty;

            // If any check fails, the result is an empty string. If the copy throws, the built
            // name is still returned, so VerifyFileCopy is needed to confirm the file exists.
            if (!string.IsNullOrEmpty(sourceFile) && File.Exists(sourceFile) && Directory.Exists(backupFolder))
            {
                 backupFileName = BuildBackupFilename(sourceFile, backupFolder);

                try
                {
                    // Overwrite is on and the name holds only whole seconds, so a second backup
                    // within the same second replaces the first.
                    File.Copy(sourceFile, backupFileName, true);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            return backupFileName;
        }

        public string FileRestore(string sqlCeFile, BackupFile sourceFile, string backupFolder)
        {
            string backupFileName = string.Empty;

            if (sourceFile != null && !string.IsNullOrEmpty(sourceFile.FileName) && File.Exists(sourceFile.FileName) && Directory.Exists(backupFolder))
            {
                // The database file is deleted first, and the copy runs only if that succeeds.
                // This copy is outside any try, so its exceptions reach the caller.
                if (DeleteFile(sqlCeFile))
                {
                    File.Copy(sourceFile.FileName, sqlCeFile, true);
                }
            }

            return backupFileName;
        }

        public static bool VerifyFileCopy(string copyFileName)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(copyFileName) && File.Exists(copyFileName))
            {
                result = true;
            }

            return result;
        }

        private static string BuildBackupFilename(string sourceFile, string backupFolder)
        {
            string filename = string.Empty;

            if (!string.IsNullOrEmpty(sourceFile))
            {
                // A call at 14:05:09 gives a name ending "_14-05-09.ds6bak". The source file's own
                // name plays no part in the result.
                string dateTime = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");

                filename = Path.Combine(backupFolder, dateTime + ".ds6bak");
            }

            return filename;
        }
       
        private bool DeleteFile(string fileName)
        {
            // Starts true, so a null, empty or already missing path counts as deleted.
            bool isOkay = true;

            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    isOkay = false;
                    Console.WriteLine(e.Message);
                }
            }
            return isOkay;
        }
    }
}
