/*
 * Receives telegrams from a remote server over a WebSocket and raises them as telegram-received
 * events of a telegram source. StartCore builds the connection URL from the preferences and wraps
 * the socket in a nested WebSocketConnection, which relays the socket's open, message, close and
 * error events to this channel's handlers. It then optionally starts a range-alarm handler and
 * connects asynchronously; StopCore tears all of this down under the same lock. A close while
 * still subscribed schedules a reconnect after a delay, which is dropped if the connection's token
 * is cancelled or it has been unsubscribed by then. Connection events become channel state changes
 * through ChangeState, and only JSON text messages with an "se_id" key become telegrams.
 */
using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Utils;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WebSocketSharp;
using BosMon.Exceptions;
using DemodWaveBML.RangeAlarm;
using System.Threading;
using System.Threading.Tasks;
using TelegramNetIO.InChannel;

/// <summary>
/// Every identity, label and enabled value is read through GetConfig on each access, so replacing
/// the preferences with SetConfig changes them all at once.
/// </summary>
internal sealed class WebSocketInChannel : TelegramSourceBase, IConnectionEvents, IDisposable
{
    #region Privát mezők
    private const string LOGOBJ = nameof(WebSocketInChannel); // Naplóbejegyzések forrása
    private X509Certificate mCert = null;              // Klienstanúsítvány
    private bool bDisposedValue = false;               // Jelzi, hogy az erőforrások fel lettek-e szabadítva
    private RangeAlarmPrefs mConfig = null;            // Konfiguráció
    private IRangeAlarmHandler mRaHandler = null;      // Sávon kívüli adatok detektálása
    /// <summary>
    /// A null value means the channel is stopped: StartCore and StopCore use it as the running
    /// flag, and every access to it from those methods and from the reconnect task is made under
    /// mClientObjectsSync.
    /// </summary>
    private WebSocketConnection mClientObjects = null; // Ügyfél objektumai
    private object mClientObjectsSync = new object();  // A mClientObjects változó zárolására szolgáló objektum
    #endregion Privát mezők

    #region Konstruktor
    /// <summary>
    /// Osztálykonstruktor
    /// </summary>
    public WebSocketInChannel(
        AppContext parent,
        RangeAlarmPrefs conf) : base(parent)
    {
        mConfig = conf;
    }
    #endregion Konstruktor

    #region Getter-ek és setter-ek
    public RangeAlarmPrefs GetConfig()
    {
        return mConfig;
    }

    protected void SetConfig(RangeAlarmPrefs val)
    {
        mConfig = val;
    }

    /// <summary>
    /// The preferences object is handed out as the ChannelBase settings, so RangeAlarmPrefs must be
    /// usable as a ChannelBase.
    /// </summary>
    ChannelBase IConnectionEvents.GetSettings()
    {
        return GetConfig();
    }

    public override bool GetEnabled()
    {
        return GetConfig().IsEnabled();
    }

    protected override void SetEnabled(bool value)
    {
        GetConfig().SetEnabled(value);
    }

    public override int Id
    {
        get
        {
            // The same unique id is also returned by MonitoredSourceId and is passed to
            // JsonTelegramFactory.TryFromJson, so every parsed telegram is tagged with it.
            return GetConfig().GetUniqueId();
        }
    }

    public override string SourceName
    {
        get
        {
            // A "1" is appended to the label, so a label of "North" gives the source name
            // "North1", while Description and MonitoredSourceName return the bare label.
            return GetConfig().GetLabel() + "1";
        }
    }

    public override string Description
    {
        get
        {
            return GetConfig().GetLabel();
        }
    }

    public override ITelegramInputProvider Provider
    {
        get
        {
            // The provider comes from the host rather than from this channel, so all channels
            // share whatever the host returns.
            return GetHost().GetWebSocketProvider();
        }
    }

    public override string MonitoredSourceGroupName
    {
        get
        {
            return "Központi informatika";
        }
    }

    public override int MonitoredSourceId
    {
        get
        {
            return GetConfig().GetUniqueId();
        }
    }

    public override string MonitoredSourceName
    {
        get
        {
            return GetConfig().GetLabel();
        }
    }

