// Stand-in for the host program's API (range alarm dialog): edits the configuration in place.
using DemodWaveBML.Gui;

namespace DemodWaveBML.RangeAlarm
{
    public class RangeAlarmDlg : EnabledSettingDlg
    {
        public RangeAlarmDlg(RangeAlarmConfiguration configuration)
            : base("Range alarm", configuration.Enabled, value => configuration.Enabled = value)
        {
        }
    }
}
