using BosMon.Data.Serialization;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelegramsEvents;

/// <summary>
/// Sends alarm events, and a login's stored alarms on request; filters decide per serializable
/// item whether it is sent, and sends can be cancelled.
/// </summary>
internal interface IChannelSender
{
    Task SendEventAsync(long timestamp, IEnumerable<AlarmEventActivity> activities, IBosMonSerializable content, CancellationToken cancellationToken);

    Task SendAsync(string login, long since, FetchOptions options, SerializableFilter filter, CancellationToken cancellationToken);

    Task SendAsync(string login, int id, FetchOptions options, SerializableFilter filter, CancellationToken cancellationToken);
}
