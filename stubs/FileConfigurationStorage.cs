// Stand-in for the host program's configuration storage: the plug-in's settings kept in one XML
// file, read when the storage is built and written again after every change (or, while saving is
// suspended, once it is resumed).
using BosMon.Exceptions;
using BosMon.Prefs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace BosMon.Host
{
    public class FileConfigurationStorage : IBosMonConfigurationStorage
    {
        public readonly string Path;

        /// <summary>The storage of the whole file; a section shares its root's file, lock and save state.</summary>
        private readonly FileConfigurationStorage root;

        private readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);

        private readonly SortedDictionary<string, FileConfigurationStorage> sections = new SortedDictionary<string, FileConfigurationStorage>(StringComparer.Ordinal);

        private int suspended;

        private bool unsaved;

        public FileConfigurationStorage(string path)
        {
            Path = path;
            root = this;
            // A file not there yet, or still empty, holds no settings.
            if (File.Exists(path) && new FileInfo(path).Length > 0)
                Read(XDocument.Load(path).Root);
        }

        private FileConfigurationStorage(FileConfigurationStorage root)
        {
            Path = root.Path;
            this.root = root;
        }

        private void Read(XElement element)
        {
            foreach (XElement value in element.Elements("value"))
                values[(string)value.Attribute("key")] = value.Value;
            foreach (XElement section in element.Elements("section"))
            {
                var child = new FileConfigurationStorage(root);
                child.Read(section);
                sections[(string)section.Attribute("name")] = child;
            }
        }

        private XElement ToXml(XElement element)
        {
            foreach (KeyValuePair<string, string> value in values)
                element.Add(new XElement("value", new XAttribute("key", value.Key), value.Value));
            foreach (KeyValuePair<string, FileConfigurationStorage> section in sections)
                element.Add(section.Value.ToXml(new XElement("section", new XAttribute("name", section.Key))));
            return element;
        }

        /// <summary>The settings held now, as they are written to the file.</summary>
        public override string ToString()
        {
            lock (root)
                return ToXml(new XElement("settings")).ToString();
        }

        public void Save()
        {
            lock (root)
            {
                root.unsaved = false;
                new XDocument(root.ToXml(new XElement("settings"))).Save(Path);
            }
        }

        public void SuspendSave()
        {
            lock (root)
                root.suspended++;
        }

        public void ResumeSave()
        {
            lock (root)
            {
                if (root.suspended > 0)
                    root.suspended--;
                if (root.suspended == 0 && root.unsaved)
                    Save();
            }
        }

        private void Changed()
        {
            root.unsaved = true;
            if (root.suspended == 0)
                Save();
        }

        public void Write(string key, string value)
        {
            lock (root)
            {
                if (values.TryGetValue(key, out string old) && old == (value ?? string.Empty))
                    return;
                values[key] = value ?? string.Empty;
                Changed();
            }
        }

        public void Write(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public void Write(string key, bool value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public string ReadString(string key)
        {
            lock (root)
            {
                if (values.TryGetValue(key, out string value))
                    return value;
            }
            throw new BosMonException("No setting " + key);
        }

        public string ReadString(string key, string defaultValue)
        {
            lock (root)
                return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public int ReadInteger(string key) => int.Parse(ReadString(key), CultureInfo.InvariantCulture);

        public int ReadInteger(string key, int defaultValue)
        {
            string value = ReadString(key, null);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ReadBoolean(string key) => bool.Parse(ReadString(key));

        public bool ReadBoolean(string key, bool defaultValue)
        {
            string value = ReadString(key, null);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public bool SectionExists(string name)
        {
            lock (root)
                return sections.ContainsKey(name);
        }

        public IBosMonConfigurationStorage GetSection(string name)
        {
            lock (root)
            {
                if (sections.TryGetValue(name, out FileConfigurationStorage section))
                    return section;
            }
            throw new BosMonException("No settings section " + name);
        }

        public IBosMonConfigurationStorage AddSection(string name)
        {
            lock (root)
            {
                if (sections.ContainsKey(name))
                    throw new BosMonException("Settings section " + name + " exists already");
                var section = new FileConfigurationStorage(root);
                sections.Add(name, section);
                Changed();
                return section;
            }
        }

        public void RemoveSection(string name)
        {
            lock (root)
            {
                if (sections.Remove(name))
                    Changed();
            }
        }

        public void RemoveSection(IBosMonConfigurationStorage section)
        {
            lock (root)
            {
                foreach (KeyValuePair<string, FileConfigurationStorage> entry in sections)
                {
                    if (entry.Value == section)
                    {
                        RemoveSection(entry.Key);
                        return;
                    }
                }
            }
        }

        public void ApplyTemplate(IBosMonConfigurationTemplate template)
        {
            lock (root)
            {
                SuspendSave();
                try
                {
                    AddMissing(template.BoolVariables);
                    AddMissing(template.IntVariables);
                    AddMissing(template.LongVariables);
                    AddMissing(template.StringVariables);
                    foreach (TKeyVal<bool> section in template.Sections ?? new TKeyVal<bool>[0])
                    {
                        if (section.Value && !sections.ContainsKey(section.Key))
                            AddSection(section.Key);
                    }
                }
                finally
                {
                    ResumeSave();
                }
            }
        }

        private void AddMissing<T>(TKeyVal<T>[] variables)
        {
            foreach (TKeyVal<T> variable in variables ?? new TKeyVal<T>[0])
            {
                if (!values.ContainsKey(variable.Key))
                    Write(variable.Key, Convert.ToString(variable.Value, CultureInfo.InvariantCulture));
            }
        }
    }
}
