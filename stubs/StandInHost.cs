// Stand-in for the host program itself: the part of it that the plug-in talks to. It keeps the
// host's log in memory and hands every entry to Message (the example host prints them). It keeps
// one event processor, whatever name it is asked for, which logs every telegram handed to it.
using BosMon.Data;
using BosMon.Data.Processors;
using BosMon.Plugins;
using BosMon.Utils;
using System;
using System.Collections.Generic;
using System.Threading;

namespace BosMon.Host
{
    public partial class StandInHost : IBosMonHost
    {
        public readonly List<string> Messages = new List<string>();

        public event Action<string> Message;

        private StandInEventProcessor eventProcessor;
        private readonly MonitoredSourcesManager monitoredSources = new MonitoredSourcesManager();

        public StandInEventProcessor EventProcessor => LazyInitializer.EnsureInitialized(ref eventProcessor, () => new StandInEventProcessor(Log));

        public IEventProcessor GetEventProcessor(string name)
        {
            return EventProcessor;
        }

        public IMonitoredSourcesManager GetMonitoredSources()
        {
            return monitoredSources;
        }

        public void AddMessage(MessageType type, string message)
        {
            Log(type + ": " + message);
        }

        public void Log(string line)
        {
            lock (Messages)
                Messages.Add(line);
            Message?.Invoke(line);
        }
    }
}
