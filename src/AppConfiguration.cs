/*
 * Holds the application's top-level settings in fields mirrored to a configuration storage object,
 * plus indexed lists of source and channel entries that each own a subsection of that storage. The
 * constructor loads everything at once. After that, each setter updates its field and writes the
 * same key back straight away, so the fields and the storage stay in step. SetSources and
 * SetChannels rebuild the indexed subsections and give one to each entry. The template properties
 * at the end list the keys, values and subsection names that are handed to the storage through
 * ApplyTemplate.
 */
using System;
using System.Collections.Generic;
using BosMon.Prefs;
using BosMon.Utils;

sealed class AppConfiguration : IBosMonConfigurationTemplate
{
    /// <summary>
    /// This is the root storage that every source and channel subsection is created from. It must
    /// not be null, because the constructor's Load uses it at once.
    /// </summary>
    private IBosMonConfigurationStorage storage;
    public AppConfiguration(IBosMonConfigurationStorage storage)
    {
        this.storage = storage;
        Load();
    }

    private bool useEndPoints;
    public bool GetUseEndPoints()
    {
        return useEndPoints;
    }

    public void SetUseEndPoints(bool value)
    {
        useEndPoints = value;
        // Written through under the same key that Load reads and that BoolVariables pairs with
        // false.
        storage.Write(StringTable.Get(-1719609008), value);
    }

    private int priority;
    public int GetPriority()
    {
        return priority;
    }

    public void SetPriority(int value)
    {
        priority = value;
        storage.Write(StringTable.Get(-1719608904), value);
    }

    private int timeoutMs;
    public int GetTimeoutMs()
    {
        return timeoutMs;
    }

    public void SetTimeoutMs(int value)
    {
        timeoutMs = value;
        storage.Write(StringTable.Get(-1719608958), value);
    }

    /// <summary>
    /// Stored as its integer value. Load accepts only 0 to 2 and falls back to LCP for anything
    /// else.
    /// </summary>
    public enum ConfigurationMode { Assembly_110 = 0, Assembly_220 = 1, LCP = 2, }
    private ConfigurationMode mode;
    public ConfigurationMode GetMode()
    {
        return mode;
    }

    public void SetMode(ConfigurationMode value)
    {
        mode = value;
        storage.Write(StringTable.Get(-1719608940), (int)value);
    }

    private string serverName;
    public string GetServerName()
    {
        return serverName;
    }

    public void SetServerName(string value)
    {
        serverName = value;
        storage.Write(StringTable.Get(-1719608860), value);
    }

    private SourceConfiguration[] sources;
    public SourceConfiguration[] GetSources()
    {
        return sources;
    }

    /// <summary>
    /// The rebuild runs between SuspendSave and ResumeSave, and ResumeSave sits in finally so it
    /// runs even if a step throws. First the current entries give up their subsections. Then each
    /// new entry gets a fresh subsection named by the indexed key for its position, and any older
    /// subsection with that name is removed first. For example, two sources get subsections at
    /// index 0 and 1 and a stored count of 2. A null array stores a count of 0.
    /// </summary>
    public void SetSources(SourceConfiguration[] value)
    {
        storage.SuspendSave();
        try
        {
            int index;
            if (sources != null)
            {
                foreach (SourceConfiguration source in sources)
                {
                    if (source.GetStorage() != null)
                    {
                        storage.RemoveSection(source.GetStorage());
                        // Detaching matters when an entry of the old array is also in the new one.
                        // It then gets a fresh subsection below instead of keeping one that was
                        // just removed.
                        source.SetStorage(null);
                    }
                }
            }
            if (value != null)
            {
                index = 0;
                foreach (SourceConfiguration source in value)
                {
                    if (storage.SectionExists(StringTable.Get(-1719608871) + index.ToString()))
                        storage.RemoveSection(StringTable.Get(-1719608871) + index.ToString());
                    IBosMonConfigurationStorage section = storage.AddSection(StringTable.Get(-1719608871) + index.ToString());
                    // SourceConfiguration.SetStorage writes the entry's own fields into this new
                    // subsection.
                    source.SetStorage(section);
                    index++;
                }
                storage.Write(StringTable.Get(-1719608792), value.Length);
            }
            else
                storage.Write(StringTable.Get(-1719608792), 0);
            sources = value;
        }
        finally
        {
            storage.ResumeSave();
        }
    }

    private ChannelBase[] channels;
    public ChannelBase[] GetChannels()
    {
        return channels;
    }

