// Stand-in for the host program itself: its accounts and its web server on 127.0.0.1.
using BosMon.UserManagement;
using HttpServer;

namespace BosMon.Host
{
    public partial class StandInHost
    {
        private readonly AccessManager accessManager = new AccessManager();
        private readonly HttpServerPlugin webServerPlugin;

        public StandInHost()
        {
            BosMon.Plugins.BosMonClasses.Host = this;
            webServerPlugin = new HttpServerPlugin(accessManager);
        }

        public HttpServerPlugin WebServerPlugin => webServerPlugin;

        public AccessManager GetAccessManager() => accessManager;

        public IBosMonWebServer GetWebServer() => webServerPlugin.WebServer;

        public void StartWebServer(int port) => webServerPlugin.WebServer.Start(port);

        public void StopWebServer() => webServerPlugin.WebServer.Stop();
    }
}
