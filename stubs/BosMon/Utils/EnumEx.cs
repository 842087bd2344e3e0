// Stand-in for the host program's API (enum helpers): only the members the plug-in calls.
using System;

namespace BosMon.Utils
{
    public static class EnumEx
    {
        /// <summary>Parses a name or a number (case ignored); false, with the default value, unless it names a defined value.</summary>
        public static bool TryParse<T>(string text, out T value) where T : struct
        {
            if (Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value))
                return true;
            value = default(T);
            return false;
        }
    }
}
