// Stand-in for the host program's API (configuration templates): only the members the plug-in calls.
namespace BosMon.Prefs
{
    /// <summary>
    /// The keys a settings class keeps, with their defaults; Sections lists sub-sections, true for
    /// those that ApplyTemplate creates when missing. Any list may be null.
    /// </summary>
    public interface IBosMonConfigurationTemplate
    {
        TKeyVal<bool>[] BoolVariables { get; }
        TKeyVal<int>[] IntVariables { get; }
        TKeyVal<long>[] LongVariables { get; }
        TKeyVal<string>[] StringVariables { get; }
        TKeyVal<bool>[] Sections { get; }
    }

    public class TKeyVal<T>
    {
        public readonly string Key;
        public readonly T Value;

        public TKeyVal(string key, T value)
        {
            Key = key;
            Value = value;
        }
    }
}
