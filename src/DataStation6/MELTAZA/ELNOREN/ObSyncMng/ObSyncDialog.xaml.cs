/*
 * Wraps ObSyncControl in a window that starts a synchronization from code or from its OK button
 * and refuses to close while a run is in progress. Initialize passes the settings, the translation
 * handlers and the data context to the embedded control and must come before any run. Only the
 * blocking run copies statistics back into the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using MELTAZA.ELNOREN.ObDataSync;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.SolvoLor;
using MELTAZA.ELNOREN.OBSyncTools;

namespace MELTAZA.ELNOREN.ObSyncMng
{
    public partial class ObSyncDialog : Window
    {
        #region translation
        public event EventHandler<TranslationEventArgs> RequestTranslation;
        #endregion

        /// <summary>
        /// Used as the dialog result when the cancel button closes the window; it starts as false.
        /// </summary>
        private bool doneSync = false;

        #region constructors
        public ObSyncDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Public properties
        public string UserDisplayName { get; set; }
        public Guid UserGuid { get; set; }
        public string RemoteServer { get; set; }
        public string RemoteDatabase { get; set; }
        public string ClientDatabase { get; set; }

        /// <summary>
        /// Filled only by RunSyncNowInSync.
        /// </summary>
        public List<Microsoft.Synchronization.Data.SyncStatistics> SyncStatistics { get; private set; }
        #endregion

        #region Public methods
        public void Initialize(SolvoLorSettings syncSettings)
        {
            // Forwards the handlers subscribed at this moment, so callers should subscribe before
            // calling Initialize.
            this.obSyncControl.RequestTranslation += this.RequestTranslation;
            this.obSyncControl.DataContext = this.DataContext;  //Set data context to allow find browsing
            obSyncControl.Initialize(syncSettings);
        }

        /// <summary>
        /// Blocks until the control's run finishes, then copies its statistics; if the run was
        /// skipped, the control's earlier value is copied instead.
        /// </summary>
        public void RunSyncNowInSync()
        {
            obSyncControl.RunSync(false);
            this.SyncStatistics = obSyncControl.SyncStatistics;
        }
        public void RunSyncNowInBackground()
        {
            // Statistics are not collected for a background run.
            obSyncControl.RunSync(true);
        }
        #endregion

        #region Private methods
        private string OnRequestTranslation(int id, string defaultText)
        {
            string text = defaultText;
            if (this.RequestTranslation != null)
            {
                TranslationEventArgs arg = new TranslationEventArgs(id, defaultText);
                this.RequestTranslation(this, arg);
                text = arg.Text;
            }
            return text;
        }
        #endregion

        #region Events
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // While a run is busy the click is ignored and the window stays open.
            if(this.IsBusy() == false) 
            {
                this.DialogResult = doneSync;
                this.Close();
            }
            //else not allowed to close
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Has no effect while an earlier run is still busy, since RunSync then returns at
            // once.
            obSyncControl.RunSync(true);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.IsBusy())
            {
                base.OnClosing(e);
            }
            else
            {
                // Cancelling here covers every way of closing, including the title bar button and
                // Close calls.
                e.Cancel = true;
            }
        }

        private bool IsBusy()
        {
            bool busy = false;
            // Before the control exists the dialog counts as not busy.
            if(this.obSyncControl != null)
            {
                busy = this.obSyncControl.IsBusy;
            }
            return busy;
        }
        #endregion
    }
}
