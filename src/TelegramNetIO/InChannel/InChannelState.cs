/*
 * Names five inbound channel states, from Waiting to Disconnected.
 */
namespace TelegramNetIO.InChannel
{
    public enum InChannelState
    {
        Waiting,
        Connecting,
        Reconnecting,
        Connected,
        Disconnected
    }
}
