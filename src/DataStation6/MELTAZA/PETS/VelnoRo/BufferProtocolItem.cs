/*
 * Collects a fixed number of incoming bytes into a MemoryStream and returns Next once that count
 * is reached. Receive appends each byte; on reaching BufferSize it rewinds the stream and calls
 * the OnBufferComplete hook, so a subclass can read the block from its start. ReleaseBuffer and
 * TruncateBuffer detach or replace the stream, and Reset puts an empty one back.
 */
using System.IO;

namespace MELTAZA.PETS.VelnoRo
{
    public class BufferProtocolItem : ProtocolItem
    {
        private int iBufferSize = 1;
        private MemoryStream stream = new MemoryStream();

        public int BufferSize
        {
            get { return iBufferSize; }
            set
            {
                // Changing the size discards any bytes already collected.
                iBufferSize = value;
                stream.SetLength(0);
            }
        }

        protected virtual void OnBufferComplete()
        {
        }

        public MemoryStream Buffer
        {
            get { return stream; }
        }

        public int Length
        {
            get { return (int) stream.Length; }
        }

        /// <summary>
        /// releases Buffer be setting to null it will return the current state of the buffer
        /// The buffer will not be freed, because the returned reference is still valid
        /// 
        /// </summary>
        /// <returns></returns>
        public MemoryStream ReleaseBuffer()
        {
            MemoryStream ret = stream;
            // Until Reset is called the item holds no stream.
            stream = null;
            return ret;
        }

        public void TruncateBuffer(int startIndex, int count)
        {
            if (stream.Length >= startIndex + count)
                stream = new MemoryStream(stream.GetBuffer(), startIndex, count);
            else
                stream = null;
        }

        public override ProtocolControl Receive(byte data)
        {
            // A size of zero consumes nothing: the byte is not stored and the step passes on at
            // once.
            if (BufferSize == 0)
            {
                return ProtocolControl.Next;
            }
            stream.WriteByte(data);
            // With BufferSize 3, bytes one and two return None. The third makes Length 3, so the
            // stream is rewound, OnBufferComplete runs and Next is returned. A length above the
            // size empties the stream and skips the hook.
            if (stream.Length >= BufferSize)
            {
                if (stream.Length > BufferSize)
                {
                    stream.SetLength(0);
                }
                else
                {
                    stream.Position = 0;
                    OnBufferComplete();
                }
                return ProtocolControl.Next;
            }
            return ProtocolControl.None;
        }

        /// <summary>
        /// return reference to buffer, can be invalid after the buffer was freed
        /// </summary>
        public byte[] Bytes
        {
            // GetBuffer returns the whole underlying array, which can be longer than Length.
            get { return stream.GetBuffer(); }
        }

        public override void Reset()
        {
            // ReleaseBuffer, or a truncation past the stored length, leaves stream null, so Reset
            // creates a fresh stream instead of clearing one.
            if (stream == null)
            {
                stream = new MemoryStream();
            }
            else
            {
                stream.SetLength(0);
            }

            base.Reset();
        }
    }
}
