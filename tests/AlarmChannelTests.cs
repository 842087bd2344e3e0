using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Host;
using BosMon.UserManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelegramNetIO;
using TelegramsEvents;
using TelegramsEvents.Prefs;
using Xunit;

/// <summary>
/// The alarm action (job 10) and the alarm channel (job 11) as the host runs them: the alarm
/// plug-in stand-in and the plug-in on settings files, the web server on 127.0.0.1.
/// </summary>
public sealed class AlarmChannelTests : IDisposable
{
    /// <summary>
    /// Bounds each wait for a WebSocket message and the timer in Edit that closes forms still open.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    readonly StandInHost host = new StandInHost();
    /// <summary>
    /// Streamed responses stay open long after their headers arrive, so the client never times out;
    /// each read is wrapped in TimeoutAfter instead.
    /// </summary>
    readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    readonly string file = NewFile(), alarmsFile = NewFile();
    readonly string baseUrl;
    readonly IAccountTag red, blue, green;
    TelegramsEventsPlugin alarms;
    TelegramNetIOPlugin plugin;

    public AlarmChannelTests()
    {
        int port = RunningPlugin.StartWebServer(host);
        baseUrl = "http://127.0.0.1:" + port + "/alarmchannel";
        var accounts = host.GetAccessManager();
        red = accounts.GetOrAddTag("red");
        blue = accounts.GetOrAddTag("blue");
        green = accounts.GetOrAddTag("green");
        // Anna has red, ben has blue, carl has blue and red, and dora has green; choosing red and
        // green in tag mode must therefore reach everyone but ben.
        accounts.Accounts.Add("anna", "secret", new[] { red }, null);
        accounts.Accounts.Add("ben", "pw", new[] { blue }, null);
        accounts.Accounts.Add("carl", "pw", new[] { blue, red }, null);
        accounts.Accounts.Add("dora", "pw", new[] { green }, null);
        Start();
    }

    /// <summary>The host loads its alarm plug-in, then the plug-in, each on its settings file.</summary>
    void Start()
    {
        alarms = new TelegramsEventsPlugin(new FileConfigurationStorage(alarmsFile));
        // The host and the settings storage are assigned before InitializePlugin and StartPlugin
        // run.
        plugin = new TelegramNetIOPlugin { PluginHost = host };
        plugin.ConfigurationStorage = new FileConfigurationStorage(file);
        plugin.InitializePlugin();
        plugin.StartPlugin();
    }

    void Restart()
    {
        plugin.Dispose();
        Start();
    }

    public void Dispose()
    {
        // Disposes the plug-in while the web server is still up, then stops the server.
        plugin.Dispose();
        host.StopWebServer();
        client.Dispose();
    }

    [Fact]
    public async Task AnAlarmReachesTheChosenAccountsChannelLiveAndReplayedAndTheActionIsKept()
    {
        IAlarmSettings alarm = alarms.AddAlarm("fire");
        // Single asserts that exactly one action kind is offered, the one the plug-in registered
        // when it started.
        IActionSettings action = alarms.AddAction(alarm, alarms.ActionProviders.Single());
        // btn_AddScope opens AccountEditDialog, where anna is picked and confirmed; bwOK then
        // closes the account list and the editor returns OK.
        Assert.Equal(DialogResult.OK, Edit(action, accounts =>
        {
            RunningPlugin.WhenShown<AccountEditDialog>(form =>
            {
                var list = Field<ListBox>(form, "lst_Accounts");
                list.SelectedItem = list.Items.Cast<IAccountSettings>().Single(a => a.UserName == "anna");
                Field<Button>(form, "btn_OK").PerformClick();
            }, Field<Button>(accounts, "btn_AddScope").PerformClick);
            Field<Button>(accounts, "bwOK").PerformClick();
        }));

        host.WebServerPlugin.IsAuthenticationEnabled = false;
        // With authentication off, no account is known, and the channel answers 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync(baseUrl + ".xml")).StatusCode);
        host.WebServerPlugin.IsAuthenticationEnabled = true;

        // Both streams are opened before the alarm fires, so what they receive is live and not
        // replayed.
        var annaLive = await OpenAsync("anna:secret", ".xml");
        var benLive = await OpenAsync("ben:pw", ".xml");
        using (var socket = new WsClient(baseUrl + ".json", "anna", "secret"))
        {
            // The first message comes on connecting, before any alarm; taking it here means the
            // next Next returns the pushed alarm.
            Assert.NotNull(socket.Next());
            // Fire runs the action before it returns; the telegram's text is what later appears as
            // receivers.
            AlarmEvent fired = alarms.Fire(alarm, "test", new PocsagTelegram(DateTime.Now.Ticks, "1234567", "Fire at the station", "a", 0, 0));
            Assert.Contains("<receivers>Fire at the station</receivers>", await ReadUntilAsync(annaLive, "</me>"));

            string pushed = socket.Next();
            Assert.Contains("\"receivers\":\"Fire at the station\"", pushed);
            // Cuts the value of the "i" field out of the pushed JSON, for example 42 from
            // "i":"42".
            string id = pushed.Split(new[] { "\"i\":\"" }, StringSplitOptions.None)[1].Split('"')[0];
            // Sending the id back as an acknowledgement should set the action's single activity to
            // ACTED_UPON; it is polled up to 100 times at 50 ms, about 5 seconds.
            socket.Send("{\"ack\":{\"" + StringTable.ie(-1719602147) + "\":" + id + "}}");
            AlarmEventActivity activity = fired.Activities.Single();
            for (int i = 0; i < 100 && activity.State != AlarmEventActivity.STATES.ACTED_UPON; i++)
                Thread.Sleep(50);
            Assert.Equal(AlarmEventActivity.STATES.ACTED_UPON, activity.State);
        }

        // num=1 replays anna's newest stored alarm on a new request.
        Assert.Contains("Fire at the station", await ReadUntilAsync(await OpenAsync("anna:secret", ".xml?num=1"), "</me>"));
        var benReplay = await OpenAsync("ben:pw", ".xml?num=1");
        Restart();
        // The alarm reached anna only, so ben's streams carry nothing; disposing the plug-in in
        // Restart ends both, and ReadToEndAsync returns an empty string.
        Assert.Equal("", await benLive.ReadToEndAsync().TimeoutAfter());
        Assert.Equal("", await benReplay.ReadToEndAsync().TimeoutAfter());

        alarm = alarms.AlarmSettings.Single();
        // The alarm, its action and the chosen account were reloaded from alarmsFile: firing again
        // creates one activity, described telegramm:anna.
        Assert.Equal(new[] { "telegramm:anna" }, alarms.Fire(alarm, "test", new PocsagTelegram(DateTime.Now.Ticks, "1", "again", "a", 0, 0)).Activities.Select(a => a.Description));
    }

