// Stand-in for the host program's API, pending: the IBosMonHost members that Host forwards to and
// the smallest access manager type; the web server and telegram areas bring the real ones (then
// this file goes, and Host's return types follow theirs).
namespace BosMon.Plugins
{
    public partial interface IBosMonHost
    {
        object GetEventProcessor(string name);
        BosMon.UserManagement.AccessManager GetAccessManager();
    }
}

namespace BosMon.UserManagement
{
    public class AccessManager
    {
    }
}
