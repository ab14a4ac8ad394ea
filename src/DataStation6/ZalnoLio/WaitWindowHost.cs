/*
 * Owns the wait window on the thread that calls BeginWait, where ShowDialog blocks until the
 * window closes. Loaded is forwarded as DialogLoaded, but Closed is hooked only when a
 * ThreadAbortException ends the wait, so DialogClosed fires only on that path. EndWait can be
 * called from another thread and marshals the close onto the window's dispatcher.
 */
using System;
using System.Windows;
using System.Threading;

namespace ZalnoLio
{
    internal class WaitWindowHost
    {
        public event EventHandler<EventArgs> DialogClosed;
        public event EventHandler<RoutedEventArgs> DialogLoaded;
        /// <summary>
        /// Volatile because these fields are written on one thread and read on another.
        /// </summary>
        private volatile string message = @"evvodor." ;
        private volatile WaitWindow win = null;

        public WaitWindowHost()
        {
            this.message = @"evvodor.";
        }

        public WaitWindowHost(string message)
        {
            this.message = message;
        }

        public void BeginWait()
        {
            try
            {
                this.win = new WaitWindow(this.message)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true
                };
                this.win.Loaded += this.win_Loaded;
                this.win.ShowDialog();
            }
            catch (ThreadAbortException)
            {
                if (this.win != null)
                {
                    this.win.Closed += this.win_Closed;
                    this.win.Close();
                    this.win = null;
                }

            }
        }

        public void EndWait()
        {
            // Does nothing if the window has not been created yet or is no longer visible.
            if (this.win != null && this.win.IsVisible)
            {
                this.win.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.win.CloseWindow();
                }));
            }
        }

        private void win_Closed(object sender, EventArgs e)
        {
            if (DialogClosed != null)
                DialogClosed(sender, e);
        }

        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            if (DialogLoaded != null)
                DialogLoaded(sender, e);
        }

    }
}
