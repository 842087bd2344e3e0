using BosMon.Plugins;
using System.Threading.Tasks;
using TelegramNetIO;

/// <summary>
/// The plug-in's hub: created by TelegramNetIOPlugin.InitializePlugin, started and stopped with
/// the plug-in.
/// </summary>
public class AppContext
{
    private readonly TelegramNetIOPlugin plugin;

    private bool started;

    public AppContext(TelegramNetIOPlugin plugin)
    {
        this.plugin = plugin;
    }

    public IBosMonHost GetPluginHost()
    {
        return plugin.PluginHost;
    }

    public bool IsStarted()
    {
        return started;
    }

    public Task startPluginAsync()
    {
        started = true;
        return Task.CompletedTask;
    }

    public Task stopPluginAsync()
    {
        started = false;
        return Task.CompletedTask;
    }
}
