// Stand-in for the host program itself: the input providers that plug-ins register, from which
// the host's user creates, edits and deletes telegram sources.
using BosMon.Data;
using System.Collections.Generic;

namespace BosMon.Plugins
{
    public partial interface IBosMonHost
    {
        void RegisterInputProvider(ITelegramInputProvider provider);

        void UnregisterInputProvider(ITelegramInputProvider provider);
    }
}

namespace BosMon.Host
{
    public partial class StandInHost
    {
        public readonly List<ITelegramInputProvider> InputProviders = new List<ITelegramInputProvider>();

        public void RegisterInputProvider(ITelegramInputProvider provider)
        {
            InputProviders.Add(provider);
        }

        public void UnregisterInputProvider(ITelegramInputProvider provider)
        {
            InputProviders.Remove(provider);
        }
    }
}
