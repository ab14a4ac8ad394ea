using System;
using System.Collections;
using System.IO;
using System.Text;

namespace MELTAZA.PETS.VelnoRo
{
    public delegate void Del_PC_ItemInsertion(Protocol protocol);

    /// <summary>
    /// One frame format on a channel. The channel offers every byte to OnByteReceived; a
    /// protocol that completes a frame hands an event to Parent. Send passes bytes to the
    /// channel's source, and after each send the items of ItemsOut are reset.
    /// </summary>
    public abstract class Protocol
    {
        private string name = "";
        private bool enabled = true;
        private Channel parent;
        private ArrayList itemsIn = new ArrayList();
        private ArrayList itemsOut = new ArrayList();
        protected int maxProtSizeDeviceSearch;
        protected int maxProtSizeConnected;
        private int maxProtocolSize;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Set by the channel when the protocol is added to its Protocols.
        /// </summary>
        public Channel Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public ArrayList ItemsIn
        {
            get { return itemsIn; }
        }

        public ArrayList ItemsOut
        {
            get { return itemsOut; }
        }

        public int MaxProtSizeDeviceSearch
        {
            get { return maxProtSizeDeviceSearch; }
        }

        public int MaxProtSizeConnected
        {
            get { return maxProtSizeConnected; }
        }

        public int MaxProtocolSize
        {
            get { return maxProtocolSize; }
            set { maxProtocolSize = value; }
        }

        public abstract StreamControl OnByteReceived(IVirtualDataSource sender, byte data);

        public virtual void OnStatusInfoReceived(object statusInfo)
        {
        }

        public virtual void ResetReceiving()
        {
            foreach (ProtocolItem item in itemsIn)
            {
                item.Reset();
            }
        }

        public virtual void Send(MemoryStream data, object info)
        {
            OnSend(data, info);
            foreach (ProtocolItem item in itemsOut)
            {
                item.Reset();
            }
        }

        /// <summary>
        /// Sends the bytes unframed.
        /// </summary>
        public virtual void SendRaw(MemoryStream data, object info)
        {
            OnSend(data, info);
        }

        public void Send(byte[] data, object info)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(data, 0, data.Length);
            Send(ms, info);
            ms.Close();
        }

        /// <summary>
        /// The text goes out as Latin-1, one byte a character.
        /// </summary>
        public virtual void Send(string data, object info)
        {
            Send(Encoding.GetEncoding("iso-8859-1").GetBytes(data), info);
        }

        protected virtual void OnSend(MemoryStream data, object info)
        {
            if (parent != null && parent.Source != null)
            {
                byte[] bytes = new byte[data.Length];
                Array.Copy(data.GetBuffer(), bytes, bytes.Length);
                parent.Source.OnSendBytes(bytes, (uint)bytes.Length, info);
            }
        }
    }

    public class ProtocolCollection : CollectionBase
    {
        public event Del_PC_ItemInsertion OnItemInserted;

        public void Add(Protocol protocol)
        {
            List.Add(protocol);
        }

        public Protocol this[int index]
        {
            get { return (Protocol)List[index]; }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            if (OnItemInserted != null)
            {
                OnItemInserted((Protocol)value);
            }
        }
    }

    /// <summary>
    /// A received frame. Data holds a copy of the frame's buffer, because the protocol reuses its
    /// buffer for the next frame before the event is dispatched.
    /// </summary>
    public class ProtocolEvent : IDisposable
    {
        private Channel channel;
        private Protocol protocol;
        private MemoryStream data;

        public ProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : this(channel, protocol, (MemoryStream)null)
        {
            if (buffer != null && buffer.Buffer != null)
            {
                data = new MemoryStream();
                data.Write(buffer.Bytes, 0, buffer.Length);
                data.Position = 0;
            }
        }

        public ProtocolEvent(Channel channel, Protocol protocol, MemoryStream data)
        {
            this.channel = channel;
            this.protocol = protocol;
            this.data = data;
        }

        public Channel Channel
        {
            get { return channel; }
        }

        public Protocol Protocol
        {
            get { return protocol; }
        }

        public MemoryStream Data
        {
            get { return data; }
        }

        public void Dispose()
        {
            if (data != null)
            {
                data.Dispose();
            }
        }
    }
}
