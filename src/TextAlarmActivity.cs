using TelegramsEvents;

/// <summary>
/// Special alarm event activity to serve the telegram as-is
/// </summary>

internal sealed class TextAlarmActivity : AlarmEventActivity
{
    private string m_text;

    public TextAlarmActivity (int id, AlarmEvent ev, string text)
        : base (id, 8, ev, "telegramm:" + text)
    {
        SetText(text);
    }

    public string GetText ()
    {
        return m_text;
    }

    private void SetText (string value)
    {
        m_text = value;
    }
}
