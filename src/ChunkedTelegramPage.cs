using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using HttpServer;
using BosMon;
using BosMon.Utils;
using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Plugins;
using BosMon.UserManagement;
using TelegramFilter;
using BosMon.Collections;
using TelegramNetIO;
using BosMon.Data.Serialization;
using TelegramsEvents;
using AddTelegramDescriptions;

/// <summary>
/// Http web page that pushes telegrams to the client as they are being received via HTML chunked transfer encoding.
/// </summary>
sealed partial class ChunkedTelegramPage : HttpXmlTelegramPage
{        
    /// <summary>
    /// The host that we're logging to.
    /// </summary>
    private IBosMonHost loggingHost;

    /// <summary>
    /// Receives every published telegram and serves the stored telegrams for new channels.
    /// </summary>
    private IRequestRouter eventSink;

    /// <summary>
    /// Set this variable to true in order to log connections from this source to the log of the host.
    /// </summary>
    private bool logging = true;

    /// <summary>
    ///  The list of all asynchronous connections that are waiting on telegram pushes.
    /// </summary>
    private List<ChannelClient> activeConnections = new List<ChannelClient>();

    /// <summary>
    /// Extension indexes added when a request names no extensions, or null to add none.
    /// </summary>
    private int[] defaultExtensions;

