/*
 * Contract for an HTTP module exposing AbsoulutePaths and ModuleName and handling a request
 * asynchronously, with an optional status code as its result.
 */
using HttpServer;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

internal interface IHttpModule
{
    string[] AbsoulutePaths
    {
        get;
    }

    string ModuleName
    {
        get;
    }
    Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken);
}
