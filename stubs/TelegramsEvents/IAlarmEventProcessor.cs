// Stand-in for the host program's API (alarm plug-in): finds the activities of fired alarms.
namespace TelegramsEvents
{
    public interface IAlarmEventProcessor
    {
        bool TryGetAlarmActivity<T>(int id, out T activity) where T : AlarmEventActivity;
    }
}
