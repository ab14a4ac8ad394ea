using System;
using System.IO;

namespace MELTAZA.PETS.VelnoRo
{
    /// <summary>
    /// What a protocol tells its channel about a byte. Each protocol family uses its own names
    /// for the same four answers: not taken, frame begun, frame dropped, frame complete.
    /// </summary>
    public enum StreamControl
    {
        None = 0,
        NonSel = None,
        UnknownFrame = None,
        NoDataReceived = None,
        Acquire = 1,
        SelectTransaction = Acquire,
        FrameStart = Acquire,
        DataReceived = Acquire,
        Abort = 2,
        EndRecAbort = Abort,
        FrameError = Abort,
        Complete = 3,
        EndRecAccept = Complete,
        FrameEnd = Complete,
        CompletePacketReceived = Complete,
    }

    /// <summary>
    /// What a protocol item tells its protocol: None while it still needs bytes, Next once it is
    /// complete (also named Success and Done).
    /// </summary>
    public enum ProtocolControl
    {
        None = 0,
        Next = 1,
        Success = Next,
        Done = Next,
    }

    /// <summary>
    /// One field of a frame. Receive takes the field's bytes one at a time.
    /// </summary>
    public abstract class ProtocolItem
    {
        public virtual ProtocolControl Receive(byte data)
        {
            return ProtocolControl.Next;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Unsigned integer of BufferSize bytes, least significant byte first. Setting Value writes
    /// its BufferSize low bytes into the buffer, so Bytes can be sent.
    /// </summary>
    public class IntegerProtocolItem : BufferProtocolItem
    {
        public int Value
        {
            get
            {
                int value = 0;
                byte[] bytes = Bytes;
                for (int i = Math.Min(Length, BufferSize) - 1; i >= 0; i--)
                {
                    value = (value << 8) | bytes[i];
                }
                return value;
            }
            set
            {
                Buffer.SetLength(0);
                for (int i = 0; i < BufferSize; i++)
                {
                    Buffer.WriteByte((byte)(value >> (8 * i)));
                }
            }
        }
    }

    /// <summary>
    /// Checksum field: Listen feeds the covered bytes, Receive takes the checksum as sent, IsValid
    /// compares the two; for sending, Post stores the checksum in Value.
    /// </summary>
    public abstract class DataValidatorProtocolItem : IntegerProtocolItem
    {
        private bool flip;

        /// <summary>
        /// The checksum travels most significant byte first.
        /// </summary>
        public bool Flip
        {
            get { return flip; }
            set { flip = value; }
        }

        public int Width
        {
            get { return BufferSize; }
            set { BufferSize = value; }
        }

        public abstract void Listen(byte data);

        public abstract bool IsValid();

        public virtual void Post()
        {
        }
    }

    /// <summary>
    /// CRC-16/CCITT (polynomial 0x1021, start 0xFFFF) over the listened bytes.
    /// </summary>
    public class CRC16DataValidatorProtocolItem : DataValidatorProtocolItem
    {
        private ushort crc = 0xFFFF;

        public CRC16DataValidatorProtocolItem()
        {
            Width = 2;
        }

        public override void Listen(byte data)
        {
            crc ^= (ushort)(data << 8);
            for (int i = 0; i < 8; i++)
            {
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
        }

        private int Ordered(int value)
        {
            return Flip ? ((value & 0xFF) << 8) | ((value >> 8) & 0xFF) : value;
        }

        public override bool IsValid()
        {
            if (Length != Width)
                return false;
            return Ordered(Value) == crc;
        }

        public override void Post()
        {
            base.Post();
            Value = Ordered(crc);
        }

        public override void Reset()
        {
            base.Reset();
            crc = 0xFFFF;
        }
    }
}
