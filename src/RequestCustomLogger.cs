/*
 * Runs as a Web API message handler that lets the rest of the pipeline answer first and then logs
 * one line for the request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace SELMELIN.Api
{
    /// <summary>Logs each request's method, path and status through log4net.</summary>
    public class RequestCustomLogger : DelegatingHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RequestCustomLogger));

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // If an inner handler throws, the exception passes through this await and no line is
            // logged for that request.
            var response = await base.SendAsync(request, cancellationToken);
            // The logged line carries the query string too, e.g. GET
            // /api/v1/events/detail?event_id=5 200.
            log.Info(request.Method + " " + request.RequestUri.PathAndQuery + " " + (int)response.StatusCode);
            return response;
        }
    }
}
