// Stands in for a serial port of the machine (System.IO.Ports) and for what is plugged into it:
// a Bluetooth adapter, a device cable or nothing. Bytes the driver writes go to the attached
// peer; what the peer sends back, and its modem line levels, are read on the port's thread in
// the order they were sent, each Latency ms after it was sent, as on a real line.
using System;
using System.Collections.Generic;
using System.Threading;
using MELTAZA.PETS.VelnoRo;
using MELTAZA.PETS.VelnoRo.OBCommPort;

namespace DeviceStandIn
{
    /// <summary>
    /// Something at the far end of a stand-in port.
    /// </summary>
    public abstract class StandInPeer
    {
        private StandInPort port;

        public StandInPort Port
        {
            get { return port; }
            internal set { port = value; }
        }

        /// <summary>The port was opened.</summary>
        public virtual void OnOpen()
        {
        }

        /// <summary>Bytes written to the port.</summary>
        public abstract void Receive(byte[] data);

        /// <summary>The DTR line was switched.</summary>
        public virtual void OnDtr(bool high)
        {
        }
    }

    public class StandInPort : OBBinStreamController
    {
        private readonly Queue<KeyValuePair<DateTime, object>> incoming = new Queue<KeyValuePair<DateTime, object>>();
        private StandInPeer peer;
        private bool dtr = true;

        /// <summary>
        /// name is the friendly name with the port in brackets, e.g. "USB Serial Port (COM7)".
        /// </summary>
        public StandInPort(string name, StandInPeer peer) : base(name)
        {
            this.peer = peer;
            if (peer != null)
                peer.Port = this;
        }

        public StandInPeer Peer
        {
            get { return peer; }
        }

        /// <summary>
        /// Milliseconds from sending to reading at the other end.
        /// </summary>
        public int Latency { get; set; } = 10;

        private void Enqueue(object item)
        {
            lock (incoming)
            {
                incoming.Enqueue(new KeyValuePair<DateTime, object>(DateTime.Now.AddMilliseconds(Latency), item));
                Monitor.Pulse(incoming);
            }
        }

        /// <summary>
        /// Bytes from the far end, read by the port's thread.
        /// </summary>
        public void Deliver(byte[] data)
        {
            Enqueue(data);
        }

        /// <summary>
        /// New levels of the modem lines, reported in order with the bytes.
        /// </summary>
        public void SetPins(bool dsr)
        {
            OBCommPort.PortStatus1 status = new OBCommPort.PortStatus1();
            status.DSR = dsr;
            Enqueue(status);
        }

        protected override void OpenStream()
        {
            if (peer != null)
                peer.OnOpen();
        }

        protected override void CloseStream()
        {
        }

        protected override int ReadStream(byte[] buffer, int timeout)
        {
            while (true)
            {
                object item;
                lock (incoming)
                {
                    if (incoming.Count == 0 && !Monitor.Wait(incoming, timeout))
                        return 0;
                    if (incoming.Count == 0)
                        return 0;
                    int wait = (int)(incoming.Peek().Key - DateTime.Now).TotalMilliseconds;
                    if (wait > 0)
                    {
                        Monitor.Wait(incoming, Math.Min(wait, timeout));
                        return 0;
                    }
                    item = incoming.Dequeue().Value;
                }
                byte[] data = item as byte[];
                if (data == null)
                {
                    RaiseStatusInfo(item);
                    continue;
                }
                Array.Copy(data, buffer, data.Length);
                return data.Length;
            }
        }

        protected override void WriteStream(byte[] bytes, uint uiSize, object info)
        {
            if (info is DTRCtrlCmdTag)
            {
                bool high = bytes[0] == 1;
                if (high != dtr)
                {
                    dtr = high;
                    if (peer != null)
                        peer.OnDtr(high);
                }
            }
            else if (!(info is RTSCtrlCmdTag) && peer != null)
            {
                byte[] data = new byte[uiSize];
                Array.Copy(bytes, data, (int)uiSize);
                peer.Receive(data);
            }
        }
    }
}
