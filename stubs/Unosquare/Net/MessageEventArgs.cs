// Stand-in for the host program's API (web server): a text message received on a WebSocket.
using System;

namespace Unosquare.Net
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; }
    }
}
