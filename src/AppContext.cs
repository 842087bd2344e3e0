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

    private AppConfiguration settings;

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
        started = true;
        return Task.CompletedTask;
    }

    public Task stopPluginAsync()
    {
        started = false;
        return Task.CompletedTask;
    }
}
