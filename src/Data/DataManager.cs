/*
 * Static ADO.NET helper in which every public call ends in Run. Run opens a fresh connection from
 * the named provider factory, binds each public property of the parameters object as a parameter
 * of the same name, runs the given delegate, then disposes the command and connection. Query maps
 * each row either to one value, for simple types, or to a new T filled by case-insensitive
 * column-to-property matching. Convert turns database values into the target type, handling
 * DBNull, nullable types, enums and strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace SELMELIN.Data
{
    /// <summary>The one data helper: runs SQL through the provider it is given and maps columns to properties by name.</summary>
    public static class DataManager
    {
        public static T SelectSingle<T>(string where) where T : new()
        {
            // The where text goes in as is, with no parameters; limit 1 reads a single row, and
            // null or default comes back when none matches.
            return Query<T>("select * from " + TableName(typeof(T)) + " where " + where + " limit 1").FirstOrDefault();
        }

        /// <summary>Runs a query on PgSqlServices through Npgsql, for the static helpers that have no service.</summary>
        public static List<T> Query<T>(string sql, object parameters = null) where T : new()
        {
            // The connection string is read on each call; ToString throws NullReferenceException
            // when no PgSqlServices entry exists.
            return Query<T>(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", sql, parameters);
        }

        public static List<T> Query<T>(string connString, string provider, string sql, object parameters = null) where T : new()
        {
            return Run(connString, provider, sql, parameters, command =>
            {
                var result = new List<T>();
                // The whole result is read into the list before Run disposes the connection, so
                // the caller never holds an open reader.
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        result.Add(Map<T>(reader));
                return result;
            });
        }

        public static int Execute(string connString, string provider, string sql, object parameters = null)
        {
            return Run(connString, provider, sql, parameters, command => command.ExecuteNonQuery());
        }

        public static T Scalar<T>(string connString, string provider, string sql, object parameters = null)
        {
            // ExecuteScalar gives null when no row comes back, and Convert turns that into
            // default(T), so Scalar<int> yields 0 for a missing row.
            return Run(connString, provider, sql, parameters, command => (T)Convert(command.ExecuteScalar(), typeof(T)));
        }

        private static TResult Run<TResult>(string connString, string provider, string sql, object parameters, Func<DbCommand, TResult> work)
        {
            var factory = DbProviderFactories.GetFactory(provider);
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = connString;
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // The property name becomes the parameter name, so new { person_id } binds
                    // @person_id; null values are sent as DBNull.Value.
                    if (parameters != null)
                        foreach (var property in parameters.GetType().GetProperties())
                        {
                            var parameter = command.CreateParameter();
                            parameter.ParameterName = property.Name;
                            parameter.Value = property.GetValue(parameters) ?? DBNull.Value;
                            command.Parameters.Add(parameter);
                        }
                    return work(command);
                }
            }
        }

        private static string TableName(Type type)
        {
            var table = type.GetCustomAttribute<TableAttribute>();
            // For example PersonImage maps to person_image through its Table attribute, while
            // person, which has none, maps to "person".
            return table != null ? table.Name : type.Name.ToLowerInvariant();
        }

        private static T Map<T>(IDataRecord record) where T : new()
        {
            var type = typeof(T);
            // Simple types take only the first column of each row.
            if (IsSimple(type))
                return (T)Convert(record.GetValue(0), type);
            var item = new T();
            for (int i = 0; i < record.FieldCount; i++)
            {
                // Columns with no writable property of that name are skipped, and properties with
                // no column keep their defaults.
                var property = type.GetProperty(record.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                    property.SetValue(item, Convert(record.GetValue(i), property.PropertyType));
            }
            return item;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static object Convert(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return Enum.ToObject(target, System.Convert.ToInt32(value));
            if (target == typeof(string))
                return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value.ToString();
            // This covers widening and narrowing, such as PostgreSQL's bigint count(*) read into
            // int; a value that cannot convert or does not fit throws.
            return System.Convert.ChangeType(value, target);
        }
    }
}
