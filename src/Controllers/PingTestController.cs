/*
 * Returns a fixed text reply as a simple reachability check, and keeps it out of API description
 * output.
 */
using System.Web.Http;
using System.Web.Http.Description;

namespace SELMELIN.Api.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class PingTestController : ApiController
    {
        public IHttpActionResult Get()
        {
            return Ok("Pong Default");
        }
    }
}