    [Fact]
    public void TagModeSendsToTheAccountsWithOneOfTheTagsAndKeepsTagsAndTexts()
    {
        IAlarmSettings alarm = alarms.AddAlarm("fire");
        // The cast reaches the tag, description and auto-save methods that IActionSettings lacks.
        var action = (PrefsActionSettings)alarms.AddAction(alarm, alarms.ActionProviders.Single());
        string[] preview = null;
        Assert.Equal(DialogResult.OK, Edit(action, form =>
        {
            // Switches the action to tag mode; btn_EditTags then opens EditTagsDlg, which is given
            // red and green.
            Field<RadioButton>(form, "rb_Tags").Checked = true;
            RunningPlugin.WhenShown<EditTagsDlg>(tags =>
            {
                tags.Tags = new[] { red, green };
                tags.AcceptButton.PerformClick();
            }, Field<Button>(form, "btn_EditTags").PerformClick);
            // The form's list of accounts that match the chosen tags, read before the editor
            // closes.
            preview = Field<ListView>(form, "lst_TagAccounts").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            Field<Button>(form, "bwOK").PerformClick();
        }));
        Assert.Equal(new[] { "anna", "carl", "dora" }, preview);
        // Set after the editor has closed; Restart shows they were stored all the same.
        action.SetAutoSave(true);
        action.SetDescription("Station 3");

        Restart();
        action = (PrefsActionSettings)alarms.AlarmSettings.Single().ActionSettings.Single();
        ((PrefsActionSettings)action.Clone()).SetAccountTags(new[] { blue });
        Assert.Equal(new[] { red, green }, action.GetAccountTags());
        Assert.Equal("Station 3", action.Description);
        Func<string[]> fire = () => alarms.Fire(alarms.AlarmSettings.Single(), "test", new PocsagTelegram(DateTime.Now.Ticks, "1", "x", "a", 0, 0)).Activities.Select(a => a.Description).ToArray();
        Assert.Equal(new[] { "telegramm:anna", "telegramm:carl", "telegramm:dora" }, fire());
        // A disabled action runs but creates no activity, so Fire returns none.
        action.Enabled = false;
        Assert.Empty(fire());
        action.SetAutoSave(false);
        Restart();
        // Auto-save turned off was stored too: the action reloaded after Restart reports false.
        Assert.False(((PrefsActionSettings)alarms.AlarmSettings.Single().ActionSettings.Single()).GetAutoSave());
    }

    [Fact]
    public void AMobileEventWritesItsSpeech()
    {
        var ev = new MobileEvent(7, "Fire at the station", null, new PocsagTelegram(DateTime.Now.Ticks, "1", "x", "a", 0, 0));
        // Serializes the event to JSON and expects its speech text under the key from the
        // resources.
        Assert.Contains("\"" + TelegramNetIO.Resources.Resources.strStoredEventSpeech + "\":\"Fire at the station\"", new BosMonJsonSerializationWriterFactory(false).CreateInstance().Serialize(ev, ev.GetSerializedObjectName(null), null));
    }

