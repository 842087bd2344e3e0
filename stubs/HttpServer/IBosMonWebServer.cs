// Stand-in for the host program's API (web server): the registration members the plug-in calls.
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HttpServer
{
    /// <summary>
    /// Handles one request; returns the status to send when the handler wrote no response, or null
    /// when it did not handle the request.
    /// </summary>
    public delegate Task<HttpStatusCode?> BosMonHttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken);

    /// <summary>
    /// The host's web server. A module name takes the requests whose first path segment is that
    /// name; a path takes the requests for that path and the paths below it ("" takes every
    /// request). The longest registration that covers a request gets it.
    /// </summary>
    public interface IBosMonWebServer
    {
        void RegisterHttpHandler(string moduleName, BosMonHttpRequestEventHandlerAsync handler);

        void UnregisterHttpHandler(string moduleName);

        void Add(string path, BosMonHttpRequestEventHandlerAsync handler);

        void Remove(string path);
    }
}
