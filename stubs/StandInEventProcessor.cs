// Stand-in for the host program itself: its one event processor. It keeps the registered telegram
// sources, hands out unique timestamps, and for every telegram a source hands over adds the
// descriptions, writes it with its source to the host's log and raises TelegramEvent (sender: the
// source). It also answers for the alarm plug-in's activities.
using AddTelegramDescriptions;
using BosMon.Data;
using BosMon.Data.Processors;
using BosMon.Data.Telegrams;
using System;
using System.Collections;
using System.Collections.Generic;
using TelegramsEvents;

namespace BosMon.Host
{
    public class StandInEventProcessor : ITelegramEventProcessor, IAlarmEventProcessor
    {
        private readonly Action<string> log;
        private readonly TelegramSourceCollection sources = new TelegramSourceCollection();

        public StandInEventProcessor(Action<string> log)
        {
            this.log = log;
        }

        public event TelegramEventHandler TelegramEvent;

        public ITelegramSourceCollection Sources => sources;

        public long GetUniqueTimestamp()
        {
            return UniqueTimestamp.Next();
        }

        public void ProcessTelegram(ITelegramSource source, ITelegram telegram)
        {
            AddTelegramDescriptionsPlugin.AddDescription(telegram);
            log("telegram from " + source?.SourceName + ": " + telegram);
            TelegramEvent?.Invoke(source, new TelegramEventArgs(telegram));
        }

        public bool TryGetAlarmActivity<T>(int id, out T activity) where T : AlarmEventActivity
        {
            return TelegramsEventsPlugin.GetInstance().TryGetAlarmActivity(id, out activity);
        }
    }

    /// <summary>A list that may be changed while another thread walks a copy of it.</summary>
    public class SourceCollection<T> : IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        public void Add(T source)
        {
            lock (Items)
                Items.Add(source);
        }

        public void Remove(T source)
        {
            lock (Items)
                Items.Remove(source);
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (Items)
                return ((IEnumerable<T>)Items.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class TelegramSourceCollection : SourceCollection<ITelegramSource>, ITelegramSourceCollection
    {
        public bool TryGetValue(int id, out ITelegramSource source)
        {
            lock (Items)
                source = Items.Find(item => item.Id == id);
            return source != null;
        }
    }

    public class MonitoredSourcesManager : IMonitoredSourcesManager
    {
        private readonly MonitoredSourceCollection sources = new MonitoredSourceCollection();

        public IMonitoredSourceCollection Sources => sources;

        private sealed class MonitoredSourceCollection : SourceCollection<IMonitoredSource>, IMonitoredSourceCollection
        {
        }
    }
}
