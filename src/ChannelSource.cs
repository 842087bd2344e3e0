/*
 * Publishes one configured channel as a telegram source through the host's web server, at one path
 * answered in XML and one in JSON. StartCore builds both pages, subscribes to their received
 * events, registers them and reports Connected. StopCore undoes those steps and reports
 * Disconnected. Telegrams from either page are re-raised from this object, and names and ids are
 * read from the settings on each call.
 */
using System;
using BosMon.Data;
using BosMon.Data.Serialization;
using BosMon.Exceptions;
using TelegramNetIO;

/// <summary>
/// Implements descriptor - input objects and serializers
/// </summary>
sealed class ChannelSource : TelegramSourceBase, IConnectionEvents
{
    private readonly ConfigTemplate mSettings;
    private readonly TelegramInputProvider mProvider;
    private TelegramChannelPage[] mPages;

    public ChannelSource(AppContext plugin, ConfigTemplate settings, TelegramInputProvider provider) : base(plugin)  
    {
        // Both arguments are required, and the checks run before any field is assigned.
        if (provider == null)
        {
            throw new BosMonArgumentNullException();
        }
        mProvider = provider;
        if (settings == null)
        {
            throw new BosMonArgumentNullException();
        }
        mSettings = settings;
        SetEnabled(true);
    }

    public ChannelBase GetSettings()
    {
        return mSettings;
    }

    public override bool GetEnabled()
    {
        return mSettings.GetEnabled();
    }

    public override ITelegramInputProvider Provider 
    {
        get 
        {
            return mProvider;
        }
    }
    public override int Id 
    {
        get 
        {
            return mSettings.GetUniqueId();
        }
    }
    public override string Description 
    {
        get 
        {
            return this.GetSettings().GetLabel();
        }
    }
    public override string SourceName 
    {
        get 
        {
            return this.GetSettings().GetLabel() + " (Windows WebServer)";
        }
    }
    public override string MonitoredSourceName 
    {
        get 
        {
            return this.GetSettings().GetLabel();
        }
    }
    public override string MonitoredSourceGroupName 
    {
        get 
        {
            return "Windows WebServer";
        }
    }
    public override int MonitoredSourceId 
    {
        get 
        {
            return mSettings.GetUniqueId();
        }
    }
  
    public override void StartCore()
    {
        // A disabled channel creates no pages and keeps its state, so on a channel never started
        // mPages stays null and StopCore skips unregistering.
        if (!GetEnabled())
            return;
        /// Create the webserver pages
        mPages = new[]
        {                
            new TelegramChannelPage(GetHost(), mSettings, Common.HTTP_BASEURI + mSettings.GetLabel() + Common.HTTP_MODELXML_URI, new BosMonXmlSerializationWriterFactory(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.EMPTY_ELEMENT_NO_SPACE), mProvider),
            new TelegramChannelPage(GetHost(), mSettings, Common.HTTP_BASEURI + mSettings.GetLabel() + Common.HTTP_MODELJSON_URI, new BosMonJsonSerializationWriterFactory(false, 0), mProvider),                                            
        };
        /// Register handlers
        foreach (var walk in mPages)
        {
            // Each page is subscribed before it is registered, so it is already wired to this
            // source when the web server can first route a request to it.
            walk.TelegramReceived += Page_TelegramReceived;
            walk.RegisterHttpHandler(GetHost().GetWebServer());
        }

        SetChannelState(TelegramNetIO.InChannel.InChannelState.Connected);
        ChangeState(this, TelegramNetIO.InChannel.InChannelState.Connected);
    }

    /// <summary>
    /// Helper to forward events
    /// </summary>
    private void Page_TelegramReceived(object sender, TelegramReceivedEventArgs args)
    {
        // Copying the delegate to a local keeps it from turning null between the check and the
        // call if the last subscriber detaches on another thread. The sender passed on is this
        // source, not the page.
        var handler = this.telegramReceived;

        if (null == handler)
            return;

        handler(this, args);
    }

    public override void StopCore()
    {
        // mPages is null when StopCore runs without a StartCore that created pages, and the state
        // is still set to Disconnected in that case.
        if (mPages != null)
        {
            foreach (var walk in mPages)
            {
                walk.UnregisterHttpHandler();
                walk.TelegramReceived -= this.Page_TelegramReceived;
            }
        }

        /// Send info event
        SetChannelState(TelegramNetIO.InChannel.InChannelState.Disconnected);
        ChangeState(this, TelegramNetIO.InChannel.InChannelState.Disconnected);
    }
}