    public ChunkedTelegramPage(AppContext context, IRequestRouter router) : base(global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_OUT_PAGE"))
    {
        // The single path this page answers on.
        AbsoulutePaths = new string[] { global::Loc.Instance.TXT("HTTP_TELEGRAMCHUNKED_OUT_URL") };
        loggingHost = BosMonClasses.Host;
        eventSink = router;
        // A null list adds no default extensions to a request's arguments.
        ResetDefaultExtensions();
    }

    /// <summary>
    /// Return the router that this service publishes to.
    /// </summary>
    public IRequestRouter GetEventSink()
    {
        return eventSink;
    }

    /// <summary>
    /// Set the router that this service publishes to.
    /// </summary>
    /// <param name="router">The new router.</param>
    public void SetEventSink(IRequestRouter router)
    {
        eventSink = router;
    }

    /// <summary>
    /// Return whether this page was registered.
    /// </summary>
    public bool ReadRegistrationState()
    {
        return this.IsRegistered;
    }

    /// <summary>
    /// Clear the default extension indexes, so that a request gets only the extensions it names.
    /// </summary>
    private void ResetDefaultExtensions()
    {
        defaultExtensions = null;
    }

    /// <summary>
    /// Return whether the login matches one of the given user names, or the broadcast name for an empty login.
    /// </summary>
    /// <param name="names">The receivers of a telegram.</param>
    /// <param name="login">The login name of the channel.</param>
    internal static bool UserMatchesUsersOrUsergroups(IUserName[] names, string login)
    {
        // A null receiver list or login never matches.
        if (names == null || login == null) return false;
        foreach (var v in names)
        {
            if (v.LoginName == login) return true;
            // An empty login is only reached by a broadcast receiver, never by a named user.
            if (v.LoginName == "!Broadcast" && login == String.Empty) return true;
            
        }
        return false;
    }

    /// <summary>
    /// Return all extension indexes except the two extension indexes given.
    /// </summary>
    /// <param name="idx1">First index to leave out.</param>
    /// <param name="idx2">Second index to leave out.</param>
    private int[] GetAllExtensionIndexesExcept(int idx1, int idx2)
    {
        // Requires idx1 != idx2 and both in [0, ExtCount); otherwise the array is too small or too
        // large and indexing throws. Example: ExtCount = 5, idx1 = 1, idx2 = 3 gives [0, 2, 4].
        int[] arr = new int[TelegramExtensionManager.ExtCount - 2];
        // Now, for each extension index, if it's not one of the two that we're exempting...
        int CorrectIdx = 0;
        for (int i = 0; i < TelegramExtensionManager.ExtCount; ++i)
        {
            if (i == idx1 || i == idx2)
            {
                // Cancels the increment below, so a skipped index leaves no gap in arr.
                --CorrectIdx;
            }
            else
                arr[CorrectIdx] = i;
            ++CorrectIdx;
        }
        return arr;
    }

    /// <summary>
    /// Serialize a telegram with the extensions selected by the description mode.
    /// </summary>
    /// <param name="tm">The telegram.</param>
    /// <param name="descriptionMode">Which description the serialized telegram carries.</param>
    /// <param name="useTimeStampTags">Whether numeric tags are used.</param>
    private string SerializeTelegram(ITelegram tm, Telegram.XML_DESCRIPTION descriptionMode, bool useTimeStampTags)
    {
        int[] idxs = null;
        if (descriptionMode == Telegram.XML_DESCRIPTION.NONE)
            idxs = GetAllExtensionIndexesExcept(AddTelegramDescriptionsPlugin.TelegramDescriptionIndex, AddTelegramDescriptionsPlugin.TelegramShortDescriptionIndex);
        else if (descriptionMode == Telegram.XML_DESCRIPTION.SHORT)
            idxs = HttpTelegramPageBase.GetExtensionIdxsWithout(AddTelegramDescriptionsPlugin.TelegramDescriptionIndex);
        else
            idxs = HttpTelegramPageBase.GetExtensionIdxsWithout(AddTelegramDescriptionsPlugin.TelegramShortDescriptionIndex);

        return SerializeTelegram(tm, idxs, useTimeStampTags);
    }

    private string SerializeTelegram(ITelegram tm, IList<int> idxs, bool useTimeStampTags)
    {
        BosMonXmlSerializationWriter bxs = new BosMonXmlSerializationWriter(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.FULL_END_TAG);
        TelegramSerializationAdditionalInfo info = new TelegramSerializationAdditionalInfo(useTimeStampTags, idxs);
        return bxs.Serialize(tm, tm.GetSerializedObjectName(info), info);
    }

    private string SerializeTelegram(IBosMonSerializable tm, IList<int> idxs, bool useTimeStampTags)
    {
        TelegramSerializationAdditionalInfo info = new TelegramSerializationAdditionalInfo(useTimeStampTags, idxs);
        BosMonXmlSerializationWriter bxs = new BosMonXmlSerializationWriter(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.FULL_END_TAG);
        return bxs.Serialize(tm, tm.GetSerializedObjectName(info), info);
    }

    /// <summary>
    /// Comparer function to determine whether we're sending identical information
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    /// <param name="lhs">First list.</param>
    /// <param name="rhs">Second list.</param>
    private bool Compare<T>(IList<T> lhs, IList<T> rhs)
    {
        // Two nulls are equal, null and non-null are not; elements are compared pairwise with
        // Equals, so lhs must hold no null elements.
        if (lhs == null)
        {
            if (rhs == null) return true;
            return false;
        }
        else
        {
            if (rhs == null) return false;
            if (lhs.Count != rhs.Count) return false;
            for (int i = 0; i < lhs.Count; i++)
            {
                if (!lhs[i].Equals(rhs[i])) return false;
            }

            return true;
        }
    }


    /// <summary>
    /// This function is invoked every time a mobile event is received.
    /// </summary>
    /// <param name="id">The channel id.</param>
    /// <param name="allTelegramReceivers">The receivers of the telegram.</param>
    /// <param name="me">The received event.</param>
    public void PublishMobileEvent(int id, IUserName[] allTelegramReceivers, IMobileEvent me)
    {
        // An unregistered page neither pushes nor passes the event on for storage.
        if (!IsRegistered) return; // Ignore events from unregistered pages.
        // Save off generated xml for each different set of extension numbers that is registered to telegrams.
        int[] lastIdx = null;
        string lastXml = null;
        bool lastNumericTags = false;
        // Captured once so a concurrent SetEventSink cannot change the sink between the null check
        // and Process.
        IRequestRouter sink = eventSink;
        ITelegram tm;
        if ((tm = me.Content as ITelegram) == null)
            return;

        // If this is destined for some user (and NOT just the data model) then
        if (allTelegramReceivers != null)
        {
            lock (activeConnections)
            {
                foreach (var v in activeConnections)
                {
                    // Reference check so a telegram already delivered to this channel, for example
                    // during its stored-telegram replay, is not queued a second time.
                    if (v.GetLastTelegram() != tm)
                    {
                        if (UserMatchesUsersOrUsergroups(allTelegramReceivers, v.GetUserName()))
                        {
                            if (HttpTelegramPageBase.ShouldISendTelegram(tm, v.GetFilterList()))
                            {
                                // XML is reserialized only when none exists yet, the numeric tag
                                // setting differs from the last one, or the extension list differs
                                // from lastIdx; otherwise the previous string is queued.
                                if (lastXml == null || lastNumericTags != v.GetNumericTags() || !Compare(v.GetArguments().Extensions, lastIdx))
                                {
                                    lastNumericTags = v.GetNumericTags();
                                    lastIdx = v.GetArguments().Extensions?.ToArray();
                                    lastXml = SerializeTelegram(me, v.GetArguments().Extensions, v.GetNumericTags());
                                }
                                v.SetLastTelegram(tm);
                                v.GetMessageQueue().Enqueue(lastXml);
                                // Wakes the request loop waiting on this channel's task so the
                                // queue is drained.
                                v.CompletionSource.TrySetResult(true);
                            }
                        }
                    }
                }
            }
        }

        // The copy passed on for storage always uses no descriptions and numeric tags, independent
        // of any client's settings. It is produced even when no user is a receiver.
        lastXml = SerializeTelegram(tm, Telegram.XML_DESCRIPTION.NONE, true);
        if (sink != null)
            sink.Process(new TelegramMessage(tm.Timestamp, allTelegramReceivers, lastXml, me, tm));
    }

    /// <summary>
    /// This function is invoked every time a telegram is received.
    /// </summary>
    /// <param name="id">The channel id.</param>
    /// <param name="allTelegramReceivers">The receivers of the telegram.</param>
    /// <param name="tm">The received telegram.</param>
    public void PublishTelegram(int id, IUserName[] allTelegramReceivers, ITelegram tm)
    {
        // An unregistered page neither pushes nor passes the telegram on for storage.
        if (!IsRegistered) return; // Ignore events from unregistered pages.
        // Save off generated xml for each different set of extension numbers that is registered to telegrams.
        int[] lastIdx = null;
        string convertedXmlData = null;
        bool numTags = false;
        IRequestRouter sink = eventSink;
        // If this is destined for some user (and NOT just the data model) then
        if (allTelegramReceivers != null)
        {
            lock (activeConnections)
            {             
                foreach (var v in activeConnections)
                {
                    if (v.GetLastTelegram() != tm)
                    {
                        if (UserMatchesUsersOrUsergroups(allTelegramReceivers, v.GetUserName()))
                        {
                            if (HttpTelegramPageBase.ShouldISendTelegram(tm, v.GetFilterList()))
                            {
                                if (convertedXmlData == null || numTags != v.GetNumericTags() || !Compare(v.GetArguments().Extensions, lastIdx))
                                {
                                    numTags = v.GetNumericTags();
                                    lastIdx = v.GetArguments().Extensions?.ToArray();
                                    convertedXmlData = SerializeTelegram(tm, v.GetArguments().Extensions, v.GetNumericTags());
                                }
                                v.SetLastTelegram(tm);
                                v.GetMessageQueue().Enqueue(convertedXmlData);
                                v.CompletionSource.TrySetResult(true);
                            }
                        }

                    }
                }
            }
        }

        // The stored form always uses no descriptions and numeric tags, whatever the clients asked
        // for.
        convertedXmlData = SerializeTelegram(tm, Telegram.XML_DESCRIPTION.NONE, true);
        if (sink != null)
            sink.Process(new TelegramMessage(tm.Timestamp, allTelegramReceivers, convertedXmlData, tm));
    }

    public void FlushChannels()
    {
        // Every channel is completed under the list lock, which wakes each waiting request loop.
        lock (activeConnections)
        {
            foreach (var v in activeConnections)
            {
                v.Complete();
            }

        }
    }

    private void AddActiveConnection(ChannelClient ch)
    {
        // The connection list is guarded by its own lock everywhere it is read or changed.
        lock (activeConnections) activeConnections.Add(ch);
    }

    private void RemoveActiveConnection(ChannelClient ch)
    {
        lock (activeConnections) activeConnections.Remove(ch);
    }

    /// <summary>
    /// Send a keep-alive to the channel when its timeout has passed since the last one.
    /// </summary>
    /// <param name="ch">The channel.</param>
    /// <param name="ct">Cancellation token.</param>
    private async Task SendKeepAliveIfDueAsync(ChannelClient ch, CancellationToken ct)
    {
        long now = DateTime.Now.Ticks;
        // Timeout is in milliseconds and ticks are 100 ns, hence the factor 10000. Example: a
        // timeout of 20000 ms is due once 200,000,000 ticks have passed since the last keep-alive.
        if (now >= ch.GetLastSentTicks() + ch.GetTimeout() * 10000L)
        {
            ch.SetLastSentTicks(now);
            await SendChunkedNopAsync(ch.GetListenerContext(), ch.GetNumericTags(), ct);
        }
    }

    private bool PrependStoredTelegram(TelegramMessage telegram, ChannelClient ch, StringBuilder sb)
    {
        ITelegram tm = telegram.Telegram;
        if (tm == null)
            tm = telegram.MobileEvent.Content as ITelegram;

        // Reference comparison; skips a telegram that was already written to this channel as its
        // latest one.
        if (tm == ch.GetLastTelegram())
        {
            return true;
        }

        if (!HttpTelegramPageBase.ShouldISendTelegram(tm, ch.GetFilterList())) return true;

        // The fetch runs backward, newest first, so each older telegram is inserted at the front
        // to keep the chunk in chronological order.
        if (telegram.MobileEvent != null) 
            sb.Insert(0, SerializeTelegram(telegram.MobileEvent, ch.GetArguments().Extensions, ch.GetNumericTags()));
        else if (telegram.Telegram != null)
            sb.Insert(0, SerializeTelegram(telegram.Telegram, ch.GetArguments().Extensions, ch.GetNumericTags()));
        
        ch.SetLastTelegram(tm);
        
        // Either we allow more telegrams to get into the queue for transmission or not.
        int NumDirectSends = ch.GetPendingCount() - 1;
        ch.SetPendingCount(NumDirectSends);
        return (NumDirectSends > 0);
    }

    private bool SerializeResponseStringBuilder(TelegramMessage telegram, ChannelClient ch, StringBuilder sb)
    {
        ITelegram tm = telegram.Telegram;
        if (tm == null)
            tm = telegram.MobileEvent.Content as ITelegram;

        if (tm == ch.GetLastTelegram())
        {
            return true;
        }

        if (!HttpTelegramPageBase.ShouldISendTelegram(tm, ch.GetFilterList())) return true;

        if (telegram.MobileEvent != null)
            sb.Append(SerializeTelegram(telegram.MobileEvent, ch.GetArguments().Extensions, ch.GetNumericTags()));
        else if (telegram.Telegram != null)
            sb.Append(SerializeTelegram(telegram.Telegram, ch.GetArguments().Extensions, ch.GetNumericTags()));

        ch.SetLastTelegram(tm);
        // A forward fetch is never cut short; every telegram since the requested time is
        // considered.
        return true;
    }


    /// <summary>
    /// Send the stored telegrams that the channel asked for before the live telegrams.
    /// </summary>
    /// <param name="httpResponse">Http context.</param>
    /// <param name="ch">The associated chunked streaming channel to send telegrams for.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The awaitable task object.</returns>
    private async Task SendTelegramsInChunkedMode(IBosMonHttpListenerContext httpResponse, ChannelClient ch, CancellationToken ct)
    {
        HttpTelegramPageBase.ChannelArguments args = ch.GetArguments();
        StringBuilder sb = new StringBuilder();
        IRequestRouter sink = eventSink;

        if (sink != null)
        {
            // A non-negative Since takes precedence over Num; with a negative Since and Num <= 0
            // no stored telegrams are sent.
            if (args.Since >= 0L)
            {
                await sink.SendAsync(ch.GetUserName(), args.Since, FetchOptions.FORWARD, new AsyncFilter(async (x, tok) =>
                {
                    // Fetching stored telegrams can take a while, so keep-alives still go out
                    // between items.
                    await SendKeepAliveIfDueAsync(ch, ct).ConfigureAwait(false);
                    return SerializeResponseStringBuilder(x, ch, sb);
                }), ct).ConfigureAwait(false);
            }
            else if (args.Num > 0)
            {
                await sink.SendAsync(ch.GetUserName(), ch.GetPendingCount(), FetchOptions.BACKWARD, new AsyncFilter(async (x2, tok2) =>
                {
                    await SendKeepAliveIfDueAsync(ch, ct).ConfigureAwait(false);
                    return PrependStoredTelegram(x2, ch, sb);
                }), ct).ConfigureAwait(false);
            }
        }

        // Stored telegrams go out as one chunk, and only if at least one passed the filters.
        if (sb.Length > 0)
        {
            if (logging)
            {
                loggingHost.AddMessage(MessageType.INFO, global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_LOG_SEND") + ch.GetUserName() + global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_LOG_SEND_SUCCESS_GENERAL_LOG_END"));
            }

            await httpResponse.RespondChunkedAsync(sb.ToString(), global::Loc.Instance.TXT("UMLAUTS_TEXT_RESPONSE"), ct).ConfigureAwait(false);
        }
    }

