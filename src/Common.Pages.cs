/// <summary>
/// Addresses of the device registration and the endpoint listing; titles of the preferences pages.
/// </summary>
internal static partial class Common
{
    public const string HTTP_REGISTRATION_MODULE = "deviceregistration";

    /// <summary>The listing answers under this path: lib/storage.api (XML) and lib/storage.json.</summary>
    public const string HTTP_LISTING_PATH = "lib";

    public const string PREFERENCES_GENERAL = "TelegramNetIO";

    public const string PREFERENCES_ENDPOINTS = "TelegramNetIO endpoints";
}
