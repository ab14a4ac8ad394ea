/*
 * Carries the result of one cache cleanup pass raised through AutoCleanupOccurred: items removed,
 * duration in milliseconds and expiry cutoff, all fixed once constructed.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class AutoCleanupEventArgs : EventArgs
    {
        public AutoCleanupEventArgs(int itemsRemoved, long cleanupDurationMS, DateTime expiryDateTime)
        {
            this.ItemsRemoved = itemsRemoved;
            this.CleanupDurationMS = cleanupDurationMS;
            this.ExpiryDateTime = expiryDateTime;
        }

        public int ItemsRemoved { get; private set; }

        public long CleanupDurationMS { get; private set; }

        public DateTime ExpiryDateTime { get; private set; }
    }
}
