// Stand-in for the host program's API (alarm plug-in): a plug-in that offers an action kind. The
// alarm plug-in creates new actions and loads stored ones through it.
using BosMon.Prefs;
using TelegramsEvents.Prefs;

namespace TelegramsEvents.Actions
{
    public interface IActionProvider
    {
        /// <summary>Stored with each action, so a stored action is loaded by the same provider.</summary>
        string Name { get; }
        IActionSettings CreateActionSettings(IAlarmSettings parent);
        IActionSettings LoadActionSettings(IAlarmSettings parent, IBosMonConfigurationStorage storage);
    }
}
