/*
 * Names five connection states: offline, connecting, connected, disconnected and online.
 */
namespace TelegramNetIO
{
    public enum ConnectionStates
    {
        OFFLINE,
        CONNECTING,
        CONNECTED,
        DISCONNECTED,
        ONLINE
    }
}
