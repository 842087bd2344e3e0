// Stand-in for the host program's API (the host's static access point), pending: the smallest part
// AccountEntry needs; the web server stand-in owns this type and replaces this file at merge.
using BosMon.UserManagement;

namespace BosMon.BosMonClasses
{
    public static class Host
    {
        private static readonly AccessManager accessManager = new AccessManager();

        public static AccessManager GetAccessManager() => accessManager;
    }
}
