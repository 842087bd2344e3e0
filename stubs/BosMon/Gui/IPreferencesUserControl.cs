// Stand-in for the host program's API (preferences page): a page the host shows in its preferences
// dialog; it loads on open, saves on OK (false keeps the dialog open) and resets on demand.
namespace BosMon.Gui
{
    public interface IPreferencesUserControl
    {
        void LoadSettings();
        bool SaveSettings();
        void ResetSettings();
    }
}
