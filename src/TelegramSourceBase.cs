/*
 * Base class for telegram sources. Subclasses supply the start and stop work and the identifying
 * properties, while this class keeps the handler lists, the enabled flag and the current channel
 * state. ChangeState updates that state and notifies handlers only when it actually changes.
 * SourceState turns the state into a coarser stopped, running or waiting value. RegisterSource and
 * UnregisterSource add the object to, or remove it from, the host's event processor and
 * monitored-sources lists when the host provides them.
 */
using System;
using BosMon.Exceptions;
using BosMon.Utils;
using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Data.Processors;
using BosMon.Collections;

abstract class TelegramSourceBase : ITelegramSource, IObservableItem, IMonitoredSource
{
    public abstract void StartCore();
    private bool enabled;
    public abstract void StopCore();
    private AppContext context;
    public abstract ITelegramInputProvider Provider { get; }
    public abstract int Id { get; }
    public abstract string Description { get; }
    public abstract string SourceName { get; }
    public abstract string MonitoredSourceName { get; }
    public abstract string MonitoredSourceGroupName { get; }
    public abstract int MonitoredSourceId { get; }

    /// <summary>
    /// Every new source starts Disconnected. A null context throws.
    /// </summary>
    public TelegramSourceBase(AppContext context)
    {
        // Starting from empty delegates lets these fields be invoked with no handlers attached and
        // no null check.
        telegramReceived = delegate { };
        stateChanged = delegate { };
        channelState = TelegramNetIO.InChannel.InChannelState.Disconnected;
        if (context == null)
            throw (new BosMonArgumentNullException());
        this.context = context;
    }

    protected virtual AppContext GetHost()
    {
        return context;
    }

    protected EventHandler<TelegramReceivedEventArgs> telegramReceived;
    protected EventHandler<InChannelStateEventArgs> stateChanged;

    public virtual void AddTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler)
    {
        telegramReceived += handler;
    }

    public virtual void RemoveTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler)
    {
        telegramReceived -= handler;
    }

    public virtual void AddStateChangedHandler(EventHandler<InChannelStateEventArgs> handler)
    {
        stateChanged += handler;
    }

    public virtual void RemoveStateChangedHandler(EventHandler<InChannelStateEventArgs> handler)
    {
        stateChanged -= handler;
    }

    private TelegramNetIO.InChannel.InChannelState channelState;
    public virtual TelegramNetIO.InChannel.InChannelState GetChannelState()
    {
        return channelState;
    }

    /// <summary>
    /// Sets the state without raising stateChanged, unlike ChangeState.
    /// </summary>
    protected virtual void SetChannelState(TelegramNetIO.InChannel.InChannelState state)
    {
        channelState = state;
    }

    public virtual bool GetEnabled()
    {
        return enabled;
    }

    protected virtual void SetEnabled(bool value)
    {
        enabled = value;
    }

    /// <summary>
    /// Passing the current state again raises nothing, so handlers see each transition once.
    /// </summary>
    protected void ChangeState(object sender, TelegramNetIO.InChannel.InChannelState state)
    {
        if (channelState != state)
        {
            channelState = state;
            stateChanged(sender, new InChannelStateEventArgs(state));
        }
    }

    protected void ChangeState(object sender, TelegramNetIO.InChannel.InChannelState state, string message)
    {
        if (channelState != state)
        {
            channelState = state;
            stateChanged(sender, new InChannelStateEventArgs(state, message));
        }
    }

    public virtual void RegisterSource()
    {
        // The as cast gives null when the host returns no processor or one of another type, and
        // this registration is then skipped.
        ITelegramEventProcessor processor = context.GetPluginHost().GetEventProcessor(StringTable.Get(-1719609801)) as ITelegramEventProcessor;
        if (processor != null)
            processor.Sources.Add(this);
        IMonitoredSourcesManager monitoredSources = context.GetPluginHost().GetMonitoredSources();
        if (monitoredSources != null)
            monitoredSources.Sources.Add(this);
    }

    /// <summary>
    /// Mirrors RegisterSource, removing the object from the same two lists.
    /// </summary>
    public virtual void UnregisterSource()
    {
        ITelegramEventProcessor processor = context.GetPluginHost().GetEventProcessor(StringTable.Get(-1719609801)) as ITelegramEventProcessor;
        if (processor != null)
            processor.Sources.Remove(this);
        // A host without a monitored-sources manager is passed over, as in RegisterSource.
        IMonitoredSourceCollection monitoredSources = context.GetPluginHost().GetMonitoredSources()?.Sources;
        if (monitoredSources != null)
            monitoredSources.Remove(this);
    }

    /// <summary>
    /// Only forwards to StartCore. The enabled flag and the channel state are left to the subclass.
    /// </summary>
    public virtual void SourceStart()
    {
        StartCore();
    }

    public virtual void SourceStop()
    {
        StopCore();
    }

    /// <summary>
    /// Compares by enum value. Any state from Waiting to Reconnecting inclusive reports Stopped,
    /// and that test runs before Connected is checked. Connected reports Running, and every other
    /// state reports Waiting.
    /// </summary>
    public virtual BosMon.Data.SourceState SourceState
    {
        get
        {
            TelegramNetIO.InChannel.InChannelState state = channelState;
            if (state >= TelegramNetIO.InChannel.InChannelState.Waiting && state <= TelegramNetIO.InChannel.InChannelState.Reconnecting)
                return BosMon.Data.SourceState.Stopped;
            if (state == TelegramNetIO.InChannel.InChannelState.Connected)
                return BosMon.Data.SourceState.Running;
            return BosMon.Data.SourceState.Waiting;
        }
    }

    public virtual bool IsSourceEnabled
    {
        get
        {
            return GetEnabled();
        }
    }

    #region IObservableItem Members

    public event ItemModifiedEventHandler<IObservableItem> ObservableItemModifiedEvent;

    #endregion
}

/// <summary>
/// Event data for the telegramReceived handlers, holding the received telegram.
/// </summary>
internal sealed class TelegramReceivedEventArgs : EventArgs
{
    public readonly ITelegram Telegram;
    public TelegramReceivedEventArgs(ITelegram telegram)
    {
        this.Telegram = telegram;
    }
}
