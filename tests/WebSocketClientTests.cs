/*
 * Runs TelegramNetIOPlugin inside a StandInHost against TelegramWebSocketServer, a WebSocket
 * server on a free loopback port that records each connection's path and query and broadcasts
 * frames. Start connects the host's TelegramEvent to a blocking queue, then initializes and starts
 * the plug-in on a settings file. Tests add a source through AlarmSettingsForm, store channels in
 * the file before start, or open the form alone. They check the requests sources make, which
 * frames become telegrams, reconnection after a server restart, and the refusal of an empty name.
 */
using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Host;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TelegramNetIO;
using WebSocketSharp.Server;
using Xunit;

/// <summary>
/// Job 4: the plug-in's WebSocket client sources, run by the stand-in host, against a small
/// telegram server on 127.0.0.1.
/// </summary>
public class WebSocketClientTests
{
    /// <summary>
    /// Braces are doubled for string.Format: {0} is the se_id and {1} the sender, e.g. se_id 1 and
    /// "1111".
    /// </summary>
    const string Frame = "{{\"se_id\":{0},\"timestamp\":1700000000,\"sender\":\"{1}\",\"protocol\":1,\"flags\":0}}";

    static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    static (TelegramNetIOPlugin, StandInHost, BlockingCollection<ITelegram>) Start(string file)
    {
        var host = new StandInHost();
        var telegrams = new BlockingCollection<ITelegram>();
        // The handler is attached before the plug-in starts, so no early telegram is missed.
        host.EventProcessor.TelegramEvent += (sender, e) => telegrams.Add(e.Telegram);
        var plugin = new TelegramNetIOPlugin { PluginHost = host, ConfigurationStorage = new FileConfigurationStorage(file) };
        plugin.InitializePlugin();
        plugin.StartPlugin();
        return (plugin, host, telegrams);
    }

    /// <summary>Opens the provider's dialog for the source, lets fill set its controls, then presses OK.</summary>
    static DialogResult EditInDialog(ITelegramSource source, Action<AlarmSettingsForm> fill)
    {
        return RunningPlugin.WhenShown<AlarmSettingsForm, DialogResult>(form =>
        {
            fill(form);
            Field<Button>(form, "mOKButton").PerformClick();
        }, () => source.Provider.EditSettings(source));
    }

    /// <summary>
    /// Fails with "no telegram" if none arrives within the given seconds.
    /// </summary>
    static ITelegram Next(BlockingCollection<ITelegram> telegrams, int seconds = 10)
    {
        Assert.True(telegrams.TryTake(out ITelegram telegram, TimeSpan.FromSeconds(seconds)), "no telegram");
        return telegram;
    }

    [Fact]
    public void FramesWithSeIdOfASourceAddedByTheHostUserBecomeTelegramsAlsoAfterTheServerRestarts()
    {
        string file = Path.GetTempFileName();
        using (var server = new TelegramWebSocketServer("/parlgw/v1/alarms/plain"))
        {
            var (plugin, host, telegrams) = Start(file);
            // CreateSettings already registers the new source with the host, as the next assertion
            // checks.
            ITelegramInputProvider provider = host.InputProviders.Single(p => p.Name == "TelegramNetIO");
            ITelegramSource source = provider.CreateSettings();
            Assert.Contains(source, host.EventProcessor.Sources);
            DialogResult result = EditInDialog(source, form =>
            {
                Field<TextBox>(form, "mCfgNameText").Text = "alarms";
                Field<CheckBox>(form, "mOnlyRangeCheck").Checked = true;
                Field<TextBox>(form, "mHostText").Text = "127.0.0.1";
                Field<TextBox>(form, "mPortText").Text = server.Port.ToString();
                Field<ComboBox>(form, "mLabelText").Text = "alarms";
                // The first label choice together with the label "alarms" gives the path the
                // server serves.
                Field<ComboBox>(form, "cb_choose_label").SelectedIndex = 0;
                Field<CheckBox>(form, "chkb_answer_only_pei").Checked = true; // the system's proxy, without credentials
            });
            Assert.Equal(DialogResult.OK, result);
            // The source connects with an empty id query.
            Assert.Equal("/parlgw/v1/alarms/plain?id=", server.NextRequest());

            server.Send(string.Format(Frame, 1, "1111"));
            // This frame has no se_id at all.
            server.Send(string.Format(Frame, "", "2222").Replace("\"se_id\":,", ""));
            // The same content sent as a binary frame.
            server.Send(Encoding.UTF8.GetBytes(string.Format(Frame, 2, "3333")));
            server.Send("no json");
            // This frame has a se_id but no timestamp, protocol or flags.
            server.Send("{\"se_id\":3,\"sender\":\"4444\"}");
            server.Send(string.Format(Frame, 4, "5555"));
            // Only the complete text frames with a se_id, 1111 and 5555, become telegrams. The
            // frames between them are dropped, and nothing else waits.
            Assert.Equal("1111", Next(telegrams).Address);
            Assert.Equal("5555", Next(telegrams).Address);
            Assert.Empty(telegrams);

            // Restart drops every connection and listens again on the same port. The source has up
            // to 75 s to return with the same request.
            server.Restart();
            Assert.Equal("/parlgw/v1/alarms/plain?id=", server.NextRequest(75));
            server.Send(string.Format(Frame, 5, "6666"));
            Assert.Equal("6666", Next(telegrams).Address);
            plugin.Dispose();
        }
        File.Delete(file);
    }

