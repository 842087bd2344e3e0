// Stand-in for the host program's API (POCSAG repetition handling): a handler passes each added
// telegram on through TelegramEvent, except a repeat (same address, function and text) of a
// telegram it passed on less than REPEAT_WINDOW_MS before, by the telegrams' timestamps.
using System;
using System.Collections.Generic;
using BosMon.Data.Telegrams;

namespace DemodWaveBML.RepeatitionHandling
{
    public interface IPocsagRepeatitionHandler
    {
        event TelegramEventHandler TelegramEvent;

        void AddTelegram(PocsagTelegram telegram);
    }

    public static class PocsagRepeatitionmManager
    {
        public const int REPEAT_WINDOW_MS = 10000;

        public static IPocsagRepeatitionHandler CreateHandler()
        {
            return new PocsagRepeatitionHandler(REPEAT_WINDOW_MS * TimeSpan.TicksPerMillisecond);
        }

        private sealed class PocsagRepeatitionHandler : IPocsagRepeatitionHandler
        {
            private readonly long windowTicks;
            private readonly List<PocsagTelegram> passed = new List<PocsagTelegram>();

            public PocsagRepeatitionHandler(long windowTicks)
            {
                this.windowTicks = windowTicks;
            }

            public event TelegramEventHandler TelegramEvent;

            public void AddTelegram(PocsagTelegram telegram)
            {
                lock (passed)
                {
                    passed.RemoveAll(earlier => earlier.Timestamp + windowTicks <= telegram.Timestamp);
                    if (passed.Exists(earlier => earlier.IsRepeatOf(telegram)))
                        return;
                    passed.Add(telegram);
                }
                TelegramEvent?.Invoke(this, new TelegramEventArgs(telegram));
            }
        }
    }
}
