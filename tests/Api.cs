/*
 * Test helpers that reach the service in two ways: over HTTP with an optional bearer token, and
 * straight into PostgreSQL through Npgsql to seed or inspect rows. User ties the two together. It
 * seeds a company, a person with a hashed password and the link between them, then signs in
 * through the login endpoint and keeps the token that later Get and Post calls pass on.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace SELMELIN.Api.Tests
{
    /// <summary>Calls the running program (start.sh) and writes the rows a test needs into its database.</summary>
    public static class Api
    {
        /// <summary>
        /// Each setting comes from its environment variable when that is set, and otherwise from
        /// the local default shown.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("SELMELIN_URL") ?? "http://127.0.0.1:8090";
        public static readonly string Root = Environment.GetEnvironmentVariable("SELMELIN_ROOT") ?? Environment.CurrentDirectory;
        public static readonly string Db = Environment.GetEnvironmentVariable("SELMELIN_DB") ?? "Host=127.0.0.1;Database=selmelin;Username=selmelin;Password=selmelin";
        /// <summary>
        /// One client is shared by every request the tests send.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static HttpResponseMessage Send(HttpMethod method, string path, string token = null, object body = null)
        {
            var request = new HttpRequestMessage(method, Url + path);
            if (token != null) request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            // A string body is sent as is and any other object as its JSON serialization; both are
            // labelled application/json.
            if (body != null) request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Blocks until the response arrives. Error statuses come back as responses rather than
            // exceptions, so tests can assert on them.
            return client.SendAsync(request).Result;
        }

        public static HttpResponseMessage Get(string path, string token = null) { return Send(HttpMethod.Get, path, token); }

        public static HttpResponseMessage Post(string path, object body, string token = null) { return Send(HttpMethod.Post, path, token, body); }

        public static string Text(this HttpResponseMessage response) { return response.Content.ReadAsStringAsync().Result; }

        public static JToken Json(this HttpResponseMessage response) { return JToken.Parse(response.Text()); }

        /// <summary>Runs SQL with @p0, @p1 … parameters and returns the first column of the first row.</summary>
        public static object Sql(string sql, params object[] args)
        {
            using (var connection = new NpgsqlConnection(Db))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    // Argument i binds to @pi, e.g. args[1] to @p1. A null argument is sent as
                    // DBNull, so SQL sees NULL.
                    for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// When the query yields no row, Sql returns null and Convert.ToInt32 turns it into 0.
        /// </summary>
        public static int Id(string sql, params object[] args) { return Convert.ToInt32(Sql(sql, args)); }

        /// <summary>
        /// Appends the first 10 hex digits of a new GUID, e.g. "user" followed by 10 characters.
        /// </summary>
        public static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// Gives the salt, a dollar sign, then the lowercase hex SHA-256 of the salt followed by
        /// the password: 64 hex digits after the dollar.
        /// </summary>
        public static string Hash(string password, string salt)
        {
            using (var sha = SHA256.Create())
                return salt + "$" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password))).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>A company and a person of it who has signed in.</summary>
    public class User
    {
        public const string Password = "secret-1";
        public int CompanyId, PersonId;
        public string CompanyUid, UserName, Token;

        public User() : this(Api.Id("insert into company(uid, name) values (@p0, 'Test company') returning company_id", Api.Unique("c")))
        {
        }

        public User(int companyId)
        {
            CompanyId = companyId;
            CompanyUid = (string)Api.Sql("select uid from company where company_id = @p0", companyId);
            UserName = Api.Unique("user");
            // The email is built in SQL from the same username parameter, so it stays unique as
            // well.
            PersonId = Api.Id("insert into person(username, password_hash, first_name, last_name, email) values (@p0, @p1, 'Ann', 'Tester', @p0 || '@example.com') returning person_id",
                UserName, Api.Hash(Password, "s4lt"));
            Api.Sql("insert into company_person(company_id, person_id) values (@p0, @p1)", companyId, PersonId);
            var response = Api.Post("/api/v1/MobileApp/login", new { username = UserName, password = Password, companyuid = CompanyUid });
            // Token stays null when login fails, and requests sent with it then carry no
            // Authorization header.
            Token = response.IsSuccessStatusCode ? (string)response.Json()["token"] : null;
        }
    }
}
