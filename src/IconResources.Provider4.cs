using System.Drawing;

/// <summary>
/// The plug-in's icons: blank placeholder images.
/// </summary>
internal static partial class IconResources
{
    public static Image GetProviderImage()
    {
        return new Bitmap(16, 16);
    }
}
