using System.Collections.Generic;
using BosMon.Prefs;
using BosMon.Utils;
using DemodWaveBML.RangeAlarm;
using DemodWaveBML.TelegramGrouping;
using TelegramFilter.Filter;

/// <summary>
/// Settings of a TCP decoder source: server address and port (host and port of
/// AlarmSettings), SSL, the login password (stored encrypted), keep-alive and repeat timings, the
/// channel ids, a filter list, and the telegram grouping and range alarm configurations in
/// sections of their own. Each setter writes its value to storage at once.
/// </summary>
internal sealed class SettingsData : AlarmSettings, IBosMonConfigurationTemplate
{
    private const string KEY_USE_SSL = "TcpServer.UseSsl";
    private const string KEY_MQTT_PASSWORD = "TcpServer.Password";
    private const string KEY_RETRY_DELAY = "TcpServer.RetryDelay";
    private const string KEY_CACHE_DURATION = "TcpServer.CacheDuration";
    private const string KEY_READ_TIMEOUT = "TcpServer.ReadTimeout";
    private const string KEY_CHANNEL_COUNT = "TcpServer.ChannelCount";
    private const string KEY_CHANNEL_ID = "TcpServer.Channel";
    private const string SECTION_GROUPING = "TelegramGrouping";
    private const string SECTION_RANGE_ALARM = "RangeAlarm";
    private const string SECTION_FILTER = "Filter";

    private TelegramGroupingConfiguration telegramGrouping;

    private RangeAlarmConfiguration rangeAlarm;

    private FilterList filter = new FilterList();

    private readonly List<int> channelIds = new List<int>();

    private bool useSsl;

    private string mqttPassword = string.Empty;

    /// <summary>
    /// Defaults must match IntVariables. The keep-alive timer runs at these intervals, so they
    /// stay above the scheduler's 1000 ms minimum.
    /// </summary>
    private int retryDelay = 30000;

    private int cacheDuration = 60000;

    private int readTimeout = 10000;

    public SettingsData() : base(ChannelBase.AlarmState.TCPSERVER)
    {
        telegramGrouping = new TelegramGroupingConfiguration();
        rangeAlarm = new RangeAlarmConfiguration();
    }

    public SettingsData(IBosMonConfigurationStorage storage) : base(storage, ChannelBase.AlarmState.TCPSTREAM)
    {
        // The template is applied before the sections are fetched and before LoadSettings reads.
        storage.ApplyTemplate(this);
        telegramGrouping = new TelegramGroupingConfiguration(storage.GetSection(SECTION_GROUPING));
        rangeAlarm = new RangeAlarmConfiguration(storage.GetSection(SECTION_RANGE_ALARM));
        filter = new FilterList(storage.GetSection(SECTION_FILTER));
        LoadSettings();
    }

    public TelegramGroupingConfiguration GetTelegramGrouping()
    {
        return telegramGrouping;
    }

    public RangeAlarmConfiguration GetRangeAlarm()
    {
        return rangeAlarm;
    }

    public bool GetUseSsl()
    {
        return useSsl;
    }

