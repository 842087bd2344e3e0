// Stand-in for the host program's API (range alarm settings): only the members the plug-in calls.
using BosMon.Prefs;
using System;

namespace DemodWaveBML.RangeAlarm
{
    public class RangeAlarmConfiguration : SwitchableConfiguration, ICloneable
    {
        public RangeAlarmConfiguration()
        {
        }

        public RangeAlarmConfiguration(IBosMonConfigurationStorage storage) : base(storage)
        {
        }

        /// <summary>Takes over the other's settings (written at once when a storage is attached).</summary>
        public void Import(RangeAlarmConfiguration other)
        {
            ImportSettings(other);
        }

        /// <summary>A copy without storage.</summary>
        public object Clone()
        {
            var copy = new RangeAlarmConfiguration();
            copy.Import(this);
            return copy;
        }
    }
}
