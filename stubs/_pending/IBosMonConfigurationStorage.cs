// Stand-in for the host program's API, pending: the storage members the alarm plug-in stand-in
// uses, with the signatures the plug-in's code calls them with; the settings model brings the real
// storage (then this file goes).
namespace BosMon.Prefs
{
    public partial interface IBosMonConfigurationStorage
    {
        int ReadInteger(string key, int defaultValue);
        string ReadString(string key, string defaultValue);
        void Write(string key, int value);
        void Write(string key, string value);
        IBosMonConfigurationStorage GetSection(string name);
        IBosMonConfigurationStorage AddSection(string name);
    }
}