    private async Task<HttpStatusCode?> HandleChannelRequestAsync(IBosMonHttpListenerContext httpResponse, CancellationToken ct)
    {
        // Users without an account get 403; malformed channel arguments get 400.
        if (BosMonClasses.Host.GetAccessManager().Accounts.TryGetValue(httpResponse.Username, out IAccountSettings accts))
        {
            HttpTelegramPageBase.ChannelArguments cargs = new HttpTelegramPageBase.ChannelArguments();

            if (!HttpTelegramPageBase.TryParseChannelArguments(httpResponse, cargs, defaultExtensions))
                return HttpStatusCode.BadRequest; 

            ChannelClient ch = new ChannelClient(httpResponse, httpResponse.Username, cargs);
            
            StringBuilder sb = ch.GetOutputBuffer();

            sb.Append(global::Loc.Instance.TXT("UMLAUTS_TEXT_RESPONSE"));
            sb.AppendLine(cargs.NumericTags ? global::Loc.Instance.LOCALIZE("XML_SERIALIZED_TELEGRAM_HEADER_XML_TAG_VERSION_100") : global::Loc.Instance.LOCALIZE("XML_SERIALIZED_TELEGRAM_HEADER_XML_STANDARD"));
            // Registered before the header and the stored telegrams are sent, so live telegrams
            // arriving meanwhile are queued rather than missed; the last-telegram check limits
            // repeats.
            AddActiveConnection(ch);

            try
            {
                await httpResponse.RespondChunkedAsync(XML_HELLO + (cargs.NumericTags ? global::Loc.Instance.LOCALIZE("XML_SERIALIZED_TELEGRAM_HEADER_XML_TAG_VERSION_100") : global::Loc.Instance.LOCALIZE("XML_SERIALIZED_TELEGRAM_HEADER_XML_STANDARD")) + global::Loc.Instance.TXT("XML_SERIALIZED_TELEGRAM_HEADER_END"), global::Loc.Instance.TXT("UMLAUTS_TEXT_RESPONSE"), ct).ConfigureAwait(false);

                await SendTelegramsInChunkedMode(httpResponse, ch, ct).ConfigureAwait(false);

                // Sent after the stored telegrams, before the live loop starts.
                await SendChunkedTimestampAsync(httpResponse, cargs.NumericTags, DateTime.Now.Ticks, ct).ConfigureAwait(false);

                // Wait until the connection closes or messages arrive; send a heartbeat every 20 seconds meanwhile.
                Task[] waiters = new Task[] { httpResponse.WaitForCloseAsync(ct), ch.CompletionSource.Task };
                while (true)
                {
                    // Returns -1 on the 20-second timeout, 0 when the connection closes, 1 when
                    // the completion task has finished.
                    int idx = Task.WaitAny(waiters, 20000, ct);
                    if (idx == -1)
                    {
                        await SendChunkedNopAsync(httpResponse, cargs.NumericTags, ct);
                        continue;
                    }

                    // Index 0 means the client closed the connection, which ends the loop.
                    if (idx != 1)
                        break;
                    waiters[1] = ch.Rearm();

                    string str;
                    while (ch.GetMessageQueue().Dequeue(out str))
                    {
                        await httpResponse.RespondChunkedAsync(Encoding.UTF8.GetBytes(str), global::Loc.Instance.TXT("UMLAUTS_TEXT_RESPONSE"), ct).ConfigureAwait(false);
                        loggingHost.AddMessage(MessageType.INFO, global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_LOG_SEND_SUCCESS_GENERAL_LOG") + httpResponse.Username + global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_LOG_IP") + IPAddressEx.ToString(httpResponse.Request.RemoteEndPoint.Address) + global::Loc.Instance.LOCALIZE("HTTP_TELEGRAMCHUNKED_LOG_SEND_SUCCESS_GENERAL_LOG_END"));
                    }
                    if (ch.IsComplete())
                        break;
                }
            }
            finally 
            {
                // Runs on close, cancellation or send failure, so publishers stop queuing to a
                // dead connection.
                RemoveActiveConnection(ch);
            }
            return HttpStatusCode.OK;
        }
        
