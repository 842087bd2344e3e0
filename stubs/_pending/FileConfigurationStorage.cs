// Stand-in for the host program's settings file, pending: the members of
// _pending/IBosMonConfigurationStorage.cs, kept in memory; the settings model brings the real
// file storage (then this file goes).
using BosMon.Prefs;
using System.Collections.Generic;

namespace BosMon.Host
{
    public partial class FileConfigurationStorage
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly Dictionary<string, FileConfigurationStorage> sections = new Dictionary<string, FileConfigurationStorage>();

        public int ReadInteger(string key, int defaultValue)
        {
            return values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
        }

        public string ReadString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public void Write(string key, int value)
        {
            values[key] = value.ToString();
        }

        public void Write(string key, string value)
        {
            values[key] = value;
        }

        public IBosMonConfigurationStorage GetSection(string name)
        {
            return sections.TryGetValue(name, out FileConfigurationStorage section) ? section : AddSection(name);
        }

        public IBosMonConfigurationStorage AddSection(string name)
        {
            return sections[name] = new FileConfigurationStorage(Path);
        }
    }
}