    /// <summary>
    /// Visszaadja, hogy mi az ügyfélre vonatkozó tanúsítvány.
    /// </summary>
    public X509Certificate GetClientCertificate()
    {
        return mCert;
    }

    /// <summary>
    /// Requires mClientObjects to have been created by StartCore, because the certificate is also
    /// written into the current socket's SSL configuration through it.
    /// </summary>
    public void SetClientCertificate(X509Certificate val)
    {
        mCert = val;
        // Besides this list, the stored mCert is returned by the client-certificate selection
        // callback set up in GetWsToInstance.
        mClientObjects.socket.SslConfiguration.ClientCertificates = new X509CertificateCollection(new X509Certificate[] { val });
    }
    #endregion Getter-ek és setter-ek

    #region Metódusok
    public override void StartCore()
    {
        // A disabled channel does nothing here, so no state change is reported and no socket is
        // made.
        if (GetEnabled())
        {
            lock (mClientObjectsSync)
            {
                // A second StartCore while running returns here, so one channel never owns two
                // sockets.
                if (mClientObjects != null) return;
                mClientObjects = new WebSocketConnection(GetWsToInstance(mConfig));
                // Subscribing first sets the flag that WebSocket_ClosedEvent and
                // ReconnectTaskAsync check before reconnecting; the relay methods read the handler
                // fields when an event fires, so handlers added below still see every event,
                // because the connect starts only at the end.
                mClientObjects.Subscribe();

                mClientObjects.AddOpenHandler(WebSocket_OpenedEvent);
                mClientObjects.AddMessageHandler(WebSocket_MessageReceivedEvent);
                mClientObjects.AddCloseHandler(WebSocket_ClosedEvent);
                mClientObjects.AddErrorHandler(WebSocket_ErrorEvent);
                if (mConfig.GetRangeAlarmConfiguration().Enabled)
                {
                    // The unique id is passed as both of the first two arguments.
                    mRaHandler = RangeAlarmManager.CreateHandler(mConfig.GetUniqueId(), mConfig.GetUniqueId(), mConfig.GetRangeAlarmConfiguration());
                    mRaHandler.Start();
                }

                // Connecting last, still inside the lock, means every handler is attached before
                // the socket can raise any event.
                ClientConnectAsync();
            }
        }
    }

    public override void StopCore()
    {
        lock (mClientObjectsSync)
        {
            // Stopping a channel that was never started, or is already stopped, is a no-op.
            if (mClientObjects == null) return;

            // The token is cancelled before the socket is closed, so a reconnect task started by a
            // close event from this Close ends at once in its cancelled Task.Delay.
            ClientDispose();

            if (mRaHandler != null)
            {
                mRaHandler.Stop();
                mRaHandler = null;
            }

            mClientObjects.RemoveOpenHandler(WebSocket_OpenedEvent);
            mClientObjects.RemoveMessageHandler(WebSocket_MessageReceivedEvent);
            mClientObjects.RemoveCloseHandler(WebSocket_ClosedEvent);
            mClientObjects.RemoveErrorHandler(WebSocket_ErrorEvent);
            // Clearing the subscribed flag makes any reconnect task that is already past its delay
            // skip ConnectAsync on this socket.
            mClientObjects.Unsubscribe();
            // The next StartCore builds a fresh connection with a new token source, since a
            // cancelled CancellationTokenSource cannot be reset.
            mClientObjects = null;
        }
    }

    private void ClientConnectAsync()
    {
        // The state is set to Connecting before ConnectAsync, so it is already in place when the
        // open or error event arrives.
        ConnectingEvent();
        mClientObjects.socket.ConnectAsync();
    }

    private void ClientDispose()
    {
        mClientObjects.cancellation.Cancel();
        mClientObjects.socket.Close();
        ((IDisposable)mClientObjects.socket).Dispose();
    }

