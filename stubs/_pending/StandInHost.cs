// Stand-in for the host program itself, pending: the IBosMonHost members of _pending/IBosMonHost.cs;
// the web server and telegram areas bring the real ones (then this file goes).
using BosMon.UserManagement;
using TelegramsEvents;

namespace BosMon.Host
{
    public partial class StandInHost
    {
        private readonly AccessManager accessManager = new AccessManager();

        public object GetEventProcessor(string name)
        {
            return TelegramsEventsPlugin.GetInstance();
        }

        public AccessManager GetAccessManager()
        {
            return accessManager;
        }
    }
}
