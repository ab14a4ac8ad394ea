/*
 * Entity Framework entity for one client's sync record: a version number, the client and user
 * GUIDs, and a date. SyncClient is the entity key. Objects are built with CreateClientSyncVersion,
 * added through Entities.AddToClientSyncVersion and read back through Entities.ClientSyncVersion.
 * Each setter wraps its assignment in ReportPropertyChanging and ReportPropertyChanged, so the
 * context that tracks the object records the edit.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="ClientSyncVersion")]
    [DataContract(IsReference=true)]
    public class ClientSyncVersion : EntityObject
    {
        /// <summary>
        /// Builds a detached instance by sending each argument through its public setter, so the
        /// same notifications run as for later edits. The object is not tracked until it is added
        /// to an Entities context.
        /// </summary>
        public static ClientSyncVersion CreateClientSyncVersion(global::System.Int64 syncVersion, global::System.Guid syncClient, global::System.DateTime syncDate, global::System.Guid syncUser)
        {
            ClientSyncVersion clientSyncVersion = new ClientSyncVersion();
            clientSyncVersion.SyncVersion = syncVersion;
            clientSyncVersion.SyncClient = syncClient;
            clientSyncVersion.SyncDate = syncDate;
            clientSyncVersion.SyncUser = syncUser;
            return clientSyncVersion;
        }

        /// <summary>
        /// The setter has no equality check, so every assignment raises the change notifications,
        /// even one that repeats the current version.
        /// </summary>
        private global::System.Int64 _SyncVersion;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 SyncVersion
        {
            get
            {
                return _SyncVersion;
            }
            set
            {
                ReportPropertyChanging("SyncVersion");
                _SyncVersion = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SyncVersion");
            }
        }

        /// <summary>
        /// SyncClient is the key, so its setter skips the notifications when the value is
        /// unchanged. Entity Framework refuses a real key change once the entity is attached, so
        /// set it before AddToClientSyncVersion.
        /// </summary>
        private global::System.Guid _SyncClient;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SyncClient
        {
            get
            {
                return _SyncClient;
            }
            set
            {
                if (_SyncClient != value)
                {
                    ReportPropertyChanging("SyncClient");
                    _SyncClient = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SyncClient");
                }
            }
        }

        /// <summary>
        /// If the object was made with new and this was never assigned, it stays at
        /// DateTime.MinValue, because a DateTime field defaults to that value.
        /// </summary>
        private global::System.DateTime _SyncDate;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime SyncDate
        {
            get
            {
                return _SyncDate;
            }
            set
            {
                ReportPropertyChanging("SyncDate");
                _SyncDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SyncDate");
            }
        }

        private global::System.Guid _SyncUser;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SyncUser
        {
            get
            {
                return _SyncUser;
            }
            set
            {
                ReportPropertyChanging("SyncUser");
                _SyncUser = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SyncUser");
            }
        }
    }
}
