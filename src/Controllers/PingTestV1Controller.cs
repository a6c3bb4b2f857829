/*
 * Returns fixed text replies for API version 1.0. The pingtest route is open, while
 * protectedresource runs JWTAuthenticationFilter first, so a reply from it shows a token was
 * accepted.
 */
using System.Web.Http;
using Microsoft.Web.Http;
using System.Web.Http.Description;

namespace SELMELIN.Api.Controllers
{
    [ApiVersion("1.0")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class PingTestV1Controller : ApiController
    {
        [Route("api/v{version:apiVersion}/pingtest")]
        public IHttpActionResult Get()
        {
            return Ok("Pong V1");
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/pingtest/protectedresource")]
        public IHttpActionResult ProtectedResource()
        {
            return Ok("Protected V1");
        }
    }
}
