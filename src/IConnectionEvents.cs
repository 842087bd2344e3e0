/*
 * Contract for an inbound connection: start and stop its core, add or remove handlers for received
 * telegrams and state changes, register or unregister its source, and expose its settings.
 */
using System;

internal interface IConnectionEvents
{
    void StartCore();

    void StopCore();

    void AddTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler);

    void RemoveTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler);

    void AddStateChangedHandler(EventHandler<InChannelStateEventArgs> handler);

    void RemoveStateChangedHandler(EventHandler<InChannelStateEventArgs> handler);

    void RegisterSource();

    void UnregisterSource();

    ChannelBase GetSettings();
}
