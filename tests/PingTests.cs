using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class PingTests
    {
        [Fact]
        public void VersionsAreToldApart()
        {
            Assert.Equal("\"Pong V1\"", Api.Get("/api/v1/pingtest").Text());
            Assert.Equal("\"Pong V2\"", Api.Get("/api/v2/pingtest").Text());
            Assert.Equal("\"Pong Default\"", Api.Get("/api/PingTest").Text());
        }

        [Fact]
        public void ProtectedResourceRefusesMissingOrBadTokens()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Get("/api/v1/pingtest/protectedresource").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Get("/api/v1/pingtest/protectedresource", "abc.def.ghi").StatusCode);
            var forged = "eyJhbGciOiJIUzI1NiIsInR5cCI6IkpXVCJ9.eyJ1bmlxdWVfbmFtZSI6ImEiLCJwZXJzb25faWQiOiIxIn0.c2lnbmF0dXJlLW5vdC12YWxpZA";
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Get("/api/v1/pingtest/protectedresource", forged).StatusCode);
        }

        [Fact]
        public void SwaggerListsDocumentedActionsOnly()
        {
            var doc = Api.Get("/swagger/docs/v1").Json();
            Assert.Equal("2.0", (string)doc["swagger"]);
            var paths = ((Newtonsoft.Json.Linq.JObject)doc["paths"]).Properties().Select(p => p.Name.ToLower()).ToList();
            Assert.DoesNotContain(paths, p => p.Contains("pingtest") || p.Contains("mobileapp"));
            foreach (var controller in new[] { "mytasks", "profileapi", "scorecards", "spifs" })
                Assert.Contains(paths, p => p.Contains("/" + controller + "/"));
            Assert.Equal(HttpStatusCode.OK, Api.Get("/swagger/ui/index").StatusCode);
        }

        [Fact]
        public void RequestsAreLogged()
        {
            var path = "/api/v2/pingtest?log=" + Api.Unique("");
            Api.Get(path);
            var log = Path.Combine(Api.Root, "src/logs/api.log");
            Assert.Contains(File.ReadAllLines(log), line => line.Contains("GET " + path + " 200"));
        }
    }
}
