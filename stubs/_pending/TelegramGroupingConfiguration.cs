// Stand-in for the host program's API, pending: the smallest TelegramGroupingConfiguration the
// grouping stand-ins need; the settings model brings the real one (then this file goes).
namespace DemodWaveBML.TelegramGrouping
{
    public class TelegramGroupingConfiguration
    {
        public bool Enabled { get; set; }
    }
}
