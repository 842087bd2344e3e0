// Stand-in for the host program's API (configuration storage): only the members the plug-in calls.
namespace BosMon.Prefs
{
    public partial interface IBosMonConfigurationStorage
    {
    }
}
