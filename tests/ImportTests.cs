/*
 * Drives the scorecard and spif import endpoints over HTTP and then reads the staging and value
 * tables through SQL to confirm what each call stored. A staged import runs in three steps.
 * Prestage hands out a token, beginimport loads rows under that token, and completeimport rewrites
 * the rows it names. The batch importvalues endpoints write straight to the value tables. Spif
 * endpoints wrap their answer in an envelope with Result, StatusCode, success and Message fields.
 * Scorecard endpoints answer bare values or plain objects.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Static, so one user is created for the class and its token is shared by every test,
        /// rather than each test getting a fresh user.
        /// </summary>
        static readonly string Token = new User().Token;

        /// <summary>
        /// Sends a PUT to /api/v1/ plus the path under the shared token. A null body becomes an
        /// empty string so a body is still sent, and the reply is read as JSON.
        /// </summary>
        static JToken Put(string path, object body = null) { return Api.Send(HttpMethod.Put, "/api/v1/" + path, Token, body ?? "").Json(); }

        /// <summary>
        /// Builds one scorecard row whose property names become the JSON keys. Store and period are
        /// fixed, so rows differ only by KPI code and value. Pass a null token for the unstaged
        /// importvalues call.
        /// </summary>
        static object Score(object token, string kpi, decimal value) { return new { token, kpi_code = kpi, store_code = "S1", period = "2026-11-01", value }; }

        /// <summary>
        /// Builds one spif row the same way, with the employee and period fixed.
        /// </summary>
        static object Spif(object token, string code, decimal amount) { return new { token, spif_code = code, employee_code = "E1", period = "2026-11-01", amount }; }

        [Fact]
        public void ScorecardPrestageGivesATokenWithItsTime()
        {
            var answer = Put("scorecards/importvaluesprestage");
            // The token must appear exactly once in scorecard_import_token. The cast is needed
            // because the token arrives as a string.
            Assert.Equal(1, Api.Id("select count(*) from scorecard_import_token where token = @p0::uuid", (string)answer["token"]));
            Assert.NotNull((string)answer["time"]);
        }

        [Fact]
        public void ScorecardStagedBatchIsCompletedWithTheValuesGiven()
        {
            var token = (string)Put("scorecards/importvaluesprestage")["token"];
            string k1 = Api.Unique("k"), k2 = Api.Unique("k");
            // Begins the batch with k1 = 5 and k2 = 7 under the token.
            Assert.True((bool)Put("scorecards/beginimport", new[] { Score(token, k1, 5), Score(token, k2, 7) }));
            // Completion names only k1, so k1 becomes 9.5 and k2 keeps its begun value of 7.
            Assert.True((bool)Put("scorecards/completeimport", new[] { Score(token, k1, 9.5m) }));
            Assert.Equal(9.5m, Api.Sql("select value from scorecard_import_stage where kpi_code = @p0", k1));
            Assert.Equal(7m, Api.Sql("select value from scorecard_import_stage where kpi_code = @p0", k2));
            // A further completion under the same token, naming a KPI that was never begun, is
            // answered with false.
            Assert.False((bool)Put("scorecards/completeimport", new[] { Score(token, Api.Unique("k"), 1) }));
        }

        [Fact]
        public void ScorecardBatchImportCountsNewAndReplacedValues()
        {
            string k1 = Api.Unique("k"), k2 = Api.Unique("k");
            // Both KPIs are new, so the first import reports 2 inserted.
            var first = Put("scorecards/importvalues", new[] { Score(null, k1, 1), Score(null, k2, 2) });
            Assert.Equal(2, (int)first["inserted"]);
            // Sending k1 again counts as 1 updated and 0 inserted, and the stored value is
            // replaced with 3.
            var second = Put("scorecards/importvalues", new[] { Score(null, k1, 3) });
            Assert.Equal(1, (int)second["updated"]);
            Assert.Equal(0, (int)second["inserted"]);
            Assert.Equal(3m, Api.Sql("select value from scorecard_value where kpi_code = @p0", k1));
        }

        [Fact]
        public void ImportsNeedASignedInCaller()
        {
            // With no token, both importvalues paths answer 401, even though an empty array is
            // sent as the body.
            foreach (var path in new[] { "scorecards/importvalues", "spifs/importvalues" })
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Put, "/api/v1/" + path, null, new object[0]).StatusCode);
        }

        [Fact]
        public void EmptyBatchesImportNothing()
        {
            // The two endpoints report an empty batch differently. Scorecards answer success
            // false, while spifs answer success true with a false Result.
            Assert.False((bool)Put("scorecards/importvalues", new object[0])["success"]);
            var spif = Put("spifs/importvalues", new object[0]);
            Assert.True((bool)spif["success"]);
            Assert.False((bool)spif["Result"]);
        }

        [Fact]
        public void SpifStagedBatchIsCompletedWithTheAmountsGiven()
        {
            var pre = Put("spifs/importvaluesprestage");
            // The prestage token sits under Result in the envelope, next to a StatusCode of 200.
            Assert.Equal(200, (int)pre["StatusCode"]);
            var token = (string)pre["Result"]["token"];
            var code = Api.Unique("p");
            // Begins with 50 and completes with 75, so the staged amount for the code ends at 75.
            Assert.True((bool)Put("spifs/beginimport", new[] { Spif(token, code, 50) })["Result"]);
            Assert.True((bool)Put("spifs/completeimport", new[] { Spif(token, code, 75) })["Result"]);
            Assert.Equal(75m, Api.Sql("select amount from spif_import_stage where spif_code = @p0", code));
        }

        [Fact]
        public void SpifBatchImportUpsertsTheAmounts()
        {
            var code = Api.Unique("p");
            // Two imports for the same code leave the amount at 30, the second value, so the
            // second import replaces the first rather than adding to it.
            Assert.True((bool)Put("spifs/importvalues", new[] { Spif(null, code, 20) })["Result"]);
            Assert.True((bool)Put("spifs/importvalues", new[] { Spif(null, code, 30) })["Result"]);
            Assert.Equal(30m, Api.Sql("select amount from spif_value where spif_code = @p0", code));
        }

        [Fact]
        public void SpifFailureAnswersTheError()
        {
            // The fixed token is not one that prestage handed out in this test. The envelope
            // reports the failure with success false, StatusCode 500 and a database message
            // mentioning a foreign key.
            var answer = Put("spifs/beginimport", new[] { Spif("00000000-0000-0000-0000-000000000001", Api.Unique("p"), 1) });
            Assert.False((bool)answer["success"]);
            Assert.Equal(500, (int)answer["StatusCode"]);
            Assert.Contains("foreign key", (string)answer["Message"]);
        }
    }
}
