/*
 * Base for the data services. It stores the main connection settings and the files connection
 * settings, and sends Query, Execute and Scalar through DataManager using only the main
 * connection.
 */
using System.Collections.Generic;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data.Services
{
    /// <summary>Holds a service's connection strings and providers; its SQL runs through DataManager.</summary>
    public abstract class ServiceBase
    {
        protected readonly string connString;
        protected readonly string provider;
        protected readonly string filesConnString;
        protected readonly string filesProvider;

        protected ServiceBase(string connString, string provider, string filesConnString = null, string filesProvider = null)
        {
            this.connString = connString;
            this.provider = provider;
            // When a service passes only two arguments, the files pair falls back to the main
            // connection and provider.
            this.filesConnString = filesConnString ?? connString;
            this.filesProvider = filesProvider ?? provider;
        }

        /// <summary>
        /// Takes the connection string from the Entity Framework context and fixes the provider to
        /// Npgsql. Here the files pair falls back to these same values.
        /// </summary>
        protected ServiceBase(ApplicationDbContext context) : this(context.Database.Connection.ConnectionString, "Npgsql")
        {
        }

        protected List<T> Query<T>(string sql, object parameters = null) where T : new()
        {
            return DataManager.Query<T>(connString, provider, sql, parameters);
        }

        protected int Execute(string sql, object parameters = null)
        {
            return DataManager.Execute(connString, provider, sql, parameters);
        }

        protected T Scalar<T>(string sql, object parameters = null)
        {
            return DataManager.Scalar<T>(connString, provider, sql, parameters);
        }
    }
}
