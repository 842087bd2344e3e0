internal sealed partial class ExtendedConfiguration
{
    /// <summary>Stored as its number (see SetMode).</summary>
    public enum OperatingMode
    {
        Off = 0,
        Client = 1,
        Server = 2
    }
}
