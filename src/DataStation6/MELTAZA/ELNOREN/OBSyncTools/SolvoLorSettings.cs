namespace MELTAZA.ELNOREN.OBSyncTools
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The settings of a sync run (DS6SyncSettings.config in the user's config folder): the server
    /// and database last synced, the client file, the user, the direction and conflict rule, and the
    /// tables.
    /// </summary>
    [Serializable]
    public class SolvoLorSettings
    {
        /// <summary>The server last synced with; a different RemoteServer starts a new client file.</summary>
        public string SqlServer { get; set; }

        public string SqlServerDatabase { get; set; }

        public string RemoteServer { get; set; }

        public string RemoteDatabase { get; set; }

        public string ClientFile { get; set; }

        /// <summary>Always set by the program, never saved.</summary>
        [XmlIgnore]
        public string ClientPassword { get; set; }

        public string UserDisplayName { get; set; }

        public Guid UserGuid { get; set; }

        public Guid ClientGuid { get; set; }

        public bool FullSync { get; set; }

        /// <summary>ServerWins, ClientWins or ConflictsUnchanged.</summary>
        public string SyncConflictResolution { get; set; }

        /// <summary>download, upload or bidirectional.</summary>
        public string SyncDirection { get; set; }

        public bool IncludeAttachments { get; set; }

        public bool CreateNewDatabaseFile { get; set; }

        public bool AllowServerDeletes { get; set; }

        public OBSyncTables SyncTables { get; set; }

        /// <summary>Null when the file is missing or unreadable.</summary>
        public static SolvoLorSettings Load(string file)
        {
            SolvoLorSettings settings = null;
            if (File.Exists(file))
            {
                try
                {
                    using (var reader = new StreamReader(file))
                    {
                        settings = (SolvoLorSettings)new XmlSerializer(typeof(SolvoLorSettings)).Deserialize(reader);
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }

            return settings;
        }

        public static void Save(string file, SolvoLorSettings settings)
        {
            using (var writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(SolvoLorSettings)).Serialize(writer, settings);
            }
        }
    }
}
