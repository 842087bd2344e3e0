using TelegramsEvents;

/// <summary>
/// Special alarm event activity to serve the telegram as-is
/// </summary>

internal sealed class TextAlarmActivity : AlarmEventActivity
{
    private string m_TelegramAsString;

    public TextAlarmActivity (int programId, AlarmEvent ev, string msg)
        : base (programId, 8, ev, "telegramm:" + msg)
    {
        SetTelegramAsString(msg);
    }

    public string GetText ()
    {
        return m_TelegramAsString;
    }

    private void SetTelegramAsString (string value)
    {
        m_TelegramAsString = value;
    }
}
