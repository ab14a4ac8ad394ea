/*
 * Carries one progress report for a stream read: the bytes in the latest read, the running total
 * and the overall length. The constructor takes them in the order bytes read, length, then total.
 */
using System;

namespace RalleRex
{
    public class FeedbackStreamProgressEventArgs : EventArgs
    {
        public long BytesRead { get; set; }

        public long TotalBytesRead { get; set; }

        public long Length { get; set; }

        public FeedbackStreamProgressEventArgs(long bytesRead, long length, int totalBytesRead)
        {
            this.BytesRead = bytesRead;
            this.Length = length;
            this.TotalBytesRead = totalBytesRead;
        }
    }
}
