using System.Drawing;

/// <summary>
/// The web server provider's image (blank placeholder).
/// </summary>
internal static partial class IconResources
{
    public static Image bag()
    {
        return new Bitmap(16, 16);
    }
}
