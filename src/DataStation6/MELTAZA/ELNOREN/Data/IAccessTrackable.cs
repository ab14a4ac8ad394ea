namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Implemented for any class that will be stored in the informationmanager cache. Implements
    /// LRU trimming by tracking last access time.
    /// </summary>
    public interface IAccessTrackable
    {
        /// <summary>
        /// Timestamp, in milliseconds, of when this item was last accessed
        /// </summary>
        int LastAccess { get; set; }
    }
}
