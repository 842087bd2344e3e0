// Stand-in for the host program's API (alarm plug-in): the base of an action's settings; the alarm
// plug-in gives each action its id.
namespace TelegramsEvents.Prefs
{
    public abstract class ActionSettings
    {
        protected ActionSettings(string actionType, IAlarmSettings parent)
        {
            ActionType = actionType;
            Parent = parent;
        }

        public string ActionType { get; }

        public IAlarmSettings Parent { get; }

        public int Id { get; internal set; }

        public virtual string Name => ActionType;

        public string Description { get; set; } = string.Empty;
    }
}