    [Fact]
    public void StoredSourcesConnectWithThePathAndSinceTheirSettingsSay()
    {
        string file = Path.GetTempFileName();
        using (var server = new TelegramWebSocketServer("/api/tlg/all/full", "/parlgw/v1/lines/plain", "/parlgw/v1/hours/plain", "/parlgw/v1/nosince/plain", "/parlgw/v1/off/plain"))
        {
            // Builds channel prefs that point at the server. Path, mode and load options decide
            // the request, as the expectations below show.
            RangeAlarmPrefs Channel(string path, ChannelBase.AlarmState mode, bool strictLoad, RangeAlarmPrefs.LOAD_MODES loadMode)
            {
                var prefs = new RangeAlarmPrefs();
                prefs.SetHost("127.0.0.1");
                prefs.SetPort(server.Port);
                prefs.SetPath(path);
                prefs.SetMode(mode);
                prefs.SetReloadOnChange(strictLoad);
                prefs.SetLoadMode(loadMode);
                return prefs;
            }
            RangeAlarmPrefs lines = Channel("lines", ChannelBase.AlarmState.Messages, true, RangeAlarmPrefs.LOAD_MODES.LINES);
            lines.SetLineCount(5);
            lines.SetFlagged(true);
            RangeAlarmPrefs hours = Channel("hours", ChannelBase.AlarmState.Messages, true, RangeAlarmPrefs.LOAD_MODES.HOURS);
            hours.SetHourCount(2);
            RangeAlarmPrefs off = Channel("off", ChannelBase.AlarmState.Messages, false, RangeAlarmPrefs.LOAD_MODES.ALL);
            off.SetEnabled(false);
            // The channels are written to the file before the plug-in starts, so they are loaded
            // from storage.
            new AppConfiguration(new FileConfigurationStorage(file)).SetChannels(new ChannelBase[]
            {
                Channel("all", ChannelBase.AlarmState.Telegrams, true, RangeAlarmPrefs.LOAD_MODES.ALL), lines, hours,
                Channel("nosince", ChannelBase.AlarmState.Messages, false, RangeAlarmPrefs.LOAD_MODES.LINES), off
            });

            var (plugin, host, telegrams) = Start(file);
            // Two hours ago in UTC milliseconds, compared with the hours request's since allowing
            // 60 s either way.
            long hoursAgo = (long)(DateTime.UtcNow.AddHours(-2) - new DateTime(1970, 1, 1)).TotalMilliseconds;
            // Four connections, sorted because the sources connect in no fixed order.
            string[] requests = Enumerable.Range(0, 4).Select(i => server.NextRequest()).OrderBy(r => r).ToArray();
            // Telegrams mode uses /api/tlg/…/full and Messages mode uses /parlgw/v1/…/plain. ALL
            // with reload gives since=all, five flagged lines give "&flag&since=5", and reload off
            // gives no since.
            Assert.Equal(new[] { "/api/tlg/all/full?id=&since=all", "/parlgw/v1/lines/plain?id=&flag&since=5", "/parlgw/v1/nosince/plain?id=" }, requests.Where(r => !r.Contains("hours")));
            string hoursRequest = requests.Single(r => r.Contains("hours"));
            Assert.StartsWith("/parlgw/v1/hours/plain?id=&since=", hoursRequest);
            Assert.InRange(long.Parse(hoursRequest.Substring(hoursRequest.IndexOf("since=") + 6)) - hoursAgo, -60000, 60000);
            // The disabled channel is still one of the five sources, yet it makes no connection
            // within a second.
            Assert.Equal(5, host.EventProcessor.Sources.Count());
            Assert.Null(server.NextRequest(1, false));
            plugin.Dispose();
        }
        File.Delete(file);
    }

