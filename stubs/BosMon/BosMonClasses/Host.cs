// Stand-in for the host program's API (host services for code that has no host at hand): forwards
// to the host program the plug-ins run in, which sets itself as Current when it starts.
using BosMon.Plugins;
using BosMon.UserManagement;
using BosMon.Utils;

namespace BosMon.BosMonClasses
{
    public static class Host
    {
        public static IBosMonHost Current { get; set; }

        public static void AddMessage(MessageType type, string message)
        {
            Current.AddMessage(type, message);
        }

        public static object GetEventProcessor(string name)
        {
            return Current.GetEventProcessor(name);
        }

        public static AccessManager GetAccessManager()
        {
            return Current.GetAccessManager();
        }
    }
}
