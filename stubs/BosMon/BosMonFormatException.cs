// Stand-in for the host program's API (exceptions): only the members the plug-in calls.
namespace BosMon.Exceptions
{
    public class BosMonFormatException : BosMonException
    {
        public BosMonFormatException() { }
    }
}
