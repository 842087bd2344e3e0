// Stand-in for the host program's API: the host's one source of unique telegram timestamps.
using System;

namespace BosMon.Data
{
    /// <summary>DateTime ticks of local time, each one greater than the one before.</summary>
    internal static class UniqueTimestamp
    {
        private static readonly object Lock = new object();
        private static long last;

        public static long Next()
        {
            lock (Lock)
            {
                long now = DateTime.Now.Ticks;
                last = now > last ? now : last + 1;
                return last;
            }
        }
    }
}
