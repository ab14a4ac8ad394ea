/*
 * A window for picking a SQL Server instance. On initialization it shows a spinning wait image and
 * starts an asynchronous load of server instances. When the load completes, the list box is bound
 * to the results and the animation stops. Selection, filtering and the OK and Cancel buttons set
 * SelectedServer and DialogResult, and closing falls back to CurrentServer when nothing was
 * picked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MELTAZA.ELNOREN.Data
{
    public partial class ServerBrowseDialog : Window
    {
        /// <summary>
        /// Created by StartAnimation; StopAnimation only removes the transform when it is set.
        /// </summary>
        DoubleAnimation da;

        public ServerBrowseDialog()
        {
            InitializeComponent();
        }

        public ServerBrowseDialog(string currentServer)
            : this()
        {
            this.CurrentServer = currentServer;
        }

        public string CurrentServer { get; private set; }

        public string SelectedServer { get; private set; }

        /// <summary>
        /// Without a pick, SelectedServer becomes CurrentServer, and closing via the title bar
        /// reports false instead of leaving DialogResult unset.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (string.IsNullOrEmpty(SelectedServer))
            {
                SelectedServer = CurrentServer;
            }

            if (!DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            
            StartAnimation();
            
            SqlServerInstance s = new SqlServerInstance();
            s.WorkerCompleted += new EventHandler<WorkCompletedEventArgs>(this.servers_WorkerCompleted);
            // servers_WorkerCompleted is subscribed before the load starts so the completion event
            // is not missed.
            s.LoadServerInformationAsync();

            // Hide the list box.
            LbServers.Visibility = Visibility.Hidden;

        }

        private void servers_WorkerCompleted(object sender, WorkCompletedEventArgs e)
        {
            this.LbServers.ItemsSource = e.ServerInstancesList;
            LbServers.Visibility = Visibility.Visible;
            StopAnimation();
        }

        #region Methods

        void StartAnimation()
        {
            WaitImage.Visibility = Visibility.Visible;
            DockPanelWithList.Visibility = Visibility.Hidden;
            // This makes one full turn per second, repeated forever, around the image centre.
            da = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            RotateTransform rt = new RotateTransform();

            WaitImage.RenderTransform = rt;
            WaitImage.RenderTransformOrigin = new Point(0.5, 0.5);
            da.RepeatBehavior = RepeatBehavior.Forever;
            rt.BeginAnimation(RotateTransform.AngleProperty, da);
        }

        void StopAnimation()
        {
            DockPanelWithList.Visibility = Visibility.Visible; ;
            WaitImage.Visibility = Visibility.Hidden;

            // Setting the transform to null ends the visible spin.
            if (da != null)
            {
                WaitImage.RenderTransform = null;
            }
        }

        #endregion Methods

        #region Routed Event Handlers

        private void LbServers_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A selection change may only remove items, so the first added item is used only when
            // one exists; a later deselection keeps the previous SelectedServer.
            if (e.AddedItems.Count > 0)
            {
                SqlServerInstance addedItem = e.AddedItems[0] as SqlServerInstance;
                if (addedItem != null)
                {
                    this.SelectedServer = addedItem.DisplayName;
                }
            }
        }

        private void ServerFilter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // ItemsSource is null until loading completes, so typing before then is ignored.
            List<SqlServerInstance> serversList = this.LbServers.ItemsSource as List<SqlServerInstance>;
            if (serversList != null)
            {
                TextBox source = sender as TextBox;
                if (source != null)
                {
                    SqlServerInstance.FilterServerInformationList(serversList, source.Text);
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        #endregion Routed Event Handlers

    }
}
