/*
 * Event data that carries an input-channel state and an optional detail text; the one-argument
 * constructor leaves detail null, so handlers must allow for a missing message.
 */
using System;

internal sealed class InChannelStateEventArgs : EventArgs
{
    public readonly string detail;

    public readonly TelegramNetIO.InChannel.InChannelState state;

    public InChannelStateEventArgs(TelegramNetIO.InChannel.InChannelState state)
    {
        this.state = state;
        this.detail = null;
    }

    public InChannelStateEventArgs(TelegramNetIO.InChannel.InChannelState state, string message)
    {
        this.state = state;
        this.detail = message;
    }
}
