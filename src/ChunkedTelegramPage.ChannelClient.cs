using System;
using System.Text;
using System.Threading.Tasks;
using BosMon.Collections;
using HttpServer;
using TelegramNetIO;

sealed partial class ChunkedTelegramPage
{
    private sealed partial class ChannelClient
    {
        /// <summary>
        /// A channel for one request; a backward fetch may send as many stored telegrams as the
        /// request's num.
        /// </summary>
        public ChannelClient(IBosMonHttpListenerContext context, string userName, HttpTelegramPageBase.ChannelArguments args)
        {
            this.context = context;
            this.userName = userName;
            channelArgs = args;
            sendQueue = new LockFreeQueue<string>();
            sb = new StringBuilder();
            CompletionSource = new TaskCompletionSource<bool>();
            numDirectSends = args.Num;
            lastSentTicks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Called when the loop wakes, before it drains the queue: a new task to wait on, unless the
        /// channel is complete. A telegram queued while the queue drains completes the new task.
        /// </summary>
        public Task<bool> Rearm()
        {
            if (!hasEOF)
                CompletionSource = new TaskCompletionSource<bool>();
            return CompletionSource.Task;
        }

        /// <summary>
        /// Whether Complete ended the channel.
        /// </summary>
        public bool IsComplete()
        {
            return hasEOF;
        }
    }
}
