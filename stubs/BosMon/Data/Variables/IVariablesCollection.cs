// Stand-in for the host program's API (an alarm's variables): the plug-in only passes it on.
namespace BosMon.Data.Variables
{
    public interface IVariablesCollection
    {
    }
}
