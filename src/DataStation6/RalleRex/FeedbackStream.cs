/*
 * Wraps a byte array as a read-only, forward-only stream that raises ProgressChanged after each
 * Read, so a consumer copying from it can report how far it has got; seeking, writing and setting
 * the length or position throw.
 */
using System;
using System.IO;

namespace RalleRex
{
    public class FeedbackStream : Stream
    {
        public event EventHandler<FeedbackStreamProgressEventArgs> ProgressChanged;

        private readonly MemoryStream inStream;
        /// <summary>
        /// Running sum of the bytes returned by Read; it is never reset, since the stream cannot
        /// seek back.
        /// </summary>
        private int totalBytesRead;

        public FeedbackStream(byte[] dataBytes)
        {
            // With null data no inner stream is created: Length stays 0, and Read returns 0
            // without raising the event.
            if (dataBytes != null)
            {
                Length = dataBytes.Length;
                inStream = new MemoryStream(dataBytes);
            }
        }

        public override bool CanRead => inStream == null || inStream.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length { get; }

        public override long Position
        {
            get => inStream?.Position ?? 0;
            set => throw new Exception("This stream does not support setting the Position property.");
        }

        public override void Flush() => throw new Exception("This stream does not support writing.");

        public override int Read(byte[] buffer, int offset, int count)
        {
            var bytesRead = 0;

            if (inStream != null)
            {
                try
                {
                    bytesRead = inStream.Read(buffer, offset, count);
                    totalBytesRead += bytesRead;
                    // Fires on every read, including the last 0-byte read. For example, a 10-byte
                    // array read 4 bytes at a time gives (4,10,4), (4,10,8), (2,10,10) and then
                    // (0,10,10).
                    ProgressChanged?.Invoke(this, new FeedbackStreamProgressEventArgs(bytesRead, inStream.Length, totalBytesRead));
                }
                catch (Exception)
                {
                }
            }

            return bytesRead;
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new Exception("This stream does not support seeking.");
        public override void SetLength(long value) => throw new Exception("This stream does not support setting the Length.");
        public override void Write(byte[] buffer, int offset, int count) => throw new Exception("This stream does not support writing.");
    }
}