    /// <summary>
    /// The connection object is passed in rather than read from mClientObjects, so a task from a
    /// stopped connection only looks at that connection, which Unsubscribe has already marked as
    /// not subscribed.
    /// </summary>
    private async void ReconnectTaskAsync(int timeToWaitInMs, WebSocketConnection clObj, CancellationToken ct)
    {
        ReconnectScheduledEvent("újracsatlakozás 60 másodperc múlva");
        try
        {
            // With ConfigureAwait(false) the rest runs on a pool thread, and the lock below orders
            // it against StartCore and StopCore.
            await Task.Delay(timeToWaitInMs, ct).ConfigureAwait(false);
        }
        catch (TaskCanceledException tce)
        {
            // Cancellation is the normal end after StopCore or Dispose, so it is logged only at
            // Debug severity.
            BosMonLog.WriteException(LogSeverity.Debug, LOGOBJ, nameof(ReconnectTaskAsync), tce);
            return;
        }
        lock (mClientObjectsSync)
        {
            if (clObj.IsSubscribed())
            { 
                ReconnectingEvent();
                // The same socket object is reconnected; no new WebSocketConnection is created, so
                // handlers and token stay the same.
                clObj.socket.ConnectAsync();
            }
        }
    }

    private void ReconnectScheduledEvent(string reason)
    {
        // With label "North" and the reason passed by ReconnectTaskAsync, the message reads "A(z)
        // North csatorna: újracsatlakozás 60 másodperc múlva.".
        ChangeState(this, InChannelState.Connecting, "A(z) " + mConfig.GetLabel() + " csatorna: " + reason + ".");
    }

    private void ReconnectingEvent()
    {
        ChangeState(this, InChannelState.Connecting);
    }

    private void ConnectingEvent()
    {
        ChangeState(this, InChannelState.Connecting);
    }

    private void TimeToConnectedEvent()
    {
        ChangeState(this, InChannelState.Connected);
    }

    private void TimeToLostEvent()
    {
        ChangeState(this, InChannelState.Disconnected);
    }

    private void ErrEvent(string message)
    {
        // The error text from the socket goes into the Disconnected state message.
        ChangeState(this, InChannelState.Disconnected, message);
    }
    #endregion Metódusok

    #region Eseményfigyelők
    private void WebSocket_ErrorEvent(object sender, ErrorEventArgs e)
    {
        try
        {
            ErrEvent(e.Message);
        }
        catch (Exception excOuter)
        {
            BosMonLog.WriteException(LogSeverity.Error, LOGOBJ, nameof(WebSocket_ErrorEvent), excOuter);
        }
    }

    private void WebSocket_ClosedEvent(object sender, CloseEventArgs e)
    {
        try
        {
            // The sender is the WebSocketConnection and not the raw socket, because the relay in
            // WebSocketConnection passes itself as sender.
            WebSocketConnection sndrObj = (WebSocketConnection)sender;
            // Disconnected is reported first; ReconnectTaskAsync then moves the state back to
            // Connecting with the scheduled-reconnect message.
            TimeToLostEvent();
            if (sndrObj.IsSubscribed())
            {
                // 60000 ms is the 60-second wait; the connection's own token lets StopCore cancel
                // it.
                ReconnectTaskAsync(60000, sndrObj, sndrObj.cancellation.Token);
            }
        }
        catch (Exception excOuter)
        {
            BosMonLog.WriteException(LogSeverity.Error, LOGOBJ, nameof(WebSocket_ClosedEvent), excOuter);
        }
    }

    private void WebSocket_OpenedEvent(object sender, EventArgs e)
    {
        try
        {
            TimeToConnectedEvent();
        }
        catch (Exception excOuter)
        {
            BosMonLog.WriteException(LogSeverity.Error, LOGOBJ, nameof(WebSocket_OpenedEvent), excOuter);
        }
    }

