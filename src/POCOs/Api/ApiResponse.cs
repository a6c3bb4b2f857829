/*
 * Envelope for API results: a success flag, a message, a typed payload and an HTTP status.
 */
using System.Net;

namespace SELMELIN.POCOs.Api
{
    public class ApiResponse<T>
    {
        public bool success { get; set; }
        public string Message { get; set; }
        public T Result { get; set; }
        public HttpStatusCode StatusCode { get; set; }
    }
}
