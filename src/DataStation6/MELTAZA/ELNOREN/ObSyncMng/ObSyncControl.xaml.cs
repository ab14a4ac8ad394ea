/*
 * Hosts a WPF panel that shows the local and remote sync endpoints and runs a synchronization
 * through a DoSyncBackgroundWork worker. Initialize must be called first: it stores the
 * SolvoLorSettings that later calls read and change, and fills the text boxes, the conflict
 * resolution label and the direction combo box. RunSync copies the chosen direction into the
 * settings and moves the local client file aside when the remote server or database has changed.
 * It then starts the worker either in the background or blocking. Worker progress events are
 * marshalled onto the UI thread, and the statistics text is bound to the worker's Statistics
 * property.
 */
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;

using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.ObSyncMng;
using MELTAZA.ELNOREN.ObDataSync;
using MELTAZA.ELNOREN.SolvoLor;
using MELTAZA.ELNOREN.OBSyncTools;


namespace MELTAZA.ELNOREN.ObSyncMng
{
    /// <summary>
    /// Interaction logic for ObSyncControl.xaml
    /// </summary>
    public partial class ObSyncControl : UserControl
    {
        /// <summary>
        /// Signature used to pass a worker progress event to ShowProgress on the UI thread through
        /// the Dispatcher.
        /// </summary>
        private delegate void ShowProgressDelegate(SessionProgressEventArgs e);

        #region Atributes
        /// <summary>
        /// Created on the first progress event and reused for every later one.
        /// </summary>
        private ShowProgressDelegate progressDelegate;
        /// <summary>
        /// Current worker; null before the first run. While it reports IsBusy, further RunSync
        /// calls do nothing.
        /// </summary>
        private DoSyncBackgroundWork syncBw;
        /// <summary>
        /// Settings object passed in by Initialize; RunSync, CheckRemoteSettings and
        /// ClientFileRename write the direction, the server pair and the new-file flag back into
        /// it.
        /// </summary>
        private SolvoLorSettings syncSettings;
        #endregion

