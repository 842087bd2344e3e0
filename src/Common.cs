/// <summary>
/// Addresses of the web input pages: a channel's pages are HTTP_BASEURI + its label + the model suffix.
/// </summary>
internal static partial class Common
{
    public const string HTTP_BASEURI = "/telegramnetio/";

    public const string HTTP_MODELXML_URI = ".xml";

    public const string HTTP_MODELJSON_URI = ".json";
}
