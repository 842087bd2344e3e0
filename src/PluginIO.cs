using System.Threading;

/// <summary>
/// Names of the plug-in's web handlers.
/// </summary>
internal static class PluginIO
{
    private static int configHandlerCount;

    /// <summary>
    /// A module name that no other config handler of this process has.
    /// </summary>
    public static string GenerateConfigHandlerId()
    {
        return "TelegramNetIO.Config" + Interlocked.Increment(ref configHandlerCount);
    }
}
