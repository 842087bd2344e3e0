using BosMon.Exceptions;
using BosMon.Host;
using System.IO;
using TelegramNetIO;
using Xunit;

public class PluginLifecycleTests
{
    [Fact]
    public void HostInitializesStartsAndStopsThePlugin()
    {
        var file = Path.GetTempFileName();
        var plugin = new TelegramNetIOPlugin();
        Assert.Throws<BosMonInternalException>(() => plugin.StartPlugin());
        Assert.Throws<BosMonArgumentNullException>(() => plugin.InitializePlugin());
        plugin.PluginHost = new StandInHost();
        Assert.Throws<BosMonArgumentNullException>(() => plugin.InitializePlugin());
        plugin.ConfigurationStorage = new FileConfigurationStorage(file);
        Assert.Throws<BosMonInternalException>(() => plugin.ConfigurationStorage = new FileConfigurationStorage(file));
        Assert.Throws<BosMonArgumentNullException>(() => plugin.PluginHost = null);

        plugin.InitializePlugin();
        Assert.Same(plugin, TelegramNetIOPlugin.GetInstance());
        Assert.Throws<BosMonInternalException>(() => plugin.InitializePlugin());
        plugin.StartPlugin();
        plugin.StopPlugin();
        plugin.Dispose();
        Assert.Null(TelegramNetIOPlugin.GetInstance());
        Assert.Throws<BosMonInternalException>(() => plugin.StartPlugin());
    }
}
