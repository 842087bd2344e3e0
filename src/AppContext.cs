using BosMon.Data;
using BosMon.Data.Processors;
using BosMon.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelegramNetIO;

/// <summary>
/// The plug-in's hub: created by TelegramNetIOPlugin.InitializePlugin, started and stopped with
/// the plug-in. It keeps the settings, the input providers and one source per stored channel.
/// </summary>
public partial class AppContext
{
    private readonly TelegramNetIOPlugin plugin;

    private AppConfiguration settings;

    private readonly List<ITelegramInputProvider> providers = new List<ITelegramInputProvider>();

    private readonly List<TelegramSourceBase> sources = new List<TelegramSourceBase>();

    private readonly SettingsProvider inputProvider;

    private readonly WebSocketInputProvider webSocketProvider;

    private readonly TelegramInputProvider webInputProvider;

    private readonly TelegramStreamProvider streamProvider;

    /// <summary>
    /// Streams every telegram to the accounts that ask; its router keeps the last 1000 for replay.
    /// </summary>
    private readonly ChunkedTelegramPage chunkedPage;

    /// <summary>
    /// The sources' timers; its timer runs while a callback is registered.
    /// </summary>
    internal static readonly TimedCallbackScheduler Timers = new TimedCallbackScheduler();

    public AppContext(TelegramNetIOPlugin plugin)
    {
        this.plugin = plugin;
        providers.Add(inputProvider = new SettingsProvider(this));
        providers.Add(webSocketProvider = new WebSocketInputProvider(this));
        providers.Add(webInputProvider = new TelegramInputProvider(this));
        providers.Add(streamProvider = new TelegramStreamProvider(this));
        chunkedPage = new ChunkedTelegramPage(this, new RequestRouter(1000));
        CreateAlarmChannel();
    }

    /// <summary>
    /// The running plug-in's telegram processor: its sources and unique timestamps.
    /// </summary>
    internal static ITelegramEventProcessor GetTelegramSources()
    {
        return TelegramNetIOPlugin.GetInstance().PluginHost.GetEventProcessor(StringTable.Get(-1719609801)) as ITelegramEventProcessor;
    }

    internal TelegramStreamProvider GetStreamProvider()
    {
        return streamProvider;
    }

    internal SettingsProvider GetInputProvider()
    {
        return inputProvider;
    }

    public IBosMonHost GetPluginHost()
    {
        return plugin.PluginHost;
    }

    public HttpServer.IBosMonWebServer GetWebServer()
    {
        return GetPluginHost().GetWebServer();
    }

    /// <summary>
    /// The provider of the WebSocket client sources.
    /// </summary>
    internal WebSocketInputProvider GetWebSocketProvider()
    {
        return webSocketProvider;
    }

    /// <summary>
    /// The plug-in's settings, loaded from its ConfigurationStorage when the plug-in starts.
    /// </summary>
    internal AppConfiguration GetSettings()
    {
        return settings;
    }

    /// <summary>
    /// Writes the settings storage now (every setter has already written its value into it).
    /// </summary>
    public void SaveSettings()
    {
        plugin.ConfigurationStorage.Save();
    }

    public Task startPluginAsync()
    {
        settings = new AppConfiguration(plugin.ConfigurationStorage);
        foreach (ITelegramInputProvider provider in providers)
            GetPluginHost().RegisterInputProvider(provider);
        chunkedPage.Register(GetWebServer());
        foreach (ChannelBase channel in settings.GetChannels())
        {
            TelegramSourceBase source = CreateSource(channel);
            if (source != null)
                AttachSource(source, true);
        }
        StartTelegramIO();
        if (settings.GetUseEndPoints())
            InitializeEndPoints();
        OfferPreferencesPages();
        StartAlarmChannel();
        return Task.CompletedTask;
    }

    public Task stopPluginAsync()
    {
        WithdrawPreferencesPages();
        StopTelegramIO();
        StopAlarmChannel();
        foreach (TelegramSourceBase source in sources.ToArray())
            DetachSource(source);
        chunkedPage.FlushChannels();
        chunkedPage.Unregister();
        foreach (ITelegramInputProvider provider in providers)
            GetPluginHost().UnregisterInputProvider(provider);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The source for a stored channel, chosen by the channel's settings class.
    /// </summary>
    private TelegramSourceBase CreateSource(ChannelBase channel)
    {
        switch (channel)
        {
            case SettingsData tcpSettings:
                return new TelegramSocketChannel(this, tcpSettings);
            case RangeAlarmPrefs rangeAlarmPrefs:
                return new WebSocketInChannel(this, rangeAlarmPrefs);
            case ConfigTemplate webSettings:
                return new ChannelSource(this, webSettings, webInputProvider);
            case MonitorSettingsTemplate streamSettings:
                return new TelegramStreamChannel(this, streamSettings);
        }
        return null;
    }

    /// <summary>
    /// The web input channels' sources.
    /// </summary>
    internal IEnumerable<ChannelSource> GetInChannels()
    {
        return sources.OfType<ChannelSource>();
    }

    /// <summary>
    /// A provider made a new source: its channel joins the stored list; it is started only when
    /// asked, since a new source still has default settings.
    /// </summary>
    internal void DoCallAllSourcesSourceAdded(TelegramSourceBase source, bool start)
    {
        settings.SetChannels(settings.GetChannels().Append(((IConnectionEvents)source).GetSettings()).ToArray());
        AttachSource(source, start);
    }

    /// <summary>
    /// A source's settings were edited: they are stored again and the source restarts with them.
    /// </summary>
    internal void DoCallAllSourcesSourceUpdated(TelegramSourceBase source)
    {
        settings.SetChannels(settings.GetChannels());
        source.SourceStop();
        source.SourceStart();
    }

    internal void DoCallAllSourcesSourceRemoved(TelegramSourceBase source)
    {
        ChannelBase channel = ((IConnectionEvents)source).GetSettings();
        settings.SetChannels(settings.GetChannels().Where(c => c != channel).ToArray());
        DetachSource(source);
    }

    private void AttachSource(TelegramSourceBase source, bool start)
    {
        sources.Add(source);
        source.AddTelegramReceivedHandler((sender, e) => OnTelegram(source, e.Telegram));
        source.RegisterSource();
        if (start)
            source.SourceStart();
    }

    private void DetachSource(TelegramSourceBase source)
    {
        source.SourceStop();
        source.UnregisterSource();
        sources.Remove(source);
    }

    /// <summary>
    /// Every telegram a source raises goes to the host's telegram processor, and to every account on
    /// the chunked page.
    /// </summary>
    private void OnTelegram(TelegramSourceBase source, BosMon.Data.Telegrams.ITelegram telegram)
    {
        (GetPluginHost().GetEventProcessor(StringTable.Get(-1719609801)) as ITelegramEventProcessor)?.ProcessTelegram(source, telegram);
        chunkedPage.PublishTelegram(source.Id, GetPluginHost().GetAccessManager().Accounts.Get<BosMon.UserManagement.IUserName>().ToArray(), telegram);
    }
}
