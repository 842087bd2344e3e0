/// <summary>
/// Addresses of the plug-in's web pages, the names its providers and preferences pages show, and
/// the texts its dialogs show by message number.
/// </summary>
internal static class Common
{
    /// <summary>A web input channel's pages are HTTP_BASEURI + its label + the model suffix.</summary>
    public const string HTTP_BASEURI = "/telegramnetio/";

    public const string HTTP_MODELXML_URI = ".xml";

    public const string HTTP_MODELJSON_URI = ".json";

    /// <summary>The alarm channel pages are HTTP_ALARMCHANNEL_URI + the model suffix.</summary>
    public const string HTTP_ALARMCHANNEL_URI = "/alarmchannel";

    /// <summary>The name of a client's acknowledgement on the alarm channel.</summary>
    public const string ALARM_ACK_NAME = "ack";

    public const string HTTP_REGISTRATION_MODULE = "deviceregistration";

    /// <summary>The listing answers under this path: lib/storage.api (XML) and lib/storage.json.</summary>
    public const string HTTP_LISTING_PATH = "lib";

    public const string PREFERENCES_GENERAL = "TelegramNetIO";

    public const string PREFERENCES_ENDPOINTS = "TelegramNetIO endpoints";

    /// <summary>Names the TCP server provider shows to the host's user.</summary>
    public const string PROVIDER_NAME = "TCP Server";

    public const string PROVIDER_CATEGORY = "Network";

    public const string PROVIDER_DESCRIPTION = "Telegrams from a decoder's FMS, POC and ZVE lines over TCP";

    public static string LANGUAGE_HANDLER(string id)
    {
        switch (id)
        {
            case "00026":
                return "Another web input channel already uses this name.";
            default:
                return id;
        }
    }
}
