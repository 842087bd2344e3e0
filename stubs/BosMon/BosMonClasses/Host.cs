// Stand-in for the host program's API: the running host's members, reached without a plug-in
// object (they act on BosMon.Plugins.BosMonClasses.Host).
using BosMon.UserManagement;
using BosMon.Utils;
using System;

namespace BosMon.BosMonClasses
{
    public static class Host
    {
        private static BosMon.Plugins.IBosMonHost Current =>
            BosMon.Plugins.BosMonClasses.Host ?? throw new InvalidOperationException("No host program is running.");

        public static AccessManager GetAccessManager() => Current.GetAccessManager();

        public static object GetEventProcessor(string name) => Current.GetEventProcessor(name);

        public static void AddMessage(MessageType type, string message) => Current.AddMessage(type, message);
    }
}
