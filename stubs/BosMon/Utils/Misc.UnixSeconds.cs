// Stand-in for the host program's API (BosMon.Utils.Misc, time conversions): Unix seconds.
namespace BosMon.Utils
{
    public static partial class Misc
    {
        public static long ConvertToUnixTimestamp(long ticks, bool utc)
        {
            return ConvertToUnixTimestampMilli(ticks, utc) / 1000;
        }
    }
}
