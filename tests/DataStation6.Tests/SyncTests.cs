using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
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

        /// <summary>One sync as the home editor's sync command sets it up, without the WPF dialog: ObSyncMng's settings, then the worker.</summary>
        void Sync(string conflictRule)
        {
            var mng = new ObSyncMng { ClientDatabase = ClientFile, RemoteDatabase = ServerFile, RemoteServer = "(local)", CurrentUserConfigFolder = dir, SyncDirection = "bidirectional", SyncConflict = conflictRule };
            var settings = (SolvoLorSettings)typeof(ObSyncMng).GetMethod("InitSyncSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mng, null);
            Assert.NotEmpty(settings.SyncTables);
            new DoSyncBackgroundWork { Settings = settings }.DoWorkSync();
            mng.Dispose();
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
            Sync("ServerWins");
            Assert.Equal("from server", ReadOn(false, sharedRow));
            // the new client file holds the server's items only, not a default site of its own
            Assert.Equal(CountItems(true), CountItems(false));
        }

        int CountItems(bool server)
        {
            using (var conn = server ? Open(ServerFile, null) : Open(ClientFile, ClientPassword))
                return Convert.ToInt32(new SqlCeCommand("SELECT COUNT(*) FROM InformationItem", conn).ExecuteScalar());
        }

        [Fact]
        public void ChangesTravelBothWays()
        {
            Guid shared = Guid.NewGuid(), clientRow = Guid.NewGuid(), serverRow = Guid.NewGuid();
            FirstSync(shared);

            WriteOn(false, clientRow, "new on client");
            WriteOn(false, shared, "changed on client");
            WriteOn(true, serverRow, "new on server");
            Sync("ServerWins");

            Assert.Equal("new on client", ReadOn(true, clientRow));
            Assert.Equal("changed on client", ReadOn(true, shared));
            Assert.Equal("new on server", ReadOn(false, serverRow));

            // applied rows do not travel back: a later change on the server is not overwritten by the client's old copy
            WriteOn(true, shared, "changed on server");
            Sync("ClientWins");
            Assert.Equal("changed on server", ReadOn(false, shared));
            Assert.Equal("changed on server", ReadOn(true, shared));
        }

        [Theory]
        [InlineData("ServerWins", "server value", "server value")]
        [InlineData("ClientWins", "client value", "client value")]
        [InlineData("ConflictsUnchanged", "client value", "server value")]
        public void RowChangedOnBothSidesIsResolvedByTheRule(string rule, string expectedClient, string expectedServer)
        {
            Guid shared = Guid.NewGuid();
            FirstSync(shared);

            WriteOn(false, shared, "client value");
            WriteOn(true, shared, "server value");
            Sync(rule);

            Assert.Equal(expectedClient, ReadOn(false, shared));
            Assert.Equal(expectedServer, ReadOn(true, shared));
        }
    }
}
