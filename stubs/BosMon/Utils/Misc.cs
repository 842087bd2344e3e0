// Stand-in for the host program's API (unique ids): only the members the plug-in calls.
using System;
using System.Text;

namespace BosMon.Utils
{
    public static partial class Misc
    {
        /// <summary>A new random positive id.</summary>
        public static int CreateUID()
        {
            int id;
            do
                id = Guid.NewGuid().GetHashCode() & int.MaxValue;
            while (id == 0);
            return id;
        }

        /// <summary>A positive id that stays the same for the same text (FNV-1a of its UTF-8 bytes).</summary>
        public static int CreateUID(string text)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
                hash = (hash ^ b) * 16777619;
            return (int)(hash & int.MaxValue);
        }
    }
}
