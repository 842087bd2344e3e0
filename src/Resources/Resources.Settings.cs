namespace TelegramNetIO.Resources
{
    /// <summary>Resource strings: the storage keys of the channel settings.</summary>
    internal static partial class Resources
    {
        public const string strHTTPAPIHostPersistence = "HttpApi.Host";
        public const string strHTTPAPIPortPersistence = "HttpApi.Port";
        public const string strHTTPAPIEnabledPersistence = "HttpApi.Enabled";
    }
}
