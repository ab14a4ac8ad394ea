/*
 * A WPF dialog that copies a SQL Server CE database file into a backup folder and lets the user
 * pick an earlier backup to restore. Folder boxes start from user settings, then machine settings,
 * then a folder under common application data. Messages come from Translation by number, so keys 3
 * to 7 must be present before Backup or Restore runs, or the dictionary indexer throws. Restore
 * only records the chosen file in SqlCeRestoreFile for the caller to read after closing, and
 * closing exposes changed folders through CeBackupFolder and CeRestoreFolder.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Tools;
using Directory = System.IO.Directory;
using Environment = System.Environment;
using StringComparison = System.StringComparison;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Interaction logic for OBSqlCeBackupDlg.xaml
    /// </summary>
    public partial class OBSqlCeBackupDlg : Window
    {
        private readonly ApplicationSettings applicationSettings;
        private readonly Dictionary<int, string> translation;

        public OBSqlCeBackupDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the text boxes and list exist
        /// before InitializeSettings fills them and the list is loaded from the backup folder.
        /// </summary>
        public OBSqlCeBackupDlg(ApplicationSettings applicationSettings)
            : this()
        {
            this.translation = new Dictionary<int, string>();
            this.applicationSettings = applicationSettings;
            this.InitializeSettings();
            this.lbBackupFiles.ItemsSource = OBSqlCeBackup.BackupFiles(this.txtBackupFolder.Text);
        }

        public string SqlCeFile { get; set; }

        /// <summary>
        /// Null until Restore is clicked; empty when Restore found no selected BackupFile,
        /// otherwise the chosen backup's file name.
        /// </summary>
        public string SqlCeRestoreFile { get; private set; }

        public string CeRestoreFolder { get; set; }

        public string CeBackupFolder { get; set; }

        public Dictionary<int, string> Translation
        {
            get
            {
                return this.translation;
            }
        }

        /// <summary>
        /// Compares against a separately loaded config rather than the settings passed to the
        /// constructor, and persists nothing; each folder property keeps its prior value unless
        /// NewFolderEntered accepts the text.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            var appSettings = new ApplicationSettings("DSFrameworkManager.config");
            if (this.NewFolderEntered(this.txtBackupFolder.Text, appSettings, "SqlServerCeBackupFolder"))
            {
                this.CeBackupFolder = this.txtBackupFolder.Text;
            }

            if (this.NewFolderEntered(this.txtRestoreFolder.Text, appSettings, "SqlServerCeRestoreFolder"))
            {
                this.CeRestoreFolder = this.txtRestoreFolder.Text;
            }
        }

        /// <summary>
        /// True only for an existing directory that differs from the stored user setting ignoring
        /// case; for example, "c:\data\bak" against a stored "C:\Data\Bak" compares as 0 and yields
        /// false.
        /// </summary>
        private bool NewFolderEntered(string folderName, ApplicationSettings appSettings, string setting)
        {
            bool newSettingEntered = false;
            string previousSetting = appSettings.GetUserSetting(setting);
            if ((!string.IsNullOrEmpty(folderName)) &&
                (Directory.Exists(folderName)) &&
                (string.Compare(folderName, previousSetting, StringComparison.OrdinalIgnoreCase) != 0))
            {
                newSettingEntered = true;
            }

            return newSettingEntered;
        }

        /// <summary>
        /// Returns the copy's path when verification passes, or an empty string when it fails, with
        /// message 3 or 4 shown; both callers ignore the result.
        /// </summary>
        private string BackupDatabase()
        {
            string backupFile = OBSqlCeBackup.FileBackup(this.SqlCeFile, this.txtBackupFolder.Text);
            if (OBSqlCeBackup.VerifyFileCopy(backupFile))
            {
                this.txtMessages.Text = this.Translation[3];
            }
            else
            {
                this.txtMessages.Text = this.Translation[4];
                backupFile = string.Empty;
            }

            return backupFile;
        }

        private void InitializeSettings()
        {
            string companyName = RalleRexUtils.GetAssemblyAttribute<AssemblyCompanyAttribute>(a => a.Company);
            // With company "X", the fallback is CommonApplicationData\X\DataBase for both folders.
            string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName + "\\DataBase");
            string backupFolder = this.applicationSettings.GetMachineSetting("SqlServerCeBackupFolder", defaultPath);
            string restoreFolder = this.applicationSettings.GetMachineSetting("SqlServerCeRestoreFolder", defaultPath);
            // Each user-setting lookup takes the machine result as its default, giving user over
            // machine over the built-in path.
            backupFolder = this.applicationSettings.GetUserSetting("SqlServerCeBackupFolder", backupFolder);
            restoreFolder = this.applicationSettings.GetUserSetting("SqlServerCeRestoreFolder", restoreFolder);
            this.txtBackupFolder.Text = backupFolder;
            this.txtRestoreFolder.Text = restoreFolder;
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            this.BackupDatabase();
            // Reloading the list makes the new backup selectable for restore.
            this.lbBackupFiles.ItemsSource = OBSqlCeBackup.BackupFiles(this.txtBackupFolder.Text);
        }

        private void btnCloseDialog_Click(object sender, RoutedEventArgs e)
        {
            // Reports success to the caller whichever action, if any, was taken.
            this.DialogResult = true;
            this.Close();
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so an earlier choice is not returned when this attempt has no valid
            // selection.
            this.SqlCeRestoreFile = string.Empty;
            if (this.lbBackupFiles.SelectedItems.Count > 0)
            {
                var backupFile = this.lbBackupFiles.SelectedItems[0] as BackupFile;
                if (backupFile != null)
                {
                    // Answering No skips the safety backup but still selects the file for restore.
                    if (MessageBox.Show(this.Translation[5], this.Translation[6], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        this.BackupDatabase(); //Backup first
                        this.lbBackupFiles.ItemsSource = OBSqlCeBackup.BackupFiles(this.txtBackupFolder.Text);
                    }

                    // Only the first selected item is used, even with several selected.
                    this.SqlCeRestoreFile = backupFile.FileName;
                    this.txtMessages.Text = this.Translation[7];
                }
            }
        }

        private void btnSelectBackupFolder_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling leaves the text unchanged; the file list is not refreshed here, only
            // after a backup.
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = true };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtBackupFolder.Text = folderDialog.SelectedPath;
            }
        }

        private void btnSelectRestoreFolder_Click(object sender, RoutedEventArgs e)
        {
            // Same picker as for backups; the restore folder is only saved back through OnClosing.
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = true };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtRestoreFolder.Text = folderDialog.SelectedPath;
            }
        }
    }
}
