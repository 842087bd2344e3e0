// Stand-in for the host program's API (alarm plug-in): an alarm and its actions.
using System.Collections.Generic;

namespace TelegramsEvents.Prefs
{
    public interface IAlarmSettings
    {
        string Name { get; }
        IReadOnlyList<IActionSettings> ActionSettings { get; }
    }
}
