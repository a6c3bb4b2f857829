/*
 * Code-based Entity Framework configuration that registers Npgsql's provider factory and services
 * under the invariant name "Npgsql" and makes Npgsql the default connection factory.
 */
using Npgsql;
using System.Data.Entity;

namespace SELMELIN.Api.Models
{
    public class NpgSqlConfiguration : DbConfiguration
    {
        public NpgSqlConfiguration()
        {
            var InvariantName = "Npgsql";
            SetProviderFactory(InvariantName, NpgsqlFactory.Instance);
            SetProviderServices(InvariantName, NpgsqlServices.Instance);
            SetDefaultConnectionFactory(new NpgsqlConnectionFactory());
        }
    }
}