    [Fact]
    public void TheDialogOpensWithoutPrefsAndRefusesAnEmptyName()
    {
        using (var form = new AlarmSettingsForm(null))
        {
            string refusal = null;
            DialogResult result = RunningPlugin.WhenShown<AlarmSettingsForm, DialogResult>(_ =>
            {
                Field<TextBox>(form, "mCfgNameText").Text = "";
                Field<TextBox>(form, "mHostText").Text = "127.0.0.1";
                Field<TextBox>(form, "mPortText").Text = "8080";
                Field<ComboBox>(form, "mLabelText").Text = "alarms";
                EventHandler idle = null;
                // The refused OK shows a modal box. While that box's loop is idle, this handler
                // finds the other visible form, detaches itself, keeps the box's title and closes
                // it.
                idle = (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != form);
                    if (box == null)
                        return;
                    Application.Idle -= idle;
                    refusal = box.Text;
                    box.Close();
                };
                Application.Idle += idle;
                Field<Button>(form, "mOKButton").PerformClick();
                // Detaching again does nothing if the handler already removed itself.
                Application.Idle -= idle;
                Field<TextBox>(form, "mCfgNameText").Text = "alarms";
                // With a name filled in, the second OK is accepted and closes the dialog with OK.
                Field<Button>(form, "mOKButton").PerformClick();
            }, () => form.ShowDialog());
            Assert.Equal(("Fehlende Angaben", DialogResult.OK), (refusal, result));
            // The current settings hold the entered label and host, and the port parsed from
            // "8080".
            Assert.Equal(("alarms", "127.0.0.1", 8080), (form.GetCurrentSettings().GetLabel(), form.GetCurrentSettings().GetHost(), form.GetCurrentSettings().GetPort()));
        }
    }
}

/// <summary>
/// A small telegram server on 127.0.0.1 (test helper): one WebSocket service per given path; it
/// records the path and query of every connection and sends frames to every client.
/// </summary>
sealed class TelegramWebSocketServer : IDisposable
{
    public readonly int Port;
    private readonly string[] paths;
    private readonly BlockingCollection<string> requests = new BlockingCollection<string>();
    private WebSocketServer server;

    public TelegramWebSocketServer(params string[] paths)
    {
        // Binding port 0 picks a free port, which is released at once so WebSocketServer can take
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        this.paths = paths;
        Restart();
    }

    /// <summary>
    /// On each new session, Opened is set to requests.Add, so every connection's path and query
    /// lands in the queue.
    /// </summary>
    private sealed class Recorder : WebSocketBehavior
    {
        public Action<string> Opened;

        protected override void OnOpen() => Opened(Context.RequestUri.PathAndQuery);
    }

    /// <summary>Stops the server (closing every connection) and starts it again on the same port.</summary>
    public void Restart()
    {
        server?.Stop();
        // ReuseAddress lets Restart bind the same port again straight after Stop.
        server = new WebSocketServer(IPAddress.Loopback, Port) { ReuseAddress = true };
        foreach (string path in paths)
            server.AddWebSocketService<Recorder>(path, recorder => recorder.Opened = requests.Add);
        server.Start();
    }

    /// <summary>The path and query of the next connection; null when none comes in time and none is required.</summary>
    public string NextRequest(int seconds = 10, bool required = true)
    {
        // Waits up to the given seconds. When required, the test fails if nothing came; otherwise
        // null is returned.
        bool taken = requests.TryTake(out string request, TimeSpan.FromSeconds(seconds));
        if (required)
            Assert.True(taken, "no connection");
        return request;
    }

    public void Send(string text)
    {
        // Broadcasts to every session of every path, so a frame reaches every connected source.
        foreach (string path in paths)
            server.WebSocketServices[path].Sessions.Broadcast(text);
    }

    public void Send(byte[] data)
    {
        foreach (string path in paths)
            server.WebSocketServices[path].Sessions.Broadcast(data);
    }

    public void Dispose()
    {
        server.Stop();
    }
}
