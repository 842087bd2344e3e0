/*
 * Keeps a bounded, newest-first history of sent alarm events and replays the matching entries to a
 * filter supplied by the caller. SendEventAsync puts each event at the front and trims the oldest
 * entries beyond the limit. Each SendAsync overload selects entries by address, plus either a
 * minimum timestamp or a count. It copies them while holding the lock on _list, then hands them to
 * Dispatch outside the lock, so the awaited filter calls never run while the lock is held.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BosMon.Data.Serialization;
using TelegramsEvents;

sealed class AlarmEventHistory : IChannelSender
{
    private sealed class HistoryEntry
    {
        public readonly IEnumerable<AlarmEventActivity> events;
        public readonly IBosMonSerializable content;
        public readonly long timestamp;

        public HistoryEntry(long timestamp, IEnumerable<AlarmEventActivity> events, IBosMonSerializable content)
        {
            this.timestamp = timestamp;
            this.events = events;
            this.content = content;
        }
    }

    /// <summary>
    /// Upper bound on stored entries; with 0 or less, each new entry is removed again right after
    /// it is added.
    /// </summary>
    private int _maxCount;
    private LinkedList<HistoryEntry> _list = new LinkedList<HistoryEntry>();

    public async Task SendEventAsync(long now, IEnumerable<AlarmEventActivity> activities, IBosMonSerializable content, CancellationToken cancel)
    {
        lock (this._list)
        {
            // New entries go to the front, so the list runs newest to oldest and trimming from the
            // end drops the oldest. E.g. with a limit of 2 and entries 20,10, adding 30 gives
            // 30,20,10 and then 30,20.
            this._list.AddFirst(new HistoryEntry(now, activities, content));
            while (this._list.Count > this._maxCount)
                this._list.RemoveLast();
        }
    }

    public AlarmEventHistory(int maxCount)
    {
        _maxCount = maxCount;
    }

    public int GetCount()
    {
        lock (this._list)
            return this._list.Count;
    }

    public async Task SendAsync(string address, long time, FetchOptions options, SerializableFilter filter, CancellationToken cancel)
    {
        LinkedList<HistoryEntry> temp = new LinkedList<HistoryEntry>();
        lock (this._list)
        {
            // Stops at the first entry older than time, which relies on entries being added with
            // non-decreasing timestamps. E.g. stored 30,20,10 with time 15 visits 30 and 20, then
            // stops at 10.
            for (LinkedListNode<HistoryEntry> item = this._list.First;
                item != null && item.Value.timestamp >= time;
                item = item.Next)
            {
                if (CheckAddress(address, item.Value.events))
                    temp.AddLast(item.Value);
            }
        }

        await this.Dispatch(temp, options, filter, cancel).ConfigureAwait(false);
    }

    public async Task SendAsync(string address, int count, FetchOptions options, SerializableFilter filter, CancellationToken cancel)
    {
        LinkedList<HistoryEntry> temp = new LinkedList<HistoryEntry>();
        lock (this._list)
        {
            // Collects at most count matching entries, newest first; a count of 0 or less yields
            // none.
            for (LinkedListNode<HistoryEntry> item = this._list.First;
                item != null && temp.Count < count;
                item = item.Next)
            {
                if (CheckAddress(address, item.Value.events))
                {
                    temp.AddLast(item.Value);
                }
            }
        }

        await this.Dispatch(temp, options, filter, cancel).ConfigureAwait(false);
    }

    private async Task Dispatch(LinkedList<HistoryEntry> items, FetchOptions options, SerializableFilter filter, CancellationToken cancel)
    {
        // With default options the entries are walked from the back, i.e. oldest first; any other
        // value replays them newest first.
        if (options == default(FetchOptions))
        {
            for (LinkedListNode<HistoryEntry> item = items.Last;
                item != null;
                item = item.Previous)
            {
                await filter(item.Value.content, cancel).ConfigureAwait(false);
            }
        }
        else
        {
            for (LinkedListNode<HistoryEntry> item = items.First;
                item != null;
                item = item.Next)
            {
                await filter(item.Value.content, cancel).ConfigureAwait(false);
            }
        }
    }

    private bool CheckAddress(string address, IEnumerable<AlarmEventActivity> activities)
    {
        // An entry matches when one of its text activities equals the address, ignoring case. An
        // empty address also matches a text activity of "*", and a null address matches nothing.
        if (activities == null || address == null)
            return false;
        foreach (AlarmEventActivity activity in activities)
        {
            TextAlarmActivity text = activity as TextAlarmActivity;
            if (text == null)
                continue;
            if (text.GetText().Equals(address, System.StringComparison.OrdinalIgnoreCase))
                return true;
            if (address.Length == 0 && text.GetText().Equals("*", System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}
