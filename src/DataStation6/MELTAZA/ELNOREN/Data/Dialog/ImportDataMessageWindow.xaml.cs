/*
 * Code-behind for the dialog that asks what to do with an imported item that already exists. Each
 * button stores an ImportItemOption in ImportAction and closes the window. The caller sets the
 * texts with SetText, shows the window and reads ImportAction after it closes.
 */
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Data.Dialog
{
    /// <summary>
    /// Interaction logic for ImportDataMessageWindow.xaml
    /// </summary>
    public partial class ImportDataMessageWindow : Window
    {
        public ImportDataMessageWindow()
        {
            InitializeComponent();

            // Closing the window without pressing a button leaves NoAction, which is distinct from
            // Cancel.
            ImportAction = ImportItemOption.NoAction;
        }

        public ImportDataMessageWindow (IInformationItem item) : this()
        {
            // The item is set as the data context, and the bindings in the XAML display it.
            textImportItem.DataContext = item;
        }

        public ImportItemOption ImportAction { get; private set; }

        #region button events

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            ImportAction = ImportItemOption.ImportAgain;
            Close();
        }

        private void btnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            ImportAction = ImportItemOption.Overwrite;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ImportAction = ImportItemOption.Cancel;
            Close();
        }

        /// <summary>
        /// Sets the title, the messages and each button's caption and tooltip; call it before
        /// showing the window so the texts appear.
        /// </summary>
        public void SetText(String title, String preReportMessage, String postReportMessage, String importAgain, String importAgainTooltip, 
                                          String overWrite, String overWriteTooltip, String doNotSave, String doNotSaveTooltip, String cancel, String cancelTooltip)
        {
            this.Title = title;
            txtPreReportMessage.Text = preReportMessage;
            txtPostReportMessage.Text = postReportMessage;
            btnImport.Content = importAgain;
            btnImport.ToolTip = importAgainTooltip;
            btnOverwrite.Content = overWrite;
            btnOverwrite.ToolTip = overWriteTooltip;
            btnCancel.Content = cancel;
            btnCancel.ToolTip = cancelTooltip;
        }

        #endregion
    }
}
