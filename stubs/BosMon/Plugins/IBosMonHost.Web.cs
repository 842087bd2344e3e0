// Stand-in for the host program's API (plug-in contract): the host's web server and accounts.
using BosMon.UserManagement;
using HttpServer;

namespace BosMon.Plugins
{
    public partial interface IBosMonHost
    {
        IBosMonWebServer GetWebServer();

        AccessManager GetAccessManager();
    }
}