    /// <summary>
    /// Follows the same steps as SetSources, using the channel subsection key and the channel count
    /// key.
    /// </summary>
    public void SetChannels(ChannelBase[] value)
    {
        storage.SuspendSave();
        try
        {
            int index;
            if (channels != null)
            {
                foreach (ChannelBase channel in channels)
                {
                    if (channel.GetStorage() != null)
                    {
                        storage.RemoveSection(channel.GetStorage());
                        channel.SetStorage(null);
                    }
                }
            }
            if (value != null)
            {
                index = 0;
                foreach (ChannelBase channel in value)
                {
                    if (storage.SectionExists(StringTable.Get(-1719608781) + index.ToString()))
                        storage.RemoveSection(StringTable.Get(-1719608781) + index.ToString());
                    IBosMonConfigurationStorage section = storage.AddSection(StringTable.Get(-1719608781) + index.ToString());
                    channel.SetStorage(section);
                    index++;
                }
                storage.Write(StringTable.Get(-1719608829), value.Length);
            }
            else
                storage.Write(StringTable.Get(-1719608829), 0);
            channels = value;
        }
        finally
        {
            storage.ResumeSave();
        }
    }

    /// <summary>
    /// Chooses the channel class from the kind integer stored in the section. Two pairs of kinds
    /// share a class each, and both TCP kinds also build the same class. A missing key reads as the
    /// -1 passed as default. Any kind that matches no case is logged as an error and gives false,
    /// with channel left null.
    /// </summary>
    private bool TryCreateChannel(IBosMonConfigurationStorage section, out ChannelBase channel)
    {
        channel = null;
        int kind = section.ReadInteger(StringTable.Get(-1719609093), -1);
        switch (kind)
        {
            case (int)ChannelBase.AlarmState.HTTP:
            case (int)ChannelBase.AlarmState.W3C_WEBSOCKET:
                channel = new MonitorSettingsTemplate(section);
                return (true);
            case (int)ChannelBase.AlarmState.TCPSERVER:
                channel = new SettingsData(section);
                return (true);
            case (int)ChannelBase.AlarmState.TCPSTREAM:
                channel = new SettingsData(section);
                return (true);
            case (int)ChannelBase.AlarmState.WEBSERVER:
                channel = new ConfigTemplate(section);
                return (true);
            case (int)ChannelBase.AlarmState.NETWORKIO:
            case (int)ChannelBase.AlarmState.FILEIO:
                channel = new RangeAlarmPrefs(section);
                return (true);
            default:
                BosMonLog.WriteLine(LogSeverity.Error, StringTable.Get(-1719601845), StringTable.Get(-1719608809), StringTable.Get(-1719608712) + kind);
                break;
        }
        return (false);
    }

    /// <summary>
    /// Example: 1 gives Assembly_220, while -3 or 7 give the fallback, which Load passes as LCP.
    /// </summary>
    private ConfigurationMode ValidateMode(ConfigurationMode fallback, int value)
    {
        if (value < 0 || value > (int)ConfigurationMode.LCP)
            return (fallback);
        return ((ConfigurationMode)value);
    }

