// Stand-in for the host program's API (alarm plug-in): one fired alarm and the activities its
// actions created for it.
using System.Collections.Generic;

namespace TelegramsEvents
{
    public sealed class AlarmEvent
    {
        private readonly List<AlarmEventActivity> activities = new List<AlarmEventActivity>();

        public AlarmEvent(int id, string alarmName, long timestamp)
        {
            Id = id;
            AlarmName = alarmName;
            Timestamp = timestamp;
        }

        public int Id { get; }

        public string AlarmName { get; }

        /// <summary>UTC time of the alarm in DateTime ticks.</summary>
        public long Timestamp { get; }

        public IReadOnlyList<AlarmEventActivity> Activities
        {
            get { lock (activities) return activities.ToArray(); }
        }

        internal void AddActivity(AlarmEventActivity activity)
        {
            lock (activities)
                activities.Add(activity);
        }
    }
}
