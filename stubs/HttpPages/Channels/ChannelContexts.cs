// Stand-in for the host program's API (channel pages): one open channel of a page.
using BosMon.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace HttpPages.Channels
{
    /// <summary>Sends one replayed item; the result tells whether the replay goes on.</summary>
    public delegate Task<bool> GetFromCacheCallback(string serialized, CancellationToken cancellationToken);

    public interface IHttpChannelContext
    {
        string LoginName { get; }

        GenericChannelArguments Arugments { get; }

        /// <summary>The item queued last; kept by the page to queue an item once in a row.</summary>
        object LastSent { get; set; }

        /// <summary>Items to send; Wakeup makes the channel send them.</summary>
        LockFreeQueue<string> TxQueue { get; }

        void Wakeup();
    }

    public interface IWsChannelContext : IHttpChannelContext
    {
    }

    internal sealed class ChannelContext : IWsChannelContext
    {
        private readonly object gate = new object();
        private TaskCompletionSource<bool> woken = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private volatile bool closed;

        public ChannelContext(string loginName, GenericChannelArguments arguments)
        {
            LoginName = loginName;
            Arugments = arguments;
        }

        public string LoginName { get; }

        public GenericChannelArguments Arugments { get; }

        public object LastSent { get; set; }

        public LockFreeQueue<string> TxQueue { get; } = new LockFreeQueue<string>();

        public bool IsClosed => closed;

        public void Wakeup()
        {
            lock (gate)
                woken.TrySetResult(true);
        }

        /// <summary>Ends the channel (its page is unregistered).</summary>
        public void Close()
        {
            closed = true;
            Wakeup();
        }

        /// <summary>Completes at the first Wakeup after the last ResetWakeup.</summary>
        public Task WhenWoken()
        {
            lock (gate)
                return woken.Task;
        }

        public void ResetWakeup()
        {
            lock (gate)
                if (woken.Task.IsCompleted)
                    woken = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
