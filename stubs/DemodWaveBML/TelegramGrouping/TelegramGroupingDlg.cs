// Stand-in for the host program's API (telegram grouping dialog): edits the configuration in place.
using DemodWaveBML.Gui;

namespace DemodWaveBML.TelegramGrouping
{
    public class TelegramGroupingDlg : EnabledSettingDlg
    {
        public TelegramGroupingDlg(TelegramGroupingConfiguration configuration)
            : base("Telegram grouping", configuration.Enabled, value => configuration.Enabled = value)
        {
        }
    }
}
