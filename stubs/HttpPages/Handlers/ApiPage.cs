// Stand-in for the host program's API (API pages): a page registered under paths that answers GET.
using HttpServer;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HttpPages.Handlers
{
    public abstract class ApiPage
    {
        private IBosMonWebServer webServer;
        private string[] paths;

        public abstract Task<HttpStatusCode?> HandleGet(IBosMonHttpListenerContext context, CancellationToken cancellationToken);

        /// <summary>GET goes to HandleGet; any other method gets 405.</summary>
        public Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            if (context.Request.HttpMethod == "GET")
                return HandleGet(context, cancellationToken);
            return Task.FromResult<HttpStatusCode?>(HttpStatusCode.MethodNotAllowed);
        }

        public void Register(IBosMonWebServer server, params string[] registeredPaths)
        {
            foreach (var path in registeredPaths)
                server.Add(path, HttpRequestEventHandlerAsync);
            webServer = server;
            paths = registeredPaths;
        }

        public void Unregister()
        {
            if (webServer == null)
                return;
            foreach (var path in paths)
                webServer.Remove(path);
            webServer = null;
        }
    }
}
