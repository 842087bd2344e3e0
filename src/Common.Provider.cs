/// <summary>
/// Names the TCP server provider shows to the host's user.
/// </summary>
internal static partial class Common
{
    public const string PROVIDER_NAME = "TCP Server";

    public const string PROVIDER_CATEGORY = "Network";

    public const string PROVIDER_DESCRIPTION = "Telegrams from a decoder's FMS, POC and ZVE lines over TCP";
}
