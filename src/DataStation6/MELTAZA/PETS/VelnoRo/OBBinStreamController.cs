using System;
using System.Threading;
using MELTAZA.Port.Monitor;

namespace MELTAZA.PETS.VelnoRo
{
    /// <summary>
    /// Base of the byte-stream sources. Start opens the stream on a thread of its own, which then
    /// reads and raises OnBytesReceived until Stop; Closed is reported when the thread ends. Both
    /// directions pass the port monitor.
    /// </summary>
    public abstract class OBBinStreamController : IVirtualDataSource
    {
        /// <summary>
        /// Milliseconds without bytes after which a frame in progress is given up.
        /// </summary>
        public const int PROTOCOL_TIMEOUT = 200;

        private string name;
        private Thread thread;
        private volatile bool stopRequested;
        private bool protocolTimeout;
        private bool lifeSignObservation;
        private DateTime lastReceive;

        public event Del_OnBytesReceived OnBytesReceived;
        public event Del_OnStatusInfoReceived OnStatusInfoReceived;
        public event Del_OnSourceException OnException;
        public event Del_OnSourceStatusChange OnStatusChange;

        protected OBBinStreamController(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public bool ProtocolTimeout
        {
            get { return protocolTimeout; }
            set { protocolTimeout = value; }
        }

        public bool LifeSignObservation
        {
            get { return lifeSignObservation; }
            set { lifeSignObservation = value; }
        }

        protected abstract void OpenStream();
        protected abstract void CloseStream();

        /// <summary>
        /// Reads what has arrived into buffer, waiting at most timeout ms; returns the count.
        /// </summary>
        protected abstract int ReadStream(byte[] buffer, int timeout);

        protected abstract void WriteStream(byte[] bytes, uint uiSize, object info);

        public virtual void Start()
        {
            if (thread != null && thread.IsAlive)
                return;
            stopRequested = false;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        public virtual void Stop()
        {
            stopRequested = true;
        }

        public virtual void WaitTillStopped()
        {
            if (thread != null)
            {
                thread.Join();
                thread = null;
            }
        }

        public virtual void CleanUp()
        {
            Stop();
            WaitTillStopped();
        }

        public virtual void OnSendBytes(byte[] bytes, uint uiSize, object info)
        {
            CPortMonitor.SendBytes(bytes, uiSize, info);
            WriteStream(bytes, uiSize, info);
        }

        protected void RaiseStatusInfo(object statusInfo)
        {
            if (OnStatusInfoReceived != null)
                OnStatusInfoReceived(this, statusInfo);
        }

        protected void RaiseStatusChange(DataSourceStatus status)
        {
            if (OnStatusChange != null)
                OnStatusChange(this, status);
        }

        private void Run()
        {
            try
            {
                OpenStream();
            }
            catch (Exception ex)
            {
                RaiseException(ex);
                RaiseStatusChange(DataSourceStatus.InternalError);
                RaiseStatusChange(DataSourceStatus.Closed);
                return;
            }
            RaiseStatusChange(DataSourceStatus.Opened);
            byte[] buffer = new byte[4096];
            lastReceive = DateTime.Now;
            while (!stopRequested)
            {
                try
                {
                    int count = ReadStream(buffer, 20);
                    if (count > 0)
                    {
                        lastReceive = DateTime.Now;
                        byte[] chunk = new byte[count];
                        Array.Copy(buffer, chunk, count);
                        CPortMonitor.ProcessData(chunk, (uint)count);
                        if (OnBytesReceived != null)
                            OnBytesReceived(this, chunk, (uint)count);
                    }
                    else if (protocolTimeout && (DateTime.Now - lastReceive).TotalMilliseconds > PROTOCOL_TIMEOUT)
                    {
                        protocolTimeout = false;
                        if (OnBytesReceived != null)
                            OnBytesReceived(this, null, 0);
                    }
                }
                catch (Exception ex)
                {
                    RaiseException(ex);
                    RaiseStatusChange(DataSourceStatus.InternalError);
                    break;
                }
            }
            try
            {
                CloseStream();
            }
            catch (Exception ex)
            {
                RaiseException(ex);
            }
            RaiseStatusChange(DataSourceStatus.Closed);
        }

        private void RaiseException(Exception ex)
        {
            if (OnException != null)
                OnException(this, ex);
        }
    }
}
