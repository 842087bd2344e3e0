using BosMon.Exceptions;
using BosMon.Host;
using System.IO;
using System.Net;
using System.Net.Http;
using TelegramNetIO;
using TelegramsEvents;
using Xunit;

public class PluginLifecycleTests
{
    [Fact]
    public void HostInitializesStartsAndStopsThePlugin()
    {
        var file = Path.GetTempFileName();
        var plugin = new TelegramNetIOPlugin();
        var host = new StandInHost();
        // Each refusal is checked before the host and storage are set, so the missing host and
        // then the missing storage are each the reason for the failure.
        Assert.Throws<BosMonInternalException>(() => plugin.StartPlugin());
        Assert.Throws<BosMonArgumentNullException>(() => plugin.InitializePlugin());
        plugin.PluginHost = host;
        Assert.Throws<BosMonArgumentNullException>(() => plugin.InitializePlugin());
        plugin.ConfigurationStorage = new FileConfigurationStorage(file);
        // Storage can be assigned only once, and the host can never be reset to null.
        Assert.Throws<BosMonInternalException>(() => plugin.ConfigurationStorage = new FileConfigurationStorage(file));
        Assert.Throws<BosMonArgumentNullException>(() => plugin.PluginHost = null);

        int port = RunningPlugin.StartWebServer(host);
        host.WebServerPlugin.IsAuthenticationEnabled = false;
        var client = new HttpClient();
        // Only the status code is compared: Forbidden means the path is registered, NotFound means
        // it is gone.
        HttpStatusCode Get(string path) => client.GetAsync("http://127.0.0.1:" + port + path).Result.StatusCode;

        plugin.InitializePlugin();
        Assert.Same(plugin, TelegramNetIOPlugin.GetInstance());
        // A second initialization is refused.
        Assert.Throws<BosMonInternalException>(() => plugin.InitializePlugin());
        plugin.StartPlugin();
        // Providers, preferences pages, the alarm action and the web pages are registered.
        Assert.Equal(4, host.InputProviders.Count);
        Assert.Equal(2, host.PreferencesPages.Count);
        Assert.Contains(TelegramsEventsPlugin.GetInstance().ActionProviders, provider => provider is ActionExecutor);
        Assert.Equal(HttpStatusCode.Forbidden, Get("/telegramchunked"));
        Assert.Equal(HttpStatusCode.Forbidden, Get("/alarmchannel.xml"));

        plugin.StopPlugin();
        Assert.Empty(host.InputProviders);
        Assert.Empty(host.PreferencesPages);
        Assert.DoesNotContain(TelegramsEventsPlugin.GetInstance().ActionProviders, provider => provider is ActionExecutor);
        Assert.Equal(HttpStatusCode.NotFound, Get("/telegramchunked"));
        Assert.Equal(HttpStatusCode.NotFound, Get("/alarmchannel.xml"));
        plugin.Dispose();
        host.StopWebServer();
        // GetInstance returns null only after Dispose, not after StopPlugin.
        Assert.Null(TelegramNetIOPlugin.GetInstance());
        Assert.Throws<BosMonInternalException>(() => plugin.StartPlugin());
    }
}
