/*
 * Frames outgoing payloads and parses incoming bytes for a length-checked, CRC16-protected
 * protocol. A frame is a two-byte length, its two-byte ones' complement, the payload, and a
 * two-byte CRC. The length counts the payload plus the CRC, and the CRC covers the payload only.
 * OnByteReceived takes one byte per call and steps through the four receive items using iStep. It
 * reports each finished frame to Parent as a standard, dump or checksum-error event. SendSync and
 * SendSyncRaw block their caller on syncEvent until a matching reply arrives through
 * OnByteReceived, so incoming bytes must be fed from another thread.
 */
using System;
using System.Threading;
using MELTAZA.PETS.VelnoRo;
using System.IO;
using MELTAZA.PETS.VelnoRo.OBCommPort;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.MelriRex
{
    public class BasicProtocol : Protocol
    {

        public BasicProtocol()
        {
            this.Name = BasicProtocol.BASICPROTOCOLNAME;
            //Read the protocol items
            len = new IntegerProtocolItem();
            len.BufferSize = 2;
            lenXor = new IntegerProtocolItem();
            lenXor.BufferSize = 2;
            buffer = new BufferProtocolItem();
            validator = new CRC16DataValidatorProtocolItem();
            // Width 2 must agree with the literal 2 subtracted when the payload buffer is sized in
            // OnByteReceived.
            validator.Width = 2;
            // Flip is true for the receive checksum but false for the send checksum, so each
            // direction is configured on its own.
            validator.Flip = true;
            // The switch in OnByteReceived expects exactly these four items in this order, since a
            // frame counts as complete when iStep reaches ItemsIn.Count.
            ItemsIn.Clear();
            ItemsIn.Add(len);
            ItemsIn.Add(lenXor);
            ItemsIn.Add(buffer);
            ItemsIn.Add(validator);
            //Write the protocol items
            lenOut = new IntegerProtocolItem();
            lenOut.BufferSize = 2;
            lenOutXor = new IntegerProtocolItem();
            lenOutXor.BufferSize = 2;
            bufferOut = new BufferProtocolItem();
            validatorOut = new CRC16DataValidatorProtocolItem();
            validatorOut.Width = 2;
            validatorOut.Flip = false;
            ItemsOut.Clear();
            ItemsOut.Add(lenOut);
            ItemsOut.Add(lenOutXor);
            ItemsOut.Add(bufferOut);
            ItemsOut.Add(validatorOut);
        }

        public DataValidatorProtocolItem ValidatorIn
        {
            get
            {
                return validator;
            }
        }

        public BufferProtocolItem BufferIn
        {
            get
            {
                return buffer;
            }
        }

    

        public IntegerProtocolItem LenIn
        {
            get
            {
                return len;
            }
        }

        public IntegerProtocolItem LenInXor
        {
            get
            {
                return lenXor;
            }
        }

        public DataValidatorProtocolItem ValidatorOut
        {
            get
            {
                return validatorOut;
            }
        }

        public BufferProtocolItem BufferOut
        {
            get
            {
                return bufferOut;
            }
        }

        public IntegerProtocolItem LenOut
        {
            get
            {
                return lenOut;
            }
        }

        public IntegerProtocolItem LenOutXor
        {
            get
            {
                return lenOutXor;
            }
        }

        /// <summary>
        /// When true (the default), frames whose first payload byte is 100 still go out as standard
        /// events instead of dump events.
        /// </summary>
        public bool DumpDirectReceive
        {
            get
            {
                return dumpDirectReceive;
            }
            set
            {
                dumpDirectReceive = value;
            }
        }

        
       //Other methods
       public override StreamControl OnByteReceived(IVirtualDataSource sender, byte data)
        {
            // Returning here leaves iStep untouched, so a half-read frame continues if the
            // protocol is enabled again.
            if (!Enabled)
            {
                return StreamControl.NonSel;
            }
            bool buildWAuto = false;
            StreamControl res=StreamControl.NonSel;
            switch (iStep)
            {
                case 0: 
                    if (!aquire)
                    {
                        // While idle, any byte may begin a frame, since it is only the first byte
                        // of the two-byte length; it selects the transaction.
                        res=StreamControl.SelectTransaction;
                        aquire = true;

                    }
                    // The length item needs two bytes and reports Success only after the second
                    // one.
                    if (len.Receive(data) == ProtocolControl.Success)
                    { 
                        iStep++;
                    }
                    break;
                case 1:
                    if (lenXor.Receive(data) == ProtocolControl.Success)
                    {
                        // The length must match its 16-bit complement, leave room for at least one
                        // payload byte, and not exceed the maximum. For example, 5 with 0xFFFA
                        // passes, giving a three-byte payload.
                        if ((ushort)~(ushort)len.Value == (ushort)lenXor.Value
                            && len.Value > validator.Width
                            && len.Value <= MAX_PROT_SIZE_CONNECTED)
                         { 
                            buffer.BufferSize = len.Value - 2;
                            iStep++;
                        }
                        else
                        {
                            // A bad header returns the parser to idle, so the next byte is read as
                            // the start of a new length.
                            iStep = 0;
                            aquire = false;
                            return StreamControl.EndRecAbort;
                        }
                    }
                    break;
                case 2:
                    // Only payload bytes feed the CRC, matching internalSend, which checksums from
                    // after the header.
                    buildWAuto = true;
                    if (buffer.Receive(data) == ProtocolControl.Success)
                    { 
                        iStep++;
                    }
                    break;
                case 3:
                    if (validator.Receive(data) == ProtocolControl.Success)
                    { 
                        iStep++;
                    }
                    break;
            }
            if (buildWAuto)
            { 
                validator.Listen(data);
            }
            if (iStep == ItemsIn.Count)
            {
                // The parser is reset before validation so both the error path and the accept path
                // leave it idle.
                buildWAuto = false;
                iStep = 0;
                aquire = false;
                
                if (!validator.IsValid())
                { 
                    // A CRC failure is reported with no data and the frame is dropped.
                    CsErrorProtocolEvent ev = new CsErrorProtocolEvent(Parent, this, null);
                    if (Parent != null)
                    {
                       Parent.ProtocolReceived(ev);
                    }
                    return StreamControl.EndRecAbort; 
                }
                StandardProtocolEvent ev1;
                if (buffer.Bytes[0] == 100 && !dumpDirectReceive && buffer.Length > 1)
                {
                    ev1=new StdDumpProtocolEvent(Parent, this, buffer, iCmd);
                }
                else
                {
                    ev1 = new StandardProtocolEvent(this.Parent, this, this.buffer, iCmd);
                }
                // This counts every frame that passes the CRC, including frames consumed as sync
                // replies.
                protocolCount++;
                bool sendEvent = true;
                if (syncCmdRequested)
                {
                    byte[] data1 = GetDataFromStream((MemoryStream)ev1.Data);
                    // The first payload byte, read as a char, is matched against the command byte
                    // of the pending SendSync.
                    Char ch = Convert.ToChar(data1[0]);
                    if (syncRaw || (ch == syncCmd))
                    {
                        syncCmdReply = data1;
                        syncCmdRequested = false;
                        syncRaw = false;
                        syncEvent.Set();
                        // A consumed reply is handed to the waiting caller and not forwarded to
                        // Parent.
                        sendEvent = false;
                    }
                }
                if (sendEvent)
                {
                    if (Parent != null)
                    { 
                        if (ev1 is StdDumpProtocolEvent)
                        {
                            Parent.DumpProtocolReceived(ev1);
                        }
                        else
                        {
                            Parent.ProtocolReceived(ev1);
                        }
                    }
                }

                return StreamControl.EndRecAccept;
            }
            // This is SelectTransaction for a frame's first byte and NonSel for bytes in the
            // middle of a frame.
            return res;

        }

        public override void ResetReceiving()
        {
            // Any partially received frame is dropped.
            base.ResetReceiving();
            iStep = 0;
            aquire = false;
        }

        public override void Send(MemoryStream data, object info)
        {
            // info is ignored; the payload always gets the length, complement and CRC framing.
            internalSend(data);
            
        }

        public override void SendRaw(MemoryStream data, object info)
        {
            // Sends the stream as-is, with no framing.
            base.Send(data, null);
        }

        public byte[] SendSync(MemoryStream data, uint timeout)
        {
            internalSend( data);
            // GetDataFromStream reads from position 0, so the whole payload is read whatever the
            // stream's position after sending.
            byte[] intdata = GetDataFromStream(data);
            syncCmd = Convert.ToChar(intdata[0]);
            syncCmdRequested = true;
            syncCmdReply = null;
            // After a timeout the flag is cleared, so a late reply reaches Parent as an ordinary
            // event.
            if (!syncEvent.WaitOne((int)timeout, true))
            {
                syncCmdRequested = false;
                return null;
            }

            return syncCmdReply;
        }

        public byte[] SendSyncRaw(MemoryStream data, uint timeout)
        {
            byte[] intdata = GetDataFromStream(data);
            // With syncRaw set, the next valid frame is taken as the reply whatever its first
            // byte.
            syncRaw = true;
            ((OBBinStreamController)(Parent.Source)).OnSendBytes(intdata, (uint)data.Length, null);
            syncCmd = Convert.ToChar(intdata[0]);
            syncCmdRequested = true;
            syncCmdReply = null;
            if (!syncEvent.WaitOne((int)timeout, true))
            {
                syncCmdRequested = false;
                // Both flags are cleared so a later SendSync matches on the command byte again.
                syncRaw = false;
                return null;
            }

            return syncCmdReply;
        }


        private void internalSend(MemoryStream data)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            int len = (int)data.Length;
            // The length counts the CRC as well. For example, a 3-byte payload gives 5, and the
            // frame is 2+2+3+2 = 9 bytes.
            len += validator.Width;

            lenOut.Value = len;
            // This is the int complement (~5 = -6); the receiver compares only its low 16 bits
            // (0xFFFA).
            lenOutXor.Value = ~len;
            ms.Write(lenOut.Bytes, 0, lenOut.BufferSize);
            ms.Write(lenOutXor.Bytes, 0, lenOut.BufferSize);
            // pos marks the start of the payload, so the CRC loop below skips the four header
            // bytes.
            long pos = ms.Position;
            // GetBuffer with data.Length writes exactly the payload bytes, whatever the stream's
            // position.
            ms.Write(data.GetBuffer(), 0, (int)data.Length);
            bw.Flush();

            byte[] b = ms.GetBuffer();
            for (int i = (int)pos; i < ms.Length; i++)
            {
                validatorOut.Listen(b[i]);
            }

            // Post finishes the CRC before its Bytes are appended after the payload.
            validatorOut.Post();
            ms.Write(validatorOut.Bytes, 0, validatorOut.Width);
            base.Send(ms, null);
            ms.Close();
        }


        /// <summary>
        /// This rewinds to the start and reads to the end, leaving the stream positioned at its
        /// end.
        /// </summary>
        private byte[] GetDataFromStream(MemoryStream ms)
        {
            BinaryReader br = new BinaryReader(ms);
            br.BaseStream.Position = 0;
            return br.ReadBytes((int)ms.Length);
        }

        #region statics
        public const string BASICPROTOCOLNAME = "BasicProtocol";
        public const int MAX_PROT_SIZE_DEVICE_SEARCH = 65535;
        /// <summary>
        /// This bounds the received length value, which also fits the two-byte length field.
        /// </summary>
        public const int MAX_PROT_SIZE_CONNECTED = 65535;
        #endregion

        #region fields
        private IntegerProtocolItem len;
        private IntegerProtocolItem lenXor;
        private BufferProtocolItem buffer;
        private DataValidatorProtocolItem validator;

        private IntegerProtocolItem lenOut;
        private IntegerProtocolItem lenOutXor;
        private BufferProtocolItem bufferOut;
        private DataValidatorProtocolItem validatorOut;
        /// <summary>
        /// 0 = length, 1 = complement, 2 = payload, 3 = CRC; 4 means the frame is complete.
        /// </summary>
        private int iStep= 0;
        private int protocolCount = 0;
        private int iCmd=0;
        /// <summary>
        /// Set by a frame's first byte so that only that byte returns SelectTransaction.
        /// </summary>
        private bool aquire = false;
        private bool dumpDirectReceive = true;
        #endregion
        //Syncronisation Mechanisms
        public AutoResetEvent syncEvent = new AutoResetEvent(false);
        /// <summary>
        /// The command byte of the pending SendSync, compared with the first payload byte of each
        /// received frame.
        /// </summary>
        private char syncCmd;
        private bool syncRaw;
        /// <summary>
        /// While set, the next matching frame fills syncCmdReply and signals syncEvent.
        /// </summary>
        private bool syncCmdRequested;
        private byte[] syncCmdReply;
    }
}
