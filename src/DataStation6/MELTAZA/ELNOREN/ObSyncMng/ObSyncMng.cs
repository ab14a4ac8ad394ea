/*
 * Builds a synchronization settings object and hands it to ObSyncDialog, either shown to the user
 * or run at once, then rebuilds indexes on the local client database. InitSyncSettings merges
 * three sources: settings stored under CurrentUserConfigFolder, the values on this object, and a
 * table list embedded as a resource. Its result is kept in syncSettings, and Dispose writes that
 * back to the same config file. Only the parameterized constructor creates the client and server
 * query objects, so the parameterless one leaves them null. CurrentUserConfigFolder must be set
 * before a sync or Dispose, because both combine it into a path.
 */
using Microsoft.Synchronization.Data;
using MELTAZA.ELNOREN.EfClient;
using MELTAZA.ELNOREN.FenveNor;
using MELTAZA.ELNOREN.OBSyncTools;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.ObSyncMng
{
    public class ObSyncMng : IDisposable
    {
        /// <summary>
        /// Password handed to ZendaTec, SqlCeCreate and the sync settings for the client database.
        /// </summary>
        private static string clientPwd = "CLIENT_DB_PASSWORD";

        /// <summary>
        /// Size in bytes above which CheckIncludeAttachments turns attachments off.
        /// </summary>
        private const long MaxFileSize = 3221225472;
        /// <summary>
        /// File name joined with CurrentUserConfigFolder both when loading and when saving
        /// settings.
        /// </summary>
        private const string configFilename = "DS6SyncSettings.config";
        private bool disposed;
        /// <summary>
        /// Assigned by InitSyncSettings; once it is non-null, Dispose persists it.
        /// </summary>
        private SolvoLorSettings syncSettings;
        /// <summary>
        /// Created only by ClientQuery; stays null after the parameterless constructor, which makes
        /// RetrieveClientGuid skip the database lookup.
        /// </summary>
        private ZendaTecQueries cq;
        private OBServerQueries sq;
        private string _clientDatabase;

        public event EventHandler<TranslationEventArgs> RequestTranslation;

        public ObSyncMng()
        {
        }

        /// <summary>
        /// Properties are assigned before ClientQuery and ServerQuery because both read
        /// ClientDatabase, RemoteServer and RemoteDatabase when they build their connections.
        /// </summary>
        public ObSyncMng(string remoteServer, string remoteDatabase, string clientDatabase, Guid userGuid, string userDisplayName, Guid clientGuid) : this()
        {
            RemoteDatabase = remoteDatabase;
            ClientDatabase = clientDatabase;
            RemoteServer = remoteServer;
            UserGuid = userGuid;
            UserDisplayName = userDisplayName;
            ClientGuid = clientGuid;
            ClientQuery();
            ServerQuery();
        }

        public string SyncDirection { get; set; }
        public bool SyncAllowServerDeletes { get; set; }
        public string SyncConflict { get; set; }
        public object DataContext { get; set; }
        public bool IncludeAttachments { get; set; }
        public string CurrentUserConfigFolder { get; set; }
        public Guid ClientGuid { get; set; }
        public string UserDisplayName { get; set; }
        public Guid UserGuid { get; set; }
        public string RemoteServer { get; set; }
        public string RemoteDatabase { get; set; }
        public string ClientDatabase
        {
            // A null or empty value is replaced by a default path under CommonApplicationData, so
            // setting null restores that default on the next read.
            get
            {
                if (string.IsNullOrEmpty(_clientDatabase))
                {            
                    _clientDatabase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EvvoDor\DataBase\ds.sdf");
                }

                return _clientDatabase;
            }
            set
            {
                _clientDatabase = value;
            }
        }

        /// <summary>
        /// Returns the dialog's result; index creation and access-right changes run whatever that
        /// result is.
        /// </summary>
        public bool? ShowSyncDialog()
        {
            syncSettings = InitSyncSettings();

            ObSyncDialog dlg = new ObSyncDialog();
            dlg.RequestTranslation += RequestTranslation;
            dlg.DataContext = DataContext;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            dlg.Initialize(syncSettings);
            bool? dlgResult = dlg.ShowDialog();

            new MELTAZA.ELNOREN.Jalroren.SqlCeCreate().CreateIndex(ClientDatabase, clientPwd);
            if (!string.IsNullOrEmpty(ClientDatabase))
                OBFileUtilities.SetAllUserAccessRights(ClientDatabase);
            return dlgResult;
        }

        /// <summary>
        /// Runs the sync without showing the dialog and returns its statistics; RequestTranslation
        /// is not forwarded here.
        /// </summary>
        public List<SyncStatistics> RunSyncNow()
        {
            syncSettings = InitSyncSettings();

            ObSyncDialog dlg = new ObSyncDialog();
            dlg.Initialize(syncSettings);
            dlg.RunSyncNowInSync();
            List<SyncStatistics> syncStatisticsList = dlg.SyncStatistics;

            new MELTAZA.ELNOREN.Jalroren.SqlCeCreate().CreateIndex(ClientDatabase, clientPwd);

            return syncStatisticsList;
        }

        /// <summary>
        /// Server and database values on this object override the stored ones only when non-empty.
        /// ClientFile must be set before CheckIncludeAttachments and DatabaseFileMissing, since
        /// both read syncSettings.ClientFile.
        /// </summary>
        private SolvoLorSettings InitSyncSettings()
        {
            syncSettings = SyncSettingsLoader();

            if (string.IsNullOrEmpty(RemoteDatabase))
            {
                syncSettings.RemoteDatabase = syncSettings.SqlServerDatabase;
            }
            else
            {
                syncSettings.RemoteDatabase = RemoteDatabase;
            }
            if (string.IsNullOrEmpty(RemoteServer))
            {
                syncSettings.RemoteServer = syncSettings.SqlServer;
            }
            else
            {
                syncSettings.RemoteServer = RemoteServer;
            }
            syncSettings.ClientFile = ClientDatabase;
            syncSettings.ClientPassword = clientPwd;
            syncSettings.UserDisplayName = UserDisplayName;
            syncSettings.FullSync = true;
            syncSettings.ClientGuid = RetrieveClientGuid(syncSettings.ClientGuid);
            syncSettings.SyncTables = LoadSyncTables();
            syncSettings.SyncConflictResolution = SyncConflict;
            syncSettings.SyncDirection = SyncDirection;
            syncSettings.UserGuid = UserGuid;
            syncSettings.IncludeAttachments = CheckIncludeAttachments();
            syncSettings.CreateNewDatabaseFile = DatabaseFileMissing(syncSettings.ClientFile);
            syncSettings.AllowServerDeletes = SyncAllowServerDeletes;
            return syncSettings;
        }

        /// <summary>
        /// Returns true when there is no usable file. A file smaller than 30000 bytes is deleted
        /// and reported missing, e.g. 20000 bytes leads to deletion and true. If deleting throws,
        /// the message is written to the console and the result stays false.
        /// </summary>
        private static bool DatabaseFileMissing(string clientFile)
        {
            bool result = true;

            if (!string.IsNullOrEmpty(clientFile) && File.Exists(clientFile))
            {
                result = false;
            }

            if (!result && DatabaseFileSize(clientFile) < 30000)
            {
                try
                {
                    File.Delete(clientFile);
                    result = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 for an empty path or a file that does not exist.
        /// </summary>
        private static long DatabaseFileSize(string clientFile)
        {
            long result = 0;

            if (!string.IsNullOrEmpty(clientFile) && File.Exists(clientFile))
            {
                FileInfo info = new FileInfo(clientFile);
                result = info.Length;
            }

            return result;
        }

        /// <summary>
        /// Example: with IncludeAttachments true and a 4,000,000,000-byte client file, the size
        /// exceeds MaxFileSize and the result is false; a missing file counts as size 0 and keeps
        /// the flag.
        /// </summary>
        private bool CheckIncludeAttachments()
        {
            bool result = IncludeAttachments;
            long fileSize = DatabaseFileSize(syncSettings.ClientFile);
            if (IncludeAttachments && fileSize > MaxFileSize)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Falls back to default settings when Load returns null.
        /// </summary>
        private SolvoLorSettings SyncSettingsLoader()
        {
            SolvoLorSettings syncSettings = SolvoLorSettings.Load(Path.Combine(CurrentUserConfigFolder, configFilename));
            if (syncSettings == null)
                syncSettings = new SolvoLorSettings();
            return syncSettings;
        }

        /// <summary>
        /// Tries the client database first, treating any exception as empty, then the ClientGuid
        /// property, then the stored value, then a new Guid. The last two cases write the value
        /// back to ClientGuid so later runs on this object reuse it.
        /// </summary>
        private Guid RetrieveClientGuid(Guid syncSettingsClientGuid)
        {
            Guid clientGuid = Guid.Empty;
            if (cq != null)
            {
                try
                {
                    clientGuid = cq.RetrieveClientGuid();
                }
                catch
                {
                    clientGuid = Guid.Empty;
                }
            }


            if (clientGuid == Guid.Empty)
            {
                clientGuid = ClientGuid;
            }
            if (clientGuid == Guid.Empty)
            {
                clientGuid = syncSettingsClientGuid;
                ClientGuid = clientGuid;
            }
            if (clientGuid == Guid.Empty)
            {
                clientGuid = Guid.NewGuid();
                ClientGuid = clientGuid;
            }
            
            return clientGuid;
        }

        /// <summary>
        /// Reads the table list from an embedded XML resource; on any failure it logs to the
        /// console and returns null, which then becomes SyncTables.
        /// </summary>
        private OBSyncTables LoadSyncTables()
        {
            OBSyncTables tables = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(OBSyncTables));
                StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELTAZA.ELNOREN.ObSyncMng.SyncTables.xml"));
                tables = (OBSyncTables)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
                Console.WriteLine("Error accessing resources!");
            }
            return tables;
        }

        /// <summary>
        /// True only when the user's SID, looked up in the client database, maps to a non-empty
        /// Guid on the server. Needs both cq and sq, which only the parameterized constructor
        /// creates.
        /// </summary>
        private bool CurrentUserCanSync()
        {
            bool result = false;
            string userSid = cq.FindUserSIDWithGuid(UserGuid);
            if (sq.FindUserGuidWithSID(userSid) != Guid.Empty)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Creates the client query object on first call and returns the same instance afterwards.
        /// </summary>
        private ZendaTecQueries ClientQuery()
        {
            if (cq == null)
            {
                cq = new ZendaTecQueries(new ZendaTec(ClientDatabase, clientPwd));
            }
            return cq;
        }

        /// <summary>
        /// Creates the server query object on first call and returns the same instance afterwards.
        /// </summary>
        private OBServerQueries ServerQuery()
        {
            if (sq == null)
            {
                sq = new OBServerQueries(new FenveNor.ObServer(RemoteServer, RemoteDatabase));
            }
            return sq;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The disposed flag turns repeat calls into no-ops, so settings are saved at most
            // once.
            if (disposing && !disposed)
            {
                if (syncSettings != null)
                {
                    SolvoLorSettings.Save(Path.Combine(CurrentUserConfigFolder, configFilename), syncSettings);
                }

                disposed = true;
            }
        }

    }
}
