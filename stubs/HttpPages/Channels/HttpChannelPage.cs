// Stand-in for the host program's API (channel pages): registration under paths and the dispatch
// of a request by its method.
using HttpServer;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HttpPages.Channels
{
    public abstract class HttpChannelPage
    {
        private readonly string[] paths;
        private IBosMonWebServer webServer;

        protected HttpChannelPage(string[] paths)
        {
            this.paths = paths ?? throw new ArgumentNullException(nameof(paths));
        }

        public void RegisterHttpHandler(IBosMonWebServer server)
        {
            foreach (var path in paths)
                server.Add(path, HttpRequestEventHandlerAsync);
            webServer = server;
        }

        public virtual void UnregisterHttpHandler()
        {
            if (webServer == null)
                return;
            foreach (var path in paths)
                webServer.Remove(path);
            webServer = null;
        }

        /// <summary>
        /// GET, POST and WebSocket requests go to the page; any other method gets 405. An exception
        /// ends the request with its status (BadRequestException 400 with its message,
        /// ForbiddenException 403, any other 500).
        /// </summary>
        public async Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            try
            {
                if (context.IsWebSocketRequest)
                    return await HandleWebSocketAsync(context, cancellationToken).ConfigureAwait(false);
                switch (context.Request.HttpMethod)
                {
                    case "GET":
                        return await HandleGetAsync(context, cancellationToken).ConfigureAwait(false);
                    case "POST":
                        return await HandlePostAsync(context, cancellationToken).ConfigureAwait(false);
                    default:
                        return HttpStatusCode.MethodNotAllowed;
                }
            }
            catch (Exception ex)
            {
                return await HttpErrors.RespondAsync(context, ex, cancellationToken).ConfigureAwait(false);
            }
        }

        protected abstract Task<HttpStatusCode?> HandleGetAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken);

        protected virtual Task<HttpStatusCode?> HandlePostAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult<HttpStatusCode?>(HttpStatusCode.MethodNotAllowed);
        }

        protected abstract Task<HttpStatusCode?> HandleWebSocketAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken);

        /// <summary>Ends an accepted WebSocket with the close code of the exception that ended it.</summary>
        protected static Task CloseWebSocketAsync(IBosMonHttpListenerContext context, Exception exception)
        {
            return context.CloseWebSocketAsync(HttpErrors.CloseCodeOf(exception), exception.Message);
        }
    }
}
