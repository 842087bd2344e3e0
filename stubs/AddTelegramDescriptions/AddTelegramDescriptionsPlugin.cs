// Stand-in for the host program's description plug-in: gives a telegram its two text extensions,
// a long description (one part per line) and a short one (one line).
using BosMon.Data.Telegrams;

namespace AddTelegramDescriptions
{
    public static class AddTelegramDescriptionsPlugin
    {
        public static int TelegramDescriptionIndex => 0;

        public static int TelegramShortDescriptionIndex => 1;

        public static void AddDescription(ITelegram telegram)
        {
            if (!(telegram is Telegram described))
                return;
            described.SetExtension(TelegramShortDescriptionIndex, described.Describe(" "));
            described.SetExtension(TelegramDescriptionIndex, described.Describe("\n"));
        }
    }
}
