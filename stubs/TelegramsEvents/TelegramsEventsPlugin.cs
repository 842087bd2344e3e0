// Stand-in for the host program's API (alarm plug-in): holds the alarms with their actions (kept in
// the storage the host gives it, each action loaded through the provider that made it), fires an
// alarm by running its actions, and finds the activities of fired alarms.
using BosMon.Prefs;
using System;
using System.Collections.Generic;
using TelegramsEvents.Actions;
using TelegramsEvents.Prefs;

namespace TelegramsEvents
{
    public sealed class TelegramsEventsPlugin : IAlarmEventProcessor
    {
        private const int KeptEvents = 1000;

        private static TelegramsEventsPlugin instance;

        private readonly IBosMonConfigurationStorage storage;
        private readonly List<AlarmDefinition> alarms = new List<AlarmDefinition>();
        private readonly LinkedList<AlarmEvent> events = new LinkedList<AlarmEvent>();
        private readonly List<IActionProvider> providers = new List<IActionProvider>();
        private int lastEventId;

        /// <param name="storage">Where the alarms and their actions are kept; null keeps them in memory only.</param>
        public TelegramsEventsPlugin(IBosMonConfigurationStorage storage)
        {
            this.storage = storage;
            if (storage != null)
            {
                int count = storage.ReadInteger("AlarmCount", 0);
                for (int index = 0; index < count; ++index)
                    alarms.Add(new AlarmDefinition(storage.GetSection("Alarm" + index)));
            }
            instance = this;
        }

        /// <summary>The alarm plug-in the host loaded last; one that keeps nothing if the host loaded none.</summary>
        public static TelegramsEventsPlugin GetInstance()
        {
            return instance ?? new TelegramsEventsPlugin(null);
        }

        public IReadOnlyList<IAlarmSettings> AlarmSettings
        {
            get { lock (alarms) return alarms.ToArray(); }
        }

        /// <summary>The action kinds offered now, which the host's user can add to an alarm.</summary>
        public IReadOnlyList<IActionProvider> ActionProviders
        {
            get { lock (alarms) return providers.ToArray(); }
        }

        public IAlarmSettings AddAlarm(string name)
        {
            lock (alarms)
            {
                IBosMonConfigurationStorage section = null;
                if (storage != null)
                {
                    section = storage.AddSection("Alarm" + alarms.Count);
                    section.Write("Name", name);
                    storage.Write("AlarmCount", alarms.Count + 1);
                }
                var alarm = new AlarmDefinition(name, section);
                alarms.Add(alarm);
                return alarm;
            }
        }

        /// <summary>Offers the provider's action kind and loads the stored actions it made.</summary>
        public void RegisterActionProvider(IActionProvider provider)
        {
            lock (alarms)
            {
                providers.Add(provider);
                foreach (AlarmDefinition alarm in alarms)
                    alarm.Load(provider);
            }
        }

        /// <summary>Takes the provider's actions out of the alarms; stored ones load again on the next registration.</summary>
        public void UnregisterActionProvider(IActionProvider provider)
        {
            lock (alarms)
            {
                providers.Remove(provider);
                foreach (AlarmDefinition alarm in alarms)
                    alarm.Drop(provider);
            }
        }

        /// <summary>Adds a new action made by the provider to the alarm.</summary>
        public IActionSettings AddAction(IAlarmSettings alarm, IActionProvider provider)
        {
            lock (alarms)
            {
                int id = 0;
                foreach (AlarmDefinition each in alarms)
                    id = Math.Max(id, each.GetLastActionId());
                return ((AlarmDefinition)alarm).Add(provider, id + 1);
            }
        }

        /// <summary>Fires the alarm: each of its actions runs with the new event and the additional data (content, variables, ...).</summary>
        public AlarmEvent Fire(IAlarmSettings alarm, string triggerName, params object[] additionalData)
        {
            AlarmEvent alarmEvent;
            lock (events)
            {
                alarmEvent = new AlarmEvent(++lastEventId, alarm.Name, DateTime.UtcNow.Ticks);
                events.AddFirst(alarmEvent);
                while (events.Count > KeptEvents)
                    events.RemoveLast();
            }
            var eventArgs = new AlarmEventArgs(additionalData);
            foreach (IActionSettings action in alarm.ActionSettings)
                action.ExecuteAction(alarmEvent, triggerName, eventArgs);
            return alarmEvent;
        }

        public bool TryGetAlarmActivity<T>(int id, out T activity) where T : AlarmEventActivity
        {
            lock (events)
            {
                foreach (AlarmEvent alarmEvent in events)
                {
                    foreach (AlarmEventActivity each in alarmEvent.Activities)
                    {
                        if (each.Id == id && each is T found)
                        {
                            activity = found;
                            return true;
                        }
                    }
                }
            }
            activity = null;
            return false;
        }
    }
}