    public void SetUseSsl(bool value)
    {
        useSsl = value;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), KEY_USE_SSL, value);
    }

    public string GetMqttPassword()
    {
        return mqttPassword;
    }

    /// <summary>
    /// Storage only receives the encrypted form; LoadSettings decrypts it again.
    /// </summary>
    public void SetMqttPassword(string value)
    {
        mqttPassword = value;
        BosMonConfigurationTools.WriteIfNotNull(GetStorage(), KEY_MQTT_PASSWORD, SettingsCipher.Encrypt(value));
    }

    /// <summary>Milliseconds a new connection may stay silent; also the keep-alive timer interval.</summary>
    public int GetRetryDelay()
    {
        return retryDelay;
    }

    /// <summary>Milliseconds of idle line after which a keep-alive newline is sent.</summary>
    public int GetCacheDuration()
    {
        return cacheDuration;
    }

    /// <summary>Milliseconds within which a repeated ZVEI address is flagged as a repetition.</summary>
    public int GetReadTimeout()
    {
        return readTimeout;
    }

    public FilterList GetFilter()
    {
        return filter;
    }

    /// <summary>
    /// Takes a copy of the given rules, kept in this channel's filter section.
    /// </summary>
    public void SetFilter(FilterList value)
    {
        FilterList copy = new FilterList(value);
        copy.Storage = filter.Storage;
        filter = copy;
    }

    /// <summary>
    /// The list itself: changes to it are saved with the next SaveSettings.
    /// </summary>
    public List<int> GetChannelIds()
    {
        return channelIds;
    }

    /// <summary>
    /// Attaching storage writes every value; the grouping, range alarm and filter settings move to
    /// the sections of the new storage.
    /// </summary>
    public override void SetStorage(IBosMonConfigurationStorage storage)
    {
        if (storage != null)
        {
            storage.ApplyTemplate(this);
        }
        base.SetStorage(storage);
        telegramGrouping.Storage = storage?.GetSection(SECTION_GROUPING);
        rangeAlarm.Storage = storage?.GetSection(SECTION_RANGE_ALARM);
        filter.Storage = storage?.GetSection(SECTION_FILTER);
    }

    /// <summary>
    /// Copies every value and then saves them all, so the copy reaches this object's storage.
    /// </summary>
    public void CopyFrom(SettingsData other)
    {
        base.CopyFrom(other);
        useSsl = other.GetUseSsl();
        mqttPassword = other.GetMqttPassword();
        retryDelay = other.GetRetryDelay();
        cacheDuration = other.GetCacheDuration();
        readTimeout = other.GetReadTimeout();
        channelIds.Clear();
        channelIds.AddRange(other.GetChannelIds());
        SetFilter(other.GetFilter());
        telegramGrouping.Import(other.GetTelegramGrouping());
        rangeAlarm.Import(other.GetRangeAlarm());
        SaveSettings();
    }

    protected override void LoadSettings()
    {
        base.LoadSettings();
        IBosMonConfigurationStorage storage = GetStorage();
        if (storage != null)
        {
            useSsl = storage.ReadBoolean(KEY_USE_SSL);
            mqttPassword = SettingsCipher.Decrypt(storage.ReadString(KEY_MQTT_PASSWORD));
            retryDelay = storage.ReadInteger(KEY_RETRY_DELAY);
            cacheDuration = storage.ReadInteger(KEY_CACHE_DURATION);
            readTimeout = storage.ReadInteger(KEY_READ_TIMEOUT);
            channelIds.Clear();
            int count = storage.ReadInteger(KEY_CHANNEL_COUNT);
            for (int i = 0; i < count; i++)
            {
                channelIds.Add(storage.ReadInteger(KEY_CHANNEL_ID + i.ToString()));
            }
        }
    }

    protected override void SaveSettings()
    {
        base.SaveSettings();
        IBosMonConfigurationStorage storage = GetStorage();
        if (storage != null)
        {
            storage.Write(KEY_USE_SSL, useSsl);
            storage.Write(KEY_MQTT_PASSWORD, SettingsCipher.Encrypt(mqttPassword));
            storage.Write(KEY_RETRY_DELAY, retryDelay);
            storage.Write(KEY_CACHE_DURATION, cacheDuration);
            storage.Write(KEY_READ_TIMEOUT, readTimeout);
            for (int i = 0; i < channelIds.Count; i++)
            {
                storage.Write(KEY_CHANNEL_ID + i.ToString(), channelIds[i]);
            }
            storage.Write(KEY_CHANNEL_COUNT, channelIds.Count);
        }
    }

    public override TKeyVal<bool>[] BoolVariables => ArrayEx.Merge(new TKeyVal<bool>[] { new TKeyVal<bool>(KEY_USE_SSL, false) }, base.BoolVariables);

    public override TKeyVal<int>[] IntVariables => ArrayEx.Merge(new TKeyVal<int>[] { new TKeyVal<int>(KEY_RETRY_DELAY, 30000), new TKeyVal<int>(KEY_CACHE_DURATION, 60000), new TKeyVal<int>(KEY_READ_TIMEOUT, 10000), new TKeyVal<int>(KEY_CHANNEL_COUNT, 0) }, base.IntVariables);

    public override TKeyVal<string>[] StringVariables => ArrayEx.Merge(new TKeyVal<string>[] { new TKeyVal<string>(KEY_MQTT_PASSWORD, string.Empty) }, base.StringVariables);

    public override TKeyVal<bool>[] Sections => ArrayEx.Merge(new TKeyVal<bool>[] { new TKeyVal<bool>(SECTION_GROUPING, true), new TKeyVal<bool>(SECTION_RANGE_ALARM, true), new TKeyVal<bool>(SECTION_FILTER, true) }, base.Sections);
}
