// Stand-in for the host program's API (the host's web server plug-in): its settings and its server.
using BosMon.UserManagement;

namespace HttpServer
{
    public sealed class HttpServerPlugin
    {
        private static HttpServerPlugin instance;

        public HttpServerPlugin(AccessManager accessManager)
        {
            WebServer = new BosMonWebServer(this, accessManager);
            instance = this;
        }

        /// <summary>The host's web server plug-in (the one created last).</summary>
        public static HttpServerPlugin GetInstance()
        {
            return instance;
        }

        /// <summary>On: every request needs an account's Basic credentials and may reach only the account's paths.</summary>
        public bool IsAuthenticationEnabled { get; set; } = true;

        public BosMonWebServer WebServer { get; }
    }
}
