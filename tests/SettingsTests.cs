/*
 * Checks how the plug-in's settings are kept in a configuration file. Some tests save channels and
 * endpoints and read them back after a restart. Others load files damaged on purpose and check
 * what loading drops, repairs and writes back. One test checks the range each setter accepts.
 * Storage keys come either from StringTable or from private fields read by reflection, so a test
 * names no key text of its own. Every test uses its own temporary file and deletes it when it
 * passes.
 */
using BosMon.Exceptions;
using BosMon.Host;
using BosMon.Prefs;
using BosMon.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelegramNetIO;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// A new GUID in every name keeps tests from sharing a settings file.
    /// </summary>
    static string NewFile() => Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml");

    /// <summary>
    /// Builds the plug-in the same way the host does: host and storage first, then
    /// InitializePlugin, then StartPlugin. It returns the live settings object so a test can change
    /// what the plug-in itself holds.
    /// </summary>
    static (TelegramNetIOPlugin, AppConfiguration) Start(string file)
    {
        var plugin = new TelegramNetIOPlugin { PluginHost = new StandInHost(), ConfigurationStorage = new FileConfigurationStorage(file) };
        plugin.InitializePlugin();
        plugin.StartPlugin();
        // Reads the private field "manager" by its name, so renaming that field or changing its
        // type makes every test that calls Start fail here.
        var context = (AppContext)typeof(TelegramNetIOPlugin).GetField("manager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
        return (plugin, context.GetSettings());
    }

    /// <summary>
    /// Reads a private static string field of RangeAlarmPrefs and returns it as the storage key
    /// written under that name.
    /// </summary>
    static string RangeAlarmPrefsKey(string name) => (string)typeof(RangeAlarmPrefs).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    [Fact]
    public void ChannelsAndEndpointsComeBackAfterARestart()
    {
        string file = NewFile();
        var (plugin, settings) = Start(file);
        var stream = new MonitorSettingsTemplate();
        stream.SetLabel("stream");
        stream.SetHost("127.0.0.1");
        stream.SetPort(8081);
        stream.SetStoredSecret("stream-secret");
        stream.SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.LINES);
        stream.SetHistoryLimit(25);
        stream.SetMode(ChannelBase.AlarmState.W3C_WEBSOCKET);
        stream.GetRangeAlarmConfiguration().Enabled = true;
        var tcp = new SettingsData();
        tcp.SetLabel("tcp");
        tcp.SetHost("127.0.0.1");
        tcp.SetPort(9000);
        tcp.SetUseSsl(true);
        tcp.SetMqttPassword("tcp-secret");
        tcp.GetChannelIds().AddRange(new[] { 4, 5 });
        tcp.GetFilter().Add("tcp-rule");
        tcp.GetTelegramGrouping().Enabled = true;
        var web = new ConfigTemplate();
        web.SetLabel("web");
        var ws = new RangeAlarmPrefs();
        ws.SetLabel("ws");
        ws.SetPassword("ws-secret");
        ws.SetHourCount(3);
        ws.SetMode(ChannelBase.AlarmState.FILEIO);
        ws.SetEnabled(false);
        // Each channel is fully configured before SetChannels is called. The list holds one
        // channel of each of the four classes, so each class's fields get a round trip.
        settings.SetChannels(new ChannelBase[] { stream, tcp, web, ws });
        var endpoint = new SourceConfiguration();
        endpoint.SetLabel("alarms");
        // The endpoint refers to two of the channels by their unique ids, so the reload must keep
        // those ids for the link to hold.
        endpoint.SetChannelIds(new[] { tcp.GetUniqueId(), ws.GetUniqueId() });
        endpoint.GetFilters().Add("endpoint-rule");
        settings.SetSources(new[] { endpoint });
        settings.SetUseEndPoints(true);
        plugin.Dispose();
        // Every secret above contains the word "secret", so this proves that none of them appears
        // as plain text in the saved file. The file is read only after Dispose.
        Assert.DoesNotContain("secret", File.ReadAllText(file));

        (plugin, settings) = Start(file);
        ChannelBase[] channels = settings.GetChannels();
        Assert.Equal(new[] { "stream", "tcp", "web", "ws" }, channels.Select(c => c.GetLabel()));
        // The unique ids must survive the reload unchanged, as well as the order of the channels.
        Assert.Equal(new ChannelBase[] { stream, tcp, web, ws }.Select(c => c.GetUniqueId()), channels.Select(c => c.GetUniqueId()));
        var stream2 = (MonitorSettingsTemplate)channels[0];
        Assert.Equal(("127.0.0.1", 8081, "stream-secret", MonitorSettingsTemplate.LOAD_MODES.LINES, 25, ChannelBase.AlarmState.W3C_WEBSOCKET, true),
            (stream2.GetHost(), stream2.GetPort(), stream2.GetStoredSecret(), stream2.GetLoadMode(), stream2.GetHistoryLimit(), stream2.GetMode(), stream2.GetRangeAlarmConfiguration().Enabled));
        var tcp2 = (SettingsData)channels[1];
        Assert.Equal(("127.0.0.1", 9000, true, "tcp-secret", true), (tcp2.GetHost(), tcp2.GetPort(), tcp2.GetUseSsl(), tcp2.GetMqttPassword(), tcp2.GetTelegramGrouping().Enabled));
        Assert.Equal(new[] { 4, 5 }, tcp2.GetChannelIds());
        Assert.Equal(new[] { "tcp-rule" }, tcp2.GetFilter());
        // The "web" channel had no kind set, yet it comes back as WEBSERVER.
        Assert.Equal(ChannelBase.AlarmState.WEBSERVER, Assert.IsType<ConfigTemplate>(channels[2]).GetKind());
        var ws2 = (RangeAlarmPrefs)channels[3];
        Assert.Equal(("ws-secret", 3, ChannelBase.AlarmState.FILEIO, false), (ws2.GetPassword(), ws2.GetHourCount(), ws2.GetMode(), ws2.IsEnabled()));
        SourceConfiguration endpoint2 = Assert.Single(settings.GetSources());
        // The endpoint keeps its uid across the reload, not just its label.
        Assert.Equal(("alarms", endpoint.GetUid()), (endpoint2.GetLabel(), endpoint2.GetUid()));
        Assert.Equal(new[] { tcp.GetUniqueId(), ws.GetUniqueId() }, endpoint2.GetChannelIds());
        Assert.Equal(new[] { "endpoint-rule" }, endpoint2.GetFilters());
        Assert.True(settings.GetUseEndPoints());
        plugin.Dispose();
        File.Delete(file);
    }

    [Fact]
    public void LoadingDropsUnknownKindsAndMissingSectionsAndRewritesTheCounts()
    {
        string file = NewFile();
        var storage = new FileConfigurationStorage(file);
        var settings = new AppConfiguration(storage);
        settings.SetChannels(new ChannelBase[] { new ConfigTemplate(), new ConfigTemplate() });
        settings.SetSources(new[] { new SourceConfiguration(), new SourceConfiguration() });
        // In the file, two index-1 sections are damaged: one gets the value 9 under a StringTable
        // key, and the other is removed. Each list started with two entries, so each should keep
        // exactly one.
        storage.GetSection(StringTable.Get(-1719608781) + "1").Write(StringTable.Get(-1719609093), 9);
        storage.RemoveSection(StringTable.Get(-1719608871) + "1");
        var logged = new List<string>();
        // Every log line written during the reload is collected, to catch the line that names the
        // rejected value 9.
        Action<LogSeverity, string> log = (severity, line) => logged.Add(line);
        BosMonLog.Written += log;
        try
        {
            settings = new AppConfiguration(new FileConfigurationStorage(file));
        }
        finally
        {
            // The handler is removed even if loading throws, so later tests do not collect into
            // this list.
            BosMonLog.Written -= log;
        }
        Assert.Single(settings.GetChannels());
        Assert.Single(settings.GetSources());
        Assert.Contains(logged, line => line.EndsWith(StringTable.Get(-1719608712) + 9));
        storage = new FileConfigurationStorage(file);
        // A fresh storage object reads the file as loading left it. Both stored counts now read 1,
        // the number of entries kept, not the 2 that were written.
        Assert.Equal((1, 1), (storage.ReadInteger(StringTable.Get(-1719608829)), storage.ReadInteger(StringTable.Get(-1719608792))));
        File.Delete(file);
    }

    [Fact]
    public void EntriesAfterADroppedOneAreStoredUnderTheFreedIndexes()
    {
        string file = NewFile();
        var storage = new FileConfigurationStorage(file);
        var settings = new AppConfiguration(storage);
        settings.SetChannels(new[] { "a", "b", "c" }.Select(label => { var channel = new ConfigTemplate(); channel.SetLabel(label); return (ChannelBase)channel; }).ToArray());
        settings.SetSources(new[] { "x", "y", "z" }.Select(label => { var source = new SourceConfiguration(); source.SetLabel(label); return source; }).ToArray());
        // Damages index 1 the same way as the test above, leaving indexes 0 and 2 intact.
        storage.GetSection(StringTable.Get(-1719608781) + "1").Write(StringTable.Get(-1719609093), 9);
        storage.RemoveSection(StringTable.Get(-1719608871) + "1");
        // The second pass reads the file again as the first load left it. Labels a,c and x,z on
        // both passes show that the entry that was at index 2 can still be found after the counts
        // drop to 2.
        for (int load = 0; load < 2; load++)
        {
            settings = new AppConfiguration(new FileConfigurationStorage(file));
            Assert.Equal(new[] { "a", "c" }, settings.GetChannels().Select(channel => channel.GetLabel()));
            Assert.Equal(new[] { "x", "z" }, settings.GetSources().Select(source => source.GetLabel()));
        }
        File.Delete(file);
    }

    [Fact]
    public void EndpointLoadDropsZeroAndRepeatedChannelIds()
    {
        string file = NewFile();
        IBosMonConfigurationStorage section = new FileConfigurationStorage(file).AddSection("endpoint");
        // Stored ids 3, 0, 3, 7 should load as 3, 7: the zero and the second 3 are dropped, and
        // the order of first occurrences is kept.
        int[] stored = { 3, 0, 3, 7 };
        for (int i = 0; i < stored.Length; i++)
            section.Write(StringTable.Get(-1719609123) + i, stored[i]);
        section.Write(StringTable.Get(-1719609042), stored.Length);

        var endpoint = new SourceConfiguration(section);
        Assert.Equal(new[] { 3, 7 }, endpoint.GetChannelIds());
        // No uid was stored, yet loading gives the endpoint a positive one.
        Assert.True(endpoint.GetUid() > 0);
        section = new FileConfigurationStorage(file).GetSection("endpoint");
        // Reopening the file shows that loading wrote back the count 2 and the new uid, so the
        // next load starts from the repaired data.
        Assert.Equal((2, endpoint.GetUid()), (section.ReadInteger(StringTable.Get(-1719609042)), section.ReadInteger(StringTable.Get(-1719602147))));
        Assert.Equal(new[] { 3, 7 }, new SourceConfiguration(section).GetChannelIds());
        File.Delete(file);
    }

    [Fact]
    public void SettersRefuseValuesOutOfRange()
    {
        var stream = new MonitorSettingsTemplate();
        var ws = new RangeAlarmPrefs();
        var extended = new ExtendedConfiguration();
        // Covers both kinds of bound: zero refused where a value must be positive (ids, ports,
        // timeouts, buffer size), and -1 refused where zero is allowed. Lines at the end set zero
        // on three of the second kind to show that zero passes.
        Assert.Throws<BosMonArgumentException>(() => stream.SetUniqueId(0));
        Assert.Throws<BosMonArgumentException>(() => stream.SetPort(0));
        // Each class refuses a different mode: this one refuses FILEIO, while RangeAlarmPrefs
        // refuses HTTP.
        Assert.Throws<BosMonArgumentException>(() => stream.SetMode(ChannelBase.AlarmState.FILEIO));
        Assert.Throws<BosMonArgumentException>(() => stream.SetTimeoutMs(0));
        Assert.Throws<BosMonArgumentException>(() => stream.SetIdleTimeoutMs(0));
        Assert.Throws<BosMonArgumentException>(() => stream.SetHourCount(-1));
        Assert.Throws<BosMonArgumentException>(() => stream.SetHistoryLimit(-1));
        Assert.Throws<BosMonArgumentException>(() => ws.SetMode(ChannelBase.AlarmState.HTTP));
        Assert.Throws<BosMonArgumentException>(() => ws.SetHourCount(-1));
        Assert.Throws<BosMonArgumentException>(() => ws.SetLineCount(-1));
        Assert.Throws<BosMonArgumentException>(() => ws.SetTimeoutMs(0));
        Assert.Throws<BosMonArgumentException>(() => ws.SetRetryIntervalMs(0));
        Assert.Throws<BosMonArgumentException>(() => extended.SetBufferSize(0));
        Assert.Throws<BosMonArgumentException>(() => extended.SetTimeout(-1));
        Assert.Throws<BosMonArgumentException>(() => extended.SetRetryCount(-1));
        Assert.Throws<BosMonArgumentNullException>(() => new ConfigTemplate(null));
        Assert.Throws<BosMonArgumentNullException>(() => new SourceConfiguration((IBosMonConfigurationStorage)null));
        // The defaults: HTTP for this class, NETWORKIO for RangeAlarmPrefs, and a 30000 ms
        // timeout.
        Assert.Equal((ChannelBase.AlarmState.HTTP, ChannelBase.AlarmState.NETWORKIO, 30000), (stream.GetMode(), ws.GetMode(), stream.GetTimeoutMs()));
        stream.SetHourCount(0);
        ws.SetHourCount(0);
        extended.SetTimeout(0);
    }

    [Fact]
    public void LoadingRepairsStoredValuesOutOfRange()
    {
        string file = NewFile();
        var storage = new FileConfigurationStorage(file);
        IBosMonConfigurationStorage streamSection = storage.AddSection("stream"), wsSection = storage.AddSection("ws");
        // Attaching storage comes first. The raw values written after it replace whatever it
        // stored, so the file holds exactly the bad values.
        new MonitorSettingsTemplate().SetStorage(streamSection);
        new RangeAlarmPrefs().SetStorage(wsSection);
        foreach (var (key, value) in new[] { ("Application.LastLoadHour.Count", "-5"), ("Application.LastLoadHour.Last", "-1"), ("Application.LastLoadHour.Mode", "9"), ("Application.LastLoadHour.Enable", "True"), ("AutoLoad.Interval", "0"), ("AutoConnect.Interval", "-3"), ("Application.CurrentLogFile", "not-encrypted!") })
            streamSection.Write(key, value);
        // The keys are the values of private fields, looked up by their names through
        // RangeAlarmPrefsKey.
        foreach (var (key, value) in new[] { ("STR_LoadFromVar", "-2"), ("STR_LoadToVar", "-1"), ("STR_LoadModeVar", "hourly"), ("STR_LoadHourVar", "True"), ("STR_SendBufferedKeyInterval", "0"), ("STR_AliveTimeoutVar", "-1") })
            wsSection.Write(RangeAlarmPrefsKey(key), value);

        bool errorShown = false;
        // A form opens while this section loads. Closing it lets the modal call return, and
        // errorShown records that it opened. Without the drive action, the load would block the
        // test.
        var stream = RunningPlugin.WhenShown<Form, MonitorSettingsTemplate>(box => { errorShown = true; box.Close(); }, () => new MonitorSettingsTemplate(streamSection));
        // Each bad value ends up in range. Negative counts become 0, the unknown mode becomes ALL,
        // the flag becomes false, timeouts take their defaults of 30000 and 90000, and the stored
        // secret becomes empty.
        Assert.Equal((0, 0, MonitorSettingsTemplate.LOAD_MODES.ALL, false, 30000, 90000, ""), (stream.GetHourCount(), stream.GetHistoryLimit(), stream.GetLoadMode(), stream.GetReloadOnChange(), stream.GetTimeoutMs(), stream.GetIdleTimeoutMs(), stream.GetStoredSecret()));
        Assert.True(errorShown);
        // This load runs outside WhenShown, so a modal form opened here would block the test.
        var ws = new RangeAlarmPrefs(wsSection);
        Assert.Equal((0, 0, RangeAlarmPrefs.LOAD_MODES.ALL, false, 30000, 90000), (ws.GetHourCount(), ws.GetLineCount(), ws.GetLoadMode(), ws.IsReloadOnChange(), ws.GetTimeoutMs(), ws.GetRetryIntervalMs()));
        storage = new FileConfigurationStorage(file);
        // Reading a fresh storage object shows the repaired timeouts were written back to the
        // file, not only fixed in memory.
        Assert.Equal((30000, 90000), (storage.GetSection("stream").ReadInteger("AutoLoad.Interval"), storage.GetSection("stream").ReadInteger("AutoConnect.Interval")));
        Assert.Equal((30000, 90000), (storage.GetSection("ws").ReadInteger(RangeAlarmPrefsKey("STR_SendBufferedKeyInterval")), storage.GetSection("ws").ReadInteger(RangeAlarmPrefsKey("STR_AliveTimeoutVar"))));
        File.Delete(file);
    }

    [Fact]
    public void CopyFromTakesOverTheTimeoutsAndFlagsItsDialogDoesNotShow()
    {
        string file = NewFile();
        var storage = new FileConfigurationStorage(file);
        var stream = new MonitorSettingsTemplate();
        var ws = new RangeAlarmPrefs();
        stream.SetStorage(storage.AddSection("stream"));
        ws.SetStorage(storage.AddSection("ws"));
        var streamEdit = new MonitorSettingsTemplate();
        var wsEdit = new RangeAlarmPrefs();
        // Each edit object takes a value different from its default for one flag and two timeouts.
        // A field left out by CopyFrom would therefore come back with its default and fail the
        // comparison.
        streamEdit.SetAutoReload(false);
        streamEdit.SetTimeoutMs(1000);
        streamEdit.SetIdleTimeoutMs(2000);
        wsEdit.SetEnabledByDefault(false);
        wsEdit.SetTimeoutMs(3000);
        wsEdit.SetRetryIntervalMs(4000);
        stream.CopyFrom(streamEdit);
        ws.CopyFrom(wsEdit);
        // The stored objects are read from a fresh storage object, so the check covers what
        // CopyFrom wrote to the file.
        storage = new FileConfigurationStorage(file);
        stream = new MonitorSettingsTemplate(storage.GetSection("stream"));
        ws = new RangeAlarmPrefs(storage.GetSection("ws"));
        Assert.Equal((false, 1000, 2000, false, 3000, 4000), (stream.GetAutoReload(), stream.GetTimeoutMs(), stream.GetIdleTimeoutMs(), ws.IsEnabledByDefault(), ws.GetTimeoutMs(), ws.GetRetryIntervalMs()));
        File.Delete(file);
    }
}