    private void WebSocket_MessageReceivedEvent(object sender, MessageEventArgs e)
    {
        // Any exception from parsing, from the telegram factory or from telegramReceived
        // subscribers is caught and logged in finally, so nothing is thrown back into the socket's
        // event dispatch.
        JsonObject obj = null;
        Exception tmpExc = null;
        try
        {
            // Binary frames and empty text messages are ignored without logging.
            if (e.IsText && e.Data.Length > 0)
            {
                JsonObject dObj = SimpleJson.DeserializeObject<JsonObject>(e.Data);
                {
                    obj = dObj;

                    // JSON objects without an "se_id" key are dropped silently, as are those
                    // TryFromJson rejects.
                    if (obj.ContainsKey("se_id"))
                    {
                        if (JsonTelegramFactory.TryFromJson(obj, this.Id, out ITelegram msg))
                        {
                            if (telegramReceived != null) telegramReceived(this, new TelegramReceivedEventArgs(msg));
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            tmpExc = exc;
        }
        finally
        {
            if (tmpExc != null)
            {
                BosMonLog.WriteException(LogSeverity.Error, LOGOBJ, nameof(WebSocket_MessageReceivedEvent), tmpExc);
            }
        }
    }

    private WebSocket GetWsToInstance(RangeAlarmPrefs conf)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append((conf.IsSecure()) ? "wss://" : "ws://");
        sb.Append(conf.GetHost());
        sb.Append(":");
        // The port number comes from GetPort(), directly after the host.
        sb.Append(conf.GetPort());

        if (conf.GetMode() == ChannelBase.AlarmState.AudioModem)
        {
            sb.Append("/api/tlg/");
            sb.Append(conf.GetPath());
            sb.Append("/full");
        }
        else if (conf.GetMode() == ChannelBase.AlarmState.ASPECT)
        {
            sb.Append("/parlgw/v1/");
            sb.Append(conf.GetPath());
            sb.Append("/plain");
        }
        else
        {
            // Any other mode throws out of StartCore before mClientObjects is assigned, so the
            // channel stays stopped.
            throw new BosMonIOException("Ismeretlen telegram szolgáltató");
        }

        sb.Append("?id=");

        if (conf.IsFlagged())
        {
            sb.Append("&flag");
        }

        if (conf.IsReloadOnChange())
        {
            // The since parameter is added only with reload on. If the stored value is 0 or less
            // and no load mode matches, no since parameter is sent at all.
            if ((mConfig.GetLastSeen() > 0))
            {
                // One millisecond is added to the converted last-seen time, so the since value
                // lies just after the stored entry.
                sb.Append("&since=").Append(Misc.ConvertToUnixTimestampMilli(mConfig.GetLastSeen(), false) + 1);
            }
            else if (mConfig.GetLoadMode() == RangeAlarmPrefs.LOAD_MODES.ALL)
            {
                sb.Append("&since=all");
            }
            else if (mConfig.GetLoadMode() == RangeAlarmPrefs.LOAD_MODES.LINES)
            {
                // In LINES mode the since value is a line count rather than a timestamp.
                sb.Append("&since=").Append(mConfig.GetLineCount());
            }
            else if (mConfig.GetLoadMode() == RangeAlarmPrefs.LOAD_MODES.HOURS)
            {
                // Going back N hours: 36,000,000,000 ticks is one hour (10,000,000 ticks per
                // second × 3600). For example, GetHourCount() = 2 subtracts 72,000,000,000 ticks
                // from the local current time before it is converted to Unix milliseconds.
                sb.Append("&since=").Append(Misc.ConvertToUnixTimestampMilli(DateTime.Now.Ticks - mConfig.GetHourCount() * 36000000000, false));
            }
        }

        WebSocket ws = new WebSocket(sb.ToString());

        if (mConfig.IsProxyEnabled())
        {
            // The system proxy settings are asked both for the credentials and for the proxy
            // address that belongs to this URL.
            IWebProxy solving_proxy = WebRequest.GetSystemWebProxy();
            System.Net.NetworkCredential proxyCredentials = solving_proxy.Credentials?.GetCredential(new Uri(sb.ToString()), string.Empty);
            ws.SetProxy(solving_proxy.GetProxy(new Uri(sb.ToString())).ToString(), proxyCredentials?.UserName, proxyCredentials?.Password);
        }

        if (mConfig.IsAuthenticationEnabled())
        {
            // With the third argument true, WebSocketSharp sends the credentials with the first
            // handshake instead of waiting for a challenge.
            ws.SetCredentials(mConfig.GetUserName(), mConfig.GetPassword(), true);
        }

        if (mConfig.IsSecure())
        {
            // The server certificate is accepted only when validation reports no policy errors at
            // all.
            ws.SslConfiguration.ServerCertificateValidationCallback = delegate (object sndr, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            ws.SslConfiguration.ClientCertificateSelectionCallback = delegate (object sndr, string tHost, X509CertificateCollection lCerts, X509Certificate rCert, string[] aIssuers)
            {
                // The certificate is read when the handshake asks for it, so a later
                // SetClientCertificate is used by the next connect or reconnect.
                return GetClientCertificate();
            };
        }
        return ws;
    }

    #endregion Eseményfigyelők

    #region Interface megvalósítások
    /// <summary>
    /// IDisposable implementáció
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// IDisposable implementáció
    /// </summary>
    protected void Dispose(bool disposing)
    {
        // Only the first call closes the socket, and only when the channel is started; later calls
        // just set the flag again.
        if (!bDisposedValue)
        {
            if (disposing && mClientObjects != null)
            {
                ClientDispose();
            }
        }
        bDisposedValue = true;
    }
    #endregion Interface megvalósítások

    /// <summary>
    /// Pairs one socket with its own cancellation source and subscribed flag, and relays the
    /// socket's four events to its own handler fields with itself as sender.
    /// </summary>
    private sealed class WebSocketConnection
    {
        #region Publikus mezők
        public readonly WebSocket socket = null;           // Kliens objektum példány
        public readonly CancellationTokenSource cancellation = new CancellationTokenSource(); // Leállítás token
        #endregion Publikus mezők

        #region Privát mezők
        /// <summary>
        /// Set only by Subscribe and cleared only by Unsubscribe; the channel reads it to decide
        /// whether a reconnect is still wanted.
        /// </summary>
        private bool bIsAlreadyEnabled = false;            // Jelzi, hogy a kliens esemény figyelő fel van-e iratkozva, vagy nincs
        private System.EventHandler<CloseEventArgs> ClosedEventHandler = null; // Bezárulás esemény hivatkozás
        private System.EventHandler<ErrorEventArgs> ErrorEventHandler = null; // Hiba esemény hivatkozás
        private System.EventHandler<MessageEventArgs> MsgRecevivedEventHandler = null; // Üzenetérkezés esemény hivatkozás
        private System.EventHandler OpenedEventHandler = null;  // Megnyílás esemény hivatkozás
        #endregion Privát mezők

        #region Konstruktorok
        /// <summary>
        /// Konstruktor. Létrehoz egy a megadott objektumra hivatkozó példányt úgy, hogy az nem engedélyezett (esemény figyelők hívásai nem történnek meg).
        /// </summary>
        /// <param name="aClient">Kliens példány</param>
        public WebSocketConnection(WebSocket aClient)
        {
            // A null socket is rejected here, so socket is never null afterwards because it is
            // readonly.
            if (aClient == null) throw new BosMonArgumentNullException();
            socket = aClient;
        }
        #endregion Konstruktorok

        #region Getter-ek és setter-ek
        /// <summary>
        /// Visszaadja, hogy engedélyezett az eseménykezelő objektum belső működése vagy nem
        /// </summary>
        /// <returns></returns>
        public bool IsSubscribed()
        {
            return bIsAlreadyEnabled;
        }

        protected void SetSubscribed(bool value)
        {
            bIsAlreadyEnabled = value;
        }

        public void AddCloseHandler(System.EventHandler<CloseEventArgs> handler)
        {
            ClosedEventHandler += handler;
        }

        public void RemoveCloseHandler(System.EventHandler<CloseEventArgs> handler)
        {
            ClosedEventHandler -= handler;
        }

        public void AddErrorHandler(System.EventHandler<ErrorEventArgs> handler)
        {
            ErrorEventHandler += handler;
        }

        public void RemoveErrorHandler(System.EventHandler<ErrorEventArgs> handler)
        {
            ErrorEventHandler -= handler;
        }

        public void AddMessageHandler(System.EventHandler<MessageEventArgs> handler)
        {
            MsgRecevivedEventHandler += handler;
        }

        public void RemoveMessageHandler(System.EventHandler<MessageEventArgs> handler)
        {
            MsgRecevivedEventHandler -= handler;
        }

        public void AddOpenHandler(System.EventHandler handler)
        {
            OpenedEventHandler += handler;
        }

        public void RemoveOpenHandler(System.EventHandler handler)
        {
            OpenedEventHandler -= handler;
        }
        #endregion Getter-ek és setter-ek

        #region Metódusok
        /// <summary>
        /// Elindítja a kliens belső működését azzal, hogy feliratkozik a szükséges eseményekre
        /// </summary>
        public void Subscribe()
        {
            // The guard keeps a second Subscribe from attaching the socket handlers twice, which
            // would deliver every event twice.
            if (!IsSubscribed())
            {
                SetSubscribed(true);
                socket.OnClose += EventReceiver_ClosedEvent;
                socket.OnError += EventReceiver_ErrorEvent;
                socket.OnMessage += EventReceiver_MsgRecevivedEvent;
                socket.OnOpen += EventReceiver_OpenedEvent;
            }
        }

        /// <summary>
        /// Leállítja a kliens belső működését azzal, hogy leiratkozik a szükséges eseményekről
        /// </summary>
        public void Unsubscribe()
        {
            // The guard makes Unsubscribe a no-op on a connection that is not subscribed.
            if (IsSubscribed())
            {
                SetSubscribed(false);
                socket.OnClose -= EventReceiver_ClosedEvent;
                socket.OnError -= EventReceiver_ErrorEvent;
                socket.OnMessage -= EventReceiver_MsgRecevivedEvent;
                socket.OnOpen -= EventReceiver_OpenedEvent;
            }
        }
        #endregion Metódusok

        #region Handlerek
        /// <summary>
        /// Megnyílt a telegram csatorna
        /// </summary>
        /// <param name="aRiseSender">Eseményt küldő objektum</param>
        /// <param name="aEmpty">Paraméter nélküli üres eseményargumentum osztály</param>
        private void EventReceiver_OpenedEvent(object aRiseSender, System.EventArgs aEmpty)
        {
            // Copying the delegate to a local keeps a concurrent Remove call from clearing it
            // between the null check and the call; the other three relays do the same.
            System.EventHandler tmpOpenedEvent = OpenedEventHandler;
            // The event is raised with this connection as sender in place of the socket, which
            // WebSocket_ClosedEvent relies on when it casts the sender.
            if (tmpOpenedEvent != null) tmpOpenedEvent(this, aEmpty);
        }

        /// <summary>
        /// Telegram érkezett
        /// </summary>
        /// <param name="aRiseSender">Eseményt küldő objektum</param>
        /// <param name="aMessageEventArgs">Eseményargumentum osztály. Tartalmaz szöveges vagy bináris üzenetet</param>
        private void EventReceiver_MsgRecevivedEvent(object aRiseSender, MessageEventArgs aMessageEventArgs)
        {
            System.EventHandler<MessageEventArgs> tmpMessageReceivedEvent = MsgRecevivedEventHandler;
            if (tmpMessageReceivedEvent != null) tmpMessageReceivedEvent(this, aMessageEventArgs);
        }

        /// <summary>
        /// Hiba történt a telegram csatornán
        /// </summary>
        /// <param name="aRiseSender">Eseményt küldő objektum</param>
        /// <param name="aErrorEventArgs">Eseményargumentum osztály. Tartalmaz STRING típusú üzenetet, ami szöveges formában leírja a hiba típusát.</param>
        private void EventReceiver_ErrorEvent(object aRiseSender, ErrorEventArgs aErrorEventArgs)
        {
            System.EventHandler<ErrorEventArgs> tmpErrorEvent = ErrorEventHandler;
            if (tmpErrorEvent != null) tmpErrorEvent(this, aErrorEventArgs);
        }

        /// <summary>
        /// Bezárult a telegram csatorna
        /// </summary>
        /// <param name="aRiseSender">Eseményt küldő objektum</param>
        /// <param name="aCloseEventArgs">Eseményargumentum osztály. Tartalmaz adatokat, hogy miért zárult be a kapcsolat.</param>
        private void EventReceiver_ClosedEvent(object aRiseSender, CloseEventArgs aCloseEventArgs)
        {
            System.EventHandler<CloseEventArgs> tmpClosedEvent = ClosedEventHandler;
            if (tmpClosedEvent != null) tmpClosedEvent(this, aCloseEventArgs);
        }
        #endregion Handlerek
    }
}
