using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BosMon.BosMonClasses;
using BosMon.Data.Serialization;
using BosMon.Data.Variables;
using BosMon.Prefs;
using BosMon.UserManagement;
using BosMon.Utils;
using TelegramsEvents;
using TelegramsEvents.Actions;
using TelegramsEvents.Prefs;

/// <summary>
/// The action this plug-in offers to the alarm plug-in: it creates and loads the action settings,
/// opens their editor and, when an alarm fires, pushes the alarm to the action's accounts.
/// </summary>
internal sealed class ActionExecutor : IActionProvider
{
    private readonly IAlarmEventSink sink;

    public ActionExecutor(IAlarmEventSink sink)
    {
        this.sink = sink;
    }

    public string Name => StringTable.ie(-1719602120);

    public IActionSettings CreateActionSettings(IAlarmSettings parent)
    {
        return new PrefsActionSettings(this, parent);
    }

    public IActionSettings LoadActionSettings(IAlarmSettings parent, IBosMonConfigurationStorage storage)
    {
        return new PrefsActionSettings(this, parent, storage);
    }

    public DialogResult ShowEditor(PrefsActionSettings settings)
    {
        using (var form = new AccountListForm(this, settings))
            return form.ShowDialog();
    }

    /// <summary>
    /// One activity per recipient, keyed by the alarm's id plus the id made from the login (the
    /// key the alarm channel rebuilds from a client's acknowledgement), then the alarm goes to the
    /// sink with its content wrapped in the action's texts.
    /// </summary>
    public void ProcessEvent(AlarmEvent ev, string triggerName, PrefsActionSettings settings, IVariablesCollection variables, IBosMonSerializable content)
    {
        if (!settings.Enabled || !sink.IsReady())
            return;
        int id = ev.Id;
        var activities = new List<AlarmEventActivity>();
        foreach (string login in GetRecipients(settings))
            activities.Add(new TextAlarmActivity(id + Misc.CreateUID(login), ev, login));
        sink.Notify(id, AppContext.GetTelegramSources().GetUniqueTimestamp(), activities, new AlarmEventWrapper(id, settings, variables, content));
    }

    /// <summary>
    /// The logins the alarm goes to: the chosen accounts, or in tag mode every account that has one
    /// of the action's tags.
    /// </summary>
    private static IEnumerable<string> GetRecipients(PrefsActionSettings settings)
    {
        if (settings.GetActivationMode() == PrefsActionSettings.ActivationMode.Tags)
        {
            IAccountTag[] tags = settings.GetAccountTags() ?? new IAccountTag[0];
            return Host.GetAccessManager().Accounts.Get<IAccountSettings>().Where(a => a.Qualifiers.Any(t => tags.Contains(t))).Select(a => a.UserName);
        }
        return (settings.GetAccounts() ?? new AccountEntry[0]).Select(a => a.GetAccountSettings()).Where(a => a != null).Select(a => a.UserName);
    }
}
