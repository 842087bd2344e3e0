// Stand-in for the host program's API (request handlers): base of the parsers that read a
// request's arguments.
using HttpServer;
using HttpServer.Exceptions;
using System.Net;

namespace HttpPages.Handlers
{
    public abstract class ArgumentsParser
    {
        /// <summary>Refuses a request that carries no arguments, neither in its query nor its form.</summary>
        protected void CheckIfGenericArgIsPresentAndSet(IBosMonHttpListenerContext context)
        {
            if (context.Request.QueryString.Count == 0 && context.RequestBody().Length == 0)
                throw new BadRequestException(HttpStatusCode.BadRequest.ToString());
        }
    }
}
