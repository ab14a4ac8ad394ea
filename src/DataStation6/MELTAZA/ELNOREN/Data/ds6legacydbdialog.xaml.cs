/*
 * Runs the legacy database import window: it gathers database entries from the Databases property,
 * a file search and a server dialog into one observable list, lets the user tick entries and pick
 * a target company, then imports each ticked entry through ImportFromDmjobs. Before any import it
 * copies the application's own database when a SQL CE connection is active, and backs up each
 * ticked source entry. Importer events go either to SaveAllDataCallBack, which saves each item, or
 * to the progress bar and message text. The isImporting flag, set for the whole import, turns
 * close requests into a cancel prompt and blocks window closing.
 */
namespace MELTAZA.ELNOREN.Data {
    using MELTAZA.ELNOREN.Tools;
    using MELTAZA.ELNOREN.OBCryptoLib;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Navigation;
    using System.Windows.Threading;

    public partial class DS6LegacyDbDialog : Window
    {
        /// <summary>
        /// Registered as a dependency property so the value can take part in WPF binding; nothing
        /// in this class reads it apart from the wrapper property.
        /// </summary>
        public static readonly DependencyProperty DoNotShowThisDialogAgainProperty = DependencyProperty.Register("DoNotShowThisDialogAgain",
        typeof (bool), typeof (DS6LegacyDbDialog));

        /// <summary>
        /// Backs MergeLegacyDatabases, which the constructor sets from its argument; no other code
        /// in this class reads it.
        /// </summary>
        public static readonly DependencyProperty MergeLegacyDataProperty = DependencyProperty.Register("MergeLegacyData", typeof (bool),
            typeof (DS6LegacyDbDialog));

        /// <summary>
        /// A no-op passed to Dispatcher.Invoke at Background priority in import_ImportEvent;
        /// running it makes the dispatcher first process pending higher-priority work such as
        /// rendering, so progress repaints before the handler returns.
        /// </summary>
        private static readonly Action EmptyDelegate = delegate { };
        /// <summary>
        /// Identifies this installation to DS6DbImportCheck: compared with each file's stored guid
        /// when it is ticked and written into each file after it is imported.
        /// </summary>
        private readonly Guid clientGuid;
        /// <summary>
        /// The one list the list box shows and the import walks; entries from all three sources end
        /// up here.
        /// </summary>
        private readonly ObservableCollection<DataBaseFile> fileList;
        private ObservableCollection<DataBaseFile> databases;
        /// <summary>
        /// Replaced for each database imported, so CancelImport only reaches the import currently
        /// running.
        /// </summary>
        private ImportFromDmjobs importer;
        /// <summary>
        /// True from the start of the import in ButtonStartImport_Click until its finally block;
        /// guards against a second start and against closing.
        /// </summary>
        private bool isImporting;

        private TranslationsBindableWrapper translations;

        /// <summary>
        /// The SaveResult a handler returns is not inspected by this class.
        /// </summary>
        public delegate SaveResult SaveData(IInformationItem itemToSave);

        /// <summary>
        /// The list box is bound to fileList only after InitializeComponent, because LbDataBases
        /// exists only once the XAML has been loaded.
        /// </summary>
        public DS6LegacyDbDialog(Guid clientGuid,
            bool mergeLegacyDatabases)
        {
            this.MergeLegacyDatabases = mergeLegacyDatabases;
            this.clientGuid = clientGuid;
            this.fileList = new ObservableCollection<DataBaseFile>();
            this.InitializeComponent();
            this.LbDataBases.ItemsSource = fileList;
        }

        public bool AllowServer { get; set; }

        public IInformationItem CompaniesRootItem { get; set; }

        public IInformationItem CurrentSite { get; set; }

        public ObservableCollection<DataBaseFile> Databases
        {
            get { return databases; }
            // Appends the given entries to fileList instead of replacing it, so setting this twice
            // shows both sets; a null value adds nothing.
            set
            {
                databases = value;
                AddFilesToListBox();
            }
        }

        public bool MergeLegacyDatabases
        {
            get { return (bool) GetValue(MergeLegacyDataProperty); }
            set { SetValue(MergeLegacyDataProperty, value); }
        }

