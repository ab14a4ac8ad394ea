/*
 * Catches exceptions escaping the WPF dispatcher, shows each one in a modal exception window,
 * stores the latest in application properties and marks it handled, so the app keeps running
 * unless the window asks to close.
 */
using System;
using System.Windows;

namespace DataStation6
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Event Handlers

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MELTAZA.ELNOREN.Forms.WPF.ExceptionWindow ow = new MELTAZA.ELNOREN.Forms.WPF.ExceptionWindow();
            ow.Exception = e.Exception;
            var allowFeedback = Properties["AllowFeedback"];
            // A missing or non-Boolean value leaves the window's default.
            if (allowFeedback is Boolean)
                ow.AllowFeedback = (Boolean)allowFeedback;
            ow.Initialise();
            ow.ShowDialog();
            Properties["LastException"] = e.Exception;
            e.Handled = true;
            if (ow.CloseApplication)
                Environment.Exit(1);
        }

        #endregion

    
    }
}
