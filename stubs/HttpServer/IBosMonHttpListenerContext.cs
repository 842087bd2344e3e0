// Stand-in for the host program's API (web server): one request as the plug-in's pages see it.
using System.Net;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Unosquare.Net;

namespace HttpServer
{
    public interface IBosMonHttpListenerContext
    {
        Unosquare.Net.HttpListenerRequest Request { get; }

        /// <summary>The URL's path, unescaped, with its leading '/'.</summary>
        string RequestPath { get; }

        /// <summary>The account the request was authenticated as; empty when anonymous.</summary>
        string Username { get; }

        /// <summary>The body's media type; application/octet-stream when none or a bad one is given.</summary>
        ContentType RequestContentType { get; }

        string RequestBody();

        /// <summary>A field of a url-encoded form body, or null.</summary>
        string RequestFormDataValue(string name);

        Task RespondAsync(string text, string contentType, CancellationToken cancellationToken);

        Task RespondAsync(HttpStatusCode statusCode, string text, string contentType, CancellationToken cancellationToken);

        /// <summary>Sends one chunk; the first one starts a chunked 200 response.</summary>
        Task RespondChunkedAsync(string text, string contentType, CancellationToken cancellationToken);

        Task RespondChunkedAsync(byte[] data, string contentType, CancellationToken cancellationToken);

        /// <summary>Completes when the connection is known closed or the token is cancelled.</summary>
        Task WaitForCloseAsync(CancellationToken cancellationToken);

        bool IsWebSocketRequest { get; }

        Task AcceptWebSocketAsync(CancellationToken cancellationToken);

        Task SendWebSocketAsync(string text, CancellationToken cancellationToken);

        /// <summary>The next text message, or null once the WebSocket is closed.</summary>
        Task<MessageEventArgs> ReceiveWebSocketAsync(CancellationToken cancellationToken);

        Task CloseWebSocketAsync(ushort code, string reason);
    }
}
