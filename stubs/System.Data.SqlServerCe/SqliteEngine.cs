// Part of the SQL Server Compact stand-in: opens and creates the SQLite files behind it and gives
// them what SQL Server Compact has built in (GETDATE, NEWID, rowversion counter, database password),
// and the record of each table's last write behind the SQL Server usage view (see CeSql).
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqliteEngine
    {
        /// <summary>The text form in which datetime values are kept, so that they sort as text.</summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        static SqliteEngine()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        public static SqliteConnection OpenFile(string file, bool create)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = file,
                Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false,
                DefaultTimeout = 30
            };
            var conn = new SqliteConnection(builder.ToString());
            conn.Open();
            conn.CreateFunction("GETDATE", () => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture), false);
            conn.CreateFunction("NEWID", () => Guid.NewGuid().ToString("D").ToUpperInvariant(), false);
            conn.CreateFunction("ce_rowversion", (long v) => RowVersion(v), true);
            conn.CreateFunction("db_id", (string name) => 1L, true);
            using (var cmd = conn.CreateCommand())
            {
                // each commit is written back into the file itself, which the program backs up by copying it
                cmd.CommandText = "PRAGMA busy_timeout = 30000; PRAGMA wal_autocheckpoint = 1;";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        /// <summary>A rowversion value: the counter as 8 bytes, most significant first, so values compare in order.</summary>
        public static byte[] RowVersion(long v)
        {
            var bytes = BitConverter.GetBytes(v);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        public static void CreateDatabase(string file, string password)
        {
            if (File.Exists(file))
                throw new SqlCeException("The database file already exists. [ Data Source = " + file + " ]", 25114);
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!Directory.Exists(dir))
                throw new SqlCeException("The path is not valid. Check the directory for the database. [ Path = " + file + " ]", 25009);
            using (var conn = OpenFile(file, true))
            using (var cmd = conn.CreateCommand())
            {
                // readers and a writer in other sessions do not block each other, as in SQL Server Compact
                cmd.CommandText = "PRAGMA journal_mode = WAL; CREATE TABLE __ce_meta (name TEXT PRIMARY KEY, value TEXT); " +
                                  "CREATE TABLE __ce_dbts (v INTEGER NOT NULL); INSERT INTO __ce_dbts (v) VALUES (2000);" +
                                  "CREATE TABLE __ce_usage (name TEXT PRIMARY KEY COLLATE NOCASE, last_user_update datetime);" +
                                  "INSERT INTO __ce_meta (name, value) VALUES ('password', $pwd);";
                cmd.Parameters.AddWithValue("$pwd", Hash(password));
                cmd.ExecuteNonQuery();
            }
        }

        public static bool PasswordMatches(SqliteConnection conn, string password)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT value FROM __ce_meta WHERE name = 'password'";
                object stored;
                try { stored = cmd.ExecuteScalar(); }
                catch (SqliteException e) when (e.SqliteErrorCode == 26) // SQLITE_NOTADB: refused, as SQL Server Compact refuses it
                {
                    throw new SqlCeException("The file is not a valid database file. [ Data Source = " + conn.DataSource + " ]", 25017);
                }
                catch (SqliteException) { return true; } // a plain SQLite file carries no password
                return stored == null || stored is DBNull || (string)stored == Hash(password);
            }
        }

        private static string Hash(string password)
        {
            if (string.IsNullOrEmpty(password))
                return string.Empty;
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
        }
    }
}
