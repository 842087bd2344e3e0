// Stand-in for the host program's API (channel pages): a page that takes input by GET, POST or
// WebSocket text messages.
using BosMon.Data.Serialization;
using HttpServer;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Unosquare.Net;

namespace HttpPages.Channels
{
    public abstract class HttpWsInChannelPage : HttpChannelPage
    {
        protected HttpWsInChannelPage(string path, IBosMonSerializationWriterFactory serializationWriterFactory)
            : this(new[] { path }, serializationWriterFactory)
        {
        }

        protected HttpWsInChannelPage(string[] paths, IBosMonSerializationWriterFactory serializationWriterFactory)
            : base(paths)
        {
            SerializationWriterFactory = serializationWriterFactory;
        }

        /// <summary>The writers for this page's output format.</summary>
        protected IBosMonSerializationWriterFactory SerializationWriterFactory { get; }

        protected abstract Task HandleWsMessageAsync(IBosMonHttpListenerContext context, IWsChannelContext channelContext, MessageEventArgs e, CancellationToken ct);

        protected abstract Task HandleHttpGetRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channelContext, CancellationToken ct);

        protected abstract Task HandleHttpPostRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channelContext, CancellationToken ct);

        protected override async Task<HttpStatusCode?> HandleGetAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            await HandleHttpGetRequestAsync(context, NewChannel(context), cancellationToken).ConfigureAwait(false);
            return HttpStatusCode.OK;
        }

        protected override async Task<HttpStatusCode?> HandlePostAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            await HandleHttpPostRequestAsync(context, NewChannel(context), cancellationToken).ConfigureAwait(false);
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Each text message goes to HandleWsMessageAsync in turn; one that throws closes the
        /// WebSocket with the exception's close code and message.
        /// </summary>
        protected override async Task<HttpStatusCode?> HandleWebSocketAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
        {
            await context.AcceptWebSocketAsync(cancellationToken).ConfigureAwait(false);
            var channel = NewChannel(context);
            MessageEventArgs message;
            while ((message = await context.ReceiveWebSocketAsync(cancellationToken).ConfigureAwait(false)) != null)
            {
                try
                {
                    await HandleWsMessageAsync(context, channel, message, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await CloseWebSocketAsync(context, ex).ConfigureAwait(false);
                    break;
                }
            }
            return HttpStatusCode.SwitchingProtocols;
        }

        private static ChannelContext NewChannel(IBosMonHttpListenerContext context)
        {
            return new ChannelContext(context.Username, new GenericChannelArguments());
        }
    }
}
