using System.Drawing;

/// <summary>
/// The plug-in's icons: blank placeholder images.
/// </summary>
internal static class IconResources
{
    /// <summary>The WebSocket client provider's image.</summary>
    public static Image GetProviderImage()
    {
        return new Bitmap(16, 16);
    }

    /// <summary>The TCP server provider's image.</summary>
    public static Image GetTCPServerImage()
    {
        return new Bitmap(16, 16);
    }

    /// <summary>The remote stream provider's image.</summary>
    public static Image GetWaveIcon()
    {
        return new Bitmap(16, 16);
    }

    /// <summary>The web server provider's image.</summary>
    public static Image GetWebServerImage()
    {
        return new Bitmap(16, 16);
    }
}
