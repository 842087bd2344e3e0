partial class PrefsActionSettings
{
    /// <summary>
    /// The priority of the alarms the action sends; stored as its number. The numbers follow the
    /// order of the priority buttons in AccountListForm, the first (0) being the default.
    /// </summary>
    public enum AlarmPriority
    {
        details1 = 0,
        short_form_receiving = 1,
        level = 2
    }
}
