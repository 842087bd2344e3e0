// Stand-in for the host program's API (exceptions): only the members the plug-in calls.
namespace BosMon.Exceptions
{
    public class BosMonIOException : BosMonException
    {
        public BosMonIOException(string message) : base(message) { }
    }
}
