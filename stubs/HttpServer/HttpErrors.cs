// Stand-in for the host program's API (web server): how an exception ends a request.
using HttpServer.Exceptions;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;

namespace HttpServer
{
    internal static class HttpErrors
    {
        /// <summary>
        /// An HttpException gives its status and sends its message, any other exception gives 500;
        /// nothing is sent when the response has already begun.
        /// </summary>
        public static async Task<HttpStatusCode> RespondAsync(IBosMonHttpListenerContext context, Exception exception, CancellationToken cancellationToken)
        {
            var httpException = exception as HttpException;
            var status = httpException?.StatusCode ?? HttpStatusCode.InternalServerError;
            try
            {
                await context.RespondAsync(status, httpException?.Message ?? string.Empty, "text/plain; charset=utf-8", cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The response has begun, or the connection is gone: the status alone remains.
            }
            return status;
        }

        /// <summary>The WebSocket close code for an exception that ends a WebSocket channel.</summary>
        public static ushort CloseCodeOf(Exception exception)
        {
            if (exception is BadRequestException)
                return (ushort)CloseStatusCode.InvalidData;
            if (exception is ForbiddenException)
                return (ushort)CloseStatusCode.PolicyViolation;
            return (ushort)CloseStatusCode.ServerError;
        }
    }
}
