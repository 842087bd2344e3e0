// Stand-in for the host program's API (telegram grouping): checks a grouping configuration.
namespace DemodWaveBML.TelegramGrouping
{
    public static class TelegramGroupingManager
    {
        public static bool CheckConfiguration(TelegramGroupingConfiguration configuration, out string error)
        {
            error = configuration == null ? "no telegram grouping configuration" : null;
            return error == null;
        }
    }
}
