/*
 * Runs the plug-in's web input channel inside a RunningPlugin host whose web server listens on a
 * free loopback port with authentication off. Sources are named through SettingsDialog, or
 * labelled and started directly; the name then forms the request path, such as "alarm.xml" or
 * "rules.json" under Common.HTTP_BASEURI. Telegrams come by query string, form post, XML or JSON
 * body, and WebSocket message. The tests compare the host's telegram texts, the bodies of 400
 * replies, and a source reloaded from the same settings file by a second host.
 */
using BosMon.Data;
using BosMon.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelegramNetIO;
using Xunit;
using Resources = TelegramNetIO.Resources.Resources;

/// <summary>Job 2: the web input channel as the host runs it, through real requests on 127.0.0.1.</summary>
public class WebInputTests
{
    /// <summary>The host with its web server on a free port, running the plug-in on a settings file.</summary>
    sealed class Host : RunningPlugin
    {
        /// <summary>
        /// A ten-second timeout so that a hung request fails the test.
        /// </summary>
        public readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public readonly string BaseUrl;

        public Host(string file) : base(file)
        {
            int port = StartWebServer(host);
            host.WebServerPlugin.IsAuthenticationEnabled = false;
            BaseUrl = "http://127.0.0.1:" + port + Common.HTTP_BASEURI;
        }

        public ITelegramInputProvider Provider => InputProvider<TelegramInputProvider>();

        public BosMon.Host.StandInHost StandIn => host;

        /// <summary>
        /// Sends GET when content is null and POST otherwise, asserts the status, and returns the
        /// body, which for a 400 reply carries the error text.
        /// </summary>
        public string Send(string path, HttpContent content, HttpStatusCode expected)
        {
            var response = Client.SendAsync(new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, BaseUrl + path) { Content = content }).Result;
            Assert.Equal(expected, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Releases the client first, then the plug-in through the base class, then the web server.
        /// </summary>
        public override void Dispose()
        {
            Client.Dispose();
            base.Dispose();
            host.StopWebServer();
        }
    }

    /// <summary>Opens the source's dialog through its provider, enters the name and presses OK; a
    /// refused OK is recorded and the dialog cancelled.</summary>
    static DialogResult EditInDialog(ITelegramSource source, string name, out string refusal, bool enabled = true)
    {
        // A refused OK throws BosMonException from PerformClick. Its message is kept and Cancel
        // closes the dialog, so the method returns Cancel with refusal set, or the dialog's own
        // result with refusal null.
        string refused = null;
        DialogResult result = RunningPlugin.WhenShown<SettingsDialog, DialogResult>(form =>
        {
            // Find searches nested controls, and Single requires exactly one control with that
            // name.
            form.Controls.Find("textBoxUri", true).Single().Text = name;
            ((CheckBox)form.Controls.Find("checkBox", true).Single()).Checked = enabled;
            try { ((Button)form.Controls.Find("buttonOk", true).Single()).PerformClick(); }
            catch (BosMonException ex) { refused = ex.Message; ((Button)form.Controls.Find("buttonCancel", true).Single()).PerformClick(); }
        }, () => source.Provider.EditSettings(source));
        refusal = refused;
        return result;
    }

    static StringContent Body(string text, string mediaType) => new StringContent(text, Encoding.UTF8, mediaType);

    /// <summary>
    /// Splits on '&amp;' and then '=' without decoding; "typ=zvei&amp;callerid=0" gives two pairs,
    /// which FormUrlEncodedContent then encodes.
    /// </summary>
    static FormUrlEncodedContent Form(string query) =>
        new FormUrlEncodedContent(query.Split('&').Select(pair => pair.Split('=')).Select(pair => new KeyValuePair<string, string>(pair[0], pair[1])));

    static WebSocketSharp.WebSocket Connect(string url, TaskCompletionSource<string> closed)
    {
        // The same URL with the ws scheme reaches the source's WebSocket endpoint.
        var socket = new WebSocketSharp.WebSocket(url.Replace("http://", "ws://"));
        socket.Log.Output = (data, file) => { };
        // Close code and reason are joined as "code reason", e.g. "1007 " followed by the reason
        // text, so a test can compare them.
        socket.OnClose += (s, e) => closed.TrySetResult(e.Code + " " + e.Reason);
        socket.Connect();
        return socket;
    }

    /// <summary>
    /// A unique path that is not created here. Passing the same path to two Host instances carries
    /// the source over from one to the next.
    /// </summary>
    static string NewFile() => Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml");

