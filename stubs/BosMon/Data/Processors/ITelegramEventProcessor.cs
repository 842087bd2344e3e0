// Stand-in for the host program's API (event processors): only the members the plug-in calls.
using BosMon.Data.Telegrams;

namespace BosMon.Data.Processors
{
    /// <summary>One of the host's event processors, as IBosMonHost.GetEventProcessor returns it.</summary>
    public interface IEventProcessor
    {
    }

    /// <summary>The host's telegram processor: the registered sources and the telegrams they hand over.</summary>
    public interface ITelegramEventProcessor : IEventProcessor
    {
        ITelegramSourceCollection Sources { get; }

        /// <summary>DateTime ticks of local time, unique and increasing.</summary>
        long GetUniqueTimestamp();

        void ProcessTelegram(ITelegramSource source, ITelegram telegram);
    }
}
