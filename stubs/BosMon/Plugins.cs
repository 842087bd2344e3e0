// Stand-in for the host program's API (plug-in contract): only the members the plug-in calls.
using BosMon.Prefs;
using BosMon.Utils;

namespace BosMon.Plugins
{
    public enum PluginType
    {
        CLIENT,
        SERVER
    }

    public interface IBosMonPlugin
    {
        string PluginName { get; }
        string PluginDescription { get; }
        int PluginVersion { get; }
        PluginType PluginType { get; }
        int PluginFlags { get; }
        string[] StartPluginAfter { get; }
        IBosMonHost PluginHost { get; set; }
        IBosMonConfigurationStorage ConfigurationStorage { get; set; }
        void InitializePlugin();
        void StartPlugin();
        void StopPlugin();
    }

    public partial interface IBosMonHost
    {
        void AddMessage(MessageType type, string message);
    }
}
