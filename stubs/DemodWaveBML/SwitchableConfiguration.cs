// Stand-in for the host program's API (processing configurations): the part the range alarm and
// telegram grouping configurations share.
using BosMon.Prefs;

namespace DemodWaveBML
{
    /// <summary>
    /// A processing step's settings, kept in a storage section of their own: read when built on a
    /// section, all written when a section is attached through Storage, each change written at once.
    /// </summary>
    public abstract class SwitchableConfiguration
    {
        private const string KEY_ENABLED = "Enabled";

        private IBosMonConfigurationStorage storage;

        private bool enabled;

        protected SwitchableConfiguration()
        {
        }

        protected SwitchableConfiguration(IBosMonConfigurationStorage storage)
        {
            this.storage = storage;
            enabled = storage.ReadBoolean(KEY_ENABLED, false);
        }

        public IBosMonConfigurationStorage Storage
        {
            get => storage;
            set
            {
                storage = value;
                storage.WriteIfNotNull(KEY_ENABLED, enabled);
            }
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                storage.WriteIfNotNull(KEY_ENABLED, value);
            }
        }

        protected void ImportSettings(SwitchableConfiguration other)
        {
            Enabled = other.Enabled;
        }
    }
}
