// Stand-in for the host program's API (channel pages): a page that keeps channels open over
// chunked HTTP or a WebSocket and sends each channel the items queued for it.
using BosMon.Data.Serialization;
using HttpServer;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Unosquare.Net;

namespace HttpPages.Channels
{
    public abstract class HttpWsChannelPage<T> : HttpChannelPage where T : GenericChannelArguments, new()
    {
        private const string HttpContentType = "text/plain; charset=utf-8";

        private readonly List<ChannelContext> channels = new List<ChannelContext>();

        protected HttpWsChannelPage(string path) : this(new[] { path })
        {
        }

        protected HttpWsChannelPage(string[] paths) : base(paths)
        {
        }

        /// <summary>The channels open now.</summary>
        protected IEnumerable<IHttpChannelContext> ChannelContexts
        {
            get
            {
                lock (channels)
                    return channels.ToArray();
            }
        }

        /// <summary>Throws to refuse the request before a channel is opened.</summary>
        protected virtual void CheckRequest(IBosMonHttpListenerContext context, CancellationToken ct)
        {
        }

        protected virtual T ParseArguments(IBosMonHttpListenerContext context)
        {
            var arguments = new T();
            arguments.Parse(context);
            return arguments;
        }

        protected abstract string Serialize(IHttpChannelContext context, IBosMonSerializable obj);

        protected virtual string GetHttpHeader(IBosMonHttpListenerContext context, IHttpChannelContext httpContext) => string.Empty;

        protected virtual string GetHttpFooter(IBosMonHttpListenerContext context, IHttpChannelContext httpContext) => string.Empty;

        protected virtual string GetWsHeader(IBosMonHttpListenerContext context, IWsChannelContext wsContext) => string.Empty;

        /// <summary>Replays stored items through the callback before the queued ones.</summary>
        protected virtual Task GetFromCacheAsync(IBosMonHttpListenerContext context, IHttpChannelContext ctx, GetFromCacheCallback callback, CancellationToken ct) => Task.CompletedTask;

        protected virtual void OnHttpMessageSent(IBosMonHttpListenerContext context, IHttpChannelContext httpContext)
        {
        }

        protected virtual void OnWsMessageSent(IBosMonHttpListenerContext context, IWsChannelContext wsContext)
        {
        }

        protected virtual void OnWsMessageReceived(IBosMonHttpListenerContext context, IWsChannelContext wsContext, MessageEventArgs e)
        {
        }

        /// <summary>Also ends the open channels (HTTP ones after their footer).</summary>
        public override void UnregisterHttpHandler()
        {
            base.UnregisterHttpHandler();
            lock (channels)
                foreach (var channel in channels)
                    channel.Close();
        }

        /// <summary>
        /// Check, arguments, then the channel is opened: header, stored items, queued items on each
        /// Wakeup until the client leaves or the page is unregistered, then the footer.
        /// </summary>
        protected override async Task<HttpStatusCode?> HandleGetAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            var channel = Open(context, cancellationToken);
            try
            {
                Task Send(string text) => context.RespondChunkedAsync(text, HttpContentType, cancellationToken);
                await Send(GetHttpHeader(context, channel)).ConfigureAwait(false);
                await GetFromCacheAsync(context, channel, (text, ct) => SendCachedAsync(Send, text), cancellationToken).ConfigureAwait(false);
                var left = context.WaitForCloseAsync(cancellationToken);
                while (true)
                {
                    await SendQueuedAsync(channel, Send, () => OnHttpMessageSent(context, channel)).ConfigureAwait(false);
                    if (channel.IsClosed)
                    {
                        if (!left.IsCompleted)
                            await Send(GetHttpFooter(context, channel)).ConfigureAwait(false);
                        break;
                    }
                    if (await Task.WhenAny(channel.WhenWoken(), left).ConfigureAwait(false) == left)
                        break;
                }
            }
            finally
            {
                Close(channel);
            }
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Check and arguments (refused with an HTTP status), accept, header, stored items, then
        /// queued items on each Wakeup and each received message to OnWsMessageReceived, until
        /// either side closes. An exception after the accept closes the WebSocket with its code.
        /// </summary>
        protected override async Task<HttpStatusCode?> HandleWebSocketAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            var channel = Open(context, cancellationToken);
            try
            {
                await context.AcceptWebSocketAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    Task Send(string text) => context.SendWebSocketAsync(text, cancellationToken);
                    var header = GetWsHeader(context, channel);
                    if (!string.IsNullOrEmpty(header))
                        await Send(header).ConfigureAwait(false);
                    await GetFromCacheAsync(context, channel, (text, ct) => SendCachedAsync(Send, text), cancellationToken).ConfigureAwait(false);
                    var receiving = context.ReceiveWebSocketAsync(cancellationToken);
                    while (true)
                    {
                        await SendQueuedAsync(channel, Send, () => OnWsMessageSent(context, channel)).ConfigureAwait(false);
                        if (channel.IsClosed)
                            break;
                        var woken = channel.WhenWoken();
                        if (await Task.WhenAny(woken, receiving).ConfigureAwait(false) == woken)
                            continue;
                        var message = await receiving.ConfigureAwait(false);
                        if (message == null)
                            break;
                        OnWsMessageReceived(context, channel, message);
                        receiving = context.ReceiveWebSocketAsync(cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    await CloseWebSocketAsync(context, ex).ConfigureAwait(false);
                }
            }
            finally
            {
                Close(channel);
            }
            return HttpStatusCode.SwitchingProtocols;
        }

        private ChannelContext Open(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            CheckRequest(context, cancellationToken);
            var channel = new ChannelContext(context.Username, ParseArguments(context));
            lock (channels)
                channels.Add(channel);
            return channel;
        }

        private void Close(ChannelContext channel)
        {
            lock (channels)
                channels.Remove(channel);
        }

        private static async Task<bool> SendCachedAsync(Func<string, Task> send, string text)
        {
            await send(text).ConfigureAwait(false);
            return true;
        }

        /// <summary>Sends what is queued; a Wakeup from now on makes WhenWoken complete.</summary>
        private static async Task SendQueuedAsync(ChannelContext channel, Func<string, Task> send, Action sent)
        {
            channel.ResetWakeup();
            while (channel.TxQueue.Dequeue(out string item))
            {
                await send(item).ConfigureAwait(false);
                sent();
            }
        }
    }
}
