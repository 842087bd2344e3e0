/// <summary>
/// Addresses of the alarm channel pages (+ the model suffix) and the name of a client's
/// acknowledgement.
/// </summary>
internal static partial class Common
{
    public const string HTTP_ALARMCHANNEL_URI = "/alarmchannel";

    public const string ALARM_ACK_NAME = "ack";
}
