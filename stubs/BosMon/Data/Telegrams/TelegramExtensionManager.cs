// Stand-in for the host program's API (telegram extensions): the named extra values a telegram
// can carry, by index. The host's description plug-in owns the first two.
using System;

namespace BosMon.Data.Telegrams
{
    public interface ITelegramExtensionManager
    {
        bool TryGetExtIndex(string name, out int index);
    }

    public sealed class TelegramExtensionManager : ITelegramExtensionManager
    {
        private static readonly string[] Names = { "description", "shortdescription" };
        private static readonly TelegramExtensionManager Instance = new TelegramExtensionManager();

        public static int ExtCount => Names.Length;

        public static ITelegramExtensionManager GetInstance()
        {
            return Instance;
        }

        public bool TryGetExtIndex(string name, out int index)
        {
            index = Array.IndexOf(Names, name);
            return index >= 0;
        }

        internal static string GetExtName(int index)
        {
            return Names[index];
        }
    }
}
