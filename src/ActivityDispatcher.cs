using BosMon.Data.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelegramsEvents.Prefs;
using BosMon.Data.Pipe;
using BosMon.Data.Serialization;
using System.Threading;
using BosMon.Utils;
using TelegramsEvents;
using BosMon.Converter;
using BosMon.Layout;
using BosMon.Net;
using System.Net.Sockets;
using WebSocketSharp;
using WebSocketSharp.Server;
using BosMon.ResponseManager;
using BosMon.Exceptions;
using System.Web;
using BosMon.Web;
using Unosquare.Net;
using Unosquare.Labs.EmbedIO;
using HttpServer.HttpPages;
using HttpServer;
using BosMon.Data.Location;
using TelegramsEvents.Speech;

/// <summary>
/// Forwards each triggered activity list to every live channel page and, if one is configured, to
/// the sender.
/// </summary>
internal sealed class ActivityDispatcher : IAlarmEventSink
{
    private readonly AlarmWsChannelPage[] m_rgs;
    private readonly IChannelSender m_md;

    public ActivityDispatcher(AlarmWsChannelPage[] rgs, IChannelSender md)
    {
        // The pages are required, while the sender may be null.
        this.m_rgs = rgs ?? throw new BosMonArgumentNullException();
        this.m_md = md;
    }


    public bool IsReady()
    {
        return true;
    }

    public void Notify(int progId, long timestamp, IEnumerable<AlarmEventActivity> actionSettings, IBosMonSerializable sc)
    {
        // A null activity list is ignored, but an empty list is still broadcast.
        if (actionSettings == null)
            return;

        foreach (AlarmWsChannelPage st in m_rgs)
        {
            st.BroadcastToChannels(timestamp, actionSettings, sc);
        }

        if (m_md != null)
            Task.Run(async () => await m_md.SendEventAsync(timestamp, actionSettings, sc, CancellationToken.None).ConfigureAwait(false));
    }
}
