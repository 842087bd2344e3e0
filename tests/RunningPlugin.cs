using BosMon.Data;
using BosMon.Host;
using System;
using System.Collections.Concurrent;
using System.Linq;
using TelegramNetIO;

/// <summary>
/// The stand-in host running the plug-in on a settings file, and every telegram its processor
/// gets, as "source name: telegram flags N".
/// </summary>
class RunningPlugin : IDisposable
{
    protected readonly StandInHost host = new StandInHost();
    readonly TelegramNetIOPlugin plugin = new TelegramNetIOPlugin();
    readonly BlockingCollection<string> telegrams = new BlockingCollection<string>();

    public RunningPlugin(string file)
    {
        host.EventProcessor.TelegramEvent += (sender, e) => telegrams.Add(((ITelegramSource)sender).SourceName + ": " + e.Telegram + " flags " + e.Telegram.Flags);
        plugin.PluginHost = host;
        plugin.ConfigurationStorage = new FileConfigurationStorage(file);
        plugin.InitializePlugin();
        plugin.StartPlugin();
    }

    /// <summary>The registered input provider of the given class.</summary>
    public ITelegramInputProvider InputProvider<T>() => host.InputProviders.OfType<T>().Cast<ITelegramInputProvider>().Single();

    /// <summary>The next telegrams, "none" for each that does not come within 5 s.</summary>
    public string[] Next(int count) => Enumerable.Range(0, count).Select(i => telegrams.TryTake(out string t, 5000) ? t : "none").ToArray();

    public int Waiting => telegrams.Count;

    public virtual void Dispose()
    {
        plugin.Dispose();
    }
}
