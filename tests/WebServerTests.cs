using BosMon.Data.Serialization;
using BosMon.Host;
using HttpPages.Channels;
using HttpServer;
using HttpServer.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Unosquare.Net;
using Xunit;

/// <summary>The request rules of the stand-in web server and its channel pages, over real HTTP on 127.0.0.1.</summary>
public sealed class WebServerTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly StandInHost host = new StandInHost();
    private readonly HttpClient client = new HttpClient { Timeout = Wait };
    private readonly string baseUrl;

    public WebServerTests()
    {
        int port = RunningPlugin.StartWebServer(host);
        baseUrl = "http://127.0.0.1:" + port + "/";
        host.GetAccessManager().Accounts.Add("anna", "secret", null, null);
        host.GetAccessManager().Accounts.Add("ben", "pw", null, new[] { "/other/" });
        host.GetAccessManager().Accounts.Add("carl", "pw", null, null);
    }

    public void Dispose()
    {
        client.Dispose();
        host.StopWebServer();
    }

    [Fact]
    public async Task InPageDispatchesByMethodAndMapsErrorsAfterAuthentication()
    {
        var page = new InPage();
        page.RegisterHttpHandler(host.GetWebServer());

        var anonymous = await SendAsync(HttpMethod.Get, "in/page.xml?v=1", null);
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.Single().Scheme);
        Assert.Equal(HttpStatusCode.Unauthorized, (await SendAsync(HttpMethod.Get, "in/page.xml?v=1", "anna:wrong")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await SendAsync(HttpMethod.Get, "in/page.xml?v=1", "ben:pw")).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Get, "in/page.xml?v=1", "anna:secret")).StatusCode);
        var bad = await SendAsync(HttpMethod.Get, "in/page.xml?v=bad", "anna:secret");
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Equal("bad value", await bad.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Forbidden, (await SendAsync(HttpMethod.Get, "in/page.xml?v=forbid", "anna:secret")).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await SendAsync(HttpMethod.Get, "in/page.xml?v=crash", "anna:secret")).StatusCode);
        var post = await SendAsync(HttpMethod.Post, "in/page.xml", "anna:secret", new FormUrlEncodedContent(new Dictionary<string, string> { ["v"] = "2" }));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await SendAsync(HttpMethod.Put, "in/page.xml", "anna:secret")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await SendAsync(HttpMethod.Get, "in/other.xml", "anna:secret")).StatusCode);

        using (var socket = new WsClient(baseUrl + "in/page.xml", "anna", "secret"))
        {
            socket.Send("3");
            socket.Send("bad");
            Assert.Equal((ushort)1007, await Within(socket.Closed.Task));
        }

        host.WebServerPlugin.IsAuthenticationEnabled = false;
        Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Get, "in/page.xml?v=4", null)).StatusCode);
        page.UnregisterHttpHandler();
        Assert.Equal(HttpStatusCode.NotFound, (await SendAsync(HttpMethod.Get, "in/page.xml?v=5", null)).StatusCode);
        Assert.Equal(new[] { "GET anna 1", "POST anna 2", "WS anna 3", "GET  4" }, page.Seen);
    }

    [Fact]
    public async Task ChannelPageSendsHeaderCacheQueuedItemsAndFooterInOrder()
    {
        var page = new ChannelPage();
        page.RegisterHttpHandler(host.GetWebServer());
        Assert.Equal(HttpStatusCode.Forbidden, (await SendAsync(HttpMethod.Get, "ch/alarms", "carl:pw")).StatusCode);
        var both = await SendAsync(HttpMethod.Get, "ch/alarms?since=1&num=2", "anna:secret");
        Assert.Equal(HttpStatusCode.BadRequest, both.StatusCode);
        Assert.NotEmpty(await both.Content.ReadAsStringAsync());

        var request = new HttpRequestMessage(HttpMethod.Get, baseUrl + "ch/alarms?num=2");
        request.Headers.Authorization = Basic("anna:secret");
        using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
        using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
        {
            Assert.Equal("header", await ReadLineAsync(reader));
            Assert.Equal("cached 2", await ReadLineAsync(reader));
            page.Push("live\n");
            Assert.Equal("live", await ReadLineAsync(reader));
            page.UnregisterHttpHandler();
            Assert.Equal("footer", await ReadLineAsync(reader));
            Assert.Null(await ReadLineAsync(reader));
        }

        page.RegisterHttpHandler(host.GetWebServer());
        using (var socket = new WsClient(baseUrl + "ch/alarms?num=1", "anna", "secret"))
        {
            Assert.Equal("wsheader", socket.Next());
            Assert.Equal("cached 1", socket.Next());
            socket.Send("hi");
            Assert.Equal("echo hi", socket.Next());
        }
    }

    private Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, string credentials, HttpContent content = null)
    {
        var request = new HttpRequestMessage(method, baseUrl + path) { Content = content };
        if (credentials != null)
            request.Headers.Authorization = Basic(credentials);
        return client.SendAsync(request);
    }

    private static AuthenticationHeaderValue Basic(string credentials) =>
        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));

    private static Task<string> ReadLineAsync(StreamReader reader) => Within(reader.ReadLineAsync());

    private static async Task<T> Within<T>(Task<T> task)
    {
        Assert.Same(task, await Task.WhenAny(task, Task.Delay(Wait)));
        return await task;
    }

    /// <summary>Records each request; a value "bad", "forbid" or "crash" makes the hook throw.</summary>
    private sealed class InPage : HttpWsInChannelPage
    {
        public readonly List<string> Seen = new List<string>();

        public InPage() : base("in/page.xml", null) { }

        protected override Task HandleHttpGetRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channel, CancellationToken ct) =>
            Record("GET", channel.LoginName, context.Request.QueryString["v"]);

        protected override Task HandleHttpPostRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channel, CancellationToken ct) =>
            Record("POST", channel.LoginName, context.RequestFormDataValue("v"));

        protected override Task HandleWsMessageAsync(IBosMonHttpListenerContext context, IWsChannelContext channel, MessageEventArgs e, CancellationToken ct) =>
            Record("WS", channel.LoginName, e.Data);

        private Task Record(string how, string login, string value)
        {
            if (value == "bad")
                throw new BadRequestException("bad value");
            if (value == "forbid")
                throw new ForbiddenException("not yours");
            if (value == "crash")
                throw new InvalidOperationException();
            lock (Seen)
                Seen.Add(how + " " + login + " " + value);
            return Task.CompletedTask;
        }
    }

    /// <summary>Lets only anna in; replays "cached NUM", echoes WebSocket messages to every channel.</summary>
    private sealed class ChannelPage : HttpWsChannelPage<GenericChannelArguments>
    {
        public ChannelPage() : base("ch/alarms") { }

        public void Push(string item)
        {
            while (!ChannelContexts.Any())
                Thread.Sleep(10);
            foreach (var channel in ChannelContexts)
            {
                channel.TxQueue.Enqueue(item);
                channel.Wakeup();
            }
        }

        protected override void CheckRequest(IBosMonHttpListenerContext context, CancellationToken ct)
        {
            if (context.Username != "anna")
                throw new ForbiddenException("unknown account");
        }

        protected override string Serialize(IHttpChannelContext context, IBosMonSerializable obj) => throw new NotSupportedException();

        protected override string GetHttpHeader(IBosMonHttpListenerContext context, IHttpChannelContext httpContext) => "header\n";

        protected override string GetHttpFooter(IBosMonHttpListenerContext context, IHttpChannelContext httpContext) => "footer\n";

        protected override string GetWsHeader(IBosMonHttpListenerContext context, IWsChannelContext wsContext) => "wsheader";

        protected override async Task GetFromCacheAsync(IBosMonHttpListenerContext context, IHttpChannelContext ctx, GetFromCacheCallback callback, CancellationToken ct) =>
            await callback("cached " + ctx.Arugments.Num + (context.IsWebSocketRequest ? "" : "\n"), ct);

        protected override void OnWsMessageReceived(IBosMonHttpListenerContext context, IWsChannelContext wsContext, MessageEventArgs e) =>
            Push("echo " + e.Data);
    }

    internal sealed class WsClient : IDisposable
    {
        private readonly WebSocketSharp.WebSocket socket;
        private readonly BlockingCollection<string> messages = new BlockingCollection<string>();
        public readonly TaskCompletionSource<ushort> Closed = new TaskCompletionSource<ushort>();

        public WsClient(string url, string user, string password)
        {
            socket = new WebSocketSharp.WebSocket(url.Replace("http://", "ws://"));
            socket.Log.Output = (data, file) => { };
            socket.SetCredentials(user, password, true);
            socket.OnMessage += (s, e) => messages.Add(e.Data);
            socket.OnClose += (s, e) => Closed.TrySetResult(e.Code);
            socket.Connect();
        }

        public void Send(string text) => socket.Send(text);

        public string Next() => messages.TryTake(out var message, Wait) ? message : null;

        public void Dispose() => socket.Close();
    }
}