        return HttpStatusCode.Forbidden;
    }

    /// <summary>
    /// Overridden implementation of async handler to handle http requests
    /// </summary>
    /// <param name="httpResponse">Http context.</param>
    /// <param name="ct">Cancellation token to cancel the operation of this request.</param>
    /// <returns>The web page request result (e.g. status code)</returns>
    public override async Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext httpResponse, CancellationToken ct)
    {
        return await HandleChannelRequestAsync(httpResponse, ct).ConfigureAwait(false);
    }

    public void PublishAlarmEvents(int id, IEnumerable<AlarmEventActivity> alarms, IBosMonSerializable serializableObj)
    {
    }

    /// <summary>
    /// A published telegram with its receivers and serialized form.
    /// </summary>
    public sealed class TelegramMessage
    {
        /// <summary>
        /// Timestamp, receivers and the stored XML are fixed at creation.
        /// </summary>
        public readonly long Timestamp;

        public readonly IUserName[] Users;

        public readonly string Text;

        public readonly IMobileEvent MobileEvent;

        public ITelegram Telegram;

        public TelegramMessage(long timestamp, IUserName[] users, string text, IMobileEvent mobileEvent, ITelegram telegram)
        {
            Timestamp = timestamp;
            Users = users;
            Text = text;
            MobileEvent = mobileEvent;
            Telegram = telegram;
        }

        /// <summary>
        /// For plain telegrams; consumers test MobileEvent first and fall back to Telegram.
        /// </summary>
        public TelegramMessage(long timestamp, IUserName[] users, string text, ITelegram telegram)
        {
            Timestamp = timestamp;
            Users = users;
            Text = text;
            MobileEvent = null;
            Telegram = telegram;
        }
    }

    private sealed partial class ChannelClient
    {
        /// <summary>
        /// Filled by publishers under the connection lock and drained by the request loop.
        /// </summary>
        LockFreeQueue<string> sendQueue;

        bool hasEOF;

        string userName;

        /// <summary>
        /// The telegram that was last sent on this channel.
        /// </summary>
        ITelegram lastTelegram;

        StringBuilder sb;

        /// <summary>
        /// Saved http reply object.
        /// </summary>
        IBosMonHttpListenerContext context;

        /// <summary>
        /// Ticks at which the last keep-alive was sent.
        /// </summary>
        long lastSentTicks;

        /// <summary>
        /// Saved channel arguments
        /// </summary>
        HttpTelegramPageBase.ChannelArguments channelArgs;

        /// <summary>
        /// Completed by a publisher or by Complete to wake the request loop.
        /// </summary>
        public TaskCompletionSource<bool> CompletionSource;

        /// <summary>
        /// Budget of stored telegrams still to send when fetching backward; also passed as the
        /// fetch count.
        /// </summary>
        int numDirectSends;

        public int GetPendingCount()
        {
            return numDirectSends;
        }

        public void SetPendingCount(int value)
        {
            numDirectSends = value;
        }

        public LockFreeQueue<string> GetMessageQueue()
        {
            return sendQueue;
        }

        public string GetUserName()
        {
            return userName;
        }

        public StringBuilder GetOutputBuffer()
        {
            return sb;
        }

        public HttpTelegramPageBase.ChannelArguments GetArguments()
        {
            return channelArgs;
        }

        public bool GetNumericTags()
        {
            return channelArgs.NumericTags;
        }

        public TelegramFilter.Filter.FilterList GetFilterList()
        {
            return channelArgs.FilterList;
        }

        public ITelegram GetLastTelegram()
        {
            return lastTelegram;
        }

        public void SetLastTelegram(ITelegram value)
        {
            lastTelegram = value;
        }

        public long GetLastSentTicks()
        {
            return lastSentTicks;
        }

        public void SetLastSentTicks(long value)
        {
            lastSentTicks = value;
        }

        public int GetTimeout()
        {
            return channelArgs.Timeout;
        }

        public IBosMonHttpListenerContext GetListenerContext()
        {
            return context;
        }

        /// <summary>
        /// Marks end of stream and wakes the waiting loop; TrySetResult makes repeated calls
        /// harmless.
        /// </summary>
        public void Complete()
        {
            hasEOF = true;
            CompletionSource.TrySetResult(true);
        }
    }
}
