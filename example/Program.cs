// The host example: builds the stand-in host, loads the plug-in into it and reads typed commands.
// Usage: ExampleHost [--port N] [--settings FILE]   (--port starts the web server on 127.0.0.1)
using BosMon.Host;
using BosMon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using TelegramNetIO;

/// <summary>
/// Handlers reach the shared fields below, and Main sets those fields before it reads the first
/// command.
/// </summary>
static class Program
{
    static StandInHost host;
    static TelegramNetIOPlugin plugin;
    static TelegramsEvents.TelegramsEventsPlugin alarms;
    /// <summary>
    /// Null unless --port is given, and then the web server is never started.
    /// </summary>
    static int? port;
    /// <summary>
    /// Also the base of the alarm plug-in's file: Main drops the extension and appends
    /// "-alarms.xml".
    /// </summary>
    static string settingsFile = "telegramnetio-settings.xml";
    /// <summary>
    /// Holds only the alarms fired by the fire command in this run, so the alarms command can show
    /// their activities later.
    /// </summary>
    static readonly List<TelegramsEvents.AlarmEvent> fired = new List<TelegramsEvents.AlarmEvent>();

    /// <summary>
    /// Each handler gets the whole word array with the command name at index 0, so arguments start
    /// at a[1]; a missing argument throws, and the loop in Main prints that as an error. If the
    /// dialog opened by add does not end with OK, the new source is deleted again. The quit handler
    /// does nothing because Main leaves before the lookup.
    /// </summary>
    static readonly Dictionary<string, (string help, Action<string[]> run)> commands = new Dictionary<string, (string, Action<string[]>)>
    {
        ["help"] = ("list the commands", a => Help()),
        ["settings"] = ("print the stored settings (channels, endpoints) as kept in the settings file", a => Console.WriteLine(plugin.ConfigurationStorage)),
        ["providers"] = ("list the input providers the plug-in registered", a => ListProviders()),
        ["sources"] = ("list the telegram sources", a => ListSources()),
        ["add"] = ("add N: create a source through provider N and open its dialog", a => { var source = host.InputProviders[int.Parse(a[1])].CreateSettings(); if (source != null && source.Provider.EditSettings(source) != System.Windows.Forms.DialogResult.OK) source.Provider.DeleteSettings(source); }),
        ["edit"] = ("edit ID: open the dialog of source ID", a => FindSource(a[1]).Provider.EditSettings(FindSource(a[1]))),
        ["delete"] = ("delete ID: delete source ID through its provider", a => FindSource(a[1]).Provider.DeleteSettings(FindSource(a[1]))),
        ["quit"] = ("stop the plug-in and leave", a => { }),
        ["account"] = ("account NAME PASSWORD [TAG|/PATH ...]: add (or replace) an account; no NAME lists them", Account),
        ["auth"] = ("auth on|off: whether the web server needs an account's Basic credentials", a => host.WebServerPlugin.IsAuthenticationEnabled = a[1] == "on"),
        ["prefs"] = ("open the plug-in's preferences pages; OK saves them", a => Preferences()),
        ["registration"] = ("registration on|off [prevent|allow] [PASSWORD]: device registration, re-registration of locked accounts, password for accounts without one", Registration),
        ["action"] = ("edit the plug-in's alarm action (the alarm and the action are created in the alarm plug-in if there is none)", a => EditAction()),
        ["fire"] = ("fire TEXT...: fire the alarm; its content is a POCSAG telegram with the text", Fire),
        ["alarms"] = ("list the alarms fired in this run with each activity's state", a => fired.ForEach(e => Console.WriteLine($"  alarm {e.Id}: {string.Join(", ", e.Activities.Select(x => x.Description + " " + x.State))}"))),
    };

