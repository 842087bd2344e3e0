// Stand-in for the host program's API (plug-in contract): the running host, for code that has no
// plug-in object at hand.
namespace BosMon.Plugins
{
    public static class BosMonClasses
    {
        /// <summary>Set by the host when it starts.</summary>
        public static IBosMonHost Host { get; set; }
    }
}
