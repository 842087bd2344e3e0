// Stand-in for the host program's API (configuration helpers): only the members the plug-in calls.
namespace BosMon.Prefs
{
    /// <summary>Writes a value only when a storage is attached (callable as storage.WriteIfNotNull too).</summary>
    public static class BosMonConfigurationTools
    {
        public static void WriteIfNotNull(this IBosMonConfigurationStorage storage, string key, string value)
        {
            if (storage != null)
                storage.Write(key, value);
        }

        public static void WriteIfNotNull(this IBosMonConfigurationStorage storage, string key, int value)
        {
            if (storage != null)
                storage.Write(key, value);
        }

        public static void WriteIfNotNull(this IBosMonConfigurationStorage storage, string key, bool value)
        {
            if (storage != null)
                storage.Write(key, value);
        }
    }
}
