// Stand-in for the host program's API (web server): the request line and headers of a request.
using System;
using System.Collections.Specialized;
using System.Net;

namespace Unosquare.Net
{
    public sealed class HttpListenerRequest
    {
        private readonly WebSocketSharp.Net.HttpListenerRequest request;

        internal HttpListenerRequest(WebSocketSharp.Net.HttpListenerRequest request)
        {
            this.request = request;
        }

        public string HttpMethod => request.HttpMethod;

        public Uri Url => request.Url;

        public NameValueCollection QueryString => request.QueryString;

        public NameValueCollection Headers => request.Headers;

        public IPEndPoint RemoteEndPoint => request.RemoteEndPoint;
    }
}
