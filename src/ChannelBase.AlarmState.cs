partial class ChannelBase
{
    /// <summary>
    /// A channel's kind; AppConfiguration picks the settings class by it when it loads the
    /// channels. Names with the same value are the names each channel uses for its own modes.
    /// </summary>
    public enum AlarmState
    {
        HTTP = 1,
        UDP = 1,
        TCPSERVER = 2,
        TCPSTREAM = 3,
        WEBSERVER = 4,
        W3C_WEBSOCKET = 5,
        TCP = 5,
        NETWORKIO = 6,
        Messages = 6,
        ASPECT = 6,
        FILEIO = 7,
        Telegrams = 7,
        AudioModem = 7
    }
}
