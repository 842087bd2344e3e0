// Stand-in for the host program's API (alarm plug-in): one thing an action does for an alarm; the
// activity joins its alarm event when created, so the alarm plug-in can find it by id.
namespace TelegramsEvents
{
    public class AlarmEventActivity
    {
        public enum STATES
        {
            PENDING,
            ACTED_UPON
        }

        public AlarmEventActivity(int id, int type, AlarmEvent alarmEvent, string description)
        {
            Id = id;
            Type = type;
            Event = alarmEvent;
            Description = description;
            alarmEvent?.AddActivity(this);
        }

        public int Id { get; }

        public int Type { get; }

        public AlarmEvent Event { get; }

        public string Description { get; }

        public STATES State { get; private set; }

        public void SetState(STATES state)
        {
            State = state;
        }
    }
}
