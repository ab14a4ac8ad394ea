using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using MELTAZA.ELNOREN.Tools;
namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class DSSplashScreen
    {
        public static readonly DependencyProperty FrameworkManagerProperty =
            DependencyProperty.Register("FrameworkManager", typeof(DSFrameworkManager), typeof(DSSplashScreen));

        /// <summary>
        /// The framework manager being used within OpenBord.
        /// </summary>
        public DSFrameworkManager FrameworkManager
        {
            get { return (DSFrameworkManager)GetValue(FrameworkManagerProperty); }
            set { SetValue(FrameworkManagerProperty, value); }
        }

        public DSSplashScreen()
        {
            //Initialization has to go before referencing inside constructor
            InitializeComponent();
        }

        /// <summary>
        /// To ensure that the status is updated timely.
        /// </summary>
        private void txtStatus_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // A synchronous Invoke of an empty delegate at Background priority returns only after
            // pending higher-priority work, including layout and rendering, has run. This lets the
            // new status text appear while the UI thread is busy loading.
            txtStatus.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);
        }

        private void icAppDescriptions_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            icAppDescriptions.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);
        }

        /// <summary>
        /// One shared no-op is used by all the forced refreshes.
        /// </summary>
        private static Action EmptyDelegate = delegate { };

        private void dsSplash_Loaded(object sender, RoutedEventArgs e)
        {
            // FrameworkManager must be set before the window loads. A manager or collection
            // assigned later is never subscribed to.
            if (FrameworkManager != null && FrameworkManager.ApplicationDescriptions != null)
                FrameworkManager.ApplicationDescriptions.CollectionChanged += new NotifyCollectionChangedEventHandler(ApplicationDescriptions_CollectionChanged);
        }

        /// <summary>
        /// To ensure that the plugin descriptions are updated each time the framework manager's
        /// ApplicationDescriptions are updated.
        /// </summary>
        private void ApplicationDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            icAppDescriptions.Dispatcher.Invoke(DispatcherPriority.Background, EmptyDelegate);
        }
    }
}