        public bool DoNotShowThisDialogAgain
        {
            get { return (bool) GetValue(DoNotShowThisDialogAgainProperty); }
            set { SetValue(DoNotShowThisDialogAgainProperty, value); }
        }

        public Guid HomeCompanyGuid { get; set; }

        public IList<IInformationItem> ImportedItems { get; private set; }

        public TranslationsBindableWrapper Translations
        {
            get { return translations; }
            // Translate runs immediately, so CurrentSite must already be set for the site line to
            // appear, and each assignment appends that line again.
            set
            {
                translations = value;
                Translate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether legacy data imported via the service.
        /// Note that this is unsupported and prevented.
        /// </summary>
        public bool UsingObdbService { get; set; }

        /// <summary>
        /// Raised for every item the importer reports with a 'save' action and for the site
        /// localisation settings on 'saveSettings'; null items are not passed on.
        /// </summary>
        public event SaveData SaveAllDataCallBack;

        /// <summary>
        /// Refuses any close, including the title bar button, while isImporting is true; once the
        /// import ends the flag is false and closing proceeds normally.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.isImporting) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison of the whole string, so C:\Data\A.sdf and
        /// c:\data\a.sdf match but different spellings of the same path do not; a null list yields
        /// false.
        /// </summary>
        private static bool IsInList(string fileName, IEnumerable<DataBaseFile> fileList)
        {
            bool found = false;
            if (fileList != null) {
                foreach (DataBaseFile item in fileList) {
                    int result = string.Compare(fileName, item.FileName, StringComparison.OrdinalIgnoreCase);
                    if (result == 0) {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        private static string SearchRootFolder()
        {
            // For example, where CommonApplicationData is C:\ProgramData this returns
            // C:\ProgramData\EvvoDor; both the file search start folder and the backup folder are
            // built from it.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(folder, "EvvoDor");
        }

        /// <summary>
        /// Only paths not already listed are added, and only these entries get the IsCheckedChanged
        /// handler, so ticking them runs the previous-import check.
        /// </summary>
        private void AddFilesToList(IEnumerable<string> files)
        {
            foreach (string item in files) {
                if (!IsInList(item, this.fileList)) {
                    DataBaseFile dbFile = new DataBaseFile(item);
                    dbFile.IsCheckedChanged += dbFile_IsCheckedChanged;
                    this.fileList.Add(dbFile);
                }
            }
        }

        /// <summary>
        /// Adds the databases to the list box
        /// </summary>
        private void AddFilesToListBox()
        {
            // Entries are added as they are, without the duplicate test or the IsCheckedChanged
            // subscription that AddFilesToList applies.
            if (this.Databases != null) {
                foreach (DataBaseFile item in this.Databases) {
                    this.fileList.Add(item);
                }
            }
        }

        private void ButtonAddSqlServer_Click(object sender,
            RequestNavigateEventArgs e)
        {
            // The server dialog uses this window's Translations as both data context and text
            // source, and Owner ties it to this window.
            DS6LegacyDatabaseServerDlg dlg = new DS6LegacyDatabaseServerDlg {
                DataContext = this.Translations,
                Translations = this.Translations,
                Owner = this
            };

            bool? result = dlg.ShowDialog();
            // Both names must be non-empty; they are joined as server:database, e.g. SRV01 and
            // Jobs give SRV01:Jobs, and the entry is added without a duplicate check or
            // IsCheckedChanged handler.
            if (result == true && !string.IsNullOrEmpty(dlg.DatabaseServer) && !string.IsNullOrEmpty(dlg.DatabaseName)) {
                DataBaseFile dbFile = new DataBaseFile(dlg.DatabaseServer + ":" + dlg.DatabaseName);
                this.fileList.Add(dbFile);
            }
        }

        private void ButtonClose_Click(object sender,
            RoutedEventArgs e)
        {
            if (!this.isImporting) {
                this.DialogResult = false;
                this.Close();
            } else {
                // While importing, the user is told the dialog is busy and asked to confirm; on OK
                // only CancellationPending is set on the current importer, and the window stays
                // open until the import ends.
                string msg = string.Empty;
                msg = this.Translations[10414, "I'm still busy."].TextWithFullStop + Environment.NewLine;
                TextMessage.Text += msg;
                if (this.CloseDialog()) {
                    this.CancelImport();
                    msg = this.Translations[10413, "Trying to cancel the import."].TextWithFullStop + Environment.NewLine;
                    TextMessage.Text += msg;
                }
            }
        }

        private void ButtonSearchFiles_Click(object sender,
            RequestNavigateEventArgs e)
        {
            // The file dialog opens in the EvvoDor data folder, and the chosen paths are merged
            // with duplicates skipped.
            DS6DbSearchFileDialog dlg = new DS6DbSearchFileDialog(SearchRootFolder());
            List<string> files = dlg.SearchFiles();
            this.AddFilesToList(files);
        }

        private void ButtonStartImport_Click(object sender,
            RoutedEventArgs e)
        {
            bool dialogRetVal = false;
            // A second click during an import only adds a busy message and leaves DialogResult
            // untouched.
            if (this.isImporting) {
                string msg = string.Empty;
                msg = this.Translations[10414, "I'm still busy."].TextWithFullStop + Environment.NewLine;
                TextMessage.Text += msg;
                return;
            } else if (this.fileList != null) {
                bool importAllowed = true;
                // With UsingObdbService set the import is refused and logged; dialogRetVal stays
                // false, so the dialog ends with a false result.
                if (this.UsingObdbService) {
                    MessageBox.Show("It is recommended to import only via a direct database connection, and not via the OB Site Service.", "Import", MessageBoxButton.OK);
                    OBLogger.WriteOBLog("Import prevented", "Import prevented due to connection with OB Site Service - job data would not be imported correctly.  To override, use -forceImportViaService switch", 1);
                    importAllowed = false;
                }

                if (importAllowed) {
                    this.isImporting = true;
                    try {
                        // Guid.Empty when the company option is unticked or no company is
                        // selected.
                        Guid selectedCompanyGuid = this.SelectedCompany();

                        string msg = this.Translations[10412, "The import started"].TextWithFullStop + Environment.NewLine;
                        this.TextMessage.Text += msg;

                        // The application's own database is copied before any legacy data is
                        // imported; each ticked entry is then imported in list order.
                        this.CreateDatabaseBackup();
                        this.ImportedItems = this.ImportLegacyDatabases(selectedCompanyGuid);   // perform the import
                        OBLogger.WriteOBLog("Legacy Database Import", "Finished database import.", 1);
                    }
                    catch (Exception ex) {
                        // Any failure shows its message and returns before DialogResult is set, so
                        // the dialog stays open and ImportedItems keeps its previous value; the
                        // finally block still clears isImporting.
                        this.TextMessage.Text += ex.Message + Environment.NewLine;
                        return;
                    }
                    finally {
                        this.isImporting = false;
                    }

                    // Only reached after a complete import, so a true DialogResult means
                    // ImportedItems holds the new items.
                    dialogRetVal = true;
                }
            }

            this.DialogResult = dialogRetVal;
        }

        /// <summary>
        /// Creates the database backup. This includes proper copying of the source file and by using the Sql backup library.
        /// The first copying is for insurance.
        /// </summary>
        private void CreateDatabaseBackup()
        {
            // Reads the connection settings stored under ApplicationState; without that item, or
            // unless ConnectToSqlCe is true with both DbServer and DbName set, nothing is copied.
            IInformationItem localRoot = ((IInformationManager)InformationManager.GetInstance()).RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
            if (localRoot != null) {
                bool connectedToSqlCe = localRoot.GetValueAsBool("ConnectToSqlCe", false);

                if (connectedToSqlCe) {
                    string dbName = localRoot.GetValueAsString("DbName", string.Empty);
                    string dbServer = localRoot.GetValueAsString("DbServer", string.Empty);

                    if (!string.IsNullOrEmpty(dbName) && !string.IsNullOrEmpty(dbServer)) {
                        // DbServer is treated as a folder and DbName as a file in it, e.g. C:\Db
                        // and Main.sdf give C:\Db\Main.sdf, while the CE test gets the two values
                        // joined by ';'.
                        string databaseFileName = Path.Combine(dbServer, dbName);
                        if (!string.IsNullOrEmpty(databaseFileName)) {
                            if (ImportFromDmjobs.IsSqlServerCeFile(dbServer + ";" + dbName)) {         // check if it is a Sql Server Ce database.
                                DS6FindDatabase.CopyDatabaseFile(databaseFileName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Backs up one ticked entry into EvvoDor\Database\Ds5ImportBackup under
        /// CommonApplicationData, creating the folder on first use; any exception is logged and
        /// swallowed, so a failed backup never stops that entry's import.
        /// </summary>
        private void CreateDatabaseBackup(string databaseFileName)
        {
            if (!string.IsNullOrEmpty(databaseFileName)) {
                try {
                    // Copies only the file.
                    string dirPath = Path.Combine(SearchRootFolder(), "Database\\Ds5ImportBackup");
                    if (!Directory.Exists(dirPath)) {
                        Directory.CreateDirectory(dirPath);
                    }

                    OBSqlCeBackup.FileBackup(databaseFileName, dirPath);
                }
                catch (Exception ex) {
                    OBLogger.WriteOBLog("Copy imported database file", ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the selected company's Guid only when the add-to-company checkbox is ticked and
        /// the combo holds an ImportCompany; otherwise Guid.Empty.
        /// </summary>
        private Guid SelectedCompany()
        {
            Guid selectedCompanyGuid = Guid.Empty;
            if (this.CheckBoxAddPatientsToCompany.IsChecked == true) {
                ImportCompany company = BoxCompanies.SelectedItem as ImportCompany;
                if (company != null) {
                    selectedCompanyGuid = company.ItemGuid;
                }
            }
            return selectedCompanyGuid;
        }

        /// <summary>
        /// Cancels import.
        /// </summary>
        private void CancelImport()
        {
            // Only requests cancellation through CancellationPending, and does nothing before the
            // first import has created an importer.
            if (this.importer != null) {
                this.importer.CancellationPending = true;
            }
        }

        /// <summary>
        /// Close the dialog if all data are imported.
        /// </summary>
        /// <returns>True if the dialog can be closed.</returns>
        private bool CloseDialog()
        {
            bool ret = false;
            // Returns true only when the user confirms with OK; Cancel or closing the message box
            // keeps the import running.
            if (MessageBox.Show(this.Translations[10416, "Not all of the data is imported. Do you want to stop the import and close the dialog window?"].Text,
                this.Translations[10415, "Cancel Import"].Text,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning) == MessageBoxResult.OK) {
                ret = true;
            }

            return ret;
        }

        private void DS6LegacyDbDialog_OnLoaded(object sender,
            RoutedEventArgs e)
        {
            // Runs when the window loads, so CompaniesRootItem and HomeCompanyGuid must be set
            // before the window is shown.
            this.ShowAvailableCompanies();
        }

        private void ShowAvailableCompanies()
        {
            this.BoxCompanies.ItemsSource = null;

            if (this.CompaniesRootItem != null) {
                this.BoxCompanies.ItemsSource = null;
                List<ImportCompany> companies = new List<ImportCompany>();

                // Companies with an empty Name are skipped, and if none remain the whole company
                // selection panel is hidden.
                IEnumerable<IInformationItem> companyItems = this.CompaniesRootItem.FindMatchingItems(null, "Company", false);

                foreach (IInformationItem company in companyItems) {
                    string name = company.GetValueAsString("Name", string.Empty);
                    if (!string.IsNullOrEmpty(name)) {
                        companies.Add(new ImportCompany(name, company.Guid));
                    }
                }

                if (companies.Count > 0) {
                    // Sorted by name, then the home company is preselected when present, else the
                    // first entry; e.g. Beta and Alpha with Beta as home give the order Alpha,
                    // Beta and index 1.
                    List<ImportCompany> sortedList = companies.OrderBy(x => x.CompanyName).ToList();
                    this.BoxCompanies.DisplayMemberPath = "CompanyName";
                    this.BoxCompanies.ItemsSource = sortedList;
                    this.BoxCompanies.SelectedIndex = 0;

                    // If the home site is existing it is the default site. Otherwise the first company
                    // in the sorted list is selected.
                    int ix = sortedList.FindIndex(x => x.ItemGuid == this.HomeCompanyGuid);
                    if (ix >= 0) {
                        this.BoxCompanies.SelectedIndex = ix;
                    }
                } else {
                    this.PanelSelectCompany.Visibility = Visibility.Collapsed;
                }
            } else {
                this.PanelSelectCompany.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns defaultTxt itself when Translations is null, so callers such as
        /// dbFile_IsCheckedChanged still get text.
        /// </summary>
        private string GetTranslation(int id, string defaultTxt)
        {
            string translation = defaultTxt;
            if (this.Translations != null) {
                translation = this.Translations[id, defaultTxt].Text;
            }

            return translation;
        }

        private IEnumerable<IInformationItem> ImportLegacyDatabase(DataBaseFile db,
            Guid selectedCompanyGuid)
        {
            OBLogger.WriteOBLog("Importing Database", db.FileName);

            IEnumerable<IInformationItem> items = new List<IInformationItem>();

            byte[] key = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

            // A fresh importer per database, kept in the field so CancelImport can reach it, with
            // import_ImportEvent subscribed for saves and progress.
            this.importer = new ImportFromDmjobs();
            this.importer.ImportEvent += import_ImportEvent;

            this.importer.AllowServer = this.AllowServer;
            this.importer.CompaniesItem = this.CompaniesRootItem;
            this.importer.DatabaseName = db.DatabaseName;
            this.importer.DatabaseServer = db.ServerName;
            this.importer.SelectedCompanyGuid = selectedCompanyGuid;

            try {
                OBLogger.WriteOBLog("Legacy Database Import", "Starting import of " + db.FileName, 1);
                // After a successful import the file is stamped with clientGuid through
                // DS6DbImportCheck, the value that dbFile_IsCheckedChanged later compares against.
                items = this.importer.Start(OBDesCrypto.DecryptString(key));
                DS6DbImportCheck check = new DS6DbImportCheck(db.FileName, this.clientGuid);
                check.InsertGuid(this.clientGuid);
            }
            catch (Exception ex) {
                // The full exception is logged here and rethrown, so ButtonStartImport_Click shows
                // its message and the remaining databases are not imported.
                OBLogger.WriteOBLog("Legacy Database Import", ex.ToString(), 1);
                throw;
            }

            return items;
        }

        /// <summary>
        /// Imports the legacy databases.
        /// </summary>
        /// <param name="selectedCompanyGuid">Guid of the selected home company.</param>
        private IList<IInformationItem> ImportLegacyDatabases(Guid selectedCompanyGuid)
        {
            List<IInformationItem> items = new List<IInformationItem>();

            // Unticked entries are skipped; each ticked one is backed up before its import, and
            // items from all entries are gathered in list order.
            foreach (DataBaseFile file in this.fileList) {
                if (file.IsChecked) {
                    // If it is a file then try to create a backup first
                    this.CreateDatabaseBackup(file.FileName);
                    IEnumerable<IInformationItem> newItems = this.ImportLegacyDatabase(file, selectedCompanyGuid);
                    items.AddRange(newItems);
                }
            }
            return items;
        }

        private void OnSaveAllDataCallBack(IInformationItem item)
        {
            // A missing subscriber and a null item are both ignored.
            if (this.SaveAllDataCallBack != null) {
                if (item != null) {
                    this.SaveAllDataCallBack(item);
                }
            }
        }

        private void Translate()
        {
            if (this.Translations != null) {
                if (this.CurrentSite != null) {
                    string txt = this.Translations[10417, "Data will be imported into the site %%"].Text;
                    // The %% placeholder is replaced by the site's display string, e.g. a site
                    // shown as Main gives 'Data will be imported into the site Main'.
                    txt = txt.Replace("%%", this.CurrentSite.SimpleDisplayString);
                    this.TextMessage.Text += txt + Environment.NewLine;
                }

                this.Title = this.Translations[99059, "Legacy Database Import"].Text;
                this.TextHeader.Text = this.Translations[99050, "Select the databases you want to import"].TextWithColon;
                this.HyperlinkText.Text = this.Translations[99049, "Click here to search for more database files"].Text;
                this.HyperlinkTextSQLSErver.Text = this.Translations[99002, "Click here to add a SQL Server Database"].Text;
                this.ButtonStartImport.Content = this.Translations[99051, "Import"].Text;
                this.ButtonClose.Content = this.Translations[99527, "Close"].Text;
                this.chkDoNotShowAgain.Content = this.Translations[99052, "Don't show this message again"].Text;
                this.txtSimpleInstructions.Text = this.GetTranslation(99053, "Click 'Import' to automatically import your data from existing Data Station 5 databases found on your computer.");
                this.expanderAdvancedOptions.Header = this.GetTranslation(99054, "Advanced Settings");
                this.CheckBoxAddPatientsToCompany.Content = this.Translations[31014, "All patients will be added to this company"].TextWithColon;
            }
        }

        private void dbFile_IsCheckedChanged(object sender,
            DataBaseFileEventArgs e)
        {
            DataBaseFile dbFile = sender as DataBaseFile;
            if (dbFile != null) {
                // Reads the guid stored for this file, if any, to compare it with this
                // installation's clientGuid.
                DS6DbImportCheck check = new DS6DbImportCheck(dbFile.FileName, this.clientGuid);

                // Its possible the check isn't for this guid...if so, display GUID of DB
                if (check.DatabaseGuid != this.clientGuid) {
                    // A file stamped with a different guid is only labelled with it, with no
                    // prompt and no change to its tick.
                    dbFile.DataBaseFileGuid = check.DatabaseGuid;
                } else {
                    // A file already stamped with this installation's guid prompts when ticked;
                    // Yes records the guid, No sets IsChecked back to false on the event args.
                    if (e.IsChecked == true)              // if checked we need to check if its a different database.
                    {
                        // check if we are still on the same Db we started with. supplied guid is from the current application whilst DatabaseGuid is the guid stored in the select database file
                        if (MessageBox.Show(string.Format(this.GetTranslation(10418, "The database {0} was imported before. Do you want to import the database anyway?"), dbFile.FileName),
                            "", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            // Only listed file-search entries carry this handler, so the add
                            // happens only for an entry no longer in fileList.
                            if (!IsInList(dbFile.FileName, this.fileList)) {
                                dbFile.DataBaseFileGuid = check.DatabaseGuid;
                                this.fileList.Add(dbFile);
                            }
                        } else {
                            e.IsChecked = false;
                        }
                    }
                }
            }
        }

        private void import_ImportEvent(object sender,
            ImportFromDmJobsEventArgs e)
        {
            // 'save' and 'saveSettings' route data to SaveAllDataCallBack; any other action string
            // is treated as a progress message.
            if (e.CurrentAction == "save") {
                this.OnSaveAllDataCallBack(e.Data as IInformationItem);
            } else if (e.CurrentAction == "saveSettings") {
                // handle additional item with localization settings due to site selection
                if (this.CurrentSite != null) {
                    // On 'saveSettings' the site's SiteLocalisationSettings item is saved instead
                    // of the event data, and only when CurrentSite is set and has that item.
                    IInformationItem item = this.CurrentSite.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                    if (item != null) {
                        this.OnSaveAllDataCallBack(item);
                    }
                }
            } else {
                this.ImportProgress.Value = e.ProgressPercentage;
                // Progress replaces, rather than appends to, the message text, and the two Invoke
                // calls let both controls repaint before the importer continues.
                this.TextMessage.Text = e.CurrentAction;
                this.ImportProgress.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);
                this.TextMessage.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);
            }
        }
    }

    /// <summary>
    /// Helper class used in combo box in legacy import dialog
    /// </summary>
    internal class ImportCompany
    {
        /// <summary>
        /// Pairs a display name with the company item's Guid; the combo shows CompanyName through
        /// DisplayMemberPath and SelectedCompany reads ItemGuid.
        /// </summary>
        public ImportCompany(string name,
            Guid itemGuid)
        {
            this.CompanyName = name;
            this.ItemGuid = itemGuid;
        }

        public string CompanyName { get; set; }

        public Guid ItemGuid { get; set; }
    }
}