        #region translation
        /// <summary>
        /// Raised so the host can supply localized text; the handlers present when RunSync builds a
        /// worker are also attached to that worker.
        /// </summary>
        public event EventHandler<TranslationEventArgs> RequestTranslation;
        public ObSyncControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// False when no worker has been created yet.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                bool busy = false;
                if(syncBw != null)
                {
                    busy = syncBw.IsBusy;
                }
                return busy;
            }
        }
        /// <summary>
        /// Set only by a blocking RunSync; a background run leaves the earlier value in place.
        /// </summary>
        public List<SyncStatistics> SyncStatistics { get; private set; }
        #endregion

        #region Public methods
        public void Initialize(SolvoLorSettings syncSettings)
        {
            this.syncSettings = syncSettings;
            this.txtServer.Text = this.syncSettings.RemoteServer + ":" + this.syncSettings.RemoteDatabase;
            this.txtClient.Text = this.syncSettings.ClientFile;
            this.txtUser.Text = this.syncSettings.UserDisplayName;
            this.SyncProgress.Value = 0;

            // The comparison ignores case, so "serverwins" matches too. Any value other than the
            // three known ones leaves the label text as it was.
            if (string.Compare("ServerWins", syncSettings.SyncConflictResolution, StringComparison.OrdinalIgnoreCase) == 0)
            {
                TextConflictResolution.Text = OnRequestTranslation(99616, syncSettings.SyncConflictResolution);
            }
            else if (string.Compare("ClientWins", syncSettings.SyncConflictResolution, StringComparison.OrdinalIgnoreCase) == 0)
            {
                TextConflictResolution.Text = OnRequestTranslation(99615, syncSettings.SyncConflictResolution);
            }
            else if (string.Compare("ConflictsUnchanged", syncSettings.SyncConflictResolution, StringComparison.OrdinalIgnoreCase) == 0)
            {
                TextConflictResolution.Text = OnRequestTranslation(99617, syncSettings.SyncConflictResolution);
            }

            // The direction string must equal the name of a combo box item; FindName returns null
            // for an unknown name, which clears the selection.
            ComboBoxItem cboitem = (ComboBoxItem)CboSyncDirection.FindName(syncSettings.SyncDirection);
            this.CboSyncDirection.SelectedItem = cboitem;
        }

        public void RunSync(bool backgroundProcess)
        {
            this.SyncProgress.Value = 0;

            // A finished worker is discarded so a new one is built; a busy worker is kept, which
            // turns the whole call into a no-op while a run is in progress.
            if (this.syncBw != null && this.syncBw.IsBusy == false) 
                this.syncBw = null;

            if (this.syncBw == null)
            {
                // Items carry the direction as their Name, so the user's current choice overrides
                // the value loaded by Initialize.
                ComboBoxItem itm = this.CboSyncDirection.SelectedItem as ComboBoxItem;
                if (itm != null)
                    this.syncSettings.SyncDirection = itm.Name;

                CheckRemoteSettings();
                // After CheckRemoteSettings the local pair matches the remote pair unless the old
                // client file could not be moved; in that case no run starts.
                if (string.Compare(this.syncSettings.SqlServer, this.syncSettings.RemoteServer, StringComparison.OrdinalIgnoreCase) != 0
                    || string.Compare(this.syncSettings.SqlServerDatabase, this.syncSettings.RemoteDatabase, StringComparison.OrdinalIgnoreCase) != 0)
                    return;
                
                this.syncBw = new DoSyncBackgroundWork();
                // Adds the handlers subscribed right now; handlers added to this control later do
                // not reach this worker.
                this.syncBw.RequestTranslation += this.RequestTranslation;

                BindTextBoxText(this.syncBw);

                this.syncBw.Settings = this.syncSettings;
                this.syncBw.SessionProgressEvent += new EventHandler<SessionProgressEventArgs>(this.syncBw_SessionProgressEvent);

                if (backgroundProcess)
                {
                    // Returns without waiting; progress arrives through SessionProgressEvent.
                    this.syncBw.DoWork();
                }
                else
                {
                    // Blocks the calling thread until the run ends and keeps the returned
                    // statistics.
                    this.SyncStatistics = this.syncBw.DoWorkSync();
                }
            }
        }

        /// <summary>
        /// Compares the stored server and database with the remote ones, ignoring case. Example:
        /// SqlServer "A" and RemoteServer "a" count as equal, so nothing happens; "A" against "B"
        /// moves the client file aside.
        /// </summary>
        private void CheckRemoteSettings()
        {
            bool resetClientFile = false;
            if (string.Compare(this.syncSettings.SqlServer, this.syncSettings.RemoteServer, StringComparison.OrdinalIgnoreCase) != 0)
            {
                resetClientFile = true;
            }
            else if (string.Compare(this.syncSettings.SqlServerDatabase, this.syncSettings.RemoteDatabase, StringComparison.OrdinalIgnoreCase) != 0)
            {
                resetClientFile = true;
            }

            if (resetClientFile)
            {
                ClientFileRename();
                // The pair is updated when there was no file or the move succeeded, so the next
                // run will not try to rename again.
                if (System.IO.File.Exists(this.syncSettings.ClientFile))
                    return;
                // Adopting the remote pair marks the client file as belonging to it, so later runs
                // skip the rename.
                this.syncSettings.SqlServer = this.syncSettings.RemoteServer;
                this.syncSettings.SqlServerDatabase = this.syncSettings.RemoteDatabase;
            }
        }

        /// <summary>
        /// Moves an existing client file aside rather than deleting it, and sets
        /// CreateNewDatabaseFile so the next run starts from a new database file. A missing file
        /// does nothing.
        /// </summary>
        private void ClientFileRename()
        {
            if (System.IO.File.Exists(this.syncSettings.ClientFile))
            {
                // The new name stays in the same directory and includes the current time as a
                // Windows file time, so renames at different moments get different names.
                string destinationFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.syncSettings.ClientFile), "ds_sync_" + System.DateTime.Now.ToFileTime().ToString() + ".sdf");
                try
                {
                    System.IO.File.Move(this.syncSettings.ClientFile, destinationFile);
                    System.Threading.Thread.Sleep(2000);
                    this.syncSettings.CreateNewDatabaseFile = true;
                }
                catch (Exception exc)
                {
                    // Errors from the move are only shown; the file stays in place, which
                    // CheckRemoteSettings detects.
                    MessageBox.Show(exc.Message);
                }
            }
        }

        /// <summary>
        /// Returns defaultText when nobody subscribes; otherwise all handlers share one argument
        /// object and whatever text is left in it after the last handler is returned.
        /// </summary>
        private string OnRequestTranslation(int id, string defaultText)
        {
            string text = defaultText;
            if(this.RequestTranslation != null)
            {
                TranslationEventArgs arg = new TranslationEventArgs(id, defaultText);
                this.RequestTranslation(this, arg);
                text = arg.Text;
            }
            return text;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only the displayed text changes; the settings are not updated here.
        /// </summary>
        private void ButtonBrowseSqlServer_Click(object sender, RoutedEventArgs e)
        {
            string server = BrowseForSqlServers();

            if (!string.IsNullOrEmpty(server))
            {
                txtServer.Text = server + ":ds.dat";
            }
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled or closed without a true result.
        /// The data context is handed on so the browse dialog sees the same data.
        /// </summary>
        private string BrowseForSqlServers()
        {
            string selectedServer = string.Empty;

            ServerBrowseDialog dlg = new ServerBrowseDialog();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.DataContext = this.DataContext;
            var result = dlg.ShowDialog(); 
            if (result.HasValue && result.Value == true) 
            {
                selectedServer = dlg.SelectedServer;
            }
            return selectedServer;
        }

        /// <summary>
        /// Runs on the thread that raised the event. Dispatcher.Invoke is synchronous, so that
        /// thread waits until the UI has shown the progress.
        /// </summary>
        private void syncBw_SessionProgressEvent(object sender, SessionProgressEventArgs e)
        {
            if (this.progressDelegate == null)
            {
                this.progressDelegate = new ShowProgressDelegate(this.ShowProgress);
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, this.progressDelegate, e);
        }

        private void ShowProgress(SessionProgressEventArgs e)
        {
            // PercentCompleted feeds both the bar and the label, the label showing it as a plain
            // number.
            this.SyncProgress.Value = e.PercentCompleted;
            this.ProgressMessage.Text = e.PercentCompleted.ToString();
        }

        private void BindTextBoxText(Object source)
        {
            // Bind the TextBlock to the object so that it will follow changes from the object property
            BindingOperations.ClearBinding(TextStatistics, TextBlock.TextProperty);
            System.Windows.Data.Binding textBinding = new System.Windows.Data.Binding("Statistics");
            textBinding.Source = source;
            this.TextStatistics.SetBinding(TextBlock.TextProperty, textBinding);
        }

        #endregion
    }
}
