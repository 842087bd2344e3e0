// Stand-in for the host program's API (web server): a request over websocket-sharp's HttpListener
// (mono's System.Net.HttpListener cannot accept WebSockets).
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using WebSocketSharp;
using ListenerContext = WebSocketSharp.Net.HttpListenerContext;
using MessageEventArgs = Unosquare.Net.MessageEventArgs;

namespace HttpServer
{
    internal sealed class BosMonHttpListenerContext : IBosMonHttpListenerContext
    {
        private readonly ListenerContext context;
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
        private readonly TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly ConcurrentQueue<MessageEventArgs> received = new ConcurrentQueue<MessageEventArgs>();
        private readonly SemaphoreSlim receivedSignal = new SemaphoreSlim(0);
        private string body;
        private NameValueCollection form;
        private WebSocket webSocket;
        private bool started;
        private bool chunked;

        public BosMonHttpListenerContext(ListenerContext context, string username)
        {
            this.context = context;
            Username = username;
            Request = new Unosquare.Net.HttpListenerRequest(context.Request);
            RequestPath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
        }

        public Unosquare.Net.HttpListenerRequest Request { get; }

        public string RequestPath { get; }

        public string Username { get; }

        public ContentType RequestContentType
        {
            get
            {
                try
                {
                    return new ContentType(context.Request.ContentType);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
                {
                    return new ContentType("application/octet-stream");
                }
            }
        }

        public string RequestBody()
        {
            if (body == null)
            {
                var charset = RequestContentType.CharSet;
                var encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
                // The stream stays open: closing it would drop the kept-alive connection.
                using (var reader = new StreamReader(context.Request.InputStream, encoding, false, 1024, true))
                    body = reader.ReadToEnd();
            }
            return body;
        }

        public string RequestFormDataValue(string name)
        {
            if (form == null)
                form = HttpUtility.ParseQueryString(RequestBody());
            return form[name];
        }

        public Task RespondAsync(string text, string contentType, CancellationToken cancellationToken)
        {
            return RespondAsync(HttpStatusCode.OK, text, contentType, cancellationToken);
        }

        public async Task RespondAsync(HttpStatusCode statusCode, string text, string contentType, CancellationToken cancellationToken)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            await writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                Begin();
                context.Response.StatusCode = (int)statusCode;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = data.Length;
                await WriteAsync(data, cancellationToken).ConfigureAwait(false);
                context.Response.Close();
                closed.TrySetResult(true);
            }
            finally
            {
                writeLock.Release();
            }
        }

        public Task RespondChunkedAsync(string text, string contentType, CancellationToken cancellationToken)
        {
            return RespondChunkedAsync(Encoding.UTF8.GetBytes(text ?? string.Empty), contentType, cancellationToken);
        }

        public async Task RespondChunkedAsync(byte[] data, string contentType, CancellationToken cancellationToken)
        {
            await writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                bool first = !chunked;
                if (first)
                {
                    Begin();
                    chunked = true;
                    context.Response.StatusCode = (int)HttpStatusCode.OK;
                    context.Response.ContentType = contentType;
                    context.Response.SendChunked = true;
                }
                // An empty chunk would end the chunked body; the first call sends the headers.
                if (data.Length > 0 || first)
                    await WriteAsync(data, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                writeLock.Release();
            }
        }

        public async Task WaitForCloseAsync(CancellationToken cancellationToken)
        {
            var cancelled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => cancelled.TrySetResult(true)))
                await Task.WhenAny(closed.Task, cancelled.Task).ConfigureAwait(false);
        }

        public bool IsWebSocketRequest => context.Request.IsWebSocketRequest;

        public Task AcceptWebSocketAsync(CancellationToken cancellationToken)
        {
            Begin();
            webSocket = context.AcceptWebSocket(null).WebSocket;
            webSocket.Log.Output = (data, file) => { };
            webSocket.OnMessage += (sender, e) =>
            {
                if (!e.IsText)
                    return;
                received.Enqueue(new MessageEventArgs(e.Data));
                receivedSignal.Release();
            };
            webSocket.OnClose += (sender, e) =>
            {
                closed.TrySetResult(true);
                receivedSignal.Release();
            };
            return Task.Run(() => webSocket.Accept(), cancellationToken);
        }

        public async Task SendWebSocketAsync(string text, CancellationToken cancellationToken)
        {
            await writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (webSocket.ReadyState != WebSocketState.Open)
                    throw new IOException("The WebSocket is closed.");
                await Task.Run(() => webSocket.Send(text), cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                writeLock.Release();
            }
        }

        public async Task<MessageEventArgs> ReceiveWebSocketAsync(CancellationToken cancellationToken)
        {
            while (true)
            {
                if (received.TryDequeue(out var message))
                    return message;
                if (closed.Task.IsCompleted)
                    return null;
                await receivedSignal.WaitAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public Task CloseWebSocketAsync(ushort code, string reason)
        {
            // A close reason has room for 123 bytes.
            if (reason != null && Encoding.UTF8.GetByteCount(reason) > 123)
                reason = reason.Substring(0, 40);
            return Task.Run(() =>
            {
                if (webSocket.ReadyState == WebSocketState.Open)
                    webSocket.Close(code, reason);
            });
        }

        /// <summary>
        /// Ends the request after its handler returned: an unanswered request gets the status
        /// (404 when the handler did not handle it), a chunked one its last chunk, a WebSocket its
        /// close.
        /// </summary>
        public async Task FinishAsync(HttpStatusCode? status)
        {
            await writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (webSocket != null)
                {
                    if (webSocket.ReadyState == WebSocketState.Open)
                        webSocket.Close(CloseStatusCode.Normal);
                }
                else if (!started)
                {
                    started = true;
                    context.Response.StatusCode = (int)(status ?? HttpStatusCode.NotFound);
                    context.Response.ContentLength64 = 0;
                    context.Response.Close();
                }
                else if (chunked)
                {
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The client is gone.
            }
            finally
            {
                closed.TrySetResult(true);
                writeLock.Release();
            }
        }

        /// <summary>Drops the connection (the server stops).</summary>
        public void Abort()
        {
            closed.TrySetResult(true);
            receivedSignal.Release();
            if (webSocket != null)
                webSocket.CloseAsync(CloseStatusCode.Away);
            else
                context.Response.Abort();
        }

        private void Begin()
        {
            if (started)
                throw new InvalidOperationException("The response has already begun.");
            started = true;
        }

        private async Task WriteAsync(byte[] data, CancellationToken cancellationToken)
        {
            try
            {
                var stream = context.Response.OutputStream;
                if (data.Length > 0)
                    await stream.WriteAsync(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
                await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                closed.TrySetResult(true);
                throw new IOException("The client connection is closed.", ex);
            }
        }
    }
}
