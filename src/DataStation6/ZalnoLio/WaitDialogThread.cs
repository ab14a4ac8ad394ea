/*
 * Runs a modal wait window on its own STA thread: Start builds a WaitWindowHost, starts its
 * BeginWait on a new thread and blocks until the host reports the window loaded or closed; End
 * asks the host to end the wait, joins the thread for up to five seconds and clears the shared
 * state.
 */
using System;
using System.Threading;
using System.Windows;

namespace ZalnoLio
{

    public class WaitDialogThread
    {
        /// <summary>
        /// Static, so every instance shares one dialog and one thread, and a Start while one is
        /// already running does nothing.
        /// </summary>
        private static WaitWindowHost dlg;
        private static Thread waitDlgThread;

        public static WaitDialogThread WaitDlgThread { get; set; }

        private readonly ManualResetEvent mre;

        public WaitDialogThread()
        {
            this.mre = new ManualResetEvent(false);
        }

        public void End()
        {
            Thread.Sleep(100);
            if (waitDlgThread != null)
            {
                this.mre.Reset();
                dlg.EndWait();
                waitDlgThread.Join(TimeSpan.FromSeconds(5.0));
                dlg = null;
                waitDlgThread = null;
            }
        }

        public void Start()
        {
            Start(string.Empty);
        }

        public void Start(string message)
        {
            if (waitDlgThread == null)
            {

                this.mre.Reset();
                dlg = new WaitWindowHost(message);
                dlg.DialogLoaded += this.dlg_DialogLoaded;
                dlg.DialogClosed += this.dlg_DialogClosed;
                waitDlgThread = new Thread(dlg.BeginWait);
                // WPF windows need a single-threaded apartment thread.
                waitDlgThread.SetApartmentState(ApartmentState.STA);
                waitDlgThread.Start();

                this.mre.WaitOne();
            }
        }

        private void dlg_DialogClosed(object sender, EventArgs e)
        {
            this.mre.Set();
        }

        private void dlg_DialogLoaded(object sender, RoutedEventArgs e)
        {
            this.mre.Set();
        }
    }
}