    [Fact]
    public void EachRequestKindGivesItsTelegramsAtTheHostAndTheSourceComesBackAfterARestart()
    {
        string file = NewFile();
        using (var host = new Host(file))
        {
            ITelegramSource source = host.Provider.CreateSettings();
            Assert.Equal(DialogResult.OK, EditInDialog(source, "alarm", out _));
            // Five ways in: query string, form post, XML body with two telegrams, JSON array, and
            // WebSocket message. The six telegrams reach the host in sending order.
            host.Send("alarm.xml?typ=fms&target=1234ABCD&callerid=4&fmssrcisi=3&fmsdstisi=1&message=Fire", null, HttpStatusCode.OK);
            host.Send("alarm.json", Form("typ=pocsag&target=1234567&capcode=b&message=Hello&callerid=9"), HttpStatusCode.OK);
            host.Send("alarm.xml", Body("<ts><t><timestamp>0</timestamp><sender>54321</sender><protocol>1</protocol><flags>1</flags></t>"
                + "<t><timestamp>0</timestamp><sender>12345</sender><protocol>5</protocol><flags>0</flags><code>12A</code></t></ts>", "text/xml"), HttpStatusCode.OK);
            host.Send("alarm.json", Body("[{\"timestamp\":0,\"sender\":\"0001234\",\"protocol\":3,\"flags\":0,\"receivers\":\"Text\",\"message\":\"a\"}]", "application/json"), HttpStatusCode.OK);
            var closed = new TaskCompletionSource<string>();
            // Disposing the socket right after Send closes it, yet the telegram still arrives as
            // the sixth.
            using (var socket = Connect(host.BaseUrl + "alarm.json", closed))
                socket.Send("{\"timestamp\":0,\"sender\":\"23456\",\"protocol\":1,\"flags\":0}");
            Assert.Equal(new[]
            {
                "alarm (Windows WebServer): FMS 1234ABCD status 3 direction 1 Fire flags 6",
                "alarm (Windows WebServer): POCSAG 1234567 b Hello flags 0",
                "alarm (Windows WebServer): ZVEI 54321 flags 1",
                "alarm (Windows WebServer): ZVEI-DTMF 12345 12A flags 0",
                "alarm (Windows WebServer): POCSAG 0001234 a Text flags 0",
                "alarm (Windows WebServer): ZVEI 23456 flags 0",
            }, host.Next(6));

            ITelegramSource second = host.Provider.CreateSettings();
            // While "alarm" exists, naming a second source "ALARM" is refused with the 00026 text;
            // the unused source is then deleted.
            Assert.Equal(DialogResult.Cancel, EditInDialog(second, "ALARM", out string refusal));
            Assert.Equal(Common.LANGUAGE_HANDLER("00026"), refusal);
            host.Provider.DeleteSettings(second);
            // Disabling the source is accepted without refusal. Its requests still get 200 but
            // leave no telegram waiting.
            Assert.Equal(DialogResult.OK, EditInDialog(source, "alarm", out refusal, enabled: false));
            Assert.Null(refusal);
            host.Send("alarm.xml?typ=zvei&target=12345&callerid=0", null, HttpStatusCode.OK);
            Assert.Equal(0, host.Waiting);
            // The source is enabled again before the host closes, so the stored settings hold it
            // enabled.
            Assert.Equal(DialogResult.OK, EditInDialog(source, "alarm", out _));
        }
        using (var host = new Host(file))
        {
            // The second host reads the same file, and the source answers without being set up
            // again.
            host.Send("alarm.xml?typ=zvei&target=12345&callerid=0", null, HttpStatusCode.OK);
            Assert.Equal(new[] { "alarm (Windows WebServer): ZVEI 12345 flags 0" }, host.Next(1));
        }
    }