    /// <summary>
    /// Reads each count first, then walks indexes 0 to count-1 and keeps only sections that exist
    /// and load. The arrays can therefore end up shorter than the stored counts. The scalar
    /// settings are read after both lists.
    /// </summary>
    private void Load()
    {
        List<SourceConfiguration> loadedSources = new List<SourceConfiguration>();
        List<ChannelBase> loadedChannels = new List<ChannelBase>();
        int i;
        // Hands this object to the storage as its template before any value is read, so the keys,
        // values and section names below are known to it first.
        storage.ApplyTemplate(this);
        int sourceCount = storage.ReadInteger(StringTable.Get(-1719608792));
        useEndPoints = storage.ReadBoolean(StringTable.Get(-1719609008));
        for (i = 0; i < sourceCount; i++)
        {
            if (storage.SectionExists(StringTable.Get(-1719608871) + i.ToString()))
            {
                try
                {
                    // A source section that fails to load is logged and skipped, like a channel
                    // below.
                    SourceConfiguration source = new SourceConfiguration(storage.GetSection(StringTable.Get(-1719608871) + i.ToString()));
                    loadedSources.Add(source);
                }
                catch (Exception ex)
                {
                    BosMonLog.WriteLine(LogSeverity.Warning, StringTable.Get(-1719601845), StringTable.Get(-1719607791), StringTable.Get(-1719599766) + ex.Message);
                }
            }
        }
        sources = loadedSources.ToArray();
        int channelCount = storage.ReadInteger(StringTable.Get(-1719608829));
        for (i = 0; i < channelCount; i++)
        {
            if (storage.SectionExists(StringTable.Get(-1719608781) + i.ToString()))
            {
                try
                {
                    ChannelBase channel;
                    // An unknown kind returns false without throwing. That entry is left out here,
                    // apart from the error TryCreateChannel logs, and it counts as a failed entry
                    // in the check below, so the re-save drops it from storage.
                    if (TryCreateChannel(storage.GetSection(StringTable.Get(-1719608781) + i.ToString()), out channel))
                        loadedChannels.Add(channel);
                }
                catch (Exception ex)
                {
                    BosMonLog.WriteLine(LogSeverity.Warning, StringTable.Get(-1719601845), StringTable.Get(-1719607791), StringTable.Get(-1719599766) + ex.Message);
                }
            }
        }
        channels = loadedChannels.ToArray();
        priority = storage.ReadInteger(StringTable.Get(-1719608904));
        serverName = storage.ReadString(StringTable.Get(-1719608860));
        timeoutMs = storage.ReadInteger(StringTable.Get(-1719608958));
        mode = ValidateMode(ConfigurationMode.LCP, storage.ReadInteger(StringTable.Get(-1719608940)));
        // If any section was missing or failed to load, the loaded entries are stored again under
        // consecutive indexes, the counts are rewritten to the loaded lengths and the template is
        // re-applied. Entries load in order, so for example 3 sources with index 1 failing become
        // a count of 2, the third stored as index 1.
        if (sources.Length != sourceCount || channels.Length != channelCount)
        {
            SetSources(sources);
            SetChannels(channels);
            Save();
            // Applied again because Sections builds its names from the counts that were just
            // rewritten.
            storage.ApplyTemplate(this);
        }
    }

    /// <summary>
    /// Writes the counts and all scalar fields under the keys their setters use. The entries'
    /// subsections are not touched here; SetSources and SetChannels handle those.
    /// </summary>
    private void Save()
    {
        storage.Write(StringTable.Get(-1719608792), sources.Length);
        storage.Write(StringTable.Get(-1719608829), channels.Length);
        storage.Write(StringTable.Get(-1719609008), useEndPoints);
        storage.Write(StringTable.Get(-1719608904), priority);
        storage.Write(StringTable.Get(-1719608860), serverName);
        storage.Write(StringTable.Get(-1719608958), timeoutMs);
        storage.Write(StringTable.Get(-1719608940), (int)mode);
    }

    public TKeyVal<bool>[] BoolVariables
    {
        get
        {
            return new TKeyVal<bool>[] { new TKeyVal<bool>(StringTable.Get(-1719609008), false), };
        }
    }

    public TKeyVal<int>[] IntVariables
    {
        get
        {
            // Values in order: both counts 0, the key SetPriority writes -1, the key SetTimeoutMs
            // writes 1000, and the key SetMode writes LCP as its integer.
            return new TKeyVal<int>[] { new TKeyVal<int>(StringTable.Get(-1719608792), 0), new TKeyVal<int>(StringTable.Get(-1719608829), 0), new TKeyVal<int>(StringTable.Get(-1719608904), -1), new TKeyVal<int>(StringTable.Get(-1719608958), 1000), new TKeyVal<int>(StringTable.Get(-1719608940), (int)ConfigurationMode.LCP), };
        }
    }

    public TKeyVal<long>[] LongVariables
    {
        get
        {
            // No long keys are declared.
            return null;
        }
    }

    public TKeyVal<string>[] StringVariables
    {
        get
        {
            return new TKeyVal<string>[] { new TKeyVal<string>(StringTable.Get(-1719608860), StringTable.Get(-1719608742)), };
        }
    }

    /// <summary>
    /// Names come from the counts currently in storage, not from the arrays. Example: stored counts
    /// of 2 sources and 1 channel give three names: the source key with 0 and 1, then the channel
    /// key with 0.
    /// </summary>
    public TKeyVal<bool>[] Sections
    {
        get
        {
            List<TKeyVal<bool>> sections = new List<TKeyVal<bool>>();
            int sourceCount = storage.ReadInteger(StringTable.Get(-1719608792), 0);
            int channelCount = storage.ReadInteger(StringTable.Get(-1719608829), 0);
            sections.Capacity = sourceCount + channelCount;
            for (int i = 0; i < sourceCount; i++)
                sections.Add(new TKeyVal<bool>(StringTable.Get(-1719608871) + i.ToString(), false));
            for (int j = 0; j < channelCount; j++)
                sections.Add(new TKeyVal<bool>(StringTable.Get(-1719608781) + j.ToString(), false));
            return sections.ToArray();
        }
    }
}
