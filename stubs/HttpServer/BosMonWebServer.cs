// Stand-in for the host program's API (web server): routes requests on 127.0.0.1 to the handlers
// the plug-in registered, after Basic authentication against the host's accounts.
using BosMon.UserManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AuthenticationSchemes = WebSocketSharp.Net.AuthenticationSchemes;
using HttpListener = WebSocketSharp.Net.HttpListener;
using HttpListenerContext = WebSocketSharp.Net.HttpListenerContext;
using NetworkCredential = WebSocketSharp.Net.NetworkCredential;

namespace HttpServer
{
    public sealed class BosMonWebServer : IBosMonWebServer
    {
        private readonly HttpServerPlugin plugin;
        private readonly AccessManager accessManager;
        private readonly Dictionary<string, BosMonHttpRequestEventHandlerAsync> paths = new Dictionary<string, BosMonHttpRequestEventHandlerAsync>();
        private readonly Dictionary<string, BosMonHttpRequestEventHandlerAsync> modules = new Dictionary<string, BosMonHttpRequestEventHandlerAsync>();
        private readonly HashSet<BosMonHttpListenerContext> openRequests = new HashSet<BosMonHttpListenerContext>();
        private HttpListener listener;
        private CancellationTokenSource stopping;

        public BosMonWebServer(HttpServerPlugin plugin, AccessManager accessManager)
        {
            this.plugin = plugin;
            this.accessManager = accessManager;
        }

        /// <summary>The port listened on, 0 while stopped.</summary>
        public int Port { get; private set; }

        public void RegisterHttpHandler(string moduleName, BosMonHttpRequestEventHandlerAsync handler)
        {
            lock (paths)
                modules.Add(Normalize(moduleName).TrimEnd('/'), handler);
        }

        public void UnregisterHttpHandler(string moduleName)
        {
            lock (paths)
                modules.Remove(Normalize(moduleName).TrimEnd('/'));
        }

        public void Add(string path, BosMonHttpRequestEventHandlerAsync handler)
        {
            lock (paths)
                paths.Add(Normalize(path), handler);
        }

        public void Remove(string path)
        {
            lock (paths)
                paths.Remove(Normalize(path));
        }

        public void Start(int port)
        {
            if (listener != null)
                throw new InvalidOperationException("The web server is already running.");
            var newListener = new HttpListener();
            newListener.Log.Output = (data, file) => { };
            newListener.Realm = "host";
            newListener.AuthenticationSchemeSelector = request => plugin.IsAuthenticationEnabled ? AuthenticationSchemes.Basic : AuthenticationSchemes.Anonymous;
            newListener.UserCredentialsFinder = identity => FindCredential(identity.Name);
            newListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            newListener.Start();
            listener = newListener;
            stopping = new CancellationTokenSource();
            Port = port;
            var token = stopping.Token;
            Task.Factory.StartNew(() => AcceptRequests(newListener, token), TaskCreationOptions.LongRunning);
        }

        public void Stop()
        {
            if (listener == null)
                return;
            stopping.Cancel();
            listener.Close();
            listener = null;
            Port = 0;
            lock (openRequests)
            {
                foreach (var request in openRequests)
                    request.Abort();
                openRequests.Clear();
            }
        }

        private void AcceptRequests(HttpListener from, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = from.GetContext();
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                Task.Run(() => ServeAsync(context, token));
            }
        }

        private async Task ServeAsync(HttpListenerContext raw, CancellationToken token)
        {
            var path = Normalize(Uri.UnescapeDataString(raw.Request.Url.AbsolutePath));
            var refusal = Authenticate(raw, path, out string username);
            var context = new BosMonHttpListenerContext(raw, username);
            HttpStatusCode? status = refusal;
            lock (openRequests)
                openRequests.Add(context);
            try
            {
                if (refusal == null)
                {
                    var handler = Route(path);
                    if (handler != null)
                        status = await handler(context, token).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                status = await HttpErrors.RespondAsync(context, ex, token).ConfigureAwait(false);
            }
            finally
            {
                lock (openRequests)
                    openRequests.Remove(context);
                await context.FinishAsync(status).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// While authentication is on, the listener refuses a request without an account's valid
        /// Basic credentials with 401, and a path the account may not reach is refused with 403.
        /// While it is off, valid credentials still give the account's name; without them the
        /// request is anonymous (empty name).
        /// </summary>
        private HttpStatusCode? Authenticate(HttpListenerContext raw, string path, out string username)
        {
            username = raw.User?.Identity?.Name;
            if (username != null)
                return accessManager.CheckPath(username, path) == AccessResult.Success ? (HttpStatusCode?)null : HttpStatusCode.Forbidden;
            username = string.Empty;
            var authorization = raw.Request.Headers["Authorization"];
            if (plugin.IsAuthenticationEnabled)
                return HttpStatusCode.Unauthorized;
            if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                    int colon = credentials.IndexOf(':');
                    var account = colon < 0 ? null : FindCredential(credentials.Substring(0, colon));
                    if (account != null && account.Password == credentials.Substring(colon + 1))
                        username = account.Username;
                }
                catch (FormatException)
                {
                }
            }
            return null;
        }

        private NetworkCredential FindCredential(string userName)
        {
            if (!accessManager.Accounts.TryGetValue(userName, out IAccountSettings account))
                return null;
            return new NetworkCredential(account.UserName, account.Password ?? string.Empty);
        }

        private BosMonHttpRequestEventHandlerAsync Route(string path)
        {
            lock (paths)
            {
                // Paths come first, so on equal length a path wins over a module.
                var covering = paths.Concat(modules).Where(r => Covers(r.Key, path)).ToList();
                return covering.Count == 0 ? null : covering.OrderByDescending(r => r.Key.Length).First().Value;
            }
        }

        private static bool Covers(string key, string path)
        {
            return key.Length == 0 || path == key || path.StartsWith(key + "/", StringComparison.Ordinal);
        }

        private static string Normalize(string path)
        {
            return (path ?? throw new ArgumentNullException(nameof(path))).TrimStart('/');
        }
    }
}
