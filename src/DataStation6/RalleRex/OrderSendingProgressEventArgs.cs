/*
 * Carries one integer progress value for order sending, set by the constructor and writable
 * afterwards.
 */
using System;

namespace RalleRex
{
    public class OrderSendingProgressEventArgs : EventArgs
    {
        public OrderSendingProgressEventArgs(int progress)
        {
            this.Progress = progress;
        }

        public int Progress { get; set; }
    }
}
