using BosMon.Data;
using BosMon.Host;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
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

    /// <summary>Starts the host's web server on a free port of 127.0.0.1; the port.</summary>
    public static int StartWebServer(StandInHost host)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        host.StartWebServer(port);
        return port;
    }

    /// <summary>
    /// Runs <paramref name="open"/>, which shows a <typeparamref name="TForm"/> modally, and
    /// <paramref name="drive"/> on that form once it shows, when the UI is idle; what open returns.
    /// A dialog that drive opens is driven by a WhenShown of its own inside drive.
    /// </summary>
    public static TResult WhenShown<TForm, TResult>(Action<TForm> drive, Func<TResult> open) where TForm : Form
    {
        EventHandler idle = null;
        idle = (sender, e) =>
        {
            TForm form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
            if (form == null)
                return;
            Application.Idle -= idle;
            drive(form);
        };
        Application.Idle += idle;
        try { return open(); }
        finally { Application.Idle -= idle; }
    }

    public static void WhenShown<TForm>(Action<TForm> drive, Action open) where TForm : Form => WhenShown<TForm, bool>(drive, () => { open(); return true; });

    public virtual void Dispose()
    {
        plugin.Dispose();
    }
}
