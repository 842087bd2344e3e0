// Stand-in for the host program's API (telegram grouping settings): only the members the plug-in calls.
using BosMon.Prefs;

namespace DemodWaveBML.TelegramGrouping
{
    public class TelegramGroupingConfiguration : SwitchableConfiguration
    {
        public TelegramGroupingConfiguration()
        {
        }

        public TelegramGroupingConfiguration(IBosMonConfigurationStorage storage) : base(storage)
        {
        }

        /// <summary>Takes over the other's settings (written at once when a storage is attached).</summary>
        public void Import(TelegramGroupingConfiguration other)
        {
            ImportSettings(other);
        }
    }
}
