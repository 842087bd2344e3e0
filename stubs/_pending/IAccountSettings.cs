// Stand-in for the host program's API (user management), pending: the smallest part AccountEntry
// needs; the web server stand-in owns this type and replaces this file at merge.
namespace BosMon.UserManagement
{
    public interface IAccountSettings
    {
        int Id { get; }
        string UserName { get; }
    }
}