    /// <summary>
    /// The commands open Windows Forms dialogs, and these expect a single-threaded apartment on the
    /// main thread.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // Reads options as name/value pairs; a trailing name without a value is ignored, so
        // "--port" alone starts with the defaults. A port that is not a number makes int.Parse
        // throw before anything starts.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--settings") settingsFile = args[i + 1];
            else { Console.Error.WriteLine("usage: ExampleHost [--port N] [--settings FILE]"); return 2; }
        }
        // Exceptions on the Windows Forms thread are shown in the error box.
        System.Windows.Forms.Application.ThreadException += (sender, e) => BosMon.Gui.BosMonErrorBox.Show(e.Exception);
        host = new StandInHost();
        host.Message += line => Console.WriteLine("[host] " + line);
        BosMonLog.Written += (severity, line) => Console.WriteLine($"[log {severity}] {line}");
        // The web server is started before the plug-in starts, and only with --port.
        if (port != null)
            host.StartWebServer(port.Value);
        // With the default settings file this opens "telegramnetio-settings-alarms.xml". The alarm
        // plug-in is created before the plug-in starts, because that start hands the plug-in's
        // action to the alarm plug-in.
        alarms = new TelegramsEvents.TelegramsEventsPlugin(new FileConfigurationStorage(System.IO.Path.ChangeExtension(settingsFile, null) + "-alarms.xml"));
        plugin = new TelegramNetIOPlugin();
        // The host and the storage must be set before InitializePlugin and StartPlugin, since the
        // start builds its settings from ConfigurationStorage.
        plugin.PluginHost = host;
        plugin.ConfigurationStorage = new FileConfigurationStorage(settingsFile);
        plugin.InitializePlugin();
        plugin.StartPlugin();
        Console.WriteLine($"{plugin.PluginName} initialized and started (web server {(port == null ? "off" : "127.0.0.1:" + port)}, settings {settingsFile}); type help");
        string line;
        // ReadLine returns null at end of input, which leads to the same shutdown as quit.
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces are dropped, so "  add   0" gives ["add", "0"]. No argument can
            // contain a space.
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // Checked before the lookup, so the quit entry's empty handler never runs.
            if (words[0] == "quit") break;
            if (!commands.TryGetValue(words[0], out var command)) { Console.WriteLine("unknown command; type help"); continue; }
            // Bad numbers, missing arguments and unknown IDs are printed, and the loop goes on.
            try { command.run(words); }
            catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
        }
        // The plug-in is stopped and disposed before the web server stops.
        plugin.StopPlugin();
        plugin.Dispose();
        host.StopWebServer();
        Console.WriteLine("stopped");
        return 0;
    }

    static void ListProviders()
    {
        // The printed index is the N that "add N" expects.
        for (int i = 0; i < host.InputProviders.Count; i++)
            Console.WriteLine($"  {i}: {host.InputProviders[i].Name} ({host.InputProviders[i].Category})");
    }

    static void ListSources()
    {
        // A state is shown only for sources that are IMonitoredSource; for others the parentheses
        // stay empty.
        foreach (var source in host.EventProcessor.Sources)
            Console.WriteLine($"  {source.Id}: {source.SourceName} - {source.Description} ({(source as BosMon.Data.IMonitoredSource)?.SourceState})");
    }

    static BosMon.Data.ITelegramSource FindSource(string id)
    {
        // A non-numeric ID makes int.Parse throw, and an unknown number throws ArgumentException;
        // the command loop reports both.
        if (!host.EventProcessor.Sources.TryGetValue(int.Parse(id), out var source))
            throw new ArgumentException("no source " + id);
        return source;
    }

    static void Account(string[] a)
    {
        var accessManager = host.GetAccessManager();
        // "account bob pw ops /api" adds bob with tag "ops" (looked up or created) and path
        // "/api". A lone "account" only lists, two words throw, and the list is printed after
        // every add.
        if (a.Length >= 3)
        {
            var rest = a.Skip(3).ToArray();
            accessManager.Accounts.Add(a[1], a[2], rest.Where(w => !w.StartsWith("/")).Select(accessManager.GetOrAddTag), rest.Where(w => w.StartsWith("/")));
        }
        else if (a.Length != 1)
            throw new ArgumentException("account NAME PASSWORD [TAG|/PATH ...]");
        foreach (var account in accessManager.Accounts.Get<BosMon.UserManagement.Account>())
            Console.WriteLine($"  {account.Id} {account.UserName} tags: {string.Join(",", account.Qualifiers.Select(t => t.Name))} paths: {string.Join(",", account.AllowedPaths)}");
    }

    static void Preferences()
    {
        // The dialog is disposed after it closes, whatever the result.
        using (var dialog = new PreferencesDialog(host))
            Console.WriteLine(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? "preferences saved" : "preferences not saved");
    }

    static void Registration(string[] a)
    {
        var accessManager = host.GetAccessManager();
        // Arguments are positional: any word other than "on" turns registration off, and any word
        // other than "prevent" allows re-registration. A password given once stays until another
        // one is given.
        if (a.Length > 1) accessManager.AllowDeviceRegistration = a[1] == "on";
        if (a.Length > 2) accessManager.PreventDeviceReregistration = a[2] == "prevent";
        if (a.Length > 3) accessManager.DefaultRegistrationPassword = a[3];
        Console.WriteLine($"  registration {(accessManager.AllowDeviceRegistration ? "on" : "off")}, re-registration {(accessManager.PreventDeviceReregistration ? "prevented" : "allowed")}, password {(string.IsNullOrEmpty(accessManager.DefaultRegistrationPassword) ? "none" : "set")}");
    }

    /// <summary>
    /// Fire and EditAction share this alarm: the first stored one, or a new alarm named "alarm".
    /// </summary>
    static TelegramsEvents.Prefs.IAlarmSettings Alarm() => alarms.AlarmSettings.FirstOrDefault() ?? alarms.AddAlarm("alarm");

    static void EditAction()
    {
        var alarm = Alarm();
        // Single throws when the alarm plug-in has no action provider or more than one; the
        // command loop reports it.
        var action = alarm.ActionSettings.FirstOrDefault() ?? alarms.AddAction(alarm, alarms.ActionProviders.Single());
        Console.WriteLine($"action {action.Id}: {action.EditAction()}, {action.Name}, {(action.Enabled ? "enabled" : "disabled")}");
    }

    static void Fire(string[] a)
    {
        // The text is the words after "fire" joined by single spaces, so "fire" alone gives an
        // empty text.
        var telegram = new BosMon.Data.Telegrams.PocsagTelegram(DateTime.Now.Ticks, "1234567", string.Join(" ", a.Skip(1)), "a", 0, 0);
        var alarm = alarms.Fire(Alarm(), "example", telegram);
        fired.Add(alarm);
        Console.WriteLine($"alarm {alarm.Id} fired: {telegram}; activities: {string.Join(", ", alarm.Activities.Select(x => x.Description))}");
    }

    static void Help()
    {
        // Keys are left-aligned in 12 columns, in the order the dictionary enumerates them.
        foreach (var c in commands)
            Console.WriteLine($"  {c.Key,-12} {c.Value.help}");
    }
}
