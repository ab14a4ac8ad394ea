/*
 * Turns the dongle's byte stream into CR/LF-terminated text lines and sends ASCII text back to it.
 * OnByteReceived keeps a small state machine in state and collects bytes in buffer across calls;
 * when a line ends, it raises a DongleProtocolEvent on Parent, and ResetReceiving puts the machine
 * back to its start. The 11-byte name bionic_link is treated as a complete line even though it
 * arrives without a terminator. Outgoing text goes through Send, which adds CR/LF, or
 * SendTransparent, which does not; both pass the bytes to OnSend through the private Send.
 */
using MELTAZA.PETS.VelnoRo;
using MELTAZA.PETS.VelnoRo.OBCommPort;
using System;
using System.IO;
using System.Text;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// This protocol handles CR/LF terminated text lines of the bluetooth dongle.
    /// </summary>
    internal class OBBluetoothProtocol : Protocol
    {
        #region class constants

        public const string BLUETOOTHPROTOCOLNAME = "BLUETOTHPROTOCOL";
        private const int MAX_PROT_SIZE_DEVICE_SEARCH = 4096;
        private const int MAX_PROT_SIZE_CONNECTED = 4096;
        private const byte CR = 13;
        private const byte LF = 10;

        #endregion
        #region protected members
        protected int protocolCount;
        protected BufferProtocolItem buffer;
        protected int state;
        #endregion

        #region c'tor
        public OBBluetoothProtocol()
        {
            Name = BLUETOOTHPROTOCOLNAME;
            maxProtSizeDeviceSearch = MAX_PROT_SIZE_DEVICE_SEARCH;
            maxProtSizeConnected = MAX_PROT_SIZE_CONNECTED;
            buffer = new BufferProtocolItem();
            // buffer must already exist here, because resetList registers it as the only incoming
            // item.
            resetList();
            buffer.BufferSize = MaxProtSizeConnected;
        }
        #endregion

        #region overrided protocol methods
        public override void ResetReceiving()
        {
            base.ResetReceiving();
            // Returns the framing machine to its start state, so the next byte begins a new line.
            state = 0;
        }

        public override void OnStatusInfoReceived(object statusInfo)
        {
            DongleStatusInfoProtocolEvent protEvent;
            protEvent = new DongleStatusInfoProtocolEvent(Parent, this, statusInfo);
            Parent.StatusInfoReceived(protEvent);        
        }                

        /// <summary>
        /// States are 0 (start of line), 1 (inside a line), 2 (CR seen) and 3 (line complete). For
        /// "OK\r\n", O gives state 1 and DataReceived, K stays in 1 and returns NoDataReceived, CR
        /// gives state 2, and LF gives state 3 and CompletePacketReceived. In CR CR LF, the second
        /// CR keeps state 2, so the LF still completes the line.
        /// </summary>
        public override StreamControl OnByteReceived(IVirtualDataSource sender, byte data)
        {
            if (!Enabled)
                return StreamControl.NoDataReceived;

            StreamControl res = StreamControl.NoDataReceived;

            switch (state)
            {
                case 0:
                    {
                        buffer.Receive(data);
                        state = 1;
                        res = StreamControl.DataReceived;
                        if (data == CR)
                        {
                            state = 2;
                        }
                        break;
                    }
                case 1:
                    {
                        buffer.Receive(data);
                        if (data == CR)
                        {
                            state = 2;
                        }
                        break;
                    }
                case 2:
                    {
                        buffer.Receive(data);
                        if (data == LF)
                        {
                            state = 3; //completed
                            res = StreamControl.CompletePacketReceived;
                        }
                        else if (data == CR)
                        {
                            state = 2;
                        }
                        else
                        {
                            state = 1;
                        }
                        break;
                    }
            }
            // This check runs after every byte. Once the buffer holds exactly 11 bytes spelling
            // bionic_link, a CR and LF are appended and the line is forced to complete. The
            // returned StreamControl is left as the switch set it.
            if (buffer.Length == 11)
            {
                BinaryReader _reader = new BinaryReader(buffer.Buffer);
                _reader.BaseStream.Position = 0;
                if (Encoding.ASCII.GetString(_reader.ReadBytes(buffer.Length)) == "bionic_link")
                {
                    buffer.Receive(CR);
                    buffer.Receive(LF);
                    state = 3;
                }
            }

            // The event is raised for every completed line, forced or not. state returns to 0
            // afterwards so the next byte starts a new line.
            if (state == 3)
            {
                //Packet completed
                DongleProtocolEvent protEvent = new DongleProtocolEvent(Parent, this, buffer);
                
                protocolCount++;
                
                Parent.ProtocolReceived(protEvent);
                state = 0;
            }
            return res;
        }

        public override void Send(string data, object info)
        {
            // Dongle commands end with CR/LF, so the terminator is added before ASCII encoding.
            string transmitData = data + "\r\n";
            MemoryStream _stream = new MemoryStream();
            BinaryWriter formatter = new BinaryWriter(_stream);
            formatter.Write(Encoding.ASCII.GetBytes(transmitData));
            Send(0, _stream);
            _stream.Close();
        }

        /// <summary>
        /// Sends the ASCII bytes of cmd exactly as given, with no CR/LF added.
        /// </summary>
        public void SendTransparent(string cmd)
        {
            MemoryStream _stream = new MemoryStream();
            BinaryWriter formatter = new BinaryWriter(_stream);
            formatter.Write(Encoding.ASCII.GetBytes(cmd));
            Send(0, _stream);
            _stream.Close();
        }
        #endregion

        #region internal helper methods

        protected void resetList()
        {
            ItemsIn.Clear();
            ItemsIn.Add(buffer);
            ItemsOut.Clear();
        }
    
        #endregion

        #region private methods

        private void Send(int iCmd, MemoryStream data)
        {
            MemoryStream _stream = new MemoryStream();
            BinaryWriter Formatter = new BinaryWriter(_stream);

            long start = _stream.Position;
            // GetBuffer returns the whole backing array, which can be longer than what was
            // written. Copying only data.Length bytes keeps unused trailing bytes out of the
            // transmission.
            _stream.Write(data.GetBuffer(), 0, (int)data.Length);
            Formatter.Flush();

            OnSend(_stream, new CmdTag());

            _stream.Close();
        }
    
        #endregion
    }
    
    /// <summary>
    /// Hold data which are associated with the ProtocolEvent
    /// </summary>
    internal class DongleProtocolEvent : ProtocolEvent
    {
        /// <summary>
        /// Constructor
        /// <param name = "channel">reference to the instance of the communication channel</param>
        /// <param name = "protocol">reference to the instance of the protocol</param>
        /// <param name = "buffer">data which are associated with the ProtocolEvent</param>
        /// </summary>
        public DongleProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, buffer)
        {
        }
    }

    /// <summary>
    /// Hold data which are associated with the ProtocolEvent
    /// </summary>
    internal class DongleStatusInfoProtocolEvent : ProtocolEvent
    {
        private object statusInfo;
        public object StatusInfo { get { return statusInfo; } }

        /// <summary>
        /// A status notification carries no received bytes, so the base class gets a null stream
        /// and the payload is kept in statusInfo.
        /// </summary>
        public DongleStatusInfoProtocolEvent(Channel channel, Protocol protocol, object statusInfo)
            : base(channel, protocol, (MemoryStream)null)
        {
            this.statusInfo = statusInfo;
        }
    }
}
