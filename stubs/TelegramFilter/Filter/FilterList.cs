// Stand-in for the host program's API (telegram filter lists): only the members the plug-in calls.
using BosMon.Prefs;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace TelegramFilter.Filter
{
    /// <summary>
    /// An ordered list of filter rules (one text each). Built on a storage section it reads the
    /// rules kept there; while a section is attached every change rewrites it.
    /// </summary>
    public partial class FilterList : IEnumerable<string>
    {
        private const string KEY_COUNT = "Count";
        private const string KEY_RULE = "Rule";

        private readonly List<string> rules = new List<string>();

        private IBosMonConfigurationStorage storage;

        public FilterList()
        {
        }

        public FilterList(FilterList other)
        {
            rules.AddRange(other);
        }

        public FilterList(IBosMonConfigurationStorage storage)
        {
            this.storage = storage;
            int count = storage.ReadInteger(KEY_COUNT, 0);
            for (int i = 0; i < count; i++)
                rules.Add(storage.ReadString(KEY_RULE + i.ToString(CultureInfo.InvariantCulture), string.Empty));
        }

        public IBosMonConfigurationStorage Storage
        {
            get => storage;
            set
            {
                storage = value;
                WriteRules();
            }
        }

        public int Count => rules.Count;

        public string this[int index] => rules[index];

        public void Add(string rule)
        {
            rules.Add(rule);
            WriteRules();
        }

        public void AddRange(IEnumerable<string> other)
        {
            rules.AddRange(new List<string>(other));
            WriteRules();
        }

        public void Clear()
        {
            rules.Clear();
            WriteRules();
        }

        private void WriteRules()
        {
            if (storage == null)
                return;
            storage.SuspendSave();
            try
            {
                for (int i = 0; i < rules.Count; i++)
                    storage.Write(KEY_RULE + i.ToString(CultureInfo.InvariantCulture), rules[i]);
                storage.Write(KEY_COUNT, rules.Count);
            }
            finally
            {
                storage.ResumeSave();
            }
        }

        public IEnumerator<string> GetEnumerator() => rules.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => rules.GetEnumerator();
    }
}
