// Stand-in for the host program's API (response manager): a device's response to an alarm.
namespace ResponseManager
{
    public interface IResponse
    {
    }
}
