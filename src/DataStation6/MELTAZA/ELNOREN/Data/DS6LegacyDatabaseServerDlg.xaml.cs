/*
 * A dialog that collects a SQL Server name and a database name for a legacy database. After it
 * closes with a true result, the caller reads DatabaseServer and DatabaseName.
 */
namespace MELTAZA.ELNOREN.Data {
    using System.Windows;

    /// <summary>
    /// Asks for the SQL Server and the name of a legacy (Data Station 5) database on it.
    /// </summary>
    public partial class DS6LegacyDatabaseServerDlg : Window
    {
        private TranslationsBindableWrapper translations;

        public DS6LegacyDatabaseServerDlg()
        {
            this.InitializeComponent();
        }

        public string DatabaseServer { get; set; }

        public string DatabaseName { get; set; }

        public TranslationsBindableWrapper Translations
        {
            get { return this.translations; }
            set
            {
                this.translations = value;
                // A null value is stored but leaves the title and the Cancel text as they are.
                // Each lookup passes a text ID together with an English default.
                if (value != null) {
                    this.Title = value[99002, "Click here to add a SQL Server Database"].Text;
                    this.ButtonCancel.Content = value[99527, "Close"].Text;
                }
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Both entries are trimmed, and empty input is accepted as empty strings.
            this.DatabaseServer = this.BoxServer.Text.Trim();
            this.DatabaseName = this.BoxDatabase.Text.Trim();
            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = true;
        }
    }
}
