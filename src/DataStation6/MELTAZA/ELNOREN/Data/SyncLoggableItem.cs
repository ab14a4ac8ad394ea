using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An entry of the local access log, rebuilt from its row so that the sync can log it again on
    /// the service.
    /// </summary>
    public class SyncLoggableItem : ILoggableItem
    {
        public Guid Guid { get; set; }
        public Guid ItemTypeGuid { get; set; }
        public string ItemTypeName { get; set; }
        public bool IsAdded { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsChanged { get; set; }
        public bool IsLocallyDirty { get; set; }
    }
}