    [Fact]
    public async Task HistoryReplaysAnAddressesNewestAlarmsByCountOrSinceAndKeepsItsMaximum()
    {
        // Keeps at most 3 events; a fourth pushes out the oldest.
        var history = new AlarmEventHistory(3);
        // One event at the given time, with an activity for each login and an item named after the
        // time.
        Task Add(long time, params string[] logins) =>
            history.SendEventAsync(time, logins.Select(l => new TextAlarmActivity(1, null, l)).ToArray(), new Item(time.ToString()), CancellationToken.None);
        var replayed = new List<string>();
        // Collects the names of the items the history hands to the filter, in order, joined with
        // commas.
        async Task<string> Replay(Func<SerializableFilter, Task> send)
        {
            replayed.Clear();
            await send((item, ct) => { replayed.Add(((Item)item).Name); return Task.FromResult(true); });
            return string.Join(",", replayed);
        }
        var none = CancellationToken.None;

        await Add(1, "anna");
        await Add(2, "ben");
        await Add(3, "ANNA", "ben");
        await Add(4, "anna");
        // After four events with room for 3, event 1 is gone.
        Assert.Equal(3, history.GetCount());
        // Anna matches events 3 (as ANNA, so case does not matter) and 4; asking for 5 returns all
        // that exist, oldest first.
        Assert.Equal("3,4", await Replay(f => history.SendAsync("anna", 5, FetchOptions.Ascending, f, none)));
        Assert.Equal("4", await Replay(f => history.SendAsync("Anna", 1, FetchOptions.Ascending, f, none)));
        // BACKWARD returns the newest first.
        Assert.Equal("4,3", await Replay(f => history.SendAsync("anna", 2, FetchOptions.BACKWARD, f, none)));
        Assert.Equal("", await Replay(f => history.SendAsync("anna", 0, FetchOptions.Ascending, f, none)));
        Assert.Equal("2,3", await Replay(f => history.SendAsync("ben", 0L, FetchOptions.Ascending, f, none)));
        Assert.Equal("3", await Replay(f => history.SendAsync("ben", 3L, FetchOptions.Ascending, f, none)));
        Assert.Equal("", await Replay(f => history.SendAsync("", 5, FetchOptions.Ascending, f, none)));
        await Add(5, "*");
        Assert.Equal("5", await Replay(f => history.SendAsync("", 5, FetchOptions.Ascending, f, none)));
    }

    /// <summary>
    /// An item known by its name alone, which it writes no data for.
    /// </summary>
    sealed class Item : IBosMonSerializable
    {
        public readonly string Name;

        public Item(string name) => Name = name;

        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo) { }

        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo) => Name;
    }

    /// <summary>
    /// Opens the action's editor and drives its account list once it shows. The forms leave their
    /// synchronization context behind, which no loop would run: the test's own is put back.
    /// </summary>
    static DialogResult Edit(IActionSettings action, Action<AccountListForm> drive)
    {
        // Kept so it can be put back in finally, after the forms have replaced it.
        SynchronizationContext context = SynchronizationContext.Current;
        // A step that cannot run (a dialog stays open) ends the editor instead of the test run.
        using (new System.Threading.Timer(_ => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.BeginInvoke(new Action(f.Close))), null, Wait, Timeout.InfiniteTimeSpan))
        try
        {
            // WhenShown runs drive once the editor's account list shows, while EditAction blocks
            // until it closes.
            return RunningPlugin.WhenShown(drive, action.EditAction);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(context);
        }
    }

    /// <summary>An account's WebSocket connection: sends texts, takes the messages it gets in order.</summary>
    sealed class WsClient : IDisposable
    {
        readonly WebSocketSharp.WebSocket socket;
        readonly System.Collections.Concurrent.BlockingCollection<string> messages = new System.Collections.Concurrent.BlockingCollection<string>();

        public WsClient(string url, string user, string password)
        {
            socket = new WebSocketSharp.WebSocket(url.Replace("http://", "ws://"));
            // Discards the library's log output.
            socket.Log.Output = (data, file) => { };
            // The true argument sends the credentials with the opening handshake, without waiting
            // to be challenged.
            socket.SetCredentials(user, password, true);
            socket.OnMessage += (s, e) => messages.Add(e.Data);
            socket.Connect();
        }

        public void Send(string text) => socket.Send(text);

        /// <summary>
        /// Null when no message arrives within Wait.
        /// </summary>
        public string Next() => messages.TryTake(out var message, Wait) ? message : null;

        public void Dispose() => socket.Close();
    }

    /// <summary>
    /// Reads a private field of the form by name; a misspelt name makes GetField return null, and
    /// the call throws.
    /// </summary>
    static T Field<T>(Form form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    async Task<StreamReader> OpenAsync(string credentials, string suffix)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, baseUrl + suffix);
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        // Returns once the headers arrive, so the streamed body can be read while the plug-in
        // keeps writing it.
        var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).TimeoutAfter();
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return new StreamReader(await response.Content.ReadAsStreamAsync());
    }

    static async Task<string> ReadUntilAsync(StreamReader reader, string end)
    {
        var text = new StringBuilder();
        var buffer = new char[1];
        // Reads one character at a time so it stops right after the end marker, or when the stream
        // ends.
        while (!text.ToString().EndsWith(end) && await reader.ReadAsync(buffer, 0, 1).TimeoutAfter() == 1)
            text.Append(buffer[0]);
        return text.ToString();
    }

    static string NewFile() => Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml");
}
