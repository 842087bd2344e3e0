// Stand-in for the host program itself: the host's one event processor also answers for the
// alarm plug-in's activities.
using TelegramsEvents;

namespace BosMon.Host
{
    public partial class StandInEventProcessor : IAlarmEventProcessor
    {
        public bool TryGetAlarmActivity<T>(int id, out T activity) where T : AlarmEventActivity
        {
            return TelegramsEventsPlugin.GetInstance().TryGetAlarmActivity(id, out activity);
        }
    }
}
