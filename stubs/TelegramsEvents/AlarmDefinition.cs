// Stand-in for the host program's API (alarm plug-in): one alarm with its actions. Each stored
// action keeps the name of its provider, its id and a section with its own settings.
using BosMon.Prefs;
using System.Collections.Generic;
using System.Linq;
using TelegramsEvents.Actions;
using TelegramsEvents.Prefs;

namespace TelegramsEvents
{
    internal sealed class AlarmDefinition : IAlarmSettings
    {
        private sealed class Entry
        {
            public string Provider;
            public int Id;
            public IBosMonConfigurationStorage Section;
            public IActionSettings Action;
        }

        private readonly IBosMonConfigurationStorage section;
        private readonly List<Entry> entries = new List<Entry>();

        public AlarmDefinition(string name, IBosMonConfigurationStorage section)
        {
            Name = name;
            this.section = section;
        }

        public AlarmDefinition(IBosMonConfigurationStorage section)
            : this(section.ReadString("Name", string.Empty), section)
        {
            int count = section.ReadInteger("ActionCount", 0);
            for (int index = 0; index < count; ++index)
            {
                IBosMonConfigurationStorage entrySection = section.GetSection("Action" + index);
                entries.Add(new Entry
                {
                    Provider = entrySection.ReadString("Provider", string.Empty),
                    Id = entrySection.ReadInteger("Id", 0),
                    Section = entrySection
                });
            }
        }

        public string Name { get; }

        public IReadOnlyList<IActionSettings> ActionSettings
        {
            get { return entries.Where(e => e.Action != null).Select(e => e.Action).ToArray(); }
        }

        public int GetLastActionId()
        {
            return entries.Count == 0 ? 0 : entries.Max(e => e.Id);
        }

        public void Load(IActionProvider provider)
        {
            foreach (Entry entry in entries)
            {
                if (entry.Action == null && entry.Provider == provider.Name)
                    entry.Action = SetId(provider.LoadActionSettings(this, entry.Section.GetSection("Settings")), entry.Id);
            }
        }

        /// <summary>Actions kept in memory only are gone with their provider.</summary>
        public void Drop(IActionProvider provider)
        {
            entries.RemoveAll(e => e.Section == null && e.Provider == provider.Name);
            foreach (Entry entry in entries)
            {
                if (entry.Provider == provider.Name)
                    entry.Action = null;
            }
        }

        public IActionSettings Add(IActionProvider provider, int id)
        {
            var entry = new Entry { Provider = provider.Name, Id = id, Action = SetId(provider.CreateActionSettings(this), id) };
            if (section != null)
            {
                entry.Section = section.AddSection("Action" + entries.Count);
                entry.Section.Write("Provider", entry.Provider);
                entry.Section.Write("Id", id);
                section.Write("ActionCount", entries.Count + 1);
                entry.Action.Storage = entry.Section.AddSection("Settings");
            }
            entries.Add(entry);
            return entry.Action;
        }

        private static IActionSettings SetId(IActionSettings action, int id)
        {
            if (action is ActionSettings settings)
                settings.Id = id;
            return action;
        }
    }
}
