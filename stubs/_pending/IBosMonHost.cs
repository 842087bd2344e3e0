// Stand-in for the host program's API, pending: the IBosMonHost member that Host forwards to and
// the smallest access manager type; the web server area brings the real ones (then this file goes).
namespace BosMon.Plugins
{
    public partial interface IBosMonHost
    {
        BosMon.UserManagement.AccessManager GetAccessManager();
    }
}

