// Stand-in for the host program's API (alarm plug-in): an action of an alarm, as the alarm plug-in
// sees it.
using BosMon.Prefs;
using System.Windows.Forms;
using TelegramsEvents.Actions;

namespace TelegramsEvents.Prefs
{
    public interface IActionSettings
    {
        int Id { get; }
        string Name { get; }
        string Description { get; }
        bool Enabled { get; set; }
        IBosMonConfigurationStorage Storage { get; set; }
        IActionProvider ActionProvider { get; }
        DialogResult EditAction();
        void ExecuteAction(AlarmEvent message, string triggerName, AlarmEventArgs eventArgs);
    }
}
