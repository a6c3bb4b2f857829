// Stand-in for EntityFramework6.Npgsql (namespace Npgsql), which the registry does not serve:
// NpgsqlServices is a minimal DbProviderServices, enough for an entity-less DbContext whose
// connection is used for raw SQL; NpgsqlConnectionFactory makes Npgsql connections.
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Xml;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            // Any query that EF6 would translate fails here in this stub, whereas the EF6 Npgsql
            // provider turns command trees into PostgreSQL SQL.
            throw new System.NotSupportedException("Only raw SQL is supported.");
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is fixed in this stub; the EF6 Npgsql provider takes it from the connected
            // server's version.
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        private class NpgsqlProviderManifest : DbProviderManifest
        {
            public override string NamespaceName { get { return "Npgsql"; } }
            public override ReadOnlyCollection<PrimitiveType> GetStoreTypes() { return new ReadOnlyCollection<PrimitiveType>(new PrimitiveType[0]); }
            public override ReadOnlyCollection<EdmFunction> GetStoreFunctions() { return new ReadOnlyCollection<EdmFunction>(new EdmFunction[0]); }
            public override ReadOnlyCollection<FacetDescription> GetFacetDescriptions(EdmType edmType) { return new ReadOnlyCollection<FacetDescription>(new FacetDescription[0]); }
            public override TypeUsage GetEdmType(TypeUsage storeType) { return storeType; }
            public override TypeUsage GetStoreType(TypeUsage edmType) { return edmType; }
            protected override XmlReader GetDbInformation(string informationType) { return null; }
        }
    }

    public class NpgsqlConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new NpgsqlConnection(nameOrConnectionString);
        }
    }
}
