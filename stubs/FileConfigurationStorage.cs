// Stand-in for the host program's configuration storage: the plug-in's settings kept in one file.
using BosMon.Prefs;

namespace BosMon.Host
{
    public partial class FileConfigurationStorage : IBosMonConfigurationStorage
    {
        public readonly string Path;

        public FileConfigurationStorage(string path)
        {
            Path = path;
        }
    }
}
