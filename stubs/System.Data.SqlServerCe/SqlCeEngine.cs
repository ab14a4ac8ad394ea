// Stand-in for System.Data.SqlServerCe.SqlCeEngine: creates the database file named in a connection string.
namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Only CreateDatabase does work here, handing the data source and password from the connection
    /// string to SQLite; Dispose does nothing.
    /// </summary>
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

        public string LocalConnectionString { get; set; }

        /// <summary>Creates an empty database; fails when the file exists or its folder does not.</summary>
        public void CreateDatabase()
        {
            SqliteEngine.CreateDatabase(CeConnectionString.Get(LocalConnectionString, "data source"),
                                        CeConnectionString.Get(LocalConnectionString, "password"));
        }

        public void Dispose() { }
    }

    public class SqlCeException : Common.DbException
    {
        public SqlCeException(string message, int nativeError) : base(message) { NativeError = nativeError; }

        public SqlCeException(string message, Exception inner) : base(message, inner) { }

        public int NativeError { get; private set; }
    }

    [Flags]
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1,
        Scrollable = 2,
        Sensitive = 4,
        Insensitive = 8
    }

    [Flags]
    public enum DbRangeOptions
    {
        Default = 0,
        InclusiveStart = 0,
        InclusiveEnd = 0,
        ExclusiveStart = 1,
        ExclusiveEnd = 2,
        ExcludeNulls = 4,
        Prefix = 8,
        Match = 16
    }
}
