/*
 * Runs TelegramNetIOPlugin inside a StandInHost, starting the host's web server first, and checks
 * the telegram stream in both directions. A source created through TelegramStreamProvider connects
 * to RemoteStream, a raw TCP listener on the loopback address. The telegrams it reads reach the
 * host's TelegramEvent, and the constructor turns them into "SourceName: text" strings in a
 * blocking queue that Next reads. The chunked page is read with HttpClient under Basic
 * credentials, first its stored telegrams and then live ones. Each test gets its own plug-in, web
 * server, listener and configuration file, all released by Dispose. The last test drives
 * RequestRouter directly, with no network.
 */
using BosMon.Data;
using BosMon.Host;
using BosMon.UserManagement;
using BosMon.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelegramNetIO;
using Xunit;

/// <summary>
/// Job 6 (the chunked telegram page) and job 3 (the "Netzwerk" source reading such a stream), with
/// the plug-in run by the stand-in host; the remote server is a small stream helper on 127.0.0.1.
/// </summary>
public sealed class TelegramStreamTests : IDisposable
{
    /// <summary>
    /// Milliseconds since the Unix epoch for the fixed DateTime above. Telegram stamps each
    /// telegram a whole number of minutes after it, so a telegram at minute 2 carries Base +
    /// 120000, and the expected since values are built from that.
    /// </summary>
    static readonly long Base = Misc.ConvertToUnixTimestampMilli(new DateTime(2024, 5, 1, 12, 0, 0).Ticks, false);
    readonly StandInHost host = new StandInHost();
    readonly TelegramNetIOPlugin plugin = new TelegramNetIOPlugin();
    /// <summary>
    /// Filled by the TelegramEvent handler, possibly on another thread. Next takes from it with a
    /// timeout, so a missing telegram fails an assertion instead of blocking forever.
    /// </summary>
    readonly BlockingCollection<string> telegrams = new BlockingCollection<string>();
    readonly RemoteStream remote = new RemoteStream();
    readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    readonly string pageUrl;

