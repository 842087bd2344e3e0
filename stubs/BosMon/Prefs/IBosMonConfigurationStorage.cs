// Stand-in for the host program's API (configuration storage): only the members the plug-in calls.
namespace BosMon.Prefs
{
    /// <summary>
    /// One section of the host's settings: typed values under string keys and named sub-sections.
    /// Reads without a default throw when the key is missing. Every change is saved at once unless
    /// saving is suspended; ResumeSave saves what was changed meanwhile.
    /// </summary>
    public interface IBosMonConfigurationStorage
    {
        void Write(string key, string value);
        void Write(string key, int value);
        void Write(string key, bool value);

        string ReadString(string key);
        string ReadString(string key, string defaultValue);
        int ReadInteger(string key);
        int ReadInteger(string key, int defaultValue);
        bool ReadBoolean(string key);
        bool ReadBoolean(string key, bool defaultValue);

        bool SectionExists(string name);
        IBosMonConfigurationStorage GetSection(string name);
        IBosMonConfigurationStorage AddSection(string name);
        void RemoveSection(string name);
        void RemoveSection(IBosMonConfigurationStorage section);

        /// <summary>Writes every key and creates every section (marked true) of the template that is still missing, with the template's defaults.</summary>
        void ApplyTemplate(IBosMonConfigurationTemplate template);

        void SuspendSave();
        void ResumeSave();
        void Save();
    }
}