    [Fact]
    public void BadRequestsGet400WithTheirMessageAndNoTelegram()
    {
        using (var host = new Host(NewFile()))
        {
            // The source is created and started without the dialog, with only its label set.
            var source = (ChannelSource)host.Provider.CreateSettings();
            ((ConfigTemplate)source.GetSettings()).SetLabel("rules");
            source.SourceStart();
            var cases = new (string path, HttpContent content, string message)[]
            {
                ("rules.xml?target=12345&callerid=0", null, Resources.HttpBadRequestArgumentTypNotFound),
                ("rules.xml?typ=4&target=12345&callerid=0", null, Resources.HttpBadRequestArgumentTypNotFound),
                ("rules.xml?typ=tone&target=12345&callerid=0", null, Resources.HttpBadRequestArgumentTypNotFound),
                ("rules.xml?typ=zvei&callerid=0", null, Resources.HttpBadRequestArgumentTargetInvalid),
                ("rules.xml?typ=1&target=1234&callerid=0", null, Resources.HttpBadRequestArgumentTargetInvalid),
                ("rules.xml?typ=zvei&target=12345", null, Resources.HttpBadRequestArgumentCallerIDNotNumeric),
                ("rules.xml?typ=zvei&target=12345&callerid=-1", null, Resources.HttpBadRequestArgumentCallerIDNotNumeric),
                ("rules.xml?typ=zvei-dtmf&target=12345&callerid=0&funcdata=XY", null, Resources.HttpBadRequestArgumentTargetInvalid2),
                ("rules.xml?typ=fms&target=1234ABCD&callerid=0&fmssrcisi=256&fmsdstisi=1", null, Resources.HttpBadRequestArgumentFmsStatusNotNumeric),
                ("rules.xml?typ=fms&target=1234ABCD&callerid=0&fmssrcisi=3", null, Resources.HttpBadRequestArgumentFmsDirectionNotNumeric),
                ("rules.xml?typ=fms&target=1234ABCD&callerid=0&fmssrcisi=3&fmsdstisi=4", null, Resources.HttpBadRequestArgumentTargetInvalid),
                ("rules.xml?typ=pocsag&target=2097152&callerid=0", null, Resources.HttpBadRequestArgumentTargetInvalid),
                ("rules.json", Form("typ=zvei&callerid=0"), Resources.HttpBadRequestArgumentTargetInvalid),
                ("rules.json", Form("target=12345&typ=fms&fmssrcisi=x"), Resources.HttpBadRequestArgumentFmsDirectionNotNumeric),
                ("rules.json", Body("typ=zvei", "text/plain"), Resources.HttpBadRequestBodyXmlFormatUnrecognized),
                ("rules.xml", Body("<t><sender>12345</sender></t>", "application/xml"), Resources.HttpBadRequestBodyXmlFormatUnrecognized),
                ("rules.json", Body("{\"sender\":", "application/json"), Resources.HttpBadRequestBodyXmlFormatUnrecognized),
            };
            // Prefixing both sides with the path makes a failing case show which request it was.
            foreach (var (path, content, message) in cases)
                Assert.Equal(path + " " + message, path + " " + host.Send(path, content, HttpStatusCode.BadRequest));

            var closed = new TaskCompletionSource<string>();
            using (var socket = Connect(host.BaseUrl + "rules.xml", closed))
            {
                // Query-string text is not JSON, so the source closes the socket with 1007 and the
                // resource text as its reason.
                socket.Send("typ=zvei&target=12345");
                Assert.True(closed.Task.Wait(10000));
            }
            Assert.Equal("1007 " + Resources.HttpBadRequestWebSocketNotJsonCanceling, closed.Task.Result);
            // None of the bad requests left a telegram waiting.
            Assert.Equal(0, host.Waiting);
        }
    }

    [Fact]
    public void WebSocketTelegramsCarryTheTrackOfTheirChannel()
    {
        using (var host = new Host(NewFile()))
        {
            var source = (ChannelSource)host.Provider.CreateSettings();
            var channel = (ConfigTemplate)source.GetSettings();
            channel.SetLabel("track");
            source.SourceStart();
            var tracks = new BlockingCollection<int>();
            // Telegram's Channel property is non-public, so reflection reads it on each telegram
            // event.
            PropertyInfo track = typeof(BosMon.Data.Telegrams.Telegram).GetProperty("Channel", BindingFlags.NonPublic | BindingFlags.Instance);
            host.StandIn.EventProcessor.TelegramEvent += (sender, e) => tracks.Add((int)track.GetValue(e.Telegram));
            var closed = new TaskCompletionSource<string>();
            using (var socket = Connect(host.BaseUrl + "track.json", closed))
                socket.Send("{\"timestamp\":0,\"sender\":\"23456\",\"protocol\":1,\"flags\":0}");
            host.Send("track.xml?typ=zvei&target=12345&callerid=0", null, HttpStatusCode.OK);
            // A nonzero unique id keeps a default value from passing the comparison below.
            Assert.NotEqual(0, channel.GetUniqueId());
            // Both the WebSocket telegram and the GET telegram carry the channel's unique id; -1
            // marks a telegram not seen within 5 s.
            Assert.Equal(new[] { channel.GetUniqueId(), channel.GetUniqueId() }, Enumerable.Range(0, 2).Select(i => tracks.TryTake(out int t, 5000) ? t : -1));
        }
    }
}
