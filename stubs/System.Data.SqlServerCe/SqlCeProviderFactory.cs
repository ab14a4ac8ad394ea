// Stand-in for System.Data.SqlServerCe.SqlCeProviderFactory: the provider that the program's config
// registers under the invariant name System.Data.SqlServerCe.3.5. It makes the stand-in's connections
// and serves Entity Framework (System.Data.Entity) its provider services (SqlCeProviderServices).
using System.Data.Common;
using System.Reflection;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        /// <summary>
        /// Mono builds System.Data.Entity without its embedded schemas (System.Data.Resources.*.xsd),
        /// so it cannot read a model: Entity Framework 6 (EntityFramework.dll) holds the same files
        /// under the same names, and is handed them when System.Data.Entity asks for them.
        /// </summary>
        static SqlCeProviderFactory()
        {
            Assembly entity = typeof(DbProviderServices).Assembly;
            if (entity.GetManifestResourceNames().Length > 0)
                return;
            AppDomain.CurrentDomain.ResourceResolve += (sender, args) =>
                args.RequestingAssembly == entity && args.Name.StartsWith("System.Data.Resources.", StringComparison.Ordinal)
                    ? Assembly.Load("EntityFramework, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
                    : null;
        }

        public override DbConnection CreateConnection() { return new SqlCeConnection(); }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
        }
    }
}
