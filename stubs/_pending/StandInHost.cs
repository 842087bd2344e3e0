// Stand-in for the host program itself, pending: the IBosMonHost member of _pending/IBosMonHost.cs;
// the web server area brings the real one (then this file goes).
using BosMon.UserManagement;

namespace BosMon.Host
{
    public partial class StandInHost
    {
        private readonly AccessManager accessManager = new AccessManager();

        public AccessManager GetAccessManager()
        {
            return accessManager;
        }
    }
}
