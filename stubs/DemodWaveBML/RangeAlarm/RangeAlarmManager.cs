// Stand-in for the host program's API (range alarm): checks a range alarm configuration and makes
// the handler a source starts and stops with itself.
namespace DemodWaveBML.RangeAlarm
{
    public interface IRangeAlarmHandler
    {
        void Start();
        void Stop();
    }

    public static class RangeAlarmManager
    {
        public static bool CheckConfiguration(RangeAlarmConfiguration configuration, out string error)
        {
            error = configuration == null ? "no range alarm configuration" : null;
            return error == null;
        }

        public static IRangeAlarmHandler CreateHandler(int sourceId, int channel, RangeAlarmConfiguration configuration)
        {
            return new RangeAlarmHandler(sourceId, channel, configuration);
        }

        private sealed class RangeAlarmHandler : IRangeAlarmHandler
        {
            public readonly int SourceId;
            public readonly int Channel;
            public readonly RangeAlarmConfiguration Configuration;
            public bool IsRunning;

            public RangeAlarmHandler(int sourceId, int channel, RangeAlarmConfiguration configuration)
            {
                SourceId = sourceId;
                Channel = channel;
                Configuration = configuration;
            }

            public void Start()
            {
                IsRunning = true;
            }

            public void Stop()
            {
                IsRunning = false;
            }
        }
    }
}
