using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Keeps the published telegrams newest first, holding at most the count given to the constructor,
/// and hands a user's stored telegrams to a filter until it returns false; all access to the list
/// goes through a lock on the list itself.
/// </summary>
sealed class RequestRouter : IRequestRouter
{
    private readonly int maxCount;
    private readonly LinkedList<ChunkedTelegramPage.TelegramMessage> list = new LinkedList<ChunkedTelegramPage.TelegramMessage>();

    public RequestRouter(int maxCount)
    {
        this.maxCount = maxCount;
    }

    public void Process(ChunkedTelegramPage.TelegramMessage item)
    {
        lock (list)
        {
            list.AddFirst(item);
            while (list.Count > maxCount)
                list.RemoveLast();
        }
    }

    /// <summary>
    /// The number of telegrams held.
    /// </summary>
    public int GetCount()
    {
        lock (list)
            return list.Count;
    }

    /// <summary>
    /// The user's telegrams stamped at or after the given time (in ticks).
    /// </summary>
    public Task SendAsync(string userName, long since, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken)
    {
        ChunkedTelegramPage.TelegramMessage[] matches;
        lock (list)
            matches = list.Where(m => m.Timestamp >= since && ChunkedTelegramPage.UserMatchesUsersOrUsergroups(m.Users, userName)).ToArray();
        return DispatchAsync(matches, options, filter, cancellationToken);
    }

    /// <summary>
    /// The user's newest telegrams, at most the given count.
    /// </summary>
    public Task SendAsync(string userName, int count, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken)
    {
        ChunkedTelegramPage.TelegramMessage[] matches;
        lock (list)
            matches = list.Where(m => ChunkedTelegramPage.UserMatchesUsersOrUsergroups(m.Users, userName)).Take(count).ToArray();
        return DispatchAsync(matches, options, filter, cancellationToken);
    }

    /// <summary>
    /// Hands the telegrams (newest first) to the filter outside the lock: BACKWARD newest first, else
    /// oldest first.
    /// </summary>
    private static async Task DispatchAsync(ChunkedTelegramPage.TelegramMessage[] newestFirst, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken)
    {
        foreach (var item in options == FetchOptions.BACKWARD ? newestFirst : newestFirst.Reverse())
        {
            if (!await filter(item, cancellationToken).ConfigureAwait(false))
                break;
        }
    }
}
