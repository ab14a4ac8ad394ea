using System;
using System.Runtime.Serialization;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// What the data service asks of one item in a sync via the service: which side holds its latest
    /// version, whether it was deleted, and the sync change that recorded it.
    /// </summary>
    [DataContract]
    public class SyncRequirement
    {
        [DataMember]
        public Guid ItemGuid { get; set; }

        [DataMember]
        public Guid SyncChangeGuid { get; set; }

        [DataMember]
        public bool ItemIsDeleted { get; set; }

        [DataMember]
        public bool ServerHasLatestVersion { get; set; }

        [DataMember]
        public bool ClientHasLatestVersion { get; set; }
    }

    /// <summary>
    /// A change recorded on the client, sent to the data service: its sync GUID, the parents of the
    /// items it touched and the items it deleted.
    /// </summary>
    [DataContract]
    public class SyncChange
    {
        [DataMember]
        public Guid SyncGuid { get; set; }

        [DataMember]
        public Guid[] RelatedItems { get; set; }

        [DataMember]
        public Guid[] DeletedItems { get; set; }
    }
}
