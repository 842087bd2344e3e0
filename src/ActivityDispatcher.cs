/*
 * Fans each alarm notification out to every websocket channel page and, when a sender was
 * supplied, to that sender as well. The pages are written to one after another in array order on
 * the calling thread. The sender call runs on the thread pool and is not awaited, so Notify
 * returns before it finishes.
 */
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

internal sealed class ActivityDispatcher : IAlarmEventSink
{
    private readonly AlarmWsChannelPage[] m_pages;
    private readonly IChannelSender m_sender;

    public ActivityDispatcher(AlarmWsChannelPage[] pages, IChannelSender sender)
    {
        // Pages are required, but the sender is optional; a null sender only skips the second
        // delivery in Notify.
        this.m_pages = pages ?? throw new BosMonArgumentNullException();
        this.m_sender = sender;
    }


    public bool IsReady()
    {
        return true;
    }

    public void Notify(int id, long timestamp, IEnumerable<AlarmEventActivity> activities, IBosMonSerializable content)
    {
        // A null sequence reaches neither the pages nor the sender.
        if (activities == null)
            return;

        foreach (AlarmWsChannelPage page in m_pages)
        {
            page.BroadcastToChannels(timestamp, activities, content);
        }

        if (m_sender != null)
            Task.Run(async () => await m_sender.SendEventAsync(timestamp, activities, content, CancellationToken.None).ConfigureAwait(false));
    }
}
