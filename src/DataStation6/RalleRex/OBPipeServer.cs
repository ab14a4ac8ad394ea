using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;

namespace RalleRex
{
    /// <summary>
    ///     The WelrozoPipeServer is used to receive the identification from an Welrozo application in order for this application to start processing.
    ///     Communication between the Welrozo applications and this application is possible through a shared NamedPipeServerStream.
    /// </summary>
    public class OBPipeServer : IDisposable
    {
        public event EventHandler<PipeEventArgs> NewMessage;

        private BackgroundWorker pipeWorker;
        private bool disposed;

        /// <summary>
        ///     A NamedPipeServerStream used by an Welrozo applications to communicate between processes.
        /// </summary>
        public NamedPipeServerStream PipeServer { get; private set; }

        /// <summary>
        ///     Method used to start the named pipe server sub-process receiving commands from named pipe clients.
        /// </summary>
        /// <param name="pipeName">The name of the named pipe to create.</param>
        public void StartServer(string pipeName)
        {
            // Calling this again after the first start does nothing, so there is only ever one
            // pipe and one worker.
            if (this.PipeServer == null)
            {
                // One server instance allows only one connected client at a time.
                this.PipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None);

                this.pipeWorker = new BackgroundWorker();
                this.pipeWorker.WorkerSupportsCancellation = true;
                this.pipeWorker.DoWork += this.pipeWorker_DoWork;
                this.pipeWorker.RunWorkerCompleted += this.pipeWorker_RunWorkerCompleted;
                this.pipeWorker.RunWorkerAsync();
            }
        }

        private void OnNewMessage(string message)
        {
            this.NewMessage?.Invoke(this, new PipeEventArgs(message));
        }

        /// <summary>
        /// BackgroundWorker runs this on the thread that started it when that thread has a
        /// synchronization context, so NewMessage handlers may run on the UI thread.
        /// </summary>
        private void pipeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If something fails the result will be null so we will have nothing to process. However if everything is fine
            // the result will be NOT null and we then have a message to process.
            var message = e.Result as string;

            if (!string.IsNullOrEmpty(message))
            {
                OnNewMessage(message);
            }

            // Restarting from the completion handler keeps the server waiting for the next client
            // for as long as it lives; once disposed, its closed pipe fails at once, so the worker
            // is not started again.
            if (!this.disposed)
            {
                this.pipeWorker.RunWorkerAsync();
            }
        }

        private void pipeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The server speaks first: it writes its identification, then reads one reply.
            // OBPipeClient reads before writing, so reversing this order leaves both sides waiting
            // to read.
            if (this.PipeServer != null)
            {
                try
                {
                    // Wait for a client to connect
                    this.PipeServer.WaitForConnection();

                    // Pipe communication
                    var stream = new StreamString(this.PipeServer);

                    // Start first communication by sending a string identifying this server
                    stream.WriteString("WelrozoPipeServer");

                    // Read response from the client
                    var message = stream.ReadString();

                    // Disconnecting lets the same pipe instance accept the next client on the next run.
                    this.PipeServer.Disconnect();

                    // Result stays null on any failure, and the completion handler skips null or
                    // empty messages.
                    e.Result = message;
                }
                catch (IOException ex)
                {
                    Console.Write(ex.Message);
                    // Disconnecting after an I/O failure lets the same pipe instance accept a new
                    // client on the next run; a pipe not connected (the failure came while waiting
                    // for a client) has nothing to disconnect, and Disconnect would throw.
                    if (this.PipeServer.IsConnected)
                    {
                        this.PipeServer.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag means repeated Dispose calls close the pipe only once.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (PipeServer != null)
                    {
                        PipeServer.Close();
                    }
                }

                this.disposed = true;
            }
        }
    }
}
