using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace RalleRex
{
    /// <summary>
    ///     The WelrozoPipeClient is used to send this applications unique identification to the Welrozo application through a
    ///     shared NamedPipeServerStream. Communication between Welrozo applications and this application is possible through the
    ///     shared NamedPipeServerStream.
    /// </summary>
    public class OBPipeClient : IDisposable
    {
        private bool disposed;

        private string serverIdentification;
        private string processName;
        private string pipeName;

        /// <summary>
        ///     A NamedPipeClientStream used by this application to communicate between processes.
        /// </summary>
        public NamedPipeClientStream PipeClient { get; private set; }

        public OBPipeClient()
        { }

        /// <summary>
        /// These values are stored as the defaults used by SendMessage(message).
        /// </summary>
        public OBPipeClient(String serverIdentification, string processName, string pipeName)
        {
            this.serverIdentification = serverIdentification;
            this.processName = processName;
            this.pipeName = pipeName;
        }

        /// <summary>
        ///     Send message to the Welrozo application.
        /// </summary>
        /// <param name="message">Message to be sent to the Welrozo application</param>
        public void SendMessage(string message)
        {
            SendMessage(message, this.serverIdentification, this.processName, this.pipeName);
        }

        /// <summary>
        /// This overwrites the stored values, so a later SendMessage(message) reuses the last
        /// server, process and pipe given here.
        /// </summary>
        public void SendMessage(string message, string serverIdentification, string processName, string pipeName)
        {
            this.serverIdentification = serverIdentification;
            this.processName = processName;
            this.pipeName = pipeName;

            // If any argument is null or empty, nothing is sent and no error is raised.
            if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(serverIdentification) && !string.IsNullOrEmpty(processName) && !string.IsNullOrEmpty(pipeName))
            {
                if (Connect(processName, pipeName))
                {
                    // We are connected and good to go. Start communicating messages
                    var stream = new StreamString(this.PipeClient);

                    // First see if we are connected to the right named pipe server
                    if (String.Compare(stream.ReadString(), serverIdentification, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        stream.WriteString(message);
                    }
                    // The server reads one message per connection, so the client is closed and
                    // cleared, also after another server answered, and the next Connect creates a
                    // fresh stream.
                    this.PipeClient.Close();
                    this.PipeClient = null;
                }
            }
        }

        private bool Connect(string processName, string pipeName)
        {
            bool connected = false;

            // The 1-second connect wait is only paid when OBProcess.ProcessCount reports the
            // process as running.
            if (OBProcess.ProcessCount(processName) > 0)
            {
                try
                {
                    if (this.PipeClient == null)
                    {
                        // This variable will hold our connection to the named pipe server, which we can communicate with
                        this.PipeClient = new NamedPipeClientStream(@".", pipeName, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);

                        // Try to get connected to the named pipe. Will wait for 1 second, hopefully being enough
                        this.PipeClient.Connect(1000);

                        // Are we connected to the named pipe?
                        connected = this.PipeClient.IsConnected;
                    }
                    else
                    {
                        if (!this.PipeClient.IsConnected)
                        {
                            // Try to get connected to the named pipe. Will wait for 1 second, hopefully being enough
                            // I.e. the local server have been getting disconnected somehow but is still running
                            this.PipeClient.Connect(1000);
                            connected = this.PipeClient.IsConnected;
                        }
                        else
                        {
                            connected = this.PipeClient.IsConnected;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On any failure connected stays false, so SendMessage sends nothing.
                    Console.WriteLine(ex.Message);
                }
            }

            return connected;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!this.disposed)
                {
                    if (PipeClient != null)
                    {
                        PipeClient.Close();
                        PipeClient = null;
                    }

                    this.disposed = true;
                }
            }
        }
    }

    /// <summary>
    /// Carries one string received from a pipe client.
    /// </summary>
    public class PipeEventArgs : EventArgs
    {
        public PipeEventArgs()
        { }

        public PipeEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }

}
