/*
 * Returns a fixed version 2.0 reply on the same pingtest route template as version 1.0. The
 * version segment in the URL selects which controller runs.
 */
using System.Web.Http;
using Microsoft.Web.Http;
using System.Web.Http.Description;

namespace SELMELIN.Api.Controllers
{

    //This has no authorization required
    [ApiVersion("2.0")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v{version:apiVersion}/pingtest")]
    public class PingTestV2Controller : ApiController
    {
        public IHttpActionResult Get()
        {
            return Ok("Pong V2");
        }
    }
}
