// Stand-in for the host program's API (telegram events).
using System;

namespace BosMon.Data.Telegrams
{
    public delegate void TelegramEventHandler(object sender, TelegramEventArgs e);

    public class TelegramEventArgs : EventArgs
    {
        public TelegramEventArgs(ITelegram telegram)
        {
            Telegram = telegram;
        }

        public ITelegram Telegram { get; }
    }
}
