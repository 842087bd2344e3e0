// Stand-in for the host program itself: the part of it that the plug-in talks to. It keeps the
// host's log in memory and hands every entry to Message (the example host prints them).
using BosMon.Plugins;
using BosMon.Utils;
using System;
using System.Collections.Generic;

namespace BosMon.Host
{
    public partial class StandInHost : IBosMonHost
    {
        public readonly List<string> Messages = new List<string>();

        public event Action<string> Message;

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
