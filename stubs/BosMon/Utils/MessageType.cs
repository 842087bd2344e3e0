// Stand-in for the host program's API (message kinds of the host's log).
namespace BosMon.Utils
{
    public enum MessageType
    {
        Info,
        Warning,
        Error,
        INFO = Info
    }
}
