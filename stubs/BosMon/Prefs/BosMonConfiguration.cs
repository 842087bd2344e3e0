// Stand-in for the host program's API (settings group base class): only the members the plug-in calls.
using BosMon.Exceptions;
using BosMon.Utils;

namespace BosMon.Prefs
{
    /// <summary>
    /// A settings group kept in one storage section. Built on a storage it applies its template and
    /// reads the section (PrepareConfiguration, then ReadConfiguration); a storage attached later
    /// through Storage receives all values (WriteConfiguration).
    /// </summary>
    public abstract class BosMonConfiguration : IBosMonConfigurationTemplate
    {
        private IBosMonConfigurationStorage storage;

        protected BosMonConfiguration()
        {
        }

        protected BosMonConfiguration(IBosMonConfigurationStorage storage)
        {
            if (storage == null)
                throw new BosMonArgumentNullException();
            this.storage = storage;
            storage.ApplyTemplate(this);
            PrepareConfiguration();
            ReadConfiguration();
        }

        public IBosMonConfigurationStorage Storage
        {
            get => storage;
            set
            {
                storage = value;
                if (value != null)
                {
                    value.ApplyTemplate(this);
                    WriteConfiguration();
                }
            }
        }

        protected virtual void PrepareConfiguration() { }

        public virtual void ReadConfiguration() { }

        public virtual void WriteConfiguration() { }

        protected string ReadString(string key, string defaultValue) => storage.ReadString(key, defaultValue);

        protected int ReadInteger(string key) => storage.ReadInteger(key);

        protected void Write(string key, int value) => storage.Write(key, value);

        protected void WriteIfNotNull(string key, string value) => storage.WriteIfNotNull(key, value);

        protected void WriteIfNotNull(string key, int value) => storage.WriteIfNotNull(key, value);

        protected void WriteIfNotNull(string key, bool value) => storage.WriteIfNotNull(key, value);

        protected T[] Merge<T>(T[] first, T[] second) => ArrayEx.Merge(first, second);

        public virtual TKeyVal<bool>[] BoolVariables => null;
        public virtual TKeyVal<int>[] IntVariables => null;
        public virtual TKeyVal<long>[] LongVariables => null;
        public virtual TKeyVal<string>[] StringVariables => null;
        public virtual TKeyVal<bool>[] Sections => null;
    }
}
