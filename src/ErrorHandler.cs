/*
 * Writes one log4net error line in the form "source: message (detail)".
 */
using log4net;

namespace SELMELIN.Api
{
    public static class ErrorHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ErrorHandler));

        public static void ErrorLog(string message, string source, string detail)
        {
            // Null arguments concatenate as empty text.
            log.Error(source + ": " + message + " (" + detail + ")");
        }
    }
}
