using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.ObDataSync;
using MELTAZA.ELNOREN.ObSyncMng;
using MELTAZA.ELNOREN.OBSyncTools;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// Sync with the server (099 ObSyncMng, DoSyncBackgroundWork) through the Sync Framework stand-in:
    /// the server database is a second Compact file here, both on the SQLite stand-in.
    /// </summary>
    public class SyncTests
    {
        const string ClientPassword = "CLIENT_DB_PASSWORD";
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6sync-" + Guid.NewGuid().ToString("N"))).FullName;
        string ServerFile { get { return Path.Combine(dir, "server.sdf"); } }
        string ClientFile { get { return Path.Combine(dir, "client", "ds.sdf"); } }

        /// <summary>
        /// One sync as the home editor's sync command runs it (022 HomeDocumentEditor.Synchronize, 099 ShowSyncDialog),
        /// without the WPF dialog: the shell's constructor, the settings with the client GUID, the worker the dialog
        /// starts, the indexes. Gives the client GUID of the session. It runs on a thread of its own, as the shell's on
        /// its window's thread: under Mono a WCF call of another test leaves a completed TransactionScope on the test
        /// thread, which Entity Framework refuses.
        /// </summary>
        Guid Sync(string conflictRule, string userConfigFolder)
        {
            return Task.Factory.StartNew(() => SyncOnThisThread(conflictRule, userConfigFolder), TaskCreationOptions.LongRunning).GetAwaiter().GetResult();
        }

        Guid SyncOnThisThread(string conflictRule, string userConfigFolder)
        {
            var mng = new ObSyncMng("(local)", ServerFile, ClientFile, Guid.NewGuid(), "Sync User", Guid.Empty)
            {
                CurrentUserConfigFolder = userConfigFolder, IncludeAttachments = true, SyncDirection = "bidirectional", SyncConflict = conflictRule
            };
            var settings = (SolvoLorSettings)typeof(ObSyncMng).GetMethod("InitSyncSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mng, null);
            Assert.NotEmpty(settings.SyncTables);
            new DoSyncBackgroundWork { Settings = settings }.DoWorkSync();
            new SqlCeCreate().CreateIndex(ClientFile, ClientPassword);
            mng.Dispose();
            return settings.ClientGuid;
        }

        static SqlCeConnection Open(string file, string password)
        {
            var conn = new SqlCeConnection("Data Source = '" + file + "';" + (password == null ? "" : " Password = '" + password + "';"));
            conn.Open();
            return conn;
        }

        static void Write(SqlCeConnection conn, Guid pk, string value)
        {
            var update = new SqlCeCommand("UPDATE dt_nvarCharMax SET myValue = @value WHERE dt_PK = @pk", conn);
            update.Parameters.AddWithValue("@pk", pk);
            update.Parameters.AddWithValue("@value", value);
            if (update.ExecuteNonQuery() == 0)
            {
                var insert = new SqlCeCommand("INSERT INTO dt_nvarCharMax (dt_PK, Name, myValue, InformationItemGUID) VALUES (@pk, 'Name', @value, @item)", conn);
                insert.Parameters.AddWithValue("@pk", pk);
                insert.Parameters.AddWithValue("@value", value);
                insert.Parameters.AddWithValue("@item", Guid.NewGuid());
                insert.ExecuteNonQuery();
            }
        }

        static object Read(SqlCeConnection conn, Guid pk)
        {
            var select = new SqlCeCommand("SELECT myValue FROM dt_nvarCharMax WHERE dt_PK = @pk", conn);
            select.Parameters.AddWithValue("@pk", pk);
            return select.ExecuteScalar();
        }

        void WriteOn(bool server, Guid pk, string value)
        {
            using (var conn = server ? Open(ServerFile, null) : Open(ClientFile, ClientPassword))
                Write(conn, pk, value);
        }

        object ReadOn(bool server, Guid pk)
        {
            using (var conn = server ? Open(ServerFile, null) : Open(ClientFile, ClientPassword))
                return Read(conn, pk);
        }

        /// <summary>The server database and a first sync, which makes the client file from the server's data.</summary>
        void FirstSync(Guid sharedRow)
        {
            Assert.True(new SqlCeCreate().NewDatabase(ServerFile, null, true));
            WriteOn(true, sharedRow, "from server");
            Sync("ServerWins", dir);
            Assert.Equal("from server", ReadOn(false, sharedRow));
            // the new client file holds the server's items only, not a default site of its own
            Assert.Equal(CountItems(true), CountItems(false));
        }

        int CountItems(bool server)
        {
            using (var conn = server ? Open(ServerFile, null) : Open(ClientFile, ClientPassword))
                return Convert.ToInt32(new SqlCeCommand("SELECT COUNT(*) FROM InformationItem", conn).ExecuteScalar());
        }

        /// <summary>The program's local database as the client: a change on each side travels, a row changed on both is settled by the rule.</summary>
        [Fact]
        public void ShellSyncTravelsBothWaysAndKeepsTheClientGuid()
        {
            Guid shared = Guid.NewGuid(), clientRow = Guid.NewGuid(), serverRow = Guid.NewGuid();
            Assert.True(new SqlCeCreate().NewDatabase(ServerFile, null, true));
            Directory.CreateDirectory(Path.GetDirectoryName(ClientFile));
            Assert.True(new SqlCeCreate().NewDatabase(ClientFile, ClientPassword, true));
            WriteOn(true, shared, "from server");
            Guid clientGuid = Sync("ServerWins", dir);
            Assert.Equal("from server", ReadOn(false, shared));
            using (var conn = Open(ClientFile, ClientPassword))
            {
                var stored = new SqlCeCommand("SELECT myValue FROM dt_guid WHERE dt_PK = @pk", conn);
                stored.Parameters.AddWithValue("@pk", Guid.Parse("4AE742FF-6444-48AD-A9C2-FC310327F815"));
                Assert.Equal(clientGuid, stored.ExecuteScalar());
            }

            WriteOn(false, clientRow, "new on client");
            WriteOn(true, serverRow, "new on server");
            WriteOn(false, shared, "client value");
            WriteOn(true, shared, "server value");
            // another user of the machine, without the first one's sync settings, finds the client GUID in the database
            Assert.Equal(clientGuid, Sync("ServerWins", Directory.CreateDirectory(Path.Combine(dir, "other user")).FullName));

            Assert.Equal("new on client", ReadOn(true, clientRow));
            Assert.Equal("new on server", ReadOn(false, serverRow));
            Assert.Equal("server value", ReadOn(false, shared));
            Assert.Equal("server value", ReadOn(true, shared));
        }

        [Theory]
        [InlineData("ClientWins", "client value", "client value")]
        [InlineData("ConflictsUnchanged", "client value", "server value")]
        public void RowChangedOnBothSidesIsResolvedByTheRule(string rule, string expectedClient, string expectedServer)
        {
            Guid shared = Guid.NewGuid();
            FirstSync(shared);

            WriteOn(false, shared, "client value");
            WriteOn(true, shared, "server value");
            Sync(rule, dir);

            Assert.Equal(expectedClient, ReadOn(false, shared));
            Assert.Equal(expectedServer, ReadOn(true, shared));
        }
    }
}
