// Stand-in for the host program's API (BosMon.Utils.Misc, time conversions). Ticks are DateTime
// ticks; utc false means they are of local time.
using System;

namespace BosMon.Utils
{
    public static partial class Misc
    {
        private static readonly long UnixEpochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        public static long ConvertToUnixTimestampMilli(long ticks, bool utc)
        {
            DateTime time = new DateTime(ticks, utc ? DateTimeKind.Utc : DateTimeKind.Local).ToUniversalTime();
            return (time.Ticks - UnixEpochTicks) / TimeSpan.TicksPerMillisecond;
        }

        public static DateTime ConvertFromUnixTimestampMilli(long milliseconds, bool utc)
        {
            DateTime time = new DateTime(UnixEpochTicks + milliseconds * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
            return utc ? time : time.ToLocalTime();
        }
    }
}
