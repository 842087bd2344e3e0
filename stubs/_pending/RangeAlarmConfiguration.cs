// Stand-in for the host program's API, pending: the smallest RangeAlarmConfiguration the range alarm
// stand-ins need; the settings model brings the real one (then this file goes).
namespace DemodWaveBML.RangeAlarm
{
    public class RangeAlarmConfiguration
    {
        public bool Enabled { get; set; }
    }
}
