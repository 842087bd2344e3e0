// Stand-in for the host program's API (telegram sources and their providers): only the members
// the plug-in implements or calls.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BosMon.Data
{
    public enum SourceState
    {
        Stopped,
        Running,
        Waiting
    }

    /// <summary>A source of telegrams, as the host lists, starts and stops it.</summary>
    public interface ITelegramSource
    {
        ITelegramInputProvider Provider { get; }
        int Id { get; }
        string Description { get; }
        string SourceName { get; }
        bool IsSourceEnabled { get; }
        void SourceStart();
        void SourceStop();
    }

    /// <summary>Creates, edits and deletes the sources of one kind for the host's user.</summary>
    public interface ITelegramInputProvider
    {
        Image Image { get; }
        string Name { get; }
        string Category { get; }
        string Description { get; }
        DialogResult EditSettings(ITelegramSource source);
        ITelegramSource CreateSettings();
        void DeleteSettings(ITelegramSource source);
    }

    public interface ITelegramSourceCollection : IEnumerable<ITelegramSource>
    {
        void Add(ITelegramSource source);
        void Remove(ITelegramSource source);
        bool TryGetValue(int id, out ITelegramSource source);
    }

    /// <summary>A source as the host's monitor shows it.</summary>
    public interface IMonitoredSource
    {
        string MonitoredSourceName { get; }
        string MonitoredSourceGroupName { get; }
        int MonitoredSourceId { get; }
        SourceState SourceState { get; }
    }

    public interface IMonitoredSourceCollection : IEnumerable<IMonitoredSource>
    {
        void Add(IMonitoredSource source);
        void Remove(IMonitoredSource source);
    }

    public interface IMonitoredSourcesManager
    {
        IMonitoredSourceCollection Sources { get; }
    }
}
