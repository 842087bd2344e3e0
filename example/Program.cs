// The host example: builds the stand-in host, loads the plug-in into it and reads typed commands.
// Usage: ExampleHost [--port N] [--settings FILE]   (binds to 127.0.0.1 only)
using BosMon.Host;
using BosMon.Utils;
using System;
using System.Collections.Generic;
using TelegramNetIO;

static class Program
{
    static StandInHost host;
    static TelegramNetIOPlugin plugin;
    static int port = 8080;
    static string settingsFile = "telegramnetio-settings.xml";

    static readonly Dictionary<string, (string help, Action<string[]> run)> commands = new Dictionary<string, (string, Action<string[]>)>
    {
        ["help"] = ("list the commands", a => Help()),
        ["settings"] = ("print the stored settings (channels, endpoints) as kept in the settings file", a => Console.WriteLine(plugin.ConfigurationStorage)),
        ["providers"] = ("list the input providers the plug-in registered", a => ListProviders()),
        ["sources"] = ("list the telegram sources", a => ListSources()),
        ["add"] = ("add N: create a source through provider N and open its dialog", a => { var source = host.InputProviders[int.Parse(a[1])].CreateSettings(); if (source != null) source.Provider.EditSettings(source); }),
        ["edit"] = ("edit ID: open the dialog of source ID", a => FindSource(a[1]).Provider.EditSettings(FindSource(a[1]))),
        ["delete"] = ("delete ID: delete source ID through its provider", a => FindSource(a[1]).Provider.DeleteSettings(FindSource(a[1]))),
        ["quit"] = ("stop the plug-in and leave", a => { }),
    };

    [STAThread]
    static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--settings") settingsFile = args[i + 1];
            else { Console.Error.WriteLine("usage: ExampleHost [--port N] [--settings FILE]"); return 2; }
        }
        host = new StandInHost();
        host.Message += line => Console.WriteLine("[host] " + line);
        BosMonLog.Written += (severity, line) => Console.WriteLine($"[log {severity}] {line}");
        plugin = new TelegramNetIOPlugin();
        plugin.PluginHost = host;
        plugin.ConfigurationStorage = new FileConfigurationStorage(settingsFile);
        plugin.InitializePlugin();
        plugin.StartPlugin();
        Console.WriteLine($"{plugin.PluginName} initialized and started (127.0.0.1:{port}, settings {settingsFile}); type help");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            if (!commands.TryGetValue(words[0], out var command)) { Console.WriteLine("unknown command; type help"); continue; }
            try { command.run(words); }
            catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
        }
        plugin.StopPlugin();
        plugin.Dispose();
        Console.WriteLine("stopped");
        return 0;
    }

    static void ListProviders()
    {
        for (int i = 0; i < host.InputProviders.Count; i++)
            Console.WriteLine($"  {i}: {host.InputProviders[i].Name} ({host.InputProviders[i].Category})");
    }

    static void ListSources()
    {
        foreach (var source in host.EventProcessor.Sources)
            Console.WriteLine($"  {source.Id}: {source.SourceName} - {source.Description} ({(source as BosMon.Data.IMonitoredSource)?.SourceState})");
    }

    static BosMon.Data.ITelegramSource FindSource(string id)
    {
        if (!host.EventProcessor.Sources.TryGetValue(int.Parse(id), out var source))
            throw new ArgumentException("no source " + id);
        return source;
    }

    static void Help()
    {
        foreach (var c in commands)
            Console.WriteLine($"  {c.Key,-12} {c.Value.help}");
    }
}
