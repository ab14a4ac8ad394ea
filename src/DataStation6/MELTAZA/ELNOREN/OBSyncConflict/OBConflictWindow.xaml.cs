using Microsoft.Synchronization.Data;
using System;
using System.Windows;
using System.Windows.Threading;

namespace MELTAZA.ELNOREN.OBSyncConflict    
{
    /// <summary>
    /// Zajistuje barevne zvyrazneni conflictu v Syncu v GUI.
    /// http://msdn.microsoft.com/en-us/library/bb902814.aspx, viz. example
    /// </summary>
    public partial class OBConflictWindow : Window
    {
        /// <summary>
        /// Matches GetValuesFromArgs so it can be passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void GetValuesFromArgsDelegate(ApplyChangeFailedEventArgs args);
        private ApplyChangeFailedEventArgs args;

        public OBConflictWindow()
        {
            this.InitializeComponent();
            this.ShowConflictWindow = true;
        }

        /// <summary>
        /// Sets the title of the conflict window.
        /// </summary>
        /// <param name="title">The window's title.</param>
        public OBConflictWindow(string title) : this()
        {
            // DetermineConflictType later replaces this title for three conflict types.
            this.Title = title;
        }

        /// <summary>
        /// Gets a value indicating whether [show conflict window].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show conflict window]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowConflictWindow { get; private set; }

        /// <summary>
        /// Gets or sets the provider. Neni pouzito.
        /// </summary>
        /// <value>
        /// The provider.
        /// </value>
        public string Provider { get; set; }

        /// <summary>
        /// Nactete dati z conflictu, v teto verzi jenom zobrazujete, opravt si je budete muset v ERP.
        /// </summary>
        /// <value>
        /// The change failed event arguments.
        /// </value>
        public ApplyChangeFailedEventArgs ChangeFailedEventArgs
        {
            get
            {
                return args;
            }
            set
            {
                args = value;

                // Invoke runs GetValuesFromArgs synchronously on the window's UI thread, so the
                // labels are filled before the setter returns, even when the sync event fires on
                // another thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new GetValuesFromArgsDelegate(GetValuesFromArgs), args);
            }
        }

        #region Helpers

        /// <summary>
        /// GUI pro nastaveni zpusobu rozhodnuti o vitezi v conflictu.
        /// </summary>
        /// <param name="args">Got it.</param>
        private void GetValuesFromArgs(ApplyChangeFailedEventArgs args)
        {
            this.DetermineConflictType(args);
            // This reads the field, which the setter assigned before dispatching, so it holds the
            // same object as the parameter.
            this.lblRemote.Content = "Remote Table: " + this.args.Conflict.ServerChange.TableName;
            // Only the first row of each side's default view is shown, so each table must have at
            // least one row with "Name" and "myValue" columns.
            var remoteTableRow = this.args.Conflict.ServerChange.DefaultView;
            // A Name that is not a string shows as empty content.
            this.lblPropertyNameRemote.Content = remoteTableRow[0]["Name"] as string;
            this.lblPropertyValueRemote.Content = remoteTableRow[0]["myValue"].ToString();
            this.lblClient.Content = "Client Table: " + this.args.Conflict.ClientChange.TableName;
            var localTableRow = this.args.Conflict.ClientChange.DefaultView;
            this.lblPropertyNameClient.Content = localTableRow[0]["Name"] as string;
            this.lblPropertyValueClient.Content = localTableRow[0]["myValue"].ToString();
        }

        /// <summary>
        /// Sets the window title for 3 of the conflict types; the others leave it unchanged.
        /// </summary>
        /// <param name="args">Got it.</param>
        private void DetermineConflictType(ApplyChangeFailedEventArgs args)
        {
            switch (this.args.Conflict.ConflictType)
            {
                case ConflictType.ClientUpdateServerUpdate:
                    this.Title = "Client and server are changing the same row.";
                    break;
                case ConflictType.ClientUpdateServerDelete:
                    this.Title = "Client updates a row which is deleted on the server.";
                    break;
                case ConflictType.ClientDeleteServerUpdate:
                    this.Title = "Client deletes a row which is updated by the server.";
                    break;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Rozlisuje mezi conflicty, aby nedochazelo ke cyklickam aktualizacim.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // With no event args set, OK only closes the window.
            if (this.ChangeFailedEventArgs != null)
            {
                // Both radio buttons share one group and client is checked by default, so exactly
                // one Action is set.
                if (this.RbKeepClientVersion.IsChecked == true)
                {
                    this.ChangeFailedEventArgs.Action = ApplyAction.RetryWithForceWrite;
                }

                if (this.RbKeepRemoteVersion.IsChecked == true)
                {
                    this.ChangeFailedEventArgs.Action = ApplyAction.Continue;
                }

                // An unchecked box leaves ShowConflictWindow unchanged.
                if (this.CheckDontShowAgain.IsChecked == true)
                {
                    this.ShowConflictWindow = false;
                }
            }

            this.Close();
        }

        #endregion
    }
}