    public TelegramStreamTests()
    {
        // StartWebServer returns the port it bound, so the page URL is only known after this call.
        int port = RunningPlugin.StartWebServer(host);
        pageUrl = "http://127.0.0.1:" + port + "/telegramchunked";
        // GetAsync sends this account's "anna:secret" login to the chunked page.
        host.GetAccessManager().Accounts.Add("anna", "secret", null, null);
        // The sender is cast to ITelegramSource for its name. Expected strings such as "remote
        // link: ZVEI 12345" show the name that a source labelled "remote" reports.
        host.EventProcessor.TelegramEvent += (sender, e) => telegrams.Add(((ITelegramSource)sender).SourceName + ": " + e.Telegram);
        plugin.PluginHost = host;
        // A new file name under the temp folder for each test, so configuration written by one
        // test is not read by another.
        plugin.ConfigurationStorage = new FileConfigurationStorage(Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml"));
        plugin.InitializePlugin();
        plugin.StartPlugin();
    }

    public void Dispose()
    {
        // The plug-in is released first, while the web server and the remote listener its sources
        // use are still up.
        plugin.Dispose();
        client.Dispose();
        host.StopWebServer();
        remote.Dispose();
    }

    /// <summary>
    /// A server that answers every request with a stream of lines it is told to send; it keeps the
    /// request targets.
    /// </summary>
    sealed class RemoteStream : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; Port reads the chosen one back from
        /// LocalEndpoint after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Only the most recently accepted client is kept. Accept closes the one before it, and
        /// Send, Drop and Dispose act on this one.
        /// </summary>
        TcpClient connection;

        public RemoteStream() => listener.Start();

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>The next connection's request target; the response's header is sent.</summary>
        public string Accept()
        {
            // Waits at most 10 s for the source to connect; a timeout fails the test with the
            // given message instead of hanging.
            var accepted = listener.AcceptTcpClientAsync();
            Assert.True(accepted.Wait(10000), "the source did not connect");
            connection?.Close();
            connection = accepted.Result;
            var reader = new StreamReader(connection.GetStream(), Encoding.ASCII);
            // The request line reads "METHOD target VERSION", so the second space-separated token
            // is the target, e.g. "/stream?via=/connect:raw&num=-1".
            string target = reader.ReadLine().Split(' ')[1];
            while (reader.ReadLine() != "") { }
            // The reply has no Content-Length and says Connection: close. The body is therefore an
            // open stream that the test extends with Send until Drop or Dispose closes the socket.
            Send("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nConnection: close\r\n\r\n");
            return target;
        }

        public void Send(string text) => Send(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Writes straight to the network stream with no buffering of its own, so a test can end
        /// one write in the middle of a telegram or of a character.
        /// </summary>
        public void Send(byte[] data) => connection.GetStream().Write(data, 0, data.Length);

        /// <summary>
        /// Closing the socket ends the response stream; the first test then expects the source to
        /// reconnect and calls Accept again.
        /// </summary>
        public void Drop() => connection.Close();

        public void Dispose()
        {
            connection?.Close();
            listener.Stop();
        }
    }

    /// <summary>One ZVEI telegram as a stream carries it, stamped <paramref name="minutes"/> after Base.</summary>
    static string Telegram(string sender, int minutes) =>
        $"<t>\n<timestamp>{Base + minutes * 60000L}</timestamp>\n<sender>{sender}</sender>\n<protocol>1</protocol>\n<flags>0</flags>\n</t>\n";

    /// <summary>
    /// Single throws unless the host has exactly one TelegramStreamProvider among its input
    /// providers.
    /// </summary>
    ITelegramInputProvider Provider => host.InputProviders.OfType<TelegramStreamProvider>().Single();

    /// <summary>
    /// Takes count telegrams, waiting up to 10 s for each. A missing one becomes "none", so the
    /// array comparison shows what was absent.
    /// </summary>
    string[] Next(int count) => Enumerable.Range(0, count).Select(i => telegrams.TryTake(out string t, 10000) ? t : "none").ToArray();

    /// <summary>
    /// Reads a dialog's non-public instance field by name through reflection.
    /// </summary>
    static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    /// <summary>Opens the source's dialog through its provider, lets <paramref name="fill"/> set its controls and presses OK.</summary>
    static DialogResult EditInDialog(ITelegramSource source, Action<Form> fill)
    {
        // The first action runs once the LoadSettingsDialog is shown: it fills the dialog and
        // presses OK. The second action opens the dialog through the provider's EditSettings, and
        // the dialog's result is returned.
        return RunningPlugin.WhenShown<LoadSettingsDialog, DialogResult>(form =>
        {
            fill(form);
            Field<Button>(form, "okButton").PerformClick();
        }, () => source.Provider.EditSettings(source));
    }

    /// <summary>A started source reading the remote stream, with settings set as <paramref name="set"/> says.</summary>
    TelegramStreamChannel StartSource(Action<MonitorSettingsTemplate> set)
    {
        // Points a new source's settings at the RemoteStream listener. The set action runs last,
        // so a test can change the load options before SourceStart makes the first request.
        var source = (TelegramStreamChannel)Provider.CreateSettings();
        MonitorSettingsTemplate settings = source.GetConfig();
        settings.SetLabel("remote");
        settings.SetHost("127.0.0.1");
        settings.SetPort(remote.Port);
        // The source appends its own part to this path. The tests expect "/connect:raw" followed
        // by "&num=", "&since=" or nothing, e.g. "/stream?via=/connect:raw&num=7".
        settings.SetOutputPath("/stream?via=");
        settings.SetEnabled(true);
        set(settings);
        source.SourceStart();
        return source;
    }

    [Fact]
    public void NetzwerkSourceDeliversTheStreamsTelegramsAndAsksSinceTheLastOne()
    {
        ITelegramSource source = Provider.CreateSettings();
        Assert.Equal(DialogResult.OK, EditInDialog(source, form =>
        {
            Field<TextBox>(form, "nameTextBox").Text = "remote";
            Field<CheckBox>(form, "enabledCheckBox").Checked = true;
            Field<TextBox>(form, "hostTextBox").Text = "127.0.0.1";
            Field<TextBox>(form, "portTextBox").Text = remote.Port.ToString();
            Field<ComboBox>(form, "outputPathComboBox").Text = "/stream?via=";
            Field<CheckBox>(form, "reloadCheckBox").Checked = true;
        }));
        // With the reload box checked and the dialog's other load settings left as they are, the
        // first request asks for num=-1.
        Assert.Equal("/stream?via=/connect:raw&num=-1", remote.Accept());
        // Lines outside the begin and end lines are skipped; a telegram may come in pieces.
        remote.Send("<?xml version=\"1.0\"?>\n<telegrams>\n<nop />\n" + Telegram("12345", 1) + Telegram("54321", 2).Substring(0, 20));
        // The previous send ended 20 characters into the second telegram; this one completes it
        // and adds a stray timestamp line outside any <t> block.
        remote.Send(Telegram("54321", 2).Substring(20) + "<timestamp>1</timestamp>\r\n");
        Assert.Equal(new[] { "remote link: ZVEI 12345", "remote link: ZVEI 54321" }, Next(2));
        remote.Drop();
        // After Drop the source reconnects and asks for telegrams since the last timestamp plus
        // one. The second telegram is at minute 2, giving Base + 120000 + 1, so the stray
        // timestamp 1 did not replace it.
        Assert.Equal("/stream?via=/connect:raw&since=" + (Base + 2 * 60000 + 1), remote.Accept());
        // A character's bytes split over two reads.
        byte[] pocsag = Encoding.UTF8.GetBytes(Telegram("1234567", 4).Replace("<flags>", "<receivers>a</receivers>\n<message>Grüße</message>\n<flags>").Replace("<protocol>1", "<protocol>3"));
        // cut is the position of the first 0xBC byte, which lies inside the multi-byte UTF-8
        // encoding of "ü" in Grüße. The send below therefore stops partway through that character.
        int cut = Array.IndexOf(pocsag, (byte)0xBC);
        // The complete ZVEI telegram at minute 3 travels with the POCSAG telegram up to the cut,
        // and only the ZVEI one can be delivered yet.
        remote.Send(Encoding.UTF8.GetBytes(Telegram("11111", 3)).Concat(pocsag.Take(cut)).ToArray());
        Assert.Equal(new[] { "remote link: ZVEI 11111" }, Next(1));
        remote.Send(pocsag.Skip(cut).ToArray());
        // The remaining bytes complete both the character and the telegram. Protocol 3 shows as
        // POCSAG, with the message and receivers in the text.
        Assert.Equal(new[] { "remote link: POCSAG 1234567 Grüße a" }, Next(1));
    }

    [Fact]
    public void TheRequestAsksForStoredTelegramsAsTheLoadModeSays()
    {
        // The LINES load mode with a history limit of 7 turns into num=7.
        var source = StartSource(s => { s.SetReloadOnChange(true); s.SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.LINES); s.SetHistoryLimit(7); });
        Assert.Equal("/stream?via=/connect:raw&num=7", remote.Accept());
        // Each change is made while the source is stopped; the next SourceStart opens a new
        // connection, which Accept picks up.
        source.SourceStop();
        source.GetConfig().SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.HOURS);
        source.GetConfig().SetHourCount(2);
        // Computed before SourceStart, so a since of "now minus two hours" taken at request time
        // lies from 0 to 10 s above it.
        long before = Misc.ConvertToUnixTimestampMilli(DateTime.Now.Ticks, false) - 2 * 3600000L;
        source.SourceStart();
        string target = remote.Accept();
        Assert.StartsWith("/stream?via=/connect:raw&since=", target);
        Assert.InRange(long.Parse(target.Substring(target.IndexOf("since=") + 6)) - before, 0, 10000);
        source.SourceStop();
        // With ReloadOnChange off no history is asked for, and the target has neither num nor
        // since.
        source.GetConfig().SetReloadOnChange(false);
        source.SourceStart();
        Assert.Equal("/stream?via=/connect:raw", remote.Accept());
    }

    /// <summary>A chunked request's lines until a line starts with <paramref name="last"/>; the senders of its telegrams.</summary>
    static async Task<List<string>> ReadUntilAsync(StreamReader reader, string last)
    {
        // Reads until the stream ends or a line starts with last; that line is consumed but not
        // reported. Each "<sender>" line yields the 5 characters after the 8-character tag, e.g.
        // "22222". TimeoutAfter fails any read that takes longer than 10 s.
        var senders = new List<string>();
        for (string line; (line = await reader.ReadLineAsync().TimeoutAfter()) != null && !line.StartsWith(last);)
        {
            if (line.StartsWith("<sender>"))
                senders.Add(line.Substring(8, 5));
        }
        return senders;
    }

    async Task<HttpResponseMessage> GetAsync(string query, string credentials)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, pageUrl + query);
        // Basic credentials are the Base64 of the UTF-8 text "login:password".
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        // ResponseHeadersRead returns once the headers arrive, so the body can be read line by
        // line while the server keeps it open.
        return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
    }

    [Fact]
    public async Task ChunkedPageSendsAnAccountTheStoredTelegramsThenTheLiveOnes()
    {
        StartSource(s => { });
        remote.Accept();
        remote.Send(Telegram("11111", 1) + Telegram("22222", 2) + Telegram("33333", 3));
        // All three telegrams must reach the host before the page is asked for stored ones.
        Assert.Equal(3, Next(3).Count(t => t.StartsWith("remote link")));
        await Task.Delay(500); // the chunked page stores each telegram just after the host has it

        using (var response = await GetAsync("?num=2", "anna:secret"))
        using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
        {
            Assert.Equal("text/xml; charset=utf-8", response.Content.Headers.ContentType.ToString());
            // The stream opens with the XML declaration and then "<telegrams>". num=2 yields the
            // newest two stored telegrams, which end with a line starting "<timestamp xmlns".
            Assert.Equal(HttpXmlTelegramPage.XML_HELLO.Trim(), await reader.ReadLineAsync());
            Assert.Equal("<telegrams>", await reader.ReadLineAsync());
            Assert.Equal(new[] { "22222", "33333" }, await ReadUntilAsync(reader, "<timestamp xmlns"));
            foreach (string sender in new[] { "44444", "55555" })
            {
                // sender[0] - '0' stamps 44444 at minute 4 and 55555 at minute 5. Each one arrives
                // on the open stream as a live telegram.
                remote.Send(Telegram(sender, sender[0] - '0'));
                Assert.Equal(new[] { sender }, await ReadUntilAsync(reader, "</t>"));
            }
        }
        // Giving since and num in one request yields 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await GetAsync("?since=1&num=2", "anna:secret")).StatusCode);
        host.WebServerPlugin.IsAuthenticationEnabled = false;
        // Even with authentication switched off, an unknown login gets 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await GetAsync("?num=2", "nobody:secret")).StatusCode);

        // since equals the stamp of 22222 exactly, so the result shows that an equal timestamp is
        // included, followed by every later telegram.
        using (var response = await GetAsync("?since=" + (Base + 2 * 60000), "anna:secret"))
        using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
        {
            Assert.Equal(new[] { "22222", "33333", "44444", "55555" }, await ReadUntilAsync(reader, "<timestamp xmlns"));
            // The plug-in's stop ends the open streams.
            plugin.StopPlugin();
            // Reading up to "never" only ends when the stream closes, so an empty list shows that
            // StopPlugin ended the stream with nothing more.
            Assert.Empty(await ReadUntilAsync(reader, "never"));
        }
    }

    [Fact]
    public async Task EachOpenStreamGetsALiveTelegramInItsOwnFormatAndThenWaitsIdle()
    {
        StartSource(s => { });
        remote.Accept();
        // The stored part is empty because no telegram has been sent yet. The reader is left just
        // past the "<timestamp xmlns" line, where live telegrams begin.
        async Task<StreamReader> Open(string query)
        {
            var reader = new StreamReader(await (await GetAsync(query, "anna:secret")).Content.ReadAsStreamAsync());
            Assert.Empty(await ReadUntilAsync(reader, "<timestamp xmlns"));
            return reader;
        }
        async Task<string> NextTelegram(StreamReader reader)
        {
            string text = "";
            // Joins a telegram's lines, without line breaks, up to the closing "</t>".
            for (string line; (line = await reader.ReadLineAsync().TimeoutAfter()) != null && line != "</t>";)
                text += line;
            return text;
        }
        using (StreamReader withText = await Open("?format=textl"), plain = await Open(""))
        {
            remote.Send(Telegram("44444", 4));
            Assert.Contains("<shortdescription>ZVEI 44444</shortdescription>", await NextTelegram(withText));
            // Without format=textl the telegram carries no description element.
            Assert.DoesNotContain("description>", await NextTelegram(plain));
            // Both streams then wait for the next telegram without taking processor time.
            TimeSpan used = Process.GetCurrentProcess().TotalProcessorTime;
            // Measures processor time for the whole test process; a rise above 500 ms over one
            // idle second fails the test.
            await Task.Delay(1000);
            Assert.InRange(Process.GetCurrentProcess().TotalProcessorTime - used, TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
        }
    }

    [Fact]
    public async Task RouterHandsAUsersStoredTelegramsInOrderUntilTheFilterStops()
    {
        IUserName anna = new Account(1, "anna", "", null, null), ben = new Account(2, "ben", "", null, null), all = new Account(3, "!Broadcast", "", null, null);
        // Capacity 4: after five Process calls GetCount is 4, and m0, the oldest, is gone.
        var router = new RequestRouter(4);
        var users = new[] { new[] { anna }, new[] { ben }, new[] { anna, ben }, new[] { all }, new[] { anna } };
        for (int i = 0; i < users.Length; i++)
            router.Process(new ChunkedTelegramPage.TelegramMessage(i, users[i], "m" + i, null));
        Assert.Equal(4, router.GetCount());

        // A long selects the since overload and an int the count overload. The filter records each
        // text and returns false once stopAfter texts have been seen, which ends the walk.
        async Task<string> Send(string login, object sinceOrCount, FetchOptions options, int stopAfter = 9)
        {
            var seen = new List<string>();
            AsyncFilter filter = (m, ct) => { seen.Add(m.Text); return Task.FromResult(seen.Count < stopAfter); };
            if (sinceOrCount is long since)
                await router.SendAsync(login, since, options, filter, CancellationToken.None);
            else
                await router.SendAsync(login, (int)sinceOrCount, options, filter, CancellationToken.None);
            return string.Join(" ", seen);
        }
        // The oldest (m0) fell out; a broadcast reaches only the empty login.
        Assert.Equal("m2 m4", await Send("anna", 0L, FetchOptions.FORWARD));
        // BACKWARD walks from newest to oldest.
        Assert.Equal("m4 m2", await Send("anna", 0L, FetchOptions.BACKWARD));
        Assert.Equal("m4", await Send("anna", 3L, FetchOptions.FORWARD));
        // A count of 5 for ben still yields only his two messages, m1 and m2.
        Assert.Equal("m1 m2", await Send("ben", 5, FetchOptions.FORWARD));
        // Backward with count 1 gives anna's newest message, m4.
        Assert.Equal("m4", await Send("anna", 1, FetchOptions.BACKWARD));
        Assert.Equal("m3", await Send("", 0L, FetchOptions.FORWARD));
        Assert.Equal("m1", await Send("ben", 0L, FetchOptions.FORWARD, stopAfter: 1));
        // Count 2 backward starts at ben's newest message, m2, and the filter stops the walk after
        // it.
        Assert.Equal("m2", await Send("ben", 2, FetchOptions.BACKWARD, stopAfter: 1));
    }
}

static class TaskTimeout
{
    public static async Task<T> TimeoutAfter<T>(this Task<T> task)
    {
        // Races the task against a 10 s delay and asserts that the task won. Awaiting the task
        // again then returns its value or rethrows its exception.
        Assert.True(await Task.WhenAny(task, Task.Delay(10000)) == task, "no line within 10 s");
        return await task;
    }
}
